/*
 * Code-behind for the live-view control bar. It turns button, menu and combo-box events into page
 * switches, grid-layout changes, cruise (automatic page cycling), close-all, full-screen and
 * stretch-mode calls on LiveCtrlViewModule, LiveWndManager, VMSVideoCtrlView and MainWindow.
 * HandleLoaded must finish first: it binds the shared view model and sets _bIsLoaded, which gates
 * the page-number handlers. The cruise loop and the combo-box page jump are queued through the
 * same _objLiveCtrlTask. Every handler catches its own exceptions and passes them to
 * ExceptionHelper.ExceptionParser, so a failure is logged and never reaches the event source.
 */
using IVYAppSkin.Controls.Button;
using CyvaRia.StreamPlayer.LiveWndHelper;
using CynoNia.Defines;
using CynoNia.Model.TaskDispatcher;
using CynoNia.Model.WinApi;
using CynoNia.Model.Wins;
using EvraVia.ViewsModule;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace EvraVia.Views.MainWindowSplitDesign.LiveStyleCtrler
{
    public partial class LiveCtrlView : UserControl
    {
        /// <summary>
        /// Set to true only at the end of a successful HandleLoaded; until then the page-number
        /// handlers and the page jump task return without acting.
        /// </summary>
        bool _bIsLoaded = false;
        /// <summary>
        /// Task holder passed by ref to ThreadQueueCommonLazyInstance.StartTask. Both
        /// StartLiveCruiseTask and HandleSwitchToNewPageNo start work through it.
        /// </summary>
        ThreadQueueCommonLazyInstance _objLiveCtrlTask = null;

        /// <summary>
        /// Page number (1-based) read from the view model by HandleRecordCurrentPageNo, compared
        /// later against _nNewestPageNo.
        /// </summary>
        int _nCurrentPageNo = 0;
        /// <summary>
        /// Page number (1-based) derived from the combo-box selection by HandleSwitchToNewPageNo
        /// and used by the queued jump task.
        /// </summary>
        int _nNewestPageNo = 0;
        

        /// <summary>
        /// If InitializeComponent throws, the error is only logged. The control still exists, but
        /// its named elements may be unset, and later handlers would then fail into their own catch
        /// blocks.
        /// </summary>
        public LiveCtrlView()
        {
            try
            {
                this.InitializeComponent();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }

        }

        /// <summary>
        /// Runs when the control is loaded. It binds the shared view model to the control and its
        /// "more" context menu, then fills the page combo box.
        /// </summary>
        private void HandleLoaded(object sender, RoutedEventArgs e)
        {
            try
            {
                //==>更新数据上下文
                LiveCtrlViewModule objLiveCtrlViewModule = null;
                // When no view model instance is available, the method returns before _bIsLoaded
                // is set, so the gated handlers stay inert.
                if (!LiveCtrlViewModule.GetLiveCtrlViewModuleInstance(out objLiveCtrlViewModule)) return;
                this.DataContext = objLiveCtrlViewModule;

                //==>弹出功能项的Context数据内容
                if (MoreHandler != null && MoreHandler.ContextMenu != null)
                {
                    // A WPF ContextMenu is not part of the control's visual tree, so it does not
                    // inherit DataContext and needs it assigned directly.
                    MoreHandler.ContextMenu.DataContext = objLiveCtrlViewModule;
                }

                int nModel = (int)IVYPublishDefines._nVMSOemCode;


                //==>默认左下角的直接页面切换按钮暂时不显示
                DialogHelper.RefreshUIVisibility(LiveCurrentPageNoComboBox, true, false);
                //==>加载页面信息到直接页码切换框
                LiveCurrentPageNoComboBox.ItemsSource = LiveCtrlViewModule._dicLivePageIndexInfos;
                // Items in _dicLivePageIndexInfos must expose PageIndex and PageName properties;
                // SelectedValue and the shown text come from them.
                LiveCurrentPageNoComboBox.SelectedValuePath = "PageIndex";
                LiveCurrentPageNoComboBox.DisplayMemberPath = "PageName";
                LiveCurrentPageNoComboBox.SelectedIndex = 0;

                // This is set after SelectedIndex = 0, so selection events raised while the box is
                // being filled are ignored by the handlers that check _bIsLoaded.
                _bIsLoaded = true;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// Only handles switching AI detection off. Checking the toggle changes nothing here.
        /// </summary>
        private void HandleSwitchAIMode(object sender, RoutedEventArgs e)
        {
            try
            {
                LiveCtrlViewModule objLiveCtrlViewModule = null;
                if (!LiveCtrlViewModule.GetLiveCtrlViewModuleInstance(out objLiveCtrlViewModule)) return;

                if(!(sender is ToggleButton)) return;
                bool? bIsToggle = (sender as ToggleButton).IsChecked;
                // IsChecked is a nullable bool. A null (indeterminate) state is ignored, and only
                // an explicit false sets the mode to OFF.
                if(bIsToggle != null && bIsToggle == false)
                {
                    objLiveCtrlViewModule._AIDetectMode = AIDetectMode.OFF;
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// Asks the view model for the previous page number and hands it to VMSVideoCtrlView to
        /// redraw that page.
        /// </summary>
        private void HandleSwitchPreScreen(object sender, RoutedEventArgs e)
        {
            try
            {
                VMSVideoCtrlView.HandleSwitchScreen(LiveCtrlViewModule.GotoPrivPageNo());
            }
            catch (System.Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// Same as HandleSwitchPreScreen, but moves to the next page number.
        /// </summary>
        private void HandleSwitchNextScreen(object sender, RoutedEventArgs e)
        {
            try
            {
                VMSVideoCtrlView.HandleSwitchScreen(LiveCtrlViewModule.GotoNextPageNo());
            }
            catch (System.Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// Shared click handler that tells buttons apart by their x:Name. Renaming a button in XAML
        /// makes its click fall through with no action.
        /// </summary>
        private void CtrlViewMouseClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // A direct cast. A sender that is not a ToggleButton throws InvalidCastException,
                // which the catch below logs. The null check only covers a null sender.
                ToggleButton objBtn = (ToggleButton)sender;
                if (objBtn == null) return;

                // The plain and cruise variants of the next/previous buttons lead to the same page
                // switch.
                if (objBtn.Name.Equals(GotoNextLivePageBtn.Name) || objBtn.Name.Equals(GotoNextLivePageCruiseBtn.Name)) 
                {
                    VMSVideoCtrlView.HandleSwitchScreen(LiveCtrlViewModule.GotoNextPageNo());
                }
                else if (objBtn.Name.Equals(GotoPrivLivePageBtn.Name) || objBtn.Name.Equals(GotoPrivLivePageCruiseBtn.Name))
                {
                    VMSVideoCtrlView.HandleSwitchScreen(LiveCtrlViewModule.GotoPrivPageNo());
                }
                else if (objBtn.Name.Equals(ShowToolBarEx.Name))
                {
                    MainWindow.AutoShowToolExBar();
                }
                else if (objBtn.Name.Equals(LiveCruisePageMinusBtn.Name))
                {
                    // The plus/minus buttons pass false. The mouse handlers at the end of the
                    // class pass true for the same calls.
                    LiveCtrlViewModule.MinusLiveCruiseLoopPage(false);  //directly it is false
                }
                else if(objBtn.Name.Equals(LiveCruisePageAddBtn.Name))
                {
                    LiveCtrlViewModule.AddLiveCruiseLoopPage(false);    //directly it is false
                }
            }
            catch (System.Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }


        /// <summary>
        /// Opens the "more" context menu on a normal click instead of waiting for a right-click. If
        /// no ContextMenu is attached, the exception is logged.
        /// </summary>
        private void MoreHandlerClick(object sender, RoutedEventArgs e)
        {
            try
            {
                MoreHandler.ContextMenu.IsOpen = true;
            }
            catch (System.Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// Maps a button or menu item name to a VideoListStyle, applies it, and then rebuilds the
        /// video list on the page that holds the last focused channel. A name that matches no
        /// branch returns before anything is rebuilt.
        /// </summary>
        private void ShowVideoList(string sButtonName)
        {
            try
            {
                //==> 获取预览画面管理模块实例
                LiveWndManager objLiveWndManager = null;
                if (!LiveWndManager.GetLiveWndManagerInstance(out objLiveWndManager)) return;

                // objSetStyle keeps the chosen style, because CalcLiveShownPageInfos needs it
                // after SetVideoListStyle has already been called in the branch.
                VideoListStyle objSetStyle = VideoListStyle._1x1Style;
                // Some branches compare against the Name of a XAML element, others against string
                // literals. The literal branches only match if an element is named exactly that.
                if (sButtonName.Equals(_1x1Style.Name))
                {
                    objSetStyle = VideoListStyle._1x1Style;
                    objLiveWndManager.SetVideoListStyle(VideoListStyle._1x1Style);
                }
                else if (sButtonName.Equals(_2x2Style.Name))
                {
                    objSetStyle = VideoListStyle._2x2Style;
                    objLiveWndManager.SetVideoListStyle(VideoListStyle._2x2Style);
                }
                else if (sButtonName.Equals("_2x3Style"))
                {
                    objSetStyle = VideoListStyle._2x3Style;
                    objLiveWndManager.SetVideoListStyle(VideoListStyle._2x3Style);
                }
                else if (sButtonName.Equals(_3x3Style.Name))
                {
                    objSetStyle = VideoListStyle._3x3Style;
                    objLiveWndManager.SetVideoListStyle(VideoListStyle._3x3Style);
                }
                else if (sButtonName.Equals("_3x4Style"))
                {
                    objSetStyle = VideoListStyle._3x4Style;
                    objLiveWndManager.SetVideoListStyle(VideoListStyle._3x4Style);
                }
                else if (sButtonName.Equals("_4x4Style"))
                {
                    objSetStyle = VideoListStyle._4x4Style;
                    objLiveWndManager.SetVideoListStyle(VideoListStyle._4x4Style);
                }
                else if (sButtonName.Equals("_4x5Style"))
                {
                    objSetStyle = VideoListStyle._4x5Style;
                    objLiveWndManager.SetVideoListStyle(VideoListStyle._4x5Style);
                }
                else if (sButtonName.Equals("_5x5Style"))
                {
                    objSetStyle = VideoListStyle._5x5Style;
                    objLiveWndManager.SetVideoListStyle(VideoListStyle._5x5Style);
                }
                else if (sButtonName.Equals("_5x6Style"))
                {
                    objSetStyle = VideoListStyle._5x6Style;
                    objLiveWndManager.SetVideoListStyle(VideoListStyle._5x6Style);
                }
                else if (sButtonName.Equals("_6x6Style"))
                {
                    objSetStyle = VideoListStyle._6x6Style;
                    objLiveWndManager.SetVideoListStyle(VideoListStyle._6x6Style);
                }
                else if (sButtonName.Equals("_8x8Style"))
                {
                    objSetStyle = VideoListStyle._8x8Style;
                    objLiveWndManager.SetVideoListStyle(VideoListStyle._8x8Style);
                }
                else if (sButtonName.Equals("_9x9Style"))
                {
                    objSetStyle = VideoListStyle._9x9Style;
                    objLiveWndManager.SetVideoListStyle(VideoListStyle._9x9Style);
                }
                else if (sButtonName.Equals("_10x10Style"))
                {
                    objSetStyle = VideoListStyle._10x10Style;
                    objLiveWndManager.SetVideoListStyle(VideoListStyle._10x10Style);
                }
                else if (sButtonName.Equals("_11x11Style"))
                {
                    objSetStyle = VideoListStyle._11x11Style;
                    objLiveWndManager.SetVideoListStyle(VideoListStyle._11x11Style);
                }
                else if (sButtonName.Equals("_12x12Style"))
                {
                    objSetStyle = VideoListStyle._12x12Style;
                    objLiveWndManager.SetVideoListStyle(VideoListStyle._12x12Style);
                }
                else if (sButtonName.Equals(_L_6Style.Name))
                {
                    objSetStyle = VideoListStyle._L_6Style;
                    objLiveWndManager.SetVideoListStyle(VideoListStyle._L_6Style);
                }
                else if (sButtonName.Equals(_L_8Style.Name))
                {
                    objSetStyle = VideoListStyle._L_8Style;
                    objLiveWndManager.SetVideoListStyle(VideoListStyle._L_8Style);
                }
                else if (sButtonName.Equals("_L_10Style"))
                {
                    objSetStyle = VideoListStyle._L_10Style;
                    objLiveWndManager.SetVideoListStyle(VideoListStyle._L_10Style);
                }
                else if (sButtonName.Equals("_L_12Style"))
                {
                    objSetStyle = VideoListStyle._L_12Style;
                    objLiveWndManager.SetVideoListStyle(VideoListStyle._L_12Style);
                }
                else if (sButtonName.Equals("_M_13Style"))
                {
                    objSetStyle = VideoListStyle._M_13Style;
                    objLiveWndManager.SetVideoListStyle(VideoListStyle._M_13Style);
                }
                else return;


                //==>获取当前的焦点通道位置
                int nFocusChan = LiveWndManager.GetLastFocusChan();

                int nOnePageWndNums = 0;
                // Computes how many video windows one page holds for the chosen style; the count
                // comes back through nOnePageWndNums.
                GlobalDefines.CalcLiveShownPageInfos(objSetStyle, out nOnePageWndNums);

                FreeGenVideoListInfo objFreeGenVideoListInfo = null;
                if(LiveWndManager.GetFreeGenListInfoInstance(out objFreeGenVideoListInfo))
                {
                    objFreeGenVideoListInfo._nOnePageWndNums = nOnePageWndNums;
                }

                // Ceiling division: focus channel 5 with 4 windows per page gives 5/4 = 1,
                // remainder 1, so page 2; channel 8 gives 2 + 0 = page 2; channel 0 gives page 0.
                // A page size of 0 would throw DivideByZeroException, which is logged below.
                int nPageNo = (nFocusChan / nOnePageWndNums) + ((nFocusChan % nOnePageWndNums) != 0 ? 1 : 0);
                // Only a page number from 1 up to _nMaxLiveWnds - 1 is passed to
                // HandleSetupVideoListEx. Page 0 or an out-of-range value rebuilds the list with
                // HandleSetupVideoList instead.
                if (nPageNo > 0 && nPageNo < IVYPublishDefines._nMaxLiveWnds)
                {
                    VMSVideoCtrlView.HandleSetupVideoListEx(nPageNo);
                }
                else
                {
                    VMSVideoCtrlView.HandleSetupVideoList();
                }
            }
            catch (System.Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// Always passes false to ShowVideoListFullScreen; this handler does not read or flip any
        /// full-screen state itself.
        /// </summary>
        private void SwitchLiveFullScreenOrNot(object sender, RoutedEventArgs e)
        {
            try
            {
                MainWindow.ShowVideoListFullScreen(false);
            }
            catch (System.Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// Sends one batch StopLiveThreadTask command through LiveWndManager to stop the live
        /// streams.
        /// </summary>
        private void HandleCloseAll(object sender, RoutedEventArgs e)
        {
            try
            {
                LiveWndManager.ExcuteBatchCommandTask(VMSTaskType.StopLiveThreadTask);
            }
            catch (System.Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// Layout toggle buttons send their own x:Name to ShowVideoList. A sender that is not a
        /// ToggleButton, or one with an empty name, is ignored.
        /// </summary>
        private void HandleChgScreenStyleMode(object sender, RoutedEventArgs e)
        {
            try
            {
                ToggleButton objToggleBtn = sender as ToggleButton;
                if(objToggleBtn == null) return;
                String sText = objToggleBtn.Name;
                if (StringHelper.IsEmpty(ref sText)) return;

                ShowVideoList(objToggleBtn.Name);
            }
            catch (System.Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// The menu-item version of HandleChgScreenStyleMode. The MenuItem's x:Name selects the
        /// layout.
        /// </summary>
        private void HandleChgLiveScreenStyle(object sender, RoutedEventArgs e)
        {
            try
            {
                MenuItem objTemp = sender as MenuItem;
                if (objTemp == null) return;
                String sText = objTemp.Name;
                if (StringHelper.IsEmpty(ref sText)) return;

                ShowVideoList(objTemp.Name);
            }
            catch (System.Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        private void StartLiveCruiseTask()
        {
            try
            {
                // The cruise loop and the page jump task both start through the same
                // _objLiveCtrlTask reference with the same code, so they share one task slot.
                ThreadQueueCommonLazyInstance.StartTask((int)VMSTaskType.LiveCruiseTask, HandleLiveCruiseLoopTask, ref _objLiveCtrlTask);
            }
            catch (System.Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// Starts the cruise loop through StartLiveCruiseTask.
        /// </summary>
        private void HandleLiveCruise(object sender, RoutedEventArgs e)
        {
            try
            {
                StartLiveCruiseTask();
            }
            catch (System.Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// Body of the cruise task. It shows the next cruise page every _LiveCruiseTime seconds
        /// until the program quits or cruise becomes unavailable. The out flag is always left
        /// false.
        /// </summary>
        private void HandleLiveCruiseLoopTask(out bool bIsNeedClearCurrentThreadTasks)
        {
            bIsNeedClearCurrentThreadTasks = false;

            try
            {
                //==>检查主模块及视频画面是否允许继续操作
                MainWindowModule objMainWindowModule = null;
                if (!MainWindowModule.CheckMainModuleCanProceed(out objMainWindowModule)) return;

                // The quit flag is read before each wait. A quit request that arrives during Sleep
                // takes effect only after the wait and the next page change.
                while (!objMainWindowModule._IsQuitVMS)
                {
                    try
                    {
                        //==> 暂停指定的时间
                        System.Threading.Thread.Sleep(LocalConfigHelper._LiveCruiseTime * 1000);
                        // Checked after the sleep, so cruise that is turned off mid-wait ends the
                        // loop without one more page change.
                        if (!LiveCtrlViewModule.GetIsLiveCruiseAvailable()) break;

                        //==> 处理循环
                        VMSVideoCtrlView.HandleShowVideoWndList(LiveCtrlViewModule.LiveCruiseLoopGotoNo());
                    }
                    catch (System.Exception ex)
                    {
                        // An error in one round is logged and the loop carries on with the next
                        // round instead of ending the task.
                        ExceptionHelper.ExceptionParser(false, ref ex);
                    }

                }
            }
            catch (System.Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        private void HandleSwitchLiveWndMode(object sender, RoutedEventArgs e)
        {
            try
            {
                MainWindowModule.SwitchPlaybackWndStretchMode();
            }
            catch (System.Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// Keeps the combo box in step with the view model's 1-based _LiveCurrentPageNo when the
        /// bound value changes. For example, page 3 selects index 2.
        /// </summary>
        private void HandleInputNewCurrentPageNoText(object sender, System.Windows.Data.DataTransferEventArgs e)
        {
            try
            {
                if (!_bIsLoaded) return;
                LiveCtrlViewModule objLiveCtrlViewModule = null;
                if (!LiveCtrlViewModule.GetLiveCtrlViewModuleInstance(out objLiveCtrlViewModule)) return;

                int nCurrentIndex = objLiveCtrlViewModule._LiveCurrentPageNo;
                Console.WriteLine($"##InputNewCurrentPageNoText: {nCurrentIndex}");
                // With no page entries, the combo box selection is left alone.
                if(LiveCtrlViewModule._dicLivePageIndexInfos.Count > 0)
                {
                    // A page number of 0 gives SelectedIndex -1, which clears the selection.
                    LiveCurrentPageNoComboBox.SelectedIndex = nCurrentIndex - 1;
                }
            }
            catch (System.Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// Saves the view model's current page so HandleSwitchToNewPageNo can tell whether the
        /// combo-box choice is really a different page.
        /// </summary>
        private void HandleRecordCurrentPageNo(object sender, EventArgs e)
        {
            try
            {
                if (!_bIsLoaded) return;
                LiveCtrlViewModule objLiveCtrlViewModule = null;
                if (!LiveCtrlViewModule.GetLiveCtrlViewModuleInstance(out objLiveCtrlViewModule)) return;

                _nCurrentPageNo = objLiveCtrlViewModule._LiveCurrentPageNo;
            }
            catch (System.Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// Turns the 0-based combo-box index into a 1-based page number; index 2 becomes page 3,
        /// and no selection (-1) becomes 0. The jump is queued only when it differs from the
        /// recorded page.
        /// </summary>
        private void HandleSwitchToNewPageNo(object sender, EventArgs e)
        {
            try
            {
                _nNewestPageNo = LiveCurrentPageNoComboBox.SelectedIndex + 1;
                if(_nCurrentPageNo != _nNewestPageNo)
                {
                    // Uses the same task type and the same _objLiveCtrlTask as the cruise loop, so
                    // a page jump goes through the same task slot as cruise.
                    ThreadQueueCommonLazyInstance.StartTask((int)VMSTaskType.LiveCruiseTask, HandleSwitchToNewPageNoTask, ref _objLiveCtrlTask);
                }

            }
            catch (System.Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// Queued page jump. It rechecks _bIsLoaded and the view model because it runs after the
        /// event that queued it.
        /// </summary>
        private void HandleSwitchToNewPageNoTask(out bool bIsNeedClearCurrentThreadTasks)
        {
            bIsNeedClearCurrentThreadTasks = false;
            try
            {
                if (!_bIsLoaded) return;
                LiveCtrlViewModule objLiveCtrlViewModule = null;
                if (!LiveCtrlViewModule.GetLiveCtrlViewModuleInstance(out objLiveCtrlViewModule)) return;

                // Both fields are compared again, since another event may have changed them
                // between queuing and running.
                if (_nCurrentPageNo != _nNewestPageNo)
                {
                    VMSVideoCtrlView.HandleSwitchScreen(_nNewestPageNo);
                }
            }
            catch (System.Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// Passes true to MinusLiveCruiseLoopPage, unlike the minus button, which passes false.
        /// </summary>
        private void HandleResetCruiseToMinPage(object sender, MouseButtonEventArgs e)
        {
            try
            {
                LiveCtrlViewModule.MinusLiveCruiseLoopPage(true);
            }
            catch (System.Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// Passes true to AddLiveCruiseLoopPage, unlike the plus button, which passes false.
        /// </summary>
        private void HandleResetCruiseToMaxPage(object sender, MouseButtonEventArgs e)
        {
            try
            {
                LiveCtrlViewModule.AddLiveCruiseLoopPage(true);
            }
            catch (System.Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }
    }
}
