/*
 * Plays a six-frame animation while a device upgrade runs. On Loaded it takes the LiveWndModule
 * from DataContext, loads the frame images once and builds a 200 ms DispatcherTimer once.
 * Visibility changes then start or stop that timer according to the module's _IsUpgrading. Each
 * tick shows the current frame on UpgradingPicContainerUI when the module reports an upgrade. A
 * finally block then moves the index on, modulo the frame count. Because the timer only exists
 * after Loaded, a visibility change that arrives before Loaded cannot start the animation.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using CyvaRia.StreamPlayer.LiveWndHelper;
using CynoNia.Model.Wins;
using System.Windows.Threading;

namespace IVYCommonView.Player
{
    public partial class LiveUpgradingView : UserControl
    {
        /// <summary>
        /// Index of the frame to show on the next tick; it cycles through the list in
        /// HandleTimerTicker.
        /// </summary>
        private int _nFrameIndex = 0;
        private LiveWndModule _objLiveWndModule = null;
        /// <summary>
        /// Created in HandleLoaded and started or stopped only by HandleVisibleChanged.
        /// </summary>
        private DispatcherTimer _objDispatcherTimer = null;
        private List<BitmapImage> _listBitmapImages = null;
        public LiveUpgradingView()
        {
            try
            {
                this.InitializeComponent();
            }
            catch (Exception objEx)
            {
                CynoNia.Model.Wins.ExceptionHelper.ExceptionParser(false, ref objEx, true);
            }
        }

        private void HandleLoaded(object sender, RoutedEventArgs e)
        {
            try
            {
                if (this.DataContext is LiveWndModule)
                {
                    _objLiveWndModule = (LiveWndModule)this.DataContext;
                }
                // These null checks let repeated Loaded events reuse the loaded frames and avoid
                // hooking Tick a second time.
                if (_listBitmapImages == null)
                {
                    _listBitmapImages = new List<BitmapImage>();
                    _listBitmapImages.Add(LoadImage("pack://application:,,,/IVYAppSkin;Component/Resources/Images/v3.10.0/device_upgrade_0.png"));
                    _listBitmapImages.Add(LoadImage("pack://application:,,,/IVYAppSkin;Component/Resources/Images/v3.10.0/device_upgrade_1.png"));
                    _listBitmapImages.Add(LoadImage("pack://application:,,,/IVYAppSkin;Component/Resources/Images/v3.10.0/device_upgrade_2.png"));
                    _listBitmapImages.Add(LoadImage("pack://application:,,,/IVYAppSkin;Component/Resources/Images/v3.10.0/device_upgrade_3.png"));
                    _listBitmapImages.Add(LoadImage("pack://application:,,,/IVYAppSkin;Component/Resources/Images/v3.10.0/device_upgrade_4.png"));
                    _listBitmapImages.Add(LoadImage("pack://application:,,,/IVYAppSkin;Component/Resources/Images/v3.10.0/device_upgrade_5.png"));
                }
                // The timer is built here but not started; starting waits for
                // HandleVisibleChanged.
                if (_objDispatcherTimer == null)
                {
                    _objDispatcherTimer = new DispatcherTimer();
                    // At 200 ms per frame, one full pass over the six frames takes 6 × 200 = 1200
                    // ms.
                    _objDispatcherTimer.Interval = TimeSpan.FromMilliseconds(200);
                    _objDispatcherTimer.Tick += HandleTimerTicker;
                }
            }
            catch (Exception objEx)
            {
                CynoNia.Model.Wins.ExceptionHelper.ExceptionParser(false, ref objEx, true);
            }
            
        }

        private BitmapImage LoadImage(string sUri)
        {
            try
            {
                var objBitmapImage = new BitmapImage();
                objBitmapImage.BeginInit();
                objBitmapImage.UriSource = new Uri(sUri, UriKind.Absolute);
                // OnLoad decodes the whole image at EndInit. Freeze then makes the bitmap
                // read-only, so the same instance can be reused on every tick.
                objBitmapImage.CacheOption = BitmapCacheOption.OnLoad;
                objBitmapImage.EndInit();
                objBitmapImage.Freeze();
                return objBitmapImage;
            }
            catch (Exception objEx)
            {
                CynoNia.Model.Wins.ExceptionHelper.ExceptionParser(false, ref objEx, true);
            }
            // When loading fails, the error is logged and null is returned, and that null is still
            // added to the frame list.
            return null;
        }

        private void HandleTimerTicker(object sender, EventArgs e)
        {
            try
            {
                // Drawing is skipped when there is no module or no upgrade is running, but the
                // finally block still advances the index.
                if (_objLiveWndModule == null || _objLiveWndModule._IsUpgrading == false)
                {
                    return;
                }
                if (_listBitmapImages == null || _listBitmapImages.Count < _nFrameIndex)
                {
                    return;
                }
                // Replaces the image source directly; the same frozen bitmaps are shown again on
                // each pass.
                this.UpgradingPicContainerUI.Source = _listBitmapImages[_nFrameIndex];
            }
            catch (Exception objEx)
            {
                CynoNia.Model.Wins.ExceptionHelper.ExceptionParser(false, ref objEx, true);
            }
            finally
            {
                try
                {
                    if (_listBitmapImages != null)
                    {
                        // This runs even after the early returns above, so the index keeps
                        // cycling. With six frames, index 5 becomes (5 + 1) % 6 = 0.
                        _nFrameIndex = (_nFrameIndex + 1) % _listBitmapImages.Count;
                    }
                }
                catch (Exception objEx1)
                {
                    CynoNia.Model.Wins.ExceptionHelper.ExceptionParser(false, ref objEx1, true);
                }
            }

        }

        private void HandleVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                // Both the module and the timer come from HandleLoaded, so this handler does
                // nothing until Loaded has run.
                if (_objLiveWndModule == null || _objDispatcherTimer == null)
                {
                    return;
                }
                // The timer follows _IsUpgrading at the moment of the change, not the new
                // visibility value carried in e.
                if (_objLiveWndModule._IsUpgrading)
                {
                    _objDispatcherTimer.Start();
                }
                else
                {
                    _objDispatcherTimer.Stop();
                }
            }
            catch (Exception objEx)
            {
                CynoNia.Model.Wins.ExceptionHelper.ExceptionParser(false, ref objEx, true);
            }
        }
    }
}
