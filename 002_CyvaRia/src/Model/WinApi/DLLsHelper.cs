/*
 * Runs startup checks for the native pieces the program relies on: process and OS bitness, the
 * VC++ runtime redistributable, a D3D rendering package, and a set of SDK and media DLLs. Each
 * check reports problems through a caller-supplied delegate, either a confirm popup or a timed
 * notification, so the helper itself shows no UI. When the VC++ runtime or the D3D package is
 * missing, it looks for an installer in the install folder next to the executing assembly. It
 * passes that installer's path on to the popup, or in the D3D case starts it directly.
 */
using System;
using System.IO;
using System.Reflection;
using CynoNia.Defines;
using CynoNia.Model.Log;
using CynoNia.Model.Wins;
using Renderer.Core;

namespace CyvaRia.Model.WinApi
{
    public class DLLsHelper
    {
        /// <summary>
        /// Callback signature used by the Ensure methods. The VC++ check passes its installer path
        /// in sProcessStartCmd, and bIsAutoVanish is passed as false in every call here.
        /// </summary>
        public delegate bool PopupOperateConfirmWnd(string sDevUniqueKey, VMSTaskType nDevTaskOperateType, string sNoticeContent, string sViewUniqueKey = "", string sProcessStartCmd = "", bool bIsAutoVanish = true);
        public delegate void TranslateMsgToNotify(VMSTaskType nMsgOperateType, string sOperateResult, int nShowSeconds = 0);

        /// <summary>
        /// Returns the full path of the redistributable that matches the requested bitness, taken
        /// from the install folder beside the executing assembly, or an empty string.
        /// </summary>
        public static string GetVCPlusPlus10EnvInstallCmd(bool bIsX64Version)
        {
            string sVCDllInstallPath = string.Empty;

            try
            {
                string sVCDllInstallFolder = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\install";
                // Changes the process-wide current directory as a side effect. If the folder does
                // not exist this throws, and because the path is assigned only after this line,
                // the method then returns an empty string.
                Directory.SetCurrentDirectory(sVCDllInstallFolder);

                sVCDllInstallPath = sVCDllInstallFolder;

                if (bIsX64Version)
                    sVCDllInstallPath += "\\vcredist_2010_x64.exe";
                else
                    sVCDllInstallPath += "\\vcredist_2010_x86.exe";

                // A missing installer file also yields an empty string, e.g. a 32-bit request with
                // only the x64 file present gives "".
                if (!File.Exists(sVCDllInstallPath))
                    sVCDllInstallPath = "";

                LogHelper.WriteDebugLog(0, LogWriteFilter._nCommonDebugLog, "Ensure VCRedist:", sVCDllInstallPath);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }

            return sVCDllInstallPath;
        }

