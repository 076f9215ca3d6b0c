/*
 * Static WPF helpers used by the views. They set element visibility, enabled state and opacity on
 * the element's own dispatcher thread. They also lay out grids and list rows, filter keystrokes in
 * number and IP address boxes, and move pictures between WPF image sources, files and
 * System.Drawing bitmaps. Every public method catches its own exceptions and reports them through
 * ExceptionHelper.ExceptionParser (CaptureBitmap logs through LogHelper) instead of rethrowing.
 * For digit input, a key handler calls HandleInputNumber first and then passes the digit it
 * returned to HandleAppendNumber. The image loaders share LoadBitmapImage, which reads the whole
 * stream at once and freezes the result.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using CynoNia.Defines;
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
        public static void RefreshUIVisibility(this UIElement objElement, bool bIsShow = true, bool bIsEnable = true, double dDisableOpacity = 1.0)
        {
            try
            {
                if (objElement == null)
                {
                    return;
                }
                // The three assignments sit in one delegate so they can run directly or be
                // marshalled. An enabled element always gets opacity 1.0, and a disabled one gets
                // dDisableOpacity. With the default of 1.0, a disabled element looks the same as
                // an enabled one.
                Action fRefresh = () =>
                {
                    objElement.Visibility = bIsShow ? Visibility.Visible : Visibility.Collapsed;
                    objElement.IsEnabled = bIsEnable;
                    objElement.Opacity = bIsEnable ? 1.0 : dDisableOpacity;
                };
                // CheckAccess is true when the caller already runs on the element's dispatcher
                // thread. Dispatcher.Invoke is synchronous, so the caller waits until the change
                // is applied.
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
                // Exceptions from the delegate come back through Invoke and are reported here.
                // Nothing is rethrown, so callers never see a failure.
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
                // A null source or an empty file name returns false before anything touches the
                // disk.
                if (objImageSource == null || string.IsNullOrEmpty(sPicName))
                {
                    return bResult;
                }
                Func<bool> fCapture = () =>
                {
                    // The source size is in device-independent units and is rounded, so 639.6
                    // becomes 640. Rendering at 96 DPI below makes one unit equal one pixel.
                    int nWidth = (int)Math.Round(objImageSource.Width);
                    int nHeight = (int)Math.Round(objImageSource.Height);
                    // A zero or negative size gives false and no file is written.
                    if (nWidth <= 0 || nHeight <= 0)
                    {
                        return false;
                    }
                    // The image is drawn into a visual, which is then rendered into a Pbgra32
                    // bitmap of exactly nWidth by nHeight pixels.
                    DrawingVisual objVisual = new DrawingVisual();
                    using (DrawingContext objContext = objVisual.RenderOpen())
                    {
                        objContext.DrawImage(objImageSource, new Rect(0, 0, nWidth, nHeight));
                    }
                    RenderTargetBitmap objBitmap = new RenderTargetBitmap(nWidth, nHeight, 96, 96, PixelFormats.Pbgra32);
                    objBitmap.Render(objVisual);

                    // The extension check ignores case, so ".PNG" gives PNG. Any other extension,
                    // or none at all, gives JPEG bytes.
                    BitmapEncoder objEncoder = string.Equals(Path.GetExtension(sPicName), ".png", StringComparison.OrdinalIgnoreCase)
                        ? (BitmapEncoder)new PngBitmapEncoder() : new JpegBitmapEncoder();
                    objEncoder.Frames.Add(BitmapFrame.Create(objBitmap));
                    // Missing folders are created. A bare file name has an empty directory part
                    // and is written relative to the current directory.
                    string sDir = Path.GetDirectoryName(sPicName);
                    if (!string.IsNullOrEmpty(sDir) && !Directory.Exists(sDir))
                    {
                        Directory.CreateDirectory(sDir);
                    }
                    // FileMode.Create overwrites a file that already exists at sPicName.
                    using (FileStream objStream = new FileStream(sPicName, FileMode.Create, FileAccess.Write))
                    {
                        objEncoder.Save(objStream);
                    }
                    return true;
                };
                // A frozen ImageSource has no Dispatcher and is captured on the calling thread.
                // Otherwise the capture runs on the source's own thread, and the caller blocks
                // until it finishes.
                bResult = objImageSource.Dispatcher == null || objImageSource.Dispatcher.CheckAccess()
                    ? fCapture() : objImageSource.Dispatcher.Invoke(fCapture);

                // The thumbnail is a byte-for-byte copy of the saved picture, not a scaled
                // version, and it overwrites an existing file. The copy happens only after a
                // successful save.
                if (bResult && !string.IsNullOrEmpty(sThumbnailName))
                {
                    File.Copy(sPicName, sThumbnailName, true);
                }
            }
            catch (Exception ex)
            {
                // bResult is already true if File.Copy is what failed, so the method then still
                // returns true after logging.
                LogHelper.WriteLog("CaptureBitmap failed: " + sPicName, ex);
            }
            return bResult;
        }

        #region layout
        /// <summary>
        /// Puts objElement above (bIsTop) or back among its siblings.
        /// </summary>
        public static void RefreshUIZindex(UIElement objElement, bool bIsTop)
        {
            try
            {
                if (objElement != null)
                {
                    // Z-index only orders children of the same Panel. Top uses 1 so the element
                    // lies above siblings left at the default 0.
                    Panel.SetZIndex(objElement, bIsTop ? 1 : 0);
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// True when objElement is shown and enabled.
        /// </summary>
        public static bool IsUIElementEnable(UIElement objElement)
        {
            try
            {
                // A hidden or collapsed element counts as not enabled, even when IsEnabled is
                // true.
                return objElement != null && objElement.IsEnabled && objElement.Visibility == Visibility.Visible;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return false;
        }

        /// <summary>
        /// Gives objGrid nCount equal columns.
        /// </summary>
        public static void InitColumns(int nCount, ref Grid objGrid)
        {
            try
            {
                // Existing columns are removed first. An nCount of zero or less leaves the grid
                // with no columns, and a null grid is reported as an exception.
                objGrid.ColumnDefinitions.Clear();
                for (int i = 0; i < nCount; i++)
                {
                    // Each column gets one star, so three columns each take a third of the width.
                    objGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// Gives objGrid nCount equal rows.
        /// </summary>
        public static void InitRows(int nCount, ref Grid objGrid)
        {
            try
            {
                // Works like InitColumns, but on rows: existing rows are cleared first, then
                // nCount rows of one star each are added.
                objGrid.RowDefinitions.Clear();
                for (int i = 0; i < nCount; i++)
                {
                    objGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// Appends objItem to the list grid in a new auto-height row; both are kept under sKey
        /// (an item already kept under sKey is not added again).
        /// </summary>
        public static void AddItemToUIList(string sKey, UIElement objItem, Grid objListGrid,
            ref ConcurrentDictionary<string, UIElement> dicUIElement, ref ConcurrentDictionary<string, RowDefinition> dicRowList)
        {
            try
            {
                // The key is checked before any row is added, so a duplicate key leaves no empty
                // row behind. Both dictionaries must be non-null, or the exception is reported and
                // nothing is added.
                if (objItem == null || objListGrid == null || sKey == null || dicUIElement.ContainsKey(sKey))
                {
                    return;
                }
                // An Auto row sizes itself to the item, so the list grows by one item height.
                RowDefinition objRow = new RowDefinition { Height = GridLength.Auto };
                objListGrid.RowDefinitions.Add(objRow);
                // The item goes into the row just appended. A grid that had 2 rows puts it in row
                // 2.
                Grid.SetRow(objItem, objListGrid.RowDefinitions.Count - 1);
                objListGrid.Children.Add(objItem);
                // Both dictionaries use the same key, so a caller can later find the element and
                // its row together.
                dicUIElement[sKey] = objItem;
                dicRowList[sKey] = objRow;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// Selects list position nIndex; a value past the list selects the item whose key is
        /// nIndex (lists keyed by value, such as bit rates). Nothing else changes the selection.
        /// </summary>
        public static void SelectComboBoxItemIndex(ref ComboBox objComboBox, int nIndex)
        {
            try
            {
                if (objComboBox == null)
                {
                    return;
                }
                // A position inside the list always wins, even if some other item has a Key equal
                // to nIndex.
                if (nIndex >= 0 && nIndex < objComboBox.Items.Count)
                {
                    objComboBox.SelectedIndex = nIndex;
                    return;
                }
                for (int i = 0; i < objComboBox.Items.Count; i++)
                {
                    object objItem = objComboBox.Items[i];
                    // Reflection reads a public property named Key from each item, and items with
                    // no such property or a non-int Key are skipped. For items keyed 512, 1024 and
                    // 2048, an nIndex of 1024 is past the count of 3, so the item with Key 1024 is
                    // selected at index 1. A negative nIndex also reaches this search, and no
                    // match leaves the selection unchanged.
                    object objKey = objItem?.GetType().GetProperty("Key")?.GetValue(objItem, null);
                    if (objKey is int nKey && nKey == nIndex)
                    {
                        objComboBox.SelectedIndex = i;
                        return;
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// Full screen fills the window (the picture may stretch); uniform keeps its aspect.
        /// </summary>
        public static void SwitchPlayerWndStyle(PlayerWndStyle nPlayerWndStyle, ref Image objImage)
        {
            try
            {
                if (objImage != null)
                {
                    // Fill scales width and height independently to cover the area. Uniform scales
                    // to fit while keeping the aspect ratio, which can leave empty bands.
                    objImage.Stretch = nPlayerWndStyle == PlayerWndStyle.FullScreen ? Stretch.Fill : Stretch.Uniform;
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// Viewbox counterpart of the Image overload. FullScreen maps to Fill, and every other
        /// style maps to Uniform.
        /// </summary>
        public static void SwitchPlayerWndStyle(PlayerWndStyle nPlayerWndStyle, ref Viewbox objViewbox)
        {
            try
            {
                if (objViewbox != null)
                {
                    objViewbox.Stretch = nPlayerWndStyle == PlayerWndStyle.FullScreen ? Stretch.Fill : Stretch.Uniform;
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// The WPF window that owns hwnd, or null.
        /// </summary>
        public static Window GetWindowFromHwnd(IntPtr hwnd)
        {
            try
            {
                // FromHwnd gives null when hwnd has no HwndSource, and a root visual that is not a
                // Window also ends as null.
                return HwndSource.FromHwnd(hwnd)?.RootVisual as Window;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return null;
        }
        #endregion

        #region number input
        /// <summary>
        /// Key filter of the number boxes: a digit key gives true and its value; editing keys
        /// (back, delete, arrows, tab, home, end, enter) pass with false; any other key is
        /// swallowed.
        /// </summary>
        public static bool HandleInputNumber(ref object sender, ref KeyEventArgs e, out int nNumber)
        {
            // nNumber stays -1 whenever the method returns false.
            nNumber = -1;
            try
            {
                // Shifted number-row keys are excluded, because Shift plus a digit types a symbol
                // on usual layouts. Digit keys are consecutive in the Key enum, so Key.D7 minus
                // Key.D0 gives 7.
                if (e.Key >= Key.D0 && e.Key <= Key.D9 && (Keyboard.Modifiers & ModifierKeys.Shift) == 0)
                {
                    nNumber = e.Key - Key.D0;
                    return true;
                }
                // Number-pad digits are accepted whatever modifiers are held.
                if (e.Key >= Key.NumPad0 && e.Key <= Key.NumPad9)
                {
                    nNumber = e.Key - Key.NumPad0;
                    return true;
                }
                // A digit returns true without setting Handled, which leaves the decision to the
                // caller. Editing keys also leave Handled false so the box still processes them.
                // Every other key is marked handled and never reaches the box.
                if (!IsEditingKey(e.Key))
                {
                    e.Handled = true;
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return false;
        }

        /// <summary>
        /// Puts digit nNumber into the box at the caret; a value over nMaxValue becomes
        /// nMaxValue, and a full-length value under nMinValue (when not -1) becomes nMinValue.
        /// </summary>
        public static void HandleAppendNumber(ref TextBox objTextBox, ref KeyEventArgs e, ref int nNumber, ref int nMaxValue, int nMinValue = -1)
        {
            try
            {
                // A digit outside 0 to 9, including the -1 that HandleInputNumber returns for
                // non-digits, leaves everything untouched.
                if (objTextBox == null || nNumber < 0 || nNumber > 9)
                {
                    return;
                }
                string sText = objTextBox.Text ?? string.Empty;
                // Selection start and length are clamped to the current text, so Remove and Insert
                // stay within range.
                int nStart = Math.Min(objTextBox.SelectionStart, sText.Length);
                int nLength = Math.Min(objTextBox.SelectionLength, sText.Length - nStart);
                // Builds the text as it would look after the keystroke, with any selection
                // replaced by the digit. With "12", the caret at 1 and digit 5, the result is
                // "152".
                string sNewText = sText.Remove(nStart, nLength).Insert(nStart, nNumber.ToString());
                // Text too long to parse as a long drops the keystroke.
                if (!long.TryParse(sNewText, out long nNewValue))
                {
                    e.Handled = true;
                    return;
                }
                // With nMaxValue 255, typing 9 after "25" gives 259, so the box shows "255"
                // instead.
                if (nNewValue > nMaxValue)
                {
                    sNewText = nMaxValue.ToString();
                }
                else if (nMinValue != -1 && nNewValue < nMinValue && sNewText.Length >= nMaxValue.ToString().Length)
                {
                    // The minimum applies only once the text has as many digits as nMaxValue, so
                    // partial entries are allowed. With minimum 10 and maximum 255, a lone "5"
                    // stays, but "005" becomes "10".
                    sNewText = nMinValue.ToString();
                }
                else
                {
                    // An in-range value returns with Handled still false, so the box inserts the
                    // digit itself.
                    return;
                }
                // Handled stops the box from inserting the digit again, since the text is replaced
                // directly. The caret then moves to the end.
                e.Handled = true;
                objTextBox.Text = sNewText;
                objTextBox.SelectionStart = sNewText.Length;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// Key filter of the IP address boxes: digits, '.' and editing keys pass.
        /// </summary>
        public static void HandleInputIPAdress(object sender, KeyEventArgs e)
        {
            try
            {
                // Only characters are filtered here. The number of dots and the octet values are
                // not checked.
                bool bIsDigit = (e.Key >= Key.D0 && e.Key <= Key.D9 && (Keyboard.Modifiers & ModifierKeys.Shift) == 0) ||
                    (e.Key >= Key.NumPad0 && e.Key <= Key.NumPad9);
                bool bIsDot = e.Key == Key.OemPeriod || e.Key == Key.Decimal;
                if (!bIsDigit && !bIsDot && !IsEditingKey(e.Key))
                {
                    e.Handled = true;
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// Shared by both key filters: these keys pass through unhandled so the box can edit text,
        /// move the caret, change focus and accept Enter.
        /// </summary>
        private static bool IsEditingKey(Key nKey)
        {
            return nKey == Key.Back || nKey == Key.Delete || nKey == Key.Left || nKey == Key.Right ||
                nKey == Key.Tab || nKey == Key.Home || nKey == Key.End || nKey == Key.Enter;
        }
        #endregion

        #region images
        /// <summary>
        /// A frozen image of objBitmap (kept in memory, not tied to the bitmap).
        /// </summary>
        public static BitmapImage GetBitmapImage(System.Drawing.Bitmap objBitmap)
        {
            try
            {
                if (objBitmap == null)
                {
                    return null;
                }
                // The bitmap is encoded as PNG in memory and decoded by WPF. Because
                // LoadBitmapImage reads the whole stream during EndInit, the stream can be
                // disposed when this block ends.
                using (MemoryStream objStream = new MemoryStream())
                {
                    objBitmap.Save(objStream, System.Drawing.Imaging.ImageFormat.Png);
                    objStream.Position = 0;
                    return LoadBitmapImage(objStream, 0, 0);
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return null;
        }

        /// <summary>
        /// The picture file decoded to about nWidth x nHeight (0 keeps its size); the file is read
        /// through a stream and not kept open. Null when it can't be read.
        /// </summary>
        public static BitmapImage GetBitmapImageByStream(string sFile, int nWidth, int nHeight)
        {
            try
            {
                if (string.IsNullOrEmpty(sFile) || !File.Exists(sFile))
                {
                    return null;
                }
                // The file is read into memory first, so no handle stays open and the file can be
                // replaced or deleted after loading.
                using (MemoryStream objStream = new MemoryStream(File.ReadAllBytes(sFile)))
                {
                    return LoadBitmapImage(objStream, nWidth, nHeight);
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return null;
        }

        /// <summary>
        /// The picture file read fresh (no image cache), or null.
        /// </summary>
        public static BitmapImage GetBitmapImageByUri(string sFile)
        {
            try
            {
                if (string.IsNullOrEmpty(sFile) || !File.Exists(sFile))
                {
                    return null;
                }
                // OnLoad reads the pixels at EndInit. IgnoreImageCache makes a file changed at the
                // same path load fresh instead of coming from WPF's image cache.
                BitmapImage objImage = new BitmapImage();
                objImage.BeginInit();
                objImage.CacheOption = BitmapCacheOption.OnLoad;
                objImage.CreateOptions = BitmapCreateOptions.IgnoreImageCache;
                // GetFullPath turns a relative path into the absolute form that UriKind.Absolute
                // needs.
                objImage.UriSource = new Uri(Path.GetFullPath(sFile), UriKind.Absolute);
                objImage.EndInit();
                // Freezing makes the image read-only and usable from threads other than the one
                // that loaded it.
                objImage.Freeze();
                return objImage;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return null;
        }

        /// <summary>
        /// objElement as shown, in grey; nWidth/nHeight above 0 cut the part at nLeft, nTop.
        /// Null when it has no size. Call on the element's UI thread.
        /// </summary>
        public static System.Drawing.Bitmap CaptureGrayBitmap(FrameworkElement objElement, int nLeft, int nTop, int nWidth, int nHeight)
        {
            try
            {
                // ActualWidth and ActualHeight are zero before the element is laid out, which
                // gives null. A null element is reported as an exception and also gives null.
                int nElementWidth = (int)Math.Round(objElement.ActualWidth);
                int nElementHeight = (int)Math.Round(objElement.ActualHeight);
                if (nElementWidth <= 0 || nElementHeight <= 0)
                {
                    return null;
                }
                RenderTargetBitmap objRender = new RenderTargetBitmap(nElementWidth, nElementHeight, 96, 96, PixelFormats.Pbgra32);
                // Renders the element with its children as they appear on screen, at 96 DPI.
                objRender.Render(objElement);
                BitmapSource objSource = objRender;
                if (nWidth > 0 && nHeight > 0)
                {
                    // Negative left and top become 0, and the size is cut to what remains of the
                    // element. For a 200 by 100 element, a left of 150 and a width of 100 give x
                    // 150 and width 50.
                    Int32Rect objRect = new Int32Rect(Math.Max(0, nLeft), Math.Max(0, nTop),
                        Math.Min(nWidth, nElementWidth - Math.Max(0, nLeft)), Math.Min(nHeight, nElementHeight - Math.Max(0, nTop)));
                    objSource = new CroppedBitmap(objRender, objRect);
                }
                // Converts to 8-bit grayscale (Gray8) before encoding.
                FormatConvertedBitmap objGray = new FormatConvertedBitmap(objSource, PixelFormats.Gray8, null, 0);
                BmpBitmapEncoder objEncoder = new BmpBitmapEncoder();
                objEncoder.Frames.Add(BitmapFrame.Create(objGray));
                // The grey picture travels as BMP bytes into System.Drawing. A GDI+ bitmap needs
                // its source stream kept open, so the copy constructor makes one that no longer
                // depends on the stream. The caller owns the returned bitmap.
                using (MemoryStream objStream = new MemoryStream())
                {
                    objEncoder.Save(objStream);
                    objStream.Position = 0;
                    using (System.Drawing.Bitmap objTmp = new System.Drawing.Bitmap(objStream))
                    {
                        return new System.Drawing.Bitmap(objTmp);
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return null;
        }

        /// <summary>
        /// Only one decode dimension is set, with width taking priority, so the picture keeps its
        /// aspect ratio. For 320 by 240, only the width of 320 is used, and 0 by 0 decodes at full
        /// size. The stream is read completely at EndInit and the result is frozen.
        /// </summary>
        private static BitmapImage LoadBitmapImage(Stream objStream, int nWidth, int nHeight)
        {
            BitmapImage objImage = new BitmapImage();
            objImage.BeginInit();
            objImage.CacheOption = BitmapCacheOption.OnLoad;
            if (nWidth > 0)
            {
                objImage.DecodePixelWidth = nWidth;
            }
            else if (nHeight > 0)
            {
                objImage.DecodePixelHeight = nHeight;
            }
            objImage.StreamSource = objStream;
            objImage.EndInit();
            objImage.Freeze();
            return objImage;
        }
        #endregion
    }
}
