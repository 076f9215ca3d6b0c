/*
 * Holds the per-view state of a device setup screen: flags for init, save, load and FTP path, the
 * chosen operation and storage location, and the device's type information. The five type
 * properties keep no value of their own; each reads or writes through static DevTypesFromVMS
 * helpers on the shared _objDevTypesFromVMS object.
 */
using CyvaRia.Protocol.Defines;
using CynoNia;
using CynoNia.Defines;
using CynoNia.Model.Log;
using CynoNia.Model.TaskDispatcher;
using CynoNia.Model.Wins;
using CynoNia.SDK;

namespace CyvaRia.Defines
{
    public class SetupViewCommonParams
    {
        public bool _bIsInitedView = false;
        public bool _bIsSaveConfigs = false;
        public bool _bIsUserControlLoaded = false;
        public bool _bIsFtpPathSet = false;
        public SetupOperateType _nOperateType;
        public RECORD_STORE_LOCATION_PATH _nStoragePath;
        public DeviceSetupMenu _objDeviceSetupMenu = DeviceSetupMenu.None;

        /// <summary>
        /// Passing the field by ref lets the helper act on the stored object itself, even if
        /// DevTypesFromVMS is a struct.
        /// </summary>
        public DevSDKType _nDevSDKType
        {
            get => DevTypesFromVMS.GetDevSDKType(ref _objDevTypesFromVMS);
            set => DevTypesFromVMS.SetDevSDKType(ref _objDevTypesFromVMS, value);
        }

        public VMSDevType _nVMSDevType
        {
            get => DevTypesFromVMS.GetVMSDevType(ref _objDevTypesFromVMS);
            set => DevTypesFromVMS.SetVMSDevType(ref _objDevTypesFromVMS, value);
        }

        public SDKDefinedDevType _nSDKDefinedDevType
        {
            get => DevTypesFromVMS.GetSDKDefinedDevType(ref _objDevTypesFromVMS);
            set => DevTypesFromVMS.SetSDKDefinedDevType(ref _objDevTypesFromVMS, value);
        }

        public DevBrandType _nDevBrandType
        {
            get => DevTypesFromVMS.GetDevBrandType(ref _objDevTypesFromVMS);
            set => DevTypesFromVMS.SetDevBrandType(ref _objDevTypesFromVMS, value);
        }

        public DevKitType _nDevKitType
        {
            get => DevTypesFromVMS.GetDevKitType(ref _objDevTypesFromVMS);
            set => DevTypesFromVMS.SetDevKitType(ref _objDevTypesFromVMS, value);
        }

        /// <summary>
        /// Backing store for the five type properties above; replacing this object changes all five
        /// at once.
        /// </summary>
        public DevTypesFromVMS _objDevTypesFromVMS = new DevTypesFromVMS();

        // norvenix, bcd+, others ... unsupport seperate record and detect date,
        // when playback recorded video, there is only current recorded video
        public bool _bUnsupportSeperateRecordAndDetectDate = true;
    }
}
