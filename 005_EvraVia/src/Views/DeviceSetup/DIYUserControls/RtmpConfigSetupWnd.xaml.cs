/*
 * Edits one RTMP push entry in a popup window. SetRTMPConfig stores the entry, its sequence and
 * the device info, then queues InitViewUI to fill the URL, account, key, resolution and audio
 * controls at idle priority. The resolution and audio radio handlers write straight into the
 * shared config object. Name, URL and key are written only when HandleUploadRTMPConfig passes its
 * checks in order: account, URL, auth key, then uniqueness. On success it sets _bIsNeedToSave and
 * closes; cancel and the close button just close.
 */
using IVYAppSkin.Controls.WndStyle;
using CynoNia.Defines;
using CynoNia.Defines.CloudDefines;
using CynoNia.Defines.DeviceDefines;
using static CynoNia.Defines.LanguageDefines;
using CynoNia.Model.Others;
using CynoNia.Model.Wins;
using CynoNia.Model.WinApi;
using CynoNia.SDK;
using EvraVia.Model.Wins;
using EvraVia.ViewsModule;
using System;
using System.Windows;
using System.Windows.Threading;
using EvraVia.Views.DeviceSetup.IPCSetupViews.VideoChildViews;

namespace EvraVia.Views.DeviceSetup.DIYUserControls
{
    /// <summary>
    /// RtmpConfigSetupWnd.xaml 的交互逻辑
    /// </summary>
    public partial class RtmpConfigSetupWnd : IVYSimpleWindow
    {
        /// <summary>
        /// Becomes true only when HandleUploadRTMPConfig passes every check. Nothing in this window
        /// sets it back to false.
        /// </summary>
        public bool _bIsNeedToSave;
        /// <summary>
        /// The entry being edited, held by reference. The radio handlers and a successful upload
        /// change the caller's object directly, and cancelling does not undo resolution or audio
        /// choices already clicked.
        /// </summary>
        public DeviceRTMPConfigInfo? _objRTMPConfig;
        private DevBaseInfos? _objDevBaseInfos;
        /// <summary>
        /// Sequence of the RTMP entry edited, for the uniqueness check.
        /// </summary>
        private int _nViewSequence;

