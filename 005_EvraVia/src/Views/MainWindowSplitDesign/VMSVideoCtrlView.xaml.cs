/*
 * A WPF user control that hosts a live video grid and a playback video list, and exposes static
 * entry points that other code calls to page, rebuild or resize the live grid. It works through
 * the last constructed instance. The constructor builds both child lists and stores itself in a
 * static field. Each static Handle method returns quietly while that field or its live list is
 * null, and otherwise forwards to the list. Loaded binds the DataContext to the main window
 * module, and the click handlers start cloud web flows, clear expiry flags or repeat the record
 * search. Every method catches its own exceptions and passes them to ExceptionHelper.
 */
using EvraVia.Defines;
using EvraVia.Model.VMSHelper;
using EvraVia.Views.MainWindowSplitDesign.ExpandBarSplitDesign.PlaybackExpandBar;
using EvraVia.Views.VideoListFormat;
using EvraVia.ViewsModule;
using CyvaRia.Protocol.Defines;
using CynoNia.Defines;
using CynoNia.Model.Wins;
using CyvaRia.StreamPlayer.LiveWndHelper;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Diagnostics.CodeAnalysis;
using EvraVia.Model.WebJobs;

namespace EvraVia.Views.MainWindowSplitDesign
{
    /// <summary>
    /// VMSVideoCtrlView.xaml 的交互逻辑
    /// </summary>
    public partial class VMSVideoCtrlView : UserControl
    {
        #region public function and var

        /// <summary>
        /// InitView has to run after InitializeComponent because it adds children to grids declared
        /// in the XAML. The static reference is assigned only when both calls succeed. If either
        /// throws, the exception is logged and the static field keeps whatever instance it held
        /// before, or null.
        /// </summary>
        public VMSVideoCtrlView()
        {
            try
            {
                InitializeComponent();
                InitView();

                _objVMSVideoCtrlView = this;
            }
            catch (Exception e)
            {
                ExceptionHelper.ExceptionParser(false, ref e, true);
            }
        }

        /// <summary>
        /// Moves the focus to the first channel of the requested page before showing that page, so
        /// the focused window is on screen. The page number is 1-based, as the focus arithmetic in
        /// SetFocusChan shows.
        /// </summary>
        public static void HandleSwitchScreen(int nShowPageNo)
        {
            try
            {
                if (_objVMSVideoCtrlView == null || _objVMSVideoCtrlView._objVideoList == null)
                {
                    return;
                }

                SetFocusChan(nShowPageNo);

                _objVMSVideoCtrlView._objVideoList.ShowVideoWndList(nShowPageNo);

            }
            catch (Exception e)
            {
                ExceptionHelper.ExceptionParser(false, ref e, true);
            }
        }


        /// <summary>
        /// Rebuilds the live list. This is a no-op until a control instance exists and has created
        /// its list.
        /// </summary>
        public static void HandleSetupVideoList()
        {
            try
            {
                if (_objVMSVideoCtrlView == null)
                {
                    return;
                }

                if (_objVMSVideoCtrlView._objVideoList == null)
                {
                    return;
                }

                _objVMSVideoCtrlView._objVideoList.SetupVideoList();
            }
            catch (Exception e)
            {
                ExceptionHelper.ExceptionParser(false, ref e, true);
            }
        }

        /// <summary>
        /// Same guards as HandleSetupVideoList, but the list rebuilds with the given current page
        /// number.
        /// </summary>
        public static void HandleSetupVideoListEx(int nCurrentPageNo)
        {
            try
            {
                if (_objVMSVideoCtrlView == null)
                {
                    return;
                }

                if (_objVMSVideoCtrlView._objVideoList == null)
                {
                    return;
                }

                _objVMSVideoCtrlView._objVideoList.SetupVideoListEx(nCurrentPageNo);
            }
            catch (Exception e)
            {
                ExceptionHelper.ExceptionParser(false, ref e, true);
            }
        }
        /// <summary>
        /// Toggles the live list between full-screen and normal layout, forwarding only once the
        /// instance and its list exist.
        /// </summary>
        public static void HandleSwitchFullOrNormalScreen()
        {
            try
            {
                if (_objVMSVideoCtrlView == null)
                {
                    return;
                }

                if (_objVMSVideoCtrlView._objVideoList == null)
                {
                    return;
                }

                _objVMSVideoCtrlView._objVideoList.SwitchFullOrNormalScreen();
            }
            catch (Exception e)
            {
                ExceptionHelper.ExceptionParser(false, ref e, true);
            }
        }

