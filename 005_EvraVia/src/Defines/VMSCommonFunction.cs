/*
 * Wraps the startup and upgrade checks in static helpers that return a bool and never throw: each
 * catches its exception, hands it to ExceptionHelper and falls back to false.
 * HandleCheckVMSIsFirstUse reads the edition attributes and then reports the first-use flag.
 * HandleCheckVMSUpgrade sends the current file version to the web module, and on a positive check
 * it builds the notice text and a temp download path. Its out values match the parameters of
 * HandleConfirmVMSUpgradeUI, which decides whether the upgrade goes ahead, and skips the dialog
 * when the upgrade is forced.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Reflection;

using CynoNia.Model.Wins;
using EvraVia.Model.Wins;

using EvraVia.ViewsModule.WebModule;
using CynoNia.Defines;
using CynoNia.Model.VMSHelper;

namespace EvraVia.Defines
{
    internal class VMSCommonFunction
    {
        /// <summary>
        /// Judge whether is first use
        /// </summary>
        /// <returns></returns>
        public static bool HandleCheckVMSIsFirstUse()
        {
            bool bResult = false;
            try
            {
                // The three edition outputs are not used here; the call is simply made before the
                // flag is read.
                DialogHelperEx.GetVMSEdition(out AssemblyFileVersionAttribute objFileVerion,out AssemblyCopyrightAttribute objCopyright,out AssemblyProductAttribute objProduct);
                bResult = VMSViewDefines._bIsVMSFirstUse;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false,ref ex);
            }
            return bResult;
        }

        /// <summary>
        /// Returns true only when the web check succeeds and reports an upgrade is needed, and
        /// either the confirm dialog has not been shown yet or the upgrade is forced.
        /// </summary>
        public static bool HandleCheckVMSUpgrade(bool bHasPopupUpgradeConfirmOnce,out bool bIsForceToUpgrade,out string sNewVMSVersion,out string sUpgradeNotice,out string sCloudVMSDownUrl,out string sDownloadFullPath)
        {
            bool bResult = false;
            // Every out value is set before the try, so each one is defined on every return path,
            // including the catch.
            bIsForceToUpgrade = false;
            sNewVMSVersion = "";
            sUpgradeNotice = "";
            sCloudVMSDownUrl = "";
            sDownloadFullPath = "";
            try
            {
                string sOldVersion = "";
                DialogHelperEx.GetVMSEdition(out AssemblyFileVersionAttribute objFileVerion,out AssemblyCopyrightAttribute objCopyright,out AssemblyProductAttribute objProduct);
                // When the file-version attribute is missing, the current version stays "" and is
                // sent to the check as is.
                if(objFileVerion!=null)
                {
                    sOldVersion = objFileVerion.Version;
                }
                // On a failed check the method returns false before building the path or the
                // notice, though the out values passed into the call may hold whatever it wrote.
                if(!CommWebBusinessModule.CheckNUpdateVMS(sOldVersion,out bool bIsNeedToUpgrade,out sNewVMSVersion,out string sUpdateLog,out sCloudVMSDownUrl,out bIsForceToUpgrade))
                    return bResult;
                // For example, a new version "2.1.0" gives "VMSUpgrade2.1.0.msix" under
                // VMSPathHelper._sTempPath.
                string sFileName = string.Format("VMSUpgrade{0}.msix",sNewVMSVersion);
                sDownloadFullPath = Path.Combine(VMSPathHelper._sTempPath,sFileName);
                sUpgradeNotice = LanguageDefines._objAppDetectNewVMS + " " + sNewVMSVersion;
                sUpgradeNotice += "\r\n\r\n" + sUpdateLog;
                // Example: needed, dialog already shown once and not forced gives false; needed
                // and forced gives true whether or not it was shown before; not needed always
                // gives false.
                if((bIsNeedToUpgrade)&&((!bHasPopupUpgradeConfirmOnce)||(bIsForceToUpgrade)))
                {
                    bResult = true;
                }
            }
            catch(Exception ex)
            {
                ExceptionHelper.ExceptionParser(false,ref ex);
            }
            return bResult;
        }

        public static bool HandleConfirmVMSUpgradeUI(bool bIsForceToUpgrade,string sUpgradeNotice,string sCloudVMSDownUrl,string sDownloadFullPath)
        {
            bool bResult = false;
            try
            {
                string sMsg = "";
                if(bIsForceToUpgrade)
                {
                    sMsg = "ForceUpgrade";
                }
                // The || short-circuits, so a forced upgrade returns true without ever showing the
                // confirm window; otherwise the result is the user's answer.
                if((bIsForceToUpgrade)||(DialogHelperEx.PopupOperateConfirmWnd("",VMSTaskType.VMSUpgradeTask,sUpgradeNotice,"",sMsg,false)))
                {
                    bResult = true;
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false,ref ex);
            }
            return bResult;
        }
    }
}
