using System;
using System.Collections.Generic;
using CynoNia.Model.WinApi;
using CynoNia.Model.Wins;

namespace CynoNia.Defines.DeviceDefines
{
    /// <summary>
    /// One RTMP push target of a camera (JSON): name, server url, stream key (code), resolution
    /// index and audio switch (1 on).
    /// </summary>
    public class DeviceRTMPConfigInfo
    {
        public string name { get; set; } = string.Empty;
        public string url { get; set; } = string.Empty;
        public string code { get; set; } = string.Empty;
        public int resolution { get; set; }
        public int audio { get; set; }
    }

    /// <summary>
    /// The RTMP push targets of a camera (JSON); started is 1 while target idx (0-based) is live.
    /// The device keeps the text fields URL-encoded.
    /// </summary>
    public class DeviceRTMPConfig
    {
        public int started { get; set; }
        public int idx { get; set; }
        public List<DeviceRTMPConfigInfo> info { get; set; } = new List<DeviceRTMPConfigInfo>();

        /// <summary>
        /// Fills this object with objSource's settings, the text fields URL-encoded for the device;
        /// objSource is left as it is.
        /// </summary>
        public void SetDeviceRTMPConfigEncoded(ref DeviceRTMPConfig objSource)
        {
            try
            {
                if (objSource == null)
                {
                    return;
                }
                started = objSource.started;
                idx = objSource.idx;
                info = TranslateInfos(objSource.info, true);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// Fills objDecoded with the device's settings, the text fields URL-decoded; a null
        /// objEncoded leaves objDecoded as it is.
        /// </summary>
        public static void GetDeviceRTMPConfigDecoded(ref DeviceRTMPConfig objEncoded, ref DeviceRTMPConfig objDecoded)
        {
            try
            {
                if (objEncoded == null)
                {
                    return;
                }
                if (objDecoded == null)
                {
                    objDecoded = new DeviceRTMPConfig();
                }
                objDecoded.started = objEncoded.started;
                objDecoded.idx = objEncoded.idx;
                objDecoded.info = TranslateInfos(objEncoded.info, false);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        private static List<DeviceRTMPConfigInfo> TranslateInfos(List<DeviceRTMPConfigInfo> listInfos, bool bIsEncode)
        {
            List<DeviceRTMPConfigInfo> listResult = new List<DeviceRTMPConfigInfo>();
            if (listInfos == null)
            {
                return listResult;
            }
            foreach (DeviceRTMPConfigInfo objInfo in listInfos)
            {
                if (objInfo == null)
                {
                    continue;
                }
                listResult.Add(new DeviceRTMPConfigInfo
                {
                    name = bIsEncode ? StringHelper.EncodeUrlToString(objInfo.name ?? string.Empty) : StringHelper.DecodeUrlToString(objInfo.name ?? string.Empty),
                    url = bIsEncode ? StringHelper.EncodeUrlToString(objInfo.url ?? string.Empty) : StringHelper.DecodeUrlToString(objInfo.url ?? string.Empty),
                    code = bIsEncode ? StringHelper.EncodeUrlToString(objInfo.code ?? string.Empty) : StringHelper.DecodeUrlToString(objInfo.code ?? string.Empty),
                    resolution = objInfo.resolution,
                    audio = objInfo.audio,
                });
            }
            return listResult;
        }
    }

    /// <summary>
    /// Starts a live broadcast to push target idx (0-based) (JSON).
    /// </summary>
    public class RTMPLiveBroadcastInfo
    {
        public int idx { get; set; }
    }
}
