/*
 * Opens a window titled with a message id. Its scrolling body is a vertical stack of that
 * message's saved pictures, which the constructor fills once from disk after laying out the
 * window.
 */
using CynoNia.Model.Wins;
using IVYAppSkin.Controls.WndStyle;
using System;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace EvraVia.Views.CloudMsg
{
    /// <summary>
    /// Detail window of one cloud message's rich media: every picture parsed into the message's
    /// media folder (see IVYOneCloudMsgUI.ParseCloudRichMediaDataToPic), shown one under another.
    /// </summary>
    public class RichMediaPopupView : IVYSimpleWindow
    {
        #region Fields

        private readonly long _nMsgId;

        private readonly StackPanel _objPicsPanel = new StackPanel();

        #endregion

        #region Constructor

        public RichMediaPopupView(long nMsgId)
        {
            _nMsgId = nMsgId;
            try
            {
                Title = nMsgId.ToString();
                Width = 800;
                Height = 600;
                WindowStartupLocation = WindowStartupLocation.CenterOwner;
                // The stack sits in a ScrollViewer, so a message with many tall pictures scrolls
                // instead of being cut off at the 600 pixel height.
                Content = new ScrollViewer()
                {
                    VerticalScrollBarVisibility = ScrollBarVisibility.Auto,
                    Content = _objPicsPanel,
                };
                LoadRichMediaPics();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Reads the picture count from the marker file of the message's media folder and adds
        /// each &lt;j&gt;.jpg found.
        /// </summary>
        private void LoadRichMediaPics()
        {
            try
            {
                CloudMessageInfos objCloudMessageInfos = null;
                // The message's details come from the static map
                // IVYCloudMsgView._dicMsgIdToCloudMessageInfos; an id missing from it, or one with
                // no media path, leaves the window empty.
                if (IVYCloudMsgView._dicMsgIdToCloudMessageInfos == null
                    || !IVYCloudMsgView._dicMsgIdToCloudMessageInfos.TryGetValue(_nMsgId, out objCloudMessageInfos)
                    || objCloudMessageInfos == null
                    || string.IsNullOrEmpty(objCloudMessageInfos._sRichMediaPath))
                {
                    return;
                }
                string sRichMediaPath = objCloudMessageInfos._sRichMediaPath;
                string sFlagFile = Path.Combine(sRichMediaPath, IVYOneCloudMsgUI._sParsedPicToLocalFileName);
                if (!File.Exists(sFlagFile))
                {
                    return;
                }
                int nPicCount = 0;
                // The marker file holds the picture count as text, decoded with the system's
                // default code page and trimmed, so "3" followed by a line break gives 3. Anything
                // that is not a whole number leaves the window empty.
                if (!int.TryParse(Encoding.Default.GetString(File.ReadAllBytes(sFlagFile)).Trim(), out nPicCount))
                {
                    return;
                }
                for (int nIndex = 0; nIndex < nPicCount; nIndex++)
                {
                    // The path is the folder path, the index and
                    // IVYOneCloudMsgUI._sDefaultSavePicNameEx joined with no separator added, so a
                    // count of 3 tries indices 0, 1 and 2. A picture that fails to load is skipped
                    // and the rest still show.
                    BitmapImage objBitmapImage = DialogHelper.GetBitmapImageByStream(sRichMediaPath + nIndex + IVYOneCloudMsgUI._sDefaultSavePicNameEx, 0, 0);
                    if (objBitmapImage == null)
                    {
                        continue;
                    }
                    // Uniform stretch keeps each picture's aspect ratio, and the 6 pixel bottom
                    // margin separates it from the next.
                    _objPicsPanel.Children.Add(new Image()
                    {
                        Source = objBitmapImage,
                        Stretch = System.Windows.Media.Stretch.Uniform,
                        Margin = new Thickness(0, 0, 0, 6),
                    });
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        #endregion
    }
}
