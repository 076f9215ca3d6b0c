using System;
using CynoNia.Model.WinApi;
using CynoNia.Model.Wins;
using CynoNia.SDK;

namespace CynoNia.Defines.DeviceDefines
{
    /// <summary>
    /// Date formats of a device (DevTimeParams._nDateFormat).
    /// </summary>
    public enum SupportDateFormat
    {
        YYYY_MM_DD = 0,
        DD_MM_YYYY = 1,
        MM_DD_YYYY = 2,
    }

    /// <summary>
    /// Time formats of a device (DevTimeParams._nTimeFormat).
    /// </summary>
    public enum SupportTimeFormat
    {
        FORMAT_12_HOUR = 0,
        FORMAT_24_HOUR = 1,
    }

    /// <summary>
    /// Time settings of a device as the setup views edit them. _objDevTime is the device's local
    /// standard time (UTC less the zone); the DST lead (_nAheadOfTime minutes) comes on top when
    /// _bIsDst is set. _nTimeZone is in seconds west of UTC, as the device sends it. DST rules:
    /// F = from, T = to; months and weeks 1-based, weekday 7 for index 0.
    /// </summary>
    public class DevTimeParams
    {
        #region define
        public DateTime _objDevTime = DateTime.Now;
        public string _sDevTime = string.Empty;
        public int _nTimeZone;
        public int _nDateFormat;
        public int _nTimeFormat;
        public bool _bIsTimeSource;
        public bool _bSyncIPCTime;
        public string _sNtpSrv = string.Empty;

        public bool _bIsDst;
        public bool _bHasAheadOfTime;
        public int _nAheadOfTime;
        public int _nFWhichMonth;
        public int _nTWhichMonth;
        public int _nFWhichWeek;
        public int _nTWhichWeek;
        public int _nFWhichDay;
        public int _nTWhichDay;
        public int _nFWhichHour;
        public int _nTWhichHour;
        #endregion

