/*
 * Tracks the triggers that refresh a device's status UI and throttles connect indicator updates;
 * each check consumes its state when it returns true, so each trigger yields one refresh.
 */
using CynoNia.Model.Wins;
using System;
using System.Windows;
using System.Windows.Media.Animation;

namespace CynoNia.Defines
{
	public class DevConnectionStatus
	{
		public const int _nDevInterfaceMaxFailCount = 5;
		public int _nDevInterfaceFailCount = 0; /* Real Prevent Too many fail query. */

		public bool _bIsNeedReconnect = false;
		public bool _bIsFirstConnect = true;
		public bool _bIsNeedChangePwd = false;
		public bool _bIsNeedUpdateUIStatus = false;
		public bool _bIsDifferentVMSPrivilege = false;
		public DateTime _objForceRefreshDevConnectUIInterval = DateTime.MinValue;

		/* For Last Worker Status */
		public DevPrivilegeUIStatus _nHasRefreshDevPrivilege = DevPrivilegeUIStatus.NeedRefreshStatus;

		/// <summary>
		/// Returns true once when any of the four triggers is set, then clears all four together,
		/// so a second call returns false until something sets a trigger again. The first call
		/// returns true because _bIsFirstConnect starts true.
		/// </summary>
		public bool IsNeedToRefreshDevStatusUI()
		{
			try
			{
				if (true == _bIsDifferentVMSPrivilege || true == _bIsNeedUpdateUIStatus ||
					true == _nHasRefreshDevPrivilege.Equals(DevPrivilegeUIStatus.NeedRefreshStatus) ||
					true == _bIsFirstConnect)
				{
					_bIsDifferentVMSPrivilege = false;
					_bIsNeedUpdateUIStatus = false;
					_bIsFirstConnect = false;
					_nHasRefreshDevPrivilege = DevPrivilegeUIStatus.HasRefreshedStatus;
					return true;
				}
			}
			catch (Exception ex)
			{
				ExceptionHelper.ExceptionParser(false, in ex, true);
			}
			return false;
		}

		public bool IsNeedToRefreshConnectUI()
		{
			try
			{
				// The time starts at DateTime.MinValue, so the first call returns true; after that
				// the method returns true at most once every 60 seconds.
				if (_objForceRefreshDevConnectUIInterval.CompareTo(DateTime.Now) <= 0)
				{
					_objForceRefreshDevConnectUIInterval = DateTime.Now.AddSeconds(60.0); /* indicator flashing delay!!! */
					return true;
				}
			}
			catch (Exception ex)
			{
				ExceptionHelper.ExceptionParser(false, in ex, true);
			}
			return false;
		}
	}
}
