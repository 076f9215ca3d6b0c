/*
 * Builds the main-stream resolution and bit-rate choice lists for an encode page from the device
 * model, and finds which list entry comes closest to a value the device reports.
 * InitMainResolutionNBitRate derives the model's maximum resolution, then keeps the table rows at
 * or below it and the bit rates at or below the model's cap. The Locate methods return a position
 * in those same high-to-low lists, so a built list and a found index line up when both come from
 * the same device info. SwitchStreamType renames stream-type entries by the same maximum
 * resolution. The only shared state is the read-only tables.
 */
using System;
using System.Collections.Generic;
using CynoNia.Defines;
using CynoNia.Defines.DeviceDefines;
using CynoNia.Model.Wins;
using CynoNia.SDK;

namespace EvraVia.Views.DeviceSetup.IPCSetupViews.VideoChildViews
{
    /// <summary>
    /// 视频编码参数转换: 按机型生成主码流分辨率/码率列表, 并在列表中定位与设备值最接近的项.
    /// 分辨率列表的键为 JalvirexResolutionType, 码率列表的键为 bit/s.
    /// The per-model lists follow what the encode views use (list keys, LBR presets, model ranges);
    /// the device's own lists are not known here.
    /// </summary>
    public static class EncodeParamConverter
    {
        #region 变量

        /// <summary>
        /// 分辨率(由高到低): 键, 对应的 ResolutionTypeInOrder, 显示文本
        /// </summary>
        private static readonly (JalvirexResolutionType nKey, ResolutionTypeInOrder nType, string sName)[] _szResolutions =
        {
            (JalvirexResolutionType.Resolution4K, ResolutionTypeInOrder.VIDEO_RESOLUTION_4K, "4K(3840*2160)"),
            (JalvirexResolutionType.Resolution5MP3072x1728, ResolutionTypeInOrder.VIDEO_RESOLUTION_30KD_5M, "5MP(3072*1728)"),
            (JalvirexResolutionType.Resolution5MP2560x1920, ResolutionTypeInOrder.VIDEO_RESOLUTION_5M, "5MP(2560*1920)"),
            (JalvirexResolutionType.Resolution2K, ResolutionTypeInOrder.VIDEO_RESOLUTION_QHD, "2K(2560*1440)"),
            (JalvirexResolutionType.Resolution3MP, ResolutionTypeInOrder.VIDEO_RESOLUTION_3M, "3MP(2304*1296)"),
            (JalvirexResolutionType.Resolution1080P, ResolutionTypeInOrder.VIDEO_RESOLUTION_1080P, "1080P"),
            (JalvirexResolutionType.Resolution960P, ResolutionTypeInOrder.VIDEO_RESOLUTION_960P, "960P"),
            (JalvirexResolutionType.Resolution720P, ResolutionTypeInOrder.VIDEO_RESOLUTION_720P, "720P"),
            (JalvirexResolutionType.Resolution480VGA, ResolutionTypeInOrder.VIDEO_RESOLUTION_VGA, "VGA(640*480)"),
            (JalvirexResolutionType.Resolution360VGA, ResolutionTypeInOrder.VIDEO_RESOLUTION_VGA_640_360, "VGA(640*360)"),
            (JalvirexResolutionType.Resolution240VGA, ResolutionTypeInOrder.VIDEO_RESOLUTION_QVGA, "QVGA(320*240)"),
            (JalvirexResolutionType.Resolution180VGA, ResolutionTypeInOrder.VIDEO_RESOLUTION_QVGA_320_180, "QVGA(320*180)"),
        };

        /// <summary>
        /// 主码流码率(bit/s, 由高到低)
        /// </summary>
        private static readonly int[] _szMainBitRates = { 8388608, 6291456, 4194304, 2097152, 1572864, 1048576, 524288, 262144 };

        /// <summary>
        /// 子码流码率(bit/s, 由高到低), 与视频编码视图的子码流码率列表一致
        /// </summary>
        private static readonly int[] _szSubBitRates = { 524288, 262144, 204800, 131072, 102400, 51200, 20480 };

        #endregion

        #region 分辨率与码率列表

