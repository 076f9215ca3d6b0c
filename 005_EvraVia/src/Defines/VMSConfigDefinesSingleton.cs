/*
 * Holds process-wide configuration: a lazily created singleton that owns one VMSConfigDefines
 * instance, plus static accessors for SSL values cached in private static fields. The getters pass
 * a field by ref to StringHelper.GetFVString together with a type tag, and where a test variant
 * exists they pick the field from LocalConfigHelper._UseTestCloud, so changing that flag changes
 * what later calls return. SetSSLContent stores the new content for the current mode and then has
 * CloudCertificateFile update the SSL file, while GetSSLContent refreshes from that file before it
 * reads. InitCommonDefines goes through the singleton, so the guarded initialisation in
 * RefreshCommmonDefines runs once per process unless it fails. DevKeysInGroup is a plain data
 * holder.
 */
using System;

using CynoNia.Defines;
using CynoNia.Model.WinApi;
using CynoNia.Model.Log;
using CynoNia.Model.Wins;

using EvraVia.ViewsModule.WebModule.CloudBusiness;

namespace EvraVia.Defines
{
    public sealed class VMSConfigDefinesSingleton
    {
        private VMSConfigDefinesSingleton()
        {
        }

        /// <summary>
        /// Returns the lazily created instance; null is returned only if reading the Lazy value
        /// throws, and in that case the exception has already been logged.
        /// </summary>
        public static VMSConfigDefinesSingleton Instance
        {
            get
            {
                try
                {
                    if((lazyVMSConfigDefinesSingleton!=null)&&(lazyVMSConfigDefinesSingleton.Value!=null))
                    {
                        return lazyVMSConfigDefinesSingleton.Value;
                    }
                }
                catch(Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false,ref ex);
                }
                return null;
            }
        }
        /// <summary>
        /// Lazy with the default thread-safety mode builds the instance once, even when several
        /// threads read Instance at the same moment.
        /// </summary>
        private static readonly Lazy<VMSConfigDefinesSingleton> lazyVMSConfigDefinesSingleton = new Lazy<VMSConfigDefinesSingleton>(()=>new VMSConfigDefinesSingleton());

        /// <summary>
        /// Must public
        /// </summary>
        public VMSConfigDefines _objVMSConfigDefines = new VMSConfigDefines();
    }

    /// <summary>
    /// Class for Common Defines
    /// </summary>
    public class VMSConfigDefines
    {
        /// <summary>
        /// SSL password
        /// </summary>
        private static string _sFVSSLPwd = "";
        /// <summary>
        /// Test-cloud counterpart of _sFVSSLPwd, used by GetSSLPwd when _UseTestCloud is set.
        /// </summary>
        private static string _sFVSSLPwd_Test = "";

        /// <summary>
        /// SSL Key
        /// </summary>
        private static string _sSSLKey = "";

        /// <summary>
        /// SSL Content
        /// </summary>
        private static string _sFVSSLContent = "";
        /// <summary>
        /// Test-cloud counterpart of _sFVSSLContent, read and written only when _UseTestCloud is
        /// set.
        /// </summary>
        private static string _sFVSSLContent_Test = "";

        /// <summary>
        /// Per-instance guard for RefreshCommmonDefines; it is set only after every init step
        /// succeeds, so a thrown exception leaves it false and the next call retries.
        /// </summary>
        private bool _bIsInited = false;

        /// <summary>
        /// There is no test variant of the key, so the same field is used in both cloud modes.
        /// </summary>
        public static string GetSSLKey()
        {
            string sResult = string.Empty;
            try
            {
                // The field is passed by ref, so GetFVString can write back into the static cache.
                return StringHelper.GetFVString(ref _sSSLKey,FVStringType.FV_SSL_KEY);
            }
            catch(Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return sResult;
        }

        public static string GetSSLContent()
        {
            string sResult = string.Empty;
            try
            {
                // The certificate file is refreshed on every call, before the test or production
                // field is chosen.
                CloudCertificateFile.RefreshReadSSLFile();
                if(LocalConfigHelper._UseTestCloud)
                {
                    return StringHelper.GetFVString(ref _sFVSSLContent_Test,FVStringType.FV_SSL_CONTENT_TEST);
                }
                return StringHelper.GetFVString(ref _sFVSSLContent,FVStringType.FV_SSL_CONTENT);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false,ref ex);
            }
            return sResult;
        }

        /// <summary>
        /// Set SSL Content
        /// </summary>
        /// <param name="sNewSSLContent">New Content</param>
        public static void SetSSLContent(string sNewSSLContent)
        {
            _ = string.Empty;
            try
            {
                // Only the field for the current mode is replaced; the other mode's content is
                // left as it was.
                if(LocalConfigHelper._UseTestCloud)
                {
                    _sFVSSLContent_Test = sNewSSLContent;
                    // The early return still runs the finally block, so the SSL file update
                    // happens in both modes.
                    return;
                }
                _sFVSSLContent = sNewSSLContent;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false,ref ex);
            }
            finally
            {
                // A nested try is used so that a failed file update is logged rather than thrown
                // out of the finally block.
                try
                {
                    CloudCertificateFile.UpdateSSLFile();
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false,ref ex);
                }
            }
        }

        /// <summary>
        /// Same pattern as GetSSLContent but without a file refresh: the test or production
        /// password field is chosen by _UseTestCloud.
        /// </summary>
        public static string GetSSLPwd()
        {
            string sResult = string.Empty;
            try
            {
                if(LocalConfigHelper._UseTestCloud)
                {
                    return StringHelper.GetFVString(ref _sFVSSLPwd_Test,FVStringType.FV_SSL_PWD_TEST);
                }
                return StringHelper.GetFVString(ref _sFVSSLPwd,FVStringType.FV_SSL_PWD);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false,ref ex);
            }
            return sResult;
        }

        /// <summary>
        /// One-time initialisation of the shared defines; repeat calls return at once after the
        /// first successful run.
        /// </summary>
        public void RefreshCommmonDefines()
        {
            try
            {
                if(_bIsInited==true)
                    return;
                GlobalDefines.InitCommonDefines();
                LocalConfigHelper._ShowDebugLog = LocalConfigHelper._ShowDebugLog;
                if(LocalConfigHelper._IsUseOtherLiveStyle==true)
                {
                    LogHelper.WriteDebugLog(LogLevel.DEBUG,LogWriteFilter._nLocalCfgDebugLog,"Is Use Other Live Style true");
                }
                // This is the last step before the guard flag is set, so a failure anywhere above
                // lets a later call run all steps again.
                IVYPublishDefines.RefreshPublishDefines();
                _bIsInited = true;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false,ref ex);
            }
        }

        /// <summary>
        /// Static entry point that runs RefreshCommmonDefines on the singleton's instance.
        /// </summary>
        public static void InitCommonDefines()
        {
            try
            {
                // If the singleton or its defines object is null, nothing is initialised and no
                // error is raised.
                if((VMSConfigDefinesSingleton.Instance==null)||(VMSConfigDefinesSingleton.Instance._objVMSConfigDefines==null))
                    return;
                VMSConfigDefinesSingleton.Instance._objVMSConfigDefines.RefreshCommmonDefines();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false,ref ex);
            }
        }
    }

    /// <summary>
    /// Device keys in a group
    /// </summary>
    public class DevKeysInGroup
    {
        /// <summary>
        /// Is checked
        /// </summary>
        public bool IsChecked { get; set; }
        /// <summary>
        /// Device map unique key
        /// </summary>
        public string DevMapUniqueKey { get; set; }
        /// <summary>
        /// Product name
        /// </summary>
        public string ProductName { get; set; }
    }
}
