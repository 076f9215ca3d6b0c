/*
 * Shows a per-device popup offering free cloud storage and records the user's answer. A static
 * concurrent dictionary keyed by device unique key marks which devices currently have an offer
 * window. The constructor adds the key, HasPopupFreeOfferWnd reads it, and ResetPopupFreeOfferFlag
 * removes it. On load, the window fills the [1] and [2] placeholders in its offer text from the
 * device's cloud flags and sizes itself by region. Every button path ends in HandleConfirm, which
 * either saves a "no popup" ability bit to the database or starts smart free offer activation, and
 * then closes the window.
 */
using CyvaRia.SDKHelper;
using CynoNia.Model.Wins;
using CynoNia.Model.WinApi;
using CynoNia.SDK;
using System;
using System.Collections.Concurrent;
using System.Windows;
using System.Windows.Controls;

namespace EvraVia.Views.DIYViews.CloudRelated
{
    public partial class FreeStorageOfferWindow
    {
        private readonly bool _bIsSmartCloudOffer;
        //for VMS windows control, a sepecific free offer window for single device, at there can be one window in popping up in all windows
        private static ConcurrentDictionary<string, bool> _dicCurrentPopupFreeOfferView;
        /// <summary>
        /// The same key is used for the static dictionary and for the DeviceInfosModule.FindDevice
        /// lookups in the handlers.
        /// </summary>
        private string _sDevUniqueKey;
        private string _sDevMac;
        private string _sDevName;

