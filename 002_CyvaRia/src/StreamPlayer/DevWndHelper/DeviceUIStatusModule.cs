/*
 * Holds bindable display state for a device entry. This covers whether it is an IPC device, its
 * connection status, flags for the setup, reconnect, move, delete, disk or SD and battery
 * indicators, upgrade flags, the device name, battery level and charging, and two left-cut widths.
 * Each property setter returns without notifying when the value is unchanged. Otherwise it stores
 * the value and calls the base class's OnPropertyChanged with the property's name, logging any
 * exception through ExceptionHelper. The two width fields are static, so all instances share them,
 * and static getters read them without an instance.
 */
using System;
using System.Windows;
using CynoNia.Defines;
using CynoNia.Model.Wins;
using CynoNia.MVVM;

namespace CyvaRia.StreamPlayer.DevWndHelper
{
    public class DeviceUIStatusModule : IVYBaseMvvmModule
    {
        /// <summary>
        /// Static, so every instance shares one value; default 15.
        /// </summary>
        private static int _nNVRChildLeftCutWidth = 15;
        /// <summary>
        /// Also static and shared; default 5.
        /// </summary>
        private static int _nDevWndCommLeftCutWidth = 5;
        /// <summary>
        /// Defaults to true, so a new instance counts as an IPC device until told otherwise.
        /// </summary>
        private bool _bIsIPCDevice = true;
        private bool _bIsShowSetupUI = false;
        private bool _bIsShowReconnUI = false;
        private bool _bIsDetectUpgradeVersion = false;
        private bool _bDevListNVRChanIsUpgrading = false;
        private bool _bDevListDeviceIsUpgrading = false;
        private bool _bIsShowMoveToUI = true;
        /// <summary>
        /// Starts at CONN_UI_NORMAL.
        /// </summary>
        private ConnectUIStatus _nConnectUIStatus = ConnectUIStatus.CONN_UI_NORMAL;
        private bool _bIsShowNVRDiskOrSDUI = true;
        private bool _bIsEnableNVRDiskOrSDUI = false;
        private bool _bIsShowDeleteUI = false;
        /// <summary>
        /// Default text until a name is assigned.
        /// </summary>
        private string _sDeviceName = "Device";
        private bool _bIsShowBatteryUI = false;
        private bool _bIsBatteryCharge = false;
        private bool _bIsMouseEnter = false;
        private bool _bIsShowBatteryPercent = false;
        /// <summary>
        /// Default 50; no setter checks the range, so any int is stored.
        /// </summary>
        private int _nBatteryQuantity = 50;
        private int _nBatteryQuantityValue = 0;
        private int _nBatteryChargeType = 0;
        public bool _IsIPCDevice
        {
            get { return this._bIsIPCDevice; }
            set
            {
                try
                {
                    if (this._bIsIPCDevice == value)
                    {
                        return;
                    }

                    this._bIsIPCDevice = value;
                    // The string must match the property name exactly, or bindings to it will not
                    // refresh. Renaming the property means changing this string too, here and in
                    // every setter below.
                    this.OnPropertyChanged("_IsIPCDevice");
                }
                catch (Exception ex)
                {
                    // If notifying throws, the exception is logged, but the new value is already
                    // stored because the assignment came first.
                    ExceptionHelper.ExceptionParser(false, ref ex, true);
                }
            }
        }

        /// <summary>
        /// Defaults to false and only records and announces the value; nothing here reacts to it.
        /// </summary>
        public bool _IsShowSetupUI
        {
            get { return this._bIsShowSetupUI; }
            set
            {
                try
                {
                    if (this._bIsShowSetupUI == value)
                    {
                        return;
                    }

                    this._bIsShowSetupUI = value;
                    this.OnPropertyChanged("_IsShowSetupUI");
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ref ex, true);
                }
            }
        }

