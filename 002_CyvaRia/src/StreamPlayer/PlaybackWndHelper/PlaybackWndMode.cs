/*
 * Lists the render modes of a playback window; NonePlay is the default value 0.
 */
using CynoNia.Model.Wins;
using CynoNia.SDK;
using System.Windows.Controls;

namespace CyvaRia.StreamPlayer.PlaybackWndHelper
{
    public enum PlaybackWndMode
    {
        NonePlay,
        StreamPlay,
        MicrosoftMediaPlay,
        VLCPlay,
    }
}
