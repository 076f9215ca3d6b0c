using CynoNia.Defines;
using CynoNia.MVVM;
using CynoNia.Model.Wins;
using CynoNia.Model.WinApi;
using EvraVia.ViewsModule.WebModule;
using EvraVia.Model;
using EvraVia.Model.Database;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using VMSDatabase.Model.Database;
using EvraVia.ViewsModule.WebModule.CloudBusiness;

namespace EvraVia.ViewsModule.DataBaseModule
{
    /// <summary>
    /// An MVVM module whose property setters raise change notifications. The static API reaches the
    /// live instance only through UserAccessModuleSingleton, so its callers need no reference to
    /// the module.
    /// </summary>
    public class UserAccessUniqueModule : IVYBaseMvvmModule
    {
        /// <summary>
        /// Recomputed by RefreshAccessPrivilege. GetAlreadyLoginedPrivilege reads it, and resets it
        /// to Visitor when the singleton's module is unavailable.
        /// </summary>
        private VMSLoginPrivilege _objVMSAccessPrivilege = VMSLoginPrivilege.Privilege_Visitor;     // default privilege for the VMS user.

        /// <summary>
        /// Set by LockAccount and cleared by LoginOK or UnLockAccount in UpgradeCertification.
        /// While it is true, RefreshAccessPrivilege drops the privilege to Visitor whatever account
        /// is signed in.
        /// </summary>
        private bool _bIsVMSLocked = false;

        /// <summary>
        /// Set by StoreLoginCalledInfoAtSuccess and cleared on LoginFail or Logout.
        /// GetAccountsFromDb re-points it at the reloaded record with the same UniqueKey.
        /// </summary>
        private AccountInfoInDb _objLoginedAccountInfo;                                  // the current login account info
        /// <summary>
        /// Filled by IsAvailableLocalAccountWithPCUid with the last remembered account in list
        /// order, even when its PC id does not match. GetDbRemeberdLoginInfo hands it out only
        /// while _IsRemeberedLoginToUI is also true.
        /// </summary>
        private AccountInfoInDb _objRemeberedAccountInfo;                                // the latest remembered login account info.

        /// <summary>
        /// Written only by GetLoginedCloudAccountInfo, which passes it as the out target of the
        /// cloud query.
        /// </summary>
        private AccountInfoInCloud _objAccountInfoInCloud;                               // the current login account info found in cloud

        /// <summary>
        /// Static cache of the singleton's module, filled by passing it to CheckIfModuleCanAccess.
        /// IsAvailableLocalAccountWithPCUid, WriteCreateOrDelAccountLog, GetLoginedCloudAccountInfo
        /// and LogoutCertification use it without refreshing it, so an earlier access check must
        /// already have set it.
        /// </summary>
        private static UserAccessUniqueModule _objUserAccessUniqueModule = null;

        public const bool _IsNeedLogin = true;

        /// <summary>
        /// Replaced on every GetAccountsFromDb reload. Most lookups take the first match in list
        /// order; the remembered-account scan keeps the last.
        /// </summary>
        private List<AccountInfoInDb> _listAccountInfoInDb;
        /// <summary>
        /// Starts true until the first GetAccountsFromDb reload sets it from the list size. Setting
        /// _IsLogined to true also forces it true.
        /// </summary>
        private bool _bHasAccountFromDb = true;
        public bool _HasAccountFromDb { get { return _bHasAccountFromDb; } set {
                try
                {
                    _bHasAccountFromDb = value;
                    // The field is assigned before the notification, so a throwing handler still
                    // leaves the new value stored. The exception goes to
                    // ExceptionHelper.ExceptionParser instead of propagating out of the setter.
                    this.OnPropertyChanged("_HasAccountFromDb");
                }
                catch (Exception exc)
                {
                    ExceptionHelper.ExceptionParser(false, ref exc, true);
                } } }

        private DbLoginType _nLoginType = DbLoginType.LOGIN_TYPE_LOCAL;
        public DbLoginType _LoginType { 
            get { return _nLoginType;} set {
                try
                {
                    _nLoginType = value;
                    // VMSDbManager._nDbLoginMode is what the rest of this class reads to choose
                    // local or cloud behaviour (RefreshDbRemeberedInfos,
                    // StoreLastLoginedAccountToFile, LogoutCertification,
                    // StoreLoginCalledInfoAtSuccess), so the property and that static must stay in
                    // step.
                    VMSDbManager._nDbLoginMode = _nLoginType;
                    // Any assignment turns automatic sign-in off in the UI, even one that repeats
                    // the current mode; the remembered flag is left as it is.
                    this._IsAutoLoginToUI = false;
                    this.OnPropertyChanged("_LoginType");
                }
                catch (Exception exc)
                {
                    ExceptionHelper.ExceptionParser(false, ref exc, true);
                }
            }
        }

        /// <summary>
        /// Static entry point for code without the instance. It does nothing when the singleton or
        /// its module does not exist yet.
        /// </summary>
        public static void SetLoginType(DbLoginType nLoginType)
        {
            try
            {
                if (UserAccessModuleSingleton.Instance == null || UserAccessModuleSingleton.Instance._objUserAccessModule == null)
                    return;
                UserAccessModuleSingleton.Instance._objUserAccessModule._LoginType = nLoginType;
            }
            catch (Exception exc)
            {
                ExceptionHelper.ExceptionParser(false, ref exc, true);
            }
        }

        /// <summary>
        /// Falls back to LOGIN_TYPE_LOCAL when the module is unavailable, so callers get a usable
        /// mode instead of an error.
        /// </summary>
        public static DbLoginType GetLoginType()
        {
            DbLoginType retDbLoginType = DbLoginType.LOGIN_TYPE_LOCAL;
            try
            {
                if (UserAccessModuleSingleton.Instance == null || UserAccessModuleSingleton.Instance._objUserAccessModule == null)
                    return retDbLoginType;
                retDbLoginType = UserAccessModuleSingleton.Instance._objUserAccessModule._LoginType;
            }
            catch (Exception exc)
            {
                ExceptionHelper.ExceptionParser(false, ref exc, true);
            }
            return (retDbLoginType);
        }

        private bool _bIsLogined = false;
        public bool _IsLogined
        {
            get { return _bIsLogined; }
            set
            {
                try
                {
                    // A signed-in session always counts as having stored accounts, so setting this
                    // true also raises _HasAccountFromDb. Setting it false leaves that flag alone.
                    if (value == true)
                    {
                        _HasAccountFromDb = true;
                    }

                    _bIsLogined = value;
                    this.OnPropertyChanged("_IsLogined");
                }
                catch (Exception exc)
                {
                    ExceptionHelper.ExceptionParser(false, ref exc, true);
                }
            }
        }

        private bool _bIsAdminLogined = false;
        public bool _IsAdminLogined
        {
            get { return _bIsAdminLogined; }
            set
            {
                try
                {
                    // The value is pushed to the main window and task bar modules before the local
                    // field is set. If CheckMainModuleCanProceed fails, the setter returns and
                    // both the field and its notification are left unchanged.
                    MainWindowModule objMainWindowModule = null;
                    if (MainWindowModule.CheckMainModuleCanProceed(out objMainWindowModule) == false)
                        return;

                    if (objMainWindowModule != null)
                    {
                        if (objMainWindowModule._IsAdminLogined != value)
                            objMainWindowModule._IsAdminLogined = value;
                    }
                    
                    // The task bar module is optional and is updated only when its singleton and
                    // module both exist; each target is assigned only when its value differs.
                    if (TaskBarModule.TaskBarViewModuleSingleton.Instance != null && TaskBarModule.TaskBarViewModuleSingleton.Instance._objTaskBarViewModule != null)
                    {
                        if (TaskBarModule.TaskBarViewModuleSingleton.Instance._objTaskBarViewModule._IsAdminLogined != value)
                            TaskBarModule.TaskBarViewModuleSingleton.Instance._objTaskBarViewModule._IsAdminLogined = value;
                    }

                    _bIsAdminLogined = value;
                this.OnPropertyChanged("_IsAdminLogined");
                }
                catch (Exception exc)
                {
                    ExceptionHelper.ExceptionParser(false, ref exc, true);
                }
            }
        }

        // this property for This property for the message box that shows when auto login check box is clicked for the first time.
        private bool _bIsAutoLoginToUI = false;                                                         
        /// <summary>
        /// Automatic sign-in implies remembered sign-in. Setting this true also sets
        /// _IsRemeberedLoginToUI, and clearing that property clears this one, so the UI never shows
        /// auto-login without remember.
        /// </summary>
        public bool _IsAutoLoginToUI
        {
            get { return _bIsAutoLoginToUI; }
            set
            {
                try
                {
                    if (value == true)
                    {
                        // Setting the remembered flag to true does not call back here, because
                        // that setter cascades only on false. The pair cannot recurse.
                        _IsRemeberedLoginToUI = true;
                    }
                    _bIsAutoLoginToUI = value;
                    this.OnPropertyChanged("_IsAutoLoginToUI");
                }
                catch (Exception exc)
                {
                    ExceptionHelper.ExceptionParser(false, ref exc, true);
                }
            }
        }

        private bool _bIsRemeberedLoginToUI = false;
        public bool _IsRemeberedLoginToUI
        {
            get { return _bIsRemeberedLoginToUI; }
            set
            {
                try
                {
                    // Forgetting the account cancels automatic sign-in. The call writes false,
                    // which does not cascade back, so the chain ends after one step.
                    if (value == false)
                    {
                        _IsAutoLoginToUI = false;
                    }
                    _bIsRemeberedLoginToUI = value;
                    this.OnPropertyChanged("_IsRemeberedLoginToUI");
                }
                catch (Exception exc)
                {
                    ExceptionHelper.ExceptionParser(false, ref exc, true);
                }
            }
        }

