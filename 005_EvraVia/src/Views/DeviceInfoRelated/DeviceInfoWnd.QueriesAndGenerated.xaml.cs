using CyvaRia.SDKHelper;
using CyvaRia.StreamPlayer.LiveWndHelper;
using CynoNia.Defines;
using CynoNia.Model.WinApi;
using CynoNia.Model.Wins;
using CynoNia.SDK;
using EvraVia.ViewsModule.DeviceManagerModule;
using EvraVia.ViewsModule.WebModule;
using System;
using System.CodeDom.Compiler;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using VMSDatabase.Model.Database;
using DeviceDefines = CynoNia.Defines.DeviceDefines;
using DeviceSetupBusiness = CyvaRia.SDKHelper.DeviceSetupBusiness;

namespace EvraVia.Views.DeviceInfoRelated
{
  public partial class DeviceInfoWnd : UserControl, IDisposable, IComponentConnector
  {
    private void DoInternalActiveCloudServiceTask(ref DevBaseInfos objDevBaseInfos)
    {
      try
      {
        if (this.IsDevForShareUsageOnly())
          return;
        if (DateTime.Now.CompareTo(this._objActivateCloudInterval) <= 0)
          return;
        this._objActivateCloudInterval = DateTime.Now.AddSeconds(10.0);
        DevFlagsFromCloud objDevFlagsFromCloud = null;
        if (this._objDevParams?.GetDevFlagsFromCloud(ref objDevFlagsFromCloud) == null)
          return;
        if (!objDevFlagsFromCloud._bHasActivatePush || !objDevFlagsFromCloud._bHasActivateStorageInCloudNDev)
          DeviceCmdManagerEx.ActivatePushNStorageInfos(in this._objDevParams);
        string sAuthKeyWant;
        if (!CloudBusinessModule.IsCloudUpperAuthKeysContainsDevice(ref objDevBaseInfos, out sAuthKeyWant))
          return;
        CloudBusinessModule.ActivateCloudStorageNPush(ref objDevBaseInfos);
      }
      catch (Exception ex)
      {
        ExceptionHelper.ExceptionParser(false, ref ex, true);
      }
    }

    private void DoInteralCloudQueryUpgradeVersionTask(
      in DevFlagsFromVMS objDevFlagsFromVMS,
      in DevInfoInDb objDevInfoInDb)
    {
      bool bHasQueriedUpgradeVersion = false;
      int nCloudErrCode = 0;
      try
      {
        if (this.IsDevForShareUsageOnly())
        {
          if (this._objDevWndUIModule != null)
            this._objDevWndUIModule._IsDetectUpgradeVersion = false;
          return;
        }
        if (objDevFlagsFromVMS == null || objDevInfoInDb == null)
          return;
        string sCurrentVersion = objDevInfoInDb?.HardwareVersion + "_" + objDevInfoInDb?.FirmwareVersion;
        if (!StringHelper.Compare(this._sLastQueryCloudUpgradeVersion, sCurrentVersion, false) || objDevFlagsFromVMS._nDevUpgradeStatus == DevUpgradeStatus.CheckCloudAfterUpgrade || DateTime.Now.CompareTo(this._objCloudUpgradeDetectInterval) > 0)
        {
          this._sLastQueryCloudUpgradeVersion = sCurrentVersion;
          bHasQueriedUpgradeVersion = true;
          string sDevNewUpgradeVersion;
          bool bIsDetectNewUpgradeVersion;
          bool bIsNVRChanRefreshUIFlag;
          bool bIsForceUpgradeFlag;
          string sDevOnlineUpgradeDetails;
          string sNVRChanOnlineUpgradeDetails;
          CloudBusinessModule.QueryIfDevHasNewUpgradeVersion(in this._objDevParams, in objDevFlagsFromVMS, in objDevInfoInDb, out nCloudErrCode, out sDevNewUpgradeVersion, out sDevOnlineUpgradeDetails, out sNVRChanOnlineUpgradeDetails, out bIsDetectNewUpgradeVersion, out bIsNVRChanRefreshUIFlag, out bIsForceUpgradeFlag);
          objDevFlagsFromVMS._sDevOnlineUpgradeDetails = sDevOnlineUpgradeDetails;
          objDevFlagsFromVMS._sNVRChanOnlineUpgradeDetails = sNVRChanOnlineUpgradeDetails;
          objDevFlagsFromVMS._bIsDetectNewUpgradeVersion = bIsDetectNewUpgradeVersion;
          objDevFlagsFromVMS._bIsForceUpgradeFlag = bIsForceUpgradeFlag;
          objDevFlagsFromVMS._bIsNVRChanDetectNewUpgradeVersion = bIsNVRChanRefreshUIFlag;
        }
        if (objDevFlagsFromVMS._nVMSDevType == VMSDevType.VMS_DEV_IPC)
        {
          LiveWndManager.RefreshPlayerUIIcon(ref this._objDevInfoInPlayer);
          this._objDevWndUIModule._IsDetectUpgradeVersion = objDevFlagsFromVMS._bIsDetectNewUpgradeVersion;
        }
        else
          this._objNVRChanLiveParent.SetIsDetectUpgradeVersion(objDevFlagsFromVMS._nDevUpgradeStatus == DevUpgradeStatus.UpgradeStatus_HasDetectNewVersion, objDevFlagsFromVMS._bIsDetectNewUpgradeVersion, objDevFlagsFromVMS._bIsNVRChanDetectNewUpgradeVersion);
      }
      catch (Exception ex)
      {
        ExceptionHelper.ExceptionParser(false, ref ex, true);
      }
      finally
      {
        try
        {
          if (bHasQueriedUpgradeVersion)
          {
            objDevFlagsFromVMS.SetDevUpgradeStatus(DevUpgradeStatus.None);
            if (nCloudErrCode == 1)
              this._objCloudUpgradeDetectInterval = DateTime.Now.AddMinutes(5.0);
            else if (nCloudErrCode == 65825)
              this._objCloudUpgradeDetectInterval = DateTime.Now.AddMinutes(30.0);
            else
              this._objCloudUpgradeDetectInterval = DateTime.Now.AddMinutes(15.0);
          }
        }
        catch (Exception ex)
        {
          ExceptionHelper.ExceptionParser(false, ref ex, true);
        }
      }
    }

