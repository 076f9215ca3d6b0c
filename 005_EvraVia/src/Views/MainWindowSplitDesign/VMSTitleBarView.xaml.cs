/*
 * Code-behind for the title bar. It shows the cloud account name or a default text on the account
 * button, locks and unlocks the client, and forwards CPU notice, cloud login and maximize clicks
 * to shared modules. Cloud login state lives in static fields, so LoginCloudAccount can run before
 * the title bar exists; the last constructed instance is refreshed when present, and HandleLoaded
 * applies the stored state on load. Locking saves the auto-login and remember-login settings, and
 * unlocking hands them back.
 */
using CyvaRia.Protocol.Defines;
using CynoNia.Defines;
using CynoNia.Model.Wins;
using EvraVia.ViewsModule;
using EvraVia.ViewsModule.DataBaseModule;
using EvraVia.ViewsModule.MainWindowSplitDesign.PlaybackTimeCtrler;
using System;
using System.Windows;
using System.Windows.Controls;

namespace EvraVia.Views.MainWindowSplitDesign
{
    public partial class VMSTitleBarWnd : UserControl
    {
        private static VMSTitleBarWnd _pVMSTitleBarWnd = null;

        /// <summary>
        /// These two are filled by LockCertification when locking and passed to UnLockCertification
        /// when unlocking. They are per instance, so lock and unlock must go through the same title
        /// bar.
        /// </summary>
        private bool _bIsCfgSavedAutoLogin = false;
        private bool _bIsCfgSavedRemeberLogin = false;
        /// <summary>
        /// Static, so login state set before any instance exists is still shown by
        /// RefreshLoginNoticeUI when the control loads.
        /// </summary>
        private static bool _bIsLoginedCloud = false;
        private static string _sCloudAccount = string.Empty;