        /// <summary>
        /// Shows a page of the live list without moving the channel focus, unlike
        /// HandleSwitchScreen.
        /// </summary>
        public static void HandleShowVideoWndList(int nShowPageNo)
        {
            try
            {
                if (_objVMSVideoCtrlView == null)
                {
                    return;
                }

                if (_objVMSVideoCtrlView._objVideoList == null)
                {
                    return;
                }
                _objVMSVideoCtrlView._objVideoList.ShowVideoWndList(nShowPageNo);

            }
            catch (Exception e)
            {
                ExceptionHelper.ExceptionParser(false, ref e, true);
            }

        }

        #endregion public function
        #region event handler

        private void HandleLoaded(object sender, RoutedEventArgs e)
        {
            try
            {
                MainWindowModule objMOD;
                // objMOD is an out value, so it is still assigned when the check fails. The null
                // check further down guards the later use.
                if (MainWindowModule.CheckMainModuleCanProceed(out objMOD))
                {
                    this.DataContext = objMOD;
                }
                bool bApplyForEncrypted;
                CloudHostUrlHelper.GetCloudBaseUrlHostForWebBrowser(out bApplyForEncrypted, false);

                if (objMOD != null)
                {
                    // Copies the localized free-offer text onto the module so the view can display
                    // it through the DataContext.
                    objMOD._FreeOfferNotice = LanguageDefines._objFreeOfferNotice.ToString();
                }

                // This stays false if any earlier step in this handler threw.
                _bIsLoaded = true;
            }
            catch (Exception exc)
            {
                ExceptionHelper.ExceptionParser(false, ref exc, true);
            }
        }

        /// <summary>
        /// Starts the cloud purchase flow. If a device is selected in the cloud playback panel, its
        /// MAC and name are added to the parameters. Otherwise the flow starts with no device
        /// attached.
        /// </summary>
        private void HandleGotoBuyCloudWeb(object sender, RoutedEventArgs e)
        {
            try
            {
                IVYWebGotoParamEx objParam = new IVYWebGotoParamEx()
                {
                    _nGotoStep = IVYWebGotoStep.GotoBuyNow
                };

                string sOutDevKey, sOutDevName, sOutDevMac;
                if (CloudPlaybackExpandView.GetSelectedDevUniqueKey(out sOutDevKey, out sOutDevName,
                    out sOutDevMac))
                {
                    objParam._sDevMac = sOutDevMac;
                    objParam._sDevName = sOutDevName;
                }

                VMSCloudHelper.HandleCloudWebBusiness(ref objParam);
            }
            catch (Exception e1)
            {
                ExceptionHelper.ExceptionParser(false, ref e1, true);
            }
        }

        /// <summary>
        /// Uses the same GotoBuyNow step as HandleGotoBuyCloudWeb but never attaches device
        /// details.
        /// </summary>
        private void HandleGotoCloudIntroduce(object sender, RoutedEventArgs e)
        {
            try
            {
                IVYWebGotoParamEx objParam = new IVYWebGotoParamEx()
                {
                    _nGotoStep = IVYWebGotoStep.GotoBuyNow
                };
                VMSCloudHelper.HandleCloudWebBusiness(ref objParam);
            }
            catch (Exception e1)
            {
                ExceptionHelper.ExceptionParser(false, ref e1, true);
            }
        }

