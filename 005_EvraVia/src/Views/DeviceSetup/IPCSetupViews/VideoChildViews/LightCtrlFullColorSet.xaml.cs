/*
 * Reads a device's night-vision light mode, shows it as four mode buttons and writes the chosen
 * mode back. InitView stores the device and common setup parameters, and hides the all-off button
 * when the selected abilities report full-colour support. HandleSetting either saves and then
 * re-reads, or only reads, depending on the save flag. A read fills the config object that
 * GetUICfgs later edits from the buttons before a save sends it. Exceptions go to ExceptionHelper
 * instead of propagating.
 */
using CyvaRia.Defines;
using CyvaRia.SDKHelper.DeviceSetupBusiness;
using CynoNia.Defines;
using CynoNia.Defines.DeviceDefines;
using CynoNia.Model.Wins;
using System;
using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using System.Resources;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media.Animation;

namespace EvraVia.Views.DeviceSetup.IPCSetupViews.VideoChildViews
{
	/// <summary>
	/// LightCtrlFullColorSet.xaml 的交互逻辑
	/// </summary>
	public partial class LightCtrlFullColorSet : UserControl
	{
		private bool _bIsInitedView;
		private SetupViewDevParams _objDevParams;
		private SetupViewCommonParams _objDevSetupParams;
		/// <summary>
		/// 时间相关参数
		/// </summary>
		private TimeRelatedParams _objTimeRelatedParams;
		/// <summary>
		/// 设备灯光状态
		/// </summary>
		private DevLightState _objDevLightState;
		/// <summary>
		/// Each instance of this panel holds its own config object. It is filled by
		/// HandleGetNightVisionInfos, so GetUICfgs depends on a successful read having happened
		/// first.
		/// </summary>
		private IVYLightVisionModeConfig _objIVYLightVisionModeConfig;

		public LightCtrlFullColorSet()
		{
			_objTimeRelatedParams = new TimeRelatedParams();
			_objDevLightState = new DevLightState();

			try
			{
				InitializeComponent();
			}
			catch (Exception ex)
			{
				ExceptionHelper.ExceptionParser(false, ref ex, true);
			}
		}

		public void InitView(in SetupViewDevParams objDevParams, ref SetupViewCommonParams objSetupViewCommonParams)
		{
			try
			{
				_objDevParams = objDevParams;
				_objDevSetupParams = objSetupViewCommonParams;

				var pDeviceAbilities = default(CynoNia.SDK.DeviceAbilities);
				// An IPC uses its root abilities, anything else uses the NVR channel's abilities;
				// if the chosen object is null, the check below is false and the all-off button
				// stays visible.
				pDeviceAbilities = _objDevParams._IsOperatingIPC ? _objDevParams._objDeviceRootAbilities : _objDevParams._objNVRChanAbilities;
				if (pDeviceAbilities?._bFullColorFlag == true)
				{
					DialogHelper.RefreshUIVisibility(AllCloseModeBtn, false);
				}

				if (!_bIsInitedView)
				{
					_bIsInitedView = true;
				}
			}
			catch (Exception ex)
			{
				ExceptionHelper.ExceptionParser(false, ref ex, true);
			}
		}

		#region -- 设备端配置、请求接口 ----

