/*
 * Handles user actions on a device tile: re-entering account details, waking low-power devices,
 * the settings overflow menu, moving the device between groups by menu or by drag, mouse enter and
 * leave, routing to the upgrade page, and resetting refresh timestamps. The handlers share a few
 * fields. _bIsLeftButtonDownFlag is set on a left press and cleared by mouse leave, by opening the
 * overflow menu and at the end of every drag-to-group attempt.
 * _objLeftButtonUpToCheckMoveGroupInterval throttles presses, and _objDevInfoWndDatas._targetPoint
 * keeps the screen point of the last accepted press. Each handler catches its own exceptions and
 * passes them to ExceptionHelper.ExceptionParser, so failures never leave the handler.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

using CynoNia.Defines;
using CynoNia.SDK;

using VMSDatabase.Model.Database;

using CyvaRia.StreamPlayer.LiveWndHelper;
using CyvaRia.StreamPlayer.DevWndHelper;

using EvraVia.Defines;
using EvraVia.Model.VMSHelper;
using EvraVia.ViewsModule.DeviceUIModule;
using EvraVia.Views.DeviceRelatedSet;

using CynoNia.Model.Wins;

namespace EvraVia.Views.DeviceInfoRelated
{
    /// <summary>
    /// DeviceInfoWnd.xaml 的交互逻辑
    /// </summary>
    public partial class DeviceInfoWnd : UserControl, IDisposable
    {
        #region 【设备窗口定制】
        #region 【更换账号】
        /// <summary>
        /// 确保显示更换账号窗口及其数据
        /// </summary>
        private void EnsureModifyAccountWndUI()
        {
            // Builds a fresh ModifyAccountView on each call, shows it modally, and then acts on
            // whether its test login succeeded.
            try
            {
                // Closes and drops any earlier dialog first, so the check below always creates a
                // new view with current data instead of reusing a stale one.
                if (_objModifyAccountView != null)
                {
                    _objModifyAccountView.Close();
                    _objModifyAccountView = null;
                }
                //----------
                DevKeysInPlayer objDevKeysInPlayer = new DevKeysInPlayer();
                if (CheckIfPlayerKeyInfoOK(out objDevKeysInPlayer) == false)
                {
                    //播放设备的集合信息没有初始化好，目前先返回，因为这个时机可能是初始化完成之前，点击了UI
                    return;
                }
                //----------
                DevBaseInfos objDevBaseInfos = null;
                // Returns when _objDevParams is null, because the null-conditional then yields
                // null, or when GetDevBaseInfos returns null; the dialog cannot be built without
                // the base infos.
                if (_objDevParams?.GetDevBaseInfos(ref objDevBaseInfos) == null)
                {
                    return;
                }
                //----------
                if (_objModifyAccountView == null)
                {
                    // Passes the device unique key from the player keys, the base infos, the
                    // HandleDeviceWarnInfo mode and _objDeviceInfoWnd to the dialog.
                    _objModifyAccountView = new ModifyAccountView(objDevKeysInPlayer._sDevUniqueKey, objDevBaseInfos,
                                                        AccountModifyType.HandleDeviceWarnInfo,
                                                        _objDeviceInfoWnd);
                }
                //----------
                _objModifyAccountView?.ShowDialog();//异常会导致该函数中断
                //----------
                SetDevNeedReconnectNPlayFlag();
                //这边已经连通表示账号已经更正
                if (_objModifyAccountView._bHasTestLoginSuccess == true)
                {
                    // Reached only after the modal dialog closes. The reconnect flag has already
                    // been set whether or not login succeeded. On success, this clears the error
                    // counter and the change-password flag, reloads the base infos and hides the
                    // wrong-password notice.
                    _nIsFirstConfirmErrAccount = 0;
                    _objDevConnectStatus._bIsNeedChangePwd = false;
                    UpdateDevBaseInfos();
                    RefreshErrorPwdNotice(false);
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }
        /// <summary>
        /// Marks the connection status for reconnect when it exists, then resets the push-play task
        /// flag. The reset runs even when _objDevConnectStatus is null.
        /// </summary>
        private void SetDevNeedReconnectNPlayFlag()
        {
            try
            {
                if (_objDevConnectStatus != null)
                {
                    _objDevConnectStatus._bIsNeedReconnect = true;
                }
                ResetPushPlayTaskFlagAtReconnect();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }
        #endregion
        #endregion
        #region 【处理鼠标左键按下的相关】
        /// <summary>
        /// 处理重连
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HandleReconnect(object sender, RoutedEventArgs e)
        {
            try
            {
                HandleReconnectOrAccountCheck(false);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }
        /// <summary>
        /// 处理低功耗设备连接并播放
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HandleLowPowerDeviceConnectAndPlay(object sender, RoutedEventArgs e)
        {
            try
            {
                // Wakes the device and starts playing it. Doorbells and locks skip the reconnect
                // flag, and every other type is also marked for reconnect and replay.
                EnsurePlayDeviceAndWakeupLowPowerDevice();
                if (_nVMSDevType != VMSDevType.DoorBell
                    && _nVMSDevType != VMSDevType.Lock)
                {
                    SetDevNeedReconnectNPlayFlag();
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }
        #endregion
        #region 【处理设置设备】
        /// <summary>
        /// 处理IPC菜单中的更多选项(设置菜单项过长折叠后)
        /// </summary>
        private void HandleIPCMoreOption(object sender, RoutedEventArgs e)
        {
            // Clearing the press flag here keeps a later double-click from being treated as the
            // tail of a press.
            try
            {
                //--------------
                _bIsLeftButtonDownFlag = false;//特意作这个处理，以便让鼠标双击生效
                //--------------
                DevGroupModule.GenerateMoveToMenusUI(SetupDeviceBtn.ContextMenu,
                                                    (Style)FindResource("IvyDevSetupMenuItem"),
                                                    new RoutedEventHandler(HandleMoveToGroup));
                // GenerateMoveToMenusUI has just filled the settings button's context menu with
                // move-to-group items that call HandleMoveToGroup. Opening the menu from code
                // shows it without a right click.
                SetupDeviceBtn.ContextMenu.IsOpen = true;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }
        #endregion
        #region 【处理拖动设备播放】
        /// <summary>
        /// 处理分组移动点击 
        /// </summary>
        private void HandleMoveToGroup(object sender, RoutedEventArgs e)
        {
            try
            {
                // The target group name comes from the clicked item's header, so any sender other
                // than a MenuItem is ignored.
                if (!(sender is MenuItem))
                {
                    return;
                }
                DevKeysInPlayer objDevKeysInPlayer = new DevKeysInPlayer();
                // Nothing is moved until the player key info is ready.
                if (CheckIfPlayerKeyInfoOK(out objDevKeysInPlayer) == false)
                {
                    return;
                }
                DevInfoInDb objDevInfoInDb = null;
                // Returns when _objDevParams is null or has no database record, because the source
                // group ID comes from that record.
                if (_objDevParams?.GetDevInfoInDb(ref objDevInfoInDb) == null)
                {
                    return;
                }
                string sDevUniqueKey = _objDevParams?._sDevUniqueKey;
                long nSrcGroupID = objDevInfoInDb.DevGroupID;
                // The header text is passed on as the destination group name. A null header throws
                // here, and the catch block handles it.
                string sMenuItemName = (sender as MenuItem).Header.ToString();
                DevGroupModule.HandleMoveDevBetweenGroupsUI(false, 0, sDevUniqueKey, nSrcGroupID, sMenuItemName);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }
        /// <summary>
        /// 处理鼠标左键按下
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HandleLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Acts only on a single click made after the stored deadline. For example, an
                // accepted press at 10:00:00 sets the deadline to 10:00:02. A press at 10:00:01
                // takes the else branch and pushes the deadline to 10:00:03, so rapid presses keep
                // extending the window. The deadline is set before the checks below, so a press
                // that returns early still uses up the window.
                if (DateTime.Now.CompareTo(_objLeftButtonUpToCheckMoveGroupInterval) > 0
                    && e.ClickCount < 2)
                {
                    _objLeftButtonUpToCheckMoveGroupInterval = DateTime.Now.AddSeconds(2);//避免像播放器会话列表那样引发重复移动
                    //--------------
                    if (!(e.Source is IInputElement))
                    {
                        return;
                    }
                    DevKeysInPlayer objDevKeysInPlayer = new DevKeysInPlayer();
                    if (CheckIfPlayerKeyInfoOK(out objDevKeysInPlayer) == false)
                    {
                        return;
                    }
                    // While this flag is true, HandleDragDeviceToGroup returns without moving
                    // anything, so a plain press is treated as opening the device and not as a
                    // group move.
                    _bIsLeftButtonDownFlag = true;//拖动成为了多窗口播放，只当单击打开
                    // Stores the press point in screen coordinates. HandleDragDeviceToGroup
                    // compares the release point against it to tell whether the mouse moved.
                    _objDevInfoWndDatas._targetPoint = PointToScreen(e.GetPosition((IInputElement)e.Source));
                    DevInfoInDb objDevInfoInDb = null;
                    // The group ID stays 0 when no database record is available.
                    _objDevParams?.GetDevInfoInDb(ref objDevInfoInDb);
                    long nGroupId = 0;
                    if (objDevInfoInDb!=null)
                    {
                        nGroupId = objDevInfoInDb.DevGroupID;
                    }
                    // Records the player keys, screen point and group for play at that position.
                    // It then marks this kind of window as the current drag source, which
                    // HandleDragDeviceToGroup requires.
                    LiveWndManager.SetPlayAtPosition(ref objDevKeysInPlayer, _objDevInfoWndDatas._targetPoint, nGroupId);
                    MainWindow.HandleSetDragViewUI(DragSourceType.LiveDeviceWnd);
                }
                else
                {
                    _objLeftButtonUpToCheckMoveGroupInterval = DateTime.Now.AddSeconds(2);
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }
        #endregion
        #region 【处理鼠标进入、离开UserControl】
        /// <summary>
        /// 处理鼠标进入UserControl
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HandleMouseEnterUI(object sender, MouseEventArgs e)
        {
            try
            {
                if (_objDevWndUIModule == null)
                {
                    return;
                }
                // Skipped when no UI module exists. Otherwise it records that the pointer is over
                // the control.
                _objDevWndUIModule._IsMouseEnter = true;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }
        /// <summary>
        /// 处理鼠标离开UserControl
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HandleMouseLeaveUI(object sender, MouseEventArgs e)
        {
            try
            {
                if (_objDevWndUIModule == null)
                {
                    return;
                }
                // Leaving the control also clears the press flag, which lets a drag that left the
                // tile go on to HandleDragDeviceToGroup.
                _bIsLeftButtonDownFlag = false;
                _objDevWndUIModule._IsMouseEnter = false;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }
        #endregion
        #region 【处理播放设备】
        #region 【处理鼠标单击】
        /// <summary>
        /// 处理将设备拖动到分组
        /// </summary>
        /// <param name="sender">触发者</param>
        /// <param name="e">事件参数</param>
        private void HandleDragDeviceToGroup(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Ignores double clicks, releases at exactly the pressed screen point, a pending
                // press flag, a missing UI module, and any drag not started by a device window.
                // Only a real move started here reaches the group move.
                if (e.ClickCount >= 2)
                {
                    return;
                }
                if (!(e.Source is IInputElement))
                {
                    return;
                }
                if (PointToScreen(e.GetPosition((IInputElement)e.Source)) == _objDevInfoWndDatas._targetPoint)
                {
                    return;
                }
                //--------------
                if (_objDevWndUIModule == null
                    || _bIsLeftButtonDownFlag == true)
                {
                    return;
                }
                //--------------只有自身是拖拽源时，才允许执行
                if (MainWindow.GetDragViewType() != DragSourceType.LiveDeviceWnd)
                {
                    return;
                }
                DevInfoInDb objDevInfoInDb = null;
                // Returns when _objDevParams is null or has no database record. The move needs the
                // record's group index, group ID and map key.
                if (_objDevParams?.GetDevInfoInDb(ref objDevInfoInDb) == null)
                {
                    return;
                }
                DevGroupModule.HandleDragDeviceToGroupUI(objDevInfoInDb.DevGroupIndex,
                                                        objDevInfoInDb.DevGroupID,
                                                        objDevInfoInDb?.DevMapUniqueKey);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
            finally
            {
                // Clears the flag on every path, including early returns and exceptions, so each
                // attempt starts the next press from false.
                _bIsLeftButtonDownFlag = false;
            }
        }
        /// <summary>
        /// 是否是仅供分享用的设备
        /// </summary>
        /// <returns></returns>
        private bool IsDevForShareUsageOnly()
        {
            // Refreshes the cached _bIsDevForShareUsageOnly from the cloud flags when they are
            // available. Otherwise it returns the last cached value, which stays whatever it held
            // before.
            try
            {
                DevFlagsFromCloud objDevFlagsFromCloud = null;
                if (_objDevParams?.GetDevFlagsFromCloud(ref objDevFlagsFromCloud) != null)
                {
                    _bIsDevForShareUsageOnly = objDevFlagsFromCloud._bIsSharedDev;
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
            return _bIsDevForShareUsageOnly;
        }
        /// <summary>
        /// 处理设备过期升级
        /// </summary>
        /// <param name="sender">触发者</param>
        /// <param name="e">事件参数</param>
        private void HandleDeviceUpgrade(object sender, RoutedEventArgs e)
        {
            try
            {
                // Devices that are only shared with this account cannot start an upgrade.
                if (IsDevForShareUsageOnly())//如果是仅用于分享的设备，不执行
                {
                    return;
                }
                // Selects the upgrade jump menu for this device's params, then opens the device
                // setup view.
                VMSDeviceUIHelper.SwitchUpgradeJumpToMenu(in _objDevParams);
                GotoDeviceSetupView();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }
        #endregion
        #region 【设备时间间隔重置】
        /// <summary>
        /// 设备时间间隔重置
        /// </summary>
        private void ResetTimeInterval()
        {
            try
            {
                // DateTime.MinValue puts each of these five timestamps earlier than any current
                // time.
                _objRefreshDevFlagsInterval = DateTime.MinValue;
                _objCheckDevLoginInterval = DateTime.MinValue;
                _objRefreshDevInfosInterval = DateTime.MinValue;
                _objActivateCloudInterval = DateTime.MinValue;
                _objCloudUpgradeDetectInterval = DateTime.MinValue;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }
        #endregion
        #endregion
    }
}
