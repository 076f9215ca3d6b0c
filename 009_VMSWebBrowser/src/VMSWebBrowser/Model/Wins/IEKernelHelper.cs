/*
 * Chooses the rendering mode of the WebBrowser control by writing this application's
 * FEATURE_BROWSER_EMULATION registry value. The choice is based on the installed Internet Explorer
 * major version and the OS version. The class can also launch a WebView2 installer shipped in the
 * application folder. DraftIEEdition is the entry point: it maps the detected version to an
 * IeVersion member, and SetIEVersion turns that member into a DWORD through SwitchIEKernalVer.
 * SetIEVersion then checks or writes the value under the LocalMachine WOW6432Node key, and writes
 * it under CurrentUser unless that check found a match. All registry and process errors are
 * swallowed.
 */
using System;
using System.IO;
using System.Diagnostics;
using Microsoft.Win32;
using CynoNia.Model.WinApi;

namespace VMSWebBrowser.Model.Wins
{
    /// <summary>
    /// IE控件浏览器内核
    /// </summary>
    class IEKernelHelper
    {
        /// <summary>
        /// Read by GetInternetExplorerMajorVersion under LocalMachine.
        /// </summary>
        private const string InternetExplorerRootKey = "Software\\Microsoft\\Internet Explorer";

        private readonly string _sAppName = string.Empty;
        private string _sEdgeWebView2SetupName = string.Empty;