        public RtmpConfigSetupWnd()
        {
            // Stays -1 until SetRTMPConfig supplies the real sequence.
            this._nViewSequence = -1;

            try
            {
                InitializeComponent();

                DialogHelperEx.SetWndPopupStyle(this, false, false, true, null, true);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// A null config leaves the controls unfilled and makes every handler below return without
        /// change.
        /// </summary>
        public void SetRTMPConfig(int nViewSequence, in DeviceRTMPConfigInfo? objRTMPConfig, in DevBaseInfos? objDevBaseInfos)
        {
            try
            {
                _nViewSequence = nViewSequence;
                _objRTMPConfig = objRTMPConfig;
                _objDevBaseInfos = objDevBaseInfos;

                InitViewUI();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// Copies the config into the controls synchronously on the calling thread. It uses the
        /// same field-to-button mapping as InitViewUI.
        /// </summary>
        private void tm()
        {
            this.RtmpUrlText.Text = this._objRTMPConfig!.url;

            string strUrl = this._objRTMPConfig!.url;
            bool bIsFlag = StringHelper.IsEmpty(ref strUrl);
            if (bIsFlag == false)
            {
                this.RtmpAccountText.Text = this._objRTMPConfig.name;
                this.RtmpAuthKeyText.Text = this._objRTMPConfig.code;
            }

            switch (this._objRTMPConfig.resolution)
            {
                case 0:
                    this.QHDModeBtn.IsChecked = true;
                    break;
                case 1:
                    this.FHDModeBtn.IsChecked = true;
                    break;
                case 2:
                    this.HDModeBtn.IsChecked = true;
                    break;
                default:
                    this.BalanceModeBtn.IsChecked = true;
                    break;
            }

            if (this._objRTMPConfig.audio == 1)
            {
                this.AudioOnModeBtn.IsChecked = true;
            }
            else
            {
                this.AudioOffModeBtn.IsChecked = true;
            }
        }

        private void InitViewUI()
        {
            try
            {
                if (_objRTMPConfig == null)
                {
                    return;
                }

                // BeginInvoke at ApplicationIdle queues the fill until the dispatcher has no
                // higher-priority work such as layout or input, so SetRTMPConfig returns before
                // the controls are populated. An exception thrown inside the lambda is not caught
                // by the surrounding try, because the lambda runs later.
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    this.RtmpUrlText.Text = this._objRTMPConfig!.url;

                    string strUrl = this._objRTMPConfig!.url;
                    bool bIsFlag = StringHelper.IsEmpty(ref strUrl);
                    // Account and key are filled only when the URL is non-empty. Otherwise those
                    // two boxes are left untouched.
                    if (bIsFlag == false)
                    {
                        this.RtmpAccountText.Text = this._objRTMPConfig.name;
                        this.RtmpAuthKeyText.Text = this._objRTMPConfig.code;
                    }

                    // Stored index 0 selects QHD, 1 FHD and 2 HD. Any other value, such as 3 or
                    // -1, selects Balance.
                    switch (this._objRTMPConfig.resolution)
                    {
                        case 0:
                            this.QHDModeBtn.IsChecked = true;
                            break;
                        case 1:
                            this.FHDModeBtn.IsChecked = true;
                            break;
                        case 2:
                            this.HDModeBtn.IsChecked = true;
                            break;
                        default:
                            this.BalanceModeBtn.IsChecked = true;
                            break;
                    }

                    // Only 1 means audio on. 0 or any other value checks the off button.
                    if (this._objRTMPConfig.audio == 1)
                    {
                        this.AudioOnModeBtn.IsChecked = true;
                    }
                    else
                    {
                        this.AudioOffModeBtn.IsChecked = true;
                    }
                }), DispatcherPriority.ApplicationIdle);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        private void HandleAudioOnType(object sender, RoutedEventArgs e)
        {
            try
            {
                if (_objRTMPConfig == null)
                {
                    return;
                }

                // Written into the shared config immediately, not at save time.
                _objRTMPConfig.audio = 1;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        private void HandleAudioOffType(object sender, RoutedEventArgs e)
        {
            try
            {
                if (_objRTMPConfig == null)
                {
                    return;
                }

                // 0 turns audio off. InitViewUI treats any value but 1 as off.
                _objRTMPConfig.audio = 0;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        private void HandleSelectQHDType(object sender, RoutedEventArgs e)
        {
            try
            {
                if (_objRTMPConfig == null)
                {
                    return;
                }

                // The stored index comes from translating the mode's resolution text. The switch
                // in InitViewUI must stay in step with these results, so that a saved choice
                // reopens on the same button.
                int nQHDResolution = RTMPConfig.TranslateUISolutionToIndex("3840*2560");
                _objRTMPConfig.resolution = nQHDResolution;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        private void HandleSelectFHDType(object sender, RoutedEventArgs e)
        {
            try
            {
                if (_objRTMPConfig == null)
                {
                    return;
                }

                int nFHDResolution = RTMPConfig.TranslateUISolutionToIndex("2560*1440");
                _objRTMPConfig.resolution = nFHDResolution;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        private void HandleSelectHDType(object sender, RoutedEventArgs e)
        {
            try
            {
                if (_objRTMPConfig == null)
                {
                    return;
                }

                int nHDResolution = RTMPConfig.TranslateUISolutionToIndex("1920*1080");
                _objRTMPConfig.resolution = nHDResolution;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        private void HandleSelectBalanceType(object sender, RoutedEventArgs e)
        {
            try
            {
                if (_objRTMPConfig == null)
                {
                    return;
                }

                int nBalanceResolution = RTMPConfig.TranslateUISolutionToIndex("1280*720");
                _objRTMPConfig.resolution = nBalanceResolution;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        private void HandleUploadRTMPConfig(object sender, RoutedEventArgs e)
        {
            try
            {
                if (_objRTMPConfig == null)
                {
                    return;
                }

                // The title label texts are passed to the validators as field names.
                string tagName = RTMPNameTitle.Text;
                string strAccount = RtmpAccountText.Text;
                // The account must be non-empty. The auth key gets no such check further down, so
                // an empty key is allowed through.
                if (StringHelper.IsEmpty(ref strAccount))
                {
                    NotificationViewModule.TranslateMsgToNotify(VMSTaskType.VMSExceptionTask, _objEmptyNameNotice.ToString());
                    return;
                }
                int nLength = RtmpAccountText.Text.Length;
                // The limit is one below the box's MaxLength. With MaxLength 64, 63 characters
                // pass and 64 are rejected with the max-length notice.
                int nMaxLen = RtmpAccountText.MaxLength - 1;
                bool bIsFlag = nLength > nMaxLen;
                if (bIsFlag == true)
                {
                    NotificationViewModule.TranslateMsgToNotify(VMSTaskType.VMSExceptionTask, _objRtmpNameMaxLenNotice.ToString());
                    return;
                }
                else
                {
                    // Content is checked only after the plain length test passes. On failure the
                    // method returns and nothing is written to the config.
                    bIsFlag = TextCommonValidationRule.CheckLengthOnlyRegex(true, RtmpAccountText.Text, tagName, nMaxLen);
                    if (bIsFlag == false)
                    {
                        return;
                    }
                }

                string tagName2 = RTMPUrlTitle.Text;
                string strUrl = RtmpUrlText.Text;
                if (StringHelper.IsEmpty(ref strUrl))
                {
                    NotificationViewModule.TranslateMsgToNotify(VMSTaskType.VMSExceptionTask, _objRTMPUrlEmptyNotice.ToString());
                    return;
                }
                nLength = RtmpUrlText.Text.Length;
                // Same one-below-MaxLength limit, read from the URL box.
                nMaxLen = RtmpUrlText.MaxLength - 1;
                bIsFlag = nLength > nMaxLen;
                if (bIsFlag == true)
                {
                    NotificationViewModule.TranslateMsgToNotify(VMSTaskType.VMSExceptionTask, _objRtmpUrlMaxLenNotice.ToString());
                    return;
                }
                else
                {
                    // The URL format rule gets the same limit and field title as the length test
                    // above.
                    bIsFlag = NetworkSetValidationRule.CheckRtmpURLRegex(nMaxLen, RtmpUrlText.Text, tagName2, true);
                    if (bIsFlag == false)
                    {
                        return;
                    }
                }

                string tagName3 = RTMPAuthKeyTitle.Text;
                // An empty key has length 0 and passes this test, then goes on to the regex rule.
                nLength = RtmpAuthKeyText.Text.Length;
                nMaxLen = RtmpAuthKeyText.MaxLength - 1;
                bIsFlag = nLength > nMaxLen;
                if (bIsFlag == true)
                {
                    NotificationViewModule.TranslateMsgToNotify(VMSTaskType.VMSExceptionTask, _objRtmpCodeMaxLenNotice.ToString());
                    return;
                }
                else
                {
                    bIsFlag = TextCommonValidationRule.CheckLengthOnlyRegex(true, RtmpAuthKeyText.Text, tagName3, nMaxLen);
                    if (bIsFlag == false)
                    {
                        return;
                    }
                }

                // Runs last, after every field passes on its own. If it fails, nothing is written
                // and the window stays open.
                if (RTMPSet.CheckUniqueInputInfos(_nViewSequence, tagName, RtmpAccountText.Text, tagName2, RtmpUrlText.Text) == false)
                {
                    return;
                }

                // Fields are copied only now, after all checks, so any failed check leaves name,
                // URL and code unchanged in the config.
                this._bIsNeedToSave = true;
                _objRTMPConfig.name = RtmpAccountText.Text;
                _objRTMPConfig.url = RtmpUrlText.Text;
                _objRTMPConfig.code = RtmpAuthKeyText.Text;

                HandleClose();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        private void HandleCancel(object sender, RoutedEventArgs e)
        {
            try
            {
                HandleClose();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        private void HandleCloseView(object sender, RoutedEventArgs e)
        {
            try
            {
                HandleClose();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// Shared by save, cancel and the close button. Only the save path has set _bIsNeedToSave
        /// before closing.
        /// </summary>
        private void HandleClose()
        {
            try
            {
                this.Close();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }
    }
}
