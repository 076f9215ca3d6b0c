/*
 * A WPF settings panel that loads basic client options from LocalConfigHelper and the system setup
 * module into its controls, then validates them and writes them back. HandleGetBasicSettings fills
 * the controls. SaveBasicSettings saves the snapshot path, then the record path, then the cruise
 * time, and stops at the first failure; after that it stores the stream type, decode options and
 * auto-startup flag. It resets the live windows when the stream type or the decode settings
 * change. The click handlers only change text boxes or open a URL, so nothing is stored until
 * SaveBasicSettings runs. Every method passes exceptions to ExceptionHelper.ExceptionParser
 * instead of rethrowing them.
 */
using CyvaRia.ChildProc;
using CyvaRia.Model.FileRelated;
using CyvaRia.Protocol.Defines;
using CynoNia.Defines;
using CynoNia.Model.Others;
using CynoNia.Model.Wins;
using EvraVia.ViewsModule;
using EvraVia.ViewsModule.WebModule.CloudBusiness;
using EvraVia.ViewsModule.SystemSetupModule;
using System;
using System.Windows;
using System.Windows.Controls;
using static CynoNia.Model.WinApi.StringHelper;
using LiveWndManager = CyvaRia.StreamPlayer.LiveWndHelper.LiveWndManager;

