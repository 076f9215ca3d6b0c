using System;
using CynoNia.Defines;
using CynoNia.Model.Wins;
using CynoNia.MVVM;
using EvraVia.Model;
using EvraVia.ViewsModule.DataBaseModule;

namespace EvraVia.ViewsModule.UserLoginModule
{
    /// <summary>
    /// Page of the login window (UserLoginWindow binds to it): the login-mode choice, cloud login,
    /// local login, local sign-up or its confirmation. Also sets which database (local or cloud)
    /// the login goes to.
    /// </summary>
    public class LoginUIModule : IVYBaseMvvmModule
    {
        #region Properties
        private LoginStep _nLoginStep = LoginStep.SwitchLoginMode;
        public LoginStep _LoginStep
        {
            get { return _nLoginStep; }
            set
            {
                _nLoginStep = value;
                OnPropertyChanged("_LoginStep");
                OnPropertyChanged("_IsSwitchLoginModeUI");
                OnPropertyChanged("_IsCloudLoginUI");
                OnPropertyChanged("_IsLocalLoginUI");
                OnPropertyChanged("_IsLocalSignUpUI");
                OnPropertyChanged("_IsLocalSignUpConfirmUI");
            }
        }

        public bool _IsSwitchLoginModeUI { get { return _nLoginStep == LoginStep.SwitchLoginMode; } }
        public bool _IsCloudLoginUI { get { return _nLoginStep == LoginStep.CloudLogin; } }
        public bool _IsLocalLoginUI { get { return _nLoginStep == LoginStep.LocalLogin; } }
        public bool _IsLocalSignUpUI { get { return _nLoginStep == LoginStep.LocalSignUp; } }
        public bool _IsLocalSignUpConfirmUI { get { return _nLoginStep == LoginStep.LocalSignUpConfirm; } }
        #endregion

        #region Methods
        /// <summary>
        /// Shows the page of nLoginStep.
        /// </summary>
        public static void SetLoginStep(LoginStep nLoginStep)
        {
            try
            {
                LoginUIModule objLoginUIModule = LoginUIModuleSingleton.Instance?._objLoginUIModule;
                if (objLoginUIModule != null)
                {
                    objLoginUIModule._LoginStep = nLoginStep;
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// The page shown now.
        /// </summary>
        public static LoginStep GetLoginStep()
        {
            try
            {
                LoginUIModule objLoginUIModule = LoginUIModuleSingleton.Instance?._objLoginUIModule;
                if (objLoginUIModule != null)
                {
                    return objLoginUIModule._LoginStep;
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return LoginStep.SwitchLoginMode;
        }

        /// <summary>
        /// Before a login of nLoginStep's mode: the cloud steps log in against the cloud database,
        /// the local steps against the local one; the mode left is kept as the last one.
        /// </summary>
        public static void SetDbTypeBeforeLoginSwitch(LoginStep nLoginStep)
        {
            try
            {
                DbLoginType nDbLoginType;
                if (nLoginStep > LoginStep.CloudMode_Begin && nLoginStep < LoginStep.CloudMode_End)
                {
                    nDbLoginType = DbLoginType.LOGIN_TYPE_CLOUD;
                }
                else if (nLoginStep > LoginStep.LocalMode_Begin && nLoginStep < LoginStep.LocalMode_End)
                {
                    nDbLoginType = DbLoginType.LOGIN_TYPE_LOCAL;
                }
                else
                {
                    return;
                }
                if (VMSDbManager._nDbLoginMode != nDbLoginType)
                {
                    VMSDbManager._nDbLastLoginMode = VMSDbManager._nDbLoginMode;
                    UserAccessUniqueModule.SetLoginType(nDbLoginType);
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }
        #endregion
    }
}
