/*
 * Cloud login view: collects the user name, password and remember/auto-login choices, shows a wait
 * mask while a login runs, and closes its window after a successful result. A login can be started
 * in three ways. The button or Enter key goes through HandleUserLogin, which validates the input.
 * AutoLogin fills the controls with given credentials. InitView starts a login when the access
 * module asks for auto login and a user name is already stored. All three call LoginUser, which
 * shows the mask and hands the stored fields to UserLoginWindow.LoginUser. SetLoginResultUI then
 * either clears the mask or closes the window after a delay. HandleIfShowLogin prefills the
 * credentials from the database or from local config.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using CynoNia.Defines;
using CynoNia.Model.WinApi;
using CynoNia.Model.Wins;
using EvraVia.Model.WebJobs;
using EvraVia.Model.Wins;
using EvraVia.Views.DIYViews;
using EvraVia.Views.UserLogin.UserLoginSplitDesign;
using EvraVia.ViewsModule;
using EvraVia.ViewsModule.DataBaseModule;
using EvraVia.ViewsModule.UserLoginModule;
using VMSDatabase.Model.Database;

namespace EvraVia.Views.UserLogin.UserLoginSplitDesign.CloudLogin
{
    /// <summary>
    /// user login and regist
    /// </summary>
    public partial class CloudLoginContentView : UserControl
    {
        /// <summary>
        /// Makes InitView's one-time setup run only once. A WPF element can have only one parent
        /// panel, so adding the mask to the grid a second time would throw.
        /// </summary>
        private bool _bIsInited;
        /// <summary>
        /// Remembered account loaded from the database in HandleIfShowLogin; it fills the fields
        /// and supplies the credentials for auto login.
        /// </summary>
        private AccountInfoInDb _objAccountInfoInDb;
        /// <summary>
        /// What the user typed and chose, handed to the login.
        /// </summary>
        private bool _bIsAutoLogin;
        private bool _bIsRemeberLogin;
        private string _sUserName;
        private string _sPassword;
        /// <summary>
        /// Wait mask shown over the view while the login runs.
        /// </summary>
        private OperateSyncMaskView _objOperateSyncMaskView;
        public CloudLoginContentView( )
        {
            // Both options start on. HandleUserLogin later reads them from the checkboxes, and
            // AutoLogin forces them back on.
            _bIsAutoLogin = true;
            _bIsRemeberLogin = true;
            _sUserName = string.Empty;
            _sPassword = string.Empty;
            // The mask is created here, outside the try, and is attached to the layout only later
            // in InitView.
            _objOperateSyncMaskView = new OperateSyncMaskView( );
            try
            {
                InitializeComponent( );
            }
            catch ( Exception objEx )
            {
                ExceptionHelper.ExceptionParser( false , ref objEx );
            }
        }

        /// <summary>
        /// Runs on a worker thread started by SetLoginResultUI. It sleeps 1.5 s, then closes the
        /// host window on the UI thread. The return value is always 0.
        /// </summary>
        int IntervalCloseWindow( )
        {
            try
            {
                //waiting to see if operate delegate is handled
                Thread.Sleep( 1500 );
                this.Dispatcher.Invoke( new System.Action( ( ) =>
                {
                    var window = Window.GetWindow( this );
                    window.Close( );
                } ) );
            }
            catch ( Exception objEx )
            {
                ExceptionHelper.ExceptionParser( false , ref objEx );
            }

            return 0;
        }

        /// <summary>
        /// Shows the mask when bIsLogining is true. Otherwise it removes the mask, passing the
        /// success flag and a code of 0 for success or 1 for failure; for example, a failed login
        /// calls RemoveWaitAWhileMask(false, 1).
        /// </summary>
        void RefreshLoginUi( bool bIsLogining , bool bIsLoginsuccess )
        {
            try
            {
                if ( null == _objOperateSyncMaskView )
                {
                    return;
                }

                if ( bIsLogining )
                {
                    _objOperateSyncMaskView.SetWaitAWhileMask( );
                }
                else
                {
                    _objOperateSyncMaskView.RemoveWaitAWhileMask( bIsLoginsuccess, bIsLoginsuccess ? 0 : 1 );
                }
            }
            catch ( Exception objEx )
            {
                ExceptionHelper.ExceptionParser( false , ref objEx );
            }
        }
        /// <summary>
        /// init
        /// </summary>
        public void InitView( )
        {
            try
            {
                // This OEM check comes before the init guard, so the register/forgot-password grid
                // is hidden on every call, not only the first.
                if ( IVYPublishDefines._nVMSOemCode == VMSOemCode.TopStudent )
                {
                    //hide regist find account for this oem
                    DialogHelper.RefreshUIVisibility( JumpForgetOrRegistGrid , false );
                }

                if ( _bIsInited )
                {
                    return;
                }
                _bIsInited = true;

                // Makes the mask grid visible and places the mask in its cell (0,0).
                if ( null != _objOperateSyncMaskView )
                {
                    DialogHelper.RefreshUIVisibility( OperateSyncStatusMask , true );
                    OperateSyncStatusMask.Children.Add( _objOperateSyncMaskView );
                    Grid.SetRow( _objOperateSyncMaskView , 0 );
                    Grid.SetColumn( _objOperateSyncMaskView , 0 );
                }

                // When the access module asks for auto login from the UI and a user name is already
                // set, the login starts at once with those credentials; otherwise the mask is cleared.
                if ( UserAccessModuleSingleton.Instance != null && UserAccessModuleSingleton.Instance._objUserAccessModule != null &&
                    UserAccessModuleSingleton.Instance._objUserAccessModule._IsAutoLoginToUI && !string.IsNullOrEmpty( _sUserName ) )
                {
                    //autologin from ui
                    LoginUser( );
                }
                else
                {
                    //init ui
                    RefreshLoginUi( false , false );
                }
            }
            catch ( Exception objEx )
            {
                ExceptionHelper.ExceptionParser( false , ref objEx );
            }
        }

        void LoginUser( )
        {
            // Always false here. With bIsLogining true, RefreshLoginUi ignores the success flag
            // anyway.
            bool bIsLoginSuccess = false;
            try
            {
                // The mask is shown only when a user name is set, but the login call below runs
                // either way.
                if ( _sUserName != null && _sUserName.Length > 0 )
                {
                    RefreshLoginUi( true , bIsLoginSuccess );
                }
                // The outcome is not checked here; SetLoginResultUI is the public entry that
                // updates the mask and window for a result.
                UserLoginWindow.LoginUser( _bIsRemeberLogin , _bIsAutoLogin , _sUserName , _sPassword );
            }
            catch ( Exception objEx )
            {
                ExceptionHelper.ExceptionParser( false , ref objEx );
            }
        }

        /// <summary>
        /// login result
        /// </summary>
        /// <param name="bIsAutoLogin"></param>
        /// <param name="bIsLoginSuccess"></param>
        public void SetLoginResultUI( bool bIsAutoLogin , bool bIsLoginSuccess )
        {
            try
            {
                // Marshalled to the UI thread so a result can be reported from any thread.
                this.Dispatcher.Invoke( new System.Action( ( ) =>
                {
                    if ( bIsLoginSuccess )
                    {
                        // The close runs on a background task so IntervalCloseWindow's 1.5 s sleep
                        // does not block the UI thread. The mask is not removed on success and
                        // stays until the window closes.
                        System.Threading.Tasks.Task.Factory.StartNew( ( ) =>
                        {
                            IntervalCloseWindow( );
                        } );
                    }
                    else
                    {
                        // On failure the mask is removed with failure code 1, so the user can try
                        // again.
                        RefreshLoginUi( false , bIsLoginSuccess );
                    }
                } ) );
            }
            catch ( Exception objEx )
            {
                ExceptionHelper.ExceptionParser( false , ref objEx );
            }
        }

        /// <summary>
        /// use setting goback to login showing go back to local logining
        /// </summary>
        public void SetJumpFromLocalUI( )
        {
            try
            {
                DialogHelper.RefreshUIVisibility( GobackBtn , false );
            }
            catch ( Exception objEx )
            {
                ExceptionHelper.ExceptionParser( false , ref objEx );
            }
        }

        /// <summary>
        /// autologin
        /// </summary>
        /// <param name="sUserName"></param>
        /// <param name="sPassword"></param>
        public void AutoLogin( string sUserName , string sPassword )
        {
            try
            {
                // Forces both options on and replaces the stored credentials before the controls
                // are updated and the login starts.
                _bIsRemeberLogin = true;
                _bIsAutoLogin = true;
                _sUserName = sUserName;
                _sPassword = sPassword;
                // The controls are updated synchronously so they show the credentials being used.
                // Errors are caught inside the lambda so LoginUser below still runs.
                this.Dispatcher.Invoke( new System.Action( ( ) =>
                {
                    try
                    {
                        RemeberUserChecker.IsChecked = _bIsRemeberLogin;
                        AutoLoginChecker.IsChecked = _bIsAutoLogin;
                        UserNameText.Text = _sUserName;
                        UserPassword.Password = _sPassword;
                    }
                    catch ( Exception objEx )
                    {
                        ExceptionHelper.ExceptionParser( false , ref objEx );
                    }
                } ) );
                LoginUser( );
            }
            catch ( Exception objEx )
            {
                ExceptionHelper.ExceptionParser( false , ref objEx );
            }
        }


        #region event

        /// <summary>
        /// Handles the button and, through SubmitCommandExecuted, the Enter key. It copies the
        /// controls into the fields, rejects an empty or whitespace-only user name before checking
        /// the password, then starts the login.
        /// </summary>
        private void HandleUserLogin( object sender , RoutedEventArgs e )
        {
            try
            {
                //get params
                _bIsRemeberLogin = RemeberUserChecker.IsChecked.GetValueOrDefault( );
                _bIsAutoLogin = AutoLoginChecker.IsChecked.GetValueOrDefault( );
                _sUserName = UserNameText.Text;
                _sPassword = UserPassword.Password;
                // For example, a user name of "   " shows the empty-user notification and no login
                // is attempted; the fields have still been overwritten with the control values.
                if ( StringHelper.IsEmptyOrSpace( ref _sUserName ) )
                {
                    NotificationViewModule.TranslateMsgToNotify( VMSTaskType.DefaultTask , LanguageDefines._objEmptyUser.ToString( ) );
                    return;
                }

                if ( StringHelper.IsEmptyOrSpace( ref _sPassword ) )
                {
                    NotificationViewModule.TranslateMsgToNotify( VMSTaskType.DefaultTask , LanguageDefines._objEmptyPassw.ToString( ) );
                    return;
                }

                //sync handle login cmd
                LoginUser( );
            }
            catch ( Exception objEx )
            {
                ExceptionHelper.ExceptionParser( false , ref objEx );
            }
        }

        /// <summary>
        /// Uses the access module as DataContext when it exists, focuses the user name box, then
        /// runs InitView.
        /// </summary>
        void HandleLoaded( object sender , RoutedEventArgs e )
        {
            try
            {
                if ( UserAccessModuleSingleton.Instance != null && UserAccessModuleSingleton.Instance._objUserAccessModule != null )
                {
                    this.DataContext = UserAccessModuleSingleton.Instance._objUserAccessModule;
                }

                ShowFocusUI( );
                InitView();
            }
            catch ( Exception objEx )
            {
                ExceptionHelper.ExceptionParser( false , ref objEx );
            }
        }

        /// <summary>
        /// Returns the login flow to the step where the login mode is chosen.
        /// </summary>
        private void HandleGobackToLoginSwitch( object sender , RoutedEventArgs e )
        {
            try
            {
                LoginUIModule.SetLoginStep( LoginStep.SwitchLoginMode );
            }
            catch ( Exception objEx )
            {
                ExceptionHelper.ExceptionParser( false , ref objEx );
            }
        }

        /// <summary>
        /// Handles a dependency property change and goes on only when
        /// DialogHelperEx.IsUIChgEnableAbilityToTrue accepts it. The prefill and auto-login steps
        /// run before the NewValue check below.
        /// </summary>
        private void HandleIfShowLogin( object sender , DependencyPropertyChangedEventArgs e )
        {
            try
            {
                if ( !DialogHelperEx.IsUIChgEnableAbilityToTrue( ref e ) )
                {
                    return;
                }
                //load latest account info
                string sLatestLoginedAccount = LocalConfigHelper._LatestCloudLoginedAccount;
                // A remembered database account wins: it fills the user name and password, checks
                // remember and clears auto login. Otherwise the latest cloud account from local
                // config fills only the user name, and only if it is non-empty and
                // CheckIfLatestLoginedAccountExist accepts it.
                if ( UserAccessUniqueModule.GetDbRemeberdLoginInfo( ref _objAccountInfoInDb ) && _objAccountInfoInDb != null )
                {
                    UserNameText.Text = _objAccountInfoInDb.OperateKey;
                    UserPassword.Password = _objAccountInfoInDb.Password;
                    RemeberUserChecker.IsChecked = true;
                    AutoLoginChecker.IsChecked = false;
                }
                else if ( sLatestLoginedAccount != null &&
                    sLatestLoginedAccount.Length > 0 &&
                    UserAccessUniqueModule.CheckIfLatestLoginedAccountExist( sLatestLoginedAccount ) )
                {
                    UserNameText.Text = sLatestLoginedAccount;
                }

                // For auto login, InitView runs first so the mask is attached. AutoLogin then uses
                // the database credentials, but only when a remembered account was loaded.
                if ( UserAccessModuleSingleton.Instance != null && UserAccessModuleSingleton.Instance._objUserAccessModule != null )
                {
                    //autologin
                    if ( UserAccessModuleSingleton.Instance._objUserAccessModule._IsAutoLoginToUI )
                    {
                        InitView();
                        if ( _objAccountInfoInDb != null )
                        {
                            AutoLogin( _objAccountInfoInDb.OperateKey , _objAccountInfoInDb.Password );
                        }
                    }
                }

                // The delayed focus is scheduled only when the new property value is true.
                if ( !( bool ) e.NewValue )
                {
                    return;
                }

                // The delay runs on a background task so it does not block the UI thread.
                System.Threading.Tasks.Task.Factory.StartNew( ( ) =>
                {
                    DelayShowFocusSync( );
                } );
            }
            catch ( Exception objEx )
            {
                ExceptionHelper.ExceptionParser( false , ref objEx );
            }
        }

        /// <summary>
        /// Sleeps 60 ms on a worker thread, then sets focus on the UI thread, so focus is requested
        /// after this change handler has returned.
        /// </summary>
        void DelayShowFocusSync( )
        {
            try
            {
                Thread.Sleep( 60 );
                this.Dispatcher.Invoke( new System.Action( ( ) =>
                {
                    ShowFocusUI( );
                } ) );
            }
            catch ( Exception objEx )
            {
                ExceptionHelper.ExceptionParser( false , ref objEx );
            }
        }

        /// <summary>
        /// show username focus
        /// </summary>
        void ShowFocusUI( )
        {
            try
            {
                // Selecting all text means typing replaces a prefilled user name.
                UserNameText.Focus( );
                UserNameText.SelectAll( );
            }
            catch ( Exception objEx )
            {
                ExceptionHelper.ExceptionParser( false , ref objEx );
            }
        }

        private void HandleSignUp( object sender , RoutedEventArgs e )
        {
            try
            {
                // Opens the registration page in the default browser through the shell, using the
                // cloud host from CloudHostUrlHelper plus this path.
                System.Diagnostics.Process.Start( CloudHostUrlHelper.GetCloudUrlHostForWebBrowser( "/user/register?from=vms" ) );
            }
            catch ( Exception objEx )
            {
                ExceptionHelper.ExceptionParser( false , ref objEx );
            }
        }

        private void HandleFindPass( object sender , RoutedEventArgs e )
        {
            try
            {
                // Opens the password recovery page the same way as HandleSignUp, with a different
                // path.
                System.Diagnostics.Process.Start( CloudHostUrlHelper.GetCloudUrlHostForWebBrowser( "/user/findpass1?from=vms" ) );
            }
            catch ( Exception objEx )
            {
                ExceptionHelper.ExceptionParser( false , ref objEx );
            }
        }
        /// <summary>
        /// press Enter 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SubmitCommandExecuted( object sender , ExecutedRoutedEventArgs e )
        {
            try
            {
                // Pressing Enter goes through the same empty-field checks as the login button.
                HandleUserLogin( sender , e );
            }
            catch ( Exception objEx )
            {
                ExceptionHelper.ExceptionParser( false , ref objEx );
            }
        }

        #endregion
    }
}
