/*
 * Reduces a device's reported list of video resolutions to its highest resolution type and an
 * indexed table of the distinct types, and holds the JSON shapes of video encode parameters.
 * AnalysisMaxResolution walks each Resolution entry. It takes the entry's raw type when width and
 * height are both zero, and otherwise asks ConvertToResolutionTypeInOrder to map the exact
 * width-by-height pair. VideoEncodeParams carries a List of Resolution, the same type the analysis
 * takes, alongside the current encode settings.
 */
using CynoNia.Model.Wins;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CynoNia.Defines.DeviceDefines
{
    public class VMSResolutionType
    {
        /// <summary>
        /// Both outputs are set before the try, so on null or empty input the caller gets 1080P and
        /// a null table. The max starts at 1080P and only moves when an entry compares greater, so
        /// a list of only smaller types still reports 1080P.
        /// </summary>
        public static void AnalysisMaxResolution(List<Resolution> dicResolutions, 
            out ResolutionTypeInOrder nMaxResolutionType, 
            out Dictionary<int, ResolutionTypeInOrder> dicResolutionsInOrder)
        {
            nMaxResolutionType = ResolutionTypeInOrder.VIDEO_RESOLUTION_1080P;
            dicResolutionsInOrder = null;
            try
            {
                if (dicResolutions == null || dicResolutions.Count <= 0)
                {
                    return;
                }

                Dictionary<ResolutionTypeInOrder, bool> dicMaxResolutions = new Dictionary<ResolutionTypeInOrder, bool>();
                ResolutionTypeInOrder nResolutionType;
                foreach (Resolution rTmp in dicResolutions)
                {
                    nResolutionType = ResolutionTypeInOrder.VIDEO_RESOLUTION_720P;
                    // Zero width and height with a non-negative type means the entry carries its
                    // type code directly, which is cast to the enum without range checks. A
                    // zero-sized entry with a negative type goes through the size lookup as "0*0"
                    // and comes back as 1080P.
                    if (rTmp.w == 0 && rTmp.h == 0 && rTmp.type >= 0)
                    {
                        nResolutionType = (ResolutionTypeInOrder)rTmp.type;
                    }
                    else
                    {
                        ConvertToResolutionTypeInOrder(rTmp.w, rTmp.h, out nResolutionType);
                    }

                    // Duplicates are dropped, so two 1280*720 entries add one 720P key.
                    if (!dicMaxResolutions.ContainsKey(nResolutionType))
                    {
                        dicMaxResolutions.Add(nResolutionType, true);
                    }

                    if (nMaxResolutionType < nResolutionType)
                    {
                        nMaxResolutionType = nResolutionType;
                    }
                }
                if (dicMaxResolutions == null || dicMaxResolutions.Count <= 0)
                {
                    return;
                }

                // Indices run from 0 in the dictionary's enumeration order; nothing sorts them, so
                // index 0 is not guaranteed to be the largest type. For example, 720P and 1080P
                // entries give the two keys 0 and 1.
                dicResolutionsInOrder = new Dictionary<int, ResolutionTypeInOrder>();
                int dwIndex = 0;
                foreach (KeyValuePair<ResolutionTypeInOrder, bool> item in dicMaxResolutions)
                {
                    dicResolutionsInOrder.Add(dwIndex, item.Key);
                    dwIndex++;
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ex, true);
            }

            return;
        }

        /// <summary>
        /// Builds a "w*h" string and matches it exactly. For example, 2560 and 1440 give
        /// "2560*1440" and QHD, while any size not listed, such as 1366*768, leaves the 1080P
        /// default.
        /// </summary>
        public static void ConvertToResolutionTypeInOrder(int nWidth, int nHeight, out ResolutionTypeInOrder nResolutionTypeInOrder)
        {
            nResolutionTypeInOrder = ResolutionTypeInOrder.VIDEO_RESOLUTION_1080P;
            try
            {
                string sResolution = nWidth.ToString() + "*" + nHeight.ToString();
                switch (sResolution)
                {
                    case "1920*1080":
                        nResolutionTypeInOrder = ResolutionTypeInOrder.VIDEO_RESOLUTION_1080P;
                        break;
                    case "1280*720":
                        nResolutionTypeInOrder = ResolutionTypeInOrder.VIDEO_RESOLUTION_720P;
                        break;
                    case "640*480":
                        nResolutionTypeInOrder = ResolutionTypeInOrder.VIDEO_RESOLUTION_VGA;
                        break;
                    case "320*240":
                        nResolutionTypeInOrder = ResolutionTypeInOrder.VIDEO_RESOLUTION_QVGA;
                        break;
                    case "640*360":
                        nResolutionTypeInOrder = ResolutionTypeInOrder.VIDEO_RESOLUTION_VGA_640_360;
                        break;
                    case "320*180":
                        nResolutionTypeInOrder = ResolutionTypeInOrder.VIDEO_RESOLUTION_QVGA_320_180;
                        break;
                    case "176*144":
                        nResolutionTypeInOrder = ResolutionTypeInOrder.VIDEO_RESOLUTION_QCIF;
                        break;
                    case "1280*960":
                        nResolutionTypeInOrder = ResolutionTypeInOrder.VIDEO_RESOLUTION_960P;
                        break;
                    case "2304*1296":
                        nResolutionTypeInOrder = ResolutionTypeInOrder.VIDEO_RESOLUTION_3M;
                        break;
                    case "2560*1440":
                        nResolutionTypeInOrder = ResolutionTypeInOrder.VIDEO_RESOLUTION_QHD;
                        break;
                    case "2560*1920":
                        nResolutionTypeInOrder = ResolutionTypeInOrder.VIDEO_RESOLUTION_5M;
                        break;
                    case "3072*1728":
                        nResolutionTypeInOrder = ResolutionTypeInOrder.VIDEO_RESOLUTION_30KD_5M;
                        break;
                    case "3840*2160":
                        nResolutionTypeInOrder = ResolutionTypeInOrder.VIDEO_RESOLUTION_4K;
                        break;
                    case "NULL":
                        nResolutionTypeInOrder = ResolutionTypeInOrder.VIDEO_RESOLUTION_NULL;
                        break;
                    
                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ex, true);
            }
        }
    }

    public class VideoEncodeCurrentParam
    {
        [JsonProperty("channel")]
        public int channel { get; set; }

        [JsonProperty("standardization")]
        public int standardization { get; set; }

        [JsonProperty("stream")]
        public int stream { get; set; }

        [JsonProperty("w")]
        public int w { get; set; }

        [JsonProperty("h")]
        public int h { get; set; }

        [JsonProperty("frameRate")]
        public int frameRate { get; set; }

        [JsonProperty("bitRate")]
        public int bitRate { get; set; }

        [JsonProperty("gop")]
        public int gop { get; set; }

        [JsonProperty("isVBR")]
        public int isVBR { get; set; }

        /// <summary>
        /// Newtonsoft runs this constructor first, so JSON without a standardization key keeps 1.
        /// </summary>
        public VideoEncodeCurrentParam()
        {
            try
            {
                standardization = 1;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ex, true);
            }
        }
    }

    public class VideoEncodeParams
    {
        [JsonProperty("ret")]
        public int ret { get; set; }

        /// <summary>
        /// Starts empty, so a missing resolutions key gives an empty list, which
        /// AnalysisMaxResolution treats as no data.
        /// </summary>
        public List<Resolution> resolutions { get; set; } = new List<Resolution>();

        /// <summary>
        /// A public field without JsonProperty; Newtonsoft still maps it by the name curParam, and
        /// it stays null when that key is absent.
        /// </summary>
        public VideoEncodeCurrentParam curParam;
    }
}
