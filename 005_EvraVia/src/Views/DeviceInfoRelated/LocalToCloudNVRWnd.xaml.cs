/*
 * Shows a device's name and a toggle button, built in code, that triggers a request for a local
 * device through VMSExpandBarView with a completion callback. The constructor stores the device
 * key and hands it to a DevInfoInPlayer helper. On Loaded, the button visibility is applied from
 * _bIsShowSyncBtn and CheckIfPlayerInfoOK resolves the device to fill in its name. A click clears
 * the flag and starts the request, and the callback sets it again whatever the outcome. Every
 * handler passes its exceptions to ExceptionParser instead of letting them escape.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using CynoNia.Model.Wins;
using CynoNia.Defines;
using CynoNia.SDK;
using CyvaRia.SDKHelper;
using EvraVia.Views.MainWindowSplitDesign;
using static CynoNia.Model.Wins.ExceptionHelper;

namespace EvraVia.Views.DeviceInfoRelated
{
    public partial class LocalToCloudNVRWnd : UserControl
    {
        /// <summary>
        /// Looked up once by CheckIfPlayerInfoOK and then reused, so later checks skip the
        /// FindDevice lookup.
        /// </summary>
        DeviceInfo _objDeviceInfo;
        /// <summary>
        /// Drives the button visibility: true at start, false from a click until the callback runs.
        /// </summary>
        bool            _bIsShowSyncBtn;
        string          _sDevUniqueKey;
        string          _sThumbnailFullName;
        DevInfoInPlayer _objDevChanInfos;

        [SuppressMessage("Microsoft.Performance", "CA1823:AvoidUnusedPrivateFields")]
        internal System.Windows.Controls.TextBlock NVRNameText;
        [SuppressMessage("Microsoft.Performance", "CA1823:AvoidUnusedPrivateFields")]
        internal System.Windows.Controls.Primitives.ToggleButton UpgradeToCloudBtn;

        /// <summary>
        /// The key is only read. If InitializeComponent throws, _sDevUniqueKey stays empty and the
        /// helper never receives the key.
        /// </summary>
        public LocalToCloudNVRWnd(ref string sDevUniqueKey)
        {
            _bIsShowSyncBtn = true;
            _sDevUniqueKey = string.Empty;
            _sThumbnailFullName = string.Empty;
            _objDevChanInfos = new DevInfoInPlayer();

            try
            {
                this.InitializeComponent();

                _sDevUniqueKey = sDevUniqueKey;
                _objDevChanInfos?.SetPlayKey(sDevUniqueKey);
            }
            catch (Exception ex)
            {
                ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// Without a XAML file, this builds both named controls, wires the click handler and
        /// subscribes to Loaded.
        /// </summary>
        void InitializeComponent()
        {
            NVRNameText = new System.Windows.Controls.TextBlock();

            UpgradeToCloudBtn = new System.Windows.Controls.Primitives.ToggleButton();
            UpgradeToCloudBtn.Click += HandleUpgradeDevToCloud;

            StackPanel rootPanel = new StackPanel();
            rootPanel.Children.Add(NVRNameText);
            rootPanel.Children.Add(UpgradeToCloudBtn);
            Content = rootPanel;

            Loaded += HandleLoaded;
        }

        /// <summary>
        /// Returns true only when the helper exists, its keys are not empty and a non-null device
        /// is found. Each failed step returns false early and leaves the displayed name unchanged.
        /// </summary>
        bool CheckIfPlayerInfoOK(out DevKeysInPlayer objDevKeysInPlayer)
        {
            bool ret = false;
            objDevKeysInPlayer = null;
            try
            {
                if (_objDevChanInfos == null)
                    return ret;

                //objDevKeysInPlayer可能因为播放窗口发生变化，而变成null;或者没有收到消息，extensionBtn还没来得及Refresh
                objDevKeysInPlayer = _objDevChanInfos.GetDevKeysInPlayer();
                if (DevKeysInPlayer.IsEmpty(ref objDevKeysInPlayer))
                    return ret;

                //objDevKeysInPlayer 中sDevUniqueKey与_objDevChanInfos中的实际上还是有可能不一致（objDevKeysInPlayer是局部变量，方法结束后会被回收）
                DeviceInfosModule.UpdateIfUniqueKeyChanged(objDevKeysInPlayer._sDevUniqueKey, ref _objDevChanInfos);


                if (_objDeviceInfo == null)
                    _objDeviceInfo = DeviceInfosModule.FindDevice(objDevKeysInPlayer._sDevUniqueKey);

                if (!DeviceInfo.CheckDevInfoNotNull(ref _objDeviceInfo, false))
                    return ret;

                // Set before the name update, so a failure inside the dispatcher call still yields
                // true.
                ret = true;

                try
                {
                    // Invoke runs the assignment synchronously on the text block's UI thread.
                    NVRNameText.Dispatcher.Invoke(
                        () => {
                            //BaseInfo 有UI线程相关的东西
                            NVRNameText.Text = _objDeviceInfo._objBaseInfos._objInfoInDb.Name;
                        }
                    );
                }
                catch (Exception ex)
                {
                    ExceptionParser(false, ref ex, true);
                }
            }
            catch (Exception ex)
            {
                ExceptionParser(false, ref ex, true);
            }
            return ret;
        }

        /// <summary>
        /// 上传本地设备到云
        /// </summary>
        void HandleUpgradeDevToCloud(object sender, RoutedEventArgs e)
        {
            try
            {
                // The flag is cleared and applied before the request, so the button reflects the
                // pending state until UploadDevToCloudCBFun sets it back.
                _bIsShowSyncBtn = false;
                DialogHelper.RefreshUIVisibility(UpgradeToCloudBtn, _bIsShowSyncBtn, false, 0.4);
                VMSExpandBarView.EnsureDevToPlay(_sDevUniqueKey, UploadDevToCloudCBFun);
            }
            catch (Exception ex)
            {
                ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// 上传设备到云的回调,刷新按钮显示
        /// </summary>
        /// <param name="bHasUploadSuccess">是否上传成功</param>
        int UploadDevToCloudCBFun(bool bHasUploadSuccess)
        {
            try
            {
                //不管成功失败都需要刷新按钮状态
                _bIsShowSyncBtn = true;
                DialogHelper.RefreshUIVisibility(UpgradeToCloudBtn, _bIsShowSyncBtn, false, 0.4);
            }
            catch (Exception ex)
            {
                ExceptionParser(false, ref ex, true);
            }
            // The result is always 0, whether or not the upload succeeded.
            return 0;
        }

        void HandleLoaded(object sender, RoutedEventArgs e)
        {
            try
            {
                DialogHelper.RefreshUIVisibility(UpgradeToCloudBtn, _bIsShowSyncBtn, false, 0.4);
                // Only the name update matters here, so the boolean result and the keys are
                // discarded.
                CheckIfPlayerInfoOK(out DevKeysInPlayer objDevKeysInPlayer);
            }
            catch (Exception ex)
            {
                ExceptionParser(false, ref ex, true);
            }
        }
    }

}