        public IEKernelHelper()
        {
            try
            {
                // Used as the registry value name, so emulation applies only to a process with
                // this application name.
                _sAppName = AppDomain.CurrentDomain.SetupInformation.ApplicationName;
                // The installer is expected in the install folder under the application base
                // directory. The field stays empty if the constructor throws.
                _sEdgeWebView2SetupName = AppDomain.CurrentDomain.BaseDirectory + "install\\MicrosoftEdgeWebview2Setup.exe";
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// These numbers only identify members; SwitchIEKernalVer maps each member to the DWORD
        /// that is actually written.
        /// </summary>
        private enum IeVersion
        {
            // IE内核版本
            EdgeIE = 0, // Edge内核，最新、最快、最安全 
            StandardIE11 = 2,      // 标准IE11内核, Windows7, Windows8, Windows 8.1, and Windows 10
            ForceIE11 = 1,      // 强制IE11内核, Windows7, Windows8, Windows 8.1, and Windows 10
            StandardIE10 = 4,      // 标准IE10内核, Windows7, Windows8
            ForceIE10 = 3,      // 强制IE10内核, Windows7, Windows8
            StandardIE9 = 6,       // 标准IE9内核, Windows7
            ForceIE9 = 5,       // 强制IE9内核, Windows7
            StandardIE8 = 8,       // 标准IE8内核, 引入了对级联样式表（CSS）3和HTML5.附加选择器支持, 例如：Id选择器（E + f)和属性选择器，#header > * [lang | =\ en\].支持新的结构化和语义HTML5元素。支持过滤器，Windows XP and Windows Vista and Windows Server 2003
            ForceIE8 = 7,       // 强制IE8内核, 引入了对级联样式表（CSS）3和HTML5.附加选择器支持, 例如：Id选择器（E + f)和属性选择器，#header > * [lang | =\ en\].支持新的结构化和语义HTML5元素。支持过滤器，Windows XP and Windows Vista and Windows Server 2003       
            StandardIE7 = 9,       // 标准IE7内核, 支持大量新的CSS2选择器, Windows XP and Windows Vista and Windows Server 2003     
        }

        private int SwitchIEKernalVer(IeVersion nIEVer)
        {
            // Every member has its own case, and anything else falls to 90000. Example: ForceIE11
            // gives 11001 and StandardIE11 gives 11000.
            int nIEValue = 8000;
            try
            {
                switch (nIEVer)
                {
                    case IeVersion.StandardIE7:
                        nIEValue = 7000;
                        break;
                    case IeVersion.StandardIE8:
                        nIEValue = 8000;
                        break;
                    case IeVersion.ForceIE8:
                        nIEValue = 8888;
                        break;
                    case IeVersion.StandardIE9:
                        nIEValue = 9000;
                        break;
                    case IeVersion.ForceIE9:
                        nIEValue = 9999;
                        break;
                    case IeVersion.StandardIE10:
                        nIEValue = 10000;
                        break;
                    case IeVersion.ForceIE10:
                        nIEValue = 10001;
                        break;
                    case IeVersion.StandardIE11:
                        nIEValue = 11000;
                        break;
                    case IeVersion.ForceIE11:
                        nIEValue = 11001;
                        break;
                    case IeVersion.EdgeIE:
                    default:
                        nIEValue = 90000;
                        break;
                }
            }
            catch (Exception)
            {
            }
            return nIEValue;
        }

        /// <summary>
        /// Returns true only when the LocalMachine WOW6432Node value for this application already
        /// equals the target. In every other case it tries to write the target there, which needs
        /// write access, and returns false. A missing key makes GetValueNames throw, and the outer
        /// catch then returns false without writing.
        /// </summary>
        private bool IsRegeditKeyExit(IeVersion nIEVer)
        {
            RegistryKey objRegLm = null;

            try
            {
                objRegLm = Registry.LocalMachine;
                //设置键值  
                string[] sKeyNames;
                RegistryKey objRegFeatureCtl = objRegLm.OpenSubKey("SOFTWARE\\WOW6432Node\\Microsoft\\Internet Explorer\\Main\\FeatureControl\\FEATURE_BROWSER_EMULATION", true);
                sKeyNames = objRegFeatureCtl.GetValueNames();
                int nIEValue = SwitchIEKernalVer(nIEVer);

                foreach (string sKey in sKeyNames)
                {
                    try
                    {
                        if (sKey != _sAppName)
                        {// IE11：11000ok  不是 AppName的值直接跳过
                            continue;
                        }

                        object objVal = objRegFeatureCtl.GetValue(_sAppName);
                        // A value that is not a DWORD makes the cast throw. The inner catch skips
                        // it, and the value is then overwritten below.
                        if (nIEValue == (int)objVal)
                        {// 判断能对上 便代表已经写入过了 无需写入
                            return true;
                        }
                        else
                        {// 不相等  直接覆盖  跳出本次循环
                            break;
                        }
                    }
                    catch (Exception)
                    {
                    }
                }

                objRegFeatureCtl.SetValue(_sAppName, nIEValue, RegistryValueKind.DWord);
            }
            catch (Exception)
            {
            }
            finally
            {
                try
                {
                    if (null != objRegLm)
                    {
                        objRegLm.Close();
                    }
                }
                catch (Exception)
                {
                }
            }

            // False is returned both after a successful write and after a failure, so SetIEVersion
            // always goes on to write the CurrentUser value.
            return false;
        }

        // 设置IE内核版本value值表示使用IE的内核，可以把value设置为Ie11 standard或者Ie9 standard。
        private void SetIEVersion(IeVersion nIEVer)
        {
            try
            {
                // 判断键值是否存在
                if (IsRegeditKeyExit(nIEVer))
                {
                    return;
                }

                // 每次注册new一个appname相应的键值,不存在会自动创建
                RegistryKey objRegUs = Registry.CurrentUser;
                // Creates a subkey named after the application, creating the parent path if it is
                // missing, and closes it straight away. The emulation value itself is written on
                // the parent key below.
                RegistryKey objRegAppName = objRegUs.CreateSubKey("Software\\Microsoft\\Internet Explorer\\Main\\FeatureControl\\FEATURE_BROWSER_EMULATION\\" + _sAppName);
                if (objRegAppName != null)
                {
                    objRegAppName.Close();
                    objRegAppName.Dispose();
                }               

                // 设置键值
                RegistryKey objRegFeatureCtl = objRegUs.OpenSubKey("Software\\Microsoft\\Internet Explorer\\Main\\FeatureControl\\FEATURE_BROWSER_EMULATION", true);
                int nIEValue = SwitchIEKernalVer(nIEVer);
                if (objRegFeatureCtl != null)
                {
                    objRegFeatureCtl.SetValue(_sAppName, nIEValue, RegistryValueKind.DWord);
                }
                
            }
            catch (Exception)
            {
            }
        } 

        /// <summary>
        /// 检测IE主版本号（读取注册表）
        /// </summary>
        public static int GetInternetExplorerMajorVersion()
        {
            // 1 is returned when the key, the version value or a dot is missing. Any of these
            // counts as no IE version found.
            int result = 1;
            try
            {        
                // 1. 打开 Internet Explorer 注册表键
                RegistryKey registry =
                    Registry.LocalMachine.OpenSubKey(InternetExplorerRootKey);
                if (registry == null)
                {
                    // 无法读取注册表，认为没有IE编辑器
                    return result;
                }

                // 2. 优先读取svcVersion，没有则读取Version
                object versionObj = registry.GetValue("svcVersion", null) ?? registry.GetValue("Version", null);
                if (versionObj == null)
                {
                    // 无法读取注册值，认为没有IE编辑器
                    return result;
                }

                // 3. 转换为 IE 主版本号
                string version = versionObj.ToString();
                int separator = version.IndexOf('.');
                if (separator < 0)
                {
                    // 没有IE编辑器
                    return result;
                }

                // Example: "11.0.9600" has its first dot at index 2, so "11" parses to 11. A
                // non-numeric prefix makes TryParse set the result to 0.
                int.TryParse(version.Substring(0, separator), out result);
            }
            catch (Exception)
            {
            }

            return result;
        }

        public void InstallWebView2()
        {
            try
            {
                if (StringHelper.IsEmpty(ref _sEdgeWebView2SetupName))
                {
                    return;
                }

                if (File.Exists(_sEdgeWebView2SetupName))
                {
                    // Starts the installer only if the file is present and does not wait for it to
                    // finish.
                    Process.Start(_sEdgeWebView2SetupName);
                }                    
            }
            catch (Exception)
            {
            }
        }

        /*
              兼容模式渲染引擎	HTML解析引擎	JS解析引擎
              Standards Mode	    IE11	     IE11
              IE10 Standards Mode	IE10	     IE10
              IE9 Standards Mode	IE9	         IE9
              IE8 Standards Mode	IE8	         IE8
              IE7 Standards Mode	IE7	         IE7
              QuirksMode	        IE5	         IE5
        */
        public void DraftIEEdition(bool bIsEdgeEnvOK)
        {
            // When the caller reports the Edge environment as ready, the emulation value goes
            // straight to 90000 and IE version detection is skipped.
            if (bIsEdgeEnvOK)
            {
                SetIEVersion(IeVersion.EdgeIE);
                return;
            }

            try
            {
                int nInternetExplorerMajorVersion = GetInternetExplorerMajorVersion();
                // Windows7系统为IE11版本时,因限制用vms client分线程操作注册表,WebBrowser内核切换到edge有时会启动内核更新缺失提示异常弹窗,临时先把webbrowser内核设置到IE11较低版本
                if (nInternetExplorerMajorVersion == 11)
                {// 由于edge要求Windows8(6.2)以上，故此处解释如下限制
                    // Example: OS version 6.2 passes (major 6, minor 2), while 6.1 fails on the
                    // minor check and falls to StandardIE11.
                    if (Environment.OSVersion.Version.Major >= 6 && Environment.OSVersion.Version.Minor >= 2)
                    {// 如果IE版本为11，且操作系统是Windows8或以上,优先设置成ie11最高模式，引导到edge浏览器; 否则设置成IE11标准内核
                        SetIEVersion(IeVersion.EdgeIE);
                    }
                    else
                    {// 如果是IE11且是Windows7及以下，则设置成IE11模式
                        SetIEVersion(IeVersion.StandardIE11);
                    }
                }
                else if (nInternetExplorerMajorVersion == 10)
                {// 如果是IE10，设置模拟IE10内核
                    SetIEVersion(IeVersion.ForceIE10);
                }
                else if (nInternetExplorerMajorVersion == 9)
                {// 如果是IE9，设置模拟IE9内核
                    SetIEVersion(IeVersion.ForceIE9);
                }
                else
                {
                    // 其他版本IE直接设置Edge
                    SetIEVersion(IeVersion.EdgeIE);
                }
            }
            catch (Exception)
            {
            }

        }
    }
}
