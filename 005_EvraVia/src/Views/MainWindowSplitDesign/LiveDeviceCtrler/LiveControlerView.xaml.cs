/*
 * Hosts the device control panels shown beside a live video window, and keeps a static reference
 * to the latest instance so other code can drive it through static entry points. Each static
 * HandleSwitch* method returns early until that instance exists and has loaded. The refresh entry
 * points then check a UI flag on the shared view module and queue a per-device task through
 * LiveDevListModule, passing the current device key and a numeric code. When that task runs, its
 * callback checks the flags again and asks the matching sub-panel to reload.
 * HandleSwitchShowCtrlPanel stores the newest show flags, recomputes the page count, and then sets
 * grid column widths and the paging buttons on the UI thread. Every method catches its own
 * exceptions and hands them to ExceptionHelper, so none reach the caller.
 */
namespace EvraVia.Views.MainWindowSplitDesign.LiveDeviceCtrler
{
    /*** 右侧各类功能面板显示区 ***/

    using System;
    using System.Windows;
    using System.Windows.Controls;

    using CynoNia.Model.TaskDispatcher;
    using CynoNia.Model.Wins;
    using CynoNia.Defines;
    using CyvaRia.StreamPlayer.LiveWndHelper;

    using EvraVia.Views.MainWindowSplitDesign.LiveDeviceCtrler.LiveCtrlPanels;
    using EvraVia.ViewsModule;
    using EvraVia.ViewsModule.DeviceUIModule;

    /// <summary>
    /// 直播窗口的设备功能面板控件--父级
    /// </summary>
    public partial class LiveControlerView : UserControl
    {
        #region MyTaskType

        /// <summary>
        /// Five operation categories numbered 0 to 4 in declaration order, since only PTZTask has
        /// an explicit value.
        /// </summary>
        public enum OperateTaskType
        {
            PTZTask = 0,        // 都是云台相关 ，(PTZ CRUISE PRESET)
            PTZGuardTask,       // 预制位守望
            WLightTask,         // 白光灯
            VisionTask,         // 视角设置
            Audio               // 音频       
        };
        #endregion


        #region Fields

        /// <summary>
        /// Holds the last constructed instance, because each constructor overwrites it. The static
        /// HandleSwitch* methods act on it only when it is non-null and loaded.
        /// </summary>
        public static LiveControlerView _objLiveControlerView;
        /// <summary>
        /// Set true in HandleLoaded and never reset in this class; it gates every static entry
        /// point and SwitchShowCtrlPanel.
        /// </summary>
        private bool _bIsLoaded;
        /// <summary>
        /// Holds the newest show flags and the panel page count taken from them; InitView creates
        /// it once.
        /// </summary>
        private LiveCtrlPanelShowParams _objLiveCtrlPanelShowParams;
        /// <summary>
        /// The shared view module, used as DataContext; its UI flags decide which refreshes run,
        /// and it carries the current and total page numbers.
        /// </summary>
        private LiveCtrlViewModule _objLiveCtrlViewModule;

        #endregion


        #region InitView

