using CynoNia.Model.Wins;
using CynoNia.SDK;
using System.Security.Policy;
using System.Windows;

namespace CynoNia.Defines
{
    /* Let others execute commands serially, and have process control. */
    public class LiveBusinessParameters
    {
        public bool _bCommonBooleanValue = false;
        public bool _bIsStopRecord = false;
        public VMSTaskType _nPushDstExcuteType = VMSTaskType.DefaultTask;
        public SDK.RecordType _nRecordType;
        public DevConnectStatus _nDevStatus = DevConnectStatus.IsConnecting;
        public int _nPushDstExcuteCommonCmdId = 0;

        /// <summary>
        /// Upper bound in milliseconds to wait for a device to connect or an SD card to be plugged.
        /// </summary>
        public int _nExcuteMaxDelayMillsecs = 1000; /* Wait connect devices, Sd card pulg*/
        public string _sNotifyTitle = null;
        public string _sNotifyMessage = null;
        /// <summary>
        /// Carries a command-specific payload; the receiver must know its real type.
        /// </summary>
        public object _objDynamicObject = null;
    }
}