    private void CheckDevConnectStatus(ref uint nSDKErrorCount, ref DevConnectStatus nDevConnectStatus)
    {
      bool bIsLogined = false;
      try
      {
        if (this._objDevConnectStatus._bIsNeedChangePwd)
        {
          if (this._nIsFirstConfirmErrAccount == 0)
            this.HandleReconnectOrAccountCheck(true);
        }
        else if (this._objDevConnectStatus._bIsNeedReconnect)
          nSDKErrorCount = 0U;
        DevFlagsFromVMS objDevFlagsFromVMS = null;
        if (this._objDevParams?.GetDevFlagsFromVMS(ref objDevFlagsFromVMS) == null)
          return;
        bIsLogined = !objDevFlagsFromVMS._bIsLogout;
        if (this._objDevConnectStatus._nHasRefreshDevPrivilege == DevPrivilegeUIStatus.IniteStatus && objDevFlagsFromVMS._bHasGetPrivilege)
          this._objDevConnectStatus._nHasRefreshDevPrivilege = DevPrivilegeUIStatus.HasRefreshedStatus;
      }
      catch (Exception ex)
      {
        ExceptionHelper.ExceptionParser(false, ref ex, true);
      }
      finally
      {
        try
        {
          if (bIsLogined)
            nDevConnectStatus = DevConnectStatus.IsOnline;
          else if (nDevConnectStatus == DevConnectStatus.NoneSet || nDevConnectStatus == DevConnectStatus.IsOnline)
            nDevConnectStatus = DevConnectStatus.IsDisconnected;
          else if (nDevConnectStatus == DevConnectStatus.IsDisconnected || nDevConnectStatus == DevConnectStatus.IsLogouted)
            nDevConnectStatus = DevConnectStatus.IsLogouted;
        }
        catch (Exception ex)
        {
          ExceptionHelper.ExceptionParser(false, ref ex, true);
        }
      }
    }

