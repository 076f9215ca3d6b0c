/*
 * Checks a UIDCATableValue before it is used as a device configuration. It returns false, with a
 * Chinese notification, for the first field that fails. CheckValueValidation runs the fields in a
 * fixed order through two tests. Text fields go to IsLegalDevConfigString, which checks for null,
 * emptiness, length and an "E+" ban. Numeric fields are held as strings and go to
 * NumberHelper.CheckIntegerValidation with lower and upper bounds. Any exception is passed to
 * ExceptionHelper.ExceptionParser and reported as an invalid value.
 */
using CynoNia.Model.Wins;
using CynoNia.Model.WinApi;
using System;

namespace WeltaRia.FactoryTable
{
    public partial class UIDCATableValue
    {
        /// <summary>
        /// Tests one text field. Null always fails, empty fails unless bIsCanEmpty is true, and
        /// more than nDefaultMaxLen chars fails. A string that passes these must also not contain
        /// "E+" in any letter case. With a max of 32: "" with bIsCanEmpty false fails, a 33-char
        /// string fails, "1e+5" fails, and "abc" passes.
        /// </summary>
        private static bool IsLegalDevConfigString(bool bIsCanEmpty, string sDevConfigString, int nDefaultMaxLen)
        {
            try
            {
                if (sDevConfigString == null)
                {
                    return false;
                }
                if (bIsCanEmpty == false && sDevConfigString.Length <= 0)
                {
                    return false;
                }
                // Length is the string's char count, compared against the limit the caller passes
                // (32 or 128 in CheckValueValidation).
                if (sDevConfigString.Length > nDefaultMaxLen)
                {
                    return false;
                }
                //2023-10-12 不能是E+的科学计数法
                return !StringHelper.Contains(sDevConfigString, "E+", StringComparison.OrdinalIgnoreCase);
            }
            catch (Exception ex)
            {
                // Any exception is logged here and control falls through to return false, so the
                // caller sees the value as illegal.
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
            return false;
        }

        /// <summary>
        /// Returns true only when every check passes. Otherwise sNotification holds the message for
        /// the first failing field, and later fields are not examined. CA001, CA002 and CA008–CA012
        /// are not checked here.
        /// </summary>
        public static bool CheckValueValidation(in UIDCATableValue objUIDCATableValueInUsing, out string sNotification)
        {
            bool bRet = false;
            sNotification = string.Empty;

            try
            {
                // A null model stops at once with the prompt asking the user to choose a
                // configuration model.
                if (objUIDCATableValueInUsing == null)
                {
                    sNotification = "请选择：设备初始化配置模型";
                    return bRet;
                }
                // modelname and then CA003 are mandatory: null, empty, longer than 32 chars, or
                // containing "E+" is rejected.
                if (!IsLegalDevConfigString(false, objUIDCATableValueInUsing._smodelnameValue, 32))
                {
                    sNotification = string.Format("modelname：设备模型名称_32字节值非法：{0}。请输入实际名称。", objUIDCATableValueInUsing._smodelnameValue);
                    return bRet;
                }
                if (!IsLegalDevConfigString(false, objUIDCATableValueInUsing._sCA003Value, 32))
                {
                    sNotification = string.Format("IOT产品ID_32字节值非法：{0}", objUIDCATableValueInUsing._sCA003Value);
                    return bRet;
                }
                else if (!NumberHelper.CheckIntegerValidation(objUIDCATableValueInUsing._soemcodeValue, 1000, 10000))
                {
                    // Reached when oemcode fails CheckIntegerValidation with the bounds 1000 and
                    // 10000. It is the only numeric field whose lower bound is not -1.
                    sNotification = "OEM Code，合法值：1000-10000。不填或填-1表示默认值";
                    return bRet;
                }
                else if (!NumberHelper.CheckIntegerValidation(objUIDCATableValueInUsing._shorcurValue, -1, 10000))
                {
                    // Reached when horcur fails. horcur, vercur, hormiddle, hormax, vermiddle,
                    // verdown and vermost are checked in that order, each against -1 and 10000.
                    sNotification = "horcur：上电后的水平方向初始步数，合法值：0-10000。不填或填-1表示默认值";
                    return bRet;
                }
                else if (!NumberHelper.CheckIntegerValidation(objUIDCATableValueInUsing._svercurValue, -1, 10000))
                {
                    sNotification = "vercur：上电后的垂直方向初始步数，合法值：0-10000。不填或填-1表示默认值";
                    return bRet;
                }
                else if (!NumberHelper.CheckIntegerValidation(objUIDCATableValueInUsing._shormiddleValue, -1, 10000)) 
                {
                    sNotification = "hormiddle：复位后水平方向需到达的步数，合法值：0-10000。不填或填-1表示默认值";
                    return bRet;
                }
                else if (!NumberHelper.CheckIntegerValidation(objUIDCATableValueInUsing._shormaxValue, -1, 10000))
                {
                    sNotification = "hormax：设备水平方向实际最大步数，合法值：0-10000。不填或填-1表示默认值";
                    return bRet;
                }
                else if (!NumberHelper.CheckIntegerValidation(objUIDCATableValueInUsing._svermiddleValue, -1, 10000))
                {
                    sNotification = "vermiddle：复位后垂直方向需到达的步数，合法值：0-10000。不填或填-1表示默认值";
                    return bRet;
                }
                else if (!NumberHelper.CheckIntegerValidation(objUIDCATableValueInUsing._sverdownValue, -1, 10000))
                {
                    sNotification = "verdown：可到达的垂直方向最大步数，合法值：0-10000。不填或填-1表示默认值";
                    return bRet;
                }
                else if (!NumberHelper.CheckIntegerValidation(objUIDCATableValueInUsing._svermostValue, -1, 10000))
                {
                    sNotification = "vermost：设备垂直方向实际最大步数，合法值：0-10000。不填或填-1表示默认值";
                    return bRet;
                }
                else if (!NumberHelper.CheckIntegerValidation(objUIDCATableValueInUsing._shorstateValue, -1, 1))
                {
                    // horstate, verstate, dayPowerValue and CA005 are checked against -1 and 1,
                    // and CA004 against -1 and 100.
                    sNotification = "horstate：设备水平方向电机转动方向，可填0或者1。不填或填-1表示默认值";
                    return bRet;
                }
                else if (!NumberHelper.CheckIntegerValidation(objUIDCATableValueInUsing._sverstateValue, -1, 1))
                {
                    sNotification = "verstate：设备垂直方向电机转动方向，可填0或者1。不填或填-1表示默认值";
                    return bRet;
                }

                else if (!NumberHelper.CheckIntegerValidation(objUIDCATableValueInUsing._sdayPowerValueValue, -1, 1))
                {
                    sNotification = "dayPowerValue：白天模式时输入给主控的电平值，可填0（低电平）或者1（高电平）。不填或填-1表示默认值";
                    return bRet;
                }
                else if (!NumberHelper.CheckIntegerValidation(objUIDCATableValueInUsing._sCA004Value, -1, 100))
                {
                    sNotification = "AecMsInSndCard：设备端AEC的参数，合法值：0-100。不填或填-1表示默认值";
                    return bRet;
                }
                else if (!NumberHelper.CheckIntegerValidation(objUIDCATableValueInUsing._sCA005Value, -1, 1))
                {
                    sNotification = "kvsSupported：KVS功能，可填0或者1。不填或填-1表示默认值";
                    return bRet;
                }
                else if (!IsLegalDevConfigString(true, objUIDCATableValueInUsing._sCA006Value, 128))
                {
                    // CA006 and CA007 are optional text: empty passes, but null, more than 128
                    // chars, or containing "E+" fails.
                    sNotification = string.Format("productAbility：设备模型能力集_128字节值非法：{0}。不填或填-1表示默认值", objUIDCATableValueInUsing._sCA006Value);
                    return bRet;
                }
                else if (!IsLegalDevConfigString(true, objUIDCATableValueInUsing._sCA007Value, 128))
                {
                    sNotification = string.Format("gpioConfig：GPIO配置_128字节值非法：{0}。不填或填-1表示默认值", objUIDCATableValueInUsing._sCA007Value);
                    return bRet;
                }
                // Reached only when no check above returned early.
                bRet = true;
            }
            catch (Exception ex)
            {
                // An exception is logged and bRet stays false.
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
            return bRet;
        }
    }
}
