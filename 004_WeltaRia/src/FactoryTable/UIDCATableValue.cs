/*
 * Holds one row of the UIDCA table as nullable string properties whose JSON keys and query keys
 * come from the column constants declared here, each paired with a Mark label. These constants
 * feed three paths. The query panel path: InitUIDCADataContext builds the condition list,
 * UpdateUIDCAQueryCondiction moves values between that list and an instance, and
 * ParaseUIDCAQueryResults turns result rows into display rows. The cloud path:
 * TranslateUIDCAToCloudModel and TranslateCloudModelToUIDCA rename the CA002–CA007 keys in
 * serialized JSON. The merge path: the CopyDatas overloads, CopyDatasForUpdateToDB and
 * CopyPartialDatasFromUser. Every method catches exceptions and passes them to
 * ExceptionHelper.ExceptionParser instead of throwing.
 */
using CynoNia.Model.Wins;
using CynoNia.Model.WinApi;
using WeltaRia.Defines;
using Newtonsoft.Json;
using System;
using System.Collections.Concurrent;
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;

namespace WeltaRia.FactoryTable
{
    /// <summary>
    /// UID与产品型号对应关系表实体字段值映射表
    /// </summary>
    public partial class UIDCATableValue
    {
        /// <summary>
        /// Name of the table whose rows this type represents.
        /// </summary>
        public static string _sTableName = "UIDCA";
        //标题
        public const string _sCA001 = "CA001";
        /// <summary>
        /// Each column has a name constant and a Mark constant. The name is used as the JSON key
        /// and as the _TableName matched in the query list. The Mark is the label shown as
        /// _ItemName in that list.
        /// </summary>
        public const string _sCA001Mark = "CA001：配置批次";
        //内容
        public const string _sCA002 = "CA002";
        /// <summary>
        /// CA002 is the one title/content column that the cloud JSON renames, to name; CA001 keeps
        /// its own key there.
        /// </summary>
        public const string _sCA002Mark = "CA002：配置批次别名";

        //常量
        public const string _smodelname = "modelname";
        public const string _smodelnameMark = "modelname：设备模型名称，勿使用特殊符号";
        public const string _soemcode = "oemcode";
        public const string _soemcodeMark = "oemcode：OEM Code";
        public const string _shorcur = "horcur";
        public const string _shorcurMark = "horcur：上电后的水平方向初始步数";
        public const string _svercur = "vercur";
        public const string _svercurMark = "vercur：上电后的垂直方向初始步数";
        public const string _shormiddle = "hormiddle";
        public const string _shormiddleMark = "hormiddle：复位后水平方向需到达的步数";
        public const string _shormax = "hormax"; 
        public const string _shormaxMark = "hormax：设备水平方向实际最大步数"; //需要检测以不能大于实际值
        public const string _svermiddle = "vermiddle";
        public const string _svermiddleMark = "vermiddle：复位后垂直方向需到达的步数";
        public const string _sverdown = "verdown";
        public const string _sverdownMark = "verdown：可到达的垂直方向最大步数";
        public const string _svermost = "vermost";
        public const string _svermostMark = "vermost：设备垂直方向实际最大步数";  //需要检测以不能大于实际值
        public const string _shorstate = "horstate";
        public const string _shorstateMark = "horstate：设备水平方向电机转动方向";
        public const string _sverstate = "verstate";
        public const string _sverstateMark = "verstate：设备垂直方向电机转动方向";
        public const string _sCA003 = "CA003";
        public const string _sCA003Mark = "IOT产品ID";

        /// <summary>
        /// The constants from here on cover dayPowerValue and CA004–CA012. Of these, only
        /// CA004–CA007 are renamed to cloud keys by the translate methods.
        /// </summary>
        public const string _sdayPowerValue = "dayPowerValue";
        public const string _sdayPowerValueMark = "dayPowerValue：白天模式时输入给主控的电平值";
        public const string _sCA004 = "CA004";
        public const string _sCA004Mark = "AecMsInSndCard：设备端AEC的参数";// 完善设备端的AEC能力
        public const string _sCA005 = "CA005";
        public const string _sCA005Mark = "kvsSupported：KVS功能";// 完善设备端的KVS能力
        public const string _sCA006 = "CA006";
        public const string _sCA006Mark = "productAbility：设备模型能力集";
        public const string _sCA007 = "CA007";
        public const string _sCA007Mark = "gpioConfig：GPIO配置";
        public const string _sCA008 = "CA008";
        /// <summary>
        /// CA008 is the only column InitUIDCADataContext adds as non-editable; CA009–CA012 are not
        /// added to that list at all.
        /// </summary>
        public const string _sCA008Mark = "云标识id（仅展示，不可编辑）";//设备编号/云标识ID
        public const string _sCA009 = "CA009";
        public const string _sCA009Mark = "云平台商户Code";
        public const string _sCA010 = "CA010";
        public const string _sCA010Mark = "CA010";
        public const string _sCA011 = "CA011";
        public const string _sCA011Mark = "CA011";
        public const string _sCA012 = "CA012";
        public const string _sCA012Mark = "CA012";
        /// <summary>
        /// 注意SQLite表列名大小写不敏感，如下是真正预设的字段名，也用在数据逻辑关系的辅助变量中
        /// </summary>
        //标题-配置批次
        [JsonProperty(_sCA001)]
        public string? _sCA001Value { get; set; }  //提供了getter和setter,方便获取和设置属性值
        //内容-配置批次别名
        [JsonProperty(_sCA002)]
        public string? _sCA002Value { get; set; }
        //常量
        [JsonProperty(_smodelname)]
        public string? _smodelnameValue { get; set; }
        /// <summary>
        /// All values, numeric ones included, are strings. Range checks live in
        /// CheckValueValidation, and the query path writes "-1" for blank numeric inputs.
        /// </summary>
        [JsonProperty(_soemcode)]
        public string? _soemcodeValue { get; set; }
        [JsonProperty(_shorcur)]
        public string? _shorcurValue { get; set; }
        [JsonProperty(_svercur)]
        public string? _svercurValue { get; set; }
        [JsonProperty(_shormiddle)]
        public string? _shormiddleValue { get; set; }
        [JsonProperty(_shormax)]
        public string?  _shormaxValue { get; set; }
        [JsonProperty(_svermiddle)]
        public string? _svermiddleValue { get; set; }
        [JsonProperty(_sverdown)]
        public string? _sverdownValue { get; set; }
        [JsonProperty(_svermost)]
        public string? _svermostValue { get; set; }
        [JsonProperty(_shorstate)]
        public string? _shorstateValue { get; set; }
        [JsonProperty(_sverstate)]
        public string? _sverstateValue { get; set; }
        [JsonProperty(_sCA003)]
        public string? _sCA003Value { get; set; }