        public FreeStorageOfferWindow(bool bIsSmartCloudOffer, string sDevUniqueKey, string sDevMac, string sDevName)
        {
            // The fields are set to empty first, so they hold a non-null value even if
            // InitializeComponent throws and the catch swallows the exception before the real
            // values are assigned.
            _sDevUniqueKey = string.Empty;
            _sDevMac = string.Empty;
            _sDevName = string.Empty;

            try
            {
                this.InitializeComponent();
                EvraVia.Model.Wins.DialogHelperEx.SetWndPopupStyle(this);

                this._bIsSmartCloudOffer = bIsSmartCloudOffer;
                this._sDevUniqueKey = sDevUniqueKey;
                this._sDevMac = sDevMac;
                this._sDevName = sDevName;

                // The key is registered only after the fields are set; if the key is already
                // present, the entry is left as it is.
                SetPopupFreeOfferFlag(sDevUniqueKey);
                CynoNia.Model.Wins.DialogHelper.RefreshUIVisibility(ForDesignerIsCNStyleUI,false,false);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        #region static methods
        /// <summary>
        /// The dictionary is created on first use. Only the presence of a key matters here; the
        /// stored true value is never read. A null key makes ContainsKey throw, and the catch logs
        /// it.
        /// </summary>
        private static void SetPopupFreeOfferFlag(string sDevUniqueKey)
        {
            try
            {
                if (_dicCurrentPopupFreeOfferView == null)
                {
                    _dicCurrentPopupFreeOfferView = new ConcurrentDictionary<string, bool>();
                }
                if (!_dicCurrentPopupFreeOfferView.ContainsKey(sDevUniqueKey))
                {
                    _dicCurrentPopupFreeOfferView.TryAdd(sDevUniqueKey, true);
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }
        /// <summary>
        /// An empty key, a dictionary that does not exist yet, or an absent key all return without
        /// changing anything. Otherwise the key is removed, so HasPopupFreeOfferWnd reports false
        /// for that device again.
        /// </summary>
        public static void ResetPopupFreeOfferFlag(string sDevUniqueKey)
        {
            try
            {
                if (StringHelper.IsEmpty(ref sDevUniqueKey))
                {
                    return;
                }
                if (_dicCurrentPopupFreeOfferView == null)
                {
                    return;
                }
                if (!_dicCurrentPopupFreeOfferView.ContainsKey(sDevUniqueKey))
                {
                    return;
                }
                bool x;
                _dicCurrentPopupFreeOfferView.TryRemove(sDevUniqueKey, out x);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }
        /// <summary>
        /// The method defaults to true, meaning a window already exists. An empty key, or an
        /// exception, therefore also reports true. Only a non-empty key that is missing from the
        /// dictionary returns false.
        /// </summary>
        public static bool HasPopupFreeOfferWnd(string sDevUniqueKey)
        {
            bool bRet = true;
            try
            {
                if (StringHelper.IsEmpty(ref sDevUniqueKey))
                {
                    return bRet;
                }
                if (_dicCurrentPopupFreeOfferView == null)
                {
                    _dicCurrentPopupFreeOfferView = new ConcurrentDictionary<string, bool>();
                }
                if (_dicCurrentPopupFreeOfferView == null)
                {
                    return bRet;
                }
                if (!_dicCurrentPopupFreeOfferView.ContainsKey(sDevUniqueKey))
                {
                    return bRet = false;
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return bRet;
        }
        #endregion

        #region Handle Ui Event Btn Click
        private void HandleLoaded(object sender, RoutedEventArgs e)
        {
            try
            {
                DevMacText.Text = this._sDevName;
                // The out flag drives the layout: for overseas builds the region check box is
                // unchecked and the height is 730; otherwise the box is checked and the height is
                // 650.
                EvraVia.Model.WebJobs.CloudHostUrlHelper.GetCloudBaseUrlHostForWebBrowser(out bool bIsOverseaVersion, false);
                ForDesignerIsCNStyleUI.IsChecked = !bIsOverseaVersion;
                this.Height = bIsOverseaVersion ? 730 : 650;

                DevFlagsFromCloud objDevFlagsFromCloud = null;
                var objDevInfo = DeviceInfosModule.FindDevice(this._sDevUniqueKey);
                if (objDevInfo == null)
                {
                    return;
                }
                // The cloud flags are filled through the ref argument. If the device is unknown or
                // has no cloud flags, the offer text keeps its literal placeholders.
                if (objDevInfo.GetDevFlagsFromCloud(ref objDevFlagsFromCloud) == null)
                {
                    return;
                }
                String strTemp = FreeOfferText.Text;
                // For example, "Get [1] ([2])" becomes "Get " + description + " (" + limit notice
                // + ")".
                strTemp = strTemp.Replace("[1]", objDevFlagsFromCloud._sDescription);
                strTemp = strTemp.Replace("[2]", objDevFlagsFromCloud._sLimitTimeNotice);
                FreeOfferText.Text = strTemp;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }
        /// <summary>
        /// The finally block closes the window on every path, including the early returns and the
        /// path where the device is not found.
        /// </summary>
        private void HandleConfirm(bool bNoNeed)
        {
            try
            {
                var objDevInfo = DeviceInfosModule.FindDevice(this._sDevUniqueKey);
                if (!DeviceInfo.CheckDevInfoNotNull(ref objDevInfo))
                {
                    return;
                }
                if (bNoNeed)
                {
                    // OR-ing sets only this one bit and keeps the other ability bits. For example,
                    // an offset of 3 would OR in 8.
                    objDevInfo._objBaseInfos._objInfoInDb.DevOtherAbility |= 1u << (int)CynoNia.SDK.DevOtherAbilityOffset.NoPopupFreeOffer;
                    // This is raised before the database call, which receives the same base infos
                    // by ref.
                    objDevInfo._objBaseInfos._objDevFlagsFromVMS._bOtherNeedUpgradeToDbSet = true;
                    EvraVia.Model.Database.DevDatabaseManager.InsertNUpdateDeviceRecords(false, false, ref objDevInfo._objBaseInfos);
                    return;
                }
                EvraVia.Model.VMSHelper.VMSCloudHelper.JudgeSmartFreeOfferNActivate(this._sDevUniqueKey, this._sDevMac, this._sDevName);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            finally
            {
                try
                {
                    this.Close();
                }
                catch(Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ref ex);
                }
            }
        }
        private void HandleConfirmDepends(object sender, RoutedEventArgs e)
        {
            try
            {
                // A null (indeterminate) check box state counts as unchecked, which means the
                // offer is wanted.
                bool bNoNeed = this.CNStyleNoNeedChkBtn.IsChecked ?? false;
                this.HandleConfirm(bNoNeed);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }
        private void HandleConfirmNeed(object sender, RoutedEventArgs e)
        {
            try
            {
                this.HandleConfirm(false);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }
        /// <summary>
        /// Closing the window counts as declining: it stores the no-popup bit, exactly as a checked
        /// "no need" box does.
        /// </summary>
        private void HandleCloseView(object sender, RoutedEventArgs e)
        {
            try
            {
                this.HandleConfirm(true);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }
        #endregion
    }
}
