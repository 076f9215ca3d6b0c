/*
 * Holds the state behind the add-device views: whether a device search is running, which
 * manual-add mode (UID, DDNS or IP) is selected, and the current Wi-Fi setup step. A lazily
 * created singleton owns one AddDeviceModule instance. The static Wi-Fi helpers change the step
 * through that instance, so the property-change notification reaches views bound to it. The Wi-Fi
 * step itself sits in a static field, so every AddDeviceModule instance reads and writes the same
 * value.
 */
using CynoNia.Defines;
using CynoNia.Model.Wins;
using CynoNia.MVVM;
using System;

namespace EvraVia.ViewsModule.DeviceInfoModule
{
    public sealed class AddDeviceModuleSingleton
    {
        /// <summary>
        /// The explicit static constructor keeps the type from being marked beforefieldinit, so the
        /// static Lazy field is initialized no earlier than the type's first use.
        /// </summary>
        static AddDeviceModuleSingleton() { }
        private AddDeviceModuleSingleton() { }

        /// <summary>
        /// Passing true makes the Lazy thread-safe, so concurrent first reads of Instance still
        /// build exactly one object.
        /// </summary>
        private static readonly Lazy<AddDeviceModuleSingleton> lazyAddDeviceModuleSingleton = new Lazy<AddDeviceModuleSingleton>(() => { return new AddDeviceModuleSingleton(); }, true);

        public static AddDeviceModuleSingleton Instance
        {
            get
            {
                try
                {
                    // If building the instance throws, the exception goes to ExceptionParser and
                    // the getter returns null instead of rethrowing.
                    return lazyAddDeviceModuleSingleton == null ? null : lazyAddDeviceModuleSingleton.Value == null ? null : lazyAddDeviceModuleSingleton.Value;
                }
                catch (Exception exception)
                {
                    ExceptionHelper.ExceptionParser(false, ref exception);
                }
                return null;
            }
        }

        /// <summary>
        /// This is the one module instance the static Wi-Fi methods write through, so
        /// OnPropertyChanged fires on this object.
        /// </summary>
        public AddDeviceModule _objAddDeviceModule = new AddDeviceModule();
    }

    public class AddDeviceModule : IVYBaseMvvmModule
    {
        #region add device
        private bool _bInSearchWork = false;
        public bool _InSearchWork
        {
            get { return _bInSearchWork; }
            set
            {
                try
                {
                    _bInSearchWork = value;
                    OnPropertyChanged(nameof(_InSearchWork));
                }
                catch (Exception exception)
                {
                    ExceptionHelper.ExceptionParser(false, ref exception);
                }
            }
        }

        #endregion

        #region manual add device
        /// <summary>
        /// Manual add starts in UID mode. The enum values 0 to 2 are set explicitly, so their
        /// numbers don't depend on declaration order.
        /// </summary>
        private ManualAddDevMode _nManualAddDevMode = ManualAddDevMode.UIDMode;

        public ManualAddDevMode _ManualAddDevMode
        {
            get { return _nManualAddDevMode; }
            set
            {
                try
                {
                    _nManualAddDevMode = value;
                    OnPropertyChanged(nameof(_ManualAddDevMode));
                }
                catch (Exception exception)
                {
                    ExceptionHelper.ExceptionParser(false, ref exception);
                }
            }
        }

        public enum ManualAddDevMode
        {
            UIDMode = 0,
            DDNSMode = 1,
            IPMode = 2,
        }
        #endregion

        #region Setup Wifi
        private const AddDeviceStepWiFi _nSetupWiFiStartupPage = AddDeviceStepWiFi.ManualConnectHotspot;
        /// <summary>
        /// The field is static, so the step is shared by all instances even though the property
        /// below is an instance member.
        /// </summary>
        private static AddDeviceStepWiFi _nSetupWiFiPage = AddDeviceStepWiFi.ManualConnectHotspot;
        public AddDeviceStepWiFi _WiFiSetStep
        {
            get
            {
                return _nSetupWiFiPage;
            }
            set
            {
                try
                {
                    _nSetupWiFiPage = value;
                    OnPropertyChanged(nameof(_WiFiSetStep));
                }
                catch (Exception exception)
                {
                    ExceptionHelper.ExceptionParser(false, ref exception);
                }
            }
        }

        /// <summary>
        /// Works as a two-page wizard. Next moves ManualConnectHotspot to SelectWiFiUI, and Back
        /// moves SelectWiFiUI to ManualConnectHotspot. Back on the first page, Next on the second
        /// page and any other step leave the step unchanged; for example, Next while on
        /// SelectWiFiUI does nothing.
        /// </summary>
        public static void SwitchWiFiSetStep(bool bIsClickNext)
        {
            try
            {
                switch (_nSetupWiFiPage)
                {
                    case AddDeviceStepWiFi.ManualConnectHotspot:
                        if (bIsClickNext)
                        {
                            // The change goes through the singleton's property rather than the
                            // static field, so bound views get the change notification.
                            AddDeviceModuleSingleton.Instance._objAddDeviceModule._WiFiSetStep = AddDeviceStepWiFi.SelectWiFiUI;
                        }                        
                        break;
                    case AddDeviceStepWiFi.SelectWiFiUI:
                        if (!bIsClickNext)
                        {
                            AddDeviceModuleSingleton.Instance._objAddDeviceModule._WiFiSetStep = AddDeviceStepWiFi.ManualConnectHotspot;
                        }                        
                        break;
                    default:
                        break;
                }
            }
            catch (Exception exception)
            {
                ExceptionHelper.ExceptionParser(false, ref exception);
            }
        }

        public static void ResetWiFiSetStep()
        {
            try
            {
                // Returns the wizard to its first page, with notification, whatever the current
                // step is.
                AddDeviceModuleSingleton.Instance._objAddDeviceModule._WiFiSetStep = AddDeviceStepWiFi.ManualConnectHotspot;
            }
            catch (Exception exception)
            {
                ExceptionHelper.ExceptionParser(false, ref exception);
            }
        }
        #endregion
    }
}
