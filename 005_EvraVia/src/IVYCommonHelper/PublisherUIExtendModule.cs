/*
 * Helpers for the publisher UI: choosing a theme brush from the factory tool-bar type, stepping a
 * video zoom multiple, zooming an element around the mouse point, and building grouped serial
 * lists for a selector. CalcZoomMultiple yields the rate and the updated multiple that
 * ScrollVideoViewToZoomInOrOut consumes. That method hands its computed margin and size to
 * SetPlayerElementNewMargin, which clamps them to the container and writes them onto the element.
 * Each public method catches its own exceptions and passes them to
 * ExceptionHelper.ExceptionParser, so a failure shows up as a null brush, a false return or partly
 * filled outputs.
 */
using WeltaRia.FactoryTable;
using CynoNia.Defines;
using WeltaRia.Defines;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Media;
using System.Collections.ObjectModel;
using CynoNia.Model.WinApi;
using CynoNia.Model.Wins;

namespace IVYCommonHelper
{
    /// <summary>
    /// One serial value with the count parsed from its IV005 field; LoadIV001DataSourceEx groups
    /// these under their prefix.
    /// </summary>
    public class IV001Infos
    {
        public string _sIV001;
        public long _nUnusedNums;
    }

    /// <summary>
    /// Holds no instance state: each method works on its arguments plus static settings read from
    /// IVYPublisherDefines, VMSViewDefines and LocalConfigHelper.
    /// </summary>
    class PublisherUIExtendModule
    {
        #region 控制位置缩放相关
        /// <summary>
        /// 最大缩放比例倍数
        /// </summary>
        public const uint _nMaxZoomMultiple = 20;
        /// <summary>
        /// Step size used only to derive the rate cap in ScrollVideoViewToZoomInOrOut: (1 + 0.2)^20
        /// ≈ 38.34.
        /// </summary>
        private const double _nZoomMultiple = 0.2;//是 1.1也是 1.2的鼠标滚轮的实际输出
        /// <summary>
        /// Float twin of the step, used by CalcZoomMultiple as the fallback when the caller passes
        /// a negative multiple.
        /// </summary>
        private const float _nZoomMultipleEx = 0.2f;//是 1.1也是 1.2的鼠标滚轮的实际输出
        #endregion
        /// <summary>
        /// DalreTor always uses the Norvenix brush; otherwise the tool mode or the IVYIMEI bar type
        /// decides. Returns null if the lookup throws.
        /// </summary>
        public static SolidColorBrush GetToolStyleSolidColorBrush()
        {
            SolidColorBrush objSolidColorBrush = null;
            try
            {
                if (IVYPublisherDefines._nFactoryToolBarType == FactoryToolBarType.DalreTor)
                {
                    objSolidColorBrush = VMSViewDefines._objNorvenixThemeBrush;
                }
                else
                {
                    // Outside DalreTor, Norvenix tool mode takes priority over the tool-bar type.
                    // Only IMEINetDevicePublisher gets the IMEI brush, and every other type gets
                    // the default Ivy brush.
                    objSolidColorBrush = IVYPublisherDefines.IsNorvenixToolMode() ? VMSViewDefines._objNorvenixThemeBrush :
                    IVYPublisherDefines._nFactoryToolBarType == FactoryToolBarType.IMEINetDevicePublisher ? VMSViewDefines._objIvyIMEIThemeBrush : VMSViewDefines._objIvyThemeBrush;
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return objSolidColorBrush;
        }

        /// <summary>
        /// Makes the same choice as GetToolStyleSolidColorBrush but returns the transparent variant
        /// of each theme brush, or null if the lookup throws.
        /// </summary>
        public static SolidColorBrush GetToolStyleSolidColorTransparentBrush()
        {
            SolidColorBrush objSolidColorBrush = null;
            try
            {
                if (IVYPublisherDefines._nFactoryToolBarType == FactoryToolBarType.DalreTor)
                {
                    objSolidColorBrush = VMSViewDefines._objNorvenixThemeTransparentBrush;
                }
                else
                {
                    objSolidColorBrush = IVYPublisherDefines.IsNorvenixToolMode() ? VMSViewDefines._objNorvenixThemeTransparentBrush :
                    IVYPublisherDefines._nFactoryToolBarType == FactoryToolBarType.IMEINetDevicePublisher ? VMSViewDefines._objIvyIMEIThemeTransparentBrush : VMSViewDefines._objIvyThemeTransparentBrush;
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return objSolidColorBrush;
        }

        /// <summary>
        /// 用于计算视频缩放比例
        /// </summary>
        /// <param name="bIsZoomIn">缩放的方向</param>
        /// <param name="nZoomMultiple">意欲缩放的倍数</param>
        /// <param name="nCurrentZoomMultiple">当前缩放的倍数</param>
        /// <param name="nZoomRate">最终整个缩放比例</param>
        /// <returns></returns>
        public static bool CalcZoomMultiple(bool bIsZoomIn, float nZoomMultiple, ref float nCurrentZoomMultiple, out double nZoomRate)
        {
            nZoomRate = 1.2;
            try
            {
                // A negative step falls back to 0.2, giving a rate of 1.2. A step of zero is kept
                // and gives a rate of 1, which changes nothing.
                if (nZoomMultiple < 0)
                {
                    nZoomMultiple = _nZoomMultipleEx;
                }
                nZoomRate = 1 + nZoomMultiple;
                if (bIsZoomIn)
                {
                    // At 20 or above, no further zoom-in is allowed. Below 20 the step is added
                    // without capping, so 19.9 + 0.2 ends at 20.1.
                    if (nCurrentZoomMultiple >= _nMaxZoomMultiple)
                    {
                        return false;
                    }

                    nCurrentZoomMultiple += nZoomMultiple;
                }
                else
                {
                    // A multiple of 1 means the view is not zoomed, so there is nothing to zoom
                    // out of.
                    if (nCurrentZoomMultiple <= 1)
                    {
                        return false;
                    }

                    // Above 1.2 one step is subtracted. Between 1 and 1.2 the multiple snaps to 1;
                    // for example, 1.1 becomes 1 rather than 0.9.
                    if (nCurrentZoomMultiple > 1.2)
                    {
                        nCurrentZoomMultiple -= nZoomMultiple;
                    }
                    else if (nCurrentZoomMultiple <= 1.2 && nCurrentZoomMultiple > 1)
                    {
                        nCurrentZoomMultiple = 1f;
                    }

                    // Catches a step larger than the remaining distance: 1.3 - 0.5 = 0.8 is lifted
                    // back to 1.
                    if (nCurrentZoomMultiple < 1)
                    {
                        nCurrentZoomMultiple = 1;
                    }
                }

                // Rounding to one decimal stops float error from piling up over repeated steps, so
                // 1.2000001 + 0.2 is stored as 1.4.
                nCurrentZoomMultiple = (float)Math.Round(nCurrentZoomMultiple, 1);
                return true;
            }
            catch (Exception objException)
            {
                ExceptionHelper.ExceptionParser(false, ref objException);
            }
            return false;
        }

        /// <summary>
        /// 用当前的缩放比例&鼠标当前位置，来完成位置计算动作
        /// </summary>
        /// <param name="bIsDevOnline"></param>
        /// <param name="bIsZoomIn"></param>
        /// <param name="nMousePointX">鼠标当前在控件的坐标X</param>
        /// <param name="nMousePointY">鼠标当前在控件的坐标Y</param>
        /// <param name="nZoomRate">缩放比</param>
        /// <param name="nCurrentZoomMultiple">当前缩放的倍数</param>
        /// <param name="objUserControl">当前控件容器</param>
        /// <param name="objUIElement">需要缩放的控件</param>
        /// <param name="nNewLeft">最终计算完成的Left</param>
        /// <param name="nNewTop">最终计算完成的Top</param>
        /// <returns></returns>
        public static bool ScrollVideoViewToZoomInOrOut(bool bIsDevOnline, bool bIsZoomIn, double nMousePointX, double nMousePointY, in double nZoomRate, in float nCurrentZoomMultiple, in UserControl objUserControl, in FrameworkElement objUIElement, ref double nNewLeft, ref double nNewTop, ref double nNewWidth, ref double nNewHeight)
        {
            try
            {
                // Only multiples above 20 are rejected, so a multiple of exactly 20 still zooms.
                if (nCurrentZoomMultiple > _nMaxZoomMultiple)
                {
                    return false;
                }

                //判断当前按照比例是否可以突破最大倍数的限制
                double nMaxZoomRate = Math.Pow(1 + _nZoomMultiple, _nMaxZoomMultiple);
                // Caps the applied rate at 1.2^20 ≈ 38.34, the total growth of twenty 0.2 steps.
                double nZoomRateInUse = nZoomRate;
                if (nZoomRateInUse > nMaxZoomRate)
                {
                    nZoomRateInUse = nMaxZoomRate;
                }

                //根据nZoomRateInUse和鼠标位置，进行目标的位置计算
                double nNewMousePointX = 0d;
                double nNewMousePointY = 0d;
                // ActualWidth and ActualHeight are the sizes from the last layout pass, not the
                // requested Width and Height.
                Thickness objCurrentMargin = objUIElement.Margin;
                double nCurrentWidth = objUIElement.ActualWidth;
                double nCurrentHeight = objUIElement.ActualHeight;
                if (bIsZoomIn)
                {
                    nNewWidth = nCurrentWidth * nZoomRateInUse;
                    nNewHeight = nCurrentHeight * nZoomRateInUse;
                    nNewMousePointX = nMousePointX * nZoomRateInUse;
                    nNewMousePointY = nMousePointY * nZoomRateInUse;
                }
                else
                {
                    // Zoom-out divides where zoom-in multiplies, so zooming in and then out at the
                    // same rate restores the size and the mouse mapping.
                    nNewWidth = nCurrentWidth / nZoomRateInUse;
                    nNewHeight = nCurrentHeight / nZoomRateInUse;
                    nNewMousePointX = nMousePointX / nZoomRateInUse;
                    nNewMousePointY = nMousePointY / nZoomRateInUse;
                }

                // Keeps the point under the mouse fixed. The element scales about its origin, so
                // the mouse point moves from x to x·rate and the margin absorbs the difference.
                // Example: left 0, mouse x 100, rate 1.2 gives a new x of 120 and a new left of 0
                // + 100 - 120 = -20.
                nNewLeft = objCurrentMargin.Left + nMousePointX - nNewMousePointX;
                nNewTop = objCurrentMargin.Top + nMousePointY - nNewMousePointY;
                // Passing false makes the clamp write Width and Height as well as the margin. The
                // clamped values come back through the ref parameters. The clamp's result is not
                // checked, so an offline device applies nothing yet this method still returns
                // true.
                SetPlayerElementNewMargin(false, bIsDevOnline, ref nNewLeft, ref nNewTop, ref nNewWidth, ref nNewHeight, objUserControl, in objUIElement);
                // Writes the inputs and results of each zoom calculation to the console.
                Console.WriteLine($"$(# O #)$ | nCurrentZoomMultiple:{nCurrentZoomMultiple}," +
                                  $" nZoomRateInUse:{nZoomRateInUse}," +
                                  $" objCurrentMargin.Left:{objCurrentMargin.Left}," +
                                  $" objCurrentMargin.Top:{objCurrentMargin.Top}" +
                                  $" nMousePointX:{nMousePointX}," +
                                  $" nMousePointY:{nMousePointY}," +
                                  $" nNewMousePointX:{nNewMousePointX}," +
                                  $" nNewMousePointY:{nNewMousePointY}," +
                                  $" nNewWidth:{nNewWidth}," +
                                  $" nNewHeight:{nNewHeight}");
                return true;
            }
            catch (Exception objException)
            {
                ExceptionHelper.ExceptionParser(false, ref objException);
            }
            return false;
        }

        /// <summary>
        /// 将缩放计算完成的新的Margin，系数调整好之后设置进去,检查最大和最小值的极限关系
        /// </summary>
        /// <param name="bIsDragNotZoomToNewMargin"></param>
        /// <param name="bIsDevOnline"></param>
        /// <param name="nNewLeft"></param>
        /// <param name="nNewTop"></param>
        /// <param name="objUserControl"></param>
        /// <param name="objUIElement"></param>
        public static bool SetPlayerElementNewMargin(bool bIsDragNotZoomToNewMargin, bool bIsDevOnline, ref double nNewLeft, ref double nNewTop, ref double nNewWidth, ref double nNewHeight, UserControl objUserControl, in FrameworkElement objUIElement)
        {
            bool bIsSucces = false;
            try
            {
                // For an offline device nothing is clamped or applied, the ref values stay as
                // passed, and false is returned.
                if (!bIsDevOnline)
                    return bIsSucces;

                // Left and top are capped at 0, so the element's top-left corner never sits inside
                // the container.
                if (nNewLeft > 0)
                    nNewLeft = 0;

                if (nNewTop > 0)
                    nNewTop = 0;

                // A width of 0 falls back to the element's current rendered width.
                if (nNewWidth == 0)
                    nNewWidth = objUIElement.ActualWidth;

                // The element is never made narrower than the container, so zooming out stops once
                // it fits exactly.
                if (nNewWidth <= objUserControl.ActualWidth)
                    nNewWidth = objUserControl.ActualWidth;

                if (nNewHeight == 0)
                    nNewHeight = objUIElement.ActualHeight;

                if (nNewHeight <= objUserControl.ActualHeight)
                    nNewHeight = objUserControl.ActualHeight;

                // If the right edge would move inside the container, the element is shifted so the
                // two edges meet. Example: container 400, width 480, left -100 gives 100 + 400 >
                // 480, so left becomes 400 - 480 = -80.
                if (objUserControl.ActualWidth <= nNewWidth && Math.Abs(nNewLeft) + objUserControl.ActualWidth > nNewWidth)
                {
                    nNewLeft = objUserControl.ActualWidth - nNewWidth;
                }
                // Applies the same edge rule vertically, using height and top.
                if (objUserControl.ActualHeight <= nNewHeight && Math.Abs(nNewTop) + objUserControl.ActualHeight > nNewHeight)
                {
                    nNewTop = objUserControl.ActualHeight - nNewHeight;
                }

                // Only left and top carry the offset; the right and bottom margins are set to 0.
                objUIElement.Margin = new Thickness(nNewLeft, nNewTop, 0, 0);
                bIsSucces = true;
                // A drag only moves the element, so in that case the size is left unwritten.
                if (bIsDragNotZoomToNewMargin)
                {
                    return bIsSucces;
                }
                objUIElement.Width = nNewWidth;
                objUIElement.Height = nNewHeight;
            }
            catch (Exception objException)
            {
                ExceptionHelper.ExceptionParser(false, ref objException);
            }
            return bIsSucces;
        }

        /// <summary>
        /// 装载IV001序列号数据 - 另外一种处理方式
        /// </summary>
        /// <param name="sSelectedTA009">有值直接按照TA009来分组，并且检索出TA009下符合条件的IV001，若之前保存过IV001则可以保持继续选中，其他缺省选中第1条数据</param>
        /// <param name="queueIVYTATableValues"></param>
        /// <param name="listIV001ForIVYDatas">列表数据源——IV001根据本次队列重新整理，之前已保存所使用的IV001也放里面 - 外部已构造好，指向可复用的一个静态对象空间</param>
        /// <param name="listIV009ForIVYDatas">列表数据源——IV009根据本次队列重新整理，之前已保存所使用的IV001也放里面 - 外部已构造好，指向可复用的一个静态对象空间</param>
        /// <param name="nSelectedIV001Index">选中的序号索引</param>
        /// <param name="nSelectedTA009Index">选中的在整组中的序号索引</param>
        /// <param name="dicTA009ToIV001s">依据TA009的KEY作为分组后的IV001的对应处理</param>
        public static void LoadIV001DataSourceEx(string sSelectedTA009, in ConcurrentQueue<IVYTATableValue> queueIVYTATableValues,
            ref ObservableCollection<string> listIV001ForIVYDatas, ref ObservableCollection<string> listIV009ForIVYDatas,
            out int nSelectedIV001Index, out int nSelectedTA009Index,
            out Dictionary<string, List<IV001Infos>> dicTA009ToIV001s)
        {
            // Defaults are the first item selected, no group selected, and no dictionary. These
            // stay in place if either input is null.
            nSelectedIV001Index = 0;
            nSelectedTA009Index = -1;
            dicTA009ToIV001s = null;
            try
            {
                if (queueIVYTATableValues == null || listIV001ForIVYDatas == null)
                {
                    return;
                }

                // A non-empty remembered value from the local config is used to restore the
                // previous selection.
                string sRememberedIV001 = LocalConfigHelper._RememberedIV001;
                bool bIsRememberedIV001 = sRememberedIV001 != null && sRememberedIV001.Length > 0;
                //1、根据指定的TA009的值做过滤
                SortedList<string, long> sortedListCache = new SortedList<string, long>();
                foreach (var vTATableValue in queueIVYTATableValues)
                {
                    if (vTATableValue == null)
                        continue;

                    // When a TA009 is selected, rows with a different TA009 are skipped, but rows
                    // whose TA009 is empty are kept.
                    if (!StringHelper.IsEmpty(ref sSelectedTA009))
                    {
                        var sTA009Value = vTATableValue._sTA009Value;
                        if (!StringHelper.IsEmpty(ref sTA009Value) && !StringHelper.Compare(sSelectedTA009, vTATableValue._sTA009Value))
                        {
                            continue;
                        }
                    }

                    long nIV005 = Convert.ToInt64(vTATableValue._sIV005Value);
                    sortedListCache.Add(vTATableValue._sIV001Value, nIV005);
                }

                //已保存过的IV001在面板的位置起始分配位置序号            
                bIsRememberedIV001 = bIsRememberedIV001 && sortedListCache.ContainsKey(sRememberedIV001) && Regex.IsMatch(sRememberedIV001, @"^(.*?)-(\d{8})-");
                int nForFindFirstPosIndex004 = 0;
                int nForFindFirstPosIndex005 = 0;
                string sForRememberTA003InFirstIV001 = string.Empty;
                listIV001ForIVYDatas.Clear();
                listIV009ForIVYDatas.Clear();
                dicTA009ToIV001s = new Dictionary<string, List<IV001Infos>>();
                Dictionary<string, bool> dicHaveHandledTA009 = new Dictionary<string, bool>();
                foreach (var vItem in sortedListCache)
                {
                    try
                    {
                        // Group 1 is the text before the first "-" that is followed by eight
                        // digits and another "-". Keys without that pattern are left out of every
                        // output.
                        Match ageMatch = Regex.Match(vItem.Key, @"^(.*?)-(\d{8})-");
                        if (!ageMatch.Success || ageMatch.Groups.Count < 3)
                        {
                            continue;
                        }
                        bool bIsTheSameRememberedIV001 = bIsRememberedIV001 && StringHelper.Compare(sRememberedIV001, vItem.Key);
                        var sIV009 = ageMatch.Groups[1].Value;
                        // The prefix of the first valid key becomes the default group when nothing
                        // is remembered.
                        if (StringHelper.IsEmpty(ref sForRememberTA003InFirstIV001))
                        {
                            sForRememberTA003InFirstIV001 = sIV009;
                        }

                        // Each distinct prefix is added to the group list once. The counter holds
                        // the number of groups seen so far, and that count minus one is the index
                        // of the group added last.
                        if (!dicHaveHandledTA009.ContainsKey(sIV009))
                        {
                            dicHaveHandledTA009.Add(sIV009, true);
                            nForFindFirstPosIndex004++;
                            listIV009ForIVYDatas.Add(sIV009);
                        }

                        // Every valid key is recorded under its prefix, whether or not it reaches
                        // the visible list.
                        if (!dicTA009ToIV001s.ContainsKey(sIV009))
                        {
                            dicTA009ToIV001s.Add(sIV009, new List<IV001Infos> { 
                                new IV001Infos { _sIV001  =vItem.Key , _nUnusedNums = vItem.Value},
                            });
                        }
                        else
                        {
                            dicTA009ToIV001s[sIV009].Add(new IV001Infos { _sIV001 = vItem.Key, _nUnusedNums = vItem.Value });
                        }

                        //加入: 1)按照TA005数量或优先按照IV001的保存至数据库：根据打开菜单时已保存过的数据记录，做到可编辑状态，需要本地有保存针对每个用户，再加载用户的IV001保存了的内容
                        if (bIsRememberedIV001)
                        {
                            if (bIsTheSameRememberedIV001)
                            {
                                nSelectedIV001Index = nForFindFirstPosIndex005;
                                nSelectedTA009Index = nForFindFirstPosIndex004 - 1;
                                nForFindFirstPosIndex005++;
                                listIV001ForIVYDatas.Add(vItem.Key);
                            }
                        }
                        else
                        {
                            if (StringHelper.Compare(sForRememberTA003InFirstIV001, sIV009))
                            {
                                nSelectedTA009Index = 0;
                                nForFindFirstPosIndex005++;
                                listIV001ForIVYDatas.Add(vItem.Key);
                            }
                        }
                    }
                    catch (Exception objException)
                    {
                        // A failure on one key is logged and the loop moves on to the next key.
                        ExceptionHelper.ExceptionParser(false, ref objException);
                    }
                }
            }
            catch (Exception objException)
            {
                ExceptionHelper.ExceptionParser(false, ref objException);
            }
        }
    }
}
