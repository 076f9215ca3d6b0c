/*
 * Provides static file-system helpers for an app: refreshing runtime DLLs and .config files from
 * an installer folder, renaming or deleting finished .mp4/.avi recording files, WinForms pickers
 * for files and folders, and directory copy, clean, size and aging utilities. The config path
 * starts at CopyInstallConfigedAppRuntimeToCurrentVMS, which calls the private merge method once
 * per target. That method's finally block may start an external fixer when a target config still
 * looks broken. Every public method catches its own exceptions, mostly reporting them through
 * ExceptionHelper, and returns a default instead of throwing. Besides its two tag constants, the
 * class reads only static settings from GlobalDefines, IVYPublishDefines and LanguageDefines.
 */
using CynoNia.Defines;
using CynoNia.Model.Log;
using CynoNia.Model.WinApi;
using CynoNia.SDK;
using Microsoft.VisualBasic.Devices;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace CynoNia.Model.Wins
{
    /// <summary>
    /// Has only static members and keeps no state of its own, so callers use it without creating an
    /// instance.
    /// </summary>
    public class FilesManager
    {
        #region EVNERO app/service self fixer

        /// <summary>
        /// Literal tag text used to cut the runtime block out of the installer config. An opening
        /// tag that carries attributes does not match this exact text.
        /// </summary>
        private const string _sConfigRuntimeHeader = "<runtime>";
        private const string _sConfigRuntimeTail = "</runtime>";
        /// <summary>
        /// Copies five fixed runtime DLLs from a fixed subfolder of the installer directory into
        /// the app folder, overwriting same-named files there. A DLL absent from that subfolder is
        /// skipped by the helper, so the method can run repeatedly with a partial set.
        /// </summary>
        public static void CopyNewestVersionRuntimeDlls(string sInstallerDirectory, string sAppPath)
        {
            try
            {
                String strInstallerDictionary = Path.Combine(sInstallerDirectory, "20240307");
                FilesManager.CopyFileFromSourcePathToDestination(strInstallerDictionary, sAppPath, "System.ValueTuple.dll");
                FilesManager.CopyFileFromSourcePathToDestination(strInstallerDictionary, sAppPath, "SQLitePCLRaw.batteries_v2.dll");
                FilesManager.CopyFileFromSourcePathToDestination(strInstallerDictionary, sAppPath, "SQLitePCLRaw.core.dll");
                FilesManager.CopyFileFromSourcePathToDestination(strInstallerDictionary, sAppPath, "SQLitePCLRaw.provider.dynamic_cdecl.dll");
                FilesManager.CopyFileFromSourcePathToDestination(strInstallerDictionary, sAppPath, "e_sqlcipher.dll");
            }
            catch (Exception ex)
            {
                // Only errors from building the source path reach here. Each copy catches its own
                // failure, so one failed DLL does not stop the others.
                ExceptionHelper.ExceptionParser(false, ex, true);
            }
        }
        /// <summary>
        /// Matches by substring, so a full path, or a name with extra text around one of the two
        /// names, also counts. A null name throws inside the try, is reported and yields false.
        /// </summary>
        private static bool IsVMSProcess(String sAppName)
        {
            try
            {
                if (sAppName.Contains("VMS.exe") ||
                    sAppName.Contains("VMSLive.exe"))
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ex, true);
            }
            return false;
        }
        /// <summary>
        /// Refreshes the .config files of the app's components from the install subfolder of the
        /// app path. Each call below handles one name.config file and never the binaries
        /// themselves. The fixed components come first, then the entries chosen by sAppName, and
        /// the client config last. bIsCallAtInstall chooses between merging into existing configs
        /// (true) and overwriting them (false).
        /// </summary>
        public static void CopyInstallConfigedAppRuntimeToCurrentVMS(String sLogFile, String sAppPath, String sAppName, bool bIsCallAtInstall = true)
        {
            try
            {
                String strTargetAppDictionary = sAppPath;
                // Installer configs are looked up in an install subfolder of the same app path.
                // For example, app path X gives X\install\CynoNia.dll.config as the source for
                // X\CynoNia.dll.config.
                String strInstallerDictionary = Path.Combine(sAppPath, "install");
                FilesManager.CopyInstallConfigedAppRuntimeToCurrentApp(bIsCallAtInstall, sLogFile,
                                            strInstallerDictionary, "AppContainers.dll",
                                            strTargetAppDictionary, "AppContainers.dll");
                FilesManager.CopyInstallConfigedAppRuntimeToCurrentApp(bIsCallAtInstall, sLogFile,
                                            strInstallerDictionary, "CyvaRia.dll",
                                            strTargetAppDictionary, "CyvaRia.dll");
                FilesManager.CopyInstallConfigedAppRuntimeToCurrentApp(bIsCallAtInstall, sLogFile,
                                            strInstallerDictionary, "CynoNia.dll",
                                            strTargetAppDictionary, "CynoNia.dll");
                FilesManager.CopyInstallConfigedAppRuntimeToCurrentApp(bIsCallAtInstall, sLogFile,
                                            strInstallerDictionary, "WeltaRia.dll",
                                            strTargetAppDictionary, "WeltaRia.dll");
                FilesManager.CopyInstallConfigedAppRuntimeToCurrentApp(bIsCallAtInstall, sLogFile,
                                            strInstallerDictionary, "NamedPipeWrapper.dll",
                                            strTargetAppDictionary, "NamedPipeWrapper.dll");
                FilesManager.CopyInstallConfigedAppRuntimeToCurrentApp(bIsCallAtInstall, sLogFile,
                                            strInstallerDictionary, "Renderer.Core.dll",
                                            strTargetAppDictionary, "Renderer.Core.dll");
                FilesManager.CopyInstallConfigedAppRuntimeToCurrentApp(bIsCallAtInstall, sLogFile,
                                            strInstallerDictionary, "VMSDatabase.dll",
                                            strTargetAppDictionary, "VMSDatabase.dll");
                FilesManager.CopyInstallConfigedAppRuntimeToCurrentApp(bIsCallAtInstall, sLogFile,
                                            strInstallerDictionary, "VMSPrivilegeFixer.exe",
                                            strTargetAppDictionary, "VMSPrivilegeFixer.exe");
                FilesManager.CopyInstallConfigedAppRuntimeToCurrentApp(bIsCallAtInstall, sLogFile,
                                            strInstallerDictionary, "VMSWebBrowser.exe",
                                            strTargetAppDictionary, "VMSWebBrowser.exe");
                // Substring check, so sAppName may be a bare file name or a path ending in one of
                // the two names.
                if (FilesManager.IsVMSProcess(sAppName))
                {
                    FilesManager.CopyInstallConfigedAppRuntimeToCurrentApp(bIsCallAtInstall, sLogFile,
                                            strInstallerDictionary, "EvraVia.exe",
                                            strTargetAppDictionary, "EvraVia.exe");
                    // Both copies come from the same installer config,
                    // EvraVia.exe.config, but the second is written as the config of
                    // sAppName.
                    FilesManager.CopyInstallConfigedAppRuntimeToCurrentApp(bIsCallAtInstall, sLogFile,
                                            strInstallerDictionary, "EvraVia.exe",
                                            strTargetAppDictionary, sAppName);
                }
                else if (sAppName.Contains("EVNEROFactoryTool.exe"))
                {
                    FilesManager.CopyInstallConfigedAppRuntimeToCurrentApp(bIsCallAtInstall, sLogFile,
                                            strInstallerDictionary, "EVNEROFactoryTool.exe",
                                            strTargetAppDictionary, sAppName);
                }
                else if (sAppName.Contains("EVNEROAgentService.exe") ||
                    sAppName.Contains("EVNEROAgentDataManager.exe"))
                {
                    FilesManager.CopyInstallConfigedAppRuntimeToCurrentApp(bIsCallAtInstall, sLogFile,
                                            strInstallerDictionary, "EVNEROAgentService.exe",
                                            strTargetAppDictionary, sAppName);
                    FilesManager.CopyInstallConfigedAppRuntimeToCurrentApp(bIsCallAtInstall, sLogFile,
                                            strInstallerDictionary, "EVNEROAgentDataManager.exe",
                                            strTargetAppDictionary, sAppName);
                }
                // Runs for every sAppName, after the name-specific branches.
                FilesManager.CopyInstallConfigedAppRuntimeToCurrentApp(bIsCallAtInstall, sLogFile,
                                            strInstallerDictionary, "VMSClient.exe",
                                            strTargetAppDictionary, "VMSClient.exe");
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ex, true);
            }
        }
        /// <summary>
        /// Overwrites an existing destination file. A missing source is a silent no-op. The
        /// destination folder must already exist, because nothing here creates it, and a failed
        /// copy is reported and swallowed.
        /// </summary>
        public static void CopyFileFromSourcePathToDestination(String sSourcePath, String sDestinationPath, String sFileName)
        {
            try
            {
                String strFilePath = Path.Combine(sSourcePath, sFileName);
                if (!File.Exists(strFilePath))
                {
                    return;
                }
                String strFileFullPath = Path.Combine(sDestinationPath, sFileName);
                File.Copy(strFilePath, strFileFullPath, true);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ex, true);
            }
        }
        /// <summary>
        /// Brings one target config in line with one installer config, building both paths as
        /// folder plus name plus .config. Without a target config, or outside install, the
        /// installer file is copied over. At install, an existing .exe config keeps its content and
        /// only gets the installer's runtime block spliced in after a startup or appSettings
        /// anchor. Other targets are overwritten when their text differs. Numbered markers are
        /// appended to sLogFile, only when that file already exists, to show how far the method
        /// got.
        /// </summary>
        private static void CopyInstallConfigedAppRuntimeToCurrentApp(bool bIsCallAtInstall,
            String sLogFile,
            String sCopyFromInstallPath, String sCopyFromInstallAppName,
            String sCopyToAppPath, String sCopyToAppName)
        {
            // Declared outside the try so the finally block can inspect the written file. It stays
            // empty on any return before the target path is built, which makes the finally log
            // None.
            String strCopyToFilePath = String.Empty;
            try
            {
                if (File.Exists(sLogFile))
                {
                    // The four arguments are logged, joined by " - ", before any validation, so
                    // even rejected calls leave a trace.
                    String strContent = $"{sCopyFromInstallPath} - " +
                        $"{sCopyFromInstallAppName} - " +
                        $"{sCopyToAppPath} - " +
                        $"{sCopyToAppName}";
                    File.AppendAllLines(sLogFile, new String[1] { strContent });
                }
                // Any empty folder or name ends the call here. The finally block still runs, with
                // an empty target path.
                if (StringHelper.IsEmpty(sCopyToAppPath) ||
                    StringHelper.IsEmpty(sCopyToAppName) ||
                    StringHelper.IsEmpty(sCopyFromInstallPath) ||
                    StringHelper.IsEmpty(sCopyFromInstallAppName))
                {
                    return;
                }
                if (File.Exists(sLogFile))
                {
                    String strContent = @"1";
                    File.AppendAllLines(sLogFile, new String[1] { strContent });
                }
                // Stops when the target is the installer file itself, judged by equal names and
                // equal folders.
                if (StringHelper.Compare(sCopyToAppName, sCopyFromInstallAppName, true) &&
                    StringHelper.Compare(sCopyToAppPath, sCopyFromInstallPath, true))
                {
                    return;
                }
                if (File.Exists(sLogFile))
                {
                    String strContent = @"2";
                    File.AppendAllLines(sLogFile, new String[1] { strContent });
                }
                // Both names gain this extension; for example, App.exe in folder X becomes
                // X\App.exe.config.
                String strExtendName = @".config";
                String strCopyFromInstallAppNameWithConfig = sCopyFromInstallAppName + strExtendName;
                String strCopyFromInstallFilePath = Path.Combine(sCopyFromInstallPath,
                                                            strCopyFromInstallAppNameWithConfig);
                if (File.Exists(sLogFile))
                {
                    String strContent = strCopyFromInstallFilePath ?? "";
                    File.AppendAllLines(sLogFile, new String[1] { strContent });
                }
                // Without an installer config there is nothing to apply. The missing path is
                // logged a second time and the target is left untouched.
                if (!File.Exists(strCopyFromInstallFilePath))
                {
                    if (File.Exists(sLogFile))
                    {
                        String strContent = strCopyFromInstallFilePath;
                        File.AppendAllLines(sLogFile, new String[1] { strContent });
                    }
                    return;
                }
                if (File.Exists(sLogFile))
                {
                    String strContent = @"3";
                    File.AppendAllLines(sLogFile, new String[1] { strContent });
                }
                // The whole installer config is held in memory. It decides below whether to copy
                // at all and supplies the runtime block for the merge.
                String strCopyFromAppConfig = File.ReadAllText(strCopyFromInstallFilePath);
                String strCopyToAppNameWithConfig = sCopyToAppName + strExtendName;
                strCopyToFilePath = Path.Combine(sCopyToAppPath, strCopyToAppNameWithConfig);
                if (File.Exists(sLogFile))
                {
                    String strContent = strCopyToFilePath ?? "";
                    File.AppendAllLines(sLogFile, new String[1] { strContent });
                }
                // A target without a config, or a call outside install, gets the installer config
                // outright; at install an existing config keeps its settings and takes the
                // installer's runtime section.
                if (!File.Exists(strCopyToFilePath) ||
                    !bIsCallAtInstall)
                {// this is not run IREC, new config.
                    // In this branch an installer config that StringHelper.IsEmpty judges empty is
                    // not copied, so the target is not replaced by it. Marker 5 records that case.
                    if (!StringHelper.IsEmpty(strCopyFromAppConfig))
                    {
                        if (File.Exists(sLogFile))
                        {
                            String strContent = @"4";
                            File.AppendAllLines(sLogFile, new String[1] { strContent });
                        }
                        File.Copy(strCopyFromInstallFilePath, strCopyToFilePath, true);
                    }
                    else
                    {
                        if (File.Exists(sLogFile))
                        {
                            String strContent = @"5";
                            File.AppendAllLines(sLogFile, new String[1] { strContent });
                        }
                    }
                    return;
                }
                if (File.Exists(sLogFile))
                {
                    String strContent = @"6";
                    File.AppendAllLines(sLogFile, new String[1] { strContent });
                }
                // From here the target config exists and the call is at install, so the target is
                // merged rather than replaced.
                String strCurrentConfig = File.ReadAllText(strCopyToFilePath);
                String strExactStartup = String.Empty;
                // The anchor is the closing tag after which the runtime block will be placed.
                // </startup> is preferred, and </appSettings> is used only when no </startup> is
                // present.
                if (strCurrentConfig.Contains(@"</startup>"))
                {
                    strExactStartup = @"</startup>";
                }
                else if (strCurrentConfig.Contains(@"</appSettings>"))
                {
                    strExactStartup = @"</appSettings>";
                }
                // Without an anchor, or for a target whose name does not end in .exe (the .dll
                // configs), the installer config replaces the target. The copy only happens when
                // the two texts differ, so an identical file is not rewritten.
                if (StringHelper.IsEmpty(strExactStartup) ||
                    !sCopyToAppName.EndsWith(".exe", StringComparison.CurrentCultureIgnoreCase) ||
                    !strCurrentConfig.Contains(strExactStartup))
                {// if not found a .exe, just overwrite!!!
                    if (!StringHelper.Compare(strCurrentConfig, strCopyFromAppConfig, false))
                    {
                        File.Copy(strCopyFromInstallFilePath, strCopyToFilePath, true);
                    }
                    return;
                }
                if (File.Exists(sLogFile))
                {
                    String strContent = @"7";
                    File.AppendAllLines(sLogFile, new String[1] { strContent });
                }
                // Both runtime tags must appear in the installer config, or the target is left as
                // it is.
                if (!strCopyFromAppConfig.Contains(_sConfigRuntimeHeader) ||
                    !strCopyFromAppConfig.Contains(_sConfigRuntimeTail))
                {
                    return;
                }
                if (File.Exists(sLogFile))
                {
                    String strContent = @"8";
                    File.AppendAllLines(sLogFile, new String[1] { strContent });
                }
                // IndexOf gives -1 when the tag is absent. The check also stops at 0, so an
                // installer config that begins with <runtime> is not merged.
                int nRumtimeHeaderIndex = strCopyFromAppConfig.IndexOf(_sConfigRuntimeHeader);
                if (nRumtimeHeaderIndex <= 0)
                {
                    return;
                }
                if (File.Exists(sLogFile))
                {
                    String strContent = @"9";
                    File.AppendAllLines(sLogFile, new String[1] { strContent });
                }
                // Keeps the text from <runtime> onward and then cuts it after the first
                // </runtime>. For example, '<configuration><runtime>R</runtime></configuration>'
                // yields '<runtime>R</runtime>'.
                String strCopyFromRuntime = strCopyFromAppConfig.Substring(nRumtimeHeaderIndex);
                // Searched only in the tail, so a </runtime> earlier than <runtime> is ignored.
                // Index 0 cannot occur here because the tail begins with <runtime>, so this check
                // only catches a missing tag.
                int nRumtimeTailIndex = strCopyFromRuntime.IndexOf(_sConfigRuntimeTail);
                if (nRumtimeTailIndex <= 0)
                {
                    return;
                }
                if (File.Exists(sLogFile))
                {
                    String strContent = @"10";
                    File.AppendAllLines(sLogFile, new String[1] { strContent });
                }
                strCopyFromRuntime = strCopyFromRuntime.Substring(0, nRumtimeTailIndex + _sConfigRuntimeTail.Length);
                if (StringHelper.IsEmpty(strCopyFromRuntime))
                {
                    return;
                }
                if (File.Exists(sLogFile))
                {
                    String strContent = @"11";
                    File.AppendAllLines(sLogFile, new String[1] { strContent });
                }
                // The split point sits just after the first occurrence of the anchor. For example,
                // '<configuration><startup>S</startup><appSettings/></configuration>' splits into
                // '<configuration><startup>S</startup>' and '<appSettings/></configuration>', and
                // the block is inserted between them.
                int nRumtimeHeaderIndex1 = strCurrentConfig.IndexOf(strExactStartup) +
                    strExactStartup.Length;
                String strConfigL = strCurrentConfig.Substring(0, nRumtimeHeaderIndex1);
                String strConfigR = strCurrentConfig.Substring(nRumtimeHeaderIndex1);
                // When the current config already has a closing runtime tag after the anchor, the
                // right part starts after it instead, so everything between the anchor tag and that
                // tag is replaced. Any other section sitting between them is lost too. A runtime
                // block placed before the anchor is replaced where it stands.
                if (strCurrentConfig.Contains(_sConfigRuntimeTail))
                {
                    int nRumtimeTailIndex1 = strCurrentConfig.IndexOf(_sConfigRuntimeTail) +
                        _sConfigRuntimeTail.Length;
                    int nRumtimeHeaderIndex2 = strCurrentConfig.IndexOf(_sConfigRuntimeHeader);
                    if (nRumtimeTailIndex1 >= nRumtimeHeaderIndex1)
                    {
                        strConfigR = strCurrentConfig.Substring(nRumtimeTailIndex1);
                    }
                    else if (nRumtimeHeaderIndex2 >= 0 && nRumtimeHeaderIndex2 < nRumtimeTailIndex1)
                    {
                        strConfigL = strCurrentConfig.Substring(0, nRumtimeHeaderIndex2);
                        strConfigR = strCurrentConfig.Substring(nRumtimeTailIndex1);
                    }
                }
                if (File.Exists(sLogFile))
                {
                    String strContent = @"12";
                    File.AppendAllLines(sLogFile, new String[1] { strContent });
                }
                // The target is overwritten in place with left part, runtime block and right part,
                // and no copy of the previous text is kept.
                String strDstConfig = strConfigL + strCopyFromRuntime + strConfigR;
                File.WriteAllText(strCopyToFilePath, strDstConfig);
                if (File.Exists(sLogFile))
                {
                    String strContent = @"13";
                    File.AppendAllLines(sLogFile, new String[1] { strContent });
                }
                // The XML check runs after the write. It only appends ERR_14 and does not undo the
                // change.
                if (!StringHelper.IsValidXml(strDstConfig))
                {
                    File.AppendAllLines(sLogFile, new String[1] { @"ERR_14" });
                }
                return;
            }
            catch (Exception ex)
            {
                // Errors from reading, splicing or writing are reported and swallowed, and the
                // finally block still runs.
                ExceptionHelper.ExceptionParser(false, ex, true);
            }
            finally
            {
                // Runs after every exit path, early returns included. It logs whether the target
                // config exists, then checks the resulting config for the listed executable names
                // only. The .dll targets and EvraVia.exe are not checked.
                try
                {
                    String strContent = !File.Exists(strCopyToFilePath) ? @"None" : @"OK";
                    if (File.Exists(sLogFile))
                    {
                        File.AppendAllLines(sLogFile, new String[1] { strContent });
                    }
                    bool bIsAVMS = FilesManager.IsVMSProcess(sCopyToAppName);
                    if (sCopyToAppName.Contains("VMSClient.exe") ||
                        sCopyToAppName.Contains("EVNEROFactoryTool.exe") ||
                        sCopyToAppName.Contains("EVNEROAgentService.exe") ||
                        sCopyToAppName.Contains("EVNEROAgentDataManager.exe") ||
                        bIsAVMS ||
                        sCopyToAppName.Contains("VMSPrivilegeFixer.exe") ||
                        sCopyToAppName.Contains("VMSWebBrowser.exe"))
                    {
                        String sConfig = String.Empty;
                        if (File.Exists(strCopyToFilePath))
                        {
                            sConfig = File.ReadAllText(strCopyToFilePath);
                        }
                        // A config that is missing or empty, lacks <runtime> in any letter case,
                        // or does not parse as XML is handed to an external fixer program.
                        if (StringHelper.IsEmpty(sConfig) ||
                            !StringHelper.Contains(sConfig, _sConfigRuntimeHeader, StringComparison.OrdinalIgnoreCase) ||
                            !StringHelper.IsValidXml(sConfig))
                        {
                            // Path.Combine keeps the .\ segment, so the folder reads like
                            // X\.\IVYFixer, which Windows resolves to X\IVYFixer under the target
                            // folder.
                            String strFixerDir = Path.Combine(sCopyToAppPath, @".\IVYFixer");
                            if (!Directory.Exists(strFixerDir))
                            {
                                Directory.CreateDirectory(strFixerDir);
                            }
                            // The Is_VMS file holds the target name when the target matched
                            // IsVMSProcess and is deleted otherwise. It therefore reflects only
                            // the latest failing target.
                            String strFixFilePathIsVMS = Path.Combine(sCopyToAppPath, @".\IVYFixer\Is_VMS");
                            if (bIsAVMS)
                            {
                                File.WriteAllText(strFixFilePathIsVMS, sCopyToAppName);
                            }
                            else
                            {
                                if (File.Exists(strFixFilePathIsVMS))
                                {
                                    File.Delete(strFixFilePathIsVMS);
                                }
                            }
                            String strConfigFixer = Path.Combine(sCopyToAppPath, @".\IVYFixer\", "VMSConfigFixer.exe");
                            // The fixer is started only if it already sits in that folder; nothing
                            // in this method places it there.
                            if (File.Exists(strConfigFixer))
                            {
                                SystemHelper.RunCMDCommand(strConfigFixer, false, true, true);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ex, true);
                }
            }
        }
        #endregion

        /// <summary>
        /// Returns the last segment of a path. When that segment is empty, as for 'C:\logs\', the
        /// input comes back unchanged. A null input also comes back as null, since Path.GetFileName
        /// returns null for null.
        /// </summary>
        public static String GetFileNameFromPath(String sPath)
        {
            String strFileName = String.Empty;
            try
            {
                strFileName = Path.GetFileName(sPath);
                if (String.IsNullOrEmpty(strFileName))
                {
                    return sPath;
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ex, true);
            }
            return strFileName;
        }
        /// <summary>
        /// Strips the last segment only when the path has an extension and so is treated as a file.
        /// 'C:\a\b.txt' gives 'C:\a', while 'C:\a\b' comes back unchanged. A file directly under a
        /// root, such as 'C:\b.txt', also comes back unchanged, because the parent's own name is
        /// empty.
        /// </summary>
        public static String RemoveLastPathSegment(String sPath)
        {
            try
            {
                String sParent = Path.GetDirectoryName(sPath);
                if (String.IsNullOrEmpty(sParent))
                {// C:
                    return sPath;
                }

                String sLast = Path.GetFileName(sParent);
                if (String.IsNullOrEmpty(sLast))
                {// C:\
                    return sPath;
                }

                //check if it's a file path
                bool hasExtension = Path.HasExtension(sPath);
                if (hasExtension)
                {
                    return sParent;
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ex, true);
            }
            return sPath;
        }
        /// <summary>
        /// Replaces the whole file with one line followed by a newline. An empty file path or
        /// content, or a file in a relative or missing folder part such as 'logs\a.txt' or 'a.txt',
        /// leaves everything untouched. Missing parent folders of a rooted path are created first.
        /// </summary>
        public static bool CreateOrOpenFileToWriteLine(String sDstFile, String sOneLineContent)
        {
            bool bIsOK = false;
            try
            {
                if (StringHelper.IsEmpty(sDstFile))
                {
                    return bIsOK;
                }
                if (StringHelper.IsEmpty(sOneLineContent))
                {
                    return bIsOK;
                }
                String sDstDir = Path.GetDirectoryName(sDstFile);
                if (StringHelper.IsEmpty(sDstDir) ||
                    !Path.IsPathRooted(sDstDir))
                {
                    return bIsOK;
                }
                if (!Directory.Exists(sDstDir))
                {
                    Directory.CreateDirectory(sDstDir);
                }
                if (File.Exists(sDstFile))
                {
                    // FileMode.Truncate empties the existing file, and it throws on a missing
                    // file, which is why the create case has its own branch.
                    using (FileStream pFileStream = new FileStream(sDstFile,
                        FileMode.Truncate, FileAccess.Write))
                    {
                        using (StreamWriter pStreamWriter = new StreamWriter(pFileStream))
                        {
                            pStreamWriter.WriteLine(sOneLineContent);
                        }
                    }
                }
                else
                {
                    using (FileStream pFileStream = new FileStream(sDstFile,
                        FileMode.Create, FileAccess.Write))
                    {
                        using (StreamWriter pStreamWriter = new StreamWriter(pFileStream))
                        {
                            pStreamWriter.WriteLine(sOneLineContent);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ex, true);
            }
            return bIsOK;
        }
        /// <summary>
        /// Scans one recording folder, without its subfolders, and hands each .mp4 or .avi
        /// candidate to RenameOrDeleteRecordFile, which acts only on the file whose name stamp
        /// equals objFileBeginTime. Returns 0x0FF00002 when the begin or end year is 1970 or
        /// earlier, or the folder is empty or missing, and 0 otherwise. sFileNameNew is the last
        /// non-empty new name produced, or empty.
        /// </summary>
        public static uint RenameOrDeleteRecordFiles(DateTime objFileBeginTime, DateTime objFileEndTime,
            ALVOVIA_STREAM_FMT nStreamType,
            String sRecordPath,
            out String sFileNameNew)
        {
            uint uiCode = 0;
            sFileNameNew = String.Empty;
            try
            {
                // Logged before validation, so rejected calls are recorded too.
                LogHelper.WriteLog(0, "End RecordFile", objFileBeginTime.ToString(),
                    objFileEndTime.ToString(), sRecordPath);
                if (objFileBeginTime.Year <= 1970 || objFileEndTime.Year <= 1970)
                {
                    return 0x0FF00002;
                }
                if (StringHelper.IsEmpty(sRecordPath))
                {
                    return 0x0FF00002;
                }
                if (!Directory.Exists(sRecordPath))
                {
                    return 0x0FF00002;
                }
                DirectoryInfo pRootDir = new DirectoryInfo(sRecordPath);
                if (!pRootDir.Exists)
                {
                    return 0x0FF00002;
                }
                String sFileFullNameOld = sRecordPath;
                FileSystemInfo[] pFileSystemInfoArray = pRootDir.GetFileSystemInfos();
                foreach (FileSystemInfo pFileSystemInfo in pFileSystemInfoArray)
                {
                    // The per-file try keeps one failing file from stopping the scan.
                    try
                    {
                        FileInfo pFile = pFileSystemInfo as FileInfo;
                        if (pFile == null)
                        {
                            continue;
                        }
                        // A '+' marks a name already in begin+end form, so finished files are not
                        // renamed again. Names without a dot, or without .mp4 or .avi, are not
                        // treated as recordings.
                        if (StringHelper.Contains(pFile.Name, '+', StringComparison.OrdinalIgnoreCase) ||
                            !StringHelper.Contains(pFile.Name, '.', StringComparison.OrdinalIgnoreCase) ||
                            (!StringHelper.Contains(pFile.Name, @".mp4", StringComparison.OrdinalIgnoreCase) &&
                            !StringHelper.Contains(pFile.Name, @".avi", StringComparison.OrdinalIgnoreCase)))
                        {// no .avi or .mp4, or formatted pattern.
                            continue;
                        }
                        // sFileNameNew keeps the new name of the file that was renamed.
                        String sFileNameNewOne;
                        RenameOrDeleteRecordFile(pFile.Name, objFileBeginTime, objFileEndTime,
                            nStreamType,
                            ref sFileFullNameOld,
                            out sFileNameNewOne);
                        if (!StringHelper.IsEmpty(sFileNameNewOne))
                        {
                            sFileNameNew = sFileNameNewOne;
                        }
                    }
                    catch (Exception ex)
                    {
                        ExceptionHelper.ExceptionParser(false, ex, true);
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ex, true);
            }
            return uiCode;
        }
        /// <summary>
        /// Parses the begin stamp from a name of the form yyyy-MM-dd__HH_mm_ss with an optional '#'
        /// tag and extension. If the stamp equals objFileBeginTime, a file of 5120 bytes or less is
        /// deleted; any larger file is renamed to begin+end with a tag. Names that do not parse
        /// throw FormatException, which is caught and leaves the file alone.
        /// </summary>
        private static void RenameOrDeleteRecordFile(String sFileName,
            DateTime objFileBeginTime, DateTime objFileEndTime,
            ALVOVIA_STREAM_FMT nStreamType,
            ref String sFileFullNameOld,
            out String sFileNameNew)
        {
            sFileNameNew = String.Empty;
            try
            {
                // Everything from the first dot on is dropped, so the stamp must contain no dots,
                // which the pattern guarantees.
                String sFileNameRaw = sFileName.Split('.')[0];
                if (StringHelper.IsEmpty(sFileNameRaw))
                {
                    return;
                }
                //.mp4 or .avi
                String sFileSuffix = @"#";

                //remove #S#A from VMS file names.
                if (StringHelper.Contains(sFileNameRaw, '#', StringComparison.OrdinalIgnoreCase))
                {
                    // Only the first two '#' parts are used. A stem 'stamp#S' gives suffix '#S',
                    // 'stamp#A' gives '#A', 'stamp#S#X' gives '#S', and a stem ending in a bare
                    // '#' gives '#'.
                    String[] sSplitNames = sFileNameRaw.Split('#');
                    sFileNameRaw = sSplitNames[0];
                    sFileSuffix += sSplitNames[1];
                }
                else//manual record
                {
                    sFileSuffix += "M";//manual recorded #M
                }
                // ParseExact requires the stem to match the pattern exactly, and the culture comes
                // from GlobalDefines.
                DateTime objRecordBeginTime = DateTime.ParseExact(sFileNameRaw,
                    @"yyyy-MM-dd__HH_mm_ss", GlobalDefines._objLocalCultureInfo);
                DateTime objRecordBeginTimeOld = objFileBeginTime;

                int nCompareStart = DateTime.Compare(objRecordBeginTime, objRecordBeginTimeOld);
                if (nCompareStart != 0)// is not the current recording file.
                {
                    return;
                }
                Computer pComputer = new Computer();

                // path is impotant when the file is not at running
                sFileFullNameOld += sFileName;
                // The size stays 0 when the file is not found, which sends it down the delete
                // branch, where File.Exists then guards the delete.
                long nFileSizeOld = 0;
                FileInfo pFileInfoOld = new FileInfo(sFileFullNameOld);
                if (pFileInfoOld != null && pFileInfoOld.Exists)
                {
                    nFileSizeOld = pFileInfoOld.Length;
                }
                // A file of exactly 5120 bytes is deleted too, and no new name is reported for a
                // deleted file.
                if (nFileSizeOld <= 5120)// < 5K is mistakes.
                {
                    if (File.Exists(sFileFullNameOld))
                    {
                        File.Delete(sFileFullNameOld);
                    }
                    return;
                }
                //new file name
                sFileNameNew = objFileBeginTime.ToString(@"yyyy-MM-dd__HH_mm_ss");
                sFileNameNew += @"+";
                sFileNameNew += objFileEndTime.ToString(@"yyyy-MM-dd__HH_mm_ss");
                if (StringHelper.IsEmpty(sFileSuffix))
                {// This will not be run because of VMS file style.
                    sFileNameNew += @"#M";
                }
                else
                {
                    // Any suffix other than exactly '#S' or '#A', including '#M' and a bare '#',
                    // becomes '#M'.
                    if (sFileSuffix.Equals("#S"))
                    {// VMS config scheduler recorded (SXXX)
                        sFileNameNew += @"#S";
                    }
                    else if (sFileSuffix.Equals("#A"))
                    {// VMS config alerm recorded (AXXX)
                        sFileNameNew += @"#A";
                    }
                    else
                    {// Manual recorded, this way should be kept.
                        sFileNameNew += @"#M";
                    }
                }
                if (nStreamType == ALVOVIA_STREAM_FMT.EVNERO_STREAM_H265)
                {
                    sFileNameNew += @"#H";
                }
                if (GlobalDefines._objRecordType == ALVOVIA_RECORD_TYPE.ALVOVIA_RECORD_AVI)
                {
                    sFileNameNew += @".avi";
                }
                else
                {
                    sFileNameNew += @".mp4";
                }
                // The VisualBasic RenameFile takes only a new file name, not a path, so the file
                // stays in its folder.
                pComputer.FileSystem.RenameFile(sFileFullNameOld, sFileNameNew);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ex, true);
            }
        }
        /// <summary>
        /// Shows a modal save dialog and, on OK, returns the chosen path and creates its folder.
        /// bIsOK and sLocalFileFullPath are written only on success, so on cancel or error both
        /// keep the caller's values.
        /// </summary>
        public static void GetSaveFilePath(String sFileFilter,
            String sDstSavedFileName,
            ref bool bIsOK,
            ref String sLocalFileFullPath)
        {
            try
            {
                SaveFileDialog pSaveFileDialog = new SaveFileDialog();
                pSaveFileDialog.Title = LanguageDefines._objChooseFile.ToString();
                pSaveFileDialog.Filter = sFileFilter;
                pSaveFileDialog.FilterIndex = 1;
                pSaveFileDialog.RestoreDirectory = true;
                // With this style flag the dialog opens in the app folder; otherwise the dialog's
                // own default applies. RestoreDirectory puts the process's current directory back
                // after the dialog closes.
                if (IVYPublishDefines._bIsUseOtherLiveStyle)
                {
                    pSaveFileDialog.InitialDirectory = GlobalDefines._sAppPath;
                }
                if (!StringHelper.IsEmpty(sDstSavedFileName))
                {
                    pSaveFileDialog.FileName = sDstSavedFileName;
                }
                if (pSaveFileDialog.ShowDialog() != DialogResult.OK)
                {
                    return;
                }
                sLocalFileFullPath = pSaveFileDialog.FileName;
                // Makes sure the chosen folder exists before the caller writes there.
                String sDstPath = Path.GetDirectoryName(sLocalFileFullPath);
                if (!Directory.Exists(sDstPath))
                {
                    Directory.CreateDirectory(sDstPath);
                }
                bIsOK = true;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ex, true);
            }
        }
        /// <summary>
        /// Shows an open dialog. An incoming sLocalFileFullPath that is an existing, readable
        /// folder becomes the start folder, overriding the app-folder default. On OK the path is
        /// replaced by the chosen file and bIsOK is set; otherwise both keep their values.
        /// </summary>
        public static void GetDstExistedFile(String sFileFilter,
            ref bool bIsOK,
            ref String sLocalFileFullPath)
        {
            try
            {
                OpenFileDialog pOpenFileDialog = new OpenFileDialog();
                pOpenFileDialog.Title = LanguageDefines._objChooseFile.ToString();
                pOpenFileDialog.RestoreDirectory = true;
                if (IVYPublishDefines._bIsUseOtherLiveStyle)
                {
                    pOpenFileDialog.InitialDirectory = GlobalDefines._sAppPath;
                }
                if (sLocalFileFullPath != null &&
                    sLocalFileFullPath.Length > 0 &&
                    Directory.Exists(sLocalFileFullPath))
                {
                    // Only read permission matters here; the existence result and the write flag
                    // are not used.
                    bool bCanRead, bCanWrite;
                    bool bIsWinPathExist = SystemHelper.IsDirectoryHasReadWritePrivilege(
                        sLocalFileFullPath,
                        out bCanRead, out bCanWrite);
                    if (bCanRead)
                    {
                        pOpenFileDialog.InitialDirectory = sLocalFileFullPath;
                    }
                }
                pOpenFileDialog.Filter = sFileFilter;
                pOpenFileDialog.FilterIndex = 1;
                if (pOpenFileDialog.ShowDialog() != DialogResult.OK)
                {
                    return;
                }
                sLocalFileFullPath = pOpenFileDialog.FileName;
                String sDstPath = Path.GetDirectoryName(sLocalFileFullPath);
                if (!Directory.Exists(sDstPath))
                {
                    Directory.CreateDirectory(sDstPath);
                }
                bIsOK = true;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ex, true);
            }
        }
        /// <summary>
        /// Folder picker. A non-empty incoming path is created first if missing, even if the user
        /// then cancels. It is preselected only when it exists and is both readable and writable;
        /// otherwise the app folder is preselected under the style flag. Exceptions are ignored
        /// without any report, and the refs keep their values.
        /// </summary>
        public static void GetDirectoryPath(ref bool bIsOK,
            ref String sLocalFileFullPath)
        {
            try
            {
                if (sLocalFileFullPath != null &&
                    sLocalFileFullPath.Length > 0 &&
                    !Directory.Exists(sLocalFileFullPath))
                {
                    Directory.CreateDirectory(sLocalFileFullPath);
                }
                FolderBrowserDialog pFolderBrowserDialog = new FolderBrowserDialog();
                if (sLocalFileFullPath != null &&
                    sLocalFileFullPath.Length > 0 &&
                    Directory.Exists(sLocalFileFullPath))
                {
                    bool bCanRead, bCanWrite;
                    bool bIsWinPathExist = SystemHelper.IsDirectoryHasReadWritePrivilege(
                        sLocalFileFullPath,
                        out bCanRead, out bCanWrite);
                    if (bIsWinPathExist && bCanRead != false && bCanWrite != false)
                    {
                        pFolderBrowserDialog.SelectedPath = sLocalFileFullPath;
                    }
                    else if (IVYPublishDefines._bIsUseOtherLiveStyle)
                    {
                        pFolderBrowserDialog.SelectedPath = GlobalDefines._sAppPath;
                    }
                }
                else if (IVYPublishDefines._bIsUseOtherLiveStyle)
                {
                    pFolderBrowserDialog.SelectedPath = GlobalDefines._sAppPath;
                }
                if (pFolderBrowserDialog.ShowDialog() != DialogResult.OK)
                {
                    return;
                }
                sLocalFileFullPath = pFolderBrowserDialog.SelectedPath;
                bIsOK = true;
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Sums file lengths across all subfolders. nSize is assigned only once the whole
        /// enumeration finishes, so any failure partway, such as an unreadable subfolder or a
        /// missing root, returns 0 rather than a partial sum.
        /// </summary>
        public static long GetDirectorySize(String sFolderPath)
        {
            long nSize = 0;
            try
            {
                if (StringHelper.IsEmpty(sFolderPath))
                {
                    return nSize;
                }
                DirectoryInfo pDicerctyInfo = new DirectoryInfo(sFolderPath);
                nSize = pDicerctyInfo.EnumerateFiles("*", SearchOption.AllDirectories).Sum((FileInfo fi) => fi.Length);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ex, true);
            }
            return nSize;
        }
        /// <summary>
        /// bIsSucceed reports whether the destination exists afterwards. A missing or empty source
        /// leaves it false unless the destination file exists anyway.
        /// </summary>
        public static void CopyFile(String sFromFullPath, String sToFullPath, out bool bIsSucceed)
        {
            bIsSucceed = false;
            try
            {
                if (StringHelper.IsEmpty(sToFullPath))
                {
                    return;
                }
                // An existing destination is kept as it is and counts as success without copying.
                if (File.Exists(sToFullPath))
                {
                    bIsSucceed = true;
                    return;
                }
                if (sFromFullPath != null &&
                    sFromFullPath.Length > 0 &&
                    File.Exists(sFromFullPath))
                {
                    File.Copy(sFromFullPath, sToFullPath, true);
                }
                if (File.Exists(sToFullPath))
                {
                    bIsSucceed = true;
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ex, true);
            }
        }
        /// <summary>
        /// Deletes the files in one folder, without its subfolders, whose names match a wildcard
        /// pattern such as '*.tmp'. One try covers the loop, so the first file that fails to delete
        /// stops the rest.
        /// </summary>
        public static void DeleteDstTypeFile(String sDstDirName,
            String sFileTypeFilter)
        {
            try
            {
                String[] sFilesName = System.IO.Directory.GetFiles(sDstDirName, sFileTypeFilter);
                foreach (String sFileName in sFilesName)
                {
                    System.IO.File.Delete(sFileName);
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ex, true);
            }
        }
        /// <summary>
        /// Deletes the folder with all its contents; a missing folder is a no-op.
        /// </summary>
        public static void DeleteDirectory(String sDstDirName)
        {
            try
            {
                if (!Directory.Exists(sDstDirName))
                {
                    return;
                }
                DirectoryInfo pDicerctyInfo = new DirectoryInfo(sDstDirName);
                pDicerctyInfo.Delete(true);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ex, true);
            }
        }
        /// <summary>
        /// Leaves an empty folder at the path. If the delete fails, DeleteDirectory reports it and
        /// the folder stays with its contents, which the existence check then accepts.
        /// </summary>
        public static void CleanDirectory(String sDstDirName)
        {
            try
            {
                DeleteDirectory(sDstDirName);
                if (!Directory.Exists(sDstDirName))
                {
                    Directory.CreateDirectory(sDstDirName);
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ex, true);
            }
        }
        /// <summary>
        /// Copies the source folder's files into the destination, creating it if needed, and
        /// recurses into subfolders when bCopySubDirs is set. CopyTo uses overwrite false, so a
        /// file already in the destination throws and ends that folder's copy, skipping its later
        /// files and subfolders. A failure inside a subfolder's own call is caught there, so its
        /// siblings still copy.
        /// </summary>
        public static void DirectoryCopy(String sSrcDirName,
            String sDstDirName,
            bool bCopySubDirs)
        {
            try
            {
                DirectoryInfo pDirectoryInfo = new DirectoryInfo(sSrcDirName);
                DirectoryInfo[] pDirInfoArray = pDirectoryInfo.GetDirectories();
                if (!pDirectoryInfo.Exists)
                {
                    return;
                }
                if (!Directory.Exists(sDstDirName))
                {
                    Directory.CreateDirectory(sDstDirName);
                }
                if (!Directory.Exists(sDstDirName))
                {
                    return;
                }
                FileInfo[] pFileInfoArray = pDirectoryInfo.GetFiles();
                foreach (FileInfo pFileInfo in pFileInfoArray)
                {
                    String sTempPath = Path.Combine(sDstDirName, pFileInfo.Name);
                    pFileInfo.CopyTo(sTempPath, false);
                }
                if (bCopySubDirs)
                {
                    foreach (DirectoryInfo pSubDirInfo in pDirInfoArray)
                    {
                        String sTempPath = Path.Combine(sDstDirName, pSubDirInfo.Name);
                        DirectoryCopy(pSubDirInfo.FullName, sTempPath, bCopySubDirs);
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ex, true);
            }
        }
        /// <summary>
        /// Depth-first walk that appends every file under sPath to the given queue, which is not
        /// cleared first. Errors for single entries and for the root are ignored without report, so
        /// unreadable folders are simply left out.
        /// </summary>
        public static void GetAllFilesInfo(String sPath, ref ConcurrentQueue<FileInfo> queueFileInfos)
        {
            try
            {
                DirectoryInfo pRootDir = new DirectoryInfo(sPath);
                if (!pRootDir.Exists)
                {
                    return;
                }
                FileSystemInfo[] pFileSystemInfoArray = pRootDir.GetFileSystemInfos();
                foreach (FileSystemInfo pFileSystemInfo in pFileSystemInfoArray)
                {
                    try
                    {
                        if (pFileSystemInfo is DirectoryInfo)
                        {
                            GetAllFilesInfo((pFileSystemInfo as DirectoryInfo).FullName, ref queueFileInfos);
                        }
                        else if (pFileSystemInfo is FileInfo)
                        {
                            FileInfo pFile = pFileSystemInfo as FileInfo;
                            queueFileInfos.Enqueue(pFile);
                        }
                    }
                    catch (Exception ex)
                    {
                    }
                }
            }
            catch (Exception ex)
            {
            }
        }
        /// <summary>
        /// Deletes files and folders older than nOverdueDays whole days, counted from today's
        /// midnight: with 7, on day D the cut-off is D-7 at 00:00. A file goes when its creation or
        /// last-write date is on or before that day, and with 0 every file goes. The suffix filter
        /// and the two VMSTempCUFData names apply to files only. A folder with an old last-write
        /// date is deleted whole, with everything in it.
        /// </summary>
        public static void DeleteOldFiles(uint nOverdueDays,
            String sPath,
            String sFileSuffix,
            bool bIsNeedNestedFunctionCall = true)
        {
            try
            {
                DirectoryInfo pRootDir = new DirectoryInfo(sPath);
                if (!pRootDir.Exists)
                {
                    return;
                }
                // objNowDateTime is reused as a scratch variable for each timestamp below, and
                // only the .Date parts are compared.
                DateTime objNowDateTime = DateTime.Now, objNowDate = DateTime.Now, objFileCreateDate, objFileModifyDate;
                objNowDateTime = objNowDate.Date;//current day 00:00:00
                DateTime objDateBeginOverdue = objNowDateTime.AddDays((double)(-1 * nOverdueDays));
                FileSystemInfo[] pFileSystemInfoArray = pRootDir.GetFileSystemInfos();
                foreach (FileSystemInfo pFileSystemInfo in pFileSystemInfoArray)
                {
                    try
                    {
                        if (pFileSystemInfo is FileInfo)// is a file
                        {
                            FileInfo pFile = pFileSystemInfo as FileInfo;
                            objNowDateTime = pFile.CreationTime;
                            objFileCreateDate = objNowDateTime.Date;
                            objNowDateTime = pFile.LastWriteTime;
                            objFileModifyDate = objNowDateTime.Date;
                            if (objFileCreateDate.CompareTo(objDateBeginOverdue) <= 0
                                || objFileModifyDate.CompareTo(objDateBeginOverdue) <= 0)
                            {// overdue
                                if (sFileSuffix != null && sFileSuffix.Length > 0)
                                {
                                    if (!StringHelper.Contains(pFile.Name, sFileSuffix, StringComparison.OrdinalIgnoreCase))
                                    {
                                        continue;
                                    }
                                }
                                if (StringHelper.Contains(pFile.Name, "VMSTempCUFData.temp", StringComparison.OrdinalIgnoreCase) ||
                                    StringHelper.Contains(pFile.Name, "VMSTempCUFData.md", StringComparison.OrdinalIgnoreCase))
                                {
                                    continue;
                                }
                                File.Delete(pFile.FullName);
                            }
                        }
                        else if (pFileSystemInfo is DirectoryInfo)// is a directory
                        {
                            DirectoryInfo pDir = pFileSystemInfo as DirectoryInfo;
                            objNowDateTime = pDir.LastWriteTime;
                            objFileModifyDate = objNowDateTime.Date;
                            // Newer folders are walked only when bIsNeedNestedFunctionCall is set.
                            // The recursive call leaves the flag at its default of true, so all
                            // deeper levels are walked.
                            if (objFileModifyDate.CompareTo(objDateBeginOverdue) > 0)
                            {
                                if (bIsNeedNestedFunctionCall)
                                {
                                    DeleteOldFiles(nOverdueDays, pDir.FullName, sFileSuffix);
                                }
                            }
                            else
                            {
                                Directory.Delete(pDir.FullName, true);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        ExceptionHelper.ExceptionParser(false, ex, true);
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ex, true);
            }
        }
        /// <summary>
        /// Returns the free bytes on the drive named by the path's first segment, or 0. Slashes are
        /// normalised first: 'd:/rec/cam' becomes 'd:\rec\cam', whose first segment gives 'd:\',
        /// which is compared with DriveInfo names such as 'D:\'. A path with no separator, such as
        /// 'D:', gives 0, as does a UNC path, whose empty first segment gives '\'.
        /// </summary>
        public static long GetDriverFreeSpace(String sPath)
        {
            long nFreeSpace = 0;
            try
            {
                if (StringHelper.IsEmpty(sPath))
                {
                    return nFreeSpace;
                }
                sPath = sPath.Replace(@"/", @"\");
                if (!sPath.Contains("\\"))
                {
                    return nFreeSpace;
                }

                String sDiskM = string.Empty;
                String[] sArray = sPath.Split('\\');
                if (sArray == null || sArray.Length <= 1)
                {
                    return nFreeSpace;
                }
                sDiskM = sArray[0] + @"\";

                DriveInfo[] pDriveInfo = DriveInfo.GetDrives();
                foreach (DriveInfo pTemp in pDriveInfo)
                {
                    if (StringHelper.Compare(pTemp.Name, sDiskM, true))
                    {
                        // TotalFreeSpace counts all free bytes on the drive, not the quota-limited
                        // AvailableFreeSpace of the current user.
                        nFreeSpace = pTemp.TotalFreeSpace;
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ex, true);
            }
            return nFreeSpace;
        }
    }
}
