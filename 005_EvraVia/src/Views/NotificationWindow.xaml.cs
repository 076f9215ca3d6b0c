/*
 * Shows a toast-style notification window that reads a NotifyData from its DataContext when loaded
 * and fills in the title and content text. For cloud push messages, it hides the normal notice
 * area and builds a cloud-message control from a database record and the current account's
 * MAC-to-camera-name map. After a successful load, it places itself above TopFrom, plays the alarm
 * sound and slides in from the right edge of the work area. A background task then waits, slides
 * it back out and closes it. If loading stops early or throws, the window is closed at once.
 * Manual close and auto close both animate Left toward the right edge and call Close when the
 * animation completes.
 */
using IVYAppSkin.Controls.Button;
using CynoNia.Defines;
using CynoNia.Model.Wins;
using CynoNia.Model.WinApi;
using System.Windows;
using System;
using System.Diagnostics;

using EvraVia.Model.Wins;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Collections.Concurrent;
using VMSDatabase.Model.Database;
using EvraVia.Views.CloudMsg;
using System.Threading.Tasks;
using EvraVia.ViewsModule;
using Newtonsoft.Json.Linq;
using EvraVia.Views.MainWindowSplitDesign;

namespace EvraVia.Views
{
    /// <summary>
    /// NotificationWindow.xaml 的交互逻辑
    /// </summary>
    public partial class NotificationWindow : Window
    {
        /// <summary>
        /// When true, the loaded handler clears the link path and hides the content text block.
        /// </summary>
        private readonly bool _bIsUseLinkTextMode;
        /// <summary>
        /// Seconds the window stays visible before auto close; StartAutoClose uses 10 if this is
        /// zero or negative.
        /// </summary>
        private readonly int _nViewShowSeconds;

        /// <summary>
        /// Taken from DataContext on load; HandleGotoLinkPath does nothing while it is null.
        /// </summary>
        private NotifyData _objNotifyData = null;
        private string _sLinkTextPath;
        /// <summary>
        /// Y position of the window's bottom edge: on load Top becomes TopFrom minus ActualHeight,
        /// so callers set it before showing. For example, TopFrom 1040 and height 120 give Top 920.
        /// </summary>
        public double TopFrom { get; set; } = 0;

        public NotificationWindow(int nSeconds, bool bIsUseLinkTextMode = true)
        {
            _sLinkTextPath = string.Empty;
            try
            {
                InitializeComponent();

                _nViewShowSeconds = nSeconds;
                _bIsUseLinkTextMode = bIsUseLinkTextMode;

                this.Loaded += NotificationWindow_Loaded;

                //此方法最后调，处理关闭此窗口时对动画的影响
                DialogHelperEx.SetWndPopupStyle(this, false, true, false, null, false);
            }
            catch (Exception exp)
            {
                // Constructor errors go to ExceptionHelper instead of being thrown to the caller.
                ExceptionHelper.ExceptionParser(false, ref exp);
            }
        }

        /// <summary>
        /// 关闭按钮
        /// </summary>
        private void Close_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Slides from the docked position (right edge minus width) off the right edge in
                // 100 ms, then closes in Completed. With a work area right of 1920 and a width of
                // 300, Left goes from 1620 to 1920.
                double nRight = SystemParameters.WorkArea.Right;

                DoubleAnimation animation = new DoubleAnimation
                {
                    Duration = new Duration(TimeSpan.FromMilliseconds(100))
                };

                animation.Completed += new EventHandler((s, a) =>
                {
                    CloseConfirmWnd();
                });

                animation.From = nRight - this.ActualWidth;
                animation.To = nRight;

