/*
 * Holds one record of the "IVYTA" table as thirteen string properties, each serialized by Json.NET
 * under its column code, and moves those values between the record and other shapes. The CopyDatas
 * overloads fill a record from a cloud model, from three import row types or from another record.
 * ResetAllDatasToEmpty clears it. The static helpers connect records with the query screen: one
 * builds the list of queryable columns, one reads entered values back into a condition record, and
 * one turns a queue of records into display rows. Each method catches its own exceptions and hands
 * them to ExceptionHelper.ExceptionParser, so callers see false or an unchanged result rather than
 * an exception.
 */
using CynoNia.Defines;
using CynoNia.Model.Wins;
using CynoNia.Model.WinApi;
using WeltaRia.Defines;
using Newtonsoft.Json;
using System;
using System.Collections.Concurrent;
using System.Collections.ObjectModel;

namespace WeltaRia.FactoryTable
{
    /// <summary>
    /// Each column code constant is used three ways: as the JSON property name, as the _TableName
    /// of a query item, and as the key matched in GetIVYTAQueryCondiction. Renaming one code
    /// therefore changes the serialized data and the query mapping together.
    /// </summary>
    public class IVYTATableValue
    {
        /// <summary>
        /// 默认表名
        /// </summary>
        public static string _sTableName = "IVYTA";

        //表属性
        // 小机箱的 SN
        public const string _sTA001 = "TA001";
        /// <summary>
        /// Each Mark string is the label paired with its code in InitIVYTADataContext, so it is the
        /// text shown for that column in the query item list.
        /// </summary>
        public const string _sTA001Mark = "TA001：SN号";
        // 小机箱的 MAC
        public const string _sTA002 = "TA002";
        public const string _sTA002Mark = "TA002：MAC地址";
        // 小机箱的 UID
        public const string _sTA005 = "TA005";
        public const string _sTA005Mark = "TA005：UID";
        // 工单号
        public const string _sTA007 = "TA007";
        public const string _sTA007Mark = "TA007：工单号";
        // 机型
        public const string _sTA009 = "TA009";
        public const string _sTA009Mark = "TA009：机型";
        // 生产批次
        public const string _sIV001 = "IV001";
        public const string _sIV001Mark = "IV001：生产批次";
        //批次时间
        public const string _sIV002 = "IV002";
        public const string _sIV002Mark = "IV002：批次时间";
        /// <summary>
        /// No CopyDatas overload fills IV004 through IV008 from an outside source. Only the
        /// record-to-record copy, the query condition mapping and the reset write them.
        /// </summary>
        public const string _sIV003 = "IV003";
        public const string _sIV003Mark = "IV003：";
        public const string _sIV004 = "IV004";
        public const string _sIV004Mark = "IV004：";
        public const string _sIV005 = "IV005";
        public const string _sIV005Mark = "IV005：";
        public const string _sIV006 = "IV006";
        public const string _sIV006Mark = "IV006：";
        public const string _sIV007 = "IV007";
        public const string _sIV007Mark = "IV007：";
        public const string _sIV008 = "IV008";
        public const string _sIV008Mark = "IV008：";

