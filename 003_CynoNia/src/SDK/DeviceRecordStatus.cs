/*
 * Keeps one device's recording choices (normal recording, alarm recording and alarm snapshots, all
 * off by default) together with its identifying details.
 */
using CynoNia.Model.Wins;

namespace CynoNia.SDK
{
	public class DeviceRecordStatus
	{
		public bool IsNeedRecord { get; set; } = false;
		public bool IsNeedAlarmRecord { get; set; } = false;
		public bool IsNeedAlarmSnapShot { get; set; } = false;
		public int Sequence { get; set; }
		public string IP { get; set; }
		public string Name { get; set; }
		public string ProductName { get; set; }
		public string UniqueKey { get; set; }
	}
}