		///<summary>
		///处理配置
		///</summary>
		///<param name="nResult">成功=0;错误码=小于0;警告码=大于0;</param>
		///<param name="sNotification">全局错误描述信息,从XML配置文件;也可以是SDK的错误描述;</param>
		public void HandleSetting(ref int nResult, ref string sNotification)
		{
			try
			{
				// On the save path the re-read uses its own result variables, so nResult and
				// sNotification report the write, not the refresh.
				if (_objDevSetupParams._bIsSaveConfigs)
				{
					//夜视模式
					_ = HandleSetNightVisionInfos(ref nResult, ref sNotification);

					//配置下去后会变化，所以重新获取
					var nTempResult = 0;
					var sTempNotifi = string.Empty;
					// Blocks the calling thread for one second before the re-read; on the UI
					// thread this would freeze the panel for that time.
					System.Threading.Thread.Sleep(1000);
					_ = HandleGetNightVisionInfos(ref nTempResult, ref sTempNotifi);
				}
				else
				{
					//夜视模式
					_ = HandleGetNightVisionInfos(ref nResult, ref sNotification);
				}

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
				// Dispatcher.Invoke runs the lambda synchronously, so bIsOK is settled before the
				// return. If no successful read has filled the config, the first assignment
				// throws, the exception is caught below and false is returned.
				Dispatcher.Invoke(() =>
				{
					// Buttons are tested in this order and the first checked one wins: auto gives
					// 1, full colour 2, infrared 4, otherwise 0. For example, infrared checked
					// stores 4 in both the config and nLedMode.
					if (IsAutoIVYNightModeBtn.IsChecked == true)
					{
						_objIVYLightVisionModeConfig.lightVisionMode = 1;
					}
					else if (FullColorNightModeBtn.IsChecked == true)
					{
						_objIVYLightVisionModeConfig.lightVisionMode = 2;
					}
					else if (InfraredNightModeBtn.IsChecked == true)
					{
						_objIVYLightVisionModeConfig.lightVisionMode = 4;
					}
					else
					{
						_objIVYLightVisionModeConfig.lightVisionMode = 0;
					}

					_objDevLightState.nLedMode = _objIVYLightVisionModeConfig.lightVisionMode;

					bIsOK = true;
				});
			}
			catch (Exception ex)
			{
				ExceptionHelper.ExceptionParser(false, ref ex, true);
			}
			return bIsOK;
		}

		///<summary>
		///获取夜视模式配置
		///</summary>
		///<param name="nResult">成功=0;错误码=小于0;警告码=大于0;</param>
		///<param name="sNotification">全局错误描述信息,从XML配置文件;也可以是SDK的错误描述;</param>
		///<returns>成功=0;错误码=小于0;警告码=大于0;</returns>
		private int HandleGetNightVisionInfos(ref int nResult, ref string sNotification)
		{
			try
			{
				// The out argument replaces the config object; when it comes back null the buttons
				// keep their previous state and the call's nResult is returned.
				DevSetVideoBusiness.HandleGetIVYLightVisionMode(ref nResult, ref sNotification, ref _objDevParams, out _objIVYLightVisionModeConfig);
				if (_objIVYLightVisionModeConfig == null)
				{
					return nResult;
				}

				Dispatcher.Invoke(() =>
				{
					// Values 0, 1, 2 and 4 check exactly one button; any other value, such as 3,
					// leaves all four unchecked, and a later GetUICfgs would turn that into 0.
					IsAutoIVYNightModeBtn.IsChecked = _objIVYLightVisionModeConfig.lightVisionMode == 1;
					FullColorNightModeBtn.IsChecked = _objIVYLightVisionModeConfig.lightVisionMode == 2;
					InfraredNightModeBtn.IsChecked = _objIVYLightVisionModeConfig.lightVisionMode == 4;
					AllCloseModeBtn.IsChecked = _objIVYLightVisionModeConfig.lightVisionMode == 0;
				});
			}
			catch (Exception ex)
			{
				ExceptionHelper.ExceptionParser(false, ref ex, true);
			}
			return nResult;
		}

		///<summary>
		///设置夜视模式配置
		///</summary>
		///<param name="nResult">成功=0;错误码=小于0;警告码=大于0;</param>
		///<param name="sNotification">全局错误描述信息,从XML配置文件;也可以是SDK的错误描述;</param>
		///<returns>成功=0;错误码=小于0;警告码=大于0;</returns>
		private int HandleSetNightVisionInfos(ref int nResult, ref string sNotification)
		{
			try
			{
				DevSetVideoBusiness.HandleSetIVYLightVisionMode(ref nResult, ref sNotification, ref _objDevParams, ref _objIVYLightVisionModeConfig);
			}
			catch (Exception ex)
			{
				ExceptionHelper.ExceptionParser(false, ref ex, true);
			}
			return nResult;
		}
		#endregion
	}
}