        /// <summary>
        /// 确保当前PC运行VMS程序时，是否能保证和自身位数相匹配
        /// </summary>
        /// <param name="PopupOperateConfirmWndFun"></param>
        /// <returns></returns>
        public static bool EnsurePCCanRunVMSVersion(PopupOperateConfirmWnd PopupOperateConfirmWndFun)
        {
            bool bIsPCCanRunVMSVer = false;

            try
            {
                // bOSIs64Bit holds the process bitness, not the OS bitness. A 64-bit process
                // passes only on a 64-bit OS, and a 32-bit process always passes.
                bool bOSIs64Bit = Environment.Is64BitProcess;
                bool bIsX64OS = Environment.Is64BitOperatingSystem;
                if (bOSIs64Bit) bIsPCCanRunVMSVer = bIsX64OS;
                else bIsPCCanRunVMSVer = true;

                if (!bIsPCCanRunVMSVer)
                {
                    LogHelper.WriteDebugLog(-1, LogWriteFilter._nCommonDebugLog, "EnsurePCCanRunVMSVersion:", bIsX64OS, bOSIs64Bit);
                    if (PopupOperateConfirmWndFun != null)
                    {
                        string sNoticeContent = LanguageDefines._sAppErrBitVer.ToString();
                        // Only raised when the check fails; a missing callback still leaves the
                        // false result to the caller.
                        PopupOperateConfirmWndFun.Invoke("", VMSTaskType.VMSErrBitVersionTask, sNoticeContent, "", "", false);
                    }    //显示弹框提醒用户下载VC9运行包        
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }

            return bIsPCCanRunVMSVer;
        }

        /// <summary>
        /// 确保VC10运行环境包已被安装
        /// </summary>
        /// <param name="PopupOperateConfirmWndFun"></param>
        /// <returns></returns>
        public static bool EnsureVCPlus10EnvInstalled(PopupOperateConfirmWnd PopupOperateConfirmWndFun)
        {
            // Starts true and is cleared only when the last MSI query did not report
            // INSTALLSTATE_DEFAULT.
            bool bIsVC10EnvInstalled = true;

            try
            {
                LogHelper.WriteDebugLog(0, LogWriteFilter._nCommonDebugLog, "MsiQueryProductState Begin");

                #region VC10 Install Check
                bool bOSIs64Bit = Environment.Is64BitProcess;
                int nVC10EnvInstalled = -1;
                // Process bitness picks the x64 or the x86 pair of product codes. The second code
                // is queried only when the first did not report INSTALLSTATE_DEFAULT, so a default
                // state for either code is enough.
                if (bOSIs64Bit)
                {
                    if (nVC10EnvInstalled != (int)WindowInfos.InstallState_Enum.INSTALLSTATE_DEFAULT)
                        nVC10EnvInstalled = WindowInfos.MsiQueryProductState("{1D8E6291-B0D5-35EC-8441-6616F567A0F7}"); //x64:MSI
                    if (nVC10EnvInstalled != (int)WindowInfos.InstallState_Enum.INSTALLSTATE_DEFAULT)
                        nVC10EnvInstalled = WindowInfos.MsiQueryProductState("{DA5E371C-6333-3D8A-93A4-6FD5B20BCC6E}"); //x64:install
                }
                else
                {
                    if (nVC10EnvInstalled != (int)WindowInfos.InstallState_Enum.INSTALLSTATE_DEFAULT)
                        nVC10EnvInstalled = WindowInfos.MsiQueryProductState("{F0C3E5D1-1ADE-321E-8167-68EF0DE699A5}"); //x86:MSI
                    if (nVC10EnvInstalled != (int)WindowInfos.InstallState_Enum.INSTALLSTATE_DEFAULT)
                        nVC10EnvInstalled = WindowInfos.MsiQueryProductState("{196BB40D-1578-3D01-B289-BEFC77A11A1E}"); //x86:install
                }
                #endregion

                // Logs the final query result, i.e. the value the decision below is based on.
                LogHelper.WriteDebugLog(nVC10EnvInstalled, LogWriteFilter._nCommonDebugLog, "VC10 Install Ret");

                //检测是否安装
                if (nVC10EnvInstalled != (int)WindowInfos.InstallState_Enum.INSTALLSTATE_DEFAULT)
                    bIsVC10EnvInstalled = false;

                if (!bIsVC10EnvInstalled)
                {
                    LogHelper.WriteDebugLog(-1, LogWriteFilter._nCommonDebugLog, "MsiQueryProductState:", nVC10EnvInstalled);
                    string sNoticeContent = LanguageDefines._sAppFindDLLMissing.ToString();
                    // The installer path may be empty when the file is absent; it is handed to the
                    // popup as sProcessStartCmd either way.
                    string sVCDllInstallPath = GetVCPlusPlus10EnvInstallCmd(bOSIs64Bit);
                    if (PopupOperateConfirmWndFun != null)
                        PopupOperateConfirmWndFun.Invoke("", VMSTaskType.VMSMissOtherDllTask, sNoticeContent, "", sVCDllInstallPath, false); //显示弹框提醒用户下载VC10运行包        
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }

            return bIsVC10EnvInstalled;
        }

        /// <summary>
        /// 确保D3D包被安装
        /// </summary>
        /// <param name="PopupOperateConfirmWndFun"></param>
        /// <returns></returns>
        public static bool EnsureD3DPackageInstalled(PopupOperateConfirmWnd PopupOperateConfirmWndFun)
        {
            // Inside this method the flag is true while the D3D check has not passed. It starts
            // true, is cleared once the test object is built, and the method returns its negation.
            bool bIsD3DEnvInstalled = true;

            try
            {
                #region D3D Install Check
                // Constructing a SharpD3DImageSourceEx is the probe. If construction throws, the
                // catch logs it and the flag stays true.
                SharpD3DImageSourceEx SlimDxTestObj = new SharpD3DImageSourceEx(-1);
                if (null != SlimDxTestObj) //托管部分会异常
                {
                    bIsD3DEnvInstalled = false;
                    LogHelper.WriteDebugLog(0, LogWriteFilter._nCommonDebugLog, "EnsureD3D OK");
                }
                #endregion
            }
            catch (Exception ex2)
            {
                ExceptionHelper.ExceptionParser(false, ref ex2);
            }
            finally
            {
                try
                {
                    // Placed in finally so it runs after the catch has logged a failed probe; it
                    // acts only when the flag is still true.
                    if (bIsD3DEnvInstalled)
                    {
                        string sD3DMSIInstallFolder = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\install";
                        Directory.SetCurrentDirectory(sD3DMSIInstallFolder);

                        var sD3DMSIInstallPath = sD3DMSIInstallFolder;
                        sD3DMSIInstallPath += "\\SlimDX_Env.msi";

                        LogHelper.WriteDebugLog(0, LogWriteFilter._nCommonDebugLog, "EnsureD3D file path:", sD3DMSIInstallPath);

                        // When SlimDX_Env.msi is absent no installer is started, but the popup
                        // below is still shown.
                        if (!File.Exists(sD3DMSIInstallPath))
                            sD3DMSIInstallPath = "";

                        //启动安装D3D包
                        if (!string.IsNullOrEmpty(sD3DMSIInstallPath))
                            System.Diagnostics.Process.Start(sD3DMSIInstallPath);

                        //显示弹框提醒用户下载D3D包
                        string sNoticeContent = LanguageDefines._sAppFindD3DMissing.ToString();
                        // Reached only if starting the installer did not throw; otherwise the
                        // inner catch logs the exception and no popup appears.
                        if (PopupOperateConfirmWndFun != null) PopupOperateConfirmWndFun.Invoke("", VMSTaskType.VMSMissD3DDllTask, sNoticeContent, sNoticeContent, "Ensure D3D Package Installed", false);
                    }
                }
                catch (Exception ex2)
                {
                    ExceptionHelper.ExceptionParser(false, ref ex2);
                }
            }

            // Returns true only when the test object was built.
            return !bIsD3DEnvInstalled;
        }

        /// <summary>
        /// 确保所有的DLL包已被下载加载
        /// </summary>
        public static void EnsureDLLPackagesLoad(TranslateMsgToNotify TranslateMsgToNotifyFun)
        {
            try
            {
                // The five copies below all run even after an earlier one fails; bOK gathers any
                // failure so that a single notification is raised at the end.
                bool bOK = true;
                string sIvyPath = string.Empty;
                string sDLLPath = string.Empty;
                // Every source file comes from this backup folder. _sAppPath is used directly as a
                // prefix, so it has to end with a path separator.
                string sBackupPath = GlobalDefines._sAppPath + $"backup\\";

                bool isDLLXPlatform64 = Environment.Is64BitProcess;
                // Process bitness picks SDK_X64 or SDK_X86 as the target folder. The backup file
                // name is shared by both bitnesses, except for the Jalvirex SDK, whose 64-bit file
                // has its own name.
                if (isDLLXPlatform64)
                    sIvyPath = GlobalDefines._sAppPath + "SDK_X64\\AlvoViaSdkDll.dll";
                else
                    sIvyPath = GlobalDefines._sAppPath + "SDK_X86\\AlvoViaSdkDll.dll";
                sDLLPath = sBackupPath + "AlvoViaSdkDll.dll";
                // FilesManager.CopyFile receives the backup path first and the target path second,
                // and reports success through the out flag.
                FilesManager.CopyFile(sDLLPath, sIvyPath, out bool bResult1);
                if (!bResult1) bOK = false;

                if (isDLLXPlatform64)
                {
                    sIvyPath = GlobalDefines._sAppPath + "SDK_X64\\JalvirexSdk64.dll";
                    sDLLPath = sBackupPath + "JalvirexSdk64.dll";
                }
                else
                {
                    sIvyPath = GlobalDefines._sAppPath + "SDK_X86\\JalvirexSdk.dll";
                    sDLLPath = sBackupPath + "JalvirexSdk.dll";
                }
                FilesManager.CopyFile(sDLLPath, sIvyPath, out bool bResult2);
                if (!bResult2) bOK = false;

                if (isDLLXPlatform64)
                    sIvyPath = GlobalDefines._sAppPath + "SDK_X64\\IvyCryptoRtl.dll";
                else
                    sIvyPath = GlobalDefines._sAppPath + "SDK_X86\\IvyCryptoRtl.dll";
                sDLLPath = sBackupPath + "IvyCryptoRtl.dll";
                FilesManager.CopyFile(sDLLPath, sIvyPath, out bool bResult3);
                if (!bResult3) bOK = false;

                // Renderer.Core.dll and FFmpeg.AutoGen.dll go into the application folder itself
                // rather than into an SDK folder.
                sIvyPath = GlobalDefines._sAppPath + "Renderer.Core.dll";
                sDLLPath = sBackupPath + "Renderer.Core.dll";
                FilesManager.CopyFile(sDLLPath, sIvyPath, out bool bResult4);
                if (!bResult4) bOK = false;

                sIvyPath = GlobalDefines._sAppPath + "FFmpeg.AutoGen.dll";
                sDLLPath = sBackupPath + "FFmpeg.AutoGen.dll";
                FilesManager.CopyFile(sDLLPath, sIvyPath, out bool bResult6);
                if (!bResult6) bOK = false;

                // Any failed copy raises one notification, passing 20 as nShowSeconds.
                if (!bOK)
                {
                    //显示弹框提醒用户下载VC10运行包
                    if (TranslateMsgToNotifyFun != null) TranslateMsgToNotifyFun.Invoke(VMSTaskType.VMSMissOtherDllTask, LanguageDefines._sAppFindDLLMissing.ToString(), 20);
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }
    }
}
