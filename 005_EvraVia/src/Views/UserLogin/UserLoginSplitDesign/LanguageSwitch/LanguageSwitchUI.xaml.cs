/*
 * Lets the user pick the interface language on the login screen. On load it binds the control to
 * the shared user-access module, hides the whole switch for one OEM code, and shows the Arabic
 * item only where that language is supported. It then marks the control as loaded. Selection
 * changes that arrive before that flag is set are ignored. Later changes apply the bound language
 * as the culture, store it, and refresh the main window's text only when the saved language
 * actually changed.
 */
#region NameSpaces

using CynoNia.Defines;
using CynoNia.Model.Wins;
using EvraVia.Views.UserLogin;
using EvraVia.ViewsModule;
using EvraVia.ViewsModule.DataBaseModule;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
#endregion

namespace EvraVia.Views.UserLogin.UserLoginSplitDesign.LanguageSwitch
{
    /// <summary>
    /// LanguageSwitchUI.xaml 的交互逻辑
    /// </summary>
    public partial class LanguageSwitchUI : UserControl
    {
        public LanguageSwitchUI()
        {
            try
            {
                InitializeComponent();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        private void HandleLanguageSelChange(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // Selection changes raised before HandleLoaded finishes, such as one caused by the
                // initial binding, are dropped so they neither apply nor save a language.
                if(false == _bIsLoaded)
                {
                    return;
                }

                if (!(sender is System.Windows.Controls.ComboBox))
                {
                    return;
                }

                // This is read before SetLocalLanguageType stores the new value, so the comparison
                // below sees the language as it was before this change.
                string sOldLanguage = LocalConfigHelper._SavedLanguage;

                // _LocalLanguage is bound two-way to the selected item's Tag (its LocalLanguage).
                LocalizationHelper.SelectCulture(
                    ViewsModule.DataBaseModule.UserAccessModuleSingleton.Instance._objUserAccessModule._LocalLanguage,
                    out string sNewLanguage);

                UserAccessUniqueModule.SetLocalLanguageType(sNewLanguage);

                // Reselecting the current language leaves the main window untouched.
                if (sOldLanguage != sNewLanguage)
                {
                    ViewsModule.MainWindowModule.RefreshLanguage(false);
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        private void HandleLoaded(object sender, RoutedEventArgs e)
        {
            try
            {
                if(IVYPublishDefines._nVMSOemCode == VMSOemCode.TopStudent)
                {
                    DialogHelper.RefreshUIVisibility(
                    this.SwitchLanGrid,
                    false
                    );
                }
                

                if (null != ViewsModule.DataBaseModule.UserAccessModuleSingleton.Instance
                    && null != ViewsModule.DataBaseModule.UserAccessModuleSingleton.Instance._objUserAccessModule)
                {
                    // When the singleton or its module is null, no DataContext is set and the
                    // language binding has no source.
                    this.DataContext = ViewsModule.DataBaseModule.UserAccessModuleSingleton.Instance._objUserAccessModule;
                }

                //处理阿拉伯语兼容性问题
                bool bIfAlabicLan = IVYCommonFunction.IsSupportAlabicLan();

                DialogHelper.RefreshUIVisibility(
                    ArabicLanItem,
                    bIfAlabicLan
                    );
                
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            finally
            {
                try
                {
                    // This is set in finally so that language selection is enabled even when the
                    // binding or visibility setup above threw.
                    _bIsLoaded = true;
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ref ex);
                }
            }
        }

        //Var List ==============================================================================================//
        private bool                                                _bIsLoaded;
    }
}
