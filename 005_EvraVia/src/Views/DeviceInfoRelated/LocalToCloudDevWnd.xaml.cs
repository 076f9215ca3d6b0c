/*
 * Shows a local device's name and cached thumbnail, with a button that moves the device to the
 * cloud. When the view loads, it resolves the device from the player keys and builds the snapshot
 * folder and thumbnail paths. If the thumbnail file exists, it is drawn dimmed, and the button is
 * shown according to _bIsShowSyncBtn. Clicking the button hides it and passes
 * UploadDevToCloudCBFun to VMSExpandBarView.EnsureDevToPlay. That callback shows the button again.
 * The resolved DeviceInfo is cached in a field and reused by later lookups.
 */
namespace EvraVia.Views.DeviceInfoRelated;

using System;
using System.IO;
using System.Windows;
using VMSDatabase.Model.Database;
using CynoNia.Model;
using CynoNia.Model.Wins;
using CynoNia.SDK;
using MainWindowSplitDesign;
using System.Windows.Media.Imaging;
using CynoNia.Defines;
using CyvaRia;
using CyvaRia.Model.FileRelated;

public partial class LocalToCloudDevWnd
{
    /// <summary>
    /// Filled by the first successful FindDevice and reused by later calls while it stays non-null.
    /// </summary>
    private CynoNia.SDK.DeviceInfo _objDeviceInfo;
    /// <summary>
    /// False from the button click until the upload callback runs; HandleLoaded applies the current
    /// value.
    /// </summary>
    private bool            _bIsShowSyncBtn;
    private string          _sCameraPath;
    private string          _sDevUniqueKey;
    private string          _sThumbnailFullName;
    private DevInfoInPlayer _objDevChanInfos;

    public LocalToCloudDevWnd(ref string sDevUniqueKey)
    {
        this._bIsShowSyncBtn = true;
        this._sCameraPath = string.Empty;
        this._sDevUniqueKey = string.Empty;
        this._sThumbnailFullName = string.Empty;
        this._objDevChanInfos = new DevInfoInPlayer();

        try
        {
            InitializeComponent();
            this._sDevUniqueKey = sDevUniqueKey;
            this._objDevChanInfos?.SetPlayKey(sDevUniqueKey);
        }
        catch (Exception ex)
        {
            ExceptionHelper.ExceptionParser(0 != 0, ref ex);
        }
    }

    /// <summary>
    /// Returns true only when the player keys are non-empty and a non-null DeviceInfo is resolved.
    /// As a side effect, it writes the device name into CameraNameText.
    /// </summary>
    private bool CheckIfPlayerInfoOK(out DevKeysInPlayer objDevKeysInPlayer)
    {
        bool bIsOK = false;
        objDevKeysInPlayer = null;

        try
        {
            if (null == this._objDevChanInfos)
            {
                return bIsOK;
            }

            objDevKeysInPlayer = this._objDevChanInfos.GetDevKeysInPlayer();
            if (DevKeysInPlayer.IsEmpty(ref objDevKeysInPlayer))
            {
                return bIsOK;
            }

            // The field is passed by ref, so this call may replace the channel info object.
            CyvaRia.SDKHelper.DeviceInfosModule.UpdateIfUniqueKeyChanged(
                objDevKeysInPlayer._sDevUniqueKey, ref this._objDevChanInfos);
            // The lookup runs only while the cache is empty.
            if(null == this._objDeviceInfo)
            {
                this._objDeviceInfo = CyvaRia.SDKHelper.DeviceInfosModule.FindDevice(objDevKeysInPlayer._sDevUniqueKey);
            }

            if (!CynoNia.SDK.DeviceInfo.CheckDevInfoNotNull(ref this._objDeviceInfo))
            {
                return bIsOK;
            }

            bIsOK = true;
            // A failure while setting the name text is logged here, and the method still reports
            // success.
            try
            {
                this.CameraNameText.Dispatcher.Invoke(delegate
                {
                    this.CameraNameText.Text = this._objDeviceInfo._objBaseInfos._objInfoInDb.Name;
                });
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(0 != 0, ref ex);
            }
        }
        catch (Exception ex)
        {
            ExceptionHelper.ExceptionParser(0 != 0, ref ex);
        }

        return bIsOK;
    }

