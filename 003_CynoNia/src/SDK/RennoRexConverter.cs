/*
 * Static lookups that translate between the SDK's device-factory enum, application device types
 * and display names, lead-time values and their drop-down indices, and the record-type codes used
 * by the UI, IVY devices and Jalvirex NVRs. None of the methods keeps state; each is a switch with
 * its own handling of unmatched input. Some fall back to a fixed value, others leave the ref
 * argument as passed. Several methods come in pairs, and a value does not always survive a round
 * trip through a pair. Exceptions are caught and handed to ExceptionHelper.ExceptionParser.
 */
using CynoNia.Defines;
using System;

namespace CynoNia.SDK
{
    /// <summary>
    /// 转换处理类
    /// </summary>
    public class RennoRexConverter
    {
        /// <summary>
        /// 通过设备厂商类型获知当前支持能力
        /// </summary>
        /// <param name="nDevFactory"></param>
        /// <param name="nDevSDKType"></param>
        /// <returns></returns>
        public static VMSDevType RefreshDeviceType(SDKDefinedDevType nDevFactory, out DevSDKType nDevSDKType)
        {
            // These values are returned if something throws; the out parameter is assigned first,
            // so it is set on every path.
            VMSDevType nDevType = VMSDevType.VMS_DEV_Other;
            nDevSDKType = DevSDKType.JalvirexDev;
            try
            {
                // The two NVR members map to VMS_DEV_NVR and the base-station and BPI members to
                // VMS_DEV_BPI. Every other value, including numbers outside the enum, gives
                // VMS_DEV_IPC.
                switch (nDevFactory)
                {
                    case SDKDefinedDevType.ALVOVIA_DEV_NVR:
                    case SDKDefinedDevType.ALVOVIA_DEV_JALVIREX_NVR:
                        nDevType = VMSDevType.VMS_DEV_NVR;
                        break;

                    case SDKDefinedDevType.ALVOVIA_DEV_BASE_STATION:
                    case SDKDefinedDevType.ALVOVIA_DEV_JALVIREX_BPI:
                        nDevType = VMSDevType.VMS_DEV_BPI;
                        break;

                    default:
                        nDevType = VMSDevType.VMS_DEV_IPC;
                        break;
                }

                // The SDK family is chosen purely by numeric range, 0 to 100 inclusive,
                // independent of the device type above. For example, 100 gives IVYDev, while 101
                // or -1 gives JalvirexDev.
                if (((int)nDevFactory >= 0) && ((int)nDevFactory <= 100))
                {
                    nDevSDKType = DevSDKType.IVYDev;
                }
                else
                {
                    nDevSDKType = DevSDKType.JalvirexDev;
                }
            }
            catch (Exception ex)
            {
                Model.Wins.ExceptionHelper.ExceptionParser(false, ex);
            }
            return nDevType;
        }

        /// <summary>
        /// 获取当前厂商类型名称
        /// </summary>
        /// <param name="nDevType"></param>
        /// <returns></returns>
        public static string GetDevTypeName(SDKDefinedDevType nDevType)
        {
            string sDevTypeName = string.Empty;
            try
            {
                // Uses the same grouping as RefreshDeviceType, so the name matches the VMSDevType
                // chosen there; a caught exception leaves an empty string.
                switch (nDevType)
                {
                    case SDKDefinedDevType.ALVOVIA_DEV_NVR:
                    case SDKDefinedDevType.ALVOVIA_DEV_JALVIREX_NVR:
                        sDevTypeName = LanguageDefines._objNVRName.ToString();
                        break;

                    case SDKDefinedDevType.ALVOVIA_DEV_BASE_STATION:
                    case SDKDefinedDevType.ALVOVIA_DEV_JALVIREX_BPI:
                        sDevTypeName = LanguageDefines._objBPIName.ToString();
                        break;

                    default:
                        sDevTypeName = LanguageDefines._objIPCName.ToString();
                        break;
                }
            }
            catch (Exception ex)
            {
                Model.Wins.ExceptionHelper.ExceptionParser(false, ex);
            }
            return sDevTypeName;
        }