    private void GetDeviceTime(ref int nResult)
    {
      try
      {
        DevBaseInfos objDevBaseInfos = null;
        DevFlagsFromVMS objDevFlagsFromVMS = null;
        this._objDevParams?.GetDevBaseInfos(ref objDevBaseInfos);
        this._objDevParams?.GetDevFlagsFromVMS(ref objDevFlagsFromVMS);
        if (objDevBaseInfos == null)
          return;
        string devErrMsg = string.Empty;
        DeviceCmdManager.HandleGetDeviceTime(ref nResult, ref devErrMsg, ref objDevBaseInfos, ref objDevFlagsFromVMS._objDeviceSystemTime);
      }
      catch (Exception ex)
      {
        ExceptionHelper.ExceptionParser(false, ref ex, true);
      }
    }

    private void GetDeviceInfo(ref int nResult)
    {
      try
      {
        nResult = DeviceInfoManager.GetDeviceInfos(this._objDevParams?._sDevUniqueKey, true, false, false);
        if (this._bHasRecvDevBatteryEvent || this._nDevKitType != DevKitType.LowPower)
          return;
        DeviceDefines.LowPowerDevBatteryQuantity objLowPowerDevBatteryQuantity = new DeviceDefines.LowPowerDevBatteryQuantity();
        int nRequestResult = 0;
        string sErrMsg = string.Empty;
        DeviceSetupBusiness.DevSetBasicBusiness.HandleGetBPIBatteryStatus(ref nRequestResult, ref sErrMsg, ref this._objDevParams, ref objLowPowerDevBatteryQuantity);
        if (nRequestResult != 0)
          return;
        this._bHasRecvDevBatteryEvent = true;
        this.AnalysisBatteryStatus(in objLowPowerDevBatteryQuantity);
      }
      catch (Exception ex)
      {
        ExceptionHelper.ExceptionParser(false, ref ex, true);
      }
    }

    private void GetDeviceStatus(
      ref bool bHasSDCard,
      ref DevBaseInfos objDevBaseInfos,
      ref int nResult)
    {
      try
      {
        if (this._nVMSDevType != VMSDevType.VMS_DEV_IPC)
          return;
        DevFlagsFromVMS objDevFlagsFromVMS = null;
        objDevBaseInfos.GetDevFlagsFromVMS(ref objDevFlagsFromVMS);
        string sErrMsg = string.Empty;
        if (this._objDevStatusInfos == null)
          this._objDevStatusInfos = new DeviceDefines.DevStatusInfos();
        bool bIsSDCardChanged = false;
        int nStatusResult = DeviceSetupBusiness.DevSetBasicBusiness.HandleGetDeviceStatus(ref nResult, ref sErrMsg, ref this._objDevParams, ref this._objDevStatusInfos);
        if (nStatusResult != 0)
          nResult = nStatusResult;
        if (objDevFlagsFromVMS != null && this._objDevStatusInfos != null && nStatusResult == 0)
        {
          DeviceDefines.DevStatusInfos objDevStatusInfos = this._objDevStatusInfos;
          bool bIsSDCardDiffer;
          if (objDevStatusInfos == null)
            bIsSDCardDiffer = true;
          else
            bIsSDCardDiffer = objDevStatusInfos.bHasSDCard != bHasSDCard;
          bIsSDCardChanged = bIsSDCardDiffer;
          bHasSDCard = this._objDevStatusInfos.bHasSDCard;
        }
        if (!bIsSDCardChanged)
          return;
        this.RefreshSharedDevAbilityUI(this._bDevUIIsConnectedFlag, ref objDevBaseInfos);
        this._objDevConnectStatus._bIsNeedUpdateUIStatus = true;
      }
      catch (Exception ex)
      {
        ExceptionHelper.ExceptionParser(false, ref ex, true);
      }
    }

