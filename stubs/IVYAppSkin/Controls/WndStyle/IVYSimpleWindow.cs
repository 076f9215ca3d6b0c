// Stand-in for IVYAppSkin's IVYSimpleWindow (outside skin library): a plain WPF Window.
using System.Windows;

namespace IVYAppSkin.Controls.WndStyle
{
    /// <summary>
    /// Skinned pop-up window base; here a plain window without its own chrome.
    /// </summary>
    public class IVYSimpleWindow : Window
    {
    }
}