        #region translate
        /// <summary>
        /// Takes the device's time settings. A standardized answer carries UTC, turned here into
        /// the device's local standard time through its zone.
        /// </summary>
        public void TranslateFromNorvenixDevTime(SDKDefinedDevType nSDKDefinedDevType, ref DeviceSystemTime objDevSysTime)
        {
            try
            {
                if (objDevSysTime == null)
                {
                    return;
                }
                objDevSysTime.CheckInitDstMemory();

                _nTimeZone = objDevSysTime.timeZone;
                DateTime objTime = new DateTime(objDevSysTime.year, objDevSysTime.month, objDevSysTime.day,
                    objDevSysTime.hour, objDevSysTime.min, objDevSysTime.sec);
                _objDevTime = (objDevSysTime.standardization == 1) ? objTime.AddSeconds(-1 * _nTimeZone) : objTime;

                _nDateFormat = objDevSysTime.dateFormat;
                _nTimeFormat = objDevSysTime.timeFormat;
                _bIsTimeSource = objDevSysTime.timeSource == 1;
                _bSyncIPCTime = objDevSysTime.syncIPCTime == 1;
                _sNtpSrv = objDevSysTime.ntpServer ?? string.Empty;

                _bIsDst = objDevSysTime.isDst == 1;
                _nAheadOfTime = objDevSysTime.aheadOfTime;
                _nFWhichMonth = objDevSysTime.dst_month.s;
                _nTWhichMonth = objDevSysTime.dst_month.e;
                _nFWhichWeek = objDevSysTime.dst_week.s;
                _nTWhichWeek = objDevSysTime.dst_week.e;
                _nFWhichDay = objDevSysTime.dst_day.s;
                _nTWhichDay = objDevSysTime.dst_day.e;
                _nFWhichHour = objDevSysTime.dst_hour.s;
                _nTWhichHour = objDevSysTime.dst_hour.e;

                // The shown time carries the DST lead.
                DateTime objShownTime = _bIsDst ? _objDevTime.AddMinutes(_nAheadOfTime) : _objDevTime;
                string sDateFormat = (_nDateFormat == (int)SupportDateFormat.DD_MM_YYYY) ? "dd-MM-yyyy" :
                    (_nDateFormat == (int)SupportDateFormat.MM_DD_YYYY) ? "MM-dd-yyyy" : "yyyy-MM-dd";
                string sTimeFormat = (_nTimeFormat == (int)SupportTimeFormat.FORMAT_12_HOUR) ? "hh:mm:ss tt" : "HH:mm:ss";
                _sDevTime = objShownTime.ToString(sDateFormat + " " + sTimeFormat, System.Globalization.CultureInfo.InvariantCulture);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// Writes these settings into the device's structure, the time as standardized UTC.
        /// </summary>
        public void TranslateToNorvenixDevTime(ref DeviceSystemTime objDevSysTime)
        {
            try
            {
                if (objDevSysTime == null)
                {
                    objDevSysTime = new DeviceSystemTime();
                }
                objDevSysTime.CheckInitDstMemory();

                DateTime objUTCTime = _objDevTime.AddSeconds(_nTimeZone);
                objDevSysTime.standardization = 1;
                objDevSysTime.year = objUTCTime.Year;
                objDevSysTime.month = objUTCTime.Month;
                objDevSysTime.day = objUTCTime.Day;
                objDevSysTime.hour = objUTCTime.Hour;
                objDevSysTime.min = objUTCTime.Minute;
                objDevSysTime.sec = objUTCTime.Second;
                objDevSysTime.timeZone = _nTimeZone;

                objDevSysTime.dateFormat = _nDateFormat;
                objDevSysTime.timeFormat = _nTimeFormat;
                objDevSysTime.timeSource = _bIsTimeSource ? 1 : 0;
                objDevSysTime.syncIPCTime = _bSyncIPCTime ? 1 : 0;
                objDevSysTime.ntpServer = _sNtpSrv;

                objDevSysTime.isDst = _bIsDst ? 1 : 0;
                objDevSysTime.aheadOfTime = _nAheadOfTime;
                objDevSysTime.dst_month.s = _nFWhichMonth;
                objDevSysTime.dst_month.e = _nTWhichMonth;
                objDevSysTime.dst_week.s = _nFWhichWeek;
                objDevSysTime.dst_week.e = _nTWhichWeek;
                objDevSysTime.dst_day.s = _nFWhichDay;
                objDevSysTime.dst_day.e = _nTWhichDay;
                objDevSysTime.dst_hour.s = _nFWhichHour;
                objDevSysTime.dst_hour.e = _nTWhichHour;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }
        #endregion

        #region calc
        /// <summary>
        /// Takes this PC's time, zone and DST (lead, and with bIsNeedCalcDSTInfo its rules).
        /// </summary>
        public void SyncTimeToTerminal(bool bIsIPCDevice, DevSDKType nDevSDKType, bool bIsNeedCalcDSTInfo, bool bLastDSTIsDisable, int nIsDevNeedCalcDSTOffset)
        {
            try
            {
                _nTimeZone = (int)(-1 * TimeHelper.GetDevBaseUtcOffsetTimeSpan().TotalSeconds);

                TimeHelper.CalcDSTAheadOfTime(out int nDSTAheadOfTime);
                _bIsDst = nDSTAheadOfTime > 0;
                if (_bIsDst)
                {
                    _nAheadOfTime = nDSTAheadOfTime;
                }

                if (bIsNeedCalcDSTInfo)
                {
                    TimeHelper.CalcDstStartNEndRules(ref _nFWhichMonth, ref _nTWhichMonth, ref _nFWhichWeek, ref _nTWhichWeek,
                        ref _nFWhichDay, ref _nTWhichDay, ref _nFWhichHour, ref _nTWhichHour);
                }

                TimeHelper.GetDeviceTime(_bIsDst, bLastDSTIsDisable, nIsDevNeedCalcDSTOffset, out _objDevTime);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// Before a set: the camera view moves its edited time by the lead when DST is switched
        /// there (nLastAheadOfTime, the lead before this edit); that move is taken back so
        /// _objDevTime is standard time again. The NVR view adds the lead only when showing.
        /// </summary>
        public void CalcDevDSTOffsetTime(bool bIsIPCDevice, DevSDKType nDevSDKType, int nIsDevNeedCalcDSTOffset, bool bLastDSTIsDisable, int nLastAheadOfTime)
        {
            try
            {
                if (!bIsIPCDevice || !_bHasAheadOfTime || nLastAheadOfTime == 0)
                {
                    return;
                }
                if (_bIsDst && bLastDSTIsDisable)
                {
                    _objDevTime = _objDevTime.AddMinutes(-1 * nLastAheadOfTime);
                }
                else if (!_bIsDst && !bLastDSTIsDisable)
                {
                    _objDevTime = _objDevTime.AddMinutes(nLastAheadOfTime);
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }
        #endregion
    }
}
