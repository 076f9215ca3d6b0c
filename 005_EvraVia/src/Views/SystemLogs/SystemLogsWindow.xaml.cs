/*
 * Shows VMS log records for a day range in a list and keeps only the newest such window open
 * through a static reference. Building a window binds the list to an observable collection and
 * closes any earlier instance. Loading fills the list with today's records, and the search handler
 * refills it from the two date pickers. Each refresh clears the collection and fetches records for
 * a quoted time range. It then numbers the records, swaps the numeric privilege and operation
 * codes for localized text, and shows the total.
 */
using CynoNia.Defines;
using CynoNia.Model.Wins;
using EvraVia.Model.Database;
using System;
using System.Collections.ObjectModel;
using System.Windows;
using VMSDatabase.Model.Database;

namespace EvraVia.Views.SystemLogs
{
    /// <summary>
    /// SystemLogsWindow.xaml 的互動邏輯
    /// </summary>
    public partial class SystemLogsWindow : IVYAppSkin.Controls.WndStyle.IVYSimpleWindow
    {
        #region 内部变量
        /// <summary>
        /// The most recently built window. EnsureSetupWnd closes the one held here before replacing
        /// it, and CloseSetupWindow uses it to close the window from any caller.
        /// </summary>
        private static SystemLogsWindow _objSystemLogsWindow = null;

        /// <summary>
        /// Search bounds, both inclusive. Before a refresh, begin is set to midnight and end to
        /// 23:59:59 of the chosen day.
        /// </summary>
        private DateTime _objBeginSearchTime;
        private DateTime _objEndSearchTime;
        /// <summary>
        /// Bound as the list's ItemsSource, so clearing and adding to this same instance updates
        /// the view without resetting the binding.
        /// </summary>
        private ObservableCollection<LogInfosInDb> _dicVmsLogs;
        #endregion

