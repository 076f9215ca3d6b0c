using System;
using System.ComponentModel;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Navigation;
using CynoNia.Model.Log;
using CynoNia.Model.WinApi;
using CynoNia.Model.Wins;
using CyvaRia.Protocol.Defines;
using VMSWebBrowser.Model;

namespace VMSWebBrowser
{
    /// <summary>
    /// The web page window: GotoUrl, called from the pipe task, builds the cloud URL from the
    /// parent's request and shows it in the IE WebBrowser control.
    /// </summary>
    public partial class MainWindow : Window
    {
        #region Fields

        // 管道命令所指向的唯一窗口
        private static MainWindow _objMainWindow;

        // 最后一次打开页面的跳转步骤
        private IVYWebGotoStep _nLatestWebStep;

        // 是否已挂接NavigateError事件
        private bool _bIsNavigateErrorHooked = false;

        // DWebBrowserEvents2 and the dispid of its NavigateError event
        private static readonly Guid _objWebBrowserEvents2Guid = new Guid("34A715A0-6587-11D0-924A-0020AFC7AC4D");
        private const int _nDispIdNavigateError = 271;

        #endregion

        #region Constructor

        public MainWindow()
        {
            try
            {
                InitializeComponent();
                _objMainWindow = this;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        #endregion

        #region GotoUrl

        /// <summary>
        /// Called from a pipe task thread; the page opens on the window's own thread.
        /// </summary>
        public static void GotoUrl(int nWidth, int nHeight, string sTitle, IVYWebCommonReq objWebReq)
        {
            try
            {
                if (_objMainWindow == null)
                {
                    return;
                }

                _objMainWindow.Dispatcher.Invoke(new Action(() => _objMainWindow.ShowWebPage(nWidth, nHeight, sTitle, ref objWebReq)));
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        private void ShowWebPage(int nWidth, int nHeight, string sTitle, ref IVYWebCommonReq objWebReq)
        {
            try
            {
                // Steps without a page of their own open the V2 index page.
                WebGotoStepHelper.AnalysisWebUrlFromVMSOld(ref _nLatestWebStep, ref objWebReq, out string sUrl);
                if (StringHelper.IsEmpty(sUrl))
                {
                    WebGotoStepHelper.AnalysisWebUrlFromVMSV2(ref _nLatestWebStep, ref objWebReq, out sUrl);
                }

                if (StringHelper.IsEmpty(sUrl))
                {
                    LogHelper.WriteLog("GotoUrl: no url, step " + _nLatestWebStep.ToString());
                    return;
                }

                Width = nWidth;
                Height = nHeight;
                Title = sTitle;

                Show();
                if (WindowState == WindowState.Minimized)
                {
                    WindowState = WindowState.Normal;
                }
                Activate();

                _objWebBrowser.Navigate(sUrl);
                LogHelper.WriteLog("GotoUrl: step " + _nLatestWebStep.ToString());
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        #endregion

        #region Browser Events

        private void OnWebNavigated(object sender, NavigationEventArgs e)
        {
            try
            {
                if (_bIsNavigateErrorHooked)
                {
                    return;
                }

                // The IE control's COM object exists once the first page has navigated.
                object objActiveX = typeof(System.Windows.Controls.WebBrowser)
                    .GetProperty("ActiveXInstance", BindingFlags.Instance | BindingFlags.NonPublic)?
                    .GetValue(_objWebBrowser, null);
                if (objActiveX == null)
                {
                    return;
                }

                ComEventsHelper.Combine(objActiveX, _objWebBrowserEvents2Guid, _nDispIdNavigateError,
                    new SHDocVw.DWebBrowserEvents2_NavigateErrorEventHandler(OnWebNavigateError));
                _bIsNavigateErrorHooked = true;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        private void OnWebNavigateError(object pDisp, ref object URL, ref object Frame, ref object StatusCode, ref bool Cancel)
        {
            try
            {
                LogHelper.WriteDebugLog(0, LogWriteFilter._nWebDebugLog, "NavigateError", StatusCode);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        private void OnWindowClosing(object sender, CancelEventArgs e)
        {
            try
            {
                // The process lives as long as the parent; closing only hides the page until the
                // next GotoUrl. Application.Shutdown ignores the cancel.
                e.Cancel = true;
                Hide();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        #endregion
    }
}
