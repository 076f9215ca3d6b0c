/*
 * Holds the IP address text bound to each of four player windows, plus a window-to-IP mode, as
 * change-notifying properties of one shared module instance. The nested singleton builds that
 * instance lazily, and CheckMainModuleCanProceed hands it to static callers. GetLocalConfig copies
 * the stored mode and the four IP strings from LocalConfigHelper into the instance. Every setter
 * writes its new value straight back to LocalConfigHelper, so the stored settings and the
 * properties stay in step. GetBindedIPToPlayerWnd turns the four texts into an index-keyed map,
 * and CheckValidation defers to a hook that other code installs.
 */
using System;
using System.Collections.Concurrent;
using CynoNia.MVVM;
using CynoNia.Model.Wins;

namespace CyvaRia.Model.Tools
{
    //单例模式
    internal sealed class BindedIPToPlayerWndModuleSingleton
    {
        /// <summary>
        /// Lazy&lt;T&gt; in its default mode builds the instance once, on the first read of Value,
        /// even when several threads reach it at the same time.
        /// </summary>
        private static readonly Lazy<BindedIPToPlayerWndModuleSingleton> lazyBindedIPToPlayerWndModuleSingleton = new Lazy<BindedIPToPlayerWndModuleSingleton>(() =>
        {
            return new BindedIPToPlayerWndModuleSingleton();
        });

        /// <summary>
        /// The one module instance that the static helpers read through CheckMainModuleCanProceed.
        /// It is a public mutable field, so replacing it changes what those helpers see, and
        /// setting it to null makes that check fail.
        /// </summary>
        public BindedIPToPlayerWndModule _objBindedIPToPlayerWndModule = new BindedIPToPlayerWndModule();

        private BindedIPToPlayerWndModuleSingleton()
        {
        }

