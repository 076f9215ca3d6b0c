/*
 * Draws a face box as a control sized from an MRECT, holding a two-pixel lime border with the tag
 * text over its top-left corner.
 */
using CynoNia.Model.Wins;
using EvraVia.SDK.FaceSDKModels;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace EvraVia.Views.DIYViews.AI
{
    /// <summary>
    /// One detected face on the AI detection canvas: a frame of the face rectangle's size with its tag in the top-left corner.
    /// </summary>
    public class AIDetectedAreaView : UserControl
    {
        #region Constructor

        public AIDetectedAreaView(MRECT objFaceRect, string sTag)
        {
            try
            {
                // Right minus left and bottom minus top give the size, so left 40 and right 160
                // make a frame 120 wide. An inverted rectangle clamps to 0, because WPF rejects a
                // negative width.
                Width = Math.Max(0, objFaceRect.right - objFaceRect.left);
                Height = Math.Max(0, objFaceRect.bottom - objFaceRect.top);

                Grid objAreaGrid = new Grid();
                objAreaGrid.Children.Add(new Border()
                {
                    BorderBrush = Brushes.Lime,
                    BorderThickness = new Thickness(2),
                    Background = Brushes.Transparent,
                });
                objAreaGrid.Children.Add(new TextBlock()
                {
                    Text = sTag ?? string.Empty,
                    Foreground = Brushes.Lime,
                    VerticalAlignment = VerticalAlignment.Top,
                    HorizontalAlignment = HorizontalAlignment.Left,
                    Margin = new Thickness(4, 2, 0, 0),
                });
                Content = objAreaGrid;
                // Hit testing is off, so clicks go through the frame to whatever lies under it on
                // the canvas.
                IsHitTestVisible = false;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        #endregion
    }
}