        /// <summary>
        /// Because of JsonProperty, serialization writes the constant (for example "CA004") as the
        /// key, and that key text is what the cloud translation rewrites.
        /// </summary>
        [JsonProperty(_sdayPowerValue)]
        public string? _sdayPowerValueValue { get; set; }
        [JsonProperty(_sCA004)]
        public string? _sCA004Value { get; set; }
        [JsonProperty(_sCA005)]
        public string? _sCA005Value { get; set; }
        [JsonProperty(_sCA006)]
        public string? _sCA006Value { get; set; }
        [JsonProperty(_sCA007)]
        public string? _sCA007Value { get; set; }
        [JsonProperty(_sCA008)]
        public string? _sCA008Value { get; set; }//设备编号/云标识ID
        [JsonProperty(_sCA009)]
        public string? _sCA009Value { get; set; }//云平台商户Code
        [JsonProperty(_sCA010)]
        public string? _sCA010Value { get; set; }
        [JsonProperty(_sCA011)]
        public string? _sCA011Value { get; set; }
        [JsonProperty(_sCA012)]
        public string? _sCA012Value { get; set; }

        /// <summary>
        /// 2023-11-17 实现从UIDCATableValue到云端认可的格式CloudModelJson
        ///  兼容用No.3开发平台规格163的通用设备型号字段CA002的影响规格说明
        /// </summary>
        /// <param name="objUIDCATableValue"></param>
        /// <param name="sDevModelCloudJson"></param>
        /// <returns></returns>
        public static bool TranslateUIDCAToCloudModel(in UIDCATableValue objUIDCATableValue, out string sDevModelCloudJson)
        {
            // Serializes the whole object, then renames the keys CA002–CA007 to cloud names by
            // text replacement. modelname, oemcode, the step and state fields, dayPowerValue,
            // CA001 and CA008–CA012 keep their own keys. Null properties are written as JSON null
            // under Newtonsoft's default settings.
            bool bRet = false;
            sDevModelCloudJson = string.Empty;

            try
            {
                // Keys come from the JsonProperty attributes, for example
                // {"CA001":"B1","CA002":"X1",...}, so the text to replace is exactly the
                // constants.
                sDevModelCloudJson = JsonConvert.SerializeObject(objUIDCATableValue);
                // An empty serialization result returns false with that empty string as output.
                if (StringHelper.IsEmpty(ref sDevModelCloudJson))
                {
                    return bRet;
                }
                //注意只转换有效地字段。
                if (StringHelper.Contains(sDevModelCloudJson, _sCA002, StringComparison.OrdinalIgnoreCase))
                {
                    // string.Replace here is ordinal and case-sensitive, and it changes every
                    // occurrence of the text, values included. The case-insensitive Contains only
                    // guards the call. Example: {"CA002":"X1"} becomes {"name":"X1"}.
                    sDevModelCloudJson = sDevModelCloudJson.Replace(_sCA002, "name");
                }
                if (StringHelper.Contains(sDevModelCloudJson, _sCA003, StringComparison.OrdinalIgnoreCase))
                {
                    sDevModelCloudJson = sDevModelCloudJson.Replace(_sCA003, "productId");
                }
                if (StringHelper.Contains(sDevModelCloudJson, _sCA004, StringComparison.OrdinalIgnoreCase))
                {
                    sDevModelCloudJson = sDevModelCloudJson.Replace(_sCA004, "AecMsInSndCard");
                }
                if (StringHelper.Contains(sDevModelCloudJson, _sCA005, StringComparison.OrdinalIgnoreCase))
                {
                    sDevModelCloudJson = sDevModelCloudJson.Replace(_sCA005, "kvsSupported");
                }
                if (StringHelper.Contains(sDevModelCloudJson, _sCA006, StringComparison.OrdinalIgnoreCase))
                {
                    sDevModelCloudJson = sDevModelCloudJson.Replace(_sCA006, "productAbility");
                }
                if (StringHelper.Contains(sDevModelCloudJson, _sCA007, StringComparison.OrdinalIgnoreCase))
                {
                    // No replacement output contains another CA constant, so the order of these
                    // six renames does not change the result.
                    sDevModelCloudJson = sDevModelCloudJson.Replace(_sCA007, "gpioConfig");
                }

                // Set once the JSON is built, whether or not any of the six keys was found.
                bRet = true;
            }
            catch (Exception ex)
            {
                // On an exception, sDevModelCloudJson can already hold partly renamed text while
                // the method returns false.
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }

            return bRet;
        }