namespace EvraVia.Views.SystemSetup.SystemSetupViews
{
    /// <summary>
    /// BasicSysSetupView.xaml 的交互逻辑
    /// </summary>
    public partial class BasicSysSetupView : UserControl
    {
        /// <summary>
        /// If InitializeComponent throws, the error is only reported, so the control still exists.
        /// Later calls to its named elements can then fail inside their own catch blocks.
        /// </summary>
        public BasicSysSetupView()
        {
            try
            {
                InitializeComponent();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }
        #region 处理方法

        /// <summary>
        /// Fills the controls from the current stored settings. It must run before
        /// SaveBasicSettings, or a save writes back whatever defaults the XAML controls hold.
        /// </summary>
        public void HandleGetBasicSettings()
        {
            try
            {
                SnapCapturePath.Text = LocalConfigHelper._ScreenShotPath;
                RecordPath.Text = LocalConfigHelper._RecordPath;
                LiveCruiseTime.Text = LocalConfigHelper._LiveCruiseTime + "";

                #region AI
                AIFaceDetectFromHour.ItemsSource = CommonDictionary._dic0To23Number;
                AIFaceDetectFromHour.SelectedValuePath = "Key";
                AIFaceDetectFromHour.DisplayMemberPath = "Value";
                // Setting -1 before 0 makes the assignment of 0 an actual change even when index 0
                // is already selected. The stored hours then replace this index below.
                AIFaceDetectFromHour.SelectedIndex = -1;
                AIFaceDetectFromHour.SelectedIndex = 0;
                AIFaceDetectToHour.ItemsSource = CommonDictionary._dic0To23Number;
                AIFaceDetectToHour.SelectedValuePath = "Key";
                AIFaceDetectToHour.DisplayMemberPath = "Value";
                AIFaceDetectToHour.SelectedIndex = -1;
                AIFaceDetectToHour.SelectedIndex = 0;
                #endregion

                #region 流类型
                // Each button compares against one enum value, so a stored type matching none of
                // the three leaves all of them unchecked. A save then stores SubStream.
                IsDefaultStreamType.IsChecked = LocalConfigHelper._PreviewStreamType == VMSVideoStreamType.AutoMode;
                IsMainStreamType.IsChecked = LocalConfigHelper._PreviewStreamType == VMSVideoStreamType.MainStream;
                IsSubStreamType.IsChecked = LocalConfigHelper._PreviewStreamType == VMSVideoStreamType.SubStream;
                #endregion

                // Auto-startup shows as off when the singleton or its module is missing.
                bool isEnableAutoStartup = false;
                if (SystemSetupModuleSingleton.Instance != null && SystemSetupModuleSingleton.Instance._objSystemSetupModule != null)
                {
                    isEnableAutoStartup = SystemSetupModuleSingleton.Instance._objSystemSetupModule._IsAutoStartupAtBoot;
                }

                IsHighCPUReminderBtn.IsChecked = LocalConfigHelper._IsHighCPUReminder;
                IsHardwareDecodeBtn.IsChecked = LocalConfigHelper._IsHardwareDecode;

                // The stored start and end hours are used directly as list indexes.
                // SaveBasicSettings stores the selected indexes, not the selected keys.
                AIFaceDetectFromHour.SelectedIndex = LocalConfigHelper._AIFaceFullAlertStartHour;
                AIFaceDetectToHour.SelectedIndex = LocalConfigHelper._AIFaceFullAlertEndHour;

                // A radio button is set only in software mode, so with hardware decoding on none
                // of the format buttons is checked, and a save then keeps the stored format.
                if (!LocalConfigHelper._IsHardwareDecode)
                {
                    switch ((Renderer.Core.FrameFormat)LocalConfigHelper._SoftwareType)
                    {
                        case Renderer.Core.FrameFormat.NV12:
                            IsSoftwareNV12DecodeBtn.IsChecked = true;
                            break;
                        case Renderer.Core.FrameFormat.YUY2:
                            IsSoftwareYUY2DecodeBtn.IsChecked = true;
                            break;
                        // Any stored value other than NV12 or YUY2 shows as YV12.
                        default:
                            IsSoftwareYV12DecodeBtn.IsChecked = true;
                            break;
                    }
                }

                IsAutoStartupAtBootBtn.IsChecked = isEnableAutoStartup;

                #region IsHardwareDecodeVisible
                // This flag is always true here, so the auto-startup grid is refreshed with the
                // same arguments on every load.
                bool isHardwareDecodeVisible = true;
                DialogHelper.RefreshUIVisibility(AutoStartupAbilityGrid, isHardwareDecodeVisible, false, 0.4);

                #endregion

                DialogHelper.RefreshUIVisibility(AIFaceDetectTimeGrid, false, false, 0.4);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// Returns false, without touching the stored path, when the box is empty or the directory
        /// check fails. Only a path that passes both checks replaces LocalConfigHelper._RecordPath.
        /// </summary>
        bool SaveRecordPath()
        {
            bool isSuccess = false;

            try
            {
                // The null-conditional read keeps the empty check from throwing when the element
                // is missing. IsEmpty takes the string by ref, so a local copy is passed.
                string recordPathText = RecordPath?.Text;
                if (RecordPath == null || IsEmpty(ref recordPathText))
                {
                    NotificationViewModule.TranslateMsgToNotify(VMSTaskType.DefaultTask, LanguageDefines._objOperateIsEmpty + "", 0);
                    return isSuccess;
                }
                string newRecordPath = RecordPath.Text;
                //校验文件夹是否存在
                if (!VMSFileHelper.JudgeNCreateDirectory(newRecordPath, RecordPathText.Text, VMSTaskType.DefaultTask, true))
                {
                    return isSuccess;
                }
                LocalConfigHelper._RecordPath = newRecordPath;
                isSuccess = true;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }

            return isSuccess;
        }

        /// <summary>
        /// Works the same way as SaveRecordPath, but for the screenshot path. Here the box's own
        /// text is also passed as the directory helper's second argument.
        /// </summary>
        bool SaveSnapPath()
        {
            bool isSuccess = false;

            try
            {
                string snapPathText = SnapCapturePath?.Text;
                if (SnapCapturePath == null || IsEmpty(ref snapPathText))
                {
                    NotificationViewModule.TranslateMsgToNotify(VMSTaskType.DefaultTask, LanguageDefines._objOperateIsEmpty + "", 0);
                    return isSuccess;
                }
                string newSnapPath = SnapCapturePath.Text;
                //校验文件夹是否存在
                if (!VMSFileHelper.JudgeNCreateDirectory(newSnapPath, SnapCapturePath.Text, VMSTaskType.DefaultTask, true))
                {
                    return isSuccess;
                }
                LocalConfigHelper._ScreenShotPath = newSnapPath;
                isSuccess = true;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }

            return isSuccess;
        }

        /// <summary>
        /// The order matters. The snapshot path is written before the record path is checked, so a
        /// bad record path still leaves the new snapshot path stored, and a bad cruise time leaves
        /// both paths stored. The method returns true only when every step runs without an early
        /// return or exception.
        /// </summary>
        public bool SaveBasicSettings()
        {
            bool isSuccess = false;
            try
            {
                if (!SaveSnapPath())
                {
                    return isSuccess;
                }

                if (!SaveRecordPath())
                {
                    return isSuccess;
                }

                // A null text falls back to 5. A failed number check also stores 5 and aborts the
                // save, so the stream, decode and startup options below stay unchanged.
                if (LiveCruiseTime.Text == null)
                {
                    LocalConfigHelper._LiveCruiseTime = 5;
                }
                else
                {
                    if (!NumberValidationRule.CheckNumberRegex(LiveCruiseTime.Text, 4, LiveCruiseTime.Name, true, 5, 3600))
                    {
                        LocalConfigHelper._LiveCruiseTime = 5;
                        return isSuccess;
                    }
                    // Convert.ToInt32 throwing here is caught below, and the method returns false.
                    LocalConfigHelper._LiveCruiseTime = Convert.ToInt32(LiveCruiseTime.Text);
                }

                VMSVideoStreamType oldPreviewStreamType = GlobalDefines._nVMSVideoSavedStreamType;
                VideoListStyle oldListStyle = LocalConfigHelper._LiveVideoListStyle;
                GlobalDefines.CalcNewLiveStyle(oldListStyle, oldListStyle, oldPreviewStreamType);

                //实时视频的流类型（主子码流或自动）
                bool needUpdateVideoStyle = false;
                // These two flags are shared by both reset calls below: the video style is not
                // updated and the live window view is reset.
                bool needResetLiveWndView = true;
                VMSVideoStreamType oldStreamType = LocalConfigHelper._PreviewStreamType;
                // The buttons are checked in order: Default gives AutoMode, then Main gives
                // MainStream. Anything else, including no button checked, gives SubStream.
                LocalConfigHelper._PreviewStreamType = IsDefaultStreamType.IsChecked == true ? VMSVideoStreamType.AutoMode : (IsMainStreamType.IsChecked == true ? VMSVideoStreamType.MainStream : VMSVideoStreamType.SubStream);
                // Live windows reset only on an actual change. For example, MainStream saved again
                // as MainStream triggers no reset.
                if (oldStreamType != LocalConfigHelper._PreviewStreamType)
                {
                    LiveWndManager.ResetAllLiveUIStatus(needUpdateVideoStyle, needResetLiveWndView, false);
                }

                LocalConfigHelper._IsHighCPUReminder = true == IsHighCPUReminderBtn.IsChecked;
                LocalConfigHelper._AIFaceFullAlertStartHour = AIFaceDetectFromHour.SelectedIndex;
                LocalConfigHelper._AIFaceFullAlertEndHour = AIFaceDetectToHour.SelectedIndex;

                // The old values are taken before the fields are overwritten so that the
                // comparison below can detect a change.
                bool OldIsHardwareDecode = LocalConfigHelper._IsHardwareDecode;
                int OldSoftwareType = LocalConfigHelper._SoftwareType;

                LocalConfigHelper._IsHardwareDecode = true == IsHardwareDecodeBtn.IsChecked;
                if (IsSoftwareNV12DecodeBtn.IsChecked == true)
                {
                    LocalConfigHelper._SoftwareType = (int)Renderer.Core.FrameFormat.NV12;
                }
                else if (IsSoftwareYUY2DecodeBtn.IsChecked == true)
                {
                    LocalConfigHelper._SoftwareType = (int)Renderer.Core.FrameFormat.YUY2;
                }
                else if (IsSoftwareYV12DecodeBtn.IsChecked == true)
                {
                    LocalConfigHelper._SoftwareType = (int)Renderer.Core.FrameFormat.YV12;
                }
                // For example, turning hardware decoding off with NV12 selected changes both the
                // flag and possibly the format. This reset then runs with the decode flag set. It
                // can run in the same save as the stream-type reset above.
                if (OldIsHardwareDecode != LocalConfigHelper._IsHardwareDecode ||
                    OldSoftwareType != LocalConfigHelper._SoftwareType)
                {
                    bool needSetDecodeMirroForVideo = true;
                    LiveWndManager.ResetAllLiveUIStatus(needUpdateVideoStyle, needResetLiveWndView, needSetDecodeMirroForVideo);
                }
                // The checkbox is written only when the singleton and its module exist; otherwise
                // its value is dropped.
                bool IsAutoStartupAtBoot = true == IsAutoStartupAtBootBtn.IsChecked;
                if (SystemSetupModuleSingleton.Instance != null && SystemSetupModuleSingleton.Instance._objSystemSetupModule != null)
                {
                    SystemSetupModuleSingleton.Instance._objSystemSetupModule._IsAutoStartupAtBoot = IsAutoStartupAtBoot;
                }

                isSuccess = true;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
            return isSuccess;
        }
        #endregion

        #region 事件处理
        /// <summary>
        /// The picker result goes into the text box only when a non-empty folder was chosen. A
        /// cancelled dialog keeps the old text, and SaveSnapPath checks the folder later.
        /// </summary>
        void HandleSelectSnapPath(object sender, RoutedEventArgs e)
        {
            try
            {
                bool hasSelect = false;
                String fPath = "";

                FilesManager.GetDirectoryPath(ref hasSelect, ref fPath);
                if (hasSelect && fPath != null && fPath.Length > 0)
                {
                    SnapCapturePath.Text = fPath;
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// Same flow as HandleSelectSnapPath, but it fills the record path box that SaveRecordPath
        /// reads.
        /// </summary>
        void HandleSelectRecordPath(object sender, RoutedEventArgs e)
        {
            try
            {
                bool hasSelect = false;
                String fPath = "";

                FilesManager.GetDirectoryPath(ref hasSelect, ref fPath);
                if (hasSelect && fPath != null && fPath.Length > 0)
                {
                    RecordPath.Text = fPath;
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// Builds a request whose URL head is the test text box. It lets GetGotoCloudBusinessUrl
        /// complete the request by ref for the DNS test step, then opens it. A false result opens
        /// nothing.
        /// </summary>
        void HandleGotoUrl(object sender, RoutedEventArgs e)
        {
            try
            {
                IVYWebCommonReq objCloudWebReq = new IVYWebCommonReq()
                {
                    szCloudUrlHead = GotoUrlTestText.Text,
                };

                if (CloudWebBusiness.GetGotoCloudBusinessUrl(IVYWebGotoStep._IVYWebGotoStep_TestDNS, ref objCloudWebReq) == false)
                {
                    return;
                }
                // The request is passed by ref after GetGotoCloudBusinessUrl has filled it.
                CommProtocolCaller.IVYWeb_GoToUrl(false, ref objCloudWebReq, 1024, 768);

            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }
        #endregion

    }
}