    private void IntervalRefreshNVRChanInfos()
    {
      bool bHasChanListChanged = false;
      List<int> listChangedChans = null;
      BaseInfosFromDev objBaseInfosFromDev = null;
      try
      {
        if (DateTime.Now.CompareTo(this._objRefreshNVRChanListInterval) < 0)
          return;
        this._objRefreshNVRChanListInterval = DateTime.Now.AddMinutes(1.0);
        DevInfoInDb objDevInfoInDb = null;
        DevBaseInfos objDevBaseInfos = null;
        object objDevInfoInDbRet = this._objDevParams?.GetDevInfoInDb(ref objDevInfoInDb);
        object objDevBaseInfosRet = this._objDevParams?.GetDevBaseInfos(ref objDevBaseInfos);
        if (objDevInfoInDbRet == null || objDevBaseInfosRet == null)
          return;
        this._objDevParams?.GetBaseInfosFromDev(ref objBaseInfosFromDev);
        int nRequestResult = 267386882;
        int nErrCode = 267386882;
        string sErrMsg = string.Empty;
        DeviceDefines.NVRSearchedIPCList objIPCChildReq = new DeviceDefines.NVRSearchedIPCList();
        DeviceDefines.NVRSearchedIPCList objNVRSearchedIPCList = new DeviceDefines.NVRSearchedIPCList();
        DeviceSetupBusiness.DevSetBasicBusiness.HandleGetAddedIPCList(ref nRequestResult, ref nErrCode, ref sErrMsg, ref this._objDevParams, ref objIPCChildReq, ref objNVRSearchedIPCList);
        if (nRequestResult != 0 || nErrCode != 0 || objNVRSearchedIPCList == null)
          return;
        if (objNVRSearchedIPCList.list == null)
        {
          if (this._dicNVROnlineChanToName != null && this._dicNVROnlineChanToName.Count > 0)
          {
            bHasChanListChanged = true;
            this._dicNVROnlineChanToName.Clear();
          }
        }
        else
        {
          if (this._dicTempOnlineChansByIntervalTask == null)
            this._dicTempOnlineChansByIntervalTask = new ConcurrentDictionary<int, string>();
          else
            this._dicTempOnlineChansByIntervalTask.Clear();
          listChangedChans = new List<int>();
          string sChanUIName = string.Empty;
          List<int> listOfflineChans;
          foreach (DeviceDefines.NorvenixNVRChildNode norvenixNvrChildNode in objNVRSearchedIPCList.list)
          {
            try
            {
              if (norvenixNvrChildNode != null)
              {
                if (objDevBaseInfos._objDevFlagsFromVMS._nSDKDefinedDevType == SDKDefinedDevType.SDKDefinedDevType__NVD)
                {
                  if (norvenixNvrChildNode.isOnLine != 1)
                    continue;
                }
                else if (norvenixNvrChildNode.isOnline != 1)
                  continue;
                sChanUIName = this.GetNVRChanUIName(norvenixNvrChildNode.channel);
                if (this._nVMSDevType != VMSDevType.VMS_DEV_IPC)
                  sChanUIName = sChanUIName + "(" + norvenixNvrChildNode.devName + ")";
                this._dicTempOnlineChansByIntervalTask.TryAdd(norvenixNvrChildNode.channel, sChanUIName);
                if (!this._dicNVROnlineChanToName.ContainsKey(norvenixNvrChildNode.channel))
                {
                  bHasChanListChanged = true;
                  listChangedChans.Add(norvenixNvrChildNode.channel);
                }
                else if (this._dicNVROnlineChanToName[norvenixNvrChildNode.channel] != sChanUIName)
                {
                  bHasChanListChanged = true;
                  listChangedChans.Add(norvenixNvrChildNode.channel);
                }
              }
            }
            catch (Exception ex)
            {
              ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
          }
          if (this._dicTempOnlineChansByIntervalTask.Count != this._dicNVROnlineChanToName.Count)
            bHasChanListChanged = true;
          this.RefreshOnlineChanToDictionary(false, ref this._dicTempOnlineChansByIntervalTask, out listOfflineChans);
          listChangedChans.AddRange(listOfflineChans);
        }
      }
      catch (Exception ex)
      {
        ExceptionHelper.ExceptionParser(false, ref ex, true);
      }
      finally
      {
        try
        {
          if (bHasChanListChanged)
          {
            this._objNVRChanNewInfoSemaphore.Release();
            if (listChangedChans != null)
            {
              foreach (int chanNum in listChangedChans)
              {
                try
                {
                  if (objBaseInfosFromDev == null)
                    break;
                  objBaseInfosFromDev.SetNVRChanAbilityChangeFlag(chanNum);
                }
                catch (Exception ex)
                {
                  ExceptionHelper.ExceptionParser(false, ref ex, true);
                }
              }
            }
          }
        }
        catch (Exception ex)
        {
          ExceptionHelper.ExceptionParser(false, ref ex, true);
        }
      }
    }

    [DebuggerNonUserCode]
    [GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
    public void InitializeComponent()
    {
      if (this._contentLoaded)
        return;
      this._contentLoaded = true;
      Application.LoadComponent(this, new Uri("/EvraVia;component/views/deviceinforelated/deviceinfownd.xaml", UriKind.Relative));
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    [DebuggerNonUserCode]
    [GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
    [SuppressMessage("Microsoft.Design", "CA1033:InterfaceMethodsShouldBeCallableByChildTypes")]
    [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
    [SuppressMessage("Microsoft.Performance", "CA1800:DoNotCastUnnecessarily")]
    void IComponentConnector.Connect(int connectionId, object target)
    {
      switch (connectionId)
      {
        case 1:
          ((FrameworkElement) target).Loaded += new RoutedEventHandler(this.UserControlLoaded);
          ((UIElement) target).MouseEnter += new MouseEventHandler(this.HandleMouseEnterUI);
          ((UIElement) target).MouseLeave += new MouseEventHandler(this.HandleMouseLeaveUI);
          ((UIElement) target).PreviewMouseLeftButtonUp += new MouseButtonEventHandler(this.HandleDragDeviceToGroup);
          break;
        case 2:
          ((MenuItem) target).Click += new RoutedEventHandler(this.HandleReconnect);
          break;
        case 3:
          ((MenuItem) target).Click += new RoutedEventHandler(this.HandleSDManager);
          break;
        case 4:
          ((MenuItem) target).Click += new RoutedEventHandler(this.HandleDeleteDevice);
          break;
        case 5:
          ((MenuItem) target).Click += new RoutedEventHandler(this.DealDeviceSetupBusiness);
          break;
        case 6:
          this.DevInfoGrid = (Grid) target;
          break;
        case 7:
          this.UIForDispatchItem = (Line) target;
          break;
        case 8:
          this.DeviceInfoRelated = (Grid) target;
          break;
        case 9:
          ((UIElement) target).PreviewMouseLeftButtonDown += new MouseButtonEventHandler(this.HandleLeftButtonDown);
          break;
        case 10:
          ((UIElement) (IVYAppSkin.Controls.Button.IVYSysNormalBtn) target).PreviewMouseDown += new MouseButtonEventHandler(this.HandleDevicePictureDoubleClick);
          break;
        case 11:
          this.DevicePictureImgUI = (Image) target;
          this.DevicePictureImgUI.PreviewMouseDown += new MouseButtonEventHandler(this.HandleDevicePictureDoubleClick);
          break;
        case 12:
          this.IsDevConnectedBtn = (CheckBox) target;
          break;
        case 13:
          ((ButtonBase) (IVYAppSkin.Controls.Button.IVYSysNormalBtn) target).Click += new RoutedEventHandler(this.HandleLowPowerDeviceConnectAndPlay);
          break;
        case 14:
          this.CameraOperation = (StackPanel) target;
          break;
        case 15:
          this.CameraNameText = (TextBox) target;
          break;
        case 16:
          this.SetupDeviceBtn = (ToggleButton) target;
          this.SetupDeviceBtn.Click += new RoutedEventHandler(this.HandleIPCMoreOption);
          break;
        case 17:
          this.UpgradeDeviceBtn = (ToggleButton) target;
          this.UpgradeDeviceBtn.Click += new RoutedEventHandler(this.HandleDeviceUpgrade);
          break;
        default:
          this._contentLoaded = true;
          break;
      }
    }

    private void LoadDeviceThumbnail()
    {
      BitmapImage bitmapImage = DialogHelper.GetBitmapImageByStream(this._objDevInfoWndDatas._sThumbnailFullName, (int) this.DevicePictureImgUI.Width, (int) this.DevicePictureImgUI.Height);
      if (bitmapImage == null)
        return;
      if (this.DevicePictureImgUI.Source != null)
        this.DevicePictureImgUI.Source = null;
      this.DevicePictureImgUI.Source = bitmapImage;
      this.DevicePictureImgUI.Opacity = 1.0;
    }

    private void ShowErrorPwdNoticeUI()
    {
      try
      {
        this.RefreshErrorPwdNotice(true);
        this.EnsureModifyAccountWndUI();
      }
      catch (Exception ex)
      {
        ExceptionHelper.ExceptionParser(false, ref ex, true);
      }
    }
  }
}