        /// <summary>
        /// 2023-11-17 实现从云端认可的格式CloudModelJson到UIDCATableValue
        ///  兼容用No.3开发平台规格163的通用设备型号字段CA002的影响规格说明
        /// </summary>
        /// <param name="sDevModelCloudJson"></param>
        /// <param name="objUIDCATableValue"></param>
        /// <returns></returns>
        public static bool TranslateCloudModelToUIDCA(string sDevModelCloudJson, out UIDCATableValue? objUIDCATableValue)
        {
            // Reverses the renaming with quoted key names, then deserializes.
            bool bRet = false;
            objUIDCATableValue = null;

            try
            {
                if (StringHelper.IsEmpty(ref sDevModelCloudJson))
                {
                    return bRet;
                }
                // The search includes the quotes so only text exactly equal to name inside quotes
                // is replaced. "modelname" is left alone because its opening quote precedes the m.
                // Example: {"name":"X1","productId":"p"} becomes {"CA002":"X1","CA003":"p"}.
                if (StringHelper.Contains(sDevModelCloudJson, "\"name\"", StringComparison.OrdinalIgnoreCase))
                {
                    sDevModelCloudJson = sDevModelCloudJson.Replace("\"name\"", "\"CA002\"");
                }
                if (StringHelper.Contains(sDevModelCloudJson, "\"productId\"", StringComparison.OrdinalIgnoreCase))
                {
                    sDevModelCloudJson = sDevModelCloudJson.Replace("\"productId\"", "\"CA003\"");
                }
                if (StringHelper.Contains(sDevModelCloudJson, "\"AecMsInSndCard\"", StringComparison.OrdinalIgnoreCase))
                {
                    sDevModelCloudJson = sDevModelCloudJson.Replace("\"AecMsInSndCard\"", "\"CA004\"");
                }
                if (StringHelper.Contains(sDevModelCloudJson, "\"kvsSupported\"", StringComparison.OrdinalIgnoreCase))
                {
                    sDevModelCloudJson = sDevModelCloudJson.Replace("\"kvsSupported\"", "\"CA005\"");
                }
                if (StringHelper.Contains(sDevModelCloudJson, "\"productAbility\"", StringComparison.OrdinalIgnoreCase))
                {
                    sDevModelCloudJson = sDevModelCloudJson.Replace("\"productAbility\"", "\"CA006\"");
                }
                if (StringHelper.Contains(sDevModelCloudJson, "\"gpioConfig\"", StringComparison.OrdinalIgnoreCase))
                {
                    sDevModelCloudJson = sDevModelCloudJson.Replace("\"gpioConfig\"", "\"CA007\"");
                }

                // Newtonsoft matches the restored keys to the JsonProperty names. Properties
                // missing from the JSON stay null, and unknown keys are ignored under default
                // settings.
                objUIDCATableValue = JsonConvert.DeserializeObject<UIDCATableValue>(sDevModelCloudJson);
                // A JSON literal null deserializes to null, which leaves the result false.
                if (objUIDCATableValue != null)
                {
                    bRet = true;
                }
            }
            catch (Exception ex)
            {
                // Malformed JSON throws inside DeserializeObject, so the method returns false and
                // objUIDCATableValue is still null.
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }

            return bRet;
        }

