/*
 * Wraps DLLsHelper checks for what the program needs at run time: the Visual C++ 2010 package, the
 * Direct3D package, whether this PC can run the VMS version, and DLL loading. It passes the
 * program's confirm dialog or notification translator as the callback. Each wrapper catches
 * exceptions, hands them to ExceptionHelper.ExceptionParser and returns a default value instead.
 * GetVCPlusPlus10EnvInstallCmd separately looks for the x86 VC++ 2010 installer in the install
 * folder beside the assembly.
 */
using CyvaRia.Model.WinApi;
using CynoNia.Model.Wins;
using System;
using System.Windows;
using CynoNia.Defines;
using EvraVia.ViewsModule;
using Window = System.Windows.Window;
using Bitmap = System.Drawing.Bitmap;
using EvraVia.Model.Wins;
using CynoNia.Model.WinApi;
using CynoNia.Model.Log;

namespace EvraVia.Model.WinApi
{
    public class DLLHelper
    {
        /// <summary>获取VC++10环境安装包的安装命令</summary>
        public static string GetVCPlusPlus10EnvInstallCmd()
        {
            // Returns the installer's full path when the file exists, and an empty string
            // otherwise, including when the install folder is missing and SetCurrentDirectory
            // throws.
            string sVCredistCmd = string.Empty;

            try
            {
                #region 切换当前执行目录
                #region 获取当前程序执行目录[这样可以兼容适用于被封装进EXE情况的情况]
                var sCurrentExecDir = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
                string sInstallDir = sCurrentExecDir + "\\install";
                #endregion
                // The process-wide current directory stays switched to the install folder after
                // this method returns.
                System.IO.Directory.SetCurrentDirectory(sInstallDir);
                #endregion

                #region 检查安装文件是否存在
                var sDrivers = sInstallDir;

                #region VCRedist检测
                sVCredistCmd = sDrivers;
                sVCredistCmd += "\\vcredist_2010_x86.exe";
                if (false == System.IO.File.Exists(sVCredistCmd))
                {
                    sVCredistCmd = "";
                }

                LogHelper.WriteDebugLog(0, LogWriteFilter._nCommonDebugLog, "Ensure VCRedist:", sVCredistCmd);
                #endregion
                #endregion
            }
            catch (Exception ex)
            {
                CynoNia.Model.Wins.ExceptionHelper.ExceptionParser(false, ref ex);
            }

            return sVCredistCmd;
        }
        /// <summary>确保VC包正确安装</summary>
        /// <returns>确保返回True，不确保返回False</returns>
        public static bool EnsureVCPlus10EnvInstalled()
        {
            // Starts true, so an exception in the check reports the package as ensured. The two
            // checks below start false and report failure instead.
            bool bRet = true;
            try
            {
                bRet = DLLsHelper.EnsureVCPlus10EnvInstalled(DialogHelperEx.PopupOperateConfirmWnd);
            }
            catch (Exception ex)
            {
                CynoNia.Model.Wins.ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return bRet;
        }

        /// <summary>确保当前PC可以运行VMS版本</summary>
        /// <returns>确保返回True，不确保返回False</returns>
        public static bool EnsurePCCanRunVMSVersion()
        {
            bool bRet = false;
            try
            {
                bRet = DLLsHelper.EnsurePCCanRunVMSVersion(DialogHelperEx.PopupOperateConfirmWnd);
            }
            catch (Exception ex)
            {
                CynoNia.Model.Wins.ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return bRet;
        }

        public static bool EnsureD3DPackageInstalled()
        {
            bool bRet = false;
            try
            {
                bRet = DLLsHelper.EnsureD3DPackageInstalled(DialogHelperEx.PopupOperateConfirmWnd);
            }
            catch (Exception ex)
            {
                CynoNia.Model.Wins.ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return bRet;
        }
        /// <summary>加载DLL</summary>
        public static void EnsureDLLPackagesLoad()
        {
            try
            {
                // The translator is wrapped in a DLLsHelper.TranslateMsgToNotify delegate so
                // DLLsHelper can call back into NotificationViewModule.
                DLLsHelper.EnsureDLLPackagesLoad(new DLLsHelper.TranslateMsgToNotify(NotificationViewModule.TranslateMsgToNotify));
            }
            catch (Exception ex)
            {
                CynoNia.Model.Wins.ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }
    }
}