        #region 类构造函数
        public SystemLogsWindow()
        {
            _dicVmsLogs = new ObservableCollection<LogInfosInDb>();
            try
            {
                InitializeComponent();
                InitView();
                EvraVia.Model.Wins.DialogHelperEx.SetWndPopupStyle(this, false, false);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }
        #endregion

        #region 内部方法
        private void InitView()
        {
            try
            {
                // Both pickers start on today, which matches the range HandleLoaded loads first.
                FromDatePickerTime.SelectedDate = DateTime.Now;
                ToDatePickerTime.SelectedDate = DateTime.Now;
                SystemLogList.ItemsSource = _dicVmsLogs;
                EnsureSetupWnd();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// 保证对应的主窗口对象可用
        /// </summary>
        private void EnsureSetupWnd()
        {
            try
            {
                // Ensure the window of SetupPage object is singleton
                if (_objSystemLogsWindow != null)
                {
                    // A second window being built closes the earlier one, so only the newest stays
                    // referenced and open.
                    CloseSetupWindow();
                }
                _objSystemLogsWindow = this;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// 关闭本系统日志管理器
        /// </summary>
        public static void CloseSetupWindow()
        {
            try
            {
                if (_objSystemLogsWindow == null)
                {
                    return;
                }
                // Close runs through the window's Dispatcher, so callers on other threads can
                // close it without touching the UI from the wrong thread.
                _objSystemLogsWindow.Dispatcher.Invoke(new Action(() =>
                {
                    _objSystemLogsWindow.Close();

                }));
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// 刷新VMS的日志。
        /// </summary>
        private void RefreshVMSLogs()
        {
            try
            {
                if (_dicVmsLogs == null)
                {
                    return;
                }
                // Clearing first means each refresh shows only the current range, not results
                // added to a previous search.
                _dicVmsLogs.Clear();
                // For a single-day search this gives text of the form 'day 00:00:00' and 'day
                // 23:59:59'. The HH pattern is a 24-hour clock, so the end bound keeps the last
                // second of the day.
                string strLogTime = "'" + _objBeginSearchTime.ToString("yyyy-MM-dd HH:mm:ss") + "'" + " and " + "'" + _objEndSearchTime.ToString("yyyy-MM-dd HH:mm:ss") + "'";
                var listTmp = LogDatabaseManager.GetVMSLogRecordsByTime(strLogTime);
                int nIndex = 0;
                string sOperationEx = string.Empty;
                foreach ( var _objLogItem in listTmp)
                {
                    try
                    {
                        // Numbers rows from 1 in fetched order. A record that throws later in this
                        // block has still used up its number, so the shown indexes can skip.
                        _objLogItem.LogIndex = ++nIndex;


                        // Admin, operator and visitor map to their localized names. Any other
                        // value, including the tourist code, falls to the tourist label.
                        switch ((VMSLoginPrivilege)_objLogItem.Privilege)
                        {
                            case VMSLoginPrivilege.Privilege_Admin:
                                _objLogItem.PrivilegeName = LanguageDefines._objAdmin.ToString();
                                break;
                            case VMSLoginPrivilege.Privilege_Operator:
                                _objLogItem.PrivilegeName = LanguageDefines._objOperator.ToString();
                                break;
                            case VMSLoginPrivilege.Privilege_Visitor:
                                _objLogItem.PrivilegeName = LanguageDefines._objVisitor.ToString();
                                break;
                            default:                              
                                _objLogItem.PrivilegeName = LanguageDefines._objTourist.ToString();
                                // A user stored as two '+'-joined parts that both equal the
                                // numeric tourist privilege code is shown as the tourist label
                                // instead of that raw pair. Any other user text is kept.
                                if (_objLogItem.User.Contains("+"))
                                {
                                    string[] listUserTmp = _objLogItem.User.Split('+');
                                    if (listUserTmp.Length == 2)
                                    {
                                        if (listUserTmp[0].Equals(((int)VMSLoginPrivilege.Privilege_Tourist).ToString()))
                                        {
                                            if (listUserTmp[1].Equals(((int)VMSLoginPrivilege.Privilege_Tourist).ToString()))
                                            {
                                                _objLogItem.User = _objLogItem.PrivilegeName;
                                            }
                                        }
                                    }
                                }
                                break;
                        }
                        sOperationEx = string.Empty;
                        // Operation types not listed below leave this empty, which blanks
                        // OperationEx for that row.
                        switch ((VMSLogContentType)_objLogItem.OperationType)
                        {
                            case VMSLogContentType.LoginOK:
                                sOperationEx = LanguageDefines._objLoginOK.ToString();
                                break;
                            case VMSLogContentType.LoginFail:
                                sOperationEx = LanguageDefines._objLoginFail.ToString();
                                break;
                            case VMSLogContentType.Logout:
                                sOperationEx = LanguageDefines._objLogout.ToString();
                                break;
                            case VMSLogContentType.ModifyAccount:
                                // Modify, create and delete keep the stored detail after a
                                // localized label and a colon. The other listed types replace the
                                // detail with the label alone.
                                sOperationEx = LanguageDefines._objModifyAccount.ToString() + LanguageDefines._sSplitColon + _objLogItem.OperationEx;
                                break;
                            case VMSLogContentType.CreateAccount:
                                sOperationEx = LanguageDefines._objCreateAccount.ToString() + LanguageDefines._sSplitColon + _objLogItem.OperationEx;
                                break;
                            case VMSLogContentType.LockAccount:
                                sOperationEx = LanguageDefines._objLock.ToString();
                                break;
                            case VMSLogContentType.UnLockAccount:
                                sOperationEx = LanguageDefines._objUnlock.ToString();
                                break;
                            case VMSLogContentType.LockByAccessFail:
                                sOperationEx = LanguageDefines._objLockByAccessFail.ToString();
                                break;
                            case VMSLogContentType.DelAccount:
                                sOperationEx = LanguageDefines._objDeleteAccount.ToString() + LanguageDefines._sSplitColon + _objLogItem.OperationEx;
                                break;

                        }
                        // The detail is overwritten on the record itself, so the collection holds
                        // display text rather than the stored detail.
                        _objLogItem.OperationEx = sOperationEx;
                        _dicVmsLogs.Add(_objLogItem);
                    }
                    catch (Exception ex)
                    {
                        // A failure inside one record skips only that record, because it is added
                        // last. The remaining records still load.
                        ExceptionHelper.ExceptionParser(false, ref ex, true);
                    }
                }
                // Shows the count actually added, which is lower than the fetched count when
                // records fail.
                LogsTotalCountText.Text = _dicVmsLogs.Count.ToString();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// 窗口加载器
        /// </summary>
        private void HandleLoaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // The first load covers today from 00:00:00 through 23:59:59.
                _objBeginSearchTime = DateTime.Now.Date;
                _objEndSearchTime = DateTime.Now.Date.AddDays(1).AddSeconds(-1);
                RefreshVMSLogs();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        private void HandleSearchLogs(object sender, RoutedEventArgs e)
        {
            try
            {
                // If either picker has no date, Value throws. The catch handles it, no refresh
                // runs and the list keeps its previous contents.
                _objBeginSearchTime = FromDatePickerTime.SelectedDate.Value;
                _objEndSearchTime = ToDatePickerTime.SelectedDate.Value;
                _objBeginSearchTime = _objBeginSearchTime.Date;
                // Only the date parts are used. Picking the same day in both pickers gives that
                // whole day, ending on its last second.
                _objEndSearchTime = _objEndSearchTime.Date.AddDays(1).AddSeconds(-1);
                RefreshVMSLogs();
                return;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }
        #endregion
    }
}
