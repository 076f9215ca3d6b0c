/*
 * Holds the fixed folder names for the VLC and FFmpeg libraries, plus paths for config, snapshots,
 * recordings, downloads, temp, resources and trained faces. The static paths are built once, when
 * the class is first used, from the app's base directory.
 */
namespace CynoNia.Model.VMSHelper;

using System;

public class VMSPathHelper
{
    public const string _sVLCLibEx64Path = "win-x64";
    public const string _sVLCLibEx86Path = "win-x86";
    public const string _sFFmpegLibEx64Path = "x64";
    public const string _sFFmpegLibEx86Path = "x86";
    public const string _sSysPathToGenVLCLib = "C:\\Documents and Settings\\All Users\\VMS\\libvlc_v3.0.12.0";
    public const string _sSysPathToGenFFmpegLib = "C:\\Documents and Settings\\All Users\\VMS\\FFmpeg";
    public static string _sAppConfigName = $"{AppDomain.CurrentDomain.BaseDirectory}" +
        $"{AppDomain.CurrentDomain.FriendlyName}.config";
    /// <summary>
    /// Split('\\')[0] keeps only the drive part of the base directory, so a base of D:\App\ gives
    /// D:\VMS_CAPTURE\; these three folders sit at the drive root, not under the app.
    /// </summary>
    public static string _sSnapPath = $"{AppDomain.CurrentDomain.BaseDirectory.Split('\\')[0]}\\VMS_CAPTURE\\";    
    public static string _sRecordPath = $"{AppDomain.CurrentDomain.BaseDirectory.Split('\\')[0]}\\VMS_RECORD\\";
    public static string _sRecordDownloadPath = $"{AppDomain.CurrentDomain.BaseDirectory.Split('\\')[0]}\\VMS_DOWNLOAD\\";
    public static string _sTempPath = $"{AppDomain.CurrentDomain.BaseDirectory}Temp";
    public static string _sConfigPath = $"{AppDomain.CurrentDomain.BaseDirectory}Resources";
    public static string _sFaceTrainPath = $"{AppDomain.CurrentDomain.BaseDirectory}TrainedFaces\\";
}
