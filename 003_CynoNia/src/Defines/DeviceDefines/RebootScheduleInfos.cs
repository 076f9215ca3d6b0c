/*
 * Carries a timed-reboot switch and an interval as plain properties, unvalidated.
 */
using Newtonsoft.Json;

namespace CynoNia.Defines.DeviceDefines
{
    public class RebootScheduleInfos
    {
        /// <summary>
        /// 定时重启数据，但是这个功能基本不再使用
        /// </summary>

        public bool bIsTimingReboot { get; set; }
        public int nIntervalRebootTime { get; set; }
    }
}
