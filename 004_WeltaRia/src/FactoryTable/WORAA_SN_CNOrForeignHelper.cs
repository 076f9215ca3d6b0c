/*
 * Reads and writes rows of the WORAA table by building SQL from WORAATableValue objects, with the
 * same layering as the UIDTT helper. Unlike that helper, these methods take no connection string:
 * the data-switcher calls that run the SQL receive only the table type and the text.
 * GenerateExcuteSqlEx turns the non-empty AA001 to AA003 values into a set list or a condition
 * list and collects them in a column map. QueryAllTableInfos feeds its conditions into
 * QueryAllTableInfosEx, which wraps them in a capped select run by QueryAllTableInfosByFullSql,
 * and UpdateOrInsertWORAAInfos tries UpdateTableInfos and inserts from the filled map when that
 * returns false. ReportDevNeedToResetCloudOrder is separate: it checks two device identifiers and
 * passes them to CmdDataSwitcherHelper.
 */
using System;
using CynoNia.Model.Wins;
using System.Data;
using Newtonsoft.Json;
using System.Collections.Concurrent;
using System.Collections.Generic;
using CynoNia.Model.WinApi;
namespace WeltaRia.FactoryTable
{
    /// <summary>
    /// All members are static, so callers use the class without an instance.
    /// </summary>
    public class WORAA_SN_CNOrForeignHelper
    {

        /// <summary>
        /// Used for insert generation and as a parameter default; the select and update texts spell
        /// WORAA out literally.
        /// </summary>
        private const string _sTableName = "WORAA";

        /// <summary>
        /// Identifies WORAA to each DataSwitcherHelper call in this class.
        /// </summary>
        private static readonly Defines.FactoryTableType _nFactoryTableType = Defines.FactoryTableType.WORAA;
        private static readonly WeltaRia.DatabaseHelper.TableColumnInfosNRowValues _objTableColumnInfosNRowValues = new WeltaRia.DatabaseHelper.TableColumnInfosNRowValues();

        #region  Method


