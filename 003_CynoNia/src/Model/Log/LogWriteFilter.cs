/*
 * Numeric log categories: None is 0 and OffSet is 15000, while the debug categories count up by
 * position from _nALLDebugLog at 16024, so _nVideoDebugLog is 16025 and _nPlaybackSpeedLog is
 * 16047; inserting one shifts all later numbers.
 */
namespace CynoNia.Model.Log
{
    public enum LogWriteFilter
    {
        None = 0,
        OffSet = 15000,
        _nALLDebugLog = 16024,
        _nVideoDebugLog,
        _nCommonDebugLog,
        _nDevInfoDebugLog,
        _nLocalCfgDebugLog,
        _nPlaybackDebugLog,
        _nNVRStatusDebugLog,
        _nDevSetupDebugLog,
        _nSearchDevDebugLog,
        _nWriteVoiceDebugLog,
        _nLocalRecordDebugLog,
        _nSdkDebugLog,
        _nChildPbDebugLog,
        _nChildCommDebugLog,
        _nChildInterfaceDebugLog,
        _nAIDetectDebugLog,
        _nToolDebugLog,
        _nFFmpegAndD3DDebugLog,
        _nCloudMsgDebugLog,
        _nMainWndDebugLog,
        _nDiagnosticsDebugLog,
        _nMoveLiveDebugLog,
        _nWebDebugLog,
        _nPlaybackSpeedLog,
    }
}