        /// <summary>
        /// Default false and independent of _ConnectUIStatus; setting one never changes the other.
        /// </summary>
        public bool _IsShowReconnUI
        {
            get { return this._bIsShowReconnUI; }
            set
            {
                try
                {
                    if (this._bIsShowReconnUI == value)
                    {
                        return;
                    }

                    this._bIsShowReconnUI = value;
                    this.OnPropertyChanged("_IsShowReconnUI");
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ref ex, true);
                }
            }
        }

        /// <summary>
        /// Default false; like the other flags, it carries no side effects beyond notification.
        /// </summary>
        public bool _IsDetectUpgradeVersion
        {
            get { return this._bIsDetectUpgradeVersion; }
            set
            {
                try
                {
                    if (this._bIsDetectUpgradeVersion == value)
                    {
                        return;
                    }

                    this._bIsDetectUpgradeVersion = value;
                    this.OnPropertyChanged("_IsDetectUpgradeVersion");
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ref ex, true);
                }
            }
        }

        /// <summary>
        /// Kept apart from _DevListDeviceIsUpgrading, and both default to false; setting one never
        /// changes the other.
        /// </summary>
        public bool _DevListNVRChanIsUpgrading
        {
            get { return this._bDevListNVRChanIsUpgrading; }
            set
            {
                try
                {
                    if (this._bDevListNVRChanIsUpgrading == value)
                    {
                        return;
                    }

                    this._bDevListNVRChanIsUpgrading = value;
                    this.OnPropertyChanged("_DevListNVRChanIsUpgrading");
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ref ex, true);
                }
            }
        }

        public bool _DevListDeviceIsUpgrading
        {
            get { return this._bDevListDeviceIsUpgrading; }
            set
            {
                try
                {
                    if (this._bDevListDeviceIsUpgrading == value)
                    {
                        return;
                    }

                    this._bDevListDeviceIsUpgrading = value;
                    this.OnPropertyChanged("_DevListDeviceIsUpgrading");
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ref ex, true);
                }
            }
        }

        /// <summary>
        /// Defaults to true, unlike most of the show flags here.
        /// </summary>
        public bool _IsShowMoveToUI
        {
            get { return this._bIsShowMoveToUI; }
            set
            {
                try
                {
                    if (this._bIsShowMoveToUI == value)
                    {
                        return;
                    }

                    this._bIsShowMoveToUI = value;
                    this.OnPropertyChanged("_IsShowMoveToUI");
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ref ex, true);
                }
            }
        }

        /// <summary>
        /// Enum comparison, so re-assigning the current status raises no notification.
        /// </summary>
        public ConnectUIStatus _ConnectUIStatus
        {
            get { return this._nConnectUIStatus; }
            set
            {
                try
                {
                    if (this._nConnectUIStatus == value)
                    {
                        return;
                    }

                    this._nConnectUIStatus = value;
                    this.OnPropertyChanged("_ConnectUIStatus");
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ref ex, true);
                }
            }
        }

        /// <summary>
        /// Visible by default while _IsEnableNVRDiskOrSDUI starts false. The two flags are
        /// independent, so showing the item does not enable it.
        /// </summary>
        public bool _IsShowNVRDiskOrSDUI
        {
            get { return this._bIsShowNVRDiskOrSDUI; }
            set
            {
                try
                {
                    if (this._bIsShowNVRDiskOrSDUI == value)
                    {
                        return;
                    }

                    this._bIsShowNVRDiskOrSDUI = value;
                    this.OnPropertyChanged("_IsShowNVRDiskOrSDUI");
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ref ex, true);
                }
            }
        }

        public bool _IsEnableNVRDiskOrSDUI
        {
            get { return this._bIsEnableNVRDiskOrSDUI; }
            set
            {
                try
                {
                    if (this._bIsEnableNVRDiskOrSDUI == value)
                    {
                        return;
                    }

                    this._bIsEnableNVRDiskOrSDUI = value;
                    this.OnPropertyChanged("_IsEnableNVRDiskOrSDUI");
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ref ex, true);
                }
            }
        }

        public bool _IsShowDeleteUI
        {
            get { return this._bIsShowDeleteUI; }
            set
            {
                try
                {
                    if (this._bIsShowDeleteUI == value)
                    {
                        return;
                    }

                    this._bIsShowDeleteUI = value;
                    this.OnPropertyChanged("_IsShowDeleteUI");
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ref ex, true);
                }
            }
        }

        /// <summary>
        /// String equality compares content, so assigning an equal string raises nothing, while
        /// null is accepted and notified.
        /// </summary>
        public string _DeviceName
        {
            get { return this._sDeviceName; }
            set
            {
                try
                {
                    if (this._sDeviceName == value)
                    {
                        return;
                    }

                    this._sDeviceName = value;
                    this.OnPropertyChanged("_DeviceName");
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ref ex, true);
                }
            }
        }
        /// <summary>
        /// Default false. _IsShowBatteryPercent is a separate flag, so showing the battery does not
        /// also show its percentage.
        /// </summary>
        public bool _IsShowBatteryUI
        {
            get { return this._bIsShowBatteryUI; }
            set
            {
                try
                {
                    if (this._bIsShowBatteryUI == value)
                    {
                        return;
                    }

                    this._bIsShowBatteryUI = value;
                    this.OnPropertyChanged("_IsShowBatteryUI");
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ref ex, true);
                }
            }
        }
        /// <summary>
        /// Default false; nothing keeps it in step with _BatteryChargeType.
        /// </summary>
        public bool _IsBatteryCharge
        {
            get { return this._bIsBatteryCharge; }
            set
            {
                try
                {
                    if (this._bIsBatteryCharge == value)
                    {
                        return;
                    }

                    this._bIsBatteryCharge = value;
                    this.OnPropertyChanged("_IsBatteryCharge");
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ref ex, true);
                }
            }
        }

        /// <summary>
        /// Default false; the setter only stores and notifies and reads no input state itself.
        /// </summary>
        public bool _IsMouseEnter
        {
            get { return this._bIsMouseEnter; }
            set
            {
                try
                {
                    if (this._bIsMouseEnter == value)
                    {
                        return;
                    }

                    this._bIsMouseEnter = value;
                    this.OnPropertyChanged("_IsMouseEnter");
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ref ex, true);
                }
            }
        }
        public bool _IsShowBatteryPercent
        {
            get { return this._bIsShowBatteryPercent; }
            set
            {
                try
                {
                    if (this._bIsShowBatteryPercent == value)
                    {
                        return;
                    }

                    this._bIsShowBatteryPercent = value;
                    this.OnPropertyChanged("_IsShowBatteryPercent");
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ref ex, true);
                }
            }
        }
        /// <summary>
        /// No clamping: any int, including a negative one, is stored as given.
        /// </summary>
        public int _BatteryQuantity
        {
            get { return this._nBatteryQuantity; }
            set
            {
                try
                {
                    if (this._nBatteryQuantity == value)
                    {
                        return;
                    }

                    this._nBatteryQuantity = value;
                    this.OnPropertyChanged("_BatteryQuantity");
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ref ex, true);
                }
            }
        }
        /// <summary>
        /// Separate from _BatteryQuantity (default 0 versus 50); setting one does not update the
        /// other.
        /// </summary>
        public int _BatteryQuantityValue
        {
            get { return this._nBatteryQuantityValue; }
            set
            {
                try
                {
                    if (this._nBatteryQuantityValue == value)
                    {
                        return;
                    }

                    this._nBatteryQuantityValue = value;
                    this.OnPropertyChanged("_BatteryQuantityValue");
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ref ex, true);
                }
            }
        }
        /// <summary>
        /// Default 0; any int is accepted.
        /// </summary>
        public int _BatteryChargeType
        {
            get { return this._nBatteryChargeType; }
            set
            {
                try
                {
                    if (this._nBatteryChargeType == value)
                    {
                        return;
                    }

                    this._nBatteryChargeType = value;
                    this.OnPropertyChanged("_BatteryChargeType");
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ref ex, true);
                }
            }
        }

        /// <summary>
        /// Backed by a static field. A set through one instance changes the value for all
        /// instances, but only this instance raises the change notification.
        /// </summary>
        public int _NVRChildLeftCutWidth
        {
            get { return _nNVRChildLeftCutWidth;}
            set
            {
                try
                {
                    if (_nNVRChildLeftCutWidth == value)
                    {
                        return;
                    }

                    _nNVRChildLeftCutWidth = value;
                    this.OnPropertyChanged("_NVRChildLeftCutWidth");
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ref ex, true);
                }
            }
        }

        /// <summary>
        /// Reads the shared static width without an instance; returns 15 until some instance's
        /// setter changes it.
        /// </summary>
        public static int GetNVRChildLeftCutWidth()
        {
            int nNVRChildLeftCutWidth = 0;
            try
            {
                nNVRChildLeftCutWidth = _nNVRChildLeftCutWidth;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }

            return nNVRChildLeftCutWidth;
        }

        /// <summary>
        /// Static-backed like _NVRChildLeftCutWidth: the value is shared by all instances, and only
        /// the instance that set it notifies.
        /// </summary>
        public int _DevWndCommLeftCutWidth
        {
            get { return _nDevWndCommLeftCutWidth;}
            set
            {
                try
                {
                    if (_nDevWndCommLeftCutWidth == value)
                    {
                        return;
                    }

                    _nDevWndCommLeftCutWidth = value;
                    this.OnPropertyChanged("_DevWndCommLeftCutWidth");
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ref ex, true);
                }
            }
        }

        /// <summary>
        /// Returns 5 until it is changed through any instance.
        /// </summary>
        public static int GetDevWndCommLeftCutWidth()
        {
            int nDevWndCommLeftCutWidth = 0;
            try
            {
                nDevWndCommLeftCutWidth = _nDevWndCommLeftCutWidth;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }

            return nDevWndCommLeftCutWidth;
        }
        /// <summary>
        /// Construction
        /// </summary>
        public DeviceUIStatusModule() : base()
        {

        }
    }
}
