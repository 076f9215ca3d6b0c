/*
 * Resolves the folders that hold the VLC and FFmpeg runtime libraries for the process's bitness.
 * When the application path contains double-byte characters, the libraries are copied to a fixed
 * folder and that copy is used; otherwise the folders under the application path are used
 * directly. Both getters fill the cached paths lazily through EnsureRuntimeLibInASCIIPath, which
 * runs under a shared mutex.
 */
using System;
using System.Runtime.CompilerServices;
using System.Threading;
using FFmpeg.AutoGen;
using CyvaRia.Defines;
using CynoNia.Defines;
using CynoNia.Model.Log;
using CynoNia.Model.WinApi;
using CynoNia.Model.Wins;
using CynoNia.SDK;
using CynoNia.Model.TaskDispatcher;
using CyvaRia.SDKHelper;
using System.IO;
using NAudio.Wave;

namespace CyvaRia.StreamPlayer
{
    public class VMSLibHelper
    {

        /// <summary>
        /// Shared by all calls to EnsureRuntimeLibInASCIIPath and passed by ref to MutexHelper.
        /// </summary>
        private static Mutex _objVLCLibCheckMutex = null;

        /// <summary>
        /// Stays empty until EnsureRuntimeLibInASCIIPath sets it, for example when neither source
        /// folder exists.
        /// </summary>
        private static string _sVLCLibASCIIPath = string.Empty;

        private static string _sFFmpegLibASCIIPath = string.Empty;



        /// <summary>
        /// Returns an empty string when the lazy setup could not set a path.
        /// </summary>
        public static string GetVLCLibPath()
        {
            string sVLCLibASCIIPath = string.Empty;
            try
            {
                if (StringHelper.IsEmpty(ref _sVLCLibASCIIPath))
                    EnsureRuntimeLibInASCIIPath();
                sVLCLibASCIIPath = _sVLCLibASCIIPath;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
            return sVLCLibASCIIPath;
        }



        public static string GetFFmpegLibPath()
        {
            string sFFmpegLibASCIIPath = string.Empty;
            try
            {
                if (StringHelper.IsEmpty(ref _sFFmpegLibASCIIPath))
                    EnsureRuntimeLibInASCIIPath();
                sFFmpegLibASCIIPath = _sFFmpegLibASCIIPath;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
            return sFFmpegLibASCIIPath;
        }

        /// <summary>
        /// bIsCallByLibLoadException forces both copies to be redone even when the sizes match.
        /// </summary>
        public static void EnsureRuntimeLibInASCIIPath(bool bIsCallByLibLoadException = false)
        {
            try
            {
                using (MutexHelper objMutexHelper = new MutexHelper(ref _objVLCLibCheckMutex))
                {
                    // Gives up without setting any path after waiting five seconds for the mutex.
                    if (!objMutexHelper.WaitOne(5000))
                        return;
                    string sSourceVLCLibDir = Path.Combine(GlobalDefines._sAppPath, "libvlc_v3.0.12.0", Environment.Is64BitProcess ? "win-x64" : "win-x86");
                    string sSourceFFmpegDir = Path.Combine(GlobalDefines._sAppPath, "FFmpeg", Environment.Is64BitProcess ? "x64" : "x86");
                    // Paths are left unchanged when neither source folder exists; if only one
                    // exists, both paths are still set.
                    if (!Directory.Exists(sSourceVLCLibDir) && !Directory.Exists(sSourceFFmpegDir))
                        return;
                    else if (!StringHelper.IsDoubleByteString(GlobalDefines._sAppPath))
                    {
                        _sVLCLibASCIIPath = sSourceVLCLibDir;
                        _sFFmpegLibASCIIPath = sSourceFFmpegDir;
                    }
                    else
                    {
                        // The fixed folder gets the same bitness subfolder as the source folders.
                        _sVLCLibASCIIPath = Path.Combine("C:\\Documents and Settings\\All Users\\VMS\\libvlc_v3.0.12.0", Environment.Is64BitProcess ? "win-x64" : "win-x86");
                        _sFFmpegLibASCIIPath = Path.Combine("C:\\Documents and Settings\\All Users\\VMS\\FFmpeg", Environment.Is64BitProcess ? "x64" : "x86");
                        var lSourceVLCLibDirSize = FilesManager.GetDirectorySize(sSourceVLCLibDir);
                        var lSourceFFmpegDirSize = FilesManager.GetDirectorySize(sSourceFFmpegDir);

                        // A copy is cleaned and redone when forced, missing, or when its total
                        // size differs from the source folder's size.
                        if (bIsCallByLibLoadException || !Directory.Exists(_sVLCLibASCIIPath) || (FilesManager.GetDirectorySize(_sVLCLibASCIIPath) != lSourceVLCLibDirSize))
                        {
                            FilesManager.CleanDirectory(_sVLCLibASCIIPath);
                            FilesManager.DirectoryCopy(sSourceVLCLibDir, _sVLCLibASCIIPath, true);
                            LogHelper.WriteDebugLog(0, LogWriteFilter._nCommonDebugLog, "Copy At Not Exists", _sVLCLibASCIIPath);
                        }
                        if (bIsCallByLibLoadException || !Directory.Exists(_sFFmpegLibASCIIPath) || (FilesManager.GetDirectorySize(_sFFmpegLibASCIIPath) != lSourceFFmpegDirSize))
                        {
                            FilesManager.CleanDirectory(_sFFmpegLibASCIIPath);
                            FilesManager.DirectoryCopy(sSourceFFmpegDir, _sFFmpegLibASCIIPath, true);
                            LogHelper.WriteDebugLog(0, LogWriteFilter._nCommonDebugLog, "Copy At Not Exists", _sFFmpegLibASCIIPath);
                        }
                    }

                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

    }



}