        /// <summary>
        /// clear all data to empty
        /// </summary>
        public void ResetAllDatasToEmpty()
        {
            try
            {
                // The title, content and named fields and CA003–CA006 become string.Empty, while
                // CA007–CA012 become "-1". UpdateUIDCAQueryCondiction calls this before filling a
                // query, so columns without a usable query item keep these values.
                _sCA001Value = string.Empty;
                _sCA002Value = string.Empty;

                _smodelnameValue = string.Empty;
                _soemcodeValue = string.Empty;
                _shorcurValue = string.Empty;
                _svercurValue = string.Empty;
                _shormiddleValue = string.Empty;
                _shormaxValue = string.Empty;
                _svermiddleValue = string.Empty;
                _sverdownValue = string.Empty;
                _svermostValue = string.Empty;
                _shorstateValue = string.Empty;
                _sverstateValue = string.Empty;
                _sCA003Value = string.Empty;

                _sdayPowerValueValue = string.Empty;
                _sCA004Value = string.Empty;
                _sCA005Value = string.Empty;
                _sCA006Value = string.Empty;
                _sCA007Value = "-1";
                _sCA008Value = "-1";
                _sCA009Value = "-1";
                _sCA010Value = "-1";
                _sCA011Value = "-1";
                _sCA012Value = "-1";
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// Overwrites every field except CA001 and CA002 with the input's values, nulls included.
        /// The batch and its alias therefore stay as stored while everything else follows the
        /// input. The ref parameter is only read.
        /// </summary>
        public void CopyDatasForUpdateToDB(ref UIDCATableValue objInputUIDCATableValue)
        {
            try
            {
                //No.33规格，注意objEvenDataSource不需要更新显示项标题和显示项内容
                //没有对应表达式的依赖关系的表达式都是用于覆盖更新的
                _smodelnameValue = objInputUIDCATableValue._smodelnameValue ;
                _soemcodeValue = objInputUIDCATableValue._soemcodeValue;
                _shorcurValue = objInputUIDCATableValue._shorcurValue;
                _svercurValue = objInputUIDCATableValue._svercurValue;
                _shormiddleValue = objInputUIDCATableValue._shormiddleValue;
                _shormaxValue = objInputUIDCATableValue._shormaxValue;
                _svermiddleValue = objInputUIDCATableValue._svermiddleValue;
                _sverdownValue = objInputUIDCATableValue._sverdownValue;
                _svermostValue = objInputUIDCATableValue._svermostValue;
                _shorstateValue = objInputUIDCATableValue._shorstateValue;
                _sverstateValue = objInputUIDCATableValue._sverstateValue;
                _sCA003Value = objInputUIDCATableValue._sCA003Value;

                _sdayPowerValueValue = objInputUIDCATableValue._sdayPowerValueValue;
                _sCA004Value = objInputUIDCATableValue._sCA004Value;
                _sCA005Value = objInputUIDCATableValue._sCA005Value;
                _sCA006Value = objInputUIDCATableValue._sCA006Value;
                // CA007–CA012 are copied as well, so a "-1" in the input replaces whatever this
                // instance held.
                _sCA007Value = objInputUIDCATableValue._sCA007Value;
                _sCA008Value = objInputUIDCATableValue._sCA008Value;
                _sCA009Value = objInputUIDCATableValue._sCA009Value;
                _sCA010Value = objInputUIDCATableValue._sCA010Value;
                _sCA011Value = objInputUIDCATableValue._sCA011Value;
                _sCA012Value = objInputUIDCATableValue._sCA012Value;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// 2023-09-13 据用户需求必须定向更新部分字段，其他更新的值为空值
        /// </summary>
        /// <param name="bIsUpdateCAValueAtNotEmpty"></param>
        public void CopyPartialDatasFromUser(bool bIsUpdateCAValueAtNotEmpty, UIDCATableValue objInputUIDCATableValue)
        {
            try
            {
                // Writes this instance's CA001, CA002, modelname, oemcode and CA008–CA012 into the
                // input object, then lets CopyDatas copy the input back into this instance. Those
                // fields keep this instance's values, and all others (CA003–CA007, the step and
                // state fields, dayPowerValue) take the input's. The flag therefore cannot change
                // CA001 or CA002 on this path. The input object is modified, and the caller sees
                // this because it holds the same reference.
                objInputUIDCATableValue._sCA001Value = this._sCA001Value;
                objInputUIDCATableValue._sCA002Value = this._sCA002Value;
                objInputUIDCATableValue._smodelnameValue = this._smodelnameValue;
                objInputUIDCATableValue._soemcodeValue = this._soemcodeValue;

                objInputUIDCATableValue._sCA008Value = this._sCA008Value;
                objInputUIDCATableValue._sCA009Value = this._sCA009Value;
                objInputUIDCATableValue._sCA010Value = this._sCA010Value;
                objInputUIDCATableValue._sCA011Value = this._sCA011Value;
                objInputUIDCATableValue._sCA012Value = this._sCA012Value;
                // Must run after the assignments above; otherwise the input's own values for those
                // fields would overwrite this instance.
                CopyDatas(bIsUpdateCAValueAtNotEmpty, ref objInputUIDCATableValue);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }


        /// <summary>
        /// //No.3规格要求只更新某些字段，必须忽略内容传递
        /// 当bIsUpdateCAValueAtNotEmpty 是true的时候，当源值是空的，则保留原来的目标值
        /// </summary>
        /// <param name="bIsUpdateCAValueAtNotEmpty"></param>
        public  void CopyDatas(bool bIsUpdateCAValueAtNotEmpty, UIDCATableValue objInputUIDCATableValue)
        {
            try
            {
                // Public wrapper over the private ref overload. The ref refers to this method's
                // own parameter, so the caller's variable is never rebound.
                CopyDatas(bIsUpdateCAValueAtNotEmpty, ref objInputUIDCATableValue);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// Merges the input into this instance. CA001 and CA002 follow the emptiness rule below,
        /// and every other field is overwritten with the input's value, even when that value is
        /// null or empty.
        /// </summary>
        private void CopyDatas(bool bIsUpdateCAValueAtNotEmpty, ref UIDCATableValue objInputUIDCATableValue)
        {
            try
            {
                //注意objEvenDataSource不需要更新显示项标题和显示项内容
                //没有对应表达式的依赖关系的表达式都是用于覆盖更新的

                if (_sCA001Value == null || _sCA001Value.Length <= 0)
                {
                    // An empty or null current CA001 always takes the input's value. A non-empty
                    // one is replaced only when bIsUpdateCAValueAtNotEmpty is true and the input
                    // is non-empty. Example: current "B1", input "", flag true stays "B1"; current
                    // "B1", input "B2", flag false stays "B1"; with the flag true it becomes "B2".
                    _sCA001Value = objInputUIDCATableValue._sCA001Value;
                }
                else
                {
                    //2023-09-13 NO.33规格需要批量更新
                    if (bIsUpdateCAValueAtNotEmpty && objInputUIDCATableValue._sCA001Value != null && objInputUIDCATableValue._sCA001Value.Length > 0)
                    {
                        _sCA001Value = objInputUIDCATableValue._sCA001Value;
                    }
                }

                // A property cannot be passed by ref, so CA002 is copied into a local for
                // StringHelper.IsEmpty. It then follows the same rule as CA001.
                string sInfo = _sCA002Value;
                if (StringHelper.IsEmpty(ref sInfo))
                {
                    _sCA002Value = objInputUIDCATableValue._sCA002Value;
                }
                else
                {
                    //2023-09-13 NO.33规格需要批量更新
                    if (bIsUpdateCAValueAtNotEmpty && objInputUIDCATableValue._sCA002Value != null && objInputUIDCATableValue._sCA002Value.Length > 0)
                    {
                        _sCA002Value = objInputUIDCATableValue._sCA002Value;
                    }
                }

                // From here on, fields are copied without any emptiness check.
                _sCA003Value = objInputUIDCATableValue._sCA003Value;

                _smodelnameValue = objInputUIDCATableValue._smodelnameValue;
                _soemcodeValue = objInputUIDCATableValue._soemcodeValue;
                _shorcurValue = objInputUIDCATableValue._shorcurValue;
                _svercurValue = objInputUIDCATableValue._svercurValue;
                _shormiddleValue = objInputUIDCATableValue._shormiddleValue;
                _shormaxValue = objInputUIDCATableValue._shormaxValue;
                _svermiddleValue = objInputUIDCATableValue._svermiddleValue;
                _sverdownValue = objInputUIDCATableValue._sverdownValue;
                _svermostValue = objInputUIDCATableValue._svermostValue;
                _shorstateValue = objInputUIDCATableValue._shorstateValue;
                _sverstateValue = objInputUIDCATableValue._sverstateValue;

                _sdayPowerValueValue = objInputUIDCATableValue._sdayPowerValueValue;
                _sCA004Value = objInputUIDCATableValue._sCA004Value;
                _sCA005Value = objInputUIDCATableValue._sCA005Value;
                _sCA006Value = objInputUIDCATableValue._sCA006Value;
                _sCA007Value = objInputUIDCATableValue._sCA007Value;
                _sCA008Value = objInputUIDCATableValue._sCA008Value;
                _sCA009Value = objInputUIDCATableValue._sCA009Value;
                _sCA010Value = objInputUIDCATableValue._sCA010Value;
                _sCA011Value = objInputUIDCATableValue._sCA011Value;
                _sCA012Value = objInputUIDCATableValue._sCA012Value;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        ///2023-11-13 从Excel表格文件中导入基础数据到UIDCATableValue
        /// </summary>
        /// <param name="objUIDCAImportBasicTableDatas"></param>
        public void CopyDatas(ref UIDCAImportBasicTableDatas objUIDCAImportBasicTableDatas)
        {
            try
            {
                //没有对应表达式的依赖关系的表达式都是用于覆盖更新的
                _sCA002Value = objUIDCAImportBasicTableDatas.CA002;
 
                _smodelnameValue = objUIDCAImportBasicTableDatas.modelname;
                _soemcodeValue = objUIDCAImportBasicTableDatas.oemcode;
                _shorcurValue = objUIDCAImportBasicTableDatas.horcur;
                _svercurValue = objUIDCAImportBasicTableDatas.vercur;
                _shormiddleValue = objUIDCAImportBasicTableDatas.hormiddle;
                _shormaxValue = objUIDCAImportBasicTableDatas.hormax;
                _svermiddleValue = objUIDCAImportBasicTableDatas.vermiddle;
                _sverdownValue = objUIDCAImportBasicTableDatas.verdown;
                _svermostValue = objUIDCAImportBasicTableDatas.vermost;
                _shorstateValue = objUIDCAImportBasicTableDatas.horstate;
                _sverstateValue = objUIDCAImportBasicTableDatas.verstate;

                _sdayPowerValueValue = objUIDCAImportBasicTableDatas.dayPowerValue;
                _sCA004Value = objUIDCAImportBasicTableDatas.CA004;
                _sCA005Value = objUIDCAImportBasicTableDatas.CA005;
                _sCA006Value = objUIDCAImportBasicTableDatas.CA006;
                _sCA007Value = objUIDCAImportBasicTableDatas.CA007;
                // Every "u=" in CA003 is removed, for example "u=ABC" becomes "ABC". CA003 is
                // copied last, so if it is null the Contains call throws after all other fields
                // have been copied, and the catch below logs it.
                _sCA003Value = objUIDCAImportBasicTableDatas.CA003.Contains("u=") ? objUIDCAImportBasicTableDatas.CA003.Replace("u=", "") : objUIDCAImportBasicTableDatas.CA003;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        #region 数据库查询和分析
        /// <summary>
        //new 界面上的查询条件项目列表
        /// </summary>
        /// <param name="dicUIDCAQueryItemModules"></param>
        public static void InitUIDCADataContext(ref ObservableCollection<QueryItemModule?>? dicUIDCAQueryItemModules)
        {
            try
            {
                // A null collection is left alone. Otherwise it is cleared and refilled, so any
                // previous entries and typed values are dropped.
                if (dicUIDCAQueryItemModules == null)
                {
                    return;
                }
                dicUIDCAQueryItemModules.Clear();
                // _TableName carries the column constant that UpdateUIDCAQueryCondiction matches
                // on, and _ItemName carries the Mark label. Seventeen editable items, modelname
                // through CA007, are added in this display order.
                dicUIDCAQueryItemModules.Add(new QueryItemModule()
                {
                    _IsEditable = true,
                    _TableName = UIDCATableValue._smodelname,
                    _ItemName = UIDCATableValue._smodelnameMark
                });
                dicUIDCAQueryItemModules.Add(new QueryItemModule()
                {
                    _IsEditable = true,
                    _TableName = UIDCATableValue._soemcode,
                    _ItemName = UIDCATableValue._soemcodeMark
                });
                dicUIDCAQueryItemModules.Add(new QueryItemModule()
                {
                    _IsEditable = true,
                    _TableName = UIDCATableValue._shorcur,
                    _ItemName = UIDCATableValue._shorcurMark
                });
                dicUIDCAQueryItemModules.Add(new QueryItemModule()
                {
                    _IsEditable = true,
                    _TableName = UIDCATableValue._svercur,
                    _ItemName = UIDCATableValue._svercurMark
                });
                dicUIDCAQueryItemModules.Add(new QueryItemModule()
                {
                    _IsEditable = true,
                    _TableName = UIDCATableValue._shormiddle,
                    _ItemName = UIDCATableValue._shormiddleMark
                });
                dicUIDCAQueryItemModules.Add(new QueryItemModule()
                {
                    _IsEditable = true,
                    _TableName = UIDCATableValue._shormax,
                    _ItemName = UIDCATableValue._shormaxMark
                });
                dicUIDCAQueryItemModules.Add(new QueryItemModule()
                {
                    _IsEditable = true,
                    _TableName = UIDCATableValue._svermiddle,
                    _ItemName = UIDCATableValue._svermiddleMark
                });
                dicUIDCAQueryItemModules.Add(new QueryItemModule()
                {
                    _IsEditable = true,
                    _TableName = UIDCATableValue._sverdown,
                    _ItemName = UIDCATableValue._sverdownMark
                });
                dicUIDCAQueryItemModules.Add(new QueryItemModule()
                {
                    _IsEditable = true,
                    _TableName = UIDCATableValue._svermost,
                    _ItemName = UIDCATableValue._svermostMark
                });
                dicUIDCAQueryItemModules.Add(new QueryItemModule()
                {
                    _IsEditable = true,
                    _TableName = UIDCATableValue._shorstate,
                    _ItemName = UIDCATableValue._shorstateMark
                });
                dicUIDCAQueryItemModules.Add(new QueryItemModule()
                {
                    _IsEditable = true,
                    _TableName = UIDCATableValue._sverstate,
                    _ItemName = UIDCATableValue._sverstateMark
                });
                // The condition list has its own order, independent of the result columns: here
                // dayPowerValue comes before CA003.
                dicUIDCAQueryItemModules.Add(new QueryItemModule()
                {
                    _IsEditable = true,
                    _TableName = UIDCATableValue._sdayPowerValue,
                    _ItemName = UIDCATableValue._sdayPowerValueMark
                });
                dicUIDCAQueryItemModules.Add(new QueryItemModule()
                {
                    _IsEditable = true,
                    _TableName = UIDCATableValue._sCA003,
                    _ItemName = UIDCATableValue._sCA003Mark
                });
                dicUIDCAQueryItemModules.Add(new QueryItemModule()
                {
                    _IsEditable = true,
                    _TableName = UIDCATableValue._sCA004,
                    _ItemName = UIDCATableValue._sCA004Mark
                });
                dicUIDCAQueryItemModules.Add(new QueryItemModule()
                {
                    _IsEditable = true,
                    _TableName = UIDCATableValue._sCA005,
                    _ItemName = UIDCATableValue._sCA005Mark
                });
                dicUIDCAQueryItemModules.Add(new QueryItemModule()
                {
                    _IsEditable = true,
                    _TableName = UIDCATableValue._sCA006,
                    _ItemName = UIDCATableValue._sCA006Mark
                });
                dicUIDCAQueryItemModules.Add(new QueryItemModule()
                {
                    _IsEditable = true,
                    _TableName = UIDCATableValue._sCA007,
                    _ItemName = UIDCATableValue._sCA007Mark
                });
                //仅展示，不能修改
                dicUIDCAQueryItemModules.Add(new QueryItemModule()
                {
                    _IsEditable = false,
                    _TableName = UIDCATableValue._sCA008,
                    _ItemName = UIDCATableValue._sCA008Mark
                });
            }
            catch (Exception ex)
            {
                // An exception midway leaves the list holding only the items added before it.
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }
        /// <summary>
        /// 将数据库中查出来的数据放入显示模块
        /// </summary>
        /// <param name="queueSourceUIDCATableValues"></param>
        /// <param name="dicUIDCAQueryResultModules"></param>
        public static bool ParaseUIDCAQueryResults(
            ref ConcurrentQueue<UIDCATableValue>? queueSourceUIDCATableValues,
            ref ObservableCollection<QueryResultModule?>? dicUIDCAQueryResultModules)
        {
            bool bRet = false;
            try
            {
                // A null output collection returns false without reading the queue.
                if (dicUIDCAQueryResultModules == null) { return bRet; }
                // Clearing happens before the queue is checked, so a null or empty queue leaves an
                // empty display rather than the previous results.
                dicUIDCAQueryResultModules.Clear();
                //2023-08-30 修复源数据较大时，没有查询出任何结果，导致视图窗口在第二次加载多次执行查询出第一次的结果问题
                if (queueSourceUIDCATableValues == null || queueSourceUIDCATableValues.Count <= 0) { return bRet; }  //很关键，不能吝啬代码          
                // Enumerating a ConcurrentQueue reads a snapshot and removes nothing, so the queue
                // still holds every row afterwards.
                foreach (UIDCATableValue objUIDCATableValue in queueSourceUIDCATableValues)
                {
                    // Fixed column mapping: 1 is CA001, 2 is CA002, 3–13 are modelname through
                    // verstate, 14 is CA003, 15 is dayPowerValue, and 16–24 are CA004–CA012.
                    // Reordering these shifts what each display column shows.
                    QueryResultModule? objQueryResultModule = new()
                    {
                        _ResultValue1 = objUIDCATableValue._sCA001Value,
                        _ResultValue2 = objUIDCATableValue._sCA002Value,
                        _ResultValue3 = objUIDCATableValue._smodelnameValue,
                        _ResultValue4 = objUIDCATableValue._soemcodeValue,
                        _ResultValue5 = objUIDCATableValue._shorcurValue,
                        _ResultValue6 = objUIDCATableValue._svercurValue,
                        _ResultValue7 = objUIDCATableValue._shormiddleValue,
                        _ResultValue8 = objUIDCATableValue._shormaxValue,
                        _ResultValue9 = objUIDCATableValue._svermiddleValue,
                        _ResultValue10 = objUIDCATableValue._sverdownValue,
                        _ResultValue11 = objUIDCATableValue._svermostValue,
                        _ResultValue12 = objUIDCATableValue._shorstateValue,
                        _ResultValue13 = objUIDCATableValue._sverstateValue,
                        _ResultValue14 = objUIDCATableValue._sCA003Value,

                        _ResultValue15 = objUIDCATableValue._sdayPowerValueValue,
                        _ResultValue16 = objUIDCATableValue._sCA004Value,
                        _ResultValue17 = objUIDCATableValue._sCA005Value,
                        _ResultValue18 = objUIDCATableValue._sCA006Value,
                        _ResultValue19 = objUIDCATableValue._sCA007Value,
                        _ResultValue20 = objUIDCATableValue._sCA008Value,
                        _ResultValue21 = objUIDCATableValue._sCA009Value,
                        _ResultValue22 = objUIDCATableValue._sCA010Value,
                        _ResultValue23 = objUIDCATableValue._sCA011Value,
                        _ResultValue24 = objUIDCATableValue._sCA012Value,
                    };
                    dicUIDCAQueryResultModules.Add(objQueryResultModule);
                }
                // Reached after every row in the snapshot has been added as a display row.
                bRet = true;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }

            return bRet;
        }

        /// <summary>
        /// 第二件事就是亮显查询条件的时候，要做准备工作，就是将界面上的查询条件数据传输到UIDCA查询的专用类型UIDCATableValue中，去执行查询
        /// </summary>
        /// <param name="dicUIDCAQueryItemModules"></param>
        /// <param name="objDstUIDCATableValue"></param> 为了与f后面的类参数类型区别开来，要有一个定义类型的变量名
        /// <param name="bIsFromQueryItemListToUIDCATableValue"></param>
        public static bool UpdateUIDCAQueryCondiction(
            ref ObservableCollection<QueryItemModule?>? dicUIDCAQueryItemModules,
            ref UIDCATableValue? objDstUIDCATableValue,
            bool bIsFromQueryItemListToUIDCATableValue = true)
        {
            bool bRet = false;
            try
            {
                // Returns false for a null destination, a null list or an empty list.
                if (objDstUIDCATableValue == null || dicUIDCAQueryItemModules == null || dicUIDCAQueryItemModules.Count <= 0) { return bRet; }

                //1 如果是从用户设置界面参数到查询参数，必须清空
                if (bIsFromQueryItemListToUIDCATableValue)
                {
                    // Only the list-to-object direction resets first, so the query carries nothing
                    // from earlier searches. The object-to-list direction leaves the object
                    // untouched.
                    objDstUIDCATableValue.ResetAllDatasToEmpty();
                }

                //2 临时变量
                String sTableName = string.Empty;
                String _ = string.Empty;
                string? sItemValue = string.Empty;

                //3 针对当前订专业化明细表需求而制定
                foreach (QueryItemModule? objQueryItemModule in dicUIDCAQueryItemModules)
                {
                    // Each item has its own try/catch, so an exception on one item, such as a null
                    // entry, is logged and the loop moves on to the next.
                    try
                    {
                        sTableName = objQueryItemModule._TableName;
                        _ = objQueryItemModule._ItemName;

                        //1 核心方法
                        if (bIsFromQueryItemListToUIDCATableValue)
                        {
                            //NO.33需求中要注意priority定义
                            sItemValue = objQueryItemModule._ItemValue;
                            // List-to-object direction: items with a null value or an empty column
                            // name are skipped.
                            if (sItemValue == null || StringHelper.IsEmpty(ref sTableName))
                            {
                                continue;
                            }
                            // Spaces are removed from every column except CA001, for example " 12
                            // 0" becomes "120"; CA001 keeps its spaces.
                            if (sTableName != _sCA001 && sItemValue.Contains(" "))
                            {
                                sItemValue = sItemValue.Replace(" ", "");
                            }
                            // For columns other than CA001, CA002 and modelname, an empty value,
                            // or one that StringHelper.Compare matches against "null", becomes
                            // "-1". Example: oemcode "" becomes "-1".
                            if (sTableName != _sCA001 && sTableName != _sCA002 && sTableName != _smodelname)
                            {
                                if (StringHelper.IsEmpty(ref sItemValue) || StringHelper.Compare(sItemValue, "null", true))
                                {
                                    sItemValue = "-1";
                                }
                            }
                            // Only CA001, CA002 and modelname can still be empty at this point.
                            // Those items are skipped, so the field keeps its reset value.
                            if (StringHelper.IsEmpty(ref sItemValue))
                            {
                                continue;
                            }
                        }

                        // Both directions share this chain. With the flag true, the item value is
                        // written to the matching field; with it false, the field's value is
                        // written into _ItemValue. The false direction skips the filtering above,
                        // so null or empty fields are copied as they are.
                        if (sTableName == _sCA001)
                        {
                            if (bIsFromQueryItemListToUIDCATableValue)
                            {
                                objDstUIDCATableValue._sCA001Value = sItemValue;
                            }
                            else
                            {
                                objQueryItemModule._ItemValue = objDstUIDCATableValue._sCA001Value;
                            }
                        }
                        else if (sTableName == _sCA002)
                        {
                            if (bIsFromQueryItemListToUIDCATableValue)
                            {
                                objDstUIDCATableValue._sCA002Value = sItemValue;
                            }
                            else
                            {
                                objQueryItemModule._ItemValue = objDstUIDCATableValue._sCA002Value;
                            }
                        }
                        else if (sTableName == _smodelname)
                        {
                            if (bIsFromQueryItemListToUIDCATableValue)
                            {
                                objDstUIDCATableValue._smodelnameValue = sItemValue;
                            }
                            else
                            {
                                objQueryItemModule._ItemValue = objDstUIDCATableValue._smodelnameValue;
                            }
                        }
                        else if (sTableName == _soemcode)
                        {
                            if (bIsFromQueryItemListToUIDCATableValue)
                            {
                                objDstUIDCATableValue._soemcodeValue = sItemValue;
                            }
                            else
                            {
                                objQueryItemModule._ItemValue = objDstUIDCATableValue._soemcodeValue;
                            }
                        }
                        else if (sTableName == _shorcur)
                        {
                            // Example: an item with _TableName "horcur" and _ItemValue " 5 0"
                            // arrives as "50" with the flag true and sets _shorcurValue to "50".
                            // With the flag false, _ItemValue becomes the current _shorcurValue.
                            if (bIsFromQueryItemListToUIDCATableValue)
                            {
                                objDstUIDCATableValue._shorcurValue = sItemValue;
                            }
                            else
                            {
                                objQueryItemModule._ItemValue = objDstUIDCATableValue._shorcurValue;
                            }
                        }
                        else if (sTableName == _svercur)
                        {
                            if (bIsFromQueryItemListToUIDCATableValue)
                            {
                                objDstUIDCATableValue._svercurValue = sItemValue;
                            }
                            else
                            {
                                objQueryItemModule._ItemValue = objDstUIDCATableValue._svercurValue;
                            }
                        }
                        else if (sTableName == _shormiddle)
                        {
                            if (bIsFromQueryItemListToUIDCATableValue)
                            {
                                objDstUIDCATableValue._shormiddleValue = sItemValue;
                            }
                            else
                            {
                                objQueryItemModule._ItemValue = objDstUIDCATableValue._shormiddleValue;
                            }
                        }
                        else if (sTableName == _shormax)
                        {
                            if (bIsFromQueryItemListToUIDCATableValue)
                            {
                                objDstUIDCATableValue._shormaxValue = sItemValue;
                            }
                            else
                            {
                                objQueryItemModule._ItemValue = objDstUIDCATableValue._shormaxValue;
                            }
                        }
                        else if (sTableName == _svermiddle)
                        {
                            if (bIsFromQueryItemListToUIDCATableValue)
                            {
                                objDstUIDCATableValue._svermiddleValue = sItemValue;
                            }
                            else
                            {
                                objQueryItemModule._ItemValue = objDstUIDCATableValue._svermiddleValue;
                            }
                        }
                        else if (sTableName == _sverdown)
                        {
                            if (bIsFromQueryItemListToUIDCATableValue)
                            {
                                objDstUIDCATableValue._sverdownValue = sItemValue;
                            }
                            else
                            {
                                objQueryItemModule._ItemValue = objDstUIDCATableValue._sverdownValue;
                            }
                        }
                        else if (sTableName == _svermost)
                        {
                            if (bIsFromQueryItemListToUIDCATableValue)
                            {
                                objDstUIDCATableValue._svermostValue = sItemValue;
                            }
                            else
                            {
                                objQueryItemModule._ItemValue = objDstUIDCATableValue._svermostValue;
                            }
                        }
                        else if (sTableName == _shorstate)
                        {
                            if (bIsFromQueryItemListToUIDCATableValue)
                            {
                                objDstUIDCATableValue._shorstateValue = sItemValue;
                            }
                            else
                            {
                                objQueryItemModule._ItemValue = objDstUIDCATableValue._shorstateValue;
                            }
                        }
                        else if (sTableName == _sverstate)
                        {
                            if (bIsFromQueryItemListToUIDCATableValue)
                            {
                                objDstUIDCATableValue._sverstateValue = sItemValue;
                            }
                            else
                            {
                                objQueryItemModule._ItemValue = objDstUIDCATableValue._sverstateValue;
                            }
                        }
                        else if (sTableName == _sCA003)
                        {
                            if (bIsFromQueryItemListToUIDCATableValue)
                            {
                                objDstUIDCATableValue._sCA003Value = sItemValue;
                            }
                            else
                            {
                                objQueryItemModule._ItemValue = objDstUIDCATableValue._sCA003Value;
                            }
                        }
                        else if (sTableName == _sdayPowerValue)
                        {
                            if (bIsFromQueryItemListToUIDCATableValue)
                            {
                                objDstUIDCATableValue._sdayPowerValueValue = sItemValue;
                            }
                            else
                            {
                                objQueryItemModule._ItemValue = objDstUIDCATableValue._sdayPowerValueValue;
                            }
                        }
                        else if (sTableName == _sCA004)
                        {
                            if (bIsFromQueryItemListToUIDCATableValue)
                            {
                                objDstUIDCATableValue._sCA004Value = sItemValue;
                            }
                            else
                            {
                                objQueryItemModule._ItemValue = objDstUIDCATableValue._sCA004Value;
                            }
                        }
                        else if (sTableName == _sCA005)
                        {
                            if (bIsFromQueryItemListToUIDCATableValue)
                            {
                                objDstUIDCATableValue._sCA005Value = sItemValue;
                            }
                            else
                            {
                                objQueryItemModule._ItemValue = objDstUIDCATableValue._sCA005Value;
                            }
                        }
                        else if (sTableName == _sCA006)
                        {
                            if (bIsFromQueryItemListToUIDCATableValue)
                            {
                                objDstUIDCATableValue._sCA006Value = sItemValue;
                            }
                            else
                            {
                                objQueryItemModule._ItemValue = objDstUIDCATableValue._sCA006Value;
                            }
                        }
                        else if (sTableName == _sCA007)
                        {
                            if (bIsFromQueryItemListToUIDCATableValue)
                            {
                                objDstUIDCATableValue._sCA007Value = sItemValue;
                            }
                            else
                            {
                                objQueryItemModule._ItemValue = objDstUIDCATableValue._sCA007Value;
                            }
                        }
                        else if (sTableName == _sCA008)
                        {
                            // CA008–CA012 are matched here as well, though InitUIDCADataContext
                            // adds only CA008 to the list.
                            if (bIsFromQueryItemListToUIDCATableValue)
                            {
                                objDstUIDCATableValue._sCA008Value = sItemValue;
                            }
                            else
                            {
                                objQueryItemModule._ItemValue = objDstUIDCATableValue._sCA008Value;
                            }
                        }
                        else if (sTableName == _sCA009)
                        {
                            if (bIsFromQueryItemListToUIDCATableValue)
                            {
                                objDstUIDCATableValue._sCA009Value = sItemValue;
                            }
                            else
                            {
                                objQueryItemModule._ItemValue = objDstUIDCATableValue._sCA009Value;
                            }
                        }
                        else if (sTableName == _sCA010)
                        {
                            if (bIsFromQueryItemListToUIDCATableValue)
                            {
                                objDstUIDCATableValue._sCA010Value = sItemValue;
                            }
                            else
                            {
                                objQueryItemModule._ItemValue = objDstUIDCATableValue._sCA010Value;
                            }
                        }
                        else if (sTableName == _sCA011)
                        {
                            if (bIsFromQueryItemListToUIDCATableValue)
                            {
                                objDstUIDCATableValue._sCA011Value = sItemValue;
                            }
                            else
                            {
                                objQueryItemModule._ItemValue = objDstUIDCATableValue._sCA011Value;
                            }
                        }
                        else if (sTableName == _sCA012)
                        {
                            if (bIsFromQueryItemListToUIDCATableValue)
                            {
                                objDstUIDCATableValue._sCA012Value = sItemValue;
                            }
                            else
                            {
                                objQueryItemModule._ItemValue = objDstUIDCATableValue._sCA012Value;
                            }
                        }
                        else
                        {
                            // An unknown column name is ignored and does not set bRet.
                            continue;
                        }

                        // bRet becomes true once any item matches a column, so true does not mean
                        // every item was used.
                        bRet = true;
                    }
                    catch (Exception ex)
                    {
                        // Fields already written by earlier items stay, and bRet keeps whatever
                        // earlier items set.
                        ExceptionHelper.ExceptionParser(false, ref ex, true);
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }

            // False when the inputs were rejected, no item matched a column, or an exception
            // occurred before any match.
            return bRet;
        }

        #endregion
    }
}