        /// <summary>
        /// Delegates activation of the free cloud offer to the cloud playback panel.
        /// </summary>
        private void HandleActivateFreeOffer(object sender, RoutedEventArgs e)
        {
            try
            {
                CloudPlaybackExpandView.ActivateFreeOfferService();
            }
            catch (Exception e1)
            {
                ExceptionHelper.ExceptionParser(false, ref e1, true);
            }
        }

        /// <summary>
        /// Clears all three storage-service expiry flags on the main window module together. It
        /// does nothing when the module cannot proceed.
        /// </summary>
        private void HandleCloseCloudSrvExpireNotice(object sender, RoutedEventArgs e)
        {
            try
            {
                MainWindowModule objMOD;
                if (!MainWindowModule.CheckMainModuleCanProceed(out objMOD))
                {
                    return;
                }

                objMOD._DevStorageSrvExpireNotice = false;
                objMOD._DevStorageSrvWillExpire = false;
                objMOD._DevStorageSrvExpired = false;
            }
            catch (Exception e1)
            {
                ExceptionHelper.ExceptionParser(false, ref e1, true);
            }
        }
        /// <summary>
        /// Repeats the cloud record search through the cloud playback panel.
        /// </summary>
        private void HandleTryAgain(object sender, RoutedEventArgs e)
        {
            try
            {
                CloudPlaybackExpandView.HandleSearchRecordList();
            }
            catch (Exception e1)
            {
                ExceptionHelper.ExceptionParser(false, ref e1, true);
            }
        }

        #endregion event handler

        #region private function

        /// <summary>
        /// Creates the live and playback lists if needed and places each in row 0, column 0 of its
        /// host grid. It then marks the video list as loaded on the main window module.
        /// </summary>
        private void InitView()
        {
            try
            {
                if (_objVideoList == null)
                {
                    _objVideoList = new LiveVideoFreeGenList();
                }
                // A WPF element can have only one parent, so this relies on the list not already
                // being attached elsewhere.
                LiveVideoListControl.Children.Add(_objVideoList);

                Grid.SetColumn(_objVideoList, 0);
                Grid.SetRow(_objVideoList, 0);

                if (_objPlaybackVideoList == null)
                {
                    _objPlaybackVideoList = new PlaybackVideoList();
                }
                this.PlaybackVideoListControl.Children.Add(_objPlaybackVideoList);

                Grid.SetColumn(_objPlaybackVideoList, 0);
                Grid.SetRow(_objPlaybackVideoList, 0);

                if (MainWindowModule.CheckMainModuleCanProceed(out MainWindowModule objMainWindowModule))
                {
                    objMainWindowModule._IsVideoListLoaded = true;
                }
            }
            catch (Exception e)
            {
                ExceptionHelper.ExceptionParser(false, ref e, true);
            }
        }

        /// <summary>
        /// Clears the previous focus line and then focuses the first channel of the given page.
        /// CalcLiveShownPageInfos returns, through nDummy, the number of windows per page for the
        /// current layout style.
        /// </summary>
        private static void SetFocusChan(int nShowPageNo)
        {
            try
            {
                LiveWndManager.LoseLastFocusLine();

                int nDummy;
                GlobalDefines.CalcLiveShownPageInfos(IVYPublishDefines._nLiveVideoListStyle, out nDummy);

                // Example: with 4 windows per page, page 3 gives (3 - 1) * 4 + 1 = 9, and page 1
                // always gives channel 1.
                LiveWndManager.SetFocusChan((nShowPageNo - 1) * nDummy + 1);
            }
            catch (Exception e)
            {
                ExceptionHelper.ExceptionParser(false, ref e, true);
            }
        }


        #endregion private function

        #region private member

        private bool _bIsLoaded = false;
        private LiveVideoFreeGenList _objVideoList;
        private PlaybackVideoList _objPlaybackVideoList;
        /// <summary>
        /// Holds the most recently constructed control. It is public and static so the static
        /// handlers and other code can reach the live list without an instance.
        /// </summary>
        public static VMSVideoCtrlView _objVMSVideoCtrlView = null;
      
        #endregion private var
    }
}
