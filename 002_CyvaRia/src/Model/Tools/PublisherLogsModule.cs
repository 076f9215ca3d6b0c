/*
 * Holds three blocks of publishing output text, namely the result text, the error text and an
 * error device list, as change-notifying properties of one lazily created shared module. Static
 * callers reach that instance through CheckMainModuleCanProceed. ResetUniteLog uses it to clear
 * all three texts through ResetPublishingUI, which raises a change notice for each text that was
 * not already empty.
 */
using System;
using CynoNia.MVVM;
using CynoNia.Model.Wins;

namespace CyvaRia.Model.Tools
{
    //单例模式
    public sealed class PublisherLogsModuleSingleton
    {
        /// <summary>
        /// Lazy&lt;T&gt; creates the holder once, on the first access to Value.
        /// </summary>
        private static readonly Lazy<PublisherLogsModuleSingleton> lazyPublisherLogsModuleSingleton = new Lazy<PublisherLogsModuleSingleton>(() =>
        {
            return new PublisherLogsModuleSingleton();
        });

        /// <summary>
        /// The shared instance that CheckMainModuleCanProceed returns; if it is set to null, that
        /// check fails and ResetUniteLog does nothing.
        /// </summary>
        public PublisherLogsModule _objPublisherLogsModule = new PublisherLogsModule();

        private PublisherLogsModuleSingleton()
        {
        }

        public static PublisherLogsModuleSingleton Instance
        {
            get
            {
                try
                {
                    // A failure while creating the instance is logged and becomes a null result
                    // rather than an exception to the caller.
                    return lazyPublisherLogsModuleSingleton == null || lazyPublisherLogsModuleSingleton.Value == null ? null : lazyPublisherLogsModuleSingleton.Value;
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ref ex);
                }
                return null;
            }
        }
    }

    public class PublisherLogsModule : IVYBaseMvvmModule
    {
        /// <summary>
        /// Clears all log texts on the shared instance, and does nothing when the instance cannot
        /// be obtained.
        /// </summary>
        public static void ResetUniteLog()
        {
            try
            {
                if (!CheckMainModuleCanProceed(out PublisherLogsModule objPublisherLogsModule))
                    return;

                ResetPublishingUI(ref objPublisherLogsModule, true);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        private string _sPublishErrorDevListText = string.Empty;
        public string _PublishErrorDevListText
        {
            get
            {
                return _sPublishErrorDevListText;
            }
            set
            {
                try
                {
                    // Returning early on an unchanged value means that clearing an already empty
                    // text raises no PropertyChanged.
                    if (value == _sPublishErrorDevListText)
                        return;

                    _sPublishErrorDevListText = value;
                    OnPropertyChanged("_PublishErrorDevListText");
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ref ex);
                }
            }
        }

        private string _sPublishExcuteErrorText = string.Empty;
        public string _PublishExcuteErrorText
        {
            get
            {
                return _sPublishExcuteErrorText;
            }
            set
            {
                try
                {
                    if (value == _sPublishExcuteErrorText)
                        return;

                    _sPublishExcuteErrorText = value;
                    OnPropertyChanged("_PublishExcuteErrorText");
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ref ex);
                }
            }
        }

        private string _sPublishExcuteResultText = string.Empty;
        public string _PublishExcuteResultText
        {
            get
            {
                return _sPublishExcuteResultText;
            }
            set
            {
                try
                {
                    if (value == _sPublishExcuteResultText)
                        return;

                    _sPublishExcuteResultText = value;
                    OnPropertyChanged("_PublishExcuteResultText");
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ref ex);
                }
            }
        }

        /// <summary>
        /// The flag gates the whole body: with false, or with a null module, the call changes
        /// nothing. The ref parameter is read but never reassigned.
        /// </summary>
        public static void ResetPublishingUI(ref PublisherLogsModule objPublisherLogsModule, bool bIsNeedResetLogContent)
        {
            try
            {
                if (objPublisherLogsModule == null)
                    return;

                if (bIsNeedResetLogContent)
                {
                    //清空日志内容
                    objPublisherLogsModule._PublishExcuteResultText = string.Empty;
                    // Each assignment goes through a setter, so bound views get one notice per
                    // text that actually changes.
                    objPublisherLogsModule._PublishExcuteErrorText = string.Empty;
                    objPublisherLogsModule._PublishErrorDevListText = string.Empty;
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        public static bool CheckMainModuleCanProceed(out PublisherLogsModule objPublisherLogsModule)
        {
            bool bCheckOK = false;
            // The out value is set to null before anything else, so every false return leaves it
            // null.
            objPublisherLogsModule = null;

            try
            {
                if (PublisherLogsModuleSingleton.Instance == null || PublisherLogsModuleSingleton.Instance._objPublisherLogsModule == null)
                    return bCheckOK;

                objPublisherLogsModule = PublisherLogsModuleSingleton.Instance._objPublisherLogsModule;
                bCheckOK = true;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }

            return bCheckOK;
        }
    }
}
