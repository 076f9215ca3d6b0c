/*
 * Builds a small fixed-size window that lists the five kinds of cloud record. Each kind appears as
 * a colored swatch next to a translated label. The constructor creates a local TimeSliderView only
 * to read the Background of its cloud color elements, so the swatches use the same brushes the
 * time bars draw. AddColorRow copies each brush into a new row. Any exception is passed to
 * ExceptionHelper, which can leave the window only partly filled.
 */
using CynoNia.Defines;
using CynoNia.Model.Wins;
using EvraVia.Views.DIYViews;
using System;
using System.Windows;
using System.Windows.Controls;

namespace EvraVia.Views.MainWindowSplitDesign.PlaybackTimeCtrler
{
    /// <summary>
    /// Tells what each color of the cloud records on the time bars means, with the same colors
    /// the time bars draw.
    /// </summary>
    public class CloudRecordColorNoticeWnd : Window
    {
        public CloudRecordColorNoticeWnd()
        {
            try
            {
                SizeToContent = SizeToContent.WidthAndHeight;
                WindowStartupLocation = WindowStartupLocation.CenterScreen;
                ResizeMode = ResizeMode.NoResize;

                // This TimeSliderView is never shown or kept; it serves only as the source of the
                // five color brushes.
                TimeSliderView objColorSource = new TimeSliderView();
                StackPanel objColorList = new StackPanel() { Margin = new Thickness(12) };
                AddColorRow(objColorList, objColorSource.CloudNormalColorTimeSpan, "CloudNormalRecord", "Normal record");
                AddColorRow(objColorList, objColorSource.CloudMotionColorTimeSpan, "CloudMotionRecord", "Motion alarm record");
                AddColorRow(objColorList, objColorSource.CloudSoundColorTimeSpan, "CloudSoundRecord", "Sound alarm record");
                AddColorRow(objColorList, objColorSource.CloudHumanColorTimeSpan, "CloudHumanRecord", "Human alarm record");
                AddColorRow(objColorList, objColorSource.CloudOtherColorTimeSpan, "CloudOtherRecord", "Other record");
                Content = objColorList;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        private static void AddColorRow(StackPanel objColorList, TextBlock objColorSample, string sLanguageKey, string sDefaultText)
        {
            StackPanel objRow = new StackPanel() { Orientation = Orientation.Horizontal, Margin = new Thickness(0, 4, 0, 4) };
            // The swatch reuses the sample's Background brush, so a sample with no Background
            // gives a blank swatch.
            objRow.Children.Add(new TextBlock() { Width = 24, Height = 12, Background = objColorSample.Background, VerticalAlignment = VerticalAlignment.Center });
            // The label is looked up by sLanguageKey, with sDefaultText passed along as the
            // fallback argument.
            objRow.Children.Add(new TextBlock() { Text = LanguageDefines.GetLanguageResource(sLanguageKey, sDefaultText).ToString(), Margin = new Thickness(8, 0, 0, 0), VerticalAlignment = VerticalAlignment.Center });
            objColorList.Children.Add(objRow);
        }
    }
}
