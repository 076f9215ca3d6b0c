using System;
using System.IO;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using CynoNia.Model.Log;

namespace CynoNia.Model.Wins
{
    /// <summary>
    /// Small UI helpers shared by the players and views.
    /// </summary>
    public static class DialogHelper
    {
        /// <summary>
        /// Shows (Visible) or collapses objElement and enables it; a disabled element is drawn with
        /// dDisableOpacity. Runs on the element's UI thread.
        /// </summary>
        public static void RefreshUIVisibility(UIElement objElement, bool bIsShow = true, bool bIsEnable = true, double dDisableOpacity = 1.0)
        {
            try
            {
                if (objElement == null)
                {
                    return;
                }
                Action fRefresh = () =>
                {
                    objElement.Visibility = bIsShow ? Visibility.Visible : Visibility.Collapsed;
                    objElement.IsEnabled = bIsEnable;
                    objElement.Opacity = bIsEnable ? 1.0 : dDisableOpacity;
                };
                if (objElement.Dispatcher.CheckAccess())
                {
                    fRefresh();
                }
                else
                {
                    objElement.Dispatcher.Invoke(fRefresh);
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// Saves the picture shown by objImageSource to sPicName (PNG for .png, else JPEG) and, when
        /// sThumbnailName is given, the same file as the thumbnail. True when the picture was saved.
        /// </summary>
        public static bool CaptureBitmap(string sPicName, string sThumbnailName, ImageSource objImageSource)
        {
            bool bResult = false;
            try
            {
                if (objImageSource == null || string.IsNullOrEmpty(sPicName))
                {
                    return bResult;
                }
                Func<bool> fCapture = () =>
                {
                    int nWidth = (int)Math.Round(objImageSource.Width);
                    int nHeight = (int)Math.Round(objImageSource.Height);
                    if (nWidth <= 0 || nHeight <= 0)
                    {
                        return false;
                    }
                    DrawingVisual objVisual = new DrawingVisual();
                    using (DrawingContext objContext = objVisual.RenderOpen())
                    {
                        objContext.DrawImage(objImageSource, new Rect(0, 0, nWidth, nHeight));
                    }
                    RenderTargetBitmap objBitmap = new RenderTargetBitmap(nWidth, nHeight, 96, 96, PixelFormats.Pbgra32);
                    objBitmap.Render(objVisual);

                    BitmapEncoder objEncoder = string.Equals(Path.GetExtension(sPicName), ".png", StringComparison.OrdinalIgnoreCase)
                        ? (BitmapEncoder)new PngBitmapEncoder() : new JpegBitmapEncoder();
                    objEncoder.Frames.Add(BitmapFrame.Create(objBitmap));
                    string sDir = Path.GetDirectoryName(sPicName);
                    if (!string.IsNullOrEmpty(sDir) && !Directory.Exists(sDir))
                    {
                        Directory.CreateDirectory(sDir);
                    }
                    using (FileStream objStream = new FileStream(sPicName, FileMode.Create, FileAccess.Write))
                    {
                        objEncoder.Save(objStream);
                    }
                    return true;
                };
                bResult = objImageSource.Dispatcher == null || objImageSource.Dispatcher.CheckAccess()
                    ? fCapture() : objImageSource.Dispatcher.Invoke(fCapture);

                if (bResult && !string.IsNullOrEmpty(sThumbnailName))
                {
                    File.Copy(sPicName, sThumbnailName, true);
                }
            }
            catch (Exception ex)
            {
                DordaNix.WriteLog("CaptureBitmap failed: " + sPicName, ex);
            }
            return bResult;
        }
    }
}