        public static BindedIPToPlayerWndModuleSingleton Instance
        {
            get
            {
                try
                {
                    // Returns the lazily built instance. If building it throws, the exception goes
                    // to ExceptionHelper and the getter falls through to null.
                    return lazyBindedIPToPlayerWndModuleSingleton == null || lazyBindedIPToPlayerWndModuleSingleton.Value == null ? null : lazyBindedIPToPlayerWndModuleSingleton.Value;
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ref ex);
                }
                return null;
            }
        }
    }

    public class BindedIPToPlayerWndModule : IVYBaseMvvmModule
    {
        /// <summary>
        /// Optional hook behind CheckValidation; while it is null, CheckValidation returns false.
        /// </summary>
        public static CheckValidationFun HandleCheckValidationFun;
        public delegate bool CheckValidationFun();

        /// <summary>
        /// Keeps one entry per player window index, 0 to 3; it is filled and refreshed only by
        /// GetBindedIPToPlayerWnd.
        /// </summary>
        private readonly ConcurrentDictionary<int, string> _dicPlayerIndexToBindedIP = new ConcurrentDictionary<int, string>();

        private PlayerWndToIPMode _nPlayerWndToIPMode;
        public PlayerWndToIPMode _PlayerWndToIPMode
        {
            get
            {
                return _nPlayerWndToIPMode;
            }
            set
            {
                try
                {
                    // Skipping an unchanged value avoids both a redundant PropertyChanged event
                    // and a redundant write to local config.
                    if (value == _nPlayerWndToIPMode)
                        return;

                    _nPlayerWndToIPMode = value;
                    OnPropertyChanged("_PlayerWndToIPMode");
                    // The mode is stored as the enum's integer text, e.g. a mode whose value is 2
                    // is stored as "2", which GetLocalConfig parses back.
                    LocalConfigHelper._PublishPlayerWndMode = ((int)value).ToString();
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ref ex);
                }
            }
        }

        private string _sBindedIP1Text = string.Empty;
        public string _BindedIP1Text
        {
            get
            {
                return _sBindedIP1Text;
            }
            set
            {
                try
                {
                    // The same pattern is used by all four IP setters: update the field, notify
                    // the binding, then persist to the matching LocalConfigHelper slot.
                    if (value == _sBindedIP1Text)
                        return;

                    _sBindedIP1Text = value;
                    OnPropertyChanged("_BindedIP1Text");
                    LocalConfigHelper._PlayerWndIP1 = value;
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ref ex);
                }
            }
        }

        private string _sBindedIP2Text = string.Empty;
        public string _BindedIP2Text
        {
            get
            {
                return _sBindedIP2Text;
            }
            set
            {
                try
                {
                    if (value == _sBindedIP2Text)
                        return;

                    _sBindedIP2Text = value;
                    OnPropertyChanged("_BindedIP2Text");
                    LocalConfigHelper._PlayerWndIP2 = value;
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ref ex);
                }
            }
        }

        private string _sBindedIP3Text = string.Empty;
        public string _BindedIP3Text
        {
            get
            {
                return _sBindedIP3Text;
            }
            set
            {
                try
                {
                    if (value == _sBindedIP3Text)
                        return;

                    _sBindedIP3Text = value;
                    OnPropertyChanged("_BindedIP3Text");
                    LocalConfigHelper._PlayerWndIP3 = value;
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ref ex);
                }
            }
        }

        private string _sBindedIP4Text = string.Empty;
        public string _BindedIP4Text
        {
            get
            {
                return _sBindedIP4Text;
            }
            set
            {
                try
                {
                    if (value == _sBindedIP4Text)
                        return;

                    _sBindedIP4Text = value;
                    OnPropertyChanged("_BindedIP4Text");
                    LocalConfigHelper._PlayerWndIP4 = value;
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ref ex);
                }
            }
        }

        /// <summary>
        /// Static, so it can run before any view holds the module; it fills the singleton's
        /// properties from the stored settings.
        /// </summary>
        public static void GetLocalConfig()
        {
            try
            {
                if (!CheckMainModuleCanProceed(out BindedIPToPlayerWndModule objPublisherInfoModule))
                    return;

                var sPublishMode = LocalConfigHelper._PublishPlayerWndMode;
                // Null or empty text gives mode 0. Non-numeric text makes Convert.ToInt32 throw,
                // which is caught below, so the four IP texts are then not loaded either.
                int nPublishMode = sPublishMode != null && sPublishMode.Length > 0 ? Convert.ToInt32(sPublishMode) : 0;
                objPublisherInfoModule._PlayerWndToIPMode = (PlayerWndToIPMode)nPublishMode;
                // Each assignment goes through its setter, which writes the value back to
                // LocalConfigHelper only if it differs from the current property value.
                objPublisherInfoModule._BindedIP1Text = LocalConfigHelper._PlayerWndIP1;
                objPublisherInfoModule._BindedIP2Text = LocalConfigHelper._PlayerWndIP2;
                objPublisherInfoModule._BindedIP3Text = LocalConfigHelper._PlayerWndIP3;
                objPublisherInfoModule._BindedIP4Text = LocalConfigHelper._PlayerWndIP4;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// Key 0 maps to _BindedIP1Text, 1 to _BindedIP2Text, and so on; the texts are read at call
        /// time, and a null text from config becomes a null value.
        /// </summary>
        public ConcurrentDictionary<int, string> GetBindedIPToPlayerWnd()
        {
            try
            {
                // Missing keys are added and existing ones overwritten, so repeated calls keep
                // exactly four entries.
                if (!_dicPlayerIndexToBindedIP.ContainsKey(0))
                    _dicPlayerIndexToBindedIP.TryAdd(0, _BindedIP1Text);
                else
                    _dicPlayerIndexToBindedIP[0] = _BindedIP1Text;

                if (!_dicPlayerIndexToBindedIP.ContainsKey(1))
                    _dicPlayerIndexToBindedIP.TryAdd(1, _BindedIP2Text);
                else
                    _dicPlayerIndexToBindedIP[1] = _BindedIP2Text;

                if (!_dicPlayerIndexToBindedIP.ContainsKey(2))
                    _dicPlayerIndexToBindedIP.TryAdd(2, _BindedIP3Text);
                else
                    _dicPlayerIndexToBindedIP[2] = _BindedIP3Text;

                if (!_dicPlayerIndexToBindedIP.ContainsKey(3))
                    _dicPlayerIndexToBindedIP.TryAdd(3, _BindedIP4Text);
                else
                    _dicPlayerIndexToBindedIP[3] = _BindedIP4Text;
                // This is the module's own dictionary, not a copy, so holders of an earlier result
                // see each later refresh.
                return _dicPlayerIndexToBindedIP;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return null;
        }
        public static bool CheckValidation()
        {
            try
            {
                // Whatever the hook returns is passed through unchanged; an exception from it is
                // logged and yields false.
                if (HandleCheckValidationFun != null)
                    return HandleCheckValidationFun();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return false;
        }

        /// <summary>
        /// On false the out value is null, so callers must test the result before using it.
        /// </summary>
        public static bool CheckMainModuleCanProceed(out BindedIPToPlayerWndModule objBindedIPToPlayerWndModule)
        {
            bool bCheckOK = false;
            objBindedIPToPlayerWndModule = null;

            try
            {
                if (BindedIPToPlayerWndModuleSingleton.Instance == null || BindedIPToPlayerWndModuleSingleton.Instance._objBindedIPToPlayerWndModule == null)
                    return bCheckOK;

                objBindedIPToPlayerWndModule = BindedIPToPlayerWndModuleSingleton.Instance._objBindedIPToPlayerWndModule;
                bCheckOK = true;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }

            return bCheckOK;
        }
    }
}