    /// <summary>
    /// Fills _sCameraPath and _sThumbnailFullName; any early return leaves both as they were.
    /// </summary>
    private void EnsureSnapshotConfigs()
    {
        try
        {
            if (!CheckIfPlayerInfoOK(out DevKeysInPlayer objDevKeysInPlayer))
            {
                return;
            }

            if (null == this._objDeviceInfo)
            {
                return;
            }

            DevInfoInDb objInfoInDb = null;
            if (null == this._objDeviceInfo.GetDevInfoInDb(ref objInfoInDb))
            {
                return;
            }

            // Joins the screenshot root and the device key, for example "Shots/" + "abc" + "/"
            // gives "Shots/abc/".
            this._sCameraPath = LocalConfigHelper._ScreenShotPath + objInfoInDb.DevOperateUniqueKey + "/";
            string sShowFileName = string.Empty;
            this._sThumbnailFullName = VMSFileHelper.GetThumbnailFileFullPath(false, objInfoInDb.DevOperateUniqueKey, objInfoInDb.ProductName, objDevKeysInPlayer._nDevChannel, true, out sShowFileName);
            // Creates the per-device snapshot folder if it is missing, so later writes have a
            // target.
            if (!Directory.Exists(this._sCameraPath))
            {
                Directory.CreateDirectory(this._sCameraPath);
            }
        }
        catch (Exception ex)
        {
            ExceptionHelper.ExceptionParser(0 != 0, ref ex);
        }
    }

    /// <summary>
    /// Returns false and leaves the image alone unless both the folder and the thumbnail file
    /// exist.
    /// </summary>
    private bool RefreshDevUIWithLocalPic()
    {
        bool bIsOK = false;

        try
        {
            EnsureSnapshotConfigs();
            if(!Directory.Exists(this._sCameraPath))
            {
                return bIsOK;
            }

            if (!File.Exists(this._sThumbnailFullName))
            {
                return bIsOK;
            }

            this.DevicePicture.Dispatcher.Invoke(delegate
            {
                // The bitmap is sized to the image button; a null result leaves the current image
                // in place.
                BitmapImage objBitmapImage =
                    DialogHelper.GetBitmapImageByStream(this._sThumbnailFullName, (int)this.DeviceImgBtn.Width, (int)this.DeviceImgBtn.Height);
                if (null == objBitmapImage)
                {
                    return;
                }

                this.DevicePicture.ImageSource = objBitmapImage;
                this.DevicePicture.Opacity = 0.6;

                objBitmapImage = null;
            });

            // Set once the file exists, even if the bitmap load inside the delegate returned null.
            bIsOK = true;
        }
        catch (Exception ex)
        {
            ExceptionHelper.ExceptionParser(0 != 0, ref ex);
        }

        return bIsOK;
    }

    private void HandleUpgradeDevToCloud(object sender, RoutedEventArgs e)
    {
        try
        {
            // Hides the button until UploadDevToCloudCBFun runs.
            this._bIsShowSyncBtn = false;
            DialogHelper.RefreshUIVisibility(this.UpgradeToCloudBtn, this._bIsShowSyncBtn, false);
            VMSExpandBarView.EnsureDevToPlay(this._sDevUniqueKey, UploadDevToCloudCBFun);
        }
        catch (Exception ex)
        {
            ExceptionHelper.ExceptionParser(0 != 0, ref ex);
        }
    }

    /// <summary>
    /// Shows the button again whatever bHasUploadSuccess says, and always returns 0.
    /// </summary>
    private int UploadDevToCloudCBFun(bool bHasUploadSuccess)
    {
        try
        {
            this._bIsShowSyncBtn = true;
            DialogHelper.RefreshUIVisibility(this.UpgradeToCloudBtn, this._bIsShowSyncBtn, false);
        }
        catch (Exception ex)
        {
            ExceptionHelper.ExceptionParser(0 != 0, ref ex);
        }

        return 0;
    }

    private void HandleLoaded(object sender, RoutedEventArgs e)
    {
        try
        {
            // The thumbnail is loaded first; the button then takes the flag, which is true unless
            // an upload is pending.
            RefreshDevUIWithLocalPic();
            DialogHelper.RefreshUIVisibility(this.UpgradeToCloudBtn, this._bIsShowSyncBtn, false);
        }
        catch (Exception ex)
        {
            ExceptionHelper.ExceptionParser(0 != 0, ref ex);
        }
    }
}
