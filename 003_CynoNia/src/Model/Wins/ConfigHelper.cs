using System;
using System.Configuration;
using System.IO;
using CynoNia.Model.Log;
using CynoNia.Model.VMSHelper;
using CynoNia.Model.WinApi;

namespace CynoNia.Model.Wins
{
    /// <summary>
    /// The store behind LocalConfigHelper: the appSettings of the program's own .exe.config, which
    /// ships with the program (VMSPathHelper._sAppConfigName). The file is read once and kept
    /// open; every update is saved to it at once.
    /// </summary>
    public static class ConfigHelper
    {
        #region define
        private static readonly object _objStoreLock = new object();
        private static Configuration _objConfiguration;
        private static string _sConfigFilePath = VMSPathHelper._sAppConfigName;
        #endregion

        /// <summary>
        /// The settings file; setting it drops the loaded copy, so the next access reads the file.
        /// </summary>
        public static string _ConfigFilePath
        {
            get
            {
                return _sConfigFilePath;
            }
            set
            {
                lock (_objStoreLock)
                {
                    _sConfigFilePath = value;
                    _objConfiguration = null;
                }
            }
        }

        #region api
        /// <summary>
        /// Value stored under sKey, or null when there is none.
        /// </summary>
        public static string GetShortcutConfig(string sKey, bool bIsLogMissingKey = true)
        {
            try
            {
                lock (_objStoreLock)
                {
                    KeyValueConfigurationElement objElement = GetStore().AppSettings.Settings[sKey];
                    if (objElement == null)
                    {
                        if (bIsLogMissingKey)
                        {
                            LogHelper.WriteLog("ConfigHelper: no value for " + sKey);
                        }
                        return null;
                    }
                    return objElement.Value;
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return null;
        }

        /// <summary>
        /// Stored "true"/"1" is true; an empty or missing value gives bDefault.
        /// </summary>
        public static bool GetBooleanShortcutConfig(string sKey, bool bDefault = false)
        {
            try
            {
                string sValue = GetShortcutConfig(sKey, false);
                if (StringHelper.IsEmpty(sValue))
                {
                    return bDefault;
                }
                return StringHelper.IsValueTrue(sValue);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return bDefault;
        }

        /// <summary>
        /// Stores sValue under sKey (adding the key when missing) and saves the file.
        /// </summary>
        public static void UpdateShortcutConfig(string sKey, string sValue)
        {
            try
            {
                lock (_objStoreLock)
                {
                    Configuration objConfiguration = GetStore();
                    KeyValueConfigurationCollection objSettings = objConfiguration.AppSettings.Settings;
                    if (objSettings[sKey] == null)
                    {
                        objSettings.Add(sKey, sValue);
                    }
                    else
                    {
                        objSettings[sKey].Value = sValue;
                    }
                    objConfiguration.Save(ConfigurationSaveMode.Modified);
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }
        #endregion

        #region store
        private static Configuration GetStore()
        {
            if (_objConfiguration == null)
            {
                if (!File.Exists(_sConfigFilePath))
                {
                    File.WriteAllText(_sConfigFilePath,
                        "<?xml version=\"1.0\" encoding=\"utf-8\"?>\r\n<configuration>\r\n  <appSettings>\r\n  </appSettings>\r\n</configuration>\r\n");
                }
                var objFileMap = new ExeConfigurationFileMap { ExeConfigFilename = _sConfigFilePath };
                _objConfiguration = ConfigurationManager.OpenMappedExeConfiguration(objFileMap, ConfigurationUserLevel.None);
            }
            return _objConfiguration;
        }
        #endregion
    }
}
