/*
 * Declares the speaker channels that PCM output can go to and a callback type that receives
 * captured wave-in bytes by reference.
 */
using CyvaRia.Defines;
using CynoNia.Defines;
using CynoNia.Model.Wins;
using CynoNia.SDK;
using NAudio.Wave;
using System.Collections.Concurrent;
using System.Runtime.Versioning;

namespace CyvaRia.StreamPlayer.Audio
{
    //输出声音通道
    public enum PCMPlayerChannel
    {
        Left,
        Right,
        Both
    }
    public delegate void WaveInDataAvailableFun(ref byte[] byteWaveInData);
}
