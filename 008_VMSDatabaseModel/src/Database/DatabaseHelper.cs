using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Permissions;
namespace VMSDatabase.Model.Database
{
    public class DatabaseHelper
    {
        /// <summary>
        /// Chooses which stored password a connection opens with (SetPassword) and which one
        /// TestDbSecurity may change it to; Type1 to Type3 are steps in a chain, and Type4 is the
        /// step every data operation uses.
        /// </summary>
        private enum DbAdaptType
        {
            Type1,
            Type2,
            Type3,
            Type4
        }

		private bool _bIsInited = false;

        /// <summary>
        /// When true, the main file path, the main connection string and the password chain are
        /// used; when false, the test path and test connection string are used and no password is
        /// set or changed.
        /// </summary>
        private bool _bIsDatabaseNeedPwd = true;

        private string _sDatabaseFileFullPath = string.Empty;
        private string _sSqliteConnString = string.Empty;

        /// <summary>
        /// The three passwords used in order by SetPassword: Type2 opens with _sDatabaseOriginal,
        /// Type3 with _sDatabaseAdapter, and Type4 with _sDatabaseAdapter1.
        /// </summary>
        private string _sDatabaseOriginal = string.Empty;
        private string _sDatabaseAdapter = string.Empty;
        private string _sDatabaseAdapter1 = string.Empty;

        /// <summary>
        /// Used in place of the main path and connection string whenever _bIsDatabaseNeedPwd is
        /// false.
        /// </summary>
        private string _sTestDatabaseFileFullPath = string.Empty;
        private string _sSqliteTestConnString = string.Empty;

        #region initialize

        /// <summary>
        /// Stores all settings and marks the helper as initialized. The body only assigns fields,
        /// so it returns true. Calling it again overwrites every setting.
        /// </summary>
        public bool InitDbHelper(bool bIsDatabaseNeedPwd,
            string sDatabaseFilePath,
            string sSqliteConnString,
            string sDatabaseOriginal,
            string sDatabaseAdapter,
            string sDatabaseAdapter1,
            string sTestDatabaseFilePath,
            string sSqliteTestConnString)
        {
            try
            {
                this._bIsDatabaseNeedPwd = bIsDatabaseNeedPwd;
                this._sDatabaseFileFullPath = sDatabaseFilePath;
                this._sSqliteConnString = sSqliteConnString;
                this._sDatabaseOriginal = sDatabaseOriginal;
                this._sDatabaseAdapter = sDatabaseAdapter;
                this._sDatabaseAdapter1 = sDatabaseAdapter1;

                this._sTestDatabaseFileFullPath = sTestDatabaseFilePath;
                this._sSqliteTestConnString = sSqliteTestConnString;

                this._bIsInited = true;
            }
            catch (Exception)
            {
            }

            return this._bIsInited;
        }

        /// <summary>
        /// delete a bad database file if asked to,
        /// and make sure the directory of the database file exists.
        /// </summary>
        public bool CheckCreateDatabaseFile(ref bool bIsBadDatabase, ref bool bIsDataBaseFileDeleted)
        {
            try
            {
                // Picks the same file that CheckSQLiteConnection will connect to, based on the
                // password flag.
                string sDataBaseFilePath = this._bIsDatabaseNeedPwd ? this._sDatabaseFileFullPath : this._sTestDatabaseFileFullPath;

                // The caller's flag is reset through the ref parameter, so deleting a bad file
                // happens only once per flag the caller sets.
                if (bIsBadDatabase)
                {
                    bIsBadDatabase = false;

                    if (File.Exists(sDataBaseFilePath))
                    {
                        File.Delete(sDataBaseFilePath);
                    }
                }

                // Example: "C:/data/vms.db" becomes "C:\data\vms.db", and the directory taken
                // below is "C:\data". A path with no backslash makes Substring throw, and the
                // empty catch then lets the method return true.
                if (sDataBaseFilePath.Contains("/"))
                {
                    sDataBaseFilePath = sDataBaseFilePath.Replace("/", "\\");
                }

                string sDirectoryName = sDataBaseFilePath.Substring(0, sDataBaseFilePath.LastIndexOf('\\'));

                if (sDirectoryName == null || sDirectoryName.Length <= 0)
                {
                    return false;
                }

                if (!Directory.Exists(sDirectoryName))
                {
                    Directory.CreateDirectory(sDirectoryName);
                }

                // This runs again after Directory.CreateDirectory so that the directory's
                // existence is confirmed by JudgeNCreateDirectory's own check.
                if (!JudgeNCreateDirectory(sDirectoryName))
                {
                    return false;
                }
            }
            catch (Exception)
            {
            }

            return true;
        }
        #endregion

        #region private methods

        #region generic api for database operation

