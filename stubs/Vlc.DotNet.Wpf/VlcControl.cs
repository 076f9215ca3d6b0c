// Stand-in for the VLC player control of Vlc.DotNet.Wpf (not served as a package). Like the
// real one it shows its frames in an Image inside a Viewbox; no frame comes, libvlc is not here.
using System;
using System.IO;
using System.Windows.Controls;
using System.Windows.Media;
using Vlc.DotNet.Core;

namespace Vlc.DotNet.Wpf
{
    /// <summary>
    /// Creates the player and holds the image its frames would go to.
    /// </summary>
    public class VlcVideoSourceProvider : IDisposable
    {
        public VlcMediaPlayer MediaPlayer { get; private set; }

        public ImageSource VideoSource { get; private set; }

        public void CreatePlayer(DirectoryInfo objVlcLibDirectory, params string[] sOptions)
        {
            if (MediaPlayer != null)
            {
                MediaPlayer.Dispose();
            }
            MediaPlayer = new VlcMediaPlayer(objVlcLibDirectory, sOptions);
        }

        public void Dispose()
        {
            if (MediaPlayer != null)
            {
                MediaPlayer.Dispose();
                MediaPlayer = null;
            }
        }
    }

    /// <summary>
    /// The player control.
    /// </summary>
    public class VlcControl : UserControl, IDisposable
    {
        public VlcControl()
        {
            SourceProvider = new VlcVideoSourceProvider();
            Content = new Viewbox { Stretch = Stretch.Uniform, Child = new Image() };
        }

        public VlcVideoSourceProvider SourceProvider { get; private set; }

        public void Dispose()
        {
            SourceProvider?.Dispose();
        }
    }
}
