/*
 * Prepares the FFmpeg native libraries used through FFmpeg.AutoGen and starts FFmpeg's network
 * layer. The type's static initialization builds one instance, whose constructor locates the
 * libraries, registers the search path for the current platform and calls avformat_network_init.
 * _bIsInited is set only once that call returns. Init lets callers skip the work when it is
 * already done, unless they force a rerun. Each step hands its exceptions to ExceptionHelper
 * instead of throwing.
 */
using FFmpeg.AutoGen;
using System;
using System.Windows.Markup;
using System.IO;
using System.Runtime.InteropServices;
using CynoNia;
using System.Windows.Controls;
using System.Security.Cryptography.X509Certificates;
using CynoNia.Model.Log;
using CynoNia.Model.Wins;
using CynoNia.Model.WinApi;

namespace CyvaRia.StreamPlayer.Video
{
    public class FFmpegHelper
    {
        private const string LD_LIBRARY_PATH = "LD_LIBRARY_PATH";
        /// <summary>
        /// Created during static initialization of the type, so the libraries are prepared before
        /// Init can read this field.
        /// </summary>
        static readonly FFmpegHelper _objFFmpegHelper = new FFmpegHelper(true);

        [DllImport("kernel32", SetLastError = true)]
        private static extern bool SetDllDirectory(string lpPathName);

        /// <summary>
        /// Set only after avformat_network_init returns; Init reads it to decide whether to skip.
        /// </summary>
        private bool _bIsInited = false;

        public FFmpegHelper(bool bInit)
        {
            try
            {
                this.InitFFmpeg();
            }
            catch (Exception e)
            {
                ExceptionHelper.ExceptionParser(false, ref e);
            }
        }
        
        private void InitFFmpeg()
        {
            try
            {
                LoadFFmpegLibs();

                // The first ffmpeg call loads the native libraries, so the search path must be
                // registered before this line.
                ffmpeg.avformat_network_init();

                _bIsInited = true;
            }
            catch (Exception e)
            {
                ExceptionHelper.ExceptionParser(false, ref e);
            }
        }

        /// <summary>
        /// Returns true only on the skip path, when the helper is initialized and the call is not
        /// forced. A call that runs InitFFmpeg returns false whatever the outcome.
        /// </summary>
        public static bool Init(bool bIsForceInit)
        {
            try
            {
                if (_objFFmpegHelper != null)
                {
                    if (!bIsForceInit && _objFFmpegHelper._bIsInited)
                    {
                        return true;
                    }
                    _objFFmpegHelper.InitFFmpeg();
                }
            }
            catch (Exception e)
            {
                ExceptionHelper.ExceptionParser(false, ref e);
            }
            return false;
        }

        private static void LoadFFmpegLibs()
        {
            try
            {
                // Windows variants take the folder from VMSLibHelper and register it only if it
                // exists. Unix and macOS pass the current LD_LIBRARY_PATH value. Any other
                // platform ID registers nothing.
                switch (Environment.OSVersion.Platform)
                {
                    case PlatformID.Win32S:
                    case PlatformID.Win32Windows:
                    case PlatformID.Win32NT:
                        string sPath = VMSLibHelper.GetFFmpegLibPath();
                        if (Directory.Exists(sPath))
                        {
                            RegisterLibrariesSearchPath(sPath);
                        }
                        break;
                    case PlatformID.Unix:
                    case PlatformID.MacOSX:
                        RegisterLibrariesSearchPath(Environment.GetEnvironmentVariable(LD_LIBRARY_PATH));
                        break;
                }
            }
            catch (Exception e)
            {
                ExceptionHelper.ExceptionParser(false, ref e);
            }
        }

        private static void RegisterLibrariesSearchPath(string sPath)
        {
            try
            {
                switch (Environment.OSVersion.Platform)
                {
                    case PlatformID.Win32S:
                    case PlatformID.Win32Windows:
                    case PlatformID.Win32NT:
                        // RootPath tells FFmpeg.AutoGen where to load the DLLs from, and
                        // SetDllDirectory adds the same folder to the process DLL search so
                        // dependent libraries resolve too.
                        ffmpeg.RootPath = sPath;
                        SetDllDirectory(sPath);
                        LogHelper.WriteDebugLog(0, LogWriteFilter._nFFmpegAndD3DDebugLog, $"{nameof(RegisterLibrariesSearchPath)}: ffmpeg root: '{sPath}'");
                        break;
                    case PlatformID.Unix:
                    case PlatformID.MacOSX:
                        string currentValue = Environment.GetEnvironmentVariable(LD_LIBRARY_PATH);
                        // The case-insensitive Contains treats a path differing only in case as
                        // present. When called from LoadFFmpegLibs, sPath is the variable's own
                        // value, so a non-blank variable is left unchanged.
                        if (string.IsNullOrWhiteSpace(currentValue) || !currentValue.Contains(sPath, StringComparison.OrdinalIgnoreCase))
                        {
                            // Appends with the platform separator, for example "/usr/lib" plus
                            // "/opt/ff" gives "/usr/lib:/opt/ff".
                            var newValue = currentValue + Path.PathSeparator + sPath;
                            Environment.SetEnvironmentVariable(LD_LIBRARY_PATH, newValue);
                        }
                        break;
                }
            }
            catch (Exception e)
            {
                ExceptionHelper.ExceptionParser(false, ref e);
            }
        }
    }
}