        /// <summary>
        /// Runs a complete select through DataSwitcherHelper.QueryWORAATableValues; no connection
        /// string is passed from here. The out values are reset first so they are assigned even if
        /// the call throws.
        /// </summary>
        public static bool QueryAllTableInfosByFullSql(
            bool bIsRemoteServerInterface,        
            string sQuerySql, out ConnectionState nOleDbStatus, out ConcurrentQueue<WORAATableValue> queueWORAATableValues, bool bIsNoLockNumToQueryAllRecords = false)
        {
            queueWORAATableValues = null;
            nOleDbStatus = ConnectionState.Closed;
            bool bGetValueRet = false;
            try
            {
                bGetValueRet = DataInterface.DataSwitcherHelper.QueryWORAATableValues(bIsRemoteServerInterface, _nFactoryTableType, sQuerySql, out nOleDbStatus, out queueWORAATableValues, bIsNoLockNumToQueryAllRecords);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return bGetValueRet;
        }


        /// <summary>
        /// Passes a device MAC and UID to CmdDataSwitcherHelper.ReportDevNeedToResetCloudOrder and
        /// returns its success flag along with the upload data, upload results and error text it
        /// reports. All out strings start empty and the status starts Closed, so they keep those
        /// values when the input check rejects the call.
        /// </summary>
        public static bool ReportDevNeedToResetCloudOrder(string sDevMac, string sDevUid, out ConnectionState nOleDbStatus, out string sUploadDatas, out string sUploadResults, out string sReturnErrorMsg)
        {
            sUploadDatas = string.Empty;
            nOleDbStatus = ConnectionState.Closed;
            sReturnErrorMsg = string.Empty;
            sUploadResults = string.Empty;
            bool bReportOkOrNg = false;
            try
            {
                // If StringHelper.IsEmptyOrSpace flags either argument, the method returns false
                // without calling the command helper.
                if (StringHelper.IsEmptyOrSpace(ref sDevMac) || StringHelper.IsEmptyOrSpace(ref sDevUid))
                {
                    return bReportOkOrNg;
                }

                bReportOkOrNg = DataInterface.CmdDataSwitcherHelper.ReportDevNeedToResetCloudOrder(sDevMac, sDevUid, out nOleDbStatus, out sUploadDatas, out sUploadResults, out sReturnErrorMsg);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return bReportOkOrNg;
        }



        /// <summary>
        /// Wraps sSqlEx, which is raw condition text without the where keyword, in a capped select;
        /// for example "AA002='X'" gives "select Top 5000 *  from WORAA where AA002='X'". Null or
        /// empty leaves the select unfiltered. At most 5000 rows come back, with no order clause
        /// choosing which.
        /// </summary>
        public static bool QueryAllTableInfosEx(bool bIsRemoteServerInterface, string sSqlEx, out ConnectionState nOleDbStatus, out ConcurrentQueue<WORAATableValue> queueWORAATableValues)
        {
            queueWORAATableValues = null;
            nOleDbStatus = ConnectionState.Closed;
            bool bGetValueRet = false;
            try
            {
                string sQuerySql = "select Top 5000 *  from WORAA";
                if (sSqlEx != null && sSqlEx.Length > 0)
                {
                    sQuerySql += " where " + sSqlEx;
                }
                bGetValueRet = QueryAllTableInfosByFullSql(bIsRemoteServerInterface, sQuerySql, out nOleDbStatus, out queueWORAATableValues, false);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return bGetValueRet;
        }
        /// <summary>
        /// Builds equality tests from objQueryDepends and != tests from objQueryDenyDepends, joins
        /// them with and, and runs them through QueryAllTableInfosEx. For example, depend AA001="A"
        /// with deny AA003="Z" gives "AA001='A' and AA003!='Z'". With no non-empty value on either
        /// object, the query is unfiltered.
        /// </summary>
        public static bool QueryAllTableInfos(bool bIsRemoteServerInterface,
            ref WORAATableValue objQueryDepends,ref WORAATableValue objQueryDenyDepends,out ConnectionState nOleDbStatus, out ConcurrentQueue<WORAATableValue> queueWORAATableValues , string sTableName = _sTableName)
        {
            queueWORAATableValues = null;
            nOleDbStatus = ConnectionState.Closed;
            bool bGetValueRet = false;
            try
            {
                bool bIsUpdateSetPartSql = false;
                bool bIsExistWhereFields = false;
                string sSqlEx = string.Empty;
                Dictionary<string, WeltaRia.DatabaseHelper.ColumnNameNValue> listColumnNameValueMapForInsertUsageOnly = null;
                Dictionary<string, WeltaRia.DatabaseHelper.ColumnNameNValue> listBindUpdateDenyCols = null;
                string sSqlExTmp;
                // The column map filled here is not used; a query needs only the condition text.
                GenerateExcuteSqlEx(bIsUpdateSetPartSql, ref objQueryDepends, out sSqlExTmp, ref listColumnNameValueMapForInsertUsageOnly);
                if (sSqlExTmp != null && sSqlExTmp.Length > 0)
                {
                    bIsExistWhereFields = true;
                    sSqlEx += sSqlExTmp;
                }
                string sSqlExTmpDeny;
                // Deny criteria use their own map and bIsDenyDepend set to true, which turns each
                // comparison into !=.
                GenerateExcuteSqlEx(bIsUpdateSetPartSql, ref objQueryDenyDepends, out sSqlExTmpDeny, ref listBindUpdateDenyCols, true);
                if (sSqlExTmpDeny != null && sSqlExTmpDeny.Length > 0)
                {
                    // The and joiner is added only after existing equality conditions.
                    sSqlEx += (bIsExistWhereFields ? " and " : "") + sSqlExTmpDeny;
                }

                bGetValueRet = QueryAllTableInfosEx(bIsRemoteServerInterface, sSqlEx, out nOleDbStatus, out queueWORAATableValues);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return bGetValueRet;
        }



        /// <summary>
        /// Tries UpdateTableInfos first. When it returns false, the column map that attempt filled
        /// becomes an insert run through ExcuteNoQuery. Returns true after a successful update and
        /// otherwise the insert's success flag.
        /// </summary>
        public static bool UpdateOrInsertWORAAInfos(ref WORAATableValue objTableNeedUpdateValues,  ref WORAATableValue objQueryDepends, ref WORAATableValue objQueryDenyDepends, out ConnectionState nOleDbStatus)
        {
            nOleDbStatus = ConnectionState.Closed;
            try
            {
                Dictionary<string, WeltaRia.DatabaseHelper.ColumnNameNValue> listColumnNameValueMapForInsertUsageOnly = null;
                if (!UpdateTableInfos(ref objTableNeedUpdateValues, ref objQueryDepends,ref objQueryDenyDepends, out nOleDbStatus, ref listColumnNameValueMapForInsertUsageOnly))
                {
                    string sSql;
             
                    // When the set part was non-empty, the map also holds the equality-criteria
                    // columns, so the inserted row carries the values it was looked up by as well
                    // as the new ones.
                    DataInterface.DataHelper.GenerateInsertSQL(_sTableName, ref listColumnNameValueMapForInsertUsageOnly, out sSql);

                    string sExcutedSql;
                    // The out string from ExcuteNoQuery is discarded.
                    return DataInterface.DataSwitcherHelper.ExcuteNoQuery(_nFactoryTableType, sSql, out sExcutedSql, out nOleDbStatus);
                }
                  return true;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return false;
        }
        /// <summary>
        /// Builds and runs "update WORAA set ... where ...": objTableNeedUpdateValues supplies the
        /// comma-joined set list, objQueryDepends the = tests and objQueryDenyDepends the != tests.
        /// Example: set AA002="B" with depend AA001="A" gives "update WORAA set AA002='B' where
        /// AA001='A'". Unlike the UIDTT version, the built text is not returned to the caller.
        /// </summary>
        public static bool UpdateTableInfos(ref WORAATableValue objTableNeedUpdateValues, 
            ref WORAATableValue objQueryDepends, 
            ref WORAATableValue objQueryDenyDepends, 
            out ConnectionState nOleDbStatus, 
            ref Dictionary<string, WeltaRia.DatabaseHelper.ColumnNameNValue> listColumnNameValueMapForInsertUsageOnly)
        {
            bool bRet = false;
            nOleDbStatus = ConnectionState.Closed;
            try
            {
                string sSql = "update WORAA";
                bool bIsUpdateSetPartSql = true;
                string sSqlEx;
                GenerateExcuteSqlEx(bIsUpdateSetPartSql, ref objTableNeedUpdateValues, out sSqlEx, ref listColumnNameValueMapForInsertUsageOnly);
                // With nothing to set, no statement is run and the method returns false; the
                // caller then falls back to an insert built from whatever the set pass put in the
                // map.
                if (StringHelper.IsEmpty(ref sSqlEx))
                {
                    return bRet;
                }
                sSql += " set " + sSqlEx;

                bool bIsExistWhereFields = false;
                    //Equalence dependencies.
                    string sSqlExTmp;
                // Shares the map with the set pass. Existing keys are not overwritten, so a column
                // given both a new value and a criterion keeps the new value.
                GenerateExcuteSqlEx(false,
                    ref objQueryDepends, out sSqlExTmp, ref listColumnNameValueMapForInsertUsageOnly);
                if (sSqlExTmp != null && sSqlExTmp.Length > 0)
                {
                    bIsExistWhereFields = true;
                    sSql += " where " + sSqlExTmp;
                }
                //Deny dependencies.
                Dictionary<string, WeltaRia.DatabaseHelper.ColumnNameNValue> listBindUpdateDenyCols = null;
                string sSqlExTmpDeny;
                GenerateExcuteSqlEx(false, ref objQueryDenyDepends, out sSqlExTmpDeny, ref listBindUpdateDenyCols, true);
                if (sSqlExTmpDeny != null && sSqlExTmpDeny.Length > 0)
                {
                    // With no conditions at all, no where clause is added and the update covers
                    // every WORAA row.
                    sSql += (bIsExistWhereFields ? " and " : " where ") + sSqlExTmpDeny;
                }
                string sExcutedSql;
                bRet = DataInterface.DataSwitcherHelper.ExcuteNoQuery(_nFactoryTableType, sSql, out sExcutedSql, out nOleDbStatus);
                if (!bRet)
                {
                    return bRet;
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return bRet;
        }





        /// <summary>
        /// Maps each generic row dictionary to a WORAATableValue, matching AA001 to AA003
        /// case-insensitively through an else-if chain and ignoring other columns. The output queue
        /// is created on the first row, so an empty input leaves it null. A null input makes the
        /// foreach throw, which also ends with a null output.
        /// </summary>
        internal static void GenerateRowValuesToWORAAContainer(ref ConcurrentQueue<WeltaRia.DatabaseHelper.TableOneRowValue> queueTableOneRowValues, out ConcurrentQueue<WORAATableValue> queueWORAATableValues)
        {
            queueWORAATableValues = null;
            try
            {
                string sColumnNameProcess = string.Empty;
                WORAATableValue objWORAATableValue;
                foreach (WeltaRia.DatabaseHelper.TableOneRowValue objTable in queueTableOneRowValues)
                {
                    objWORAATableValue = new WORAATableValue();
                    foreach (KeyValuePair<string, string> objItem in objTable._dicOneRowValues)
                    {
                        sColumnNameProcess = objItem.Key;
                        // A failure on one column is handled here, and the row goes on with the
                        // next column.
                        try
                        {

                            if (string.Compare(sColumnNameProcess, "AA001", StringComparison.OrdinalIgnoreCase) == 0)
                            {
                                objWORAATableValue._sAA001Value = objItem.Value;
                            }

                            else if (string.Compare(sColumnNameProcess, "AA002", StringComparison.OrdinalIgnoreCase) == 0)
                            {
                                objWORAATableValue._sAA002Value = objItem.Value;
                            }

                            else if (string.Compare(sColumnNameProcess, "AA003", StringComparison.OrdinalIgnoreCase) == 0)
                            {
                                objWORAATableValue._sAA003Value = objItem.Value;
                            }
                        }
                        catch (Exception ex)
                        {
                            ExceptionHelper.ExceptionParser(false, ref ex);

                        }
                    }
                    if (queueWORAATableValues == null)
                    {
                        queueWORAATableValues = new ConcurrentQueue<WORAATableValue>();
                    }
                    queueWORAATableValues.Enqueue(objWORAATableValue);

                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// Works like the UIDTT helper's builder, for AA001 to AA003. Each non-null, non-empty
        /// value becomes the column name, = or !=, and the quote-doubled value in single quotes,
        /// joined by a comma in set mode or by " and " in condition mode. Example: AA001="A" and
        /// AA002="it's" give "AA001='A',AA002='it''s'" in set mode. Each used column is also added
        /// to the map unless its key is already present.
        /// </summary>
        internal static void GenerateExcuteSqlEx(bool bIsUpdateSetPartSql, ref WORAATableValue objQueryDepends, out string sSqlEx, ref Dictionary<String, WeltaRia.DatabaseHelper.ColumnNameNValue> listColumnNameValueMapForInsertUsageOnly, bool bIsDenyDepend = false)
        {
            sSqlEx = string.Empty;
            try
            {
                // A null object returns empty text and leaves the map as passed, even when that
                // map is null.
                if (objQueryDepends == null)
                {
                    return;
                }
                if (listColumnNameValueMapForInsertUsageOnly == null)
                {
                    listColumnNameValueMapForInsertUsageOnly = new Dictionary<string, WeltaRia.DatabaseHelper.ColumnNameNValue>();
                }
                string sTmpSplit = bIsUpdateSetPartSql ? "," : " and ";
                string sEqualOrNotEqual = bIsDenyDepend ? "!='" : "='";
                if (objQueryDepends._sAA001Value != null && objQueryDepends._sAA001Value.Length > 0)
                {
                    if ((sSqlEx != null && sSqlEx.Length > 0))
                    {
                        sSqlEx += sTmpSplit;
                    }
					// Because empty values are skipped, a single space stands for an empty string.
					// The rewrite is made on the caller's object, so reusing that object later
					// skips this column.
					if (objQueryDepends._sAA001Value == " ")
					{
						objQueryDepends._sAA001Value = "";
					}
                    // Only the SQL text is escaped; the map keeps the raw value.
                    sSqlEx += "AA001" + sEqualOrNotEqual + objQueryDepends._sAA001Value.Replace("'", "''") + "'";

                       
                    // The first value stored for a key is kept.
                    if (!listColumnNameValueMapForInsertUsageOnly.ContainsKey("AA001"))
                    { 
                     
                        listColumnNameValueMapForInsertUsageOnly.Add("AA001", new WeltaRia.DatabaseHelper.ColumnNameNValue() { Name = "AA001", Value = objQueryDepends._sAA001Value });    
                    }


                    
                }

                // AA002 and then AA003 repeat these steps, so the output order follows the column
                // numbers.
                if (objQueryDepends._sAA002Value != null && objQueryDepends._sAA002Value.Length > 0)
                {
                    if ((sSqlEx != null && sSqlEx.Length > 0))
                    {
                        sSqlEx += sTmpSplit;
                    }
					if (objQueryDepends._sAA002Value == " ")
					{
						objQueryDepends._sAA002Value = "";
					}
                    sSqlEx += "AA002" + sEqualOrNotEqual + objQueryDepends._sAA002Value.Replace("'", "''") + "'";

                       
                    if (!listColumnNameValueMapForInsertUsageOnly.ContainsKey("AA002"))
                    { 
                     
                        listColumnNameValueMapForInsertUsageOnly.Add("AA002", new WeltaRia.DatabaseHelper.ColumnNameNValue() { Name = "AA002", Value = objQueryDepends._sAA002Value });    
                    }


                    
                }

                if (objQueryDepends._sAA003Value != null && objQueryDepends._sAA003Value.Length > 0)
                {
                    if ((sSqlEx != null && sSqlEx.Length > 0))
                    {
                        sSqlEx += sTmpSplit;
                    }
					if (objQueryDepends._sAA003Value == " ")
					{
						objQueryDepends._sAA003Value = "";
					}
                    sSqlEx += "AA003" + sEqualOrNotEqual + objQueryDepends._sAA003Value.Replace("'", "''") + "'";

                       
                    if (!listColumnNameValueMapForInsertUsageOnly.ContainsKey("AA003"))
                    { 
                     
                        listColumnNameValueMapForInsertUsageOnly.Add("AA003", new WeltaRia.DatabaseHelper.ColumnNameNValue() { Name = "AA003", Value = objQueryDepends._sAA003Value });    
                    }


                    
                }


            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        #endregion Method
    }
}