        private LocalLanguage _objLocalLanguage;
        public LocalLanguage _LocalLanguage
        {
            get 
            {
                try
                {
                    // Language_None means the language is not resolved yet. The first read
                    // translates the saved language from LocalConfigHelper into a LocalLanguage
                    // and caches it without raising a notification. If the translation throws, the
                    // field keeps Language_None and the next read tries again.
                    if (this._objLocalLanguage == LocalLanguage.Language_None)
                    {
                        LocalLanguage objLocalLanguageType;
                        LocalizationHelper.TranslateLanFileTypeToLanType(LocalConfigHelper._SavedLanguage, out objLocalLanguageType);
                        this._objLocalLanguage = objLocalLanguageType;
                    }
                }
                catch (Exception exc)
                {
                    ExceptionHelper.ExceptionParser(false, ref exc, true);
                }
                return _objLocalLanguage; 
            }
            set
            {
                try
                {
                    _objLocalLanguage = value;
                    this.OnPropertyChanged("_LocalLanguage");
                }
                catch (Exception exc)
                {
                    ExceptionHelper.ExceptionParser(false, ref exc, true);
                }
            }
        }

        public static void SetLocalLanguageType(string sLanAboutToSet)
        {
            try
            {
                if (UserAccessModuleSingleton.Instance == null || UserAccessModuleSingleton.Instance._objUserAccessModule == null)
                    return;

                UserAccessUniqueModule objUserAccessUniqueModule = UserAccessModuleSingleton.Instance._objUserAccessModule;

                LocalLanguage objLanAboutToSet;
                // The incoming value uses the same file-type form as
                // LocalConfigHelper._SavedLanguage and is converted before comparing.
                LocalizationHelper.TranslateLanFileTypeToLanType(sLanAboutToSet, out objLanAboutToSet);

                // The comparison goes through the property, which may first resolve the saved
                // language. The setter runs only on a real change, so bindings are not notified
                // for a repeat.
                if (objLanAboutToSet != objUserAccessUniqueModule._LocalLanguage)
                {
                    objUserAccessUniqueModule._LocalLanguage = objLanAboutToSet;
                }
            }
            catch (Exception exc)
            {
                ExceptionHelper.ExceptionParser(false, ref exc, true);
            }
        }
        #region public function
        /// <summary>
        /// Copies the singleton's module into the ref argument and returns true when it exists; on
        /// false the argument keeps its old value. Callers pass the static
        /// _objUserAccessUniqueModule, so each successful call also refreshes that cache.
        /// </summary>
        private static bool CheckIfModuleCanAccess(ref UserAccessUniqueModule objUserAccessUniqueModule)
        {
            bool bCanContinueToProc = false;
            try
            {
                if (UserAccessModuleSingleton.Instance == null || UserAccessModuleSingleton.Instance._objUserAccessModule == null)
                    return bCanContinueToProc;
                bCanContinueToProc = true;
                objUserAccessUniqueModule = UserAccessModuleSingleton.Instance._objUserAccessModule;
            }
            catch (Exception exc)
            {
                ExceptionHelper.ExceptionParser(false, ref exc, true);
            }
            return bCanContinueToProc;
        }

        public static bool CheckIfVMSStoredAccount()
        {
            bool bHasAccountFromDb = false;
            try
            {
                // When the cache is already set, the singleton check is skipped and the cached
                // instance is reused. Only an empty cache goes through CheckIfModuleCanAccess.
                if (_objUserAccessUniqueModule == null && CheckIfModuleCanAccess(ref _objUserAccessUniqueModule) == false)
                    return bHasAccountFromDb;

                // Reloads the accounts from the database on every call, so each caller searches
                // current data. The result is whether that reload found at least one account.
                _objUserAccessUniqueModule.GetAccountsFromDb();
                bHasAccountFromDb = _objUserAccessUniqueModule._HasAccountFromDb;
            }
            catch (Exception exc)
            {
                ExceptionHelper.ExceptionParser(false, ref exc, true);
            }
            return bHasAccountFromDb;
        }

        /// <summary>
        /// Holds the last id read by GetPCUid. It starts empty and keeps its previous value if a
        /// read throws.
        /// </summary>
        private static string _sPCUid = string.Empty;
        /// <summary>
        /// Reads the Windows machine UUID into _sPCUid. It runs before each PC id comparison and
        /// before the id is stamped on an account at sign-in.
        /// </summary>
        private static void GetPCUid()
        {
            try
            {
                _sPCUid = WindowInfos.GetWinPCUuid();
            }
            catch (Exception exc)
            {
                ExceptionHelper.ExceptionParser(false, ref exc, true);
            }
        }

        /// <summary>
        /// Raised in cloud mode by RefreshDbRemeberedInfos when no local account is marked
        /// IsRememberLogin.
        /// </summary>
        private static bool _bCannotLoadDeviceFromLocalToCloud = false;
        /// <summary>
        /// Becomes true once either flag is raised: some account had a missing or different PC id,
        /// or in cloud mode no local account is remembered. Nothing in this class clears either
        /// flag, so the answer stays true for the rest of the process.
        /// </summary>
        public static bool CannotLoadDeviceFromLocalToCloud()
        {
            return (_bHasTriggerNotEqualPCUidAuthPrivilege || _bCannotLoadDeviceFromLocalToCloud);
        }

        /// <summary>
        /// Raised by IsAvailableLocalAccountWithPCUid for any account, remembered or not, whose PC
        /// id is missing or different.
        /// </summary>
        private static bool _bHasTriggerNotEqualPCUidAuthPrivilege = false;
        /// <summary>
        /// Walks the list; with bIsAccountAboutToLogin true it builds the remembered and automatic
        /// sign-in state from each IsRememberLogin account. With false it only records PC id
        /// mismatches and whether any account is remembered. A later remembered account overwrites
        /// what an earlier one set, so the last in list order wins. It returns bIsCheckSuccess,
        /// true once any account has IsRememberLogin whatever its PC id; a throwing account is
        /// skipped silently.
        /// </summary>
        private static bool IsAvailableLocalAccountWithPCUid(bool bIsAccountAboutToLogin,
            ref bool bCanAutoLogin, ref bool bIsCheckSuccess, ref List<AccountInfoInDb> listAccountInfoInDb)
        {
            try
            {
                GetPCUid();
                bool bNeedRemeberAccount = false;
                foreach (AccountInfoInDb objAccountInfoInDb in listAccountInfoInDb)
                {
                    try
                    {
                        bNeedRemeberAccount = (bIsAccountAboutToLogin && objAccountInfoInDb.IsRememberLogin);

                        string sUidInDb = objAccountInfoInDb.PCUid;
                        // A mismatch is an empty stored id, or a non-empty current id that
                        // differs. Example: stored empty is a mismatch; stored A and current B is
                        // a mismatch; stored A with an empty current id counts as a match, because
                        // the inequality test needs a current id.
                        if (StringHelper.IsEmpty(ref sUidInDb) || (_sPCUid != null && _sPCUid.Length > 0 && _sPCUid.Equals(objAccountInfoInDb.PCUid) == false))
                        {
                            _bHasTriggerNotEqualPCUidAuthPrivilege = true;

                            if (bNeedRemeberAccount)
                            {
                                // On a mismatch a remembered account is not offered: both UI flags
                                // are cleared and bCanAutoLogin comes back false.
                                _objUserAccessUniqueModule._IsRemeberedLoginToUI = false;
                                bool bTmpAutoLogin = _objUserAccessUniqueModule._IsAutoLoginToUI = false;
                                bCanAutoLogin = bTmpAutoLogin;
                            }
                        }
                        else
                        {
                            if (bNeedRemeberAccount)
                            {
                                _objUserAccessUniqueModule._IsRemeberedLoginToUI = true;
                                // On a match the UI shows the account as remembered and takes
                                // automatic sign-in from its stored IsAutoLogin. The chained
                                // assignment yields that same value for bCanAutoLogin.
                                bool bTmpAutoLogin = _objUserAccessUniqueModule._IsAutoLoginToUI = objAccountInfoInDb.IsAutoLogin;
                                bCanAutoLogin = bTmpAutoLogin;
                            }
                        }
                        // Success depends only on the IsRememberLogin mark, not on the PC id
                        // result, so a remembered account on another machine still counts as
                        // existing.
                        if (bIsCheckSuccess == false && objAccountInfoInDb.IsRememberLogin == true)
                        {
                            bIsCheckSuccess = true;
                        }
                        if (bNeedRemeberAccount)
                        {
                            // Stored even after a mismatch. GetDbRemeberdLoginInfo checks
                            // _IsRemeberedLoginToUI before handing it out.
                            _objUserAccessUniqueModule._objRemeberedAccountInfo = objAccountInfoInDb;
                        }
                    }
                    catch (Exception){}
                }
                return (bIsCheckSuccess);            
            }
            catch (Exception exc)
            {
                ExceptionHelper.ExceptionParser(false, ref exc, true);
            }
            return false;
        }