                this.BeginAnimation(LeftProperty, animation);
            }
            catch (Exception exp)
            {
                ExceptionHelper.ExceptionParser(false, ref exp);
            }
        }

        #region 窗口加载事件

        /// <summary>
        /// Each return inside the try still runs the finally block. Because bIsNormal is set true
        /// only at the end of the try, a missing DataContext, a failed lookup or an exception all
        /// lead to CloseConfirmWnd instead of the slide-in.
        /// </summary>
        private void NotificationWindow_Loaded(object sender, RoutedEventArgs e)
        {
            double nRight = 0;
            bool bIsNormal = false;//正常

            try
            {
                _objNotifyData = this.DataContext as NotifyData;
                if (null == _objNotifyData)
                {
                    return;
                }

                NotifyContentText.Text = _objNotifyData.Content;
                NotifyTitleText.Text = _objNotifyData.Title;

                if (_bIsUseLinkTextMode)
                {
                    _sLinkTextPath = string.Empty;
                    DialogHelper.RefreshUIVisibility(this.NotifyContentText, false, false);
                }

                //这个类我还是会留下来的通知窗口，只保留云消息用它
                if (VMSTaskType.CloudPushMsgTask == _objNotifyData.OperateType)//类型为VMSTaskType.CloudAlarmPush说明此通知窗口就显示为今天新增的云消息
                {

                    // Each early return below leaves bIsNormal false, so the finally block closes
                    // the window without showing it.
                    MainWindowModule refMainModule;
                    if (!MainWindowModule.CheckMainModuleCanProceed(out refMainModule))
                    {
                        return;
                    }

                    CloudMsgInfoInDb refCloudMsgInfo;
                    // The notification's Content string is the key passed to look up the stored
                    // cloud message record.
                    if (!ViewsModule.DataBaseModule.CloudMsgUniqueModule.GetPushCloudMsg(_objNotifyData.Content, out refCloudMsgInfo))
                    {
                        return;
                    }

                    if (null == refCloudMsgInfo)
                    {
                        return;
                    }

                    string sDevMac = refCloudMsgInfo.DevMac;
                    if (StringHelper.IsEmpty(ref sDevMac))
                    {
                        return;
                    }

                    //Step1.找到对应的摄像机名字
                    string sMacUppper = refCloudMsgInfo.DevMac.ToUpper();
                    // The MAC is upper-cased to match this map's keys; the value found is the
                    // camera name handed to the cloud-message control.
                    ConcurrentDictionary<string, string> dictFinal = VMSExpandBarView.GetAccountRelatedUpperMacToDevName();
                    if (!dictFinal.ContainsKey(sMacUppper))//检测是否为当前账户名下的云报警通知，不需要提前过滤，后续在MainWindow通知也要做这工作
                    {
                        return;
                    }

                    //Step2.隐藏NormalNoticeGrid，创建CloudMsgGrid里的UI
                    DialogHelper.RefreshUIVisibility(NormalNoticeGrid, false, false);

                    IVYOneCloudMsgUI tmpViewMsgUI = new IVYOneCloudMsgUI(true, false, refCloudMsgInfo.TimeStamp, dictFinal[sMacUppper], 
                        refCloudMsgInfo, !refMainModule._IsMsgBarExpanded);

                    // A single star-sized row lets the cloud-message control fill the grid.
                    RowDefinition rowDefine = new RowDefinition { Focusable = true, Height = new GridLength(1, GridUnitType.Star) };
                    this.CloudMsgGrid.RowDefinitions.Add(rowDefine);
                    this.CloudMsgGrid.Children.Add(tmpViewMsgUI);
                    Grid.SetRow(tmpViewMsgUI, 0);
                    Grid.SetColumn(tmpViewMsgUI, 0);
                }

                bIsNormal = true;

            }
            catch (Exception exp)
            {
                ExceptionHelper.ExceptionParser(false, ref exp);
            }
            finally
            {
                try
                {
                    // Loaded is attached to this window, so sender is normally the window itself.
                    NotificationWindow parentWin = sender as NotificationWindow;
                    if (null != parentWin && bIsNormal != false)
                    {
                        nRight = SystemParameters.WorkArea.Right;
                        // Layout must be current before ActualWidth and ActualHeight are used for
                        // the position and the animation.
                        parentWin.UpdateLayout();//加上这句 解决第二次显示图片时 弹窗宽度被解析为NaN的问题

                        #region 震动与音效

                        // The sound is chosen from the config flag and the notification's operate
                        // type before the window appears.
                        SystemHelper.PlayVMSAlarmSound(LocalConfigHelper._IsEnableCloudAlarmSound, _objNotifyData.OperateType);

                        #endregion

                        // 更新窗口位置
                        parentWin.Top = parentWin.TopFrom - parentWin.ActualHeight;

                        // 显示动画
                        DoubleAnimation showAnimation = new DoubleAnimation
                        {
                            Duration = new Duration(TimeSpan.FromMilliseconds(100)),
                            From = nRight,
                            To = nRight - parentWin.ActualWidth,
                        };

                        // Slides in from the right edge to the docked position in 100 ms.
                        parentWin.BeginAnimation(LeftProperty, showAnimation);

                        //动画监控
                        Task.Factory.StartNew(() =>
                        {
                            // This runs on a pool thread because StartAutoClose blocks with Sleep.
                            // The nRight captured at load is reused so the hide animation ends on
                            // the same edge.
                            StartAutoClose(nRight);
                        });
                    }
                    else
                    {
                        //如有异常，直接关闭窗口
                        CloseConfirmWnd();
                    }


                }
                catch (Exception exp)
                {
                    ExceptionHelper.ExceptionParser(false, ref exp);
                }

            }
        }

        #endregion

        #region 自动关闭

        /// <summary>
        /// Sleeps one second plus the display time, then marshals the hide animation to the UI
        /// thread with Dispatcher.Invoke. With _nViewShowSeconds set to 5, the slide-out starts
        /// about 6 s after load and lasts 300 ms.
        /// </summary>
        private void StartAutoClose(double nRight)
        {
            try
            {
                System.Threading.Thread.Sleep(1000);

                int nSecond = _nViewShowSeconds;
                if (nSecond <= 0)
                {
                    nSecond = 10;
                }

                System.Threading.Thread.Sleep(TimeSpan.FromSeconds(nSecond));

                this.Dispatcher.Invoke(() =>
                {
                    try
                    {
                        DoubleAnimation hideAnimation = new DoubleAnimation
                        {
                            Duration = new Duration(TimeSpan.FromMilliseconds(300))
                        };

                        // The window closes only once the slide-out has finished.
                        hideAnimation.Completed += new EventHandler(CloseConfirmWnd);

                        hideAnimation.From = nRight - this.ActualWidth;
                        hideAnimation.To = nRight;

                        this.BeginAnimation(LeftProperty, hideAnimation);
                    }
                    catch (Exception exp)
                    {
                        ExceptionHelper.ExceptionParser(false, ref exp);
                    }
                });
            }
            catch (Exception exp)
            {
                ExceptionHelper.ExceptionParser(false, ref exp);
            }

        }

        #endregion

        private void CloseConfirmWnd()
        {
            try
            {
                Close();
            }
            catch (Exception exp)
            {
                ExceptionHelper.ExceptionParser(false, ref exp);
            }
        }

        /// <summary>
        /// Overload with the EventHandler signature so it can be attached directly to an
        /// animation's Completed event.
        /// </summary>
        private void CloseConfirmWnd(object sender, EventArgs e)
        {
            try
            {
                CloseConfirmWnd();
            }
            catch (Exception exp)
            {
                ExceptionHelper.ExceptionParser(false, ref exp);
            }
        }

        private void HandleGotoLinkPath(object sender, RoutedEventArgs e)
        {
            try
            {
                if (null == _objNotifyData)
                {
                    return;
                }

                // Explorer.exe is started with ProcStartCmd as its arguments, so it opens whatever
                // path that string holds.
                ProcessStartInfo jusToRunLinkPath = new ProcessStartInfo("Explorer.exe")
                {
                    Arguments = _objNotifyData.ProcStartCmd
                };

                Process.Start(jusToRunLinkPath);
            }
            catch (Exception exp)
            {
                ExceptionHelper.ExceptionParser(false, ref exp);
            }

        }
    }
}
