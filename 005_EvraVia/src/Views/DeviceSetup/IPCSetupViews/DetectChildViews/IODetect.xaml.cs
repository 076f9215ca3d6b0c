/*
 * Runs the IO-detection page of device setup as a WPF UserControl that moves settings between its
 * controls and the device through DevSetDetectionBusiness. InitView runs once to store the shared
 * device parameters and the week-schedule control, then sets up sensitivity and the PC-sound
 * option. HandleSetting is called with a menu value: for IODetect it either loads device values
 * into the controls, or saves the values gathered by GetUICfgs and then loads again; for
 * IODetectEx it asks the device to clear its IO output. All methods catch exceptions and hand them
 * to ExceptionHelper.ExceptionParser.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using IVYAppSkin;
using CyvaRia;
using CyvaRia.Defines;
using CyvaRia.SDKHelper.DeviceSetupBusiness;
using CynoNia.Defines;
using CynoNia.Defines.DeviceDefines;
using CynoNia.Model.WinApi;
using CynoNia.Model.Wins;
using EvraVia.Model.VMSHelper;
using EvraVia.Model.Wins;
using EvraVia.ViewsModule.DeviceSetup;
using EvraVia.Views.DIYViews.SetupRelated;
using EvraVia.Views.DeviceSetup.DIYUserControls;

namespace EvraVia.Views.DeviceSetup.IPCSetupViews.DetectChildViews;

/// <summary>
/// IODetect.xaml 的交互逻辑
/// </summary>
public partial class IODetect : UserControl
{
    #region 全局变量和字段定义
    /// <summary>
    /// Filled by GetDetectionParamInInit in InitViewUI and passed to SetSensitivity when device
    /// values are loaded.
    /// </summary>
    private bool _bIsShow3LevelSenstivity = false;
    /// <summary>
    /// Makes InitView take effect only once, so later calls with other parameters are ignored.
    /// </summary>
    private bool _bIsInitedView = false;
    /// <summary>
    /// Stays null until InitView runs, and HandleSetting reads _bIsSaveConfigs from
    /// _objDevSetupParams, so InitView must come before any HandleSetting call.
    /// </summary>
    private SetupViewDevParams _objDevParams;
    private SetupViewCommonParams _objDevSetupParams;
    /// <summary>
    /// 侦测界面参数
    /// </summary>
    private DetectionRelatedParam _objVMSDetectUIParam = null;
    /// <summary>
    /// 电脑声音报警信息
    /// </summary>
    private PCAudioAlarmInfos _objPCAudioAlarmInfos = null;
    /// <summary>
    /// Passed by ref to DialogHelperEx.HandleEnlargeWeekSelectView, which may assign it.
    /// </summary>
    private UriView _UriView = null;  //显示布防的byte数组
    /// <summary>
    /// Given by InitView, and may be replaced through the ref argument in EnlargeWeekSelectView.
    /// </summary>
    private WeekDateSelect _objWeekDateSelect = null;  //布防控件
    /// <summary>
    /// Null until InitViewUI fills it by ref; HandleGetIODetectInfos calls SetSensitivity on it, so
    /// InitView must run first.
    /// </summary>
    private DetectionSensitivity _objDetectionSensitivity = null;  //共用的灵敏度UserControl控件（高中低）
    #endregion

    #region 构造方法
    public IODetect()
    {
        // These two objects are created before InitializeComponent, so they exist even if loading
        // the XAML throws.
        this._objVMSDetectUIParam = new DetectionRelatedParam();
        this._objPCAudioAlarmInfos = new PCAudioAlarmInfos();

        try
        {
            this.InitializeComponent();
        }
        catch (Exception ex)
        {
            ExceptionHelper.ExceptionParser(false, ref ex);
        }
    }
    #endregion

    #region 方法——外部调用
    /// <summary>
    /// 初始化页面和成员变量
    /// </summary>
    /// <param name="objDevParams"></param>
    /// <param name="objSetupViewCommonParams"></param>
    /// <param name="objWeekDateSelect"></param>
    public void InitView(in SetupViewDevParams objDevParams, ref SetupViewCommonParams objSetupViewCommonParams, ref WeekDateSelect objWeekDateSelect)
    {
        try
        {
            // A second call returns at once and keeps the first set of references.
            if (this._bIsInitedView)
                return;

            this._bIsInitedView = true;

            this._objDevParams = objDevParams;
            this._objDevSetupParams = objSetupViewCommonParams;
            this._objWeekDateSelect = objWeekDateSelect;

            // InitViewUI runs only after the fields above are set.
            this.InitViewUI();
        }
        catch (Exception ex)
        {
            ExceptionHelper.ExceptionParser(false, ref ex);
        }
    }

    /// <summary>
    /// 对外SDK调用接口
    /// </summary>
    /// <param name="nSetupMenuName"></param>
    /// <param name="nResult"></param>
    /// <param name="sNotification"></param>
    public void HandleSetting(DeviceSetupMenu nSetupMenuName, ref int nResult, ref string sNotification)
    {
        try
        {
            // Only these two menu values are handled; for any other value nResult and
            // sNotification are left as they came in.
            switch (nSetupMenuName)
            {
                case DeviceSetupMenu.IODetect:
                    {
                        // _bIsSaveConfigs chooses the path: false only loads from the device, true
                        // saves first and then loads.
                        if (!this._objDevSetupParams._bIsSaveConfigs)
                        {
                            //获取IO侦测回调
                            this.HandleGetIODetectInfos(ref nResult, ref sNotification);

                            break;
                        }

                        //设置IO侦测回调
                        this.HandleSetIODetectInfos(ref nResult, ref sNotification);

                        //获取下
                        int nGetResult = 0;
                        // The reload after saving writes to local variables, so the caller gets
                        // only the result and message of the save.
                        string sGetNotification = string.Empty;
                        // Blocks the calling thread for one second before reading the device again
                        // and refreshing the controls.
                        Thread.Sleep(1000);
                        this.HandleGetIODetectInfos(ref nGetResult, ref sGetNotification);
                        break;
                    }

                case DeviceSetupMenu.IODetectEx:
                    {
                        //报警请求
                        this.HandleClearIOOutputInfos(ref nResult, ref sNotification);
                        break;
                    }
            }
        }
        catch (Exception ex)
        {
            ExceptionHelper.ExceptionParser(false, ref ex);
        }
    }

    /// <summary>
    /// 获取检测页面的UI数据
    /// </summary>
    /// <param name="bIsDetectionEnabled"></param>
    /// <returns></returns>
    public bool GetUICfgs(out bool bIsDetectionEnabled)
    {
        // Stays false unless the UI-thread delegate runs to its end.
        bool bIsOK = false;
        bIsDetectionEnabled = false;

        try
        {
            bool bIsEnableDetect = false;
            // Dispatcher.Invoke is synchronous, so bIsEnableDetect and bIsOK, set inside the
            // delegate, can be read once it returns.
            this.Dispatcher.Invoke(new Action(() =>
            {
                this._objVMSDetectUIParam._bIsEnableIODetect = this.IsEnableIODetect.IsChecked.GetValueOrDefault();
                // Low maps to 0 and high to 1; if neither button is checked, _nSenstivity keeps
                // its earlier value.
                if (this.IsLowSensityIODetect.IsChecked.GetValueOrDefault())
                {
                    this._objVMSDetectUIParam._nSenstivity = 0;
                }
                else if (this.IsHighSensityIODetect.IsChecked.GetValueOrDefault())
                {
                    this._objVMSDetectUIParam._nSenstivity = 1;
                }

                // The cast to int drops any fractional part of the slider values.
                this._objVMSDetectUIParam._nTriggerInterval = (int)this.IODetectTrigger.Value;
                this._objVMSDetectUIParam._nSnapInterval = (int)this.IOSnapInterval.Value;

                /** 察看报警联动情况下的当前选择，进行联动
                 */
                //PC声音
                this._objPCAudioAlarmInfos._nDetectionPCAudioAlarmFlag = (uint)(this.IOPCSound.IsChecked.GetValueOrDefault() ? 1 : 0);

                //摄像机声音
                this._objVMSDetectUIParam._nDetectLinkage =
                    NumberHelper.SetBitValue(this._objVMSDetectUIParam._nDetectLinkage, 0, this.CameraSoundFlagCheckBox.IsChecked.GetValueOrDefault());

                //邮件
                this._objVMSDetectUIParam._nDetectLinkage =
                    NumberHelper.SetBitValue(this._objVMSDetectUIParam._nDetectLinkage, 1, this.EmailFlagCheckBox.IsChecked.GetValueOrDefault());

                //截图
                this._objVMSDetectUIParam._nDetectLinkage =
                    NumberHelper.SetBitValue(this._objVMSDetectUIParam._nDetectLinkage, 2, this.SnapFlagCheckBox.IsChecked.GetValueOrDefault());

                //录像
                this._objVMSDetectUIParam._nDetectLinkage =
                    NumberHelper.SetBitValue(this._objVMSDetectUIParam._nDetectLinkage, 3, this.RecordFlagCheckBox.IsChecked.GetValueOrDefault());

                //IO输出
                this._objVMSDetectUIParam._nDetectLinkage =
                    NumberHelper.SetBitValue(this._objVMSDetectUIParam._nDetectLinkage, 4, this.IOOutputCheckBox.IsChecked.GetValueOrDefault());

                // Linkage bits 0 to 4 and 7 follow the check boxes above (camera sound, email,
                // snapshot, record, IO output, push to phone).
                this._objVMSDetectUIParam._nDetectLinkage =
                    NumberHelper.SetBitValue(this._objVMSDetectUIParam._nDetectLinkage, 7, this.PushToPhoneFlagCheckBox.IsChecked.GetValueOrDefault());

                // Bit 9 is always set, whatever the controls show.
                this._objVMSDetectUIParam._nDetectLinkage =
                    NumberHelper.SetBitValue(this._objVMSDetectUIParam._nDetectLinkage, 9, true);

                // The record storage-path notice is shown only when detection is on and recording
                // is checked.
                if (this._objVMSDetectUIParam._bIsEnableIODetect)
                {
                    bIsEnableDetect = true;
                    if (this.RecordFlagCheckBox.IsChecked.GetValueOrDefault())
                    {
                        VMSDeviceUIHelper.PopupRecordSetCheckPathNotice(this._objDevSetupParams._bIsFtpPathSet,
                            this._objDevSetupParams._nStoragePath,
                            ref this._objDevParams._objDeviceInfo);
                    }
                }

                bIsOK = true;
            }));

            // Copied out only after Invoke returns; if an exception is thrown first, the out value
            // stays false.
            bIsDetectionEnabled = bIsEnableDetect;
        }
        catch (Exception ex)
        {
            ExceptionHelper.ExceptionParser(false, ref ex);
        }

        return bIsOK;
    }

    /// <summary>
    /// 设置布防时间数据
    /// </summary>
    /// <param name="szArea"></param>
    public void SetWeekDateSelectedArea(ref long[] szArea)
    {
        try
        {
            // Stores the caller's array reference, which the next save passes to the device along
            // with the other fields.
            this._objVMSDetectUIParam._szDetectScheduleTimeUI = szArea;
        }
        catch (Exception ex)
        {
            ExceptionHelper.ExceptionParser(false, ref ex);
        }
    }
    #endregion

    #region 方法——内部调用
    /// <summary>
    /// 初始化UI
    /// </summary>
    private void InitViewUI()
    {
        // GetDetectionParamInInit fills the sensitivity control, the three-level flag and whether
        // PC audio alarms can be sent; the PC-sound check box is shown only in the last case.
        try
        {
            //获取界面展示数据
            DetectSettingsView.GetDetectionParamInInit(ref this._objDetectionSensitivity, out this._bIsShow3LevelSenstivity, out this._objPCAudioAlarmInfos._bCanSendPCAudioAlarm);

            //设备支持PC声音选项，展示之，反之，不显示
            DialogHelper.RefreshUIVisibility(this.IOPCSound, this._objPCAudioAlarmInfos._bCanSendPCAudioAlarm);
        }
        catch (Exception ex)
        {
            ExceptionHelper.ExceptionParser(false, ref ex);
        }
    }

    /// <summary>
    /// 清理显示布防
    /// </summary>
    public void ClearWeekSelectGrid()
    {
        try
        {
            // The clearing runs on the grid's dispatcher, so it can be called from a worker
            // thread.
            this.WeekSelectGrid.Dispatcher.Invoke(new Action(() =>
            {
                // Children are cleared only when there are any.
                if (this.WeekSelectGrid.Children.Count > 0)
                    this.WeekSelectGrid.Children.Clear();
            }));
        }
        catch (Exception ex)
        {
            ExceptionHelper.ExceptionParser(false, ref ex);
        }
    }

    /// <summary>
    /// 初始化显示布防
    /// </summary>
    public void InitWeekSelectGrid()
    {
        try
        {
            this.WeekSelectGrid.Dispatcher.Invoke(new Action(() =>
            {
                // Clearing first leaves the shared _objWeekDateSelect as the only child, and it
                // also detaches that control if it was already in this grid.
                if (this.WeekSelectGrid.Children.Count > 0)
                    this.WeekSelectGrid.Children.Clear();

                this.WeekSelectGrid.Children.Add(this._objWeekDateSelect);
            }));
        }
        catch (Exception ex)
        {
            ExceptionHelper.ExceptionParser(false, ref ex);
        }
    }

    /// <summary>
    /// 获取IO侦测回调
    /// </summary>
    /// <param name="nResult"></param>
    /// <param name="sNotification"></param>
    /// <returns></returns>
    private int HandleGetIODetectInfos(ref int nResult, ref string sNotification)
    {
        try
        {
            //设置界面状态
            DevSetDetectionBusiness.HandleGetIODetectInfos(ref nResult, ref sNotification, ref this._objDevParams, ref this._objVMSDetectUIParam, ref this._objPCAudioAlarmInfos);
            // A non-zero result from the device skips every control update and is returned as it
            // is.
            if (nResult != 0)
                return nResult;

            // The controls are updated on the UI thread, since HandleSetting may run on another
            // thread.
            this.Dispatcher.Invoke(new Action(() =>
            {
                this.IsEnableIODetect.IsChecked = this._objVMSDetectUIParam._bIsEnableIODetect;
                this.IsNotEnableIODetect.IsChecked = !this._objVMSDetectUIParam._bIsEnableIODetect;

                //修改开启警戒线的状态，进而控制布防时间的状态
                ViewsModule.DeviceSetup.DeviceSetupModule objDeviceSetupModule;
                // GetDeviceSetupModule can return null, and then the schedule-visibility flag is
                // not changed.
                if ((objDeviceSetupModule = ViewsModule.DeviceSetup.DeviceSetupModule.GetDeviceSetupModule()) != null)
                    objDeviceSetupModule._IsShowDetectionSchedule = this._objVMSDetectUIParam._bIsEnableIODetect;

                //设置灵敏度信息
                this._objDetectionSensitivity.SetSensitivity(this._bIsShow3LevelSenstivity, this._objVMSDetectUIParam._nSenstivity);
                // Only 0 selects the low button; any other value, such as 2, selects high.
                if (this._objVMSDetectUIParam._nSenstivity == 0)
                {
                    this.IsLowSensityIODetect.IsChecked = true;
                }
                else
                {
                    this.IsHighSensityIODetect.IsChecked = true;
                }

                //设置触发间隔和抓拍间隔值
                this.IODetectTrigger.Value = this._objVMSDetectUIParam._nTriggerInterval + 5;
                this.IOSnapInterval.Value = this._objVMSDetectUIParam._nSnapInterval;

                //设置报警联动情况的状态
                this.CameraSoundFlagCheckBox.IsChecked = NumberHelper.GetBitValue(this._objVMSDetectUIParam._nDetectLinkage, 0);
                this.EmailFlagCheckBox.IsChecked = NumberHelper.GetBitValue(this._objVMSDetectUIParam._nDetectLinkage, 1);
                this.SnapFlagCheckBox.IsChecked = NumberHelper.GetBitValue(this._objVMSDetectUIParam._nDetectLinkage, 2);
                this.RecordFlagCheckBox.IsChecked = NumberHelper.GetBitValue(this._objVMSDetectUIParam._nDetectLinkage, 3);
                this.PushToPhoneFlagCheckBox.IsChecked = NumberHelper.GetBitValue(this._objVMSDetectUIParam._nDetectLinkage, 7);
                // Shifting right by four and masking with 1 reads linkage bit 4, the IO-output
                // flag.
                this.IOOutputCheckBox.IsChecked = (this._objVMSDetectUIParam._nDetectLinkage >> 4 & 0x1) != 0;
                // Any non-zero flag checks PC sound.
                this.IOPCSound.IsChecked = this._objPCAudioAlarmInfos._nDetectionPCAudioAlarmFlag != 0u;

                //设置布防时间
                this._objWeekDateSelect.SetClickedArea(RowColumnBlockDataType.RowColumnBlockDataType_Schedule, this._objVMSDetectUIParam._szDetectScheduleTime);
            }));
        }
        catch (Exception ex)
        {
            ExceptionHelper.ExceptionParser(false, ref ex);
        }

        // Returns the device result, which is also written back through the ref argument.
        return nResult;
    }

    /// <summary>
    /// 清除IO输出回调
    /// </summary>
    /// <param name="nResult"></param>
    /// <param name="sNotification"></param>
    /// <returns></returns>
    private int HandleClearIOOutputInfos(ref int nResult, ref string sNotification)
    {
        // Sends the clear request with the current device and detection parameters; the result
        // comes back through nResult and sNotification.
        try
        {
            //发起请求
            DevSetDetectionBusiness.HandleClearIOOutputInfos(ref nResult, ref sNotification, ref this._objDevParams, ref this._objVMSDetectUIParam);
        }
        catch (Exception ex)
        {
            ExceptionHelper.ExceptionParser(false, ref ex);
        }

        return nResult;
    }

    /// <summary>
    /// 设置IO侦测参数回调
    /// </summary>
    /// <param name="nResult"></param>
    /// <param name="sNotification"></param>
    /// <returns></returns>
    private int HandleSetIODetectInfos(ref int nResult, ref string sNotification)
    {
        // Sends the fields last filled by GetUICfgs and SetWeekDateSelectedArea, so those must be
        // called before saving.
        try
        {
            //设置参数
            DevSetDetectionBusiness.HandleSetIODetectInfos(ref nResult, ref sNotification,
                ref this._objDevParams, ref this._objVMSDetectUIParam, ref this._objPCAudioAlarmInfos);
        }
        catch (Exception ex)
        {
            ExceptionHelper.ExceptionParser(false, ref ex);
        }

        // The return value matches the ref argument; HandleSetting uses only the ref one.
        return nResult;
    }
    #endregion

    #region UI事件回调
    /// <summary>
    /// 清除IO报警输出
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void HandleClearIOAlarmOutput(object sender, RoutedEventArgs e)
    {
        // The clear is not called directly but handed to DetectSettingsView.DoTaskManagePatcher
        // with IODetectEx, which leads back to the IODetectEx branch of HandleSetting.
        try
        {
            // Clicks that come before InitView are ignored.
            if (this._objDevSetupParams == null)
                return;

            //处理清除IO侦测回调的信息
            DetectSettingsView.DoTaskManagePatcher(DeviceSetupMenu.IODetectEx);
        }
        catch (Exception ex)
        {
            ExceptionHelper.ExceptionParser(false, ref ex);
        }
    }

    /// <summary>
    /// 放大布防页面
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void EnlargeWeekSelectView(object sender, RoutedEventArgs e)
    {
        try
        {
            // Both the view and the schedule control go by ref, so the helper may replace either
            // one.
            DialogHelperEx.HandleEnlargeWeekSelectView(this.WeekSelectGrid, ref this._UriView, ref this._objWeekDateSelect);
        }
        catch (Exception ex)
        {
            ExceptionHelper.ExceptionParser(false, ref ex);
        }
    }
    #endregion
}
