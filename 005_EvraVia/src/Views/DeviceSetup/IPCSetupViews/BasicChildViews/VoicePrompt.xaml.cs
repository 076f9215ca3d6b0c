/*
 * Shows whether a device's voice prompt is on or off as a pair of check controls, and reads or
 * writes that flag through DevSetBasicBusiness. InitView keeps the device and shared setup
 * parameters from its first call. HandleSetting checks the shared save flag: with it set, it sends
 * the value GetUICfgs took from the UI, waits, and reads the state back; without it, it only
 * reads. _bIsVoiceEnable carries the value between these steps, and every control update after a
 * read goes through the dispatcher.
 */
using CyvaRia.Defines;
using CyvaRia.SDKHelper.DeviceSetupBusiness;
using CynoNia.Model.Wins;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;

namespace EvraVia.Views.DeviceSetup.IPCSetupViews.BasicChildViews
{

    public partial class VoicePrompt : UserControl
    {
        /// <summary>
        /// Makes InitView run once; later calls return without replacing the stored parameters.
        /// </summary>
        private bool _bIsInitedView = false;
        private SetupViewDevParams _objDevParams;
        /// <summary>
        /// Assigned only in InitView, so InitView must come before HandleSetting, which reads
        /// _bIsSaveConfigs from it.
        /// </summary>
        private SetupViewCommonParams _objDevSetupParams;

        /// <summary>
        /// //表示声音提示是否开启
        /// </summary>
        private bool _bIsVoiceEnable;

        public VoicePrompt()
        {
            try
            {
                InitializeComponent();
            }
            catch (Exception exc)
            {
                ExceptionHelper.ExceptionParser(false,ref exc,true);
            }
        }

        /// <summary>
        /// init view data
        /// </summary>
        /// <param name="objDevParams"></param>
        /// <param name="objSetupViewCommonParams"></param>
        public void InitView(in SetupViewDevParams objDevParams, ref SetupViewCommonParams objSetupViewCommonParams)
        {
            try
            {
                if (_bIsInitedView)
                    return;

                _bIsInitedView = true;
                _objDevParams = objDevParams;
                _objDevSetupParams = objSetupViewCommonParams;
            }
            catch (Exception exc)
            {
                ExceptionHelper.ExceptionParser(false,ref exc,true);
            }
        }

        /// <summary>
        /// handle device setting
        /// </summary>
        /// <param name="nResult"></param>
        /// <param name="sNotification"></param>
        public void HandleSetting(ref int nResult, ref string sNotification)
        {
            try
            {
                if (_objDevSetupParams._bIsSaveConfigs)
                {
                    // The write uses the flag from the last GetUICfgs call; its result is the one
                    // the caller gets back.
                    HandleSetVoiceState(ref nResult, ref sNotification);
                    int nGetResult = 0;
                    string sGetNotification = string.Empty;
                    // After a one-second pause the state is read back into local result variables,
                    // so the read-back cannot overwrite the write's nResult or sNotification.
                    System.Threading.Thread.Sleep(1000);
                    HandleGetVoiceState(ref nGetResult, ref sGetNotification);

                    return;
                }

                // Without a save request only the current device state is fetched, and its result
                // is returned to the caller.
                HandleGetVoiceState(ref nResult, ref sNotification);
            }
            catch (Exception exc)
            {
                ExceptionHelper.ExceptionParser(false,ref exc,true);
            }
        }

        /// <summary>
        /// get ui configs to save
        /// </summary>
        /// <returns></returns>
        public bool GetUICfgs()
        {
            bool bIsOK = false;

            try
            {
                //保存相关配置
                this.Dispatcher.Invoke(()=>
                {
                    // A null (indeterminate) IsChecked becomes false, so voice prompts are then
                    // stored as off.
                    _bIsVoiceEnable = IsEnableVoicePromptStatus.IsChecked.GetValueOrDefault();
                    // Remains false when the dispatcher call throws, because the outer catch takes
                    // over before this line runs.
                    bIsOK = true;
                });
            }
            catch (Exception exc)
            {
                ExceptionHelper.ExceptionParser(false,ref exc,true);
            }

            return bIsOK;
        }

        /// <summary>
        /// handle get voice state
        /// </summary>
        /// <param name="nResult"></param>
        /// <param name="sNotification"></param>
        /// <returns></returns>
        private int HandleGetVoiceState(ref int nResult, ref string sNotification)
        {
            try
            {
                // _bIsVoiceEnable is refilled through the ref argument; a nonzero nResult is
                // treated as failure and the controls keep their old state.
                DevSetBasicBusiness.HandleGetVoiceState(ref nResult, ref sNotification, ref _objDevParams, ref _bIsVoiceEnable);

                if (nResult != 0)
                    return nResult;

                this.Dispatcher.Invoke(()=>
                {
                    // The enable and disable controls are set as opposites, so one of them is
                    // always checked after a successful read.
                    IsEnableVoicePromptStatus.IsChecked = _bIsVoiceEnable;
                    IsDisableVoicePromptStatus.IsChecked = !_bIsVoiceEnable;
                });
            }
            catch (Exception exc)
            {
                ExceptionHelper.ExceptionParser(false,ref exc,true);
            }

            return nResult;
        }

        /// <summary>
        /// handle set voice state
        /// </summary>
        /// <param name="nResult"></param>
        /// <param name="sNotification"></param>
        /// <returns></returns>
        private int HandleSetVoiceState(ref int nResult, ref string sNotification)
        {
            try
            {
                DevSetBasicBusiness.HandleSetVoiceState(ref nResult, ref sNotification, ref _objDevParams, ref _bIsVoiceEnable);
            }
            catch (Exception exc)
            {
                ExceptionHelper.ExceptionParser(false,ref exc,true);
            }

            return nResult;
        }

        /// <summary>
        /// set view UI
        /// </summary>
        private void View_Refresh()
        {
            // Mirrors the read-path update but calls the controls directly, so the caller must
            // already be on the UI thread.
            IsEnableVoicePromptStatus.IsChecked = _bIsVoiceEnable;
            IsDisableVoicePromptStatus.IsChecked = !_bIsVoiceEnable;
        }
    }
}