        /// <summary>
        /// 获取提前报警时间转换值
        /// 根据设备厂商类型与界面下拉框的值获取转换值
        /// </summary>
        /// <param name="nDevType"></param>
        /// <param name="nDSTAheadOfTimeUIIndex"></param>
        /// <param name="nAheadOfTime"></param>
        /// <param name="nLastAheadOfTime"></param>
        public static void GetDSTAheadOfTimeUI(SDKDefinedDevType nDevType, int nDSTAheadOfTimeUIIndex, ref int nAheadOfTime, out int nLastAheadOfTime)
        {
            // The old value is captured before any change, so the caller gets both. When the index
            // is out of range, the two come back equal. For example, 60 with index 3 on an IPC
            // gives nAheadOfTime 120 and nLastAheadOfTime 60.
            nLastAheadOfTime = nAheadOfTime;
            try
            {
                // Only ALVOVIA_DEV_NVR gets the two-entry list. Every other type, JALVIREX_NVR
                // included, uses four entries. An index outside the list leaves nAheadOfTime
                // unchanged; for example, index 2 leaves an NVR's value as it was but gives 90 for
                // other types.
                if (nDevType == SDKDefinedDevType.ALVOVIA_DEV_NVR)
                {
                    switch (nDSTAheadOfTimeUIIndex)
                    {
                        case 0:
                            nAheadOfTime = 30;
                            break;

                        case 1:
                            nAheadOfTime = 60;
                            break;

                        default:
                            break;
                    }
                }
                else
                {
                    // Index i gives 30 × (i + 1), so 0 gives 30 and 3 gives 120; there is no
                    // default branch.
                    switch (nDSTAheadOfTimeUIIndex)
                    {
                        case 0:
                            nAheadOfTime = 30;
                            break;

                        case 1:
                            nAheadOfTime = 60;
                            break;

                        case 2:
                            nAheadOfTime = 90;
                            break;

                        case 3:
                            nAheadOfTime = 120;
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                Model.Wins.ExceptionHelper.ExceptionParser(false, ex);
            }
        }

        /// <summary>
        /// 界面刷新提前报警时间的选择项值
        /// 根据设备厂商类型与设备上的值获取界面下拉框的索引
        /// </summary>
        /// <param name="nDevType"></param>
        /// <param name="nAheadOfTime"></param>
        /// <param name="nDSTAheadTimeIndexUI"></param>
        public static void RefreshDSTAheadOfTime(SDKDefinedDevType nDevType, int nAheadOfTime, ref int nDSTAheadTimeIndexUI)
        {
            try
            {
                // Inverse of GetDSTAheadOfTimeUI for the listed values. A value outside that
                // device type's table leaves the index as the caller passed it, for example 90 on
                // an ALVOVIA_DEV_NVR or 45 on any type.
                if (nDevType == SDKDefinedDevType.ALVOVIA_DEV_NVR)
                {
                    switch (nAheadOfTime)
                    {
                        case 30:
                            nDSTAheadTimeIndexUI = 0;
                            break;

                        case 60:
                            nDSTAheadTimeIndexUI = 1;
                            break;

                        default:
                            break;
                    }
                }
                else
                {
                    // Round trips hold for the listed values: 90 gives index 2 here, and index 2
                    // gives 90 back in GetDSTAheadOfTimeUI.
                    switch (nAheadOfTime)
                    {
                        case 30:
                            nDSTAheadTimeIndexUI = 0;
                            break;

                        case 60:
                            nDSTAheadTimeIndexUI = 1;
                            break;

                        case 90:
                            nDSTAheadTimeIndexUI = 2;
                            break;

                        case 120:
                            nDSTAheadTimeIndexUI = 3;
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                Model.Wins.ExceptionHelper.ExceptionParser(false, ex);
            }
        }

        /// <summary>
        /// 转换VMS存储的录像类型成界面字符串显示值
        /// </summary>
        /// <param name="nRecordType"></param>
        /// <returns></returns>
        public static string TransformVMSRecordTypeToUIString(RecordType nRecordType)
        {
            string sRecordType = string.Empty;
            try
            {
                // AllRecord and any value not listed show the _objAll text, so unknown record
                // types still get a label.
                switch (nRecordType)
                {
                    case RecordType.ScheduleRecord:
                        sRecordType = LanguageDefines._objScheduleRecord.ToString();
                        break;

                    case RecordType.AlarmRecord:
                        sRecordType = LanguageDefines._objAlarmRecord.ToString();
                        break;

                    case RecordType.ManualRecord:
                        sRecordType = LanguageDefines._objManualRecord.ToString();
                        break;

                    default:
                        sRecordType = LanguageDefines._objAll.ToString();
                        break;
                }
            }
            catch (Exception ex)
            {
                Model.Wins.ExceptionHelper.ExceptionParser(false, ex);
            }
            return sRecordType;
        }

        /// <summary>
        /// 转换SDK的录像类型成FOS的录像类型
        /// </summary>
        /// <param name="nRecordType"></param>
        /// <param name="nIPCRecordType"></param>
        public static void TransformVMSRecordTypeToJalvirexIPC(SearchUIRecordType nRecordType, ref RecordType nIPCRecordType)
        {
            try
            {
                // The ref value is overwritten whatever the caller passed in.
                nIPCRecordType = RecordType.AllRecord;
                // Only ScheduleRecord and AlarmRecord get their own result; ManualRecord and each
                // combined type become AllRecord.
                switch (nRecordType)
                {
                    case SearchUIRecordType.ScheduleRecord:
                        nIPCRecordType = RecordType.ScheduleRecord;
                        break;

                    case SearchUIRecordType.AlarmRecord:
                        nIPCRecordType = RecordType.AlarmRecord;
                        break;

                    default:
                        nIPCRecordType = RecordType.AllRecord;
                        break;
                }
            }
            catch (Exception ex)
            {
                Model.Wins.ExceptionHelper.ExceptionParser(false, ex);
            }
        }

        /// <summary>
        /// 转换SDK的录像类型成IVY的录像类型
        /// </summary>
        /// <param name="nVMSRecordType"></param>
        /// <param name="nRecordType"></param>
        public static void TransformVMSRecordTypeToIVY(SearchUIRecordType nVMSRecordType, ref int nRecordType)
        {
            try
            {
                // There is no default branch, so an unlisted value leaves nRecordType as passed
                // in. AllRecord gives 0xFFFF, which is 65535.
                switch (nVMSRecordType)
                {
                    case SearchUIRecordType.ManualRecord:
                        nRecordType = 1;
                        break;

                    case SearchUIRecordType.ScheduleRecord:
                        nRecordType = 2;
                        break;

                    case SearchUIRecordType.AlarmRecord:
                        nRecordType = 508;
                        break;

                    case SearchUIRecordType.ScheduleAlarmRecord:
                        nRecordType = 510;
                        break;

                    case SearchUIRecordType.ScheduleManualRecord:
                        nRecordType = 3;
                        break;

                    case SearchUIRecordType.ManualAlarmRecord:
                        nRecordType = 509;
                        break;

                    case SearchUIRecordType.AllRecord:
                        nRecordType = 0xFFFF;
                        break;
                }
            }
            catch (Exception ex)
            {
                Model.Wins.ExceptionHelper.ExceptionParser(false, ex);
            }
        }

        /// <summary>
        /// 转换IVY的录像类型成SDK的录像类型
        /// </summary>
        /// <param name="nRecordType"></param>
        /// <returns></returns>
        public static RecordType TransformIVYRecordTypeToVMS(uint nRecordType)
        {
            RecordType objVMSRecordType = RecordType.AllRecord;
            try
            {
                // Codes 1, 2 and 0xFFFF map back to ManualRecord, ScheduleRecord and AllRecord.
                // Any other code, for instance 3, 508 or 510, becomes AlarmRecord.
                switch (nRecordType)
                {
                    case 1:
                        objVMSRecordType = RecordType.ManualRecord;
                        break;

                    case 2:
                        objVMSRecordType = RecordType.ScheduleRecord;
                        break;

                    case 0xFFFF:
                        objVMSRecordType = RecordType.AllRecord;
                        break;

                    default:
                        objVMSRecordType = RecordType.AlarmRecord;
                        break;
                }
            }
            catch (Exception ex)
            {
                Model.Wins.ExceptionHelper.ExceptionParser(false, ex);
            }
            return objVMSRecordType;
        }

        /// <summary>
        /// 转换FOSNVR的录像类型成SDK的录像类型
        /// </summary>
        /// <param name="nRecordType"></param>
        /// <returns></returns>
        public static RecordType TransformJalvirexNVRRecordTypeToVMS(uint nRecordType)
        {
            RecordType objVMSRecordType = RecordType.AllRecord;
            try
            {
                // Codes 1 and 3 both give ScheduleRecord, 2 gives ManualRecord and 15 gives
                // AllRecord. Every other code, such as 12 or 14, gives AlarmRecord.
                switch (nRecordType)
                {
                    case 1:
                    case 3:
                        objVMSRecordType = RecordType.ScheduleRecord;
                        break;

                    case 2:
                        objVMSRecordType = RecordType.ManualRecord;
                        break;

                    case 15:
                        objVMSRecordType = RecordType.AllRecord;
                        break;

                    default:
                        objVMSRecordType = RecordType.AlarmRecord;
                        break;
                }
            }
            catch (Exception ex)
            {
                Model.Wins.ExceptionHelper.ExceptionParser(false, ex);
            }
            return objVMSRecordType;
        }

        /// <summary>
        /// 转换SDK的录像类型成FOSNVR的录像类型
        /// </summary>
        /// <param name="objRecordType"></param>
        /// <param name="nRecordType"></param>
        public static void TransformVMSRecordTypeToJalvirexNVR(SearchUIRecordType objRecordType, ref int nRecordType)
        {
            try
            {
                // Paired with TransformJalvirexNVRRecordTypeToVMS. ScheduleRecord, ManualRecord,
                // AlarmRecord and AllRecord survive the round trip, but ScheduleManualRecord goes
                // out as 3 and comes back as ScheduleRecord. With no default branch, an unlisted
                // value leaves nRecordType unchanged.
                switch (objRecordType)
                {
                    case SearchUIRecordType.ScheduleRecord:
                        nRecordType = 1;
                        break;

                    case SearchUIRecordType.ManualRecord:
                        nRecordType = 2;
                        break;

                    case SearchUIRecordType.AlarmRecord:
                        nRecordType = 12;
                        break;

                    case SearchUIRecordType.ScheduleAlarmRecord:
                        nRecordType = 13;
                        break;

                    case SearchUIRecordType.ScheduleManualRecord:
                        nRecordType = 3;
                        break;

                    case SearchUIRecordType.ManualAlarmRecord:
                        nRecordType = 14;
                        break;

                    case SearchUIRecordType.AllRecord:
                        nRecordType = 15;
                        break;
                }
            }
            catch (Exception ex)
            {
                Model.Wins.ExceptionHelper.ExceptionParser(false, ex);
            }
        }
    }
}