        public VMSTitleBarWnd()
        {
            try
            {
                InitializeComponent();
                _pVMSTitleBarWnd = this;

                // On the listed OS names the system control grid is centered vertically. Other
                // names, null or empty keep the XAML alignment.
                string sOSName = new WindowInfos().GetOSystemName();
                if ((sOSName != null) && (sOSName.Length > 0))
                {
                    if ((sOSName.Equals("Windows7")) || (sOSName.Equals("WindowsXP")) || (sOSName.Equals("Windows2008")) || (sOSName.Equals("Windows2003")) || (sOSName.Equals("Windows2000")))
                    {
                        TopBarSystemControlGrid.VerticalAlignment = VerticalAlignment.Center;
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        public static void LoginCloudAccount(bool bIsLoginedCloud, string sCloudAccount)
        {
            try
            {
                _bIsLoginedCloud = bIsLoginedCloud;
                _sCloudAccount = sCloudAccount;

                // State is stored before this check, so a call made before construction is not
                // lost.
                if (_pVMSTitleBarWnd == null)
                {
                    return;
                }

                _pVMSTitleBarWnd.RefreshLoginNoticeUI();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        private void RefreshLoginNoticeUI()
        {
            try
            {
                // Dispatcher.Invoke runs the update on the button's UI thread. The account name
                // shows only when logged in and non-empty; otherwise the button shows the text of
                // CloudAccountDynamicLanTxt.
                CloudAccountBtn.Dispatcher.Invoke(new Action(delegate()
                {
                    CloudAccountBtn.Content = (_bIsLoginedCloud && (_sCloudAccount != null) && (_sCloudAccount.Length > 0)) ? _sCloudAccount : CloudAccountDynamicLanTxt.Text;
                }));
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        private void HandleLockAccount(object sender, RoutedEventArgs e)
        {
            MainWindowModule pMainModule = null;
            try
            {
                if (!MainWindowModule.CheckMainModuleCanProceed(out pMainModule)
                || (pMainModule == null))
                {
                    return;
                }

                bool bIsLogined = false;
                bool bIsAdmin = false;
                VMSDatabase.Model.Database.AccountInfoInDb pAccountInfo = null;
                // A failed lookup or a null account counts as not logged in, so unlocking later
                // needs no admin check.
                bIsLogined = UserAccessUniqueModule.GetAlreadyLoginedAccount(ref pAccountInfo, out _);
                if ((!bIsLogined) || (pAccountInfo == null))
                {
                    bIsLogined = false;
                }
                else if (pAccountInfo.Privilege == 0 /*管理员账号*/)
                {
                    bIsAdmin = true;
                }

                // Not locked yet: a click locks the client.
                if (!pMainModule._IsLoginedAccountLocked)
                {
                    // Locking leaves the playback window, forces live mode, then locks
                    // certification. The settings returned are kept for the unlock.
                    PlaybackUICtrlModule.HandleLeavePbWnd(true);
                    pMainModule._ToolBarType = ToolBarType.LiveBar;
                    UserAccessUniqueModule.LockCertification(ref pAccountInfo, out _bIsCfgSavedAutoLogin, out _bIsCfgSavedRemeberLogin);
                    return;
                }

                /*
                 * 锁定，判断权限，管理员则要求输入密码验证，本地和云端账号都需要判断
                 */
                bool bIsCanUnLock = false;
                // Example: when locked with an admin logged in, a failed check in the admin window
                // keeps the lock. A non-admin or not-logged-in user unlocks at once.
                if ((bIsLogined) && (bIsAdmin))
                {
                    pMainModule._IsLoginedAccountLocked = true;
                    Views.UserLogin.AdminAccessConfigSet.AdminAccessWindow.ShowPopUpWindow();
                    // The result is read from a static flag of the admin window right after the
                    // window call.
                    if (Views.UserLogin.AdminAccessConfigSet.AdminAccessWindow._bIsCheckAdminAccessOk)
                    {
                        bIsCanUnLock = true;
                    }
                }
                else
                {
                    bIsCanUnLock = true;
                }

                if (bIsCanUnLock)
                {
                    pMainModule._IsLoginedAccountLocked = false;
                    UserAccessUniqueModule.UnLockCertification(ref pAccountInfo, _bIsCfgSavedAutoLogin, _bIsCfgSavedRemeberLogin);
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
            finally
            {
                try
                {
                    if (pMainModule != null)
                    {
                        // Runs on every path where the module was obtained, including the early
                        // return after locking, so the tooltip matches the lock state.
                        LockBtn.ToolTip = (pMainModule._IsLoginedAccountLocked) ? ToopTipAtLockText.Text : ToopTipAtUnlockText.Text;
                    }
                }
                catch (Exception exF)
                {
                    ExceptionHelper.ExceptionParser(false, ref exF, true);
                }
            }
        }

        private void HandleLoaded(object sender, RoutedEventArgs e)
        {
            try
            {
                MainWindowModule pMainModule = null;
                if (MainWindowModule.CheckMainModuleCanProceed(out pMainModule)
                && (pMainModule != null))
                {
                    this.DataContext = pMainModule;
                }

                // Shows any cloud login state stored before the control loaded.
                RefreshLoginNoticeUI();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        private void HandleHighCPUToolTip(object sender, RoutedEventArgs e)
        {
            try
            {
                // The same high-CPU language entry is passed for both message text arguments.
                Model.Wins.DialogHelperEx.PopupOperateConfirmWnd(string.Empty, VMSTaskType.CPUNoticeTask, LanguageDefines._sAppHighCPU.ToString(), LanguageDefines._sAppHighCPU.ToString(), string.Empty, true);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        private void HandleSwitchCloudLogin(object sender, RoutedEventArgs e)
        {
            try
            {
                MainWindowModule.SwitchCloudLogin(Window.GetWindow(this));
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        private void HandleSetMainWndMaxSize(object sender, RoutedEventArgs e)
        {
            try
            {
                MainWindow.SetMainWndMaxSize();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }
    }
}
