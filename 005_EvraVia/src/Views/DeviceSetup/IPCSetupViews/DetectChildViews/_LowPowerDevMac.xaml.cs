/*
 * Edits the third-party MAC address of a low-power device through one text box. InitView stores
 * the device and shared setup parameters once. GetUICfgs checks the box and copies it into the
 * shared MAC model. HandleSetting then either saves that model and reads it back, or only reads
 * it, depending on the save flag. A successful read writes the device's MAC back into the box, so
 * GetUICfgs should run before a save for the typed value to be sent.
 */
using CyvaRia.Defines;
using CyvaRia.SDKHelper.DeviceSetupBusiness;
using CynoNia.Defines.DeviceDefines;
using CynoNia.Model.Others;
using CynoNia.Model.Wins;
using System;
using System.Windows.Controls;

namespace EvraVia.Views.DeviceSetup.IPCSetupViews.DetectChildViews
{
	/// <summary>
	/// LowPowerDevMac.xaml 的交互逻辑
	/// </summary>
	public partial class LowPowerDevMac : UserControl
	{
		public LowPowerDevMac()
		{
			// The model is created before InitializeComponent and outside its try, so it exists
			// for the device calls even if loading the markup throws.
			_objLowPowerDevThirdMac = new LowPowerDevThirdMac();
			try
			{
				InitializeComponent();

			}
			catch (Exception ex)
			{
				ExceptionHelper.ExceptionParser(false, ref ex, true);
			}
		}
		//
		// Summary:
		//     inits ui
		public void InitView(in SetupViewDevParams objDevParams, ref SetupViewCommonParams objSetupViewCommonParams)
		{
			try
			{
				// Only the first call stores the parameters; later calls keep the original ones.
				if (_bIsInitedView)
				{
					return;
				}
				_bIsInitedView = true;
				_objDevParams = objDevParams;
				_objDevSetupParams = objSetupViewCommonParams;

			}
			catch (Exception ex)
			{
				ExceptionHelper.ExceptionParser(false, ref ex, true);
			}

		}

		public bool GetUICfgs()
		{
			bool bIsOK = false;
			try
			{
				// Invoke runs synchronously on the UI thread, so bIsOK is set by the lambda before
				// it is returned.
				this.Dispatcher.Invoke(() =>
				{
					bIsOK = TextCommonValidationRule.CheckLengthOnlyRegex(true, MacText.Text,
						"MAC Address", 128);
					// A failed check leaves the model unchanged and the method returns false.
					if (false == bIsOK)
					{
						return;
					}
					_objLowPowerDevThirdMac.macAddr = MacText.Text;
					// Every accepted MAC is sent with a fixed capture interval of 900.
					_objLowPowerDevThirdMac.captureInterval = 900;
				});
			}
			catch (Exception ex)
			{
				ExceptionHelper.ExceptionParser(false, ref ex, true);
			}
			return bIsOK;
		}

		public void HandleSetting(ref int nResult, ref string sNotification)
		{
			try
			{
				if (_objDevSetupParams._bIsSaveConfigs)
				{
					HandleSetLowPowerDevThirdMacInfos(ref nResult, ref sNotification);
					int nResultLowPower = 0;
					string sNotificationLowPower = string.Empty;
					// After saving, wait one second, then read back to refresh the box; the
					// read-back goes into locals, so the caller sees the save's result and
					// notification.
					System.Threading.Thread.Sleep(1000);
					HandleGetLowPowerDevThirdMacInfos(ref nResultLowPower, ref sNotificationLowPower);
				}
				else
				{
					HandleGetLowPowerDevThirdMacInfos(ref nResult, ref sNotification);
				}
			}
			catch (Exception ex)
			{
				ExceptionHelper.ExceptionParser(false, ref ex, true);
			}
		}

		private void HandleSetLowPowerDevThirdMacInfos(ref int nResult, ref string sNotification)
		{
			try
			{
				DevSetDetectionBusiness.HandleSetLowPowerDevThirdMacInfos(ref nResult, ref sNotification,
					ref _objDevParams, ref _objLowPowerDevThirdMac);
			}
			catch (Exception ex)
			{
				ExceptionHelper.ExceptionParser(false, ref ex, true);
			}
		}

		private void HandleGetLowPowerDevThirdMacInfos(ref int nResult, ref string sNotification)
		{
			try
			{
				DevSetDetectionBusiness.HandleGetLowPowerDevThirdMacInfos(ref nResult, ref sNotification,
					ref _objDevParams, ref _objLowPowerDevThirdMac);
				// On a nonzero result the box keeps its current text.
				if (nResult != 0)
				{
					return;
				}
				this.Dispatcher.Invoke(() =>
				{
					MacText.Text = _objLowPowerDevThirdMac.macAddr;
				});
			}
			catch (Exception ex)
			{
				ExceptionHelper.ExceptionParser(false, ref ex, true);
			}
		}

		private bool _bIsInitedView = false;
		private SetupViewDevParams _objDevParams;
		private SetupViewCommonParams _objDevSetupParams;
		/// <summary>
		/// 低功耗设备第三方MAC
		/// </summary>
		private LowPowerDevThirdMac _objLowPowerDevThirdMac = null;
	}
}