        #region 表属性定义
        // 小机箱的 SN
        [JsonProperty(_sTA001)]
        public string _sTA001Value
        {
            // Serialized as "TA001". It is filled from the import SN, from an SN generated out of
            // the UID, or from the cloud licenseNum.
            get; set;
        }
         // 小机箱的 MAC
        [JsonProperty(_sTA002)]
        public string _sTA002Value
        {
            // Only the full import row and the record-to-record copy set the MAC value.
            get; set;
        }
        // 小机箱的 UID
        [JsonProperty(_sTA005)]
        public string _sTA005Value
        {
            // In the cloud copy this becomes licenseNum and secretCode joined by "@". In the
            // imports it is the raw UID.
            get; set;
        }
        // 工单号
        [JsonProperty(_sTA007)]
        public string _sTA007Value
        {
            get; set;
        }
        // 机型
        [JsonProperty(_sTA009)]
        public string _sTA009Value
        {
            get; set;
        }
        // 生产批次
        [JsonProperty(_sIV001)]
        public string _sIV001Value
        {
            get; set;
        }
        //批次时间
        [JsonProperty(_sIV002)]
        public string _sIV002Value
        {
            // Every CopyDatas overload except the record-to-record copy stamps this with the
            // current local time, formatted "yyyy-MM-dd HH:mm:ss", when it is still empty. An
            // existing batch time is kept.
            get; set;
        }
        /// <summary>
        /// Set from the cloud model id when one exists, or from the IV003 column of the
        /// UID/IV001/IV003 import.
        /// </summary>
        [JsonProperty(_sIV003)]
        public string _sIV003Value
        {
            get; set;
        }
        [JsonProperty(_sIV004)]
        public string _sIV004Value
        {
            get; set;
        }
        [JsonProperty(_sIV005)]
        public string _sIV005Value
        {
            get; set;
        }        [JsonProperty(_sIV006)]
        public string _sIV006Value
        {
            get; set;
        }
        [JsonProperty(_sIV007)]
        public string _sIV007Value
        {
            get; set;
        }    
        [JsonProperty(_sIV008)]
        public string _sIV008Value
        {
            get; set;
        }
        #endregion