        /// <summary>
        /// 按机型生成主码流分辨率与码率列表
        /// </summary>
        /// <param name="objDevBaseInfos">设备基础信息</param>
        /// <param name="dicResolution">分辨率列表(键为 JalvirexResolutionType)</param>
        /// <param name="dicBitRate">码率列表(键为 bit/s)</param>
        /// <param name="nMaxResolutionType">设备支持的最大分辨率</param>
        /// <param name="bIsAutoFix5MPResolutionFlag">是否为需要自动修复分辨率的5MP机型</param>
        public static void InitMainResolutionNBitRate(ref DevBaseInfos objDevBaseInfos, ref Dictionary<int, string> dicResolution,
            ref Dictionary<int, string> dicBitRate, out ResolutionTypeInOrder nMaxResolutionType, out bool bIsAutoFix5MPResolutionFlag)
        {
            // The out values are set before the try, so callers get 1080P and false even when the
            // inputs are null or a later step throws.
            nMaxResolutionType = ResolutionTypeInOrder.VIDEO_RESOLUTION_1080P;
            bIsAutoFix5MPResolutionFlag = false;
            try
            {
                // With any null argument the dictionaries are left as they were, not cleared.
                if (objDevBaseInfos == null || dicResolution == null || dicBitRate == null)
                {
                    return;
                }
                nMaxResolutionType = GetMaxResolution(objDevBaseInfos);
                // The flag only reports the model test; nothing in this method filters the lists
                // by it.
                bIsAutoFix5MPResolutionFlag = objDevBaseInfos.IsSensortype33N500WSolutionModel();

                // Entries are added in table order, highest resolution first;
                // LocateNearestResolution reports positions in this order.
                dicResolution.Clear();
                foreach (var objItem in _szResolutions)
                {
                    if (IsResolutionSupported(objItem.nType, nMaxResolutionType))
                    {
                        dicResolution.Add((int)objItem.nKey, objItem.sName);
                    }
                }

                dicBitRate.Clear();
                // Example: a model capped at 4194304 gets six entries, 4194304 down to 262144,
                // shown as "4M", "2M", "1.5M", "1M", "512K" and "256K".
                foreach (int nBitRate in GetMainBitRates(objDevBaseInfos))
                {
                    dicBitRate.Add(nBitRate, GetBitRateName(nBitRate));
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// 设备支持的最大分辨率
        /// </summary>
        private static ResolutionTypeInOrder GetMaxResolution(DevBaseInfos objDevBaseInfos)
        {
            // Checks run from the largest sensor down and the first match wins, so a model
            // answering more than one test gets the highest maximum.
            if (objDevBaseInfos.IsSensortype34N800WSolutionModel())
            {
                return ResolutionTypeInOrder.VIDEO_RESOLUTION_4K;
            }
            if (objDevBaseInfos.IsSensortype33N5MP3072x1728Model())
            {
                return ResolutionTypeInOrder.VIDEO_RESOLUTION_30KD_5M;
            }
            if (objDevBaseInfos.IsSensortype33N5MP2560x1920Model())
            {
                return ResolutionTypeInOrder.VIDEO_RESOLUTION_5M;
            }
            // 5000-6000 机型的帧率规则包含 2K 与 3MP
            if (objDevBaseInfos.IsModel5000To6000())
            {
                return ResolutionTypeInOrder.VIDEO_RESOLUTION_QHD;
            }
            return ResolutionTypeInOrder.VIDEO_RESOLUTION_1080P;
        }

        /// <summary>
        /// 分辨率是否在最大分辨率之内; 两种5MP只保留设备自身的一种
        /// </summary>
        private static bool IsResolutionSupported(ResolutionTypeInOrder nType, ResolutionTypeInOrder nMaxResolutionType)
        {
            // Relies on ResolutionTypeInOrder growing with resolution: a type with a larger enum
            // value than the maximum is dropped.
            if (nType > nMaxResolutionType)
            {
                return false;
            }
            // The 2560*1920 5MP row is kept only on a model whose maximum is exactly that type, so
            // a 4K or 3072*1728 model never lists it.
            if (nType == ResolutionTypeInOrder.VIDEO_RESOLUTION_5M)
            {
                return nMaxResolutionType == ResolutionTypeInOrder.VIDEO_RESOLUTION_5M;
            }
            return true;
        }

        /// <summary>
        /// 机型对应的主码流码率: 4K 机型最高 8M, 5MP/2K 机型最高 6M, 8000-9000 机型最高 2M, 其它最高 4M
        /// </summary>
        private static List<int> GetMainBitRates(DevBaseInfos objDevBaseInfos)
        {
            // The cap defaults to 4194304; the 8000-9000 test is reached only when the maximum is
            // 1080P or lower, since higher maxima take an earlier branch.
            int nMaxBitRate = 4194304;
            // Recomputed here so LocateNearestBitRate can rebuild the same list without being
            // given the dictionary.
            ResolutionTypeInOrder nMaxResolutionType = GetMaxResolution(objDevBaseInfos);
            if (nMaxResolutionType == ResolutionTypeInOrder.VIDEO_RESOLUTION_4K)
            {
                nMaxBitRate = 8388608;
            }
            else if (nMaxResolutionType > ResolutionTypeInOrder.VIDEO_RESOLUTION_1080P)
            {
                nMaxBitRate = 6291456;
            }
            else if (objDevBaseInfos.IsModel8000To9000())
            {
                nMaxBitRate = 2097152;
            }
            List<int> listBitRates = new List<int>();
            // Filtering keeps the table's high-to-low order; example: a 2K model (cap 6291456)
            // gets seven rates, 6291456 down to 262144.
            foreach (int nBitRate in _szMainBitRates)
            {
                if (nBitRate <= nMaxBitRate)
                {
                    listBitRates.Add(nBitRate);
                }
            }
            return listBitRates;
        }

        /// <summary>
        /// 码率显示文本, 例如 2097152 -> "2M", 1572864 -> "1.5M", 524288 -> "512K"
        /// </summary>
        private static string GetBitRateName(int nBitRate)
        {
            // Example: 6291456 / 1048576 = 6 gives "6M"; the "0.#" format drops a zero fraction
            // and uses the current culture's decimal separator.
            if (nBitRate >= 1048576)
            {
                return ((double)nBitRate / 1048576).ToString("0.#") + "M";
            }
            // Integer division: 204800 / 1024 = 200 gives "200K".
            return (nBitRate / 1024).ToString() + "K";
        }

        #endregion

        #region 定位最接近的项

        /// <summary>
        /// 在分辨率列表中定位与设备分辨率最接近的项
        /// </summary>
        /// <param name="dicResolution">分辨率列表(键为 JalvirexResolutionType)</param>
        /// <param name="nResolution">设备分辨率(JalvirexResolutionType)</param>
        /// <returns>列表中的位置, 列表为空时为 -1</returns>
        public static int LocateNearestResolution(ref Dictionary<int, string> dicResolution, int nResolution)
        {
            int nLocIdx = -1;
            try
            {
                // A null or empty list returns -1 without looking at nResolution.
                if (dicResolution == null || dicResolution.Count <= 0)
                {
                    return nLocIdx;
                }
                // Keys not in the resolution table map to VIDEO_RESOLUTION_NULL and are then
                // ranked by that enum value.
                GetResolutionType((JalvirexResolutionType)nResolution, out ResolutionTypeInOrder nWantedType);
                int nMinDistance = int.MaxValue;
                int nIndex = 0;
                foreach (KeyValuePair<int, string> objItem in dicResolution)
                {
                    GetResolutionType((JalvirexResolutionType)objItem.Key, out ResolutionTypeInOrder nType);
                    // An exact key match scores -1, below any possible rank distance, so it always
                    // wins; other entries score by the gap between their ResolutionTypeInOrder
                    // values.
                    int nDistance = objItem.Key == nResolution ? -1 : Math.Abs((int)nType - (int)nWantedType);
                    // Strict less-than keeps the first of equal distances, which in a list built
                    // by InitMainResolutionNBitRate is the higher resolution.
                    if (nDistance < nMinDistance)
                    {
                        nMinDistance = nDistance;
                        // nIndex counts positions in the dictionary's enumeration order, not keys.
                        nLocIdx = nIndex;
                    }
                    nIndex++;
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
            return nLocIdx;
        }

        /// <summary>
        /// 在机型的主码流码率列表中定位与设备码率最接近的项
        /// </summary>
        /// <param name="nBitRate">设备码率(bit/s)</param>
        /// <param name="objDevBaseInfos">设备基础信息</param>
        /// <param name="nLocIdx">列表中的位置, 无列表时为 -1</param>
        public static void LocateNearestBitRate(int nBitRate, ref DevBaseInfos objDevBaseInfos, out int nLocIdx)
        {
            nLocIdx = -1;
            try
            {
                // Without device info there is no model list to search, so -1 is kept.
                if (objDevBaseInfos == null)
                {
                    return;
                }
                // Example: 3000000 on a 4M model is 902848 from 2097152 and 1194304 from 4194304,
                // so index 1 ("2M") is returned.
                nLocIdx = LocateNearestValue(GetMainBitRates(objDevBaseInfos), nBitRate);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// 在子码流码率列表中定位与设备码率最接近的项
        /// </summary>
        /// <param name="nBitRate">设备码率(bit/s)</param>
        /// <param name="objDevBaseInfos">设备基础信息</param>
        /// <param name="nLocIdx">列表中的位置</param>
        public static void LocateNearestSubBitrate(int nBitRate, ref DevBaseInfos objDevBaseInfos, out int nLocIdx)
        {
            nLocIdx = -1;
            try
            {
                // The position is into the sub-stream table; example: 150000 is 18928 from 131072
                // and 54800 from 204800, giving index 3.
                nLocIdx = LocateNearestValue(new List<int>(_szSubBitRates), nBitRate);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// 列表中与给定值最接近的位置
        /// </summary>
        private static int LocateNearestValue(List<int> listValues, int nValue)
        {
            int nLocIdx = -1;
            long lMinDistance = long.MaxValue;
            for (int i = 0; i < listValues.Count; i++)
            {
                // Subtracting as long keeps extreme int inputs from overflowing the distance.
                long lDistance = Math.Abs((long)listValues[i] - nValue);
                // Ties keep the earlier, higher rate: 3145728 is 1048576 from both 4194304 and
                // 2097152 and returns the position of 4194304; an empty list returns -1.
                if (lDistance < lMinDistance)
                {
                    lMinDistance = lDistance;
                    nLocIdx = i;
                }
            }
            return nLocIdx;
        }

        #endregion

        #region 码流类型与分辨率转换

        /// <summary>
        /// 按最大分辨率刷新码流类型名称: 首项为最大分辨率档位(QHD/FHD/HD);
        /// 码流模式列表(bIsMainStreamType 为 false)的后续项逐档降低
        /// </summary>
        /// <param name="bIsMainStreamType">是否为主码流类型列表(高清/均衡/流畅/自定义)</param>
        /// <param name="nMaxResolutionType">设备支持的最大分辨率</param>
        /// <param name="dicStreamType">码流类型列表</param>
        public static void SwitchStreamType(bool bIsMainStreamType, ResolutionTypeInOrder nMaxResolutionType, ref Dictionary<int, string> dicStreamType)
        {
            try
            {
                if (dicStreamType == null || dicStreamType.Count <= 0)
                {
                    return;
                }
                object[] szTierNames = { LanguageDefines._objStreamQHD, LanguageDefines._objStreamFHD, LanguageDefines._objStreamHD };
                // Tier 0 (QHD name) for maxima at QHD or above, tier 1 (FHD) from 1080P up to
                // below QHD, tier 2 (HD) below 1080P.
                int nTier = nMaxResolutionType >= ResolutionTypeInOrder.VIDEO_RESOLUTION_QHD ? 0 :
                    (nMaxResolutionType >= ResolutionTypeInOrder.VIDEO_RESOLUTION_1080P ? 1 : 2);
                List<int> listKeys = new List<int>(dicStreamType.Keys);
                // Keys are renamed in ascending key order, whatever order the dictionary itself
                // enumerates in.
                listKeys.Sort();
                // The main-stream list has only its lowest key renamed; its other entries keep
                // their names.
                int nCount = bIsMainStreamType ? 1 : listKeys.Count;
                for (int i = 0; i < nCount; i++)
                {
                    // Each later entry steps one tier down and stops at HD; example: tier 1 with
                    // three keys gives FHD, HD, HD.
                    dicStreamType[listKeys[i]] = szTierNames[Math.Min(nTier + i, szTierNames.Length - 1)].ToString();
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// ResolutionTypeInOrder 转为分辨率列表的键(JalvirexResolutionType); 列表外的分辨率为 720P
        /// </summary>
        /// <param name="nResolutionTypeInOrder">分辨率类型</param>
        /// <param name="nJalvirexResolutionType">分辨率列表的键</param>
        public static void GetResolutionIndex(ResolutionTypeInOrder nResolutionTypeInOrder, out JalvirexResolutionType nJalvirexResolutionType)
        {
            // Types missing from the table, such as VIDEO_RESOLUTION_NULL, leave 720P.
            nJalvirexResolutionType = JalvirexResolutionType.Resolution720P;
            try
            {
                // The first table row with that type wins.
                foreach (var objItem in _szResolutions)
                {
                    if (objItem.nType == nResolutionTypeInOrder)
                    {
                        nJalvirexResolutionType = objItem.nKey;
                        return;
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// 分辨率列表的键转为 ResolutionTypeInOrder; 未知的键为 VIDEO_RESOLUTION_NULL
        /// </summary>
        private static void GetResolutionType(JalvirexResolutionType nJalvirexResolutionType, out ResolutionTypeInOrder nResolutionTypeInOrder)
        {
            // Runs outside any try; it only reads the static table and leaves
            // VIDEO_RESOLUTION_NULL for unknown keys.
            nResolutionTypeInOrder = ResolutionTypeInOrder.VIDEO_RESOLUTION_NULL;
            foreach (var objItem in _szResolutions)
            {
                if (objItem.nKey == nJalvirexResolutionType)
                {
                    nResolutionTypeInOrder = objItem.nType;
                    return;
                }
            }
        }

        #endregion
    }
}