        private static bool IsAvailableAccountWithPCUid(ref bool bCanAutoLogin, ref bool bIsCheckSuccess)
        {
            try
            {
                // With no accounts loaded, nothing is reset and the incoming flag is returned
                // unchanged.
                if (_objUserAccessUniqueModule._listAccountInfoInDb == null || _objUserAccessUniqueModule._listAccountInfoInDb.Count <= 0)
                    return bIsCheckSuccess;

                // Both UI flags are cleared first, so a scan that finds no usable remembered
                // account leaves them off instead of keeping the previous state.
                _objUserAccessUniqueModule._IsRemeberedLoginToUI = false;
                _objUserAccessUniqueModule._IsAutoLoginToUI = false;
                // The outcome reaches the caller only through the ref flags;
                // RefreshDbRemeberedInfos ignores this method's return value.
                IsAvailableLocalAccountWithPCUid(true, ref bCanAutoLogin, ref bIsCheckSuccess, ref _objUserAccessUniqueModule._listAccountInfoInDb);

            }
            catch (Exception exc)
            {
                ExceptionHelper.ExceptionParser(false, ref exc, true);
            }
            return false;
        }

        /// <summary>
        /// Reloads the accounts and rebuilds the remembered and automatic sign-in state. It returns
        /// whether any loaded account is marked remembered. bCanAutoLogin is set from the last
        /// remembered account; when no account is remembered it keeps the caller's value.
        /// </summary>
        public static bool RefreshDbRemeberedInfos(ref bool bCanAutoLogin)
        {
            bool bIsRememberedInfosExist = false;
            try
            {
                if (CheckIfModuleCanAccess(ref _objUserAccessUniqueModule) == false)
                    return bIsRememberedInfosExist;

                if (CheckIfVMSStoredAccount() == false)
                    return bIsRememberedInfosExist;

                IsAvailableAccountWithPCUid(ref bCanAutoLogin, ref bIsRememberedInfosExist);

                // In cloud mode the local account table is scanned separately with
                // bIsAccountAboutToLogin false, so the UI state built above is untouched. That
                // scan can still raise the PC id mismatch flag. If no local account is remembered,
                // _bCannotLoadDeviceFromLocalToCloud is raised for good.
                if (VMSDbManager._nDbLoginMode == DbLoginType.LOGIN_TYPE_CLOUD)
                {
                    List<AccountInfoInDb> listLocalAccountInfoInDb = AccountDatabaseManager.GetLocalAccountsOrderbyName();
                    bool bCanAutoLoginUseLocalDbMode = false;
                    bool bIsCheckSuccessUseLocalDbMode = false;
                    IsAvailableLocalAccountWithPCUid(false, ref bCanAutoLoginUseLocalDbMode, ref bIsCheckSuccessUseLocalDbMode, ref listLocalAccountInfoInDb);
                    if (bIsCheckSuccessUseLocalDbMode == false)
                    {
                        _bCannotLoadDeviceFromLocalToCloud = true;
                    }
                }

            }
            catch (Exception exc)
            {
                ExceptionHelper.ExceptionParser(false, ref exc, true);
            }
            return bIsRememberedInfosExist;
        }

        public static bool CheckIfLatestLoginedAccountExist(string sLatestLoginedAccount)
        {
            try
            {
                // An empty name is rejected before the module or database is touched.
                if (StringHelper.IsEmpty(ref sLatestLoginedAccount))
                    return false;
                
                bool bCheckOperateKeyNotUniqueKey = true;
                AccountInfoInDb objDstAccountInfo;
                // Matches on OperateKey, the name the user types, not on UniqueKey.
                return CheckAccountIfExist(sLatestLoginedAccount, bCheckOperateKeyNotUniqueKey, out objDstAccountInfo);
            }
            catch (Exception exc)
            {
                ExceptionHelper.ExceptionParser(false, ref exc, true);
            }
            return false;
        }

        /// <summary>
        /// Returns the remembered account only when the refresh found one and the last remembered
        /// account passed the PC id check, which leaves _IsRemeberedLoginToUI true. Otherwise
        /// objAccountInfoInDb keeps the caller's value.
        /// </summary>
        public static bool GetDbRemeberdLoginInfo(ref AccountInfoInDb objAccountInfoInDb)
        {
            try
            {
                if (CheckIfModuleCanAccess(ref _objUserAccessUniqueModule) == false)
                    return false;
                
                bool bCanAutoLogin = false;
                if (RefreshDbRemeberedInfos(ref bCanAutoLogin) == false)
                    return false;
                if (_objUserAccessUniqueModule._IsRemeberedLoginToUI && _objUserAccessUniqueModule._objRemeberedAccountInfo != null)
                {
                    objAccountInfoInDb = _objUserAccessUniqueModule._objRemeberedAccountInfo;
                    return true;
                }
            }
            catch (Exception exc)
            {
                ExceptionHelper.ExceptionParser(false, ref exc, true);
            }
            return false;
        }

        /// <summary>
        /// Fills the caller's collection with every loaded account after setting PrivilegeName to
        /// the LanguageDefines label for its privilege. The collection is cleared only after the
        /// module check and the reload succeed, so on those failures it keeps its old items. A
        /// privilege outside the four known values keeps its previous PrivilegeName. An account
        /// that throws is skipped. Returns true once at least one account has been added.
        /// </summary>
        public static bool GetDbAllAcountInfos(ref ObservableCollection<AccountInfoInDb> dicAccountInfoInDb)
        {
            bool bHasAccountExitedInDb = false;
            try
            {
                if (CheckIfModuleCanAccess(ref _objUserAccessUniqueModule) == false)
                    return bHasAccountExitedInDb;

                if (CheckIfVMSStoredAccount() == false)
                    return bHasAccountExitedInDb;
                
                dicAccountInfoInDb.Clear();
                foreach (AccountInfoInDb objAccountInfoInDb in _objUserAccessUniqueModule._listAccountInfoInDb)
                {
                    try
                    {
                        switch ((VMSLoginPrivilege)objAccountInfoInDb.Privilege)
                        {
                            case VMSLoginPrivilege.Privilege_Admin:
                                objAccountInfoInDb.PrivilegeName = LanguageDefines._objAdmin.ToString();
                                break;
                            case VMSLoginPrivilege.Privilege_Operator:
                                objAccountInfoInDb.PrivilegeName = LanguageDefines._objOperator.ToString();
                                break;
                            case VMSLoginPrivilege.Privilege_Visitor:
                                objAccountInfoInDb.PrivilegeName = LanguageDefines._objVisitor.ToString();
                                break;
                            case VMSLoginPrivilege.Privilege_Tourist:
                                objAccountInfoInDb.PrivilegeName = LanguageDefines._objTourist.ToString();
                                break;
                        }

                        dicAccountInfoInDb.Add(objAccountInfoInDb);
                        if (bHasAccountExitedInDb == false)
                        {
                            bHasAccountExitedInDb = true;
                        }
                    }
                    catch (Exception exc)
                    {
                        ExceptionHelper.ExceptionParser(false, ref exc, true);
                        continue;
                    }
                }

            }
            catch (Exception exc)
            {
                ExceptionHelper.ExceptionParser(false, ref exc, true);
            }
            return bHasAccountExitedInDb;
        }

