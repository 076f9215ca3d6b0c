/*
 * Manages one SQLite database file through Microsoft.Data.Sqlite. The caller first stores paths,
 * connection strings and passwords with InitDbHelper, then prepares the folder, settles the file's
 * password, and checks or rebuilds tables before using the static query helpers. Connections are
 * built on demand by CheckSQLiteConnection from that shared state and closed by the method that
 * opened them, except for the reader handed out by ExecuteReader. CheckNEnsureDbSecurity tries the
 * final password first; if that fails, it walks the earlier password stages in order, rekeying the
 * file forward, and the schema and data methods all connect with that final password. Errors are
 * caught inside each method and reported as false, null, zero, an empty result or a status value
 * rather than thrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Reflection;
using System.Data;
using System.Data.SQLite;
using System.Data.Linq;
using System.Data.Linq.Mapping;
using Microsoft.Data.Sqlite;
using static VMSDatabase.Model.Database.DatabaseDefines;
namespace VMSDatabase.Model.Database
{
    /// <summary>
    /// Instances hold only configuration. The static methods take an instance by ref to reach its
    /// private connection factory, so a null instance makes them return their failure value at
    /// once.
    /// </summary>
    public class DatabaseMicrosoftSqliteHelper
    {
        #region 变量定义
        /// <summary>
        /// Set only by InitDbHelper. While it is false, GetSQLiteConnectionEx and
        /// GetSQLiteConnection return null, and every database method treats that as failure.
        /// </summary>
        private bool _bIsInited = false;
        /// <summary>
        /// True selects the main file opened with a password and allows rekeying. False selects the
        /// test path and the test connection string, and TestDbSecurity then skips rekeying.
        /// </summary>
        private bool _bIsDatabaseNeedPwd = true;
        private string _sDatabaseFileFullPath = string.Empty;
        private string _sSqliteConnString = string.Empty;
        /// <summary>
        /// These three passwords are the stages of DbAdaptType. SetPassword maps each stage to the
        /// password the file is opened with and the password it is moved to.
        /// </summary>
        private string _sDatabaseOriginal = string.Empty;
        private string _sDatabaseAdapter = string.Empty;
        private string _sDatabaseAdapter1 = string.Empty;
        /// <summary>
        /// Used only when _bIsDatabaseNeedPwd is false: the path for folder preparation and the
        /// connection string for opening.
        /// </summary>
        private string _sTestDatabaseFileFullPath = string.Empty;
        private string _sSqliteTestConnString = string.Empty;
        //数据库密码适配版本
        private enum DbAdaptType
        {
            /// <summary>
            /// CheckNEnsureDbSecurity tests Type1, Type2 and Type3 in that order, each rekeying to
            /// the password the next stage opens with, so the chain ends at the Type4 password.
            /// </summary>
            Type1 = 0,//最原始的空密码版本
            Type2,//后续的原始密码版本
            Type3,//后续中间的套适配密码版本
            Type4//后续最后的套适配密码版本
        }
        #endregion
        #region 操作数据库帮助类

        //初始化DbHelper
        public bool InitDbHelper(bool bIsDatabaseNeedPwd, string sDatabaseFilePath, string sSqliteConnString, string sDatabaseOriginal, string sDatabaseAdapter,
            string sDatabaseAdapter1, string sTestDatabaseFilePath, string sSqliteTestConnString)
        {
            try
            {
                // Values are only copied; nothing is validated or opened here. A bad path or
                // password shows up later as a null connection or a failed Open.
                _bIsDatabaseNeedPwd = bIsDatabaseNeedPwd;
                _sDatabaseFileFullPath = sDatabaseFilePath;
                _sSqliteConnString = sSqliteConnString;
                _sDatabaseOriginal = sDatabaseOriginal;
                _sDatabaseAdapter = sDatabaseAdapter;
                _sDatabaseAdapter1 = sDatabaseAdapter1;
                _sTestDatabaseFileFullPath = sTestDatabaseFilePath;
                _sSqliteTestConnString = sSqliteTestConnString;
                _bIsInited = true;
            }
            catch (System.Exception /*ex*/)
            {
            }

            // Plain assignments cannot throw, so this returns true after any call.
            return _bIsInited;
        }
        //检查创建SQLITE数据库文件所在目录(数据库文件在CheckNEnsureDbSecurity()中才正式创建)
        public bool CheckCreateDatabaseFile(ref bool bIsBadDatabase, ref bool bIsDataBaseFileDeleted)
        {
            try
            {
                // The flag picks the file whose folder is prepared, matching the file that
                // CheckSQLiteConnection will open.
                string sDatabaseFilePathTmp = _bIsDatabaseNeedPwd ? _sDatabaseFileFullPath : _sTestDatabaseFileFullPath;
                //删除坏的数据库文件
                if (bIsBadDatabase)
                {
                    // The flag is reset through ref so a later call does not delete the file
                    // again. In password mode the connection is built with ReadWriteCreate, so the
                    // next Open creates a new file.
                    bIsBadDatabase = false;
                    if (File.Exists(sDatabaseFilePathTmp))
                    {
                        File.Delete(sDatabaseFilePathTmp);
                    }
                }
                //首先判断文件夹是否存在
                if (sDatabaseFilePathTmp.Contains("/"))
                {
                    // Forward slashes become backslashes so that the single LastIndexOf below
                    // finds the last separator whichever style the configured path used.
                    sDatabaseFilePathTmp = sDatabaseFilePathTmp.Replace("/", "\\");
                }
                // Everything before the last backslash is the folder: "D:/VMS/db/vms.db" becomes
                // "D:\VMS\db\vms.db" and gives "D:\VMS\db".
                string sDatabaseFilePathDirectory = sDatabaseFilePathTmp.Substring(0, sDatabaseFilePathTmp.LastIndexOf("\\"));
                // A path whose only backslash is its first character, such as "\vms.db", gives an
                // empty folder, and the method returns false.
                if (sDatabaseFilePathDirectory == null || sDatabaseFilePathDirectory.Length <= 0)
                {
                    return false;
                }
                if (!Directory.Exists(sDatabaseFilePathDirectory))
                {
                    Directory.CreateDirectory(sDatabaseFilePathDirectory);
                }
                //判断目录是否能创建，不能创建就返回失败
                if (!JudgeNCreateDirectory(sDatabaseFilePathDirectory))
                {
                    return false;
                }
            }
            catch (System.Exception /*ex*/)
            {
            }
            return true;
        }

        /// <summary>
        /// sCheckTableName代表查询的表名，dicColumnNameNTypesAboutToEnsure代表目前要确认的列名与类型，listLackOfColumnNames代表缺少的指定列名
        /// listNeedRebuildColumnNames代表列名存在但是类型不匹配的列名，listNeedDelColumnNames代表其他数据库中存在,目前列名中不存在的表名和类型
        /// </summary>
        /// <param name="sCheckTableName"></param>
        /// <param name="dicColumnNameNTypesAboutToEnsure"></param>
        /// <param name="nCheckDBTableStatus"></param>
        /// <param name="listLackOfColumnNames"></param>
        /// <param name="listNeedRebuildColumnNames"></param>
        /// <param name="listNeedDelColumnNames"></param>
        public void TableHasLackColumnNames(string sCheckTableName, ref Dictionary<string, string> dicColumnNameNTypesAboutToEnsure,
                                            out DatabaseDefines.CheckDBTableStatus nCheckDBTableStatus,
                                            out List<string> listLackOfColumnNames, out List<string> listNeedRebuildColumnNames,
                                            out List<string> listNeedDelColumnNames)
        {
            // Status starts as OK, and each finding overwrites it, so the caller sees the last
            // value assigned. The wanted-column loop can set LackColumn or NeedModifyColumn, and
            // any extra table column then forces NeedDelColumn. The three lists hold the complete
            // findings.
            nCheckDBTableStatus = DatabaseDefines.CheckDBTableStatus.TableStatusOK;
            Microsoft.Data.Sqlite.SqliteConnection objConnection = null;
            listLackOfColumnNames = null;
            listNeedRebuildColumnNames = null;
            listNeedDelColumnNames = null;
            try
            {
                listLackOfColumnNames = new List<string>();
                listNeedRebuildColumnNames = new List<string>();
                listNeedDelColumnNames = new List<string>();
                Dictionary<string, string> dicColumnNames = new Dictionary<string, string>();

                // A connection that cannot be built is reported as NeedModifyColumn with empty
                // lists, not as TableNotExist, so it is never read as a missing table.
                objConnection = GetSQLiteConnectionEx(DbAdaptType.Type4);
                if (objConnection == null)
                {
                    nCheckDBTableStatus = DatabaseDefines.CheckDBTableStatus.NeedModifyColumn;
                    return;
                }
                objConnection.Open();
                //再核查数据表字段情况是否ok后创建数据表
                Microsoft.Data.Sqlite.SqliteCommand objSQLiteCommand = objConnection.CreateCommand();
                objSQLiteCommand.CommandText = "PRAGMA table_info('" + (sCheckTableName ?? string.Empty).Replace("'", "''") + "')";
                Microsoft.Data.Sqlite.SqliteDataReader objSQLiteDataReader = objSQLiteCommand.ExecuteReader();
                try
                {
                    //获取数据库中已经存在的列信息，一些列信息可能是默认生成的，不是创建表时设置过的
                    if (!objSQLiteDataReader.HasRows)
                    {
                        // table_info returns no rows for a table that does not exist, which is how
                        // a missing table is told apart from a table without data.
                        nCheckDBTableStatus = DatabaseDefines.CheckDBTableStatus.TableNotExist;
                        return;
                    }
                    int nColumnCount = 0;
                    while (objSQLiteDataReader.Read())
                    {
                        if (objSQLiteDataReader.FieldCount <= 0)
                        {
                            nCheckDBTableStatus = DatabaseDefines.CheckDBTableStatus.TableNotExist;
                            return;
                        }
                        // Names go into a Dictionary with the default comparer, so the comparisons
                        // below are case-sensitive: a table column "id" against a wanted "ID"
                        // counts as both missing and extra.
                        dicColumnNames.Add(objSQLiteDataReader[1].ToString(), objSQLiteDataReader[2].ToString());
                        nColumnCount++;
                    }
                    bool bIsModify = false;
                    string sNewType, sOldType;
                    sOldType = string.Empty;
                    sNewType = string.Empty;
                    // Each wanted column ends up in one of three cases: missing, present with a
                    // matching type, or present with a type that needs a rebuild.
                    foreach (var itemColumn in dicColumnNameNTypesAboutToEnsure)
                    {
                        //逐个判断值，不管类型是否相同的都不需要添加，只添加缺失的列名值
                        if (!dicColumnNames.ContainsKey(itemColumn.Key))
                        {
                            nCheckDBTableStatus = DatabaseDefines.CheckDBTableStatus.LackColumn;
                            listLackOfColumnNames.Add(itemColumn.Key);
                            continue;
                        }
                        //剩下就是列名相同
                        bIsModify = false;
                        sOldType = dicColumnNames[itemColumn.Key];
                        sNewType = itemColumn.Value;
                        // A wanted column with an empty type is never flagged, whatever type the
                        // table declares.
                        if (sNewType != null && sNewType.Length > 0)//只有在sqlite数据库列类型存在时才进行相关判断
                        {
                            //新类型包括旧类型(新类型是旧类型的超集)为匹配成功状态
                            if (sNewType != null && sNewType.Length > 0)
                            {
                                // A table column with no declared type cannot match a non-empty
                                // wanted type, so it is flagged for rebuild.
                                if (sOldType == null || sOldType.Length <= 0)
                                {
                                    bIsModify = true;
                                }
                                else
                                {
                                    // Types are compared after upper-casing and removing spaces,
                                    // and they match when the wanted type contains the existing
                                    // one. Wanted "INTEGER PRIMARY KEY" against existing "integer"
                                    // gives "INTEGERPRIMARYKEY", which contains "INTEGER", so no
                                    // rebuild; wanted "TEXT" against existing "INTEGER" is
                                    // flagged.
                                    sNewType = sNewType.ToUpper().Replace(" ", "");
                                    sOldType = sOldType.ToUpper().Replace(" ", "");
                                    if (!sNewType.Contains(sOldType))
                                    {
                                        bIsModify = true;
                                    }
                                }
                            }
                        }
                        if (bIsModify)
                        {
                            nCheckDBTableStatus = DatabaseDefines.CheckDBTableStatus.NeedModifyColumn;
                            listNeedRebuildColumnNames.Add(itemColumn.Key);
                        }
                    }
                    //根据判断，是否需要删除
                    foreach (var itemColumn in dicColumnNames)
                    {
                        if (!dicColumnNameNTypesAboutToEnsure.ContainsKey(itemColumn.Key))
                        {
                            nCheckDBTableStatus = DatabaseDefines.CheckDBTableStatus.NeedDelColumn;
                            listNeedDelColumnNames.Add(itemColumn.Key);
                        }
                    }
                }
                catch (System.Exception /*e*/)
                {
                }
                finally
                {
                    try
                    {
                        // The reader is closed before the outer finally closes the connection. An
                        // error swallowed inside the read loop leaves the status and lists as far
                        // as they were filled.
                        objSQLiteDataReader.Close();
                    }
                    catch (System.Exception /*ex*/)
                    {
                    }
                }
            }
            catch (System.Exception /*ex*/)
            {
                // Any failure outside the reader, including Open, ends as NeedModifyColumn. The
                // lists keep whatever was added before the failure.
                nCheckDBTableStatus = DatabaseDefines.CheckDBTableStatus.NeedModifyColumn;
            }
            finally
            {
                try
                {
                    CloseDbConnection(ref objConnection);
                }
                catch (System.Exception /*ex*/)
                {
                }
            }
        }
        #endregion
        #region SQLiteDB正式版(用LINQ)
        /// <summary>
        /// Maps a stage to the password the file is opened with now and, through sNeedUsePassword,
        /// the password it should be rekeyed to. Type1 opens with an empty password and moves to
        /// the original one, Type2 moves from original to adapter, Type3 from adapter to adapter1,
        /// and Type4 opens with adapter1 and keeps it.
        /// </summary>
        private string SetPassword(DbAdaptType nDbAdaptType, ref Microsoft.Data.Sqlite.SqliteConnection objConnection, out string sNeedUsePassword)
        {
            string sCurrPassword = string.Empty;
            sNeedUsePassword = string.Empty;
            try
            {
                if (DbAdaptType.Type1 == nDbAdaptType)
                {
                    sCurrPassword = string.Empty;
                    sNeedUsePassword = _sDatabaseOriginal;
                }
                else if (DbAdaptType.Type2 == nDbAdaptType)
                {
                    sCurrPassword = _sDatabaseOriginal;
                    sNeedUsePassword = _sDatabaseAdapter;
                }
                else if (DbAdaptType.Type3 == nDbAdaptType)
                {
                    sCurrPassword = _sDatabaseAdapter;
                    sNeedUsePassword = _sDatabaseAdapter1;
                }
                else if (DbAdaptType.Type4 == nDbAdaptType)
                {
                    sCurrPassword = _sDatabaseAdapter1;
                    sNeedUsePassword = _sDatabaseAdapter1;
                }
            }
            catch (System.Exception /*ex*/)
            {
            }
            return sCurrPassword;
        }
        /// <summary>
        /// Only builds the connection; opening is left to the caller. A failure while building is
        /// swallowed and gives null.
        /// </summary>
        private Microsoft.Data.Sqlite.SqliteConnection CheckSQLiteConnection(DbAdaptType nDbAdaptType, out string sNeedUsePassword)
        {
            Microsoft.Data.Sqlite.SqliteConnection objSQLiteConnection = null;
            sNeedUsePassword = string.Empty;
            try
            {
                if (_bIsDatabaseNeedPwd)
                {
                    // Inside this branch the flag is true, so the main file path is always chosen.
                    string sDatabaseFilePathTmp = _bIsDatabaseNeedPwd ? _sDatabaseFileFullPath : _sTestDatabaseFileFullPath;
                    string sDatabasePassword = SetPassword(nDbAdaptType, ref objSQLiteConnection, out sNeedUsePassword);
                    //通过连接字符串构造器设置密码打开SQLITE数据库文件
                    Microsoft.Data.Sqlite.SqliteConnectionStringBuilder strConn = new Microsoft.Data.Sqlite.SqliteConnectionStringBuilder();
                    strConn.DataSource = sDatabaseFilePathTmp;
                    // ReadWriteCreate lets Open create the file when it is missing.
                    strConn.Mode = Microsoft.Data.Sqlite.SqliteOpenMode.ReadWriteCreate;
                    // The password is set through the builder rather than by concatenation, so
                    // separators or quotes in it cannot break the connection string.
                    strConn.Password = sDatabasePassword;
                    objSQLiteConnection = new Microsoft.Data.Sqlite.SqliteConnection(strConn.ToString());
                }
                else
                {
                    // Without a password, the test connection string is used as given, and neither
                    // the stage nor sNeedUsePassword plays any part.
                    objSQLiteConnection = new Microsoft.Data.Sqlite.SqliteConnection(_sSqliteTestConnString);
                }
            }
            catch (System.Exception /*ex*/)
            {
            }
            return objSQLiteConnection;
        }
        /// <summary>
        /// The default stage Type4 is the final password, the one every schema and data method
        /// connects with. Returns null before InitDbHelper, and the connection comes back unopened.
        /// </summary>
        private Microsoft.Data.Sqlite.SqliteConnection GetSQLiteConnectionEx(DbAdaptType nDbAdaptType = DbAdaptType.Type4)
        {
            Microsoft.Data.Sqlite.SqliteConnection objConnection = null;
            string sNeedUsePassword = string.Empty;
            try
            {
                if (!_bIsInited)
                {
                    return objConnection;
                }
                objConnection = CheckSQLiteConnection(nDbAdaptType, out sNeedUsePassword);
            }
            catch (System.Exception /*ex*/)
            {
            }
            return objConnection;
        }
        /// <summary>
        /// Works like GetSQLiteConnectionEx but also returns the password the stage would rekey to.
        /// </summary>
        private Microsoft.Data.Sqlite.SqliteConnection GetSQLiteConnection(out string sNeedUsePassword, DbAdaptType nDbAdaptType = DbAdaptType.Type4)
        {
            Microsoft.Data.Sqlite.SqliteConnection objConnection = null;
            sNeedUsePassword = string.Empty;
            try
            {
                if (!_bIsInited)
                {
                    return objConnection;
                }
                objConnection = CheckSQLiteConnection(nDbAdaptType, out sNeedUsePassword);
            }
            catch (System.Exception /*ex*/)
            {
            }
            return objConnection;
        }
        #endregion
        #region 数据库检查是否缺少相关表或者是否需要升级

        //检查是否原始化是数据库密码及数据库密码升级
        private bool TestDbSecurity(DbAdaptType nDbAdaptType, out Microsoft.Data.Sqlite.SqliteConnection objSQLiteConnection)
        {
            // Returns true only when the stage's current password opened the file and, for stages
            // before Type4 in password mode, the rekey to the next password ran without an
            // exception.
            bool bIsDbSecurity = false;
            objSQLiteConnection = null;
            try
            {
                string sNewPassword;
                objSQLiteConnection = CheckSQLiteConnection(nDbAdaptType, out sNewPassword);
                if (objSQLiteConnection == null)
                {
                    return false;
                }
                objSQLiteConnection.Open();
                // Type4 already uses the final password and needs no rekey, and in test mode there
                // is no password to change.
                if (objSQLiteConnection.State == ConnectionState.Open && _bIsDatabaseNeedPwd && DbAdaptType.Type4 != nDbAdaptType)
                {
                    using (var cmd = objSQLiteConnection.CreateCommand())
                    {
                        cmd.CommandText = "SELECT quote($newPassword);";
                        cmd.Parameters.AddWithValue("$newPassword", sNewPassword);
                        var quotedNewPassword = (string)cmd.ExecuteScalar();

                        cmd.CommandText = "PRAGMA rekey = " + quotedNewPassword;
                        // The binding is cleared because the rekey text has no $newPassword
                        // placeholder.
                        cmd.Parameters.Clear();

                        cmd.ExecuteNonQuery();
                    }
                }
                bIsDbSecurity = true;
            }
            catch (System.Exception /*ex*/)
            {
                return false;
            }
            finally
            {
                try
                {
                    // The out connection is always closed and set to null here, so callers never
                    // receive an open connection from this method.
                    objSQLiteConnection?.Close();
                    objSQLiteConnection = null;
                }
                catch (System.Exception /*ex*/)
                {
                }
            }
            return bIsDbSecurity;
        }
        //主程序在创建数据库，测试程序在确认数据库的密码身份和密码
        public bool CheckNEnsureDbSecurity()
        {
            bool bIsDbSecurity = false;
            //先判断是否适配成功，再测试是否超集密码可用，会打开失败
            Microsoft.Data.Sqlite.SqliteConnection objSQLiteConnection = null;
            try
            {
                //修改为如果超级密码可以打开数据库，就不需要在测试其他密码了，应该是整个条件语句都不成立才依次去适配数据库密码和进行无用密码改为超集密码
                if (!TestDbSecurity(DbAdaptType.Type4, out objSQLiteConnection))
                {
                    //注意SQLitePCL这个lib的加密类库不允许空密码！！！
                    TestDbSecurity(DbAdaptType.Type1, out objSQLiteConnection);
                    // Type2 and Type3 run whatever Type1 returned. A file that Type1 moved to the
                    // original password is opened here and moved on, so one call can carry an old
                    // file through every stage to the final password. A stage whose password does
                    // not fit just returns false.
                    TestDbSecurity(DbAdaptType.Type2, out objSQLiteConnection);
                    TestDbSecurity(DbAdaptType.Type3, out objSQLiteConnection);
                }
                if (objSQLiteConnection != null)
                {
                    if (objSQLiteConnection.State == ConnectionState.Open)
                    {
                        objSQLiteConnection.Close();
                    }
                }
                // Success is judged only by opening with the final password afterwards, whatever
                // the stages returned. In test mode this opens the test connection string instead.
                objSQLiteConnection = GetSQLiteConnectionEx(DbAdaptType.Type4);
                if (objSQLiteConnection == null)
                {
                    return false;
                }
                objSQLiteConnection.Open();
                // Nulling the variable after Close leaves the finally's CloseDbConnection with
                // nothing to do on the success path.
                objSQLiteConnection.Close();
                objSQLiteConnection = null;
                bIsDbSecurity = true;
            }
            catch (System.Exception /*ex*/)
            {
            }
            finally
            {
                try
                {
                    CloseDbConnection(ref objSQLiteConnection);
                }
                catch (System.Exception /*ex*/)
                {
                }
            }
            return bIsDbSecurity;
        }
        #endregion
        #region 检测是否缺少数据库或数据库结构表
        //检查所有指定的表是否都存在
        public bool CheckAllTables(ref List<string> listTableToCheck)
        {
            bool bRet = false;
            Microsoft.Data.Sqlite.SqliteConnection objConnection = null;
            try
            {
                objConnection = GetSQLiteConnectionEx(DbAdaptType.Type4);
                if (objConnection == null)
                {
                    return false;
                }
                objConnection.Open();
                Microsoft.Data.Sqlite.SqliteCommand objSQLiteCommand = objConnection.CreateCommand();
                // sqlite_master lists every table, including tables SQLite creates itself such as
                // sqlite_sequence, so extra names never cause a failure.
                objSQLiteCommand.CommandText = "SELECT name FROM sqlite_master WHERE TYPE='table' ";
                Microsoft.Data.Sqlite.SqliteDataReader objSQLiteDataReader = objSQLiteCommand.ExecuteReader();
                List<string> listTableNames = new List<string>();
                while (objSQLiteDataReader.Read())
                {
                    listTableNames.Add(objSQLiteDataReader.GetString(0));
                }
                objSQLiteDataReader.Close();
                objConnection.Close();
                objConnection = null;
                // A database with no tables fails the check even when listTableToCheck is empty;
                // with at least one table, an empty list passes.
                if (listTableNames.Count <= 0)
                {
                    return false;
                }

                bool bIsExistNotTableName = false;
                foreach (string sTableName in listTableToCheck)
                {
                    // Names must match exactly with case-sensitive Equals, and the first missing
                    // name stops the search.
                    if (listTableNames.Find((string sTableNameTmp) =>
                        {
                            return sTableNameTmp.Equals(sTableName);
                        }
                        ) == null)
                    {
                        bIsExistNotTableName = true;
                        break;
                    }
                }
                if (!bIsExistNotTableName)
                {
                    bRet = true;
                }
            }
            catch (System.Exception /*ex*/)
            {
            }
            finally
            {
                try
                {
                    CloseDbConnection(ref objConnection);
                }
                catch (System.Exception /*ex*/)
                {
                }
            }
            return bRet;
        }
        //检查指定表的结构，表不存在或结构不符时重建表或添加缺少的列
        public bool CheckOrCreateOneTable(string sTableName, ref Dictionary<string, string> dicDstWantedColumnNames)
        {
            bool bRet = false;
            Microsoft.Data.Sqlite.SqliteConnection objConnection = null;
            try
            {
                // A null or empty table name or column set returns false before the database is
                // touched.
                if (sTableName == null || sTableName.Length <= 0 || dicDstWantedColumnNames == null || dicDstWantedColumnNames.Count <= 0)
                {
                    return bRet;
                }
                //先查找存在的指定表里面是否存在指定的列
                CheckDBTableStatus nCheckDBTableStatus;
                List<string> listLackOfColumnNames, listNeedRebuildColumnNames, listNeedDelColumnNames;
                // This first check decides the repair. TableHasLackColumnNames opens and closes
                // its own connection, separate from the one used below.
                TableHasLackColumnNames(sTableName, ref dicDstWantedColumnNames, out nCheckDBTableStatus, out listLackOfColumnNames, out listNeedRebuildColumnNames, out listNeedDelColumnNames);
                //如果已存在表及其字段类型暂不变更，则直接退出
                if (nCheckDBTableStatus == CheckDBTableStatus.TableStatusOK)
                {
                    bRet = true;
                    return bRet;
                }
                objConnection = GetSQLiteConnectionEx(DbAdaptType.Type4);
                if (objConnection == null)
                {
                    return false;
                }
                objConnection.Open();
                int nRetTmp = 0;
                Microsoft.Data.Sqlite.SqliteCommand objSQLiteCmd = objConnection.CreateCommand();
                try
                {
                    //先判断是否不存在或者有删除的表字段名，有则直接删除并重建，否则直接alter add添加缺少的列名即可
                    if (nCheckDBTableStatus == CheckDBTableStatus.TableNotExist ||
                       ((listNeedDelColumnNames != null && listNeedDelColumnNames.Count > 0) ||
                       (listNeedRebuildColumnNames != null && listNeedRebuildColumnNames.Count > 0)))
                    {
                        //先删除原数据库该名称的表
                        string sDropTableSQL = "DROP TABLE IF EXISTS " + sTableName;
                        string sCreateTableSQL = string.Empty;
                        //此函数可以重头生成对应的对象下方对象列表所要的新创建表字段名和类型
                        GetCreateTableSQL(sTableName, ref dicDstWantedColumnNames, out sCreateTableSQL);
                        // Dropping and recreating discards every row in the table whenever a
                        // column is missing from the table, retyped or surplus. The table then
                        // gets exactly the wanted columns in dictionary enumeration order.
                        objSQLiteCmd.CommandText = sDropTableSQL;
                        nRetTmp = objSQLiteCmd.ExecuteNonQuery();
                        objSQLiteCmd.CommandText = sCreateTableSQL;
                        nRetTmp = objSQLiteCmd.ExecuteNonQuery();
                    }
                    else//如果有缺少的字段名，通过拼接“ALTER TABLE 表名 ADD 列名 类型”控制SQLite升级数据库表结构
                    {
                        // This branch is reached only when nothing needs deleting or retyping, so
                        // only the missing columns are added.
                        if (listLackOfColumnNames != null && listLackOfColumnNames.Count > 0)
                        {
                            List<string> listAlterAddSQL;
                            GetTableALTERAddColumnSQL(sTableName, ref dicDstWantedColumnNames, ref listLackOfColumnNames, out listAlterAddSQL);
                            if (listAlterAddSQL != null)
                            {
                                foreach (string sSQL in listAlterAddSQL)
                                {
                                    objSQLiteCmd.CommandText = sSQL;
                                    nRetTmp = objSQLiteCmd.ExecuteNonQuery();
                                }
                            }
                        }
                    }
                    // The re-check below replaces this value on every path that reaches it, so the
                    // schema check, not the statement results, decides what is returned.
                    bRet = nRetTmp == 0 ? true : false;
                }
                catch (System.Exception /*e*/)
                {
                }
                finally
                {
                    try
                    {
                        objSQLiteCmd.Dispose();
                    }
                    catch (System.Exception /*ex*/)
                    {
                    }
                }
                //再次检测表结构是否正确
                TableHasLackColumnNames(sTableName, ref dicDstWantedColumnNames, out nCheckDBTableStatus, out listLackOfColumnNames, out listNeedRebuildColumnNames, out listNeedDelColumnNames);
                // The re-check opens its own connection while objConnection is still open. Only an
                // OK status after the repair counts as success.
                if (nCheckDBTableStatus == CheckDBTableStatus.TableStatusOK)
                {
                    bRet = true;
                    return bRet;
                }
                bRet = false;
                return bRet;
            }
            catch (System.Exception /*ex*/)
            {
            }
            finally
            {
                try
                {
                    CloseDbConnection(ref objConnection);
                }
                catch (System.Exception /*ex*/)
                {
                }
            }
            return bRet;
        }
        #endregion
        #region 对外操作数据库方法
        #region SQLite数据直接调用方法


        /// <summary>
        /// Returns the affected row count, or 0 for a null helper, a missing connection or any
        /// failure, so 0 alone does not tell success from failure.
        /// </summary>
        public static int ExecuteNonQuery(ref DatabaseMicrosoftSqliteHelper objDatabaseHelper, string sSQLCmd, params object[] arrayParams)
        {
            int nReturn = 0;
            Microsoft.Data.Sqlite.SqliteConnection objConnection = null;
            try
            {
                if (objDatabaseHelper == null)
                {
                    return nReturn;
                }
                Microsoft.Data.Sqlite.SqliteCommand objSQLiteCmd = new Microsoft.Data.Sqlite.SqliteCommand();
                objConnection = objDatabaseHelper.GetSQLiteConnectionEx();
                if (objConnection == null)
                {
                    return nReturn;
                }
                objConnection.Open();
                // The connection uses the final Type4 password through the default stage of
                // GetSQLiteConnectionEx.
                PrepareCommand(objSQLiteCmd, objConnection, sSQLCmd, arrayParams);
                nReturn = objSQLiteCmd.ExecuteNonQuery();
            }
            catch (System.Exception /*ex*/)
            {
            }
            finally
            {
                try
                {
                    CloseConnection(ref objConnection);
                }
                catch (System.Exception /*ex*/)
                {
                }
            }
            return nReturn;
        }

        /// <summary>
        /// Returns null only for a null helper. After that check the DataSet exists, so a missing
        /// connection or a failed query yields an empty DataSet.
        /// </summary>
        public static DataSet ExecuteDataset(ref DatabaseMicrosoftSqliteHelper objDatabaseHelper, string sSQLCmd, params object[] arrayParams)
        {
            DataSet ds = null;

            Microsoft.Data.Sqlite.SqliteConnection objConnection = null;
            try
            {
                if (objDatabaseHelper == null)
                {
                    return ds;
                }
                ds = new DataSet();

                Microsoft.Data.Sqlite.SqliteCommand objSQLiteCmd = new Microsoft.Data.Sqlite.SqliteCommand();
                objConnection = objDatabaseHelper.GetSQLiteConnectionEx();
                if (objConnection == null)
                {
                    return ds;
                }
                objConnection.Open();
                PrepareCommand(objSQLiteCmd, objConnection, sSQLCmd, arrayParams);
                // The reader's rows are loaded into a DataTable named "Table", which
                // ExecuteDataRow reads as the first table.
                ds.Load(objSQLiteCmd.ExecuteReader(), LoadOption.OverwriteChanges, "Table");
            }
            catch (System.Exception /*ex*/)
            {
            }
            finally
            {
                try
                {
                    CloseConnection(ref objConnection);
                }
                catch (System.Exception /*ex*/)
                {
                }
            }
            return ds;
        }

        /// <summary>
        /// The returned reader keeps its connection open, so the caller owns it and must close or
        /// dispose it. When null is returned, any connection was already closed here.
        /// </summary>
        public static SqliteDataReader ExecuteReader(ref DatabaseMicrosoftSqliteHelper objDatabaseHelper, string sSQLCmd, params object[] arrayParams)
        {
            SqliteDataReader objSQLiteDataReader = null;

            Microsoft.Data.Sqlite.SqliteConnection objConnection = null;
            try
            {
                if (objDatabaseHelper == null)
                {
                    return objSQLiteDataReader;
                }
                Microsoft.Data.Sqlite.SqliteCommand objSQLiteCmd = new Microsoft.Data.Sqlite.SqliteCommand();
                objConnection = objDatabaseHelper.GetSQLiteConnectionEx();
                if (objConnection == null)
                {
                    return objSQLiteDataReader;
                }
                objConnection.Open();
                PrepareCommand(objSQLiteCmd, objConnection, sSQLCmd, arrayParams);
                objSQLiteDataReader = objSQLiteCmd.ExecuteReader(CommandBehavior.CloseConnection);
            }
            catch (System.Exception /*ex*/)
            {
            }
            finally
            {
                try
                {
                    //读取器关闭时会一并关闭连接
                    if (objSQLiteDataReader == null)
                    {
                        CloseConnection(ref objConnection);
                    }
                }
                catch (System.Exception /*ex*/)
                {
                }
            }
            return objSQLiteDataReader;
        }

        /// <summary>
        /// Returns the first row of the first table, or null when the query gave no rows or failed,
        /// because ExecuteDataset reports failure as an empty DataSet.
        /// </summary>
        public static DataRow ExecuteDataRow(ref DatabaseMicrosoftSqliteHelper objDatabaseHelper, string sSQLCmd, params object[] arrayParams)
        {
            try
            {
                DataSet ds = ExecuteDataset(ref objDatabaseHelper, sSQLCmd, arrayParams);
                if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
                {
                    return ds.Tables[0].Rows[0];
                }
            }
            catch (System.Exception /*ex*/)
            {
            }
            return null;
        }

        /// <summary>
        /// Returns the first column of the first row, or null for a null helper, a missing
        /// connection or any failure. The finally closes the connection after the value has been
        /// read.
        /// </summary>
        public static object ExecuteScalar(ref DatabaseMicrosoftSqliteHelper objDatabaseHelper, string sSQLCmd, params object[] arrayParams)
        {
            Microsoft.Data.Sqlite.SqliteConnection objConnection = null;
            try
            {
                if (objDatabaseHelper == null)
                {
                    return null;
                }
                Microsoft.Data.Sqlite.SqliteCommand objSQLiteCmd = new Microsoft.Data.Sqlite.SqliteCommand();
                objConnection = objDatabaseHelper.GetSQLiteConnectionEx();
                if (objConnection == null)
                {
                    return null;
                }
                objConnection.Open();
                PrepareCommand(objSQLiteCmd, objConnection, sSQLCmd, arrayParams);
                return objSQLiteCmd.ExecuteScalar();
            }
            catch (System.Exception /*ex*/)
            {
            }
            finally
            {
                try
                {
                    CloseConnection(ref objConnection);
                }
                catch (System.Exception /*ex*/)
                {
                }
            }

            return null;
        }
        #endregion
        #region SQLite数据库LINQ操作函数
        /// <summary>
        /// Selects every column of the named table. A call with only the helper and one string
        /// binds here, not to the params overload below, because C# prefers a candidate that needs
        /// no params expansion, so that string is taken as a table name.
        /// </summary>
        public static List<T> GetTableData<T>(ref DatabaseMicrosoftSqliteHelper objDatabaseHelper, string sTableName) where T : class
        {
            List<T> ret = new List<T>();
            try
            {
                string sSQLCmd = "select * from " + sTableName;
                // The result of GetTableDataEx replaces the initial empty list, so this can still
                // return null when the helper is null or no connection is built.
                ret = GetTableDataEx<T>(ref objDatabaseHelper, sSQLCmd);
            }
            catch (System.Exception /*ex*/)
            {
            }
            return ret;
        }
        /// <summary>
        /// 由对象obj的属性得到的sql语句如：select ID,FRONTCAMERAID,FRONTCAMERAPIC... from imagesignalevent order by OPERATETIME desc,ID asc
        /// 或者 select a.FRONTCAMERAID,a.IMG_ID... from IMAGESIGNALEVENT a join IMAGESIGNALTYPE b on b.SIGNALTYPEID = a.SIGNALTYPEID order by a.OPERATETIME desc, a.ID asc
        /// 对象成员必须与数据库字段一样，而数量不一定必须要与数据库一样多，可实现增量更新和覆盖更新
        /// </summary>
        /// <param name="objDatabaseHelper"></param>
        /// <param name="sFullSql"></param>
        /// <returns></returns>
        public static List<T> GetTableDataEx<T>(ref DatabaseMicrosoftSqliteHelper objDatabaseHelper, string sFullSql) where T : class
        {
            // Returns null for a null helper or a missing connection. Returns an empty list when
            // the query throws, because that error is swallowed inside the using block.
            List<T> ret = null;
            Microsoft.Data.Sqlite.SqliteConnection objConnection = null;
            try
            {
                if (objDatabaseHelper == null)
                {
                    return ret;
                }
                ret = new List<T>();
                objConnection = objDatabaseHelper.GetSQLiteConnectionEx();
                if (objConnection == null)
                {
                    return null;
                }
                objConnection.Open();
                using (SQLiteDataContext db = new SQLiteDataContext(objConnection))
                {
                    try
                    {
                        // ToList runs the query to completion while the connection is open, before
                        // the finally closes it.
                        ret = db.ExecuteQuery<T>(sFullSql).ToList<T>();
                    }
                    catch (System.Exception /*ex*/)
                    {
                    }
                    db.SubmitChanges();
                }
            }
            catch (System.Exception /*ex*/)
            {
            }
            finally
            {
                try
                {
                    CloseConnection(ref objConnection);
                }
                catch (System.Exception /*ex*/)
                {
                }
            }
            return ret;
        }

        /// <summary>
        /// Closes only connections that are neither Closed nor Broken and ignores a null reference.
        /// The ref variable is not reset, so the caller still holds the closed object.
        /// </summary>
        private static void CloseConnection(ref Microsoft.Data.Sqlite.SqliteConnection objSQLiteConnection)
        {
            try
            {
                if (objSQLiteConnection != null && objSQLiteConnection.State != ConnectionState.Closed && objSQLiteConnection.State != System.Data.ConnectionState.Broken)
                {
                    objSQLiteConnection.Close();
                }
            }
            catch (System.Exception /*ex*/)
            {
            }
        }
        /// <summary>
        /// SQL语句类似"select * from ImageSignalEvent where (ID >= @iID)",parameter类似new SQLiteParameter { ParameterName = "@iID", Value = id, DbType = DbType.Int32 }
        /// 对象成员必须与数据库字段一样，而数量不一定必须要与数据库一样多，可实现增量更新和覆盖更新
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="sSQLCmd"></param>
        /// <param name="parameter"></param>
        /// <returns></returns>
        public static List<T> GetTableData<T>(ref DatabaseMicrosoftSqliteHelper objDatabaseHelper, string sSQLCmd, params object[] parameter) where T : class
        {
            // Follows the same flow as GetTableDataEx, with the values handed to the data
            // context's ExecuteQuery. With no values at all the call binds to the table-name
            // overload above, so this form needs at least one value or an explicit null array.
            List<T> ret = null;
            Microsoft.Data.Sqlite.SqliteConnection objConnection = null;
            try
            {
                if (objDatabaseHelper == null)
                {
                    return ret;
                }
                ret = new List<T>();
                objConnection = objDatabaseHelper.GetSQLiteConnectionEx();
                if (objConnection == null)
                {
                    return null;
                }
                objConnection.Open();
                using (SQLiteDataContext db = new SQLiteDataContext(objConnection))
                {
                    try
                    {
                        ret = (parameter == null) ? db.ExecuteQuery<T>(sSQLCmd).ToList<T>() : db.ExecuteQuery<T>(sSQLCmd, parameter).ToList<T>();
                    }
                    catch (System.Exception /*ex*/)
                    {
                    }
                    db.SubmitChanges();
                }
            }
            catch (System.Exception /*ex*/)
            {
            }
            finally
            {
                try
                {
                    CloseConnection(ref objConnection);
                }
                catch (System.Exception /*ex*/)
                {
                }
            }
            return ret;
        }
        #endregion
        #region SQLite数据表数据操作函数

        //创建插入批量数据
        public static bool BatchInsert<T>(ref DatabaseMicrosoftSqliteHelper objDatabaseHelper, string sTableName, List<T> listDatas)
        {
            Microsoft.Data.Sqlite.SqliteConnection objConnection = null;
            try
            {
                if (objDatabaseHelper == null)
                {
                    return false;
                }
                if (listDatas == null || listDatas.Count <= 0)
                {
                    return false;
                }
                // Property names and order come from the first item's runtime type and are reused
                // for every item, so all items must expose the same properties.
                T objData = listDatas[0];

                PropertyInfo[] propertyInfos = objData.GetType().GetProperties();

                List<string> listProperties = new List<string>();
                string paramAppend = "";

                //遍历对应的属性，生成一个带参数插入语句
                foreach (PropertyInfo property in propertyInfos)
                {
                    listProperties.Add(property.Name);
                    // Builds one named placeholder per property: properties ID and Name give
                    // "@ID,@Name" once the trailing comma is removed. A type with no public
                    // properties makes Remove(-1) throw, and the method returns false.
                    paramAppend += @"@" + property.Name + ",";
                }
                paramAppend = paramAppend.Remove(paramAppend.Length - 1);

                objConnection = objDatabaseHelper.GetSQLiteConnectionEx();
                if (objConnection == null)
                {
                    return false;
                }
                objConnection.Open();
                // VALUES without a column list fills columns by position, so the property order
                // must match the table's column order and count. REPLACE INTO deletes a row that
                // clashes on a unique or primary key and then inserts the new one.
                string sSQLCmdTmp = @"REPLACE INTO " + sTableName + " VALUES(" + paramAppend + ")";
                using (var objSQLiteCmd = new Microsoft.Data.Sqlite.SqliteCommand(sSQLCmdTmp, objConnection))
                {
                    // All rows go through one transaction: either every item is written, or the
                    // first failure rolls all of them back and false is returned.
                    using (Microsoft.Data.Sqlite.SqliteTransaction objSQLiteTransaction = objConnection.BeginTransaction())
                    {
                        try
                        {
                            objSQLiteCmd.Transaction = objSQLiteTransaction;
                            objSQLiteCmd.CommandText = sSQLCmdTmp;
                            //只把值一个值一个进着装进去
                            foreach (T objItemData in listDatas)
                            {
                                // Parameters are rebuilt for each item while the command text
                                // stays the same.
                                objSQLiteCmd.Parameters.Clear();
                                for (int i = 0; i < listProperties.Count; i++)
                                {
                                    //参数化插入数据
                                    object objValue = propertyInfos[i].GetValue(objItemData, null);
                                    if (objValue == null)
                                    {
                                        // A null property value is written as an empty string, not
                                        // as SQL NULL.
                                        objValue = string.Empty;
                                    }
                                    objSQLiteCmd.Parameters.AddWithValue("@" + listProperties[i], objValue);
                                }
                                objSQLiteCmd.ExecuteNonQuery();
                            }
                        }
                        catch (System.Exception /*ex*/)
                        {
                            objSQLiteTransaction.Rollback();
                            return false;
                        }
                        objSQLiteTransaction.Commit();
                    }
                }
            }
            catch (System.Exception /*ex*/)
            {
                return false;
            }
            finally
            {
                try
                {
                    CloseConnection(ref objConnection);
                }
                catch (System.Exception /*ex*/)
                {
                }
            }
            return true;
        }
        //清空数据表的所有数据
        public static bool DeleteTableData(ref DatabaseMicrosoftSqliteHelper objDatabaseHelper, string sTableName)
        {
            Microsoft.Data.Sqlite.SqliteConnection objConnection = null;
            try
            {
                if (objDatabaseHelper == null)
                {
                    return false;
                }
                objConnection = objDatabaseHelper.GetSQLiteConnectionEx();
                if (objConnection == null)
                {
                    return false;
                }
                objConnection.Open();
                // Deletes every row but keeps the table and its schema. The table name is pasted
                // into the statement as given, and true is returned whatever the row count.
                string sSQLCmdTmp = @"delete from " + sTableName;
                using (var objSQLiteCmd = new Microsoft.Data.Sqlite.SqliteCommand(sSQLCmdTmp, objConnection))
                {
                    objSQLiteCmd.CommandText = sSQLCmdTmp;
                    objSQLiteCmd.ExecuteNonQuery();
                }
                return true;
            }
            catch (System.Exception /*ex*/)
            {
            }
            finally
            {
                try
                {
                    CloseConnection(ref objConnection);
                }
                catch (System.Exception /*ex*/)
                {
                }
            }
            return false;
        }

        #endregion
        #endregion
        #region 内部使用辅助函数
        /// <summary>
        /// Opens the connection if needed, clears earlier parameters and points the command at the
        /// SQL. Any failure is swallowed, leaving the command only as far as it was prepared.
        /// </summary>
        private static void PrepareCommand(Microsoft.Data.Sqlite.SqliteCommand objSQLiteCmd, Microsoft.Data.Sqlite.SqliteConnection objConnection, string sSQLCmd, params object[] arrayParams)
        {
            try
            {
                if (objConnection == null)
                {
                    return;
                }
                if (objConnection.State != System.Data.ConnectionState.Open)
                {
                    objConnection.Open();
                }
                objSQLiteCmd.Parameters.Clear();
                objSQLiteCmd.Connection = objConnection;
                objSQLiteCmd.CommandText = sSQLCmd;
                objSQLiteCmd.CommandType = CommandType.Text; // require System.Data
                // CommandTimeout is measured in seconds.
                objSQLiteCmd.CommandTimeout = 30; // set timeout

                // With arrayParams {5, "A"}, the SQL "select * from t where ID >= ?1 and NAME =
                // ?2" receives 5 and "A". A null array adds no parameters.
                if (arrayParams != null)
                {
                    foreach (object parameter in arrayParams)
                    {
                        // Parameters are named ?1, ?2... in the order of arrayParams, so they bind
                        // by position to the ?1, ?2... placeholders in the SQL text (this driver
                        // binds no parameter without a name, and no bare ?).
                        objSQLiteCmd.Parameters.AddWithValue("?" + (objSQLiteCmd.Parameters.Count + 1), parameter);
                    }
                }
            }
            catch (System.Exception /*ex*/)
            {
            }
        }

        private static bool JudgeNCreateDirectory(string sPath)
        {
            bool bIsCreateSuccessfully = false;
            try
            {
                // Normalizes to backslashes and collapses doubled backslashes, then treats any
                // path containing a dot as one that ends in a file name.
                if (sPath.Contains('/'))
                {
                    sPath = sPath.Replace('/', '\\');
                }
                if (sPath.Contains(@"\\"))
                {
                    sPath = sPath.Replace(@"\\", @"\");
                }
                //允许传入路径为全路径名称，若判断出输入字符串认为最后一个[\\]之后的为文件名，最后一个[\\]之前的为路径，考虑带文件名只有文件后缀
                if (sPath.Contains('.'))
                {
                    // Any dot triggers the cut, including one in a folder name: "D:\VMS\v1.2"
                    // becomes "D:\VMS".
                    sPath = sPath.Substring(0, sPath.LastIndexOf('\\'));
                }
                //路径末尾补上“\”
                if (sPath.LastIndexOf('\\') < sPath.Length - 1)
                {
                    // A trailing backslash is added, so "D:\VMS" becomes "D:\VMS\".
                    sPath = sPath + @"\";
                }
                // If a file already exists at the path, no folder can go there, so false is
                // returned without creating anything.
                if (System.IO.File.Exists(sPath))
                {
                    return bIsCreateSuccessfully;
                }
                if (!Directory.Exists(sPath))
                {
                    Directory.CreateDirectory(sPath);
                }
                // Existence is checked again after CreateDirectory, and only a folder that now
                // exists gives true.
                if (!Directory.Exists(sPath))
                {
                    return bIsCreateSuccessfully;
                }
                bIsCreateSuccessfully = true;
            }
            catch (System.Exception /*ex*/)
            {
            }
            return bIsCreateSuccessfully;
        }

        /// <summary>
        /// Behaves like CloseConnection: null, Closed and Broken connections are left alone, and
        /// the caller's variable is not cleared.
        /// </summary>
        private static void CloseDbConnection(ref Microsoft.Data.Sqlite.SqliteConnection objSQLiteConnection)
        {
            try
            {
                if (objSQLiteConnection != null && objSQLiteConnection.State != ConnectionState.Closed && objSQLiteConnection.State != System.Data.ConnectionState.Broken)
                {
                    objSQLiteConnection.Close();
                }
            }
            catch (System.Exception /*ex*/)
            {
            }
        }
        /// <summary>
        /// Joins the columns as "name type" separated by commas: {ID: "INTEGER PRIMARY KEY", NAME:
        /// "TEXT"} for table T gives "CREATE TABLE T(ID INTEGER PRIMARY KEY,NAME TEXT);". Entries
        /// with a null type are skipped, and columns follow the dictionary's enumeration order.
        /// </summary>
        public static void GetCreateTableSQL(string sTableName, ref Dictionary<string, string> dicDstWantedColumnNames, out string sCreateTableSQL)
        {
            sCreateTableSQL = string.Empty;
            try
            {
                sCreateTableSQL = @"CREATE TABLE " + sTableName + @"(";
                // The flag puts a comma before every column except the first one written, so a
                // skipped first entry leaves no leading comma.
                bool bIsFirstColumn = true;
                foreach (var itemColumn in dicDstWantedColumnNames)
                {
                    try
                    {
                        if (itemColumn.Key == null || itemColumn.Value == null)
                        {
                            continue;
                        }
                        if (!bIsFirstColumn)
                        {
                            sCreateTableSQL = sCreateTableSQL + ",";
                        }
                        else
                        {
                            bIsFirstColumn = false;
                        }
                        sCreateTableSQL = sCreateTableSQL + itemColumn.Key + @" " + itemColumn.Value;
                    }
                    catch (System.Exception /*ex*/)
                    {
                    }
                }
                // If every entry is skipped, the text is "CREATE TABLE T();", which SQLite rejects
                // as a syntax error.
                sCreateTableSQL = sCreateTableSQL + ");";
            }
            catch (System.Exception /*ex*/)
            {
            }
        }

        /// <summary>
        /// Builds one ALTER statement per missing column, because SQLite's ALTER TABLE adds one
        /// column at a time: a missing NAME of type TEXT gives "ALTER TABLE T ADD NAME TEXT".
        /// </summary>
        public static void GetTableALTERAddColumnSQL(string sTableName, ref Dictionary<string, string> dicDstWantedColumnNames, ref List<string> listLackOfColumnNames, out List<string> listAlterAddSQL)
        {
            listAlterAddSQL = null;
            try
            {
                // Empty inputs leave listAlterAddSQL null, which CheckOrCreateOneTable checks
                // before running anything.
                if (dicDstWantedColumnNames == null || dicDstWantedColumnNames.Count <= 0)
                {
                    return;
                }
                if (listLackOfColumnNames == null || listLackOfColumnNames.Count <= 0)
                {
                    return;
                }
                listAlterAddSQL = new List<string>();
                string sAlterAddBase = @"ALTER TABLE " + sTableName + @" ADD ";
                foreach (var sLackColumnName in listLackOfColumnNames)
                {
                    try
                    {
                        string sFullAlterSQL = string.Empty;
                        // Names that are empty or have no entry in the wanted set are skipped, so
                        // the list can be shorter than listLackOfColumnNames.
                        if (sLackColumnName == null || sLackColumnName.Length <= 0 || !dicDstWantedColumnNames.ContainsKey(sLackColumnName))
                        {
                            continue;
                        }
                        sFullAlterSQL = sAlterAddBase;
                        sFullAlterSQL = sFullAlterSQL + sLackColumnName + @" " + dicDstWantedColumnNames[sLackColumnName];
                        listAlterAddSQL.Add(sFullAlterSQL);
                    }
                    catch (System.Exception /*ex*/)
                    {
                    }
                }
            }
            catch (System.Exception /*ex*/)
            {
            }
        }
        #endregion
    }
}
