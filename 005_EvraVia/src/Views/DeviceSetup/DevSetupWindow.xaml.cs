/*
 * Shows the setup dialog for one device, built from that device's unique key, and keeps at most
 * one such dialog registered at a time. The constructor loads the device's setup parameters
 * through the SDK business helper and reads the device type from the parameters' flags. It then
 * closes any earlier dialog and registers itself. Static fields (the current window, the latest
 * key and a key-to-parameters map) let child views fetch parameters and trigger the wait mask
 * without a window reference. On load it adds an IPC or NVR content view and binds the setup
 * module; its close handlers refresh setup parameters and clear the module's operating key.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Windows;
using System.Windows.Controls;
using System.Diagnostics.CodeAnalysis;

using CynoNia.Model.WinApi;
using CynoNia.SDK;
using CyvaRia.Defines;
using CyvaRia.SDKHelper.DeviceSetupBusiness;
using EvraVia.Model.Wins;
using EvraVia.ViewsModule.DeviceSetup;
using EvraVia.Views.DeviceSetup.DIYUserControls;

using IVYSimpleWindow = IVYAppSkin.Controls.WndStyle.IVYSimpleWindow;

namespace EvraVia.Views.DeviceSetup
{
    /// <summary>
    /// DevSetupWindow.xaml 的交互逻辑
    /// </summary>
    public partial class DevSetupWindow : IVYSimpleWindow
    {
        /// <summary>
        /// The one registered dialog, shared by all instances; EnsureSetupWnd replaces it and
        /// CloseSetupWindow closes it.
        /// </summary>
        private static DevSetupWindow _objDevSetupWindow = null;
        /// <summary>
        /// Key of the most recently constructed dialog, set before any loading, so it changes even
        /// if loading then fails; the static lookups below all read through this key.
        /// </summary>
        private static string _sLatestDevUniqueKey = string.Empty;
        /// <summary>
        /// Left at the enum default when no flags are read; any value other than VMS_DEV_IPC
        /// selects the NVR content view.
        /// </summary>
        private VMSDevType _nVMSDevType;
        private SetupViewDevParams _objDevParams;
        /// <summary>
        /// Created by the first InitView and never cleared here, so entries for earlier devices
        /// stay until their key is reused.
        /// </summary>
        private static ConcurrentDictionary<string, SetupViewDevParams> _dicDevKeyToSetupParams = null;

        #region Construction Section

        /// <summary>
        /// Failures are handed to ExceptionParser instead of being thrown, so the window is still
        /// constructed after a failed load.
        /// </summary>
        public DevSetupWindow(string sDevUniqueKey)
        {
            try
            {
                InitializeComponent();
                InitView(sDevUniqueKey);
                DialogHelperEx.SetWndPopupStyle(this, false, false, true, null, true);
            }
            catch (Exception ex)
            {
                CynoNia.Model.Wins.ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        #endregion

        #region Private Method Section

        /// <summary>
        /// CloseSetupWindow works on the static field, so it must run before the assignment or it
        /// would close this new window.
        /// </summary>
        private void EnsureSetupWnd()
        {
            try
            {
                if (null != _objDevSetupWindow)
                {
                    CloseSetupWindow();
                }

                _objDevSetupWindow = this;
            }
            catch (Exception ex)
            {
                CynoNia.Model.Wins.ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        private void InitView(string sDevUniqueKey)
        {
            try
            {
                _sLatestDevUniqueKey = sDevUniqueKey;
                if (null == _dicDevKeyToSetupParams)
                {
                    _dicDevKeyToSetupParams = new ConcurrentDictionary<string, SetupViewDevParams>();
                }

                // Only null on the first InitView of this instance, so the helper below fills the
                // same object it is given.
                if (null == _objDevParams)
                {
                    _objDevParams = new SetupViewDevParams();
                }

                DevSetBusinessHelper.CreateSetupViewDevParams(0, sDevUniqueKey, ref _objDevParams);
                // The availability result is discarded here; CheckUIAtChildLoad repeats the call
                // and acts on it.
                SetupViewDevParams.IsDevAvailablePsFirstParamFalseIsSendCmd(ref _objDevParams, true, true, false);

                DevFlagsFromVMS objDevFlags = null;
                _objDevParams?.GetDevFlagsFromVMS(ref objDevFlags);
                // Without flags the device type keeps its default, which leads to the NVR view.
                if (null != objDevFlags)
                {
                    _nVMSDevType = objDevFlags._nVMSDevType;
                }

                // Registration comes last, so an exception above skips it and the previous dialog
                // stays open.
                EnsureSetupWnd();
            }
            catch (Exception ex)
            {
                CynoNia.Model.Wins.ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
            finally
            {
                // Runs even when loading threw, so the map can hold partly filled parameters; an
                // existing entry for the key is overwritten, leaving the key bound to the latest
                // dialog's parameters.
                try
                {
                    if (false == _dicDevKeyToSetupParams.ContainsKey(sDevUniqueKey))
                    {
                        _dicDevKeyToSetupParams.TryAdd(sDevUniqueKey, _objDevParams);
                    }
                    else
                    {
                        _dicDevKeyToSetupParams[sDevUniqueKey] = _objDevParams;
                    }
                }
                catch (Exception ex)
                {
                    CynoNia.Model.Wins.ExceptionHelper.ExceptionParser(false, ref ex, true);
                }
            }
        }

        /// <summary>
        /// The common parameters come back non-null unless their constructor throws, but the device
        /// parameters stay null when the map is missing or empty, the latest key is empty or
        /// unmapped, or the stored parameters yield no flags; only the device types are copied from
        /// the flags.
        /// </summary>
        public static void GetSetupDevParams(out SetupViewDevParams objDevParams, out SetupViewCommonParams objDevSetupParams)
        {
            objDevParams = null;
            objDevSetupParams = null;
            try
            {
                objDevSetupParams = new SetupViewCommonParams();
                if (null == _dicDevKeyToSetupParams || _dicDevKeyToSetupParams.Count <= 0) return;
                if (StringHelper.IsEmpty(ref _sLatestDevUniqueKey)) return;
                if (false == _dicDevKeyToSetupParams.ContainsKey(_sLatestDevUniqueKey)) return;

                DevFlagsFromVMS objDevFlags = null;
                _dicDevKeyToSetupParams[_sLatestDevUniqueKey]?.GetDevFlagsFromVMS(ref objDevFlags);
                if (null == objDevFlags) return;
                objDevParams = _dicDevKeyToSetupParams[_sLatestDevUniqueKey];
                objDevSetupParams._objDevTypesFromVMS = objDevFlags._objDevTypesFromVMS;
            }
            catch (Exception ex)
            {
                CynoNia.Model.Wins.ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// Shows the wait mask when the latest device has no parameters or its availability check
        /// returns false, choosing the IPC or NVR view from the registered dialog's type; it
        /// expects at least one dialog to have been constructed so the map exists.
        /// </summary>
        public static void CheckUIAtChildLoad()
        {
            try
            {
                if (StringHelper.IsEmpty(ref _sLatestDevUniqueKey)) return;
                if (false == _dicDevKeyToSetupParams.ContainsKey(_sLatestDevUniqueKey)) return;

                SetupViewDevParams objDevParams = _dicDevKeyToSetupParams[_sLatestDevUniqueKey];
                if (null == objDevParams || false == SetupViewDevParams.IsDevAvailablePsFirstParamFalseIsSendCmd(ref objDevParams, true, true, false))
                {
                    if (VMSDevType.VMS_DEV_IPC == _objDevSetupWindow._nVMSDevType)
                    {
                        IPCSetupContentView.SetWaitAWhileMask(true, true, 0);
                    }
                    else
                    {
                        NVRSetupContentView.SetWaitAWhileMask(true, true, 0);
                    }
                }
            }
            catch (Exception ex)
            {
                CynoNia.Model.Wins.ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        public static void CloseSetupWindow()
        {
            try
            {
                if (null == _objDevSetupWindow) return;
                // Invoke runs the close on the window's UI thread and waits, so callers on other
                // threads can close it.
                _objDevSetupWindow.Dispatcher.Invoke(new Action(() =>
                {
                    _objDevSetupWindow.Close();
                }));
            }
            catch (Exception ex)
            {
                CynoNia.Model.Wins.ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// The content view matches the type read in InitView; everything in the finally block
        /// still runs if adding the view or refreshing fails.
        /// </summary>
        private void HandleLoaded(object sender, RoutedEventArgs e)
        {
            try
            {
                if (VMSDevType.VMS_DEV_IPC == _nVMSDevType)
                {
                    SetupContentGrid.Children.Add(new IPCSetupContentView());
                }
                else
                {
                    SetupContentGrid.Children.Add(new NVRSetupContentView());
                }

                SetupWindowHelperEx.RefreshSetupParameters(false);

                DebugSdkCallInfoWnd.ShowDebugWnd();
            }
            catch (Exception ex)
            {
                CynoNia.Model.Wins.ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
            finally
            {
                try
                {
                    DeviceSetupModule objModule = null;
                    if(null != (objModule = DeviceSetupModule.GetDeviceSetupModule()))
                    {
                        // The setup module becomes the binding source only when one exists; its
                        // status is initialised for this dialog's device key.
                        DataContext = objModule;
                        objModule.InitStatus(_objDevParams?._sDevUniqueKey);
                    }
                    // Close handlers are attached only once loading has happened, so a dialog
                    // closed before Loaded runs neither handler.
                    Closed += OnClosed;
                    Closing += OnClosing;
                    // Resets the upgrade progress for this device to the initial status with a
                    // value of 0.
                    DeviceSetupModule.SetUpgradeProgress(_objDevParams._sDevUniqueKey, SetupWindowUpgradeStatus.InitStatus, 0);
                }
                catch (Exception ex)
                {
                    CynoNia.Model.Wins.ExceptionHelper.ExceptionParser(false, ref ex, true);
                }
            }
        }

        /// <summary>
        /// After the window is gone, parameters are refreshed again and the module's operating key
        /// is cleared.
        /// </summary>
        private void OnClosed(object sender, EventArgs e)
        {
            try
            {
                SetupWindowHelperEx.RefreshSetupParameters(true);
                DeviceSetupModule objModule = null;
                if (null != (objModule = DeviceSetupModule.GetDeviceSetupModule()))
                {
                    objModule._DevOperatingUniqueKey = "";
                }
            }
            catch (Exception ex)
            {
                CynoNia.Model.Wins.ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// A normal close therefore runs RefreshSetupParameters(true) twice, here and in OnClosed.
        /// </summary>
        private void OnClosing(object sender, System.ComponentModel.CancelEventArgs cancelEventArgs)
        {
            try
            {
                SetupWindowHelperEx.RefreshSetupParameters(true);
            }
            catch (Exception ex)
            {
                CynoNia.Model.Wins.ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }
        /// <summary>
        /// Closing here goes through the same Closing and Closed handlers as a close by the user.
        /// </summary>
        private void HandleNotifyDevDeleted(object sender, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                Close();
            }
            catch (Exception ex)
            {
                CynoNia.Model.Wins.ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        #endregion
    }
}