        /// <summary>
        /// Reloads the accounts, then returns the first whose OperateKey (flag true) or UniqueKey
        /// (flag false) matches through StringHelper.Compare with its third argument true.
        /// objDstAccountInfo stays null whenever false is returned.
        /// </summary>
        public static bool CheckAccountIfExist(string sAccountKey, bool bIsCheckOperateKeyNotUniqueKey, out AccountInfoInDb objDstAccountInfo)
        {
            bool bIsExisted = false;
            objDstAccountInfo = null;
            try
            {
                if (CheckIfModuleCanAccess(ref _objUserAccessUniqueModule) == false)
                    return bIsExisted;

                if (CheckIfVMSStoredAccount() == false)
                    return bIsExisted;

                foreach (AccountInfoInDb objAccountInfoInDb in _objUserAccessUniqueModule._listAccountInfoInDb)
                {
                    if (bIsCheckOperateKeyNotUniqueKey)
                    {
                        if (StringHelper.Compare(objAccountInfoInDb.OperateKey, sAccountKey, true))
                        {
                            objDstAccountInfo = objAccountInfoInDb;
                            bIsExisted = true;
                            break;
                        }
                    }
                    else
                    {
                        if (StringHelper.Compare(objAccountInfoInDb.UniqueKey, sAccountKey, true))
                        {
                            objDstAccountInfo = objAccountInfoInDb;
                            bIsExisted = true;
                            break;
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                ExceptionHelper.ExceptionParser(false, ref exc, true);
            }
            return bIsExisted;
        }

        /// <summary>
        /// Derives the effective privilege: Visitor while locked or with no signed-in account,
        /// otherwise the account's stored Privilege cast to VMSLoginPrivilege. It then pushes the
        /// value to the UI. Example: an Admin who locks the session shows as Visitor until LoginOK
        /// or UnLockAccount clears the lock.
        /// </summary>
        private void RefreshAccessPrivilege()
        {
            try
            {
                if (this._bIsVMSLocked == true)
                {
                    _objVMSAccessPrivilege = VMSLoginPrivilege.Privilege_Visitor;
                }
                else
                {
                    if(this._objLoginedAccountInfo == null)
                        _objVMSAccessPrivilege = VMSLoginPrivilege.Privilege_Visitor;
                    else
                        _objVMSAccessPrivilege = (VMSLoginPrivilege)this._objLoginedAccountInfo.Privilege;
                }

                this.RefreshVMSPrivilegeUI();

            }
            catch (Exception exc)
            {
                ExceptionHelper.ExceptionParser(false, ref exc, true);
            }
        }

        /// <summary>
        /// Propagates _objVMSAccessPrivilege to the live window manager and the main window, and
        /// keeps _IsAdminLogined equal to "privilege is Admin". It also tells MainWindowModule
        /// whether an admin is available and refreshes the device tiles. It returns early if the
        /// main module cannot proceed.
        /// </summary>
        private void RefreshVMSPrivilegeUI()
        {
            try
            {
                MainWindowModule objMainWindowModule = null;
                if (MainWindowModule.CheckMainModuleCanProceed(out objMainWindowModule) == false)
                    return;

                if (CyvaRia.StreamPlayer.LiveWndHelper.LiveWndManager._VMSLoginPrivilege != _objVMSAccessPrivilege)
                    CyvaRia.StreamPlayer.LiveWndHelper.LiveWndManager._VMSLoginPrivilege = _objVMSAccessPrivilege;

                if(objMainWindowModule._VMSLoginPrivilege != _objVMSAccessPrivilege)
                    objMainWindowModule._VMSLoginPrivilege = _objVMSAccessPrivilege;

                UserAccessUniqueModule objUserAccessUniqueModule = UserAccessModuleSingleton.Instance._objUserAccessModule;
                // Assigning _IsAdminLogined runs its setter, which also updates the main window
                // and task bar modules; the comparison skips the call when the flag already
                // matches.
                if ((int)_objVMSAccessPrivilege == (int)VMSLoginPrivilege.Privilege_Admin)
                {
                    if (objUserAccessUniqueModule._IsAdminLogined == false)
                    {
                        objUserAccessUniqueModule._IsAdminLogined = true;
                    }
                }
                else
                {
                    if (objUserAccessUniqueModule._IsAdminLogined == true)
                    {
                        objUserAccessUniqueModule._IsAdminLogined = false;
                    }
                }

                if ((int)_objVMSAccessPrivilege == (int)VMSLoginPrivilege.Privilege_Admin)
                    MainWindowModule.SetIfAdminAccountAvailable(true);
                else
                    MainWindowModule.SetIfAdminAccountAvailable(false);

                // The device tiles show the actions the privilege now allows.
                DeviceUIModule.LiveDevListModule.RefreshPrivilegeChgDevUI();
            }
            catch (Exception exc)
            {
                ExceptionHelper.ExceptionParser(false, ref exc, true);
            }
        }

        /// <summary>
        /// Reads the privilege through GetAlreadyLoginedPrivilege and answers whether it is Admin;
        /// the difference flag it returns is ignored.
        /// </summary>
        public static bool GetIfAdminAlreadyLogined()
        {
            try
            {
                VMSLoginPrivilege objVMSAccessPrivilege = VMSLoginPrivilege.Privilege_Visitor;
                bool bIsDifferentPrivilege;
                GetAlreadyLoginedPrivilege(ref objVMSAccessPrivilege, out bIsDifferentPrivilege);

                if (objVMSAccessPrivilege == VMSLoginPrivilege.Privilege_Admin)
                    return true;
            }
            catch (Exception exc)
            {
                ExceptionHelper.ExceptionParser(false, ref exc, true);
            }
            return false;
        }

        /// <summary>
        /// Compares the caller's privilege with the module's current one, sets
        /// bIsDifferentPrivilege on a mismatch, then overwrites the ref with the current value.
        /// Example: the caller passes Admin while the module holds Operator, so the flag is true
        /// and the ref becomes Operator. When the singleton's module is unavailable, the cached
        /// instance's privilege is first set to Visitor.
        /// </summary>
        public static void GetAlreadyLoginedPrivilege(ref VMSLoginPrivilege objVMSAccessPrivilege, out bool bIsDifferentPrivilege)
        {
            bIsDifferentPrivilege = false;
            try
            {
                if (CheckIfModuleCanAccess(ref _objUserAccessUniqueModule) == false)
                    _objUserAccessUniqueModule._objVMSAccessPrivilege = VMSLoginPrivilege.Privilege_Visitor;

                if (objVMSAccessPrivilege != _objUserAccessUniqueModule._objVMSAccessPrivilege)
                    bIsDifferentPrivilege = true;

                objVMSAccessPrivilege = _objUserAccessUniqueModule._objVMSAccessPrivilege;
            }
            catch (Exception exc)
            {
                ExceptionHelper.ExceptionParser(false, ref exc, true);
            }
        }

        /// <summary>
        /// Overload that returns the signed-in account's UniqueKey and OperateKey. Both stay empty
        /// when nobody is signed in.
        /// </summary>
        public static bool GetAlreadyLoginedAccount(out string sAccountUniqueKey, out string sAccountOperateKey, out bool bHasAccountFromDb)
        {
            bool bIsLogined = false;
            bHasAccountFromDb = false;
            sAccountUniqueKey = string.Empty;
            sAccountOperateKey = string.Empty;
            try
            {
                AccountInfoInDb objLoginedAccountInfo = null;
                bIsLogined = GetAlreadyLoginedAccount(ref objLoginedAccountInfo, out bHasAccountFromDb);
                if (bIsLogined == false)
                    return bIsLogined;

                sAccountUniqueKey = objLoginedAccountInfo.UniqueKey;
                sAccountOperateKey = objLoginedAccountInfo.OperateKey;
            }
            catch (Exception exc)
            {
                ExceptionHelper.ExceptionParser(false, ref exc, true);
            }
            return bIsLogined;
        }

        /// <summary>
        /// Reports the sign-in flag and the stored-accounts flag from the module's fields without
        /// reloading the database. The account is copied into the ref only when the flag is set and
        /// an account object is held; otherwise the ref keeps its old value.
        /// </summary>
        public static bool GetAlreadyLoginedAccount(ref AccountInfoInDb objLoginedAccountInfo, out bool bHasAccountFromDb)
        {
            bHasAccountFromDb = false;
            try
            {
                if (CheckIfModuleCanAccess(ref _objUserAccessUniqueModule) == false)
                    return false;

                bHasAccountFromDb = _objUserAccessUniqueModule._bHasAccountFromDb;

                if (_objUserAccessUniqueModule._bIsLogined && _objUserAccessUniqueModule._objLoginedAccountInfo != null)
                {
                    objLoginedAccountInfo = _objUserAccessUniqueModule._objLoginedAccountInfo;
                }
                return _objUserAccessUniqueModule._bIsLogined;
            }
            catch (Exception exc)
            {
                ExceptionHelper.ExceptionParser(false, ref exc, true);
            }
            return false;
        }

        /// <summary>
        /// Queries the cloud for the signed-in account and keeps the result in
        /// _objAccountInfoInCloud, returning it with the cloud status code and message. It does not
        /// refresh the static cache, so an earlier call must already have set
        /// _objUserAccessUniqueModule.
        /// </summary>
        public static void GetLoginedCloudAccountInfo(out AccountInfoInCloud objAccountInfoInCloud, out int nResult, out string sErrorMsg)
        {
            objAccountInfoInCloud = null;
            nResult = 0;
            sErrorMsg = string.Empty;
            try
            {
                CloudAccountBusiness.QueryAccountInfo(out _objUserAccessUniqueModule._objAccountInfoInCloud, out nResult, out sErrorMsg);
                objAccountInfoInCloud = _objUserAccessUniqueModule._objAccountInfoInCloud;
            }
            catch(Exception exc)
            {
                ExceptionHelper.ExceptionParser(false, ref exc, true);
            }
        }

        /// <summary>
        /// Reloads the list and sets _HasAccountFromDb from whether it holds any record. With an
        /// account signed in, _objLoginedAccountInfo is re-pointed at the reloaded entry with the
        /// same UniqueKey, compared with ordinal string.Equals. That keeps the session's account
        /// the same object the list holds. With no match, the old object is kept.
        /// </summary>
        private void GetAccountsFromDb()
        {
            try
            {
                _listAccountInfoInDb = AccountDatabaseManager.GetAccountsOrderbyName();
                if (_listAccountInfoInDb == null || _listAccountInfoInDb.Count <= 0)
                {
                    _HasAccountFromDb = false;
                    return;
                }

                _HasAccountFromDb = true;
                if (_objLoginedAccountInfo == null)
                    return;

                string sLoginedUniqueKey = _objLoginedAccountInfo.UniqueKey;
                if (StringHelper.IsEmpty(ref sLoginedUniqueKey))
                    return;

                foreach (AccountInfoInDb objAccountInfoInDb in _listAccountInfoInDb)
                {
                    if (_objLoginedAccountInfo.UniqueKey.Equals(objAccountInfoInDb.UniqueKey) == true)
                    {
                        _objLoginedAccountInfo = objAccountInfoInDb;
                        break;
                    }
                }
            }
            catch (Exception exc)
            {
                ExceptionHelper.ExceptionParser(false, ref exc, true);
            }

        }

        /// <summary>
        /// Sets IsEnable on the first Admin account in list order and saves it. It returns false
        /// only when the module is unavailable or no accounts are stored, and true even when no
        /// Admin account is found.
        /// </summary>
        public static bool SetIfVMSNeedLogin(bool bIsEnableAccountToAccessVMS)
        {
            try
            {
                if (CheckIfModuleCanAccess(ref _objUserAccessUniqueModule) == false)
                    return false;

                if (CheckIfVMSStoredAccount() == false)
                    return false;
                
                if (_objUserAccessUniqueModule._listAccountInfoInDb == null || _objUserAccessUniqueModule._listAccountInfoInDb.Count <= 0)
                    return false;

                foreach (AccountInfoInDb objAccountInfoInDb in _objUserAccessUniqueModule._listAccountInfoInDb)
                {
                    if (objAccountInfoInDb.Privilege == (int)VMSLoginPrivilege.Privilege_Admin)
                    {
                        objAccountInfoInDb.IsEnable = bIsEnableAccountToAccessVMS;
                        AccountInfoInDb objAccountAboutToUpdate = objAccountInfoInDb;
                        AccountDatabaseManager.InsertNUpdateAccountRecords(ref objAccountAboutToUpdate);
                        break;
                    }
                }
            }
            catch (Exception exc)
            {
                ExceptionHelper.ExceptionParser(false, ref exc, true);
            }
            return true;
        }

        /// <summary>
        /// Shared save step for sign-in, logout, lock, unlock and password change. The try part
        /// saves the account: LoginOK goes through StoreLoginCalledInfoAtSuccess, other types write
        /// the record directly, and the list is reloaded. The finally part runs even after an early
        /// return, such as an unavailable main module or an unknown UniqueKey. It updates the
        /// session and lock flags, recomputes the privilege, updates the failure counter for
        /// LoginOK and LoginFail, and writes a log entry. Returns true only when the save finished.
        /// </summary>
        private static bool UpgradeCertification(ref AccountInfoInDb objAccountForUpgrade, VMSLogContentType nUpdateType)
        {
            bool bIsStoreAccountSuccess = false;
            MainWindowModule objMainWindowModule = null;
            try
            {
                if (MainWindowModule.CheckMainModuleCanProceed(out objMainWindowModule) == false)
                    return bIsStoreAccountSuccess;
                
                bool bCheckOperateKeyNotUniqueKey = false;
                AccountInfoInDb objDstAccountInfo = null;
                // The account must already exist under its UniqueKey. This step never creates
                // accounts; an unknown key skips the save but not the finally part.
                if (CheckAccountIfExist(objAccountForUpgrade.UniqueKey, bCheckOperateKeyNotUniqueKey, out objDstAccountInfo) == false)
                {
                    return bIsStoreAccountSuccess;
                }

                if (nUpdateType == VMSLogContentType.LoginOK)
                {
                    _objUserAccessUniqueModule.StoreLoginCalledInfoAtSuccess(ref objAccountForUpgrade);
                }
                else
                {
                    // Except for ModifyAccount, the stored OperateKey and Password are copied over
                    // the caller's object, so lock, unlock, logout or a failed sign-in cannot
                    // change credentials. ModifyAccount keeps the caller's values, which is how
                    // UpdateDbAfterCloudModifyPwd saves a new password.
                    if (nUpdateType != VMSLogContentType.ModifyAccount)
                    {
                        objAccountForUpgrade.OperateKey = objDstAccountInfo.OperateKey;
                        objAccountForUpgrade.Password = objDstAccountInfo.Password;
                    }
                    AccountDatabaseManager.InsertNUpdateAccountRecords(ref objAccountForUpgrade);
                }

                bIsStoreAccountSuccess = true;
                // Reloading re-points _objLoginedAccountInfo at the freshly stored record before
                // the finally part recomputes the privilege from it.
                _objUserAccessUniqueModule.GetAccountsFromDb(); 
            }
            catch (Exception exc)
            {
                ExceptionHelper.ExceptionParser(false, ref exc, true);
            }
            finally
            {
                try
                {
                    //UpdateMsg
                    switch (nUpdateType)
                    {
                        // LoginFail and Logout both end the session: the flags are cleared and the
                        // signed-in account is dropped, so RefreshAccessPrivilege falls back to
                        // Visitor. A failed attempt also closes any session that was open before
                        // it.
                        case VMSLogContentType.LoginFail:
                        case VMSLogContentType.Logout:
                            _objUserAccessUniqueModule._IsLogined = false;
                            _objUserAccessUniqueModule._IsAdminLogined = false;
                            _objUserAccessUniqueModule._objLoginedAccountInfo = null;
                            break;
                        // Locking keeps the signed-in account but raises the lock flag, which
                        // RefreshAccessPrivilege turns into Visitor.
                        case VMSLogContentType.LockAccount:
                            _objUserAccessUniqueModule._bIsVMSLocked = true;
                            if (objMainWindowModule != null)
                            {
                                objMainWindowModule._IsLoginedAccountLocked = true;
                            }
                            break;
                        // A successful sign-in also lifts any lock.
                        case VMSLogContentType.LoginOK:
                        case VMSLogContentType.UnLockAccount:
                            _objUserAccessUniqueModule._bIsVMSLocked = false;
                            if (objMainWindowModule != null)
                            {
                                objMainWindowModule._IsLoginedAccountLocked = false;
                            }
                            break;
                    }
                    
                    // Must follow the flag updates above, because it reads _bIsVMSLocked and
                    // _objLoginedAccountInfo.
                    _objUserAccessUniqueModule.RefreshAccessPrivilege();
                    
                    // Only sign-in attempts touch the failure counter; lock, unlock, logout and
                    // password changes leave it alone.
                    if (nUpdateType == VMSLogContentType.LoginOK || nUpdateType == VMSLogContentType.LoginFail)
                    {
                        _objUserAccessUniqueModule.UpdateAccountCurrentAccessResult(objAccountForUpgrade.UniqueKey, nUpdateType == VMSLogContentType.LoginOK);
                    }
                        
                    // The log entry takes the OperateKey and Privilege of the object passed in.
                    // Its timestamp uses the same "yyyy-MM-dd HH:mm:ss" layout that the lockout
                    // code parses.
                    LogInfosInDb objLogInfosInDb = new LogInfosInDb();
                    objLogInfosInDb.OperateTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                    objLogInfosInDb.User = objAccountForUpgrade.OperateKey;
                    objLogInfosInDb.Privilege = objAccountForUpgrade.Privilege;
                    DbLogInfosShell objDbLogInfosShell = new DbLogInfosShell();
                    objDbLogInfosShell.SetLogInfosInDb(objLogInfosInDb);

                    objDbLogInfosShell.SetVMSLog(nUpdateType, null);
                    LogDatabaseManager.InsertNUpdateLogRecords(ref objLogInfosInDb);
                }
                catch (Exception exc)
                {
                    ExceptionHelper.ExceptionParser(false, ref exc, true);
                }
            }
            return bIsStoreAccountSuccess;
        }

        /// <summary>
        /// Locks the session. The account's IsAutoLogin and IsRememberLogin are returned through
        /// the out parameters, then cleared on the record before UpgradeCertification saves it as
        /// LockAccount. The caller must keep both values and pass them to UnLockCertification. A
        /// null account returns false with both outs false.
        /// </summary>
        public static bool LockCertification(ref AccountInfoInDb objAccountInfoInDb,
            out bool bIsCfgSavedAutoLogin, out bool bIsCfgSavedRemeberLogin)
        { 
            bool bIsLockAccountSuccess = false;
            bIsCfgSavedAutoLogin = false;
            bIsCfgSavedRemeberLogin = false;
            try
            {
                if (objAccountInfoInDb == null)
                    return bIsLockAccountSuccess;

                bIsCfgSavedAutoLogin = objAccountInfoInDb.IsAutoLogin;
                bIsCfgSavedRemeberLogin = objAccountInfoInDb.IsRememberLogin;

                objAccountInfoInDb.IsAutoLogin = false;
                objAccountInfoInDb.IsRememberLogin = false;

                bIsLockAccountSuccess = UpgradeCertification(ref objAccountInfoInDb, VMSLogContentType.LockAccount);
            }
            catch (Exception exc)
            {
                ExceptionHelper.ExceptionParser(false, ref exc, true);
            }
            return bIsLockAccountSuccess;
        }

        /// <summary>
        /// Restores the two flags kept from LockCertification and saves as UnLockAccount, which
        /// clears the lock flag and recomputes the privilege from the still signed-in account.
        /// </summary>
        public static bool UnLockCertification(ref AccountInfoInDb objAccountInfoInDb, 
            bool bIsCfgSavedAutoLogin, bool bIsCfgSavedRemeberLogin)
        {
            bool bIsUnLockAccountSuccess = false;
            try
            {
                if (objAccountInfoInDb == null)
                    return bIsUnLockAccountSuccess;

                objAccountInfoInDb.IsAutoLogin = bIsCfgSavedAutoLogin;
                objAccountInfoInDb.IsRememberLogin = bIsCfgSavedRemeberLogin;

                bIsUnLockAccountSuccess = UpgradeCertification(ref objAccountInfoInDb, VMSLogContentType.UnLockAccount);
            }
            catch (Exception exc)
            {
                ExceptionHelper.ExceptionParser(false, ref exc, true);
            }
            return bIsUnLockAccountSuccess;
        }

        /// <summary>
        /// The target entry depends on VMSDbManager._nDbLoginMode at the time of the call, so local
        /// and cloud each keep their own latest-account name.
        /// </summary>
        private static void StoreLastLoginedAccountToFile(string sLoginedAccount)
        {
            try
            {
                if (VMSDbManager._nDbLoginMode == DbLoginType.LOGIN_TYPE_LOCAL)
                {
                    LocalConfigHelper._LatestLocalLoginedAccount = sLoginedAccount;
                }
                else
                {
                    LocalConfigHelper._LatestCloudLoginedAccount = sLoginedAccount;
                }
            }
            catch (Exception exc)
            {
                ExceptionHelper.ExceptionParser(false, ref exc, true);
            }
        }

        /// <summary>
        /// Turns off automatic sign-in in the UI and on the record, then saves as Logout.
        /// IsRememberLogin is left as it was, so the account can still be offered as remembered. In
        /// cloud mode the cloud logout sits first in the &amp;&amp; expression, so it runs even
        /// when the local step failed, and success needs both.
        /// </summary>
        public static bool LogoutCertification(ref AccountInfoInDb objAccountInfoInDb)
        {
            bool bIsLogoutSuccess = false;
            try
            {
                if (objAccountInfoInDb == null)
                    return bIsLogoutSuccess;

                if (_objUserAccessUniqueModule != null)
                {
                    _objUserAccessUniqueModule._IsAutoLoginToUI = false;
                }

                objAccountInfoInDb.IsAutoLogin = false;
                bIsLogoutSuccess = UpgradeCertification(ref objAccountInfoInDb, VMSLogContentType.Logout);
                if (VMSDbManager._nDbLoginMode == DbLoginType.LOGIN_TYPE_CLOUD)
                {
                    int nResult;
                    string sErrorMsg;
                    bIsLogoutSuccess = CloudAccountBusiness.LogoutCertification(ref objAccountInfoInDb, out nResult, out sErrorMsg) && bIsLogoutSuccess;
                }
            }
            catch (Exception exc)
            {
                ExceptionHelper.ExceptionParser(false, ref exc, true);
            }
            return bIsLogoutSuccess;
        }

        public static void UpdateDbAfterCloudModifyPwd(ref AccountInfoInDb objAccountForUpgrade)
        {
            try
            {
                // ModifyAccount keeps the OperateKey and Password already on the object, so the
                // new password reaches the local record. No session or lock flag is touched; the
                // privilege is recomputed and a log is written.
                UpgradeCertification(ref objAccountForUpgrade, VMSLogContentType.ModifyAccount);
            }
            catch (Exception exc)
            {
                ExceptionHelper.ExceptionParser(false, ref exc, true);
            }
        }

        /// <summary>
        /// Signs in against the cloud service, which may fill or replace objDstAccountInfo. On
        /// success the account gets Admin privilege locally whether or not it was stored before. An
        /// unknown account is first created through DbAccountInfoShell and
        /// CreateOrModifyAfterAdminCertificated. bIsLimitedToAccess and objLockTimeout are never
        /// changed from their defaults here, because the local lockout is not consulted.
        /// </summary>
        public static bool CloudLoginCertification(bool bIsAutoLogin, bool bIsRemeberLogin, string sAccountUser, string sAccountPwd,
            out bool bIsLimitedToAccess, out DateTime objLockTimeout, out int nResult, out string sErrorMsg)
        {
            bool bIsLoginSuccess = false;
            objLockTimeout = DateTime.Now;
            bIsLimitedToAccess = false;
            nResult = 0;
            sErrorMsg = string.Empty;

            AccountInfoInDb objDstAccountInfo = null;
            try
            {
                if (CheckIfModuleCanAccess(ref _objUserAccessUniqueModule) == false)
                    return false;

                bool bCheckOperateKeyNotUniqueKey = true;
                // The local lookup by OperateKey runs before the cloud call, so its result, null
                // for an unknown name, is what the cloud business receives by ref.
                bool bIsAccountExited = CheckAccountIfExist(sAccountUser, bCheckOperateKeyNotUniqueKey, out objDstAccountInfo);

                bIsLoginSuccess = CloudAccountBusiness.LoginCertification(bIsAutoLogin, bIsRemeberLogin,
                    sAccountUser, sAccountPwd, ref objDstAccountInfo, out nResult, out sErrorMsg);
                // A failed cloud sign-in still reaches the finally block, which records LoginFail
                // if the cloud business left an account object.
                if (objDstAccountInfo == null || bIsLoginSuccess == false)
                    return false;

                if (bIsAccountExited)
                {
                    objDstAccountInfo.Privilege = (int)VMSLoginPrivilege.Privilege_Admin;
                }
                else
                {
                    objDstAccountInfo.Privilege = (int)VMSLoginPrivilege.Privilege_Admin;
                    DbAccountInfoShell objDbAccountInfoShell = new DbAccountInfoShell();
                    objDbAccountInfoShell.SetAccountInfoInDb(objDstAccountInfo);
                    // If the shell cannot build its related fields, the method returns false
                    // without creating the account; the finally block still runs.
                    if (objDbAccountInfoShell.GenerateRelatedInfos() == false)
                        return false;

                    bool bAccountHasExited;
                    // The result is not checked. UpgradeCertification later looks up
                    // objDstAccountInfo by UniqueKey and skips its save if no stored account has
                    // that key.
                    CreateOrModifyAfterAdminCertificated(true, ref objDbAccountInfoShell._objAccountInfoInDb, out bAccountHasExited);
                }
            }
            catch (Exception exc)
            {
                ExceptionHelper.ExceptionParser(false, ref exc, true);
            }
            finally
            {
                try
                {
                    // The log type follows bIsLoginSuccess and the account object, not the value
                    // this method returns. No account object means no save and no log.
                    VMSLogContentType nLogContentType = VMSLogContentType.LoginFail;
                    if (bIsLoginSuccess && objDstAccountInfo != null)
                    {
                        nLogContentType = VMSLogContentType.LoginOK;
                    }
                    if (objDstAccountInfo != null)
                    {
                        // The chosen remember and automatic flags travel on the object into
                        // UpgradeCertification and are saved with the record for both LoginOK and
                        // LoginFail.
                        objDstAccountInfo.IsAutoLogin = bIsAutoLogin;
                        objDstAccountInfo.IsRememberLogin = bIsRemeberLogin;
                        UpgradeCertification(ref objDstAccountInfo, nLogContentType);
                    }
                }
                catch (Exception exc)
                {
                    ExceptionHelper.ExceptionParser(false, ref exc, true);
                }
            }
            return bIsLoginSuccess;
        }

        /// <summary>
        /// Signs in against the local account table: the name must exist by OperateKey, then
        /// AuthenticateAccount checks the lockout time and the password. An unknown name returns
        /// false without a log entry, because no account object reaches the finally block. Each
        /// attempt with a known name is saved as LoginOK or LoginFail. A failure advances the
        /// counter, including an attempt made while still locked out.
        /// </summary>
        public static bool LocalLoginCertification(bool bIsAutoLogin, bool bIsRemeberLogin, string sAccountUser, string sAccountPwd,
            out bool bIsLimitedToAccess, out DateTime objLockTimeout)
        {
            bool bIsLoginSuccess = false;
            objLockTimeout = DateTime.Now;
            bIsLimitedToAccess = false;

            AccountInfoInDb objDstAccountInfo = null;
            try
            {
                if (CheckIfModuleCanAccess(ref _objUserAccessUniqueModule) == false)
                    return false;

                bool bCheckOperateKeyNotUniqueKey = true;
                bool bIsAccountExited = CheckAccountIfExist(sAccountUser, bCheckOperateKeyNotUniqueKey, out objDstAccountInfo);
                if (bIsAccountExited == false)
                    return false;

                bIsLoginSuccess = AuthenticateAccount(false, sAccountUser, sAccountPwd, out bIsLimitedToAccess, out objLockTimeout);
            }
            catch (Exception exc)
            {
                ExceptionHelper.ExceptionParser(false, ref exc, true);
            }
            finally
            {
                try
                {
                    VMSLogContentType nLogContentType = VMSLogContentType.LoginFail;
                    if (bIsLoginSuccess && objDstAccountInfo != null)
                    {
                        nLogContentType = VMSLogContentType.LoginOK;
                    }
                    if (objDstAccountInfo != null)
                    {
                        objDstAccountInfo.IsAutoLogin = bIsAutoLogin;
                        objDstAccountInfo.IsRememberLogin = bIsRemeberLogin;
                        UpgradeCertification(ref objDstAccountInfo, nLogContentType);
                    }
                }
                catch (Exception exc)
                {
                    ExceptionHelper.ExceptionParser(false, ref exc, true);
                }
            }
            return bIsLoginSuccess;
        }

        /// <summary>
        /// Runs inside UpgradeCertification for LoginOK. It sets the admin and signed-in flags and
        /// the signed-in account, informs the main window, and stores the name as the latest
        /// sign-in. In the loaded list, the entry with the same OperateKey (ordinal string.Equals)
        /// takes the new remember and auto flags. Every other entry has IsRememberLogin cleared and
        /// is saved in one batch, so only the new account can stay remembered.
        /// </summary>
        private void StoreLoginCalledInfoAtSuccess(ref AccountInfoInDb objDstAccountInfo)
        {
            try
            {
                if (objDstAccountInfo.Privilege == (int)VMSLoginPrivilege.Privilege_Admin && this._IsAdminLogined == false)
                {
                    this._IsAdminLogined = true;
                }
                else if (objDstAccountInfo.Privilege != (int)VMSLoginPrivilege.Privilege_Admin && this._IsAdminLogined == true)
                {
                    this._IsAdminLogined = false;
                }

                this._IsLogined = true;
                this._objLoginedAccountInfo = objDstAccountInfo;

                MainWindowModule.SetLoginAccountInfo(VMSDbManager._nDbLoginMode, this._objLoginedAccountInfo.OperateKey);
                // store the login directly to config file, because the next time it will be refreshed.
                StoreLastLoginedAccountToFile(objDstAccountInfo.OperateKey);

                List<AccountInfoInDb> listAccountInfoAboutToUpdate = new List<AccountInfoInDb>();
                // Iterates the list loaded by the CheckAccountIfExist reload in
                // UpgradeCertification. The matching entry is left out of the batch because
                // objDstAccountInfo is saved on its own below.
                foreach (AccountInfoInDb objAccountInfoInDb in _listAccountInfoInDb)
                {
                    try
                    {
                        if (objAccountInfoInDb.OperateKey.Equals(objDstAccountInfo.OperateKey))
                        {
                            objAccountInfoInDb.IsAutoLogin = objDstAccountInfo.IsAutoLogin;
                            objAccountInfoInDb.IsRememberLogin = objDstAccountInfo.IsRememberLogin;
                            continue;
                        }

                        objAccountInfoInDb.IsRememberLogin = false;
                        listAccountInfoAboutToUpdate.Add(objAccountInfoInDb);
                    }
                    catch (Exception exc)
                    {
                        ExceptionHelper.ExceptionParser(false, ref exc, true);
                        continue;
                    }
                }
                AccountDatabaseManager.InsertNUpdateAccountRecords(listAccountInfoAboutToUpdate);

                //the PCUID should be used only after this and from next run.
                GetPCUid();
                // This stamp is what IsAvailableLocalAccountWithPCUid later compares. Remembered
                // and automatic sign-in for this account are not offered on a machine that reports
                // a different id.
                objDstAccountInfo.PCUid = _sPCUid;
                AccountDatabaseManager.InsertNUpdateAccountRecords(ref objDstAccountInfo);
            }
            catch (Exception exc)
            {
                ExceptionHelper.ExceptionParser(false, ref exc, true);
            }
        }

        /// <summary>
        /// Deletes the record, logs the deletion under the signed-in account or the placeholder
        /// user, and reloads the list. Nothing is logged or reloaded when the delete reports
        /// failure.
        /// </summary>
        public static bool DelAccountInfoAfterAdminCertificated(AccountInfoInDb objAccountInfoInDb)
        {
            bool bIsModifySuccess = false;
            try
            {
                if (CheckIfModuleCanAccess(ref _objUserAccessUniqueModule) == false)
                    return bIsModifySuccess;

                if (AccountDatabaseManager.DeleteOneAccountRecord(ref objAccountInfoInDb) == false)
                    return bIsModifySuccess;

                bIsModifySuccess = true;
                WriteCreateOrDelAccountLog(false, ref objAccountInfoInDb);

                // The reload drops the deleted account from the list and updates
                // _HasAccountFromDb, which turns false if this was the last account.
                CheckIfVMSStoredAccount();
            }
            catch (Exception exc)
            {
                ExceptionHelper.ExceptionParser(false, ref exc, true);
            }
            return bIsModifySuccess;
        }

        /// <summary>
        /// Builds a CreateAccount or DelAccount log entry naming the affected OperateKey. The
        /// acting user is the signed-in account; with nobody signed in, the entry uses the Tourist
        /// privilege and a user text made of that privilege's integer written twice around a '+'.
        /// It reads the static cache without refreshing it.
        /// </summary>
        public static void WriteCreateOrDelAccountLog(bool bIsCreateNotDel, ref AccountInfoInDb objAccountInfoInDb)
        {
            try
            {
                LogInfosInDb objLogInfosInDb = new LogInfosInDb();
                objLogInfosInDb.OperateTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                if (_objUserAccessUniqueModule._objLoginedAccountInfo != null)
                {
                    objLogInfosInDb.User = _objUserAccessUniqueModule._objLoginedAccountInfo.OperateKey;
                    objLogInfosInDb.Privilege = _objUserAccessUniqueModule._objLoginedAccountInfo.Privilege;
                }
                else
                {
                    objLogInfosInDb.Privilege = (int)VMSLoginPrivilege.Privilege_Tourist; // add account can tourist just login and wait for verifying.
                    objLogInfosInDb.User = objLogInfosInDb.Privilege.ToString() + "+" + objLogInfosInDb.Privilege.ToString();
                }

                DbLogInfosShell objDbLogInfosShell = new DbLogInfosShell();
                objDbLogInfosShell.SetLogInfosInDb(objLogInfosInDb);
                if (bIsCreateNotDel)
                {
                    objDbLogInfosShell.SetVMSLog(VMSLogContentType.CreateAccount, objAccountInfoInDb.OperateKey);
                }
                else
                {
                    objDbLogInfosShell.SetVMSLog(VMSLogContentType.DelAccount, objAccountInfoInDb.OperateKey);
                }
                    
                LogDatabaseManager.InsertNUpdateLogRecords(ref objLogInfosInDb);
            }
            catch (Exception exc)
            {
                ExceptionHelper.ExceptionParser(false, ref exc, true);
            }
        }

        /// <summary>
        /// Decides whether saving objModifiedAccountInfo would clash with a stored account, and
        /// shows a notification when it does. Creating clashes when any stored account shares its
        /// OperateKey or its UniqueKey. Modifying clashes only when a different account, one with
        /// another UniqueKey, already uses its OperateKey. Example: renaming U1 to "ops" clashes if
        /// U2 is named "ops"; resaving U1 as "ops" does not. The parameter hides the static field
        /// of the same name. An empty list means no clash.
        /// </summary>
        private static bool IsAccountExits(bool bIsCreateNoModify, ref UserAccessUniqueModule _objUserAccessUniqueModule,
            ref AccountInfoInDb objModifiedAccountInfo, out bool bAccountHasExited)
        {
            bAccountHasExited = false;
            try
            {
                if (_objUserAccessUniqueModule._listAccountInfoInDb == null || _objUserAccessUniqueModule._listAccountInfoInDb.Count <= 0)
                    return (bAccountHasExited);
                
                foreach (AccountInfoInDb objAccountInfoInDb in _objUserAccessUniqueModule._listAccountInfoInDb)
                {
                    if (bIsCreateNoModify)
                    {
                        if (StringHelper.Compare(objAccountInfoInDb.OperateKey, objModifiedAccountInfo.OperateKey, true) == false
                            && StringHelper.Compare(objAccountInfoInDb.UniqueKey, objModifiedAccountInfo.UniqueKey, true) == false)
                            continue; 
                    }
                    else
                    {
                        if (StringHelper.Compare(objAccountInfoInDb.OperateKey, objModifiedAccountInfo.OperateKey, true) == false)
                            continue;

                        if (StringHelper.Compare(objAccountInfoInDb.UniqueKey, objModifiedAccountInfo.UniqueKey, true) == true)
                            continue;
                    }
                    bAccountHasExited = true;
                    break;
                }

                if (bAccountHasExited == true)
                {
                    string sNotifyMsg;
                    sNotifyMsg = LanguageDefines._objAccount.ToString() + " " + objModifiedAccountInfo.OperateKey + LanguageDefines._sSplitColon;
                    sNotifyMsg += LanguageDefines._objAlreadyExists.ToString();
                    NotificationViewModule.TranslateMsgToNotify(VMSTaskType.LoginTask, sNotifyMsg, 0);
                }
            }
            catch (Exception exc)
            {
                ExceptionHelper.ExceptionParser(false, ref exc, true);
            }
            return (bAccountHasExited);
        }

        /// <summary>
        /// Adds or updates an account. The list is reloaded so the clash test sees current data; on
        /// a clash nothing is written and bAccountHasExited is true. Otherwise a log entry is
        /// written first, as CreateAccount for both create and modify. DbAccountInfoShell then
        /// fills in related fields, and the shell's record is saved; the GenerateRelatedInfos
        /// result is not checked here. A final reload brings the saved record into the list.
        /// </summary>
        public static bool CreateOrModifyAfterAdminCertificated(bool bIsCreateNotModify, 
            ref AccountInfoInDb objModifiedAccountInfo, out bool bAccountHasExited)
        {
            bool bIsModifySuccess = false;
            bAccountHasExited = false;
            try
            {
                if (CheckIfModuleCanAccess(ref _objUserAccessUniqueModule) == false)
                    return bIsModifySuccess;

                CheckIfVMSStoredAccount();

                if (IsAccountExits(bIsCreateNotModify, ref _objUserAccessUniqueModule,
                    ref objModifiedAccountInfo, out bAccountHasExited))
                {
                    return bIsModifySuccess;
                }
                WriteCreateOrDelAccountLog(true, ref objModifiedAccountInfo);

                DbAccountInfoShell objDbAccountInfoShell = new DbAccountInfoShell();
                objDbAccountInfoShell.SetAccountInfoInDb(objModifiedAccountInfo);
                objDbAccountInfoShell.GenerateRelatedInfos();
                AccountDatabaseManager.InsertNUpdateAccountRecords(ref objDbAccountInfoShell._objAccountInfoInDb);

                bIsModifySuccess = true;
                CheckIfVMSStoredAccount();
            }
            catch (Exception exc)
            {
                ExceptionHelper.ExceptionParser(false, ref exc, true);
            }
            return bIsModifySuccess;
        }

        /// <summary>
        /// Looks the account up by UniqueKey. The ref is replaced only when it is found and
        /// otherwise keeps the caller's value.
        /// </summary>
        public static bool GetAccountInfoAfterAdminCertificated(string sAccountUniqueKey,
            ref AccountInfoInDb objDstAccountInfoInDb)
        {
            bool bIsExited = false;
            try
            {
                bool bCheckOperateKeyNotUniqueKey = false;
                AccountInfoInDb objDstAccountInfo = null;
                bIsExited = CheckAccountIfExist(sAccountUniqueKey, bCheckOperateKeyNotUniqueKey, out objDstAccountInfo);
                if (bIsExited)
                {
                    objDstAccountInfoInDb = objDstAccountInfo;
                }
            }
            catch (Exception exc)
            {
                ExceptionHelper.ExceptionParser(false, ref exc, true);
            }
            return bIsExited;
        }

        /// <summary>
        /// Needs a signed-in session. If the signed-in account is Admin, its OperateKey is
        /// returned; otherwise the first Admin account in list order is returned. The ref is left
        /// unchanged when no Admin account exists.
        /// </summary>
        public static bool GetAdminPrivilegeKey(ref string sAdminAccountKey)
        {
            bool bIsExited = false;
            try
            {
                if (CheckIfModuleCanAccess(ref _objUserAccessUniqueModule) == false)
                    return false;

                if (CheckIfVMSStoredAccount() == false)
                    return false;

                AccountInfoInDb objLoginedAccountInfo = null;
                bool bHasAccountFromDb;
                if (GetAlreadyLoginedAccount(ref objLoginedAccountInfo, out bHasAccountFromDb) == false)
                    return false;

                if (objLoginedAccountInfo.Privilege == (int)VMSLoginPrivilege.Privilege_Admin)
                {
                    sAdminAccountKey = objLoginedAccountInfo.OperateKey;
                    bIsExited = true;
                    return true;
                }

                foreach (AccountInfoInDb objAccountInfoInDb in _objUserAccessUniqueModule._listAccountInfoInDb)
                {
                    if (objAccountInfoInDb.Privilege == (int)VMSLoginPrivilege.Privilege_Admin)
                    {
                        sAdminAccountKey = objAccountInfoInDb.OperateKey;
                        bIsExited = true;
                        break;
                    }
                }
            }
            catch (Exception exc)
            {
                ExceptionHelper.ExceptionParser(false, ref exc, true);
            }
            return bIsExited;
        }

        /// <summary>
        /// Returns true when the account has no pending lockout: a null account, an empty
        /// NextAccessTime, or a time at or before now. Otherwise it logs LockByAccessFail and
        /// returns the lock end in objLockTimeout. A NextAccessTime that fails to parse throws
        /// inside the try, so the method returns false with objLockTimeout at now.
        /// </summary>
        private bool CheckIfReachedNextAccessTime(AccountInfoInDb objAccountInfoInDb, out DateTime objLockTimeout)
        {
            bool bCanAccessNow = false;
            objLockTimeout = DateTime.Now;
            try
            {
                if (objAccountInfoInDb == null)
                    return true;

                string sNextAccessTime = objAccountInfoInDb.NextAccessTime;
                if (StringHelper.IsEmpty(ref sNextAccessTime))
                    return true;
                DateTime objNextAccessTime;
                // Parsed with the same layout this class writes, under
                // GlobalDefines._objLocalCultureInfo, so the stored text must keep exactly that
                // format.
                objNextAccessTime = DateTime.ParseExact(objAccountInfoInDb.NextAccessTime, "yyyy-MM-dd HH:mm:ss", GlobalDefines._objLocalCultureInfo);
                if (DateTime.Compare(objNextAccessTime, DateTime.Now) <= 0)
                {
                    bCanAccessNow = true;
                }
                else
                {
                    LogInfosInDb objLogInfosInDb = new LogInfosInDb();
                    objLogInfosInDb.OperateTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                    objLogInfosInDb.User = objAccountInfoInDb.OperateKey;
                    objLogInfosInDb.Privilege = objAccountInfoInDb.Privilege;
                    DbLogInfosShell objDbLogInfosShell = new DbLogInfosShell();
                    objDbLogInfosShell.SetLogInfosInDb(objLogInfosInDb);

                    objDbLogInfosShell.SetVMSLog(VMSLogContentType.LockByAccessFail, null);
                    LogDatabaseManager.InsertNUpdateLogRecords(ref objLogInfosInDb);

                    objLockTimeout = objNextAccessTime;
                    bCanAccessNow = false;
                }
            }
            catch (Exception exc)
            {
                ExceptionHelper.ExceptionParser(false, ref exc, true);
            }
            return bCanAccessNow;
        }

        /// <summary>
        /// Updates the failure counter and lockout time for the account with this UniqueKey, then
        /// saves it. The account is looked up again, which reloads the list, so the change lands on
        /// the freshly loaded record.
        /// </summary>
        private void UpdateAccountCurrentAccessResult(string sAccountUniqueKey, bool bIsAccessOk)
        {
            try
            {
                if (_listAccountInfoInDb == null || _listAccountInfoInDb.Count <= 0)
                    return;

                bool bCheckOperateKeyNotUniqueKey = false;
                AccountInfoInDb objDstAccountInfo = null;
                if (CheckAccountIfExist(sAccountUniqueKey, bCheckOperateKeyNotUniqueKey, out objDstAccountInfo) == false)
                    return;

                string sCurTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                if (bIsAccessOk == false)
                {
                    // if it has been an hour since last access, the FailAccessCounter should be cleared.
                    if (objDstAccountInfo.LastAccessTime != null && objDstAccountInfo.LastAccessTime.Length > 0)
                    {
                        // The one-hour window is measured from the last attempt of either outcome,
                        // because LastAccessTime is written on success too. Example: a failure two
                        // hours after the previous attempt resets the counter to 0, and the
                        // increment below makes it 1.
                        DateTime objTimeToConsulte = DateTime.ParseExact(objDstAccountInfo.LastAccessTime, "yyyy-MM-dd HH:mm:ss", GlobalDefines._objLocalCultureInfo);
                        if ((DateTime.Now - objTimeToConsulte).TotalSeconds >= 3600)
                            objDstAccountInfo.FailAccessCounter = 0;
                    }
                    // Adds one to the counter. Example: 4 becomes 5, which triggers the first lock
                    // below.
                    objDstAccountInfo.FailAccessCounter = (++objDstAccountInfo.FailAccessCounter);
                }
                else
                {
                    // Success zeroes the counter; any stored NextAccessTime is left as it is.
                    objDstAccountInfo.FailAccessCounter = 0;
                }

                // Lock ladder: the 5th consecutive failure locks for 60 s, the 10th for 180 s, and
                // from the 15th on each failure locks for 30 minutes with the counter held at 15.
                // For counts 6–9 and 11–14, objNextAccessTime keeps the time read above, which is
                // not later than the fresh DateTime.Now, so NextAccessTime is not rewritten.
                if (objDstAccountInfo.FailAccessCounter >= 5)
                {
                    DateTime objNextAccessTime = DateTime.Now;
                    if (objDstAccountInfo.FailAccessCounter == 5)
                    {
                        objNextAccessTime = objNextAccessTime.AddSeconds(60);
                    }
                    else if (objDstAccountInfo.FailAccessCounter == 10)
                    {
                        objNextAccessTime = objNextAccessTime.AddSeconds(180);
                    }
                    else if (objDstAccountInfo.FailAccessCounter >= 15)
                    {
                        objDstAccountInfo.FailAccessCounter = 15;
                        objNextAccessTime = objNextAccessTime.AddSeconds(30 * 60);
                    }
                    // Between the lock steps a lock already set is kept.
                    if (objNextAccessTime > DateTime.Now)
                        objDstAccountInfo.NextAccessTime = objNextAccessTime.ToString("yyyy-MM-dd HH:mm:ss");
                }

                // Written on every attempt; the one-hour reset above reads it.
                objDstAccountInfo.LastAccessTime = sCurTime;
                AccountDatabaseManager.InsertNUpdateAccountRecords(ref objDstAccountInfo);
            }
            catch (Exception exc)
            {
                ExceptionHelper.ExceptionParser(false, ref exc, true);
            }
        }

        /// <summary>
        /// Checks a name and password against the reloaded list. With bIsAuthenticateAdminPrivilege
        /// true, only Admin accounts are considered. Only the first account whose OperateKey equals
        /// sAccountUser (ordinal string.Equals) is examined. A pending lockout sets
        /// bIsLimitedAccessTimeout and objLockTimeout and fails before the password is compared,
        /// and a wrong password also fails. Returns true only on an exact password match.
        /// </summary>
        public static bool AuthenticateAccount(bool bIsAuthenticateAdminPrivilege, string sAccountUser, string sAccountPwd,
            out bool bIsLimitedAccessTimeout, out DateTime objLockTimeout)
        {
            bool bIsCertificated = false;
            objLockTimeout = DateTime.Now;
            bIsLimitedAccessTimeout = false;
            try
            {
                if (CheckIfModuleCanAccess(ref _objUserAccessUniqueModule) == false)
                    return false;

                if (CheckIfVMSStoredAccount() == false)
                    return false;

                foreach (AccountInfoInDb objAccountInfoInDb in _objUserAccessUniqueModule._listAccountInfoInDb)
                {
                    if (bIsAuthenticateAdminPrivilege && (objAccountInfoInDb.Privilege != (int)VMSLoginPrivilege.Privilege_Admin))
                        continue;

                    if (objAccountInfoInDb.OperateKey.Equals(sAccountUser))
                    {
                        if (_objUserAccessUniqueModule.CheckIfReachedNextAccessTime(objAccountInfoInDb, out objLockTimeout) == false)
                        {
                            bIsLimitedAccessTimeout = true;
                            break;
                        }

                        if (objAccountInfoInDb.Password.Equals(sAccountPwd) == false)
                            break;

                        bIsCertificated = true;
                        break;
                    }
                }
            }
            catch (Exception exc)
            {
                ExceptionHelper.ExceptionParser(false, ref exc, true);
            }
            return bIsCertificated;
        }
        #endregion
    }
}
