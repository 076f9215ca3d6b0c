namespace CynoNia.Defines.CloudDefines
{
    /// <summary>
    /// Whether the audio is pushed with the RTMP stream (RTMPConfig.audioSwitch).
    /// </summary>
    public enum VMSAudioSwitchType
    {
        VMS_AUDIO_SWITCH_TYPE_OFF = 0,
        VMS_AUDIO_SWITCH_TYPE_ON = 1,
    }
}
