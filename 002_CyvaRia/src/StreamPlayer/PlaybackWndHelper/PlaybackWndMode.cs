using CynoNia.Model.Excptions;
using CynoNia.Model.IVYClientLog;
using CynoNia.Model.Task;
using CynoNia.Model.Wins;
using CynoNia.SDK;
using System.Windows.Controls;
using static CynoNia.Defines.Common_SDK;

namespace CyvaRia.StreamPlayer.PlaybackWndHelper
{
    /// <summary>
    /// Which engine a playback window uses; NonePlay means nothing is playing.
    /// </summary>
    public enum PlaybackWndMode
    {
        NonePlay,
        StreamPlay,
        MicrosoftMediaPlay,
        VLCPlay,
    }
}
