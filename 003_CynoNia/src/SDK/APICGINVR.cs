namespace CynoNia.SDK
{
    /// <summary>
    /// Channel protocols of recorders reached over the API/CGI path, as NVRChannelInfo.protocol
    /// reports them next to NVRChanProtocol.
    /// </summary>
    public enum APICGINVR
    {
        /// <summary>
        /// A Jalvirex VMS recorder behind the channel. Its protocol number is not known here; 0x4
        /// (the bit NVRChanProtocol leaves unused) is a placeholder until it is confirmed.
        /// </summary>
        JALVIREX_VMS_NVR = 0x00000004,
    }
}