        /// <summary>
        /// Uses string.Empty rather than null, so later emptiness checks and display bindings see
        /// an empty value. GetIVYTAQueryCondiction calls this before filling, so any column without
        /// a condition ends up empty.
        /// </summary>
        public void ResetAllDatasToEmpty()
        {
            try
            {
                this._sTA001Value = string.Empty;
                this._sTA002Value = string.Empty;
                this._sTA005Value = string.Empty;
                this._sTA007Value = string.Empty;
                this._sTA009Value = string.Empty;
                this._sIV001Value = string.Empty;
                this._sIV002Value = string.Empty;
                this._sIV003Value = string.Empty;
                this._sIV004Value = string.Empty; ;
                this._sIV005Value = string.Empty;
                this._sIV006Value = string.Empty;
                this._sIV007Value = string.Empty;
                this._sIV008Value = string.Empty;

            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// Validates before writing anything. A null model, an empty licenseNum, secretCode or
        /// produceCode, or status 3 returns false and leaves every field as it was.
        /// </summary>
        public bool CopyDatas(CynoNia.Defines.CloudDefines.DeviceIdCloudModel objDeviceIdCloudModel)
        {
            bool bRes = false;
            try
            {
                string sTmpValue = string.Empty;
                if( objDeviceIdCloudModel == null ) {  return bRes; }
                sTmpValue = objDeviceIdCloudModel.licenseNum;
                if (StringHelper.IsEmpty(ref  sTmpValue)) { return bRes; }
                string secretCode = objDeviceIdCloudModel.secretCode;
                if (StringHelper.IsEmpty(ref secretCode)) { return bRes; }
                string produceCode = objDeviceIdCloudModel.produceCode;
                if (StringHelper.IsEmpty(ref produceCode)) { return bRes; }
                if (objDeviceIdCloudModel.status == 3) { return bRes; }

                // The chained assignment sets both TA005 and the temporary to licenseNum. The next
                // line reuses that temporary for the SN. Example: licenseNum "A1" and secretCode
                // "K" give TA001 "A1" and TA005 "A1@K".
                this._sTA005Value  =  sTmpValue = objDeviceIdCloudModel.licenseNum;
                this._sTA001Value = sTmpValue;
                this._sTA005Value = this._sTA005Value + "@" + objDeviceIdCloudModel.secretCode;
                this._sIV001Value = objDeviceIdCloudModel.produceCode;
                // IV003 is overwritten only when the model and its id are both present. Otherwise
                // any earlier IV003 value stays in place.
                if (objDeviceIdCloudModel.model != null)
                {
                    sTmpValue = objDeviceIdCloudModel.model.id;
                    if (!StringHelper.IsEmpty(ref sTmpValue))
                    {
                        this._sIV003Value = objDeviceIdCloudModel.model.id;
                    }
                }
                // The check reads the record's existing batch time, not anything from the cloud
                // model. A record reused for several calls keeps its first timestamp.
                sTmpValue = _sIV002Value;
                if (StringHelper.IsEmpty(ref sTmpValue))
                {
                    _sIV002Value = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                }
                // Reaching this point means every field above has been written, so true signals a
                // complete copy.
                bRes = true;
            }
            catch (Exception ex)
            {

                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
            return bRes;
        }

        /// <summary>
        /// The ref parameter is only read, never replaced. UID and IV001 are written before the SN
        /// is generated, so those fields change even when the method returns false.
        /// </summary>
        public bool CopyDatas(ref IVYTAFileUidIV001 objIVYTAImportTableData)
        {
            bool bRes = false;
            try
            {
                this._sTA005Value = objIVYTAImportTableData.UID;
                this._sIV001Value = objIVYTAImportTableData.IV001;
                string sTmp;
                sTmp = _sIV002Value;
                if (StringHelper.IsEmpty(ref sTmp))
                {
                    _sIV002Value = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                }

                // The result depends entirely on GenSNFromUid. Whatever it places in its out value
                // is stored as the SN, including on failure.
                bRes = StringHelper.GenSNFromUid(objIVYTAImportTableData.UID, out sTmp);
                this._sTA001Value = sTmp;



            }
            catch (Exception ex)
            {

                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
            return bRes;
        }
        /// <summary>
        /// This works like the UID/IV001 overload and also copies IV003. The returned value again
        /// comes only from SN generation.
        /// </summary>
        public bool CopyDatas(ref IVYTAFileUidIIV001V003 objIVYTAImportTableData)
        {
            bool bRes = false;
            try
            {
                this._sTA005Value = objIVYTAImportTableData.UID;
                this._sIV001Value = objIVYTAImportTableData.IV001;
                this._sIV003Value = objIVYTAImportTableData.IV003;
                string sTmp;
                sTmp = _sIV002Value;
                if (StringHelper.IsEmpty(ref sTmp))
                {
                    _sIV002Value = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                }

                bRes = StringHelper.GenSNFromUid(objIVYTAImportTableData.UID, out sTmp);
                this._sTA001Value = sTmp;
               

            }
            catch (Exception ex)
            {

                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
            return bRes;
        }
        /// <summary>
        /// Copies seven columns directly with no validation. Empty or null source values are stored
        /// as they are, except IV002, which is then stamped if empty. IV003 through IV008 keep
        /// their previous values.
        /// </summary>
        public bool CopyDatas(ref IVYTAImportFileData objIVYTAImportTableData)
        {
            bool bRes = false;
            try
            {
                this._sTA001Value = objIVYTAImportTableData.SN;
                this._sTA002Value = objIVYTAImportTableData.MAC;
                this._sTA005Value = objIVYTAImportTableData.UID;
                this._sTA007Value = objIVYTAImportTableData.TA007;
                this._sTA009Value = objIVYTAImportTableData.TA009;
                this._sIV001Value = objIVYTAImportTableData.IV001;
                this._sIV002Value = objIVYTAImportTableData.IV002;
                string sTmp;
                sTmp = _sIV002Value;
                if (StringHelper.IsEmpty(ref sTmp))
                {
                    _sIV002Value = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                }
                // Only an exception during the copy leaves the result false.
                bRes = true;
            }
            catch (Exception ex)
            {

                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
            return bRes;
        }

        /// <summary>
        /// Copies all thirteen values from the given record. If the input is null, the first read
        /// throws, the exception is caught, and this record is left unchanged.
        /// </summary>
        public void CopyDatas(ref IVYTATableValue objInputIVYTATableValue)
        {
            try
            {
                _sTA001Value= objInputIVYTATableValue._sTA001Value;
                _sTA002Value= objInputIVYTATableValue._sTA002Value;
                _sTA005Value= objInputIVYTATableValue._sTA005Value;
                _sTA007Value = objInputIVYTATableValue._sTA007Value;
                _sTA009Value = objInputIVYTATableValue._sTA009Value;
                _sIV001Value= objInputIVYTATableValue._sIV001Value;
                _sIV002Value = objInputIVYTATableValue._sIV002Value;
                _sIV003Value = objInputIVYTATableValue._sIV003Value;
                _sIV004Value = objInputIVYTATableValue._sIV004Value;
                _sIV005Value = objInputIVYTATableValue._sIV005Value;
                _sIV006Value= objInputIVYTATableValue._sIV006Value;
                _sIV007Value= objInputIVYTATableValue._sIV007Value;
                _sIV008Value= objInputIVYTATableValue._sIV008Value;
            }
            catch (Exception ex)
            {

                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// Clears the collection, then adds one item per column in a fixed order: TA001, TA002,
        /// TA005, TA007, TA009, then IV001 through IV008. That order matches _ResultValue1 through
        /// _ResultValue13 in ParaseIVYTAQueryResults. A null collection returns silently.
        /// </summary>
        public static void InitIVYTADataContext(ref ObservableCollection<QueryItemModule> dicIVYTAQueryItemModules)
        {
            try
            {
                if (dicIVYTAQueryItemModules == null) { return; }
                dicIVYTAQueryItemModules.Clear();//先清理掉

                // _TableName carries the column code, which GetIVYTAQueryCondiction later matches.
                // _ItemValue is left for the user to enter.
                dicIVYTAQueryItemModules.Add(new QueryItemModule() { _TableName = IVYTATableValue._sTA001, _ItemName = IVYTATableValue._sTA001Mark });
                dicIVYTAQueryItemModules.Add(new QueryItemModule() { _TableName = IVYTATableValue._sTA002, _ItemName = IVYTATableValue._sTA002Mark });
                dicIVYTAQueryItemModules.Add(new QueryItemModule() { _TableName = IVYTATableValue._sTA005, _ItemName = IVYTATableValue._sTA005Mark });
                dicIVYTAQueryItemModules.Add(new QueryItemModule() { _TableName = IVYTATableValue._sTA007, _ItemName = IVYTATableValue._sTA007Mark });
                dicIVYTAQueryItemModules.Add(new QueryItemModule() { _TableName = IVYTATableValue._sTA009, _ItemName = IVYTATableValue._sTA009Mark });

                dicIVYTAQueryItemModules.Add(new QueryItemModule() { _TableName = IVYTATableValue._sIV001, _ItemName = IVYTATableValue._sIV001Mark });
                dicIVYTAQueryItemModules.Add(new QueryItemModule() { _TableName = IVYTATableValue._sIV002, _ItemName = IVYTATableValue._sIV002Mark });
                dicIVYTAQueryItemModules.Add(new QueryItemModule() { _TableName = IVYTATableValue._sIV003, _ItemName = IVYTATableValue._sIV003Mark });
                dicIVYTAQueryItemModules.Add(new QueryItemModule() { _TableName = IVYTATableValue._sIV004, _ItemName = IVYTATableValue._sIV004Mark });
                dicIVYTAQueryItemModules.Add(new QueryItemModule() { _TableName = IVYTATableValue._sIV005, _ItemName = IVYTATableValue._sIV005Mark });
                dicIVYTAQueryItemModules.Add(new QueryItemModule() { _TableName = IVYTATableValue._sIV006, _ItemName = IVYTATableValue._sIV006Mark });
                dicIVYTAQueryItemModules.Add(new QueryItemModule() { _TableName = IVYTATableValue._sIV007, _ItemName = IVYTATableValue._sIV007Mark });
                dicIVYTAQueryItemModules.Add(new QueryItemModule() { _TableName = IVYTATableValue._sIV008, _ItemName = IVYTATableValue._sIV008Mark });
            }
            catch (Exception ex)
            {

                ExceptionHelper.ExceptionParser(false, ref ex, true);

            }
        }

        /// <summary>
        /// Builds one display row per record, with the columns mapped to _ResultValue1 through
        /// _ResultValue13 in the same order as the query items. The queue is enumerated, not
        /// dequeued, so the source records remain in it.
        /// </summary>
        public static bool ParaseIVYTAQueryResults(ref ConcurrentQueue<IVYTATableValue> queueSourceIVYTATableValues, ref ObservableCollection<QueryResultModule> dicIVYTAQueryResultModules)
        {
            bool bRes = false;
            try
            {
                if (dicIVYTAQueryResultModules == null) { return bRes; }
                // The output is cleared before the source is checked. A null or empty queue
                // therefore returns false and also leaves the display empty.
                dicIVYTAQueryResultModules.Clear();//先清理掉
                if ((queueSourceIVYTATableValues == null) ||
                    (queueSourceIVYTATableValues.Count <= 0)) { return bRes; }
                // Enumerating a ConcurrentQueue walks a snapshot taken when the loop starts.
                // Records enqueued during the loop are not shown.
                foreach (IVYTATableValue objIVYTATableValue in queueSourceIVYTATableValues)
                {
                    QueryResultModule objQueryResultModule = new QueryResultModule()
                    {
                        _ResultValue1 = objIVYTATableValue._sTA001Value,
                        _ResultValue2 = objIVYTATableValue._sTA002Value,
                        _ResultValue3 = objIVYTATableValue._sTA005Value,
                        _ResultValue4 = objIVYTATableValue._sTA007Value,
                        _ResultValue5 = objIVYTATableValue._sTA009Value,
                        _ResultValue6 = objIVYTATableValue._sIV001Value,
                        _ResultValue7 = objIVYTATableValue._sIV002Value,
                        _ResultValue8 = objIVYTATableValue._sIV003Value,  
                        _ResultValue9 = objIVYTATableValue._sIV004Value,
                        _ResultValue10 = objIVYTATableValue._sIV005Value,
                        _ResultValue11 = objIVYTATableValue._sIV006Value,
                        _ResultValue12 = objIVYTATableValue._sIV007Value,
                        _ResultValue13 = objIVYTATableValue._sIV008Value                     
                    };
                    dicIVYTAQueryResultModules.Add(objQueryResultModule);
                }
                // True also covers the case where rows were added. A queue with records always
                // produces exactly that many rows unless an exception stops the loop.
                bRes = true;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
            return bRes;
        }

        /// <summary>
        /// Turns user-entered query items into a condition record. The result is true only if at
        /// least one item mapped onto a known column.
        /// </summary>
        public static bool GetIVYTAQueryCondiction(ref ObservableCollection<QueryItemModule> dicIVYTAQueryItemModules,
                                                      ref IVYTATableValue objDstIVYTATableValue)
        {
            bool bRes = false;
            try
            {
                if (objDstIVYTATableValue == null) { return bRes; }
                if (dicIVYTAQueryItemModules == null) { return bRes; }
                if (dicIVYTAQueryItemModules.Count <= 0) { return bRes; }
                // The target is reset only after the null and empty checks pass. When the method
                // returns early, the target keeps its old values.
                objDstIVYTATableValue.ResetAllDatasToEmpty();
                string sTmpTableName, sTmpTableMark, sTmpTableValue;
                sTmpTableName = string.Empty; sTmpTableMark = string.Empty;
                sTmpTableValue = string.Empty;
                foreach (QueryItemModule objTmpQueryItemModule in dicIVYTAQueryItemModules)
                {
                    // Each item has its own try, so one failing item is logged and the loop
                    // continues with the next.
                    try
                    {
                        sTmpTableName = objTmpQueryItemModule._TableName;
                        sTmpTableMark = objTmpQueryItemModule._ItemName;
                        sTmpTableValue = objTmpQueryItemModule._ItemValue;
                        // Items with no column code or no value are skipped, so unfilled query
                        // fields add no condition.
                        if (StringHelper.IsEmpty(ref sTmpTableName)) { continue; }
                        if (StringHelper.IsEmpty(ref sTmpTableValue)) { continue; }
                        // Only space characters are removed, including those inside the value.
                        // Example: " A 1 " becomes "A1". Tabs and other whitespace are kept.
                        if (sTmpTableValue.Contains(" "))
                        {
                            sTmpTableValue = sTmpTableValue.Replace(" ", "");
                        }
                        // Checked again because a value made only of spaces becomes empty after
                        // removal and must not become a condition.
                        if (StringHelper.IsEmpty(ref sTmpTableValue)) { continue; }
                        // Comparison is exact and case-sensitive against the column codes. If two
                        // items share a code, the later one in the collection wins.
                        if (sTmpTableName == IVYTATableValue._sTA001)
                        {
                            objDstIVYTATableValue._sTA001Value = sTmpTableValue;
                        }
                        else if (sTmpTableName == IVYTATableValue._sTA002)
                        {
                            objDstIVYTATableValue._sTA002Value = sTmpTableValue;
                        }
                        else if (sTmpTableName == IVYTATableValue._sTA005)
                        {
                            objDstIVYTATableValue._sTA005Value = sTmpTableValue;
                        }
                        else if (sTmpTableName == IVYTATableValue._sTA007)
                        {
                            objDstIVYTATableValue._sTA007Value = sTmpTableValue;
                        }
                        else if (sTmpTableName == IVYTATableValue._sTA009)
                        {
                            objDstIVYTATableValue._sTA009Value = sTmpTableValue;
                        }
                        else if (sTmpTableName == IVYTATableValue._sIV001)
                        {
                            objDstIVYTATableValue._sIV001Value = sTmpTableValue;
                        }
                        else if (sTmpTableName == IVYTATableValue._sIV002)
                        {
                            objDstIVYTATableValue._sIV002Value = sTmpTableValue;
                        }
                        else if (sTmpTableName == IVYTATableValue._sIV003)
                        {
                            objDstIVYTATableValue._sIV003Value = sTmpTableValue;
                        }
                        else if (sTmpTableName == IVYTATableValue._sIV004)
                        {
                            objDstIVYTATableValue._sIV004Value = sTmpTableValue;
                        }
                        else if (sTmpTableName == IVYTATableValue._sIV005)
                        {
                            objDstIVYTATableValue._sIV005Value = sTmpTableValue;
                        }
                        else if (sTmpTableName == IVYTATableValue._sIV006)
                        {
                            objDstIVYTATableValue._sIV006Value = sTmpTableValue;
                        }
                        else if (sTmpTableName == IVYTATableValue._sIV007)
                        {
                            objDstIVYTATableValue._sIV007Value = sTmpTableValue;
                        }
                        else if (sTmpTableName == IVYTATableValue._sIV008)
                        {
                            objDstIVYTATableValue._sIV008Value = sTmpTableValue;
                        }
                        else
                        {
                            // An unknown code is skipped without setting the result, so it cannot
                            // make the method report success.
                            continue;
                        }
                        // Reached only after a value was written to a known column. One such item
                        // is enough for true.
                        bRes = true;
                    }
                    catch (Exception ex)
                    {
                        ExceptionHelper.ExceptionParser(false, ref ex, true);
                    }
                }
            }
            catch (Exception ex)
            {

                // Reached only if something outside the per-item handling throws. Any result
                // already set to true is still returned.
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
            return bRes;
        }
    }
}