        /// <summary>
        /// check whether table column names are less than expected
        /// </summary>
        /// <param name="sCheckTableName"></param>
        /// <param name="dicColumnNameNTypesAboutToEnsure"></param>
        /// <param name="nCheckDBTableStatus"></param>
        /// <param name="listLackOfColumnNames"></param>
        /// <param name="listNeedRebuildColumnNames"></param>
        public void TableHasLackColumnNames(string sCheckTableName,
            ref Dictionary<string, string> dicColumnNameNTypesAboutToEnsure,
            out DatabaseDefines.CheckDBTableStatus nCheckDBTableStatus,
            out List<string> listLackOfColumnNames,
            out List<string> listNeedRebuildColumnNames,
            out List<string> listNeedDelColumnNames)
        {
            // Starts as OK and is overwritten by each problem found, so the final value is the
            // last category assigned. NeedDelColumn is assigned after the other two, so it wins
            // over them; the three lists carry the full detail.
            nCheckDBTableStatus = DatabaseDefines.CheckDBTableStatus.TableStatusOK;

            SQLiteConnection objConnection = null;
            listLackOfColumnNames = null;
            listNeedRebuildColumnNames = null;
            listNeedDelColumnNames = null;

            try
            {
                listLackOfColumnNames = new List<string>();
                listNeedRebuildColumnNames = new List<string>();
                listNeedDelColumnNames = new List<string>();

                Dictionary<string/*column name*/, string/*column type*/> dicColumnNames = new Dictionary<string, string>();

                objConnection = GetSQLiteConnectionEx(DbAdaptType.Type4);
                objConnection.Open();

                SQLiteCommand objSQLiteCmd = objConnection.CreateCommand();

                objSQLiteCmd.CommandText = string.Format(@"PRAGMA table_info('{0}')", (sCheckTableName ?? string.Empty).Replace("'", "''"));

                SQLiteDataReader objReader = objSQLiteCmd.ExecuteReader();
                try
                {
                    int nColumnCount = 0;

                    if (!objReader.HasRows)
                    {
                        nCheckDBTableStatus = DatabaseDefines.CheckDBTableStatus.TableNotExist;
                        return;
                    }

                    while (objReader.Read())
                    {
                        if (objReader.FieldCount <= 0)
                        {
                            nCheckDBTableStatus = DatabaseDefines.CheckDBTableStatus.TableNotExist;
                            return;
                        }

                        // This dictionary uses the default, case-sensitive string comparer, so a
                        // wanted "Name" does not match a live "name".
                        dicColumnNames.Add(objReader[1].ToString(), objReader[2].ToString());
                        ++nColumnCount;
                    }

                    bool bNeedModify = false;
                    string sTypeWanted = string.Empty;
                    string sTypeCur = string.Empty;
                    
                    // Each wanted column is either missing (added to the lack list) or present, in
                    // which case its type may be checked and the column added to the rebuild list.
                    foreach (var pairColumnNameNType in dicColumnNameNTypesAboutToEnsure)
                    {
                        if (!dicColumnNames.ContainsKey(pairColumnNameNType.Key))
                        {
                            nCheckDBTableStatus = DatabaseDefines.CheckDBTableStatus.LackColumn;
                            listLackOfColumnNames.Add(pairColumnNameNType.Key);

                            continue;
                        }

                        bNeedModify = false;
                        sTypeCur = dicColumnNames[pairColumnNameNType.Key];
                        sTypeWanted = pairColumnNameNType.Value;

                        // An empty or null wanted type turns off the type check for that column,
                        // so only its presence matters.
                        if (sTypeWanted != null && sTypeWanted.Length > 0)
                        {
                            if (sTypeCur == null || sTypeCur.Length <= 0)
                            {
                                bNeedModify = true;
                            }
                            else
                            {
                                // The match is a case-insensitive substring test with spaces
                                // removed. For example, wanted "integer primary key" becomes
                                // "INTEGERPRIMARYKEY", which contains the live "INTEGER", so that
                                // column passes. Wanted "TEXT" against a live "VARCHAR(50)" fails
                                // and the column is marked for rebuild.
                                sTypeWanted = sTypeWanted.ToUpper().Replace(" ", "");
                                sTypeCur = sTypeCur.ToUpper().Replace(" ", "");

                                if (!sTypeWanted.Contains(sTypeCur))
                                {
                                    bNeedModify = true;
                                }
                            }

                            if (bNeedModify)
                            {
                                nCheckDBTableStatus = DatabaseDefines.CheckDBTableStatus.NeedModifyColumn;
                                listNeedRebuildColumnNames.Add(pairColumnNameNType.Key);
                            }
                        }
                    }

                    // A live column absent from the wanted dictionary is marked for deletion,
                    // which makes CheckOrCreateOneTable drop and recreate the whole table.
                    foreach (var pairColumnNameNTypeCur in dicColumnNames)
                    {
                        if (!dicColumnNameNTypesAboutToEnsure.ContainsKey(pairColumnNameNTypeCur.Key))
                        {
                            nCheckDBTableStatus = DatabaseDefines.CheckDBTableStatus.NeedDelColumn;
                            listNeedDelColumnNames.Add(pairColumnNameNTypeCur.Key);
                        }
                    }
                }
                catch (Exception)
                {
                }
                finally
                {
                    try
                    {
                        objReader.Close();
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            catch (Exception)
            {
                nCheckDBTableStatus = DatabaseDefines.CheckDBTableStatus.NeedModifyColumn;
            }
            finally
            {
                try
                {
                    CloseDbConnection(ref objConnection);
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Applies the password for the given step to the unopened connection and returns it. The
        /// out value is the password that step may move the file to. Type1 applies none and points
        /// to _sDatabaseOriginal. Type2 and Type3 each point one step ahead. Type4 points to its
        /// own password, so changing it to that value keeps the key the same.
        /// </summary>
        private string SetPassword(DbAdaptType dbAdaptType, ref SQLiteConnection objConnection, out string sNeedUsePassword)
        {
            string sDbPassword = string.Empty;
            sNeedUsePassword = string.Empty;

            try
            {
                if (dbAdaptType == DbAdaptType.Type1)
                {
                    sDbPassword = string.Empty;
                    sNeedUsePassword = this._sDatabaseOriginal;
                }
                else if (dbAdaptType == DbAdaptType.Type2)
                {
                    objConnection.SetPassword(this._sDatabaseOriginal);

                    sDbPassword = this._sDatabaseOriginal;
                    sNeedUsePassword = this._sDatabaseAdapter;
                }
                else if (dbAdaptType == DbAdaptType.Type3)
                {
                    objConnection.SetPassword(this._sDatabaseAdapter);

                    sDbPassword = this._sDatabaseAdapter;
                    sNeedUsePassword = this._sDatabaseAdapter1;
                }
                else if (dbAdaptType == DbAdaptType.Type4)
                {
                    objConnection.SetPassword(this._sDatabaseAdapter1);

                    sDbPassword = this._sDatabaseAdapter1;
                    sNeedUsePassword = this._sDatabaseAdapter1;
                }
            }
            catch (Exception)
            {
            }

            return sDbPassword;
        }

        /// <summary>
        /// Builds an unopened connection. When no password is needed, the test connection string is
        /// used, the step argument is ignored, and sNeedUsePassword stays empty.
        /// </summary>
        private SQLiteConnection CheckSQLiteConnection(DbAdaptType dbAdaptType, out string sNeedUsePassword)
        {
            SQLiteConnection objConnection = null;
            sNeedUsePassword = string.Empty;

            try
            {
                if (this._bIsDatabaseNeedPwd)
                {
                    objConnection = new SQLiteConnection(this._sSqliteConnString);
                    SetPassword(dbAdaptType, ref objConnection, out sNeedUsePassword);
                }
                else
                {
                    objConnection = new SQLiteConnection(this._sSqliteTestConnString);
                }
            }
            catch (Exception)
            {
            }

            return objConnection;
        }

        /// <summary>
        /// get a connection
        /// </summary>
        /// <param name="nDbAdaptType"></param>
        /// <returns></returns>
        private SQLiteConnection GetSQLiteConnectionEx(DbAdaptType nDbAdaptType = DbAdaptType.Type4)
        {
            SQLiteConnection objConnection = null;
            string sNeedUsePassword = string.Empty;

            try
            {
                // Before InitDbHelper runs this returns null. Callers then call Open on null,
                // which throws, and their catch blocks produce their failure values.
                if (!this._bIsInited)
                {
                    return objConnection;
                }

                objConnection = CheckSQLiteConnection(nDbAdaptType, out sNeedUsePassword);
            }
            catch (Exception)
            {
            }

            return objConnection;
        }

        /// <summary>
        /// Same as GetSQLiteConnectionEx, but it also returns the next-step password chosen by
        /// SetPassword.
        /// </summary>
        private SQLiteConnection GetSQLiteConnection(out string sNeedUsePassword, DbAdaptType nDbAdaptType = DbAdaptType.Type4)
        {
            SQLiteConnection objConnection = null;
            sNeedUsePassword = string.Empty;

            try
            {
                if (!this._bIsInited)
                {
                    return objConnection;
                }

                objConnection = CheckSQLiteConnection(nDbAdaptType, out sNeedUsePassword);
            }
            catch (Exception)
            {
            }

            return objConnection;
        }

        /// <summary>
        /// Opens the file with one step's password and, if that works, rekeys it with
        /// ChangePassword to the step's next password. Returns true only when both succeed. The
        /// connection is closed in the finally block, and the out parameter is always null on
        /// return.
        /// </summary>
        private bool TestDbSecurity(DbAdaptType nDbAdaptType, out SQLiteConnection objSQLiteConnection)
        {
            bool bRet = false;
            objSQLiteConnection = null;

            try
            {
                string sNeedUsePassword;
                objSQLiteConnection = CheckSQLiteConnection(nDbAdaptType, out sNeedUsePassword);

                objSQLiteConnection.Open();

                // Rekeying is skipped for the test database, which has no password; opening it is
                // then the whole test.
                if (objSQLiteConnection.State == ConnectionState.Open && this._bIsDatabaseNeedPwd)
                {
                    objSQLiteConnection.ChangePassword(sNeedUsePassword);
                }

                bRet = true;
            }
            catch (Exception)
            {
            }
            finally
            {
                try
                {
                    objSQLiteConnection?.Close();

                    objSQLiteConnection = null;
                }
                catch (Exception)
                {
                }
            }

            return bRet;
        }

        /// <summary>
        /// Makes sure the file opens under _sDatabaseAdapter1. It first tries Type4 directly. If
        /// that fails, it runs Type1, Type2 and Type3 in that order, and each step that opens the
        /// file rekeys it one link further along. A file keyed at any earlier stage can therefore
        /// be carried forward through the later steps.
        /// </summary>
        public bool CheckNEnsureDbSecurity()
        {
            bool bRet = false;
            SQLiteConnection objConnection = null;

            try
            {
                // The order is required: each step can only open a file that the previous step, or
                // an earlier run, has already rekeyed.
                if (!TestDbSecurity(DbAdaptType.Type4, out objConnection))
                {
                    TestDbSecurity(DbAdaptType.Type1, out objConnection);
                    TestDbSecurity(DbAdaptType.Type2, out objConnection);
                    TestDbSecurity(DbAdaptType.Type3, out objConnection);
                }

                if (objConnection != null && objConnection.State == ConnectionState.Open)
                {
                    objConnection.Close();
                }

                // This final open with Type4 is the actual test. If Open throws, the catch leaves
                // bRet false.
                objConnection = GetSQLiteConnectionEx(DbAdaptType.Type4);
                objConnection.Open();
                objConnection.Close();

                objConnection = null;

                bRet = true;
            }
            catch (Exception)
            {
            }
            finally
            {
                try
                {
                    CloseDbConnection(ref objConnection);
                }
                catch
                {
                }
            }

            return bRet;
        }


        #endregion adapt database on different software environment

        #region operate tables

        /// <summary>
        /// Returns true only if the database has at least one table and every name in
        /// listTableToCheck matches a table exactly (case-sensitive). An empty check list with a
        /// non-empty database returns true. A null list throws inside the try, so the method
        /// returns false.
        /// </summary>
        public bool CheckAllTables(ref List<string> listTableToCheck)
        {
            bool bRet = false;
            SQLiteConnection objConnection = null;

            try
            {
                objConnection = GetSQLiteConnectionEx(DbAdaptType.Type4);
                objConnection.Open();

                SQLiteCommand objSQLiteCmd = objConnection.CreateCommand();

                objSQLiteCmd.CommandText = string.Format(@"SELECT name FROM sqlite_master WHERE TYPE='table' ");
                SQLiteDataReader objReader = objSQLiteCmd.ExecuteReader();
                List<string> listRealTableNames = new List<string>();

                while (objReader.Read())
                {
                    listRealTableNames.Add(objReader.GetString(0));
                }

                // The table names are fully read into memory, so the connection can be closed
                // before the comparison loop.
                objReader.Close();
                objConnection.Close();
                objConnection = null;

                int iRealTableNameCount = listRealTableNames.Count;
                if (iRealTableNameCount <= 0)
                {
                    return false;
                }

                bool bHasMissingTable = false;

                foreach (string sTableName in listTableToCheck)
                {
                    // The first missing name ends the search, since a single miss already makes
                    // the result false.
                    string sTableNameInRealTableNameFound = listRealTableNames.Find(sTableNameTmp =>
                    {
                        return sTableNameTmp.Equals(sTableName);
                    });

                    if (sTableNameInRealTableNameFound == null)
                    {
                        bHasMissingTable = true;
                        break;
                    }
                }

                if (!bHasMissingTable)
                {
                    bRet = true;
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                try
                {
                    CloseDbConnection(ref objConnection);
                }
                catch
                {
                }
            }

            return bRet;
        }

        /// <summary>
        /// Brings one table into line with the wanted columns and reports whether a follow-up check
        /// finds it OK. A missing table, a wrong column type or an extra column causes a drop and
        /// recreate, which loses existing rows. Missing columns alone are added in place with ALTER
        /// TABLE.
        /// </summary>
        public bool CheckOrCreateOneTable(string sTableName, ref Dictionary<string/*column name*/, string/*type*/> dicDstWantedColumnNames)
        {
            bool bRet = false;
            SQLiteConnection objConnection = null;

            try
            {
                // A table with no wanted columns is rejected here, before any connection is
                // opened.
                if (sTableName == null || sTableName.Length <= 0 ||
                    dicDstWantedColumnNames == null || dicDstWantedColumnNames.Count <= 0)
                {
                    return bRet;
                }

                DatabaseDefines.CheckDBTableStatus nCheckDBTableStatus;
                List<string> listLackOfColumnNames;
                List<string> listNeedRebuildColumnNames;
                List<string> listNeedDelColumnNames;

                TableHasLackColumnNames(sTableName, ref dicDstWantedColumnNames, out nCheckDBTableStatus, out listLackOfColumnNames,
                    out listNeedRebuildColumnNames, out listNeedDelColumnNames);

                // Nothing to change, so no connection is opened.
                if (nCheckDBTableStatus == DatabaseDefines.CheckDBTableStatus.TableStatusOK)
                {
                    bRet = true;
                    return bRet;
                }

                objConnection = GetSQLiteConnectionEx(DbAdaptType.Type4);
                objConnection.Open();

                int iRetOp = 0;

                SQLiteCommand objSQLiteCmd = objConnection.CreateCommand();
                try
                {
                    // Example: wanted {Id: INTEGER, Name: TEXT} against a live table with Id, Name
                    // and Extra puts Extra in the delete list, so the table is dropped and
                    // recreated as "CREATE TABLE T(Id INTEGER,Name TEXT);".
                    if (nCheckDBTableStatus == DatabaseDefines.CheckDBTableStatus.TableNotExist ||
                        (listNeedRebuildColumnNames != null && listNeedRebuildColumnNames.Count > 0) ||
                        (listNeedDelColumnNames != null && listNeedDelColumnNames.Count > 0))
                    {
                        string sDropTableSQL = @"DROP TABLE IF EXISTS " + sTableName;
                        string sCreateTableSQL = string.Empty;
                        GetCreateTableSQL(sTableName, ref dicDstWantedColumnNames, out sCreateTableSQL);

                        objSQLiteCmd.CommandText = sDropTableSQL;
                        iRetOp = objSQLiteCmd.ExecuteNonQuery();

                        objSQLiteCmd.CommandText = sCreateTableSQL;
                        iRetOp = objSQLiteCmd.ExecuteNonQuery();
                    }
                    else
                    {
                        // Reached only when the table exists and the sole problem is missing
                        // columns. Example: a live table with only Id yields "ALTER TABLE T ADD
                        // Name TEXT".
                        if (listLackOfColumnNames != null && listLackOfColumnNames.Count > 0)
                        {
                            List<string> listAlterAddSQL;
                            GetTableALTERAddColumnSQL(sTableName, ref dicDstWantedColumnNames, ref listLackOfColumnNames, out listAlterAddSQL);

                            if (listAlterAddSQL != null)
                            {
                                foreach (string sALTERAddSQL in listAlterAddSQL)
                                {
                                    objSQLiteCmd.CommandText = sALTERAddSQL;
                                    iRetOp = objSQLiteCmd.ExecuteNonQuery();
                                }
                            }
                        }
                    }

                    // This value never reaches the caller. The re-check below either returns true
                    // or sets bRet to false, so the result depends only on that check.
                    bRet = (iRetOp == 0);
                }
                catch (Exception)
                {
                }
                finally
                {
                    try
                    {
                        objSQLiteCmd.Dispose();
                    }
                    catch (Exception)
                    {
                    }
                }

                // Runs the check again on its own connection, so the result reflects what the
                // database now holds, not just whether the statements ran.
                TableHasLackColumnNames(sTableName, ref dicDstWantedColumnNames, out nCheckDBTableStatus, out listLackOfColumnNames,
                    out listNeedRebuildColumnNames, out listNeedDelColumnNames);

                if (nCheckDBTableStatus == DatabaseDefines.CheckDBTableStatus.TableStatusOK)
                {
                    bRet = true;
                    return bRet;
                }

                bRet = false;
            }
            catch (Exception)
            {
            }
            finally
            {
                try
                {
                    CloseDbConnection(ref objConnection);
                }
                catch (Exception)
                {
                }
            }

            return bRet;
        }

        #endregion operate tables

        #endregion

        #region Execute SQLstring without query

        /// <summary>
        /// Opens a Type4 connection, runs one statement with positional parameters and returns its
        /// affected-row count. Returns 0 when the helper is null or anything fails, so 0 alone
        /// cannot tell a failure from a statement that changed no rows.
        /// </summary>
        public static int ExecuteNonQuery(ref DatabaseHelper objDatabaseHelper, string sSQLCmd, params object[] arrayParams)
        {
            int iRetValue = 0;
            SQLiteConnection objConnection = null;

            try
            {
                if (objDatabaseHelper == null)
                {
                    return iRetValue;
                }

                SQLiteCommand objSQLiteCmd = new SQLiteCommand();
                objConnection = objDatabaseHelper.GetSQLiteConnectionEx(DbAdaptType.Type4);
                objConnection.Open();

                PrepareCommand(objSQLiteCmd, objConnection, sSQLCmd, arrayParams);

                iRetValue = objSQLiteCmd.ExecuteNonQuery();
            }
            catch (Exception)
            {
            }
            finally
            {
                try
                {
                    CloseConnection(ref objConnection);
                }
                catch (Exception)
                {
                }
            }

            return iRetValue;
        }

        /// <summary>
        /// Returns null only when the helper is null. Any later failure returns the DataSet as it
        /// stood, possibly empty. The data is fully loaded before the connection is closed.
        /// </summary>
        public static DataSet ExecuteDataset(ref DatabaseHelper objDatabaseHelper, string sSQLCmd, params object[] arrayParams)
        {
            DataSet dataSet = null;
            SQLiteConnection objConnection = null;

            try
            {
                if (objDatabaseHelper == null)
                {
                    return dataSet;
                }

                dataSet = new DataSet();

                SQLiteCommand objSQLiteCmd = new SQLiteCommand();
                objConnection = objDatabaseHelper.GetSQLiteConnectionEx(DbAdaptType.Type4);
                objConnection.Open();

                PrepareCommand(objSQLiteCmd, objConnection, sSQLCmd, arrayParams);

                SQLiteDataAdapter objDataAdapter = new SQLiteDataAdapter(objSQLiteCmd);
                objDataAdapter.Fill(dataSet);
            }
            catch (Exception)
            {
            }
            finally
            {
                try
                {
                    CloseConnection(ref objConnection);
                }
                catch (Exception)
                {
                }
            }

            return dataSet;
        }

        public static SQLiteDataReader ExecuteReader(ref DatabaseHelper objDatabaseHelper, string sSQLCmd, params object[] arrayParams)
        {
            SQLiteDataReader objDataReader = null;
            SQLiteConnection objConnection = null;

            try
            {
                if (objDatabaseHelper == null)
                {
                    return objDataReader;
                }

                SQLiteCommand objSQLiteCmd = new SQLiteCommand();
                objConnection = objDatabaseHelper.GetSQLiteConnectionEx(DbAdaptType.Type4);
                objConnection.Open();

                PrepareCommand(objSQLiteCmd, objConnection, sSQLCmd, arrayParams);

                // CloseConnection ties the connection's life to the reader. Setting objConnection
                // to null keeps the finally block from closing it while the reader is still in
                // use, so the caller owns the reader and must close it to release the connection.
                objDataReader = objSQLiteCmd.ExecuteReader(CommandBehavior.CloseConnection);
                objConnection = null;
            }
            catch (Exception)
            {
            }
            finally
            {
                try
                {
                    CloseConnection(ref objConnection);
                }
                catch (Exception)
                {
                }
            }

            return objDataReader;
        }

        /// <summary>
        /// 执行查询，并返回查询所返回的结果集中的第一行。
        /// </summary>
        /// <param name="sSQLCmd">SQL语句</param>
        /// <returns></returns>
        public static DataRow ExecuteDataRow(ref DatabaseHelper objDatabaseHelper, string sSQLCmd, params object[] arrayParams)
        {
            // Reuses ExecuteDataset and returns the first row of its first table, or null when
            // there is no row or the query fails.
            try
            {
                DataSet dataSet = ExecuteDataset(ref objDatabaseHelper, sSQLCmd, arrayParams);
                if (dataSet != null && dataSet.Tables.Count > 0 && dataSet.Tables[0].Rows.Count > 0)
                {
                    return dataSet.Tables[0].Rows[0];
                }
            }
            catch (Exception)
            {
            }

            return null;
        }

        public static object ExecuteScalar(ref DatabaseHelper objDatabaseHelper, string sSQLCmd, params object[] arrayParams)
        {
            SQLiteConnection objConnection = null;

            try
            {
                if (objDatabaseHelper == null)
                {
                    return null;
                }

                SQLiteCommand objSQLiteCmd = new SQLiteCommand();
                objConnection = objDatabaseHelper.GetSQLiteConnectionEx(DbAdaptType.Type4);
                objConnection.Open();

                PrepareCommand(objSQLiteCmd, objConnection, sSQLCmd, arrayParams);

                // The finally block still runs after this return and closes the connection. The
                // scalar value has already been read by then.
                return objSQLiteCmd.ExecuteScalar();
            }
            catch (Exception)
            {
            }
            finally
            {
                try
                {
                    CloseConnection(ref objConnection);
                }
                catch (Exception)
                {
                }
            }

            return null;
        }

        #endregion

        #region sqlite database operation

        /// <summary>
        /// Get all of a table records
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="sTableName"></param>
        /// <returns></returns>
        public static List<T> GetTableData<T>(ref DatabaseHelper objDatabaseHelper, string sTableName) where T : class
        {
            List<T> listTRet = new List<T>();

            try
            {
                // A call with only a helper and one string resolves to this overload, not to the
                // params overload below, so the string is treated as a table name.
                string sGetTableDataSQL = "select * from " + sTableName;
                listTRet = GetTableDataEx<T>(ref objDatabaseHelper, sGetTableDataSQL);
            }
            catch (Exception)
            {
            }

            return listTRet;
        }

        /// <summary>
        /// Get the records returned by a full SQL statement
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="sFullSql"></param>
        /// <returns></returns>
        public static List<T> GetTableDataEx<T>(ref DatabaseHelper objDatabaseHelper, string sFullSql) where T : class
        {
            // Returns null only when the helper is null. If the query throws, the list created
            // here is returned empty. LINQ to SQL's ExecuteQuery fills each T by matching result
            // column names to T's members.
            List<T> listTRet = null;
            SQLiteConnection objConnection = null;

            try
            {
                if (objDatabaseHelper == null)
                {
                    return listTRet;
                }

                listTRet = new List<T>();

                objConnection = objDatabaseHelper.GetSQLiteConnectionEx(DbAdaptType.Type4);
                objConnection.Open();

                using (SQLiteDataContext objSQLiteDataContext = new SQLiteDataContext(objConnection))
                {
                    try
                    {
                        listTRet = objSQLiteDataContext.ExecuteQuery<T>(sFullSql).ToList();
                    }
                    catch (Exception)
                    {
                    }

                    objSQLiteDataContext.SubmitChanges();
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                try
                {
                    CloseConnection(ref objConnection);
                }
                catch (Exception)
                {
                }
            }

            return listTRet;
        }

        /// <summary>
        /// Closes only a connection that is neither Closed nor Broken, so it can be called on null
        /// or on an already closed connection.
        /// </summary>
        private static void CloseConnection(ref SQLiteConnection objSQLiteConnection)
        {
            try
            {
                if (objSQLiteConnection != null &&
                    objSQLiteConnection.State != ConnectionState.Closed &&
                    objSQLiteConnection.State != ConnectionState.Broken)
                {
                    objSQLiteConnection.Close();
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// query
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="objDatabaseHelper"></param>
        /// <param name="sSQLCmd"></param>
        /// <param name="parameter"></param>
        /// <returns></returns>
        public static List<T> GetTableData<T>(ref DatabaseHelper objDatabaseHelper, string sSQLCmd, params object[] parameter) where T : class
        {
            // LINQ to SQL's ExecuteQuery turns {0}, {1} placeholders in sSQLCmd into parameters
            // taken from these values. A query failure leaves the list empty, and a null helper
            // returns null.
            List<T> listTRet = null;
            SQLiteConnection objConnection = null;

            try
            {
                if (objDatabaseHelper == null)
                {
                    return listTRet;
                }

                listTRet = new List<T>();
                objConnection = objDatabaseHelper.GetSQLiteConnectionEx(DbAdaptType.Type4);
                objConnection.Open();

                using (SQLiteDataContext objSQLiteDataContext = new SQLiteDataContext(objConnection))
                {
                    try
                    {
                        // Only an explicit null array reaches this branch. A call with no extra
                        // arguments passes an empty array, which goes to the else branch.
                        if (parameter == null)
                        {
                            listTRet = objSQLiteDataContext.ExecuteQuery<T>(sSQLCmd).ToList();
                        }
                        else
                        {
                            listTRet = objSQLiteDataContext.ExecuteQuery<T>(sSQLCmd, parameter).ToList();
                        }
                    }
                    catch (Exception)
                    {
                    }

                    objSQLiteDataContext.SubmitChanges();
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                // 关闭数据库连接
                try
                {
                    CloseConnection(ref objConnection);
                }
                catch (Exception)
                {
                }
            }

            return listTRet;
        }

        /// <summary>
        /// Insert a batch of records
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="sTableName"></param>
        /// <param name="listDatas"></param>
        public static bool BatchInsert<T>(ref DatabaseHelper objDatabaseHelper, string sTableName, List<T> listDatas)
        {
            SQLiteConnection objConnection = null;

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

                T entity = listDatas[0];
                string strSql = "";
                // The property list comes from the first element's runtime type and is reused for
                // every row. Values are matched to table columns by position in VALUES, so the
                // type's properties must match the table's columns in count and order.
                PropertyInfo[] arrPropertyinfo = entity.GetType().GetProperties();
                List<string> arrPropNames = new List<string>();
                foreach (PropertyInfo obj in arrPropertyinfo)
                {
                    arrPropNames.Add(obj.Name);
                    strSql += "@" + obj.Name + ",";
                }
                strSql = strSql.Remove(strSql.Length - 1);

                objConnection = objDatabaseHelper.GetSQLiteConnectionEx(DbAdaptType.Type4);
                objConnection.Open();

                // Example: a type with properties Id and Name gives "REPLACE INTO T
                // VALUES(@Id,@Name)". A row whose unique key matches an existing row replaces that
                // row.
                string sSqlTmp = "REPLACE INTO " + sTableName + " VALUES(" + strSql + ")";
                using (SQLiteCommand comm = new SQLiteCommand(sSqlTmp, objConnection))
                {
                    // All rows run in one transaction. One failing row rolls back the whole batch
                    // and returns false, and nothing is committed unless every row succeeded.
                    using (SQLiteTransaction tran = objConnection.BeginTransaction())
                    {
                        try
                        {
                            comm.Transaction = tran;
                            comm.CommandText = sSqlTmp;
                            foreach (T t in listDatas)
                            {
                                comm.Parameters.Clear();
                                for (int i = 0; i < arrPropNames.Count; i++)
                                {
                                    var obj = arrPropertyinfo[i].GetValue(t, null);
                                    // Null property values are stored as empty strings, not as
                                    // NULL.
                                    if (obj == null)
                                    {
                                        obj = string.Empty;
                                    }
                                    comm.Parameters.AddWithValue("@" + arrPropNames[i], obj);
                                }
                                comm.ExecuteNonQuery();
                            }
                        }
                        catch (Exception)
                        {
                            tran.Rollback();
                            return false;
                        }

                        // This commits only when every row was inserted.
                        tran.Commit();
                    }
                }
            }
            catch (Exception)
            {
                return false;
            }
            finally
            {
                try
                {
                    CloseConnection(ref objConnection);
                }
                catch (Exception)
                {
                }
            }

            return true;
        }

        /// <summary>
        /// delete
        /// </summary>
        /// <param name="sTableName"></param>
        /// <returns></returns>
        public static bool DeleteTableData(ref DatabaseHelper objDatabaseHelper, string sTableName)
        {
            SQLiteConnection objConnection = null;

            try
            {
                if (objDatabaseHelper == null)
                {
                    return false;
                }

                objConnection = objDatabaseHelper.GetSQLiteConnectionEx(DbAdaptType.Type4);
                objConnection.Open();

                // Removes every row but leaves the table and its columns in place.
                string sSql = "delete from " + sTableName;
                using (SQLiteCommand objSQLiteCmd = new SQLiteCommand(sSql, objConnection))
                {
                    objSQLiteCmd.CommandText = sSql;
                    objSQLiteCmd.ExecuteNonQuery();
                }

                return true;
            }
            catch (Exception)
            {
            }
            finally
            {
                try
                {
                    CloseConnection(ref objConnection);
                }
                catch (Exception)
                {
                }
            }

            return false;
        }

        #endregion

        #region private method

        /// <summary>
        /// Prepare a command for execution
        /// </summary>
        /// <param name="objSQLiteCmd"></param>
        /// <param name="objConnection"></param>
        /// <param name="sSQLCmd"></param>
        /// <param name="arrayParams"></param>
        private static void PrepareCommand(SQLiteCommand objSQLiteCmd, SQLiteConnection objConnection, string sSQLCmd, params object[] arrayParams)
        {
            // Prepares a command on the given connection, opening the connection if it is not
            // already open. On a null connection it returns without preparing the command, so the
            // caller's Execute call then fails and is caught.
            try
            {
                if (objConnection == null)
                {
                    return;
                }

                if (objConnection.State != ConnectionState.Open)
                {
                    objConnection.Open();
                }

                objSQLiteCmd.Parameters.Clear();
                objSQLiteCmd.Connection = objConnection;
                objSQLiteCmd.CommandText = sSQLCmd;
                objSQLiteCmd.CommandType = CommandType.Text;
                // Timeout in seconds.
                objSQLiteCmd.CommandTimeout = 30;

                if (arrayParams != null)
                {
                    foreach (object objParm in arrayParams)
                    {
                        // Each parameter is added without a name, so the values bind by position.
                        // Example: "select * from T where Id=? and Name=?" with (5, "a") binds 5
                        // to the first placeholder and "a" to the second.
                        objSQLiteCmd.Parameters.AddWithValue(string.Empty, objParm);
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Normalize the path and create the directory it names
        /// </summary>
        /// <param name="sPath"></param>
        /// <returns></returns>
        private static bool JudgeNCreateDirectory(string sPath)
        {
            // Normalizes the path and makes sure the directory exists. Returns true only if the
            // directory exists afterwards.
            bool bRet = false;
            try
            {
                if (sPath.Contains('/'))
                {
                    sPath = sPath.Replace('/', '\\');
                }

                if (sPath.Contains("\\\\"))
                {
                    sPath = sPath.Replace("\\\\", "\\");
                }

                // Any dot in the path is taken to mean it ends in a file name, so everything after
                // the last backslash is cut. Example: "C:/data//vms.db" becomes "C:\data\\vms.db",
                // then "C:\data\vms.db", then "C:\data", and finally "C:\data\" after the step
                // below.
                if (sPath.Contains('.'))
                {
                    sPath = sPath.Substring(0, sPath.LastIndexOf('\\'));
                }

                if (sPath.LastIndexOf('\\') < sPath.Length - 1)
                {
                    sPath += "\\";
                }

                // Fails instead of creating a directory where a file already occupies the path.
                if (File.Exists(sPath))
                {
                    return bRet;
                }

                if (!Directory.Exists(sPath))
                {
                    Directory.CreateDirectory(sPath);
                }

                if (!Directory.Exists(sPath))
                {
                    return bRet;
                }

                bRet = true;
            }
            catch (Exception)
            {
            }

            return bRet;
        }

        /// <summary>
        /// Same guard as CloseConnection: it closes only a connection that is neither Closed nor
        /// Broken, and it accepts null.
        /// </summary>
        private static void CloseDbConnection(ref SQLiteConnection objSQLiteConnection)
        {
            try
            {
                if (objSQLiteConnection != null &&
                    objSQLiteConnection.State != ConnectionState.Closed &&
                    objSQLiteConnection.State != ConnectionState.Broken)
                {
                    objSQLiteConnection.Close();
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Builds the statement by concatenating names and types in the dictionary's enumeration
        /// order. Pairs with a null type are skipped. Example: "T" with {Id: "INTEGER PRIMARY KEY",
        /// Name: "TEXT"} gives "CREATE TABLE T(Id INTEGER PRIMARY KEY,Name TEXT);".
        /// </summary>
        public static void GetCreateTableSQL(string sTableName,
            ref Dictionary<string/*column name*/, string/*type*/> dicDstWantedColumnNames,
            out string sCreateTableSQL)
        {
            sCreateTableSQL = string.Empty;

            try
            {
                sCreateTableSQL = @"CREATE TABLE " + sTableName + @"(";
                bool bFirst = true;

                foreach (var pairColumnNameNType in dicDstWantedColumnNames)
                {
                    try
                    {
                        if (pairColumnNameNType.Key == null || pairColumnNameNType.Value == null)
                        {
                            continue;
                        }

                        if (!bFirst)
                        {
                            sCreateTableSQL += @",";
                        }
                        else
                        {
                            bFirst = false;
                        }

                        sCreateTableSQL += pairColumnNameNType.Key + " " + pairColumnNameNType.Value;
                        continue;
                    }
                    catch (Exception)
                    {
                    }
                }

                sCreateTableSQL += @");";
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Builds one ALTER TABLE ... ADD statement per missing column, since SQLite adds one
        /// column per ALTER statement. Leaves the output null when either input is empty, which
        /// CheckOrCreateOneTable treats as nothing to run.
        /// </summary>
        public static void GetTableALTERAddColumnSQL(string sTableName,
            ref Dictionary<string/*column name*/, string/*type*/> dicDstWantedColumnNames,
            ref List<string> listLackOfColumnNames,
            out List<string> listAlterAddSQL)
        {
            listAlterAddSQL = null;

            try
            {
                if (dicDstWantedColumnNames == null || dicDstWantedColumnNames.Count <= 0)
                {
                    return;
                }

                if (listLackOfColumnNames == null || listLackOfColumnNames.Count <= 0)
                {
                    return;
                }

                listAlterAddSQL = new List<string>();
                string sALTERAdd = @"ALTER TABLE " + sTableName + @" ADD ";

                foreach (string sLackColumnName in listLackOfColumnNames)
                {
                    try
                    {
                        string sALTERAddSQL = string.Empty;

                        if (sLackColumnName == null || sLackColumnName.Length <= 0)
                        {
                            continue;
                        }

                        // A missing name with no entry in the wanted dictionary has no type to
                        // add, so it is skipped.
                        if (!dicDstWantedColumnNames.ContainsKey(sLackColumnName))
                        {
                            continue;
                        }

                        sALTERAddSQL = sALTERAdd;
                        sALTERAddSQL += sLackColumnName + " " + dicDstWantedColumnNames[sLackColumnName];

                        listAlterAddSQL.Add(sALTERAddSQL);
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            catch (Exception)
            {
            }
        }
        #endregion
    }
}