        /// <summary>
        /// Constructor
        /// </summary>
        public LiveControlerView()
        {
            try
            {
                InitializeComponent();
                // Assigned before InitView, so the static reference exists even if InitView fails
                // afterwards.
                _objLiveControlerView = this;

                InitView();
            }
            catch (Exception ex)
            {
                // A failure during construction is handed to ExceptionHelper instead of being
                // thrown, so the control object is still created.
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// 触发加载完成事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HandleLoaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Until this runs, static refresh and panel-switch requests are ignored, not
                // deferred.
                this._bIsLoaded = true;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// (绑定SharedLiveCtrlViewModule中的LiveCtrlViewModule实例)
        /// </summary>
        private void InitView()
        {
            try
            {
                if (this._objLiveCtrlPanelShowParams == null)
                {
                    // Created only when absent, so a repeated InitView call keeps the flags
                    // already stored.
                    this._objLiveCtrlPanelShowParams = new LiveCtrlPanelShowParams();
                }

                // The out value is written to the field whatever the result. On false the
                // DataContext is left unset, and later methods that find the field null return
                // early.
                if (!LiveCtrlViewModule.GetLiveCtrlViewModuleInstance(out this._objLiveCtrlViewModule))
                {
                    return;
                }
                this.DataContext = this._objLiveCtrlViewModule;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }


        #endregion

        #region IfCtrlPanelWillBeNeedRefresh

        /// <summary>
        /// 白光灯切换刷新(切换 ptzui 页面)
        /// </summary>
        public static void HandleSwitchWhiteLight()
        {
            try
            {
                // Every HandleSwitch* method uses the same two-stage guard: the instance must
                // exist and be loaded, and then the relevant view-module flag must be set before
                // anything is queued.
                if (LiveControlerView._objLiveControlerView == null || !(LiveControlerView._objLiveControlerView._bIsLoaded))
                {
                    return;
                }

                // Only the white light or siren flag is consulted; if it is off, no task is
                // queued.
                if (LiveControlerView._objLiveControlerView._objLiveCtrlViewModule == null || !(LiveControlerView._objLiveControlerView._objLiveCtrlViewModule._IsWhiteLightOrSirenUI))
                {
                    return;
                }
                LiveControlerView._objLiveControlerView.HandleRefreshWhiteLight();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// 巡航、预制位模块刷新(切换 ptzui 页面)
        /// </summary>
        public static void HandleSwitchCruise()
        {
            try
            {
                if (LiveControlerView._objLiveControlerView == null || !(LiveControlerView._objLiveControlerView._bIsLoaded))
                {
                    return;
                }

                // The refresh is queued when either the cruise flag or the preset flag is set; the
                // callback then reloads each panel whose flag is set.
                if (LiveControlerView._objLiveControlerView._objLiveCtrlViewModule == null
                    || (!LiveControlerView._objLiveControlerView._objLiveCtrlViewModule._IsCruiseUI
                        && !LiveControlerView._objLiveControlerView._objLiveCtrlViewModule._IsPresetUI)
                    )
                {
                    return;
                }
                LiveControlerView._objLiveControlerView.HandleRefreshCruiseNPresetSync();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }


        /// <summary>
        /// 声音音量控制（切换 ptzui 页面）
        /// </summary>
        public static void HandleSwitchAudio()
        {
            try
            {
                if (LiveControlerView._objLiveControlerView == null || !(LiveControlerView._objLiveControlerView._bIsLoaded))
                {
                    return;
                }

                if (LiveControlerView._objLiveControlerView._objLiveCtrlViewModule == null
                    || !LiveControlerView._objLiveControlerView._objLiveCtrlViewModule._CanSetAudioVolumeUI)
                {
                    return;
                }
                LiveControlerView._objLiveControlerView.HandleRefreshAudioSync();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }


        /// <summary>
        /// 守望点功能刷新（切换 ptzui 页面）
        /// </summary>
        public static void HandleSwitchGuard()
        {
            try
            {
                if (LiveControlerView._objLiveControlerView == null || !(LiveControlerView._objLiveControlerView._bIsLoaded))
                {
                    return;
                }

                // The guard refresh is queued only while the guard UI flag is set.
                if (LiveControlerView._objLiveControlerView._objLiveCtrlViewModule == null
                    || !LiveControlerView._objLiveControlerView._objLiveCtrlViewModule._IsPTZGuardUI)
                {
                    return;
                }
                LiveControlerView._objLiveControlerView.HandleRefreshGuardSync();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }


        /// <summary>
        /// 视角设置刷新(切换 ptzui 页面)
        /// </summary>
        public static void HandleSwitchVision()
        {
            try
            {
                if (LiveControlerView._objLiveControlerView == null || !(LiveControlerView._objLiveControlerView._bIsLoaded))
                {
                    return;
                }

                // Either vision flag is enough, since both lead to the same VisionCtrlPanelView
                // call in the callback.
                if (LiveControlerView._objLiveControlerView._objLiveCtrlViewModule == null
                    || (!LiveControlerView._objLiveControlerView._objLiveCtrlViewModule._IsVisionCtrlUI
                        && !LiveControlerView._objLiveControlerView._objLiveCtrlViewModule._IsVisionUI))
                {
                    return;
                }
                LiveControlerView._objLiveControlerView.HandleRefreshVisionInfosSync();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }


        /// <summary>
        /// UI(显示隐藏)
        /// </summary>
        /// <param name="objLiveCtrlShowFlags"></param>
        /// <param name="nPageShowIndex"></param>
        public static void HandleSwitchShowCtrlPanel(ref LiveCtrlShowFlags objLiveCtrlShowFlags, int nPageShowIndex)
        {
            try
            {
                if (LiveControlerView._objLiveControlerView == null || !(LiveControlerView._objLiveControlerView._bIsLoaded))
                {
                    return;
                }

                // The caller's flags are passed by ref into SwitchShowCtrlPanel, which stores them
                // in the show params before computing pages.
                LiveControlerView._objLiveControlerView.SwitchShowCtrlPanel(ref objLiveCtrlShowFlags, nPageShowIndex);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }


        /// <summary>
        /// AI文字颜色(巡逻检测、守望自动变色UI)
        /// </summary>
        /// <param name="bIsDetected"></param>
        public static void HandleSwitchAITxtColor(bool bIsDetected)
        {
            try
            {
                if (LiveControlerView._objLiveControlerView == null || !(LiveControlerView._objLiveControlerView._bIsLoaded))
                {
                    return;
                }

                LiveControlerView._objLiveControlerView.SwitchAITxtColorUI(bIsDetected);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }


        /// <summary>
        /// (UI刷新)
        /// </summary>
        /// <param name="bIsDetected"></param>
        private void SwitchAITxtColorUI(bool bIsDetected)
        {
            try
            {
                // Dispatcher.Invoke runs the change synchronously on the text block's UI thread,
                // so callers on any thread can use this. Light red marks a detection and blue
                // marks no detection.
                this.AINoticeText.Dispatcher.Invoke(new Action(delegate
                    {
                        this.AINoticeText.Foreground = (System.Windows.Media.Brush)(bIsDetected ? VMSViewDefines._lightredbrush : VMSViewDefines._bluebrush);
                    })
                );
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }




        /// <summary>
        /// （这里是否需要清除线程池相关任务，由于每一个PTZ子模块都会有着独立的线程）
        /// （分拆了不同的PTZ逻辑面板，不能够以同步的方式直接操作，异步的模式进行操作）
        /// </summary>
        /// <param name="bIsNeedClearCurrentThreadTasks"></param>
        private void HandleRefreshVisionInfos(out bool bIsNeedClearCurrentThreadTasks)
        {
            // Cleared first, so the out flag stays false when the view module is missing or
            // neither vision flag is set.
            bIsNeedClearCurrentThreadTasks = false;
            try
            {
                if (this._objLiveCtrlViewModule == null)
                {
                    return;
                }

                // The flags are read again when the queued callback runs, instead of relying on
                // the check made when the task was queued.
                if (this._objLiveCtrlViewModule._IsVisionCtrlUI
                    || this._objLiveCtrlViewModule._IsVisionUI)
                {
                    VisionCtrlPanelView.HandleGetVisionInfos(out bIsNeedClearCurrentThreadTasks);
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }


        /// <summary>
        /// （这里是否需要清除线程池相关任务，由于每一个PTZ子模块都会有着独立的线程）
        /// （分拆了不同的PTZ逻辑面板，不能够以同步的方式直接操作，异步的模式进行操作）
        /// </summary>
        /// <param name="bIsNeedClearCurrentThreadTasks"></param>
        private void HandleRefreshCruiseNPreset(out bool bIsNeedClearCurrentThreadTasks)
        {
            bIsNeedClearCurrentThreadTasks = false;
            try
            {
                if (this._objLiveCtrlViewModule == null)
                {
                    return;
                }

                if (this._objLiveCtrlViewModule._IsCruiseUI)
                {
                    // Each sub-panel reports through the out flag whether tasks on the current
                    // thread should be cleared.
                    CruiseCtrlPanelView.HandleGetCruiseList(out bIsNeedClearCurrentThreadTasks);
                }

                // This runs after the cruise call with the same out variable, so when both flags
                // are set the value passed back is the preset panel's.
                if (this._objLiveCtrlViewModule._IsPresetUI)
                {
                    PresetCtrlPanelView.HandleGetPresetList(out bIsNeedClearCurrentThreadTasks);
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// 声音模块
        /// </summary>
        /// <param name="bIsNeedClearCurrentThreadTasks"></param>
        private void HandleRefreshAudio(out bool bIsNeedClearCurrentThreadTasks)
        {
            bIsNeedClearCurrentThreadTasks = false;
            try
            {
                if (this._objLiveCtrlViewModule == null)
                {
                    return;
                }

                if (this._objLiveCtrlViewModule._CanSetAudioVolumeUI)
                {
                    // The volume panel is asked to reload only while the audio volume UI flag is
                    // set.
                    AudioVolumeView.HandleRefreshAudioRelated(out bIsNeedClearCurrentThreadTasks);
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }


        /// <summary>
        /// （这里是否需要清除线程池相关任务，由于每一个PTZ子模块都会有着独立的线程）
        /// （分拆了不同的PTZ逻辑面板，不能够以同步的方式直接操作，异步的模式进行操作）
        /// </summary>
        /// <param name="bIsNeedClearCurrentThreadTasks"></param>
        private void HandleRefreshGuard(out bool bIsNeedClearCurrentThreadTasks)
        {
            bIsNeedClearCurrentThreadTasks = false;
            try
            {
                if (this._objLiveCtrlViewModule == null)
                {
                    return;
                }

                if (this._objLiveCtrlViewModule._IsPTZGuardUI)
                {
                    GuardCtrlPanelView.HandleGetGuardList(out bIsNeedClearCurrentThreadTasks);
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }


        /// <summary>
        /// （这里是否需要清除线程池相关任务，由于每一个PTZ子模块都会有着独立的线程）
        /// </summary>
        /// <param name="bIsNeedClearCurrentThreadTasks"></param>
        private void HandleRefreshWhiteLightSync(out bool bIsNeedClearCurrentThreadTasks)
        {
            bIsNeedClearCurrentThreadTasks = false;
            try
            {
                if (this._objLiveCtrlViewModule == null)
                {
                    return;
                }

                if (this._objLiveCtrlViewModule._IsWhiteLightOrSirenUI)
                {
                    // Delegates to the white light panel, which reports through the out flag
                    // whether tasks on the current thread should be cleared.
                    WLightCtrlPanelView.HandleRefreshWLPanelUIASync(out bIsNeedClearCurrentThreadTasks);
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        #endregion


        #region SwitchShowPanelandPages


        /// <summary>
        /// 保存最新显示标记并计算需要显示的面板
        /// </summary>
        /// <param name="objLiveCtrlShowFlags"></param>
        /// <param name="nPageShowIndex"></param>
        private void SwitchShowCtrlPanel(ref LiveCtrlShowFlags objLiveCtrlShowFlags, int nPageShowIndex)
        {
            try
            {
                if (!_bIsLoaded)
                {
                    return;
                }

                if (this._objLiveCtrlPanelShowParams == null)
                {
                    return;
                }

                // The flags must be stored first, because the page count copied on the next lines
                // is read from the show params after this store.
                this._objLiveCtrlPanelShowParams.StoreNewestShowFlag(ref objLiveCtrlShowFlags);

                if (this._objLiveCtrlViewModule != null)
                {
                    // The total is set before SwitchShowCtrlPanelUI compares the page index
                    // against it to decide whether Next is shown.
                    this._objLiveCtrlViewModule._LiveCtrlTotalPages = this._objLiveCtrlPanelShowParams._nTotalCanShowPanelPages;
                }

                LiveCtrlShowFlags objAboutToShowFlags = null;
                // May change the requested page index by ref, and outputs the flags for the panels
                // to show on that page; a null result makes SwitchShowCtrlPanelUI do nothing.
                this._objLiveCtrlPanelShowParams.CheckIfCanShowUI(ref nPageShowIndex, out objAboutToShowFlags);

                this.SwitchShowCtrlPanelUI(nPageShowIndex, objAboutToShowFlags);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }

        }


        /// <summary> 
        /// 设置面板的显示隐藏核最终显示第几页(nPageShowIndex( 1 + n/2-1 ))
        /// </summary>
        /// <param name="nPageShowIndex"></param>
        /// <param name="objAboutToShowFlags"></param>
        private void SwitchShowCtrlPanelUI(int nPageShowIndex, LiveCtrlShowFlags objAboutToShowFlags)
        {
            try
            {
                if (objAboutToShowFlags == null)
                {
                    return;
                }


                // All layout changes run inside one synchronous Invoke on the control's UI thread.
                this.Dispatcher.Invoke(new Action(delegate
                    {
                        int nShowCount = 0;
                        bool bIsShow = false;

                        // ptz
                        bIsShow = objAboutToShowFlags._bIsShowPTZCommPanel;
                        // Each panel column is one star when shown and zero stars when hidden, so
                        // the visible panels split the star width equally; nShowCount counts the
                        // visible ones.
                        this.LiveCtrlColumn0Def.Width = new GridLength(bIsShow ? 1 : 0, GridUnitType.Star);
                        if (bIsShow) nShowCount++;

                        // cruise
                        bIsShow = objAboutToShowFlags._bIsShowCruisePanel;
                        this.LiveCtrlColumn1Def.Width = new GridLength(bIsShow ? 1 : 0, GridUnitType.Star);
                        if (bIsShow) nShowCount++;

                        // preset
                        bIsShow = objAboutToShowFlags._bIsShowPresetPanel;
                        this.LiveCtrlColumn2Def.Width = new GridLength(bIsShow ? 1 : 0, GridUnitType.Star);
                        if (bIsShow) nShowCount++;

                        // guard
                        bIsShow = objAboutToShowFlags._bIsShowGuardPanel;
                        this.LiveCtrlColumn3Def.Width = new GridLength(bIsShow ? 1 : 0, GridUnitType.Star);
                        if (bIsShow) nShowCount++;

                        // wl
                        bIsShow = objAboutToShowFlags._bIsShowWLPanel;
                        this.LiveCtrlColumn4Def.Width = new GridLength(bIsShow ? 1 : 0, GridUnitType.Star);
                        if (bIsShow) nShowCount++;

                        // vision
                        bIsShow = objAboutToShowFlags._bIsShowVisionPanel;
                        this.LiveCtrlColumn5Def.Width = new GridLength(bIsShow ? 1 : 0, GridUnitType.Star);
                        if (bIsShow) nShowCount++;

                        // volume
                        bIsShow = objAboutToShowFlags._bHasAudioVolume;
                        this.LiveCtrlColumn6Def.Width = new GridLength(bIsShow ? 1 : 0, GridUnitType.Star);
                        if (bIsShow) nShowCount++;

                        // Filler columns pad out a sparse page. With one panel shown, both fillers
                        // get one star, so the panel and the two fillers share the star space in
                        // thirds. With two panels shown, only Fix2 is widened. With three or more,
                        // both fillers collapse.
                        bIsShow = nShowCount < 3;
                        this.LiveCtrlColumnFix2Def.Width = new GridLength(bIsShow ? 1 : 0, GridUnitType.Star);

                        bIsShow = nShowCount < 2;
                        this.LiveCtrlColumnFix1Def.Width = new GridLength(bIsShow ? 1 : 0, GridUnitType.Star);

                        // Without the view module the columns are still laid out, but the page
                        // number and paging buttons are left unchanged.
                        if (this._objLiveCtrlViewModule != null)
                        {
                            // The index stored here is the one CheckIfCanShowUI may have adjusted,
                            // so the Next and Previous handlers step from the page actually
                            // displayed.
                            this._objLiveCtrlViewModule._LiveCtrlPanelPageIndex = nPageShowIndex;

                            // Pages count from 1. With three pages in total, page 1 shows only
                            // Next, page 2 shows both buttons, and page 3 shows only Previous.
                            if (nPageShowIndex < this._objLiveCtrlViewModule._LiveCtrlTotalPages)  // 下一页
                            {
                                DialogHelper.RefreshUIVisibility(this.NextPageAreaBtn, true, false, 0.4);
                            }
                            else
                            {
                                DialogHelper.RefreshUIVisibility(this.NextPageAreaBtn, false, false, 0.4);
                            }

                            // 加载到第二页后需要显示上一页按钮
                            if (nPageShowIndex > 1)
                            {
                                DialogHelper.RefreshUIVisibility(this.PrePageAreaBtn, true, false, 0.4);
                            }
                            else
                            {
                                DialogHelper.RefreshUIVisibility(this.PrePageAreaBtn, false, false, 0.4);
                            }
                        }
                    })

                );
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        private void HandleSwitchNextArea(object sender, RoutedEventArgs e)
        {
            try
            {
                if (this._objLiveCtrlViewModule == null)
                {
                    return;
                }

                // No bounds check is made here; it relies on this button being visible only while
                // the current page is below the total. The new value is then handed to
                // SwitchLiveCtrlShowPageIndex.
                ++this._objLiveCtrlViewModule._LiveCtrlPanelPageIndex;
                LiveCtrlViewModule.SwitchLiveCtrlShowPageIndex(this._objLiveCtrlViewModule._LiveCtrlPanelPageIndex);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        private void HandleSwitchPreArea(object sender, RoutedEventArgs e)
        {
            try
            {
                if (this._objLiveCtrlViewModule == null)
                {
                    return;
                }
                // Mirrors the Next handler and relies on the Previous button being visible only
                // above page 1.
                --this._objLiveCtrlViewModule._LiveCtrlPanelPageIndex;

                LiveCtrlViewModule.SwitchLiveCtrlShowPageIndex(this._objLiveCtrlViewModule._LiveCtrlPanelPageIndex);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        #endregion


        #region RequestToDevice

        /// <summary>
        /// Refresh Vision(单个设备)异步命令封装
        /// </summary>
        private void HandleRefreshVisionInfosSync()
        {
            try
            {
                // Queues the vision refresh for the current device key, together with the
                // operating-device proceed flag and the numeric code 52; HandleRefreshVisionInfos
                // runs as the callback.
                LiveDevListModule.PushDevCommonCmdTask(MainWindowModule._sDevUniqueKey, MainWindowModule._IsOperatingDevCanProceed, 52, new ThreadCallBackFun1(this.HandleRefreshVisionInfos));
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// 守望点
        /// </summary>
        private void HandleRefreshGuardSync()
        {
            try
            {
                // Same queueing pattern with code 44, calling back into HandleRefreshGuard.
                LiveDevListModule.PushDevCommonCmdTask(MainWindowModule._sDevUniqueKey, MainWindowModule._IsOperatingDevCanProceed, 44, new ThreadCallBackFun1(this.HandleRefreshGuard));
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// 白光灯
        /// </summary>
        private void HandleRefreshWhiteLight()
        {
            try
            {
                // Same queueing pattern with code 41, calling back into
                // HandleRefreshWhiteLightSync.
                LiveDevListModule.PushDevCommonCmdTask(MainWindowModule._sDevUniqueKey, MainWindowModule._IsOperatingDevCanProceed, 41, new ThreadCallBackFun1(this.HandleRefreshWhiteLightSync));
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }


        /// <summary>
        /// 巡航,预制位
        /// </summary>
        private void HandleRefreshCruiseNPresetSync()
        {
            try
            {
                // Same queueing pattern with code 42, calling back into
                // HandleRefreshCruiseNPreset, which may reload both the cruise and preset panels.
                LiveDevListModule.PushDevCommonCmdTask(MainWindowModule._sDevUniqueKey, MainWindowModule._IsOperatingDevCanProceed, 42, new ThreadCallBackFun1(this.HandleRefreshCruiseNPreset));
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// 声音
        /// </summary>
        private void HandleRefreshAudioSync()
        {
            try
            {
                // Same queueing pattern with code 45, calling back into HandleRefreshAudio.
                LiveDevListModule.PushDevCommonCmdTask(MainWindowModule._sDevUniqueKey, MainWindowModule._IsOperatingDevCanProceed, 45, new ThreadCallBackFun1(this.HandleRefreshAudio));
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }
        #endregion
    }
}
