/*
 * Lets the user draw, delete and export rectangular zones on the Zone canvas, and rebuild them
 * from stored coordinates. A drag records a start point on button down, creates a FreeBlockStyle
 * through GenerateOneZoneArea on the first move and resizes it on later moves, and HandleMouseUp
 * keeps or discards it by style mode and size. Each block holds one of 64 numbered slots in
 * _dicZoneInUsedStatus, and in free-select mode it is also tracked in _dicZoneAreas, which the
 * export and delete paths read. Exports and imports convert pixels to and from a 0 to 10000 scale
 * of the canvas size, and the public methods run their canvas work through the Dispatcher.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using CynoNia.Model.Wins;
using CynoNia.Defines;
using CynoNia.Defines.DeviceDefines;

namespace EvraVia.Views.DeviceSetup.DIYUserControls
{
    public partial class ZoneSelectStyle : UserControl
    {
        /// <summary>
        /// Set by a right-button press in free-select mode. While set, moves and mouse-ups leave
        /// the current drag alone. Only HandleZoneLeftButtonUp clears it, so after a right click
        /// drawing stays blocked until a left release or a left-drag leave.
        /// </summary>
        bool _bIsHandlingRightBtnMenu;
        /// <summary>
        /// True between a left press and its release; Zone_MouseLeave reads it to treat leaving the
        /// canvas mid-drag as a release.
        /// </summary>
        bool _bIsHandlingLeftBtn;

        /// <summary>
        /// Number of slots created in _dicZoneInUsedStatus, keys 0 to 63.
        /// </summary>
        const uint _nZoneMaxInUsedNum = 64;

        /// <summary>
        /// Cap on shown blocks and on exported entries. The parameterised constructor defaults it
        /// to uint.MaxValue; the parameterless one leaves it at 0, so GenerateOneZoneArea then
        /// neither shows nor reserves any block.
        /// </summary>
        uint _nZoneDynamicMaxLimit;

        readonly ZoneStyleMode _nStyleMode;
        Point _objZoneDownPosition;
        Point _objZoneUpPosition;

        /// <summary>
        /// Block created by the current drag; null before the first move and after every mouse-up.
        /// </summary>
        FreeBlockStyle _objNewFreeBlock;

        ContextMenu _objZoneContextMenu = new ContextMenu();

        ZoneArea _objZoneArea = new ZoneArea();

        /// <summary>
        /// Blocks drawn in free-select mode, used as a set (the value is always true).
        /// GetAllFreeBlockZones and GetAllPrivateZones read blocks from here, not from the canvas
        /// children.
        /// </summary>
        Dictionary<FreeBlockStyle, bool> _dicZoneAreas = new Dictionary<FreeBlockStyle, bool>();

        /// <summary>
        /// Slot number to in-use flag. Keys are never removed, only flipped, so a block's
        /// _nZoneIndex always maps to an existing entry.
        /// </summary>
        Dictionary<int, bool> _dicZoneInUsedStatus;

        /// <summary>
        /// Minimum side length. It is in pixels for drawn blocks and for edge snapping, but in 0 to
        /// 10000 units in both ManualGenerateZones overloads.
        /// </summary>
        const int _nMinRectLength = 10;

        /// <summary>
        /// Palette picked by slot index in GenerateOneZoneArea; InitOthers replaces the first
        /// entry.
        /// </summary>
        Brush[] _szBrushes = new[]
               {
                    Brushes.Red,
                    Brushes.DodgerBlue,
                    Brushes.Orange,
                    Brushes.Plum
                };

        /// <summary>
        /// Skips InitFreeStyleRelated, so the context menu gets no delete item, and leaves the zone
        /// cap at 0.
        /// </summary>
        public ZoneSelectStyle()
        {
            try
            {
                InitializeComponent();
                InitOthers();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// The mode is stored before InitFreeStyleRelated because that method checks it to decide
        /// whether to add the delete item.
        /// </summary>
        public ZoneSelectStyle(int nStyleMode, uint nLimitedZoneMax = uint.MaxValue)
        {
            try
            {
                InitializeComponent();
                _nStyleMode = (ZoneStyleMode)nStyleMode;
                _nZoneDynamicMaxLimit = nLimitedZoneMax;
                InitFreeStyleRelated();
                InitOthers();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// Changes only later creation and export counts; blocks already on the canvas stay.
        /// </summary>
        public void ResetLimitedZoneMax(uint nLimitedZoneMax)
        {
            try
            {
                _nZoneDynamicMaxLimit = nLimitedZoneMax;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// Builds the 64 free slots once; the null check makes a repeat call leave existing flags
        /// untouched.
        /// </summary>
        void InitOthers()
        {
            try
            {
                if (_dicZoneInUsedStatus == null)
                {
                    _dicZoneInUsedStatus = new Dictionary<int, bool>();

                    for (int i = 0; i < _nZoneMaxInUsedNum; i++)
                    {
                        _dicZoneInUsedStatus.Add(i, false);
                    }
                }

                if (_szBrushes != null && _szBrushes.Length > 0)
                {
                    // Replaces the first palette colour with the shared red brush from
                    // VMSViewDefines.
                    _szBrushes[0] = VMSViewDefines._redbrush;
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// In free-select mode gives the shared context menu a single delete item. Every block
        /// receives this same menu through InitView, so one handler serves them all.
        /// </summary>
        void InitFreeStyleRelated()
        {
            try
            {
                if (_nStyleMode != ZoneStyleMode.ZoneStyle_FreeSelectZone)
                    return;

                MenuItem objMenuItem = new MenuItem();

                objMenuItem.Header = LanguageDefines._objDelete.ToString();

                objMenuItem.Click += HandleRemoveZoneArea;

                _objZoneContextMenu.Items.Add(objMenuItem);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// The menu is shared, so PlacementTarget identifies which block was right-clicked; any
        /// other target is ignored.
        /// </summary>
        void HandleRemoveZoneArea(object sender, RoutedEventArgs e)
        {
            try
            {
                if (!(_objZoneContextMenu.PlacementTarget is FreeBlockStyle))
                {
                    return;
                }

                var objFreeBlock = _objZoneContextMenu.PlacementTarget as FreeBlockStyle;

                DeleteZoneArea(ref objFreeBlock);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// Frees the block's slot, drops it from _dicZoneAreas and, in finally, removes it from the
        /// canvas. Because the reference is passed by ref, the caller's variable, such as
        /// _objNewFreeBlock, is set to null too. A null argument throws at the index read; the
        /// catch logs it and the finally skips the removal.
        /// </summary>
        void DeleteZoneArea(ref FreeBlockStyle objFreeBlock)
        {
            try
            {
                int nIndex = objFreeBlock._nZoneIndex;

                if (_dicZoneInUsedStatus != null && _dicZoneInUsedStatus.ContainsKey(nIndex))
                {
                    _dicZoneInUsedStatus[nIndex] = false;
                }

                if (_dicZoneAreas != null && _dicZoneAreas.ContainsKey(objFreeBlock))
                {
                    _dicZoneAreas.Remove(objFreeBlock);
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
            finally
            {
                try
                {
                    if (objFreeBlock != null)
                    {
                        Zone.Children.Remove(objFreeBlock);
                    }

                    objFreeBlock = null;
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ref ex, true);
                }
            }
        }

        /// <summary>
        /// Lets code outside the control drive the same handling as a left press on the canvas.
        /// </summary>
        public void SetLeftMouseDown(MouseButtonEventArgs e)
        {
            try
            {
                Zone_LeftMouseDown(this, e);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// Unlike Zone_LeftButtonUp, this records no release point and does not clear the button
        /// flags before HandleMouseUp.
        /// </summary>
        public void SetLeftMouseUp(MouseButtonEventArgs e)
        {
            try
            {
                HandleMouseUp();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// Forwards an outside move into the canvas drag logic.
        /// </summary>
        public void SetLeftMouseMove(MouseEventArgs e)
        {
            try
            {
                Zone_MouseMove(this, e);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// Records where the drag starts, in canvas coordinates.
        /// </summary>
        void Zone_LeftMouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                _bIsHandlingLeftBtn = true;

                _objZoneDownPosition = e.GetPosition(Zone);

                // Clearing the block makes the next move create a new one instead of resizing the
                // previous drag's block.
                _objNewFreeBlock = null;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        void Zone_LeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                _objZoneUpPosition = e.GetPosition(Zone);

                HandleZoneLeftButtonUp();
            }
            catch(Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// Clears both button flags, then lets HandleMouseUp keep or discard the drawn block.
        /// </summary>
        void HandleZoneLeftButtonUp()
        {
            try
            {
                _bIsHandlingLeftBtn = false;
                _bIsHandlingRightBtnMenu = false;

                HandleMouseUp();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// Leaving the canvas during a left drag counts as a release at the leave point; otherwise
        /// it is ignored.
        /// </summary>
        void Zone_MouseLeave(object sender, MouseEventArgs e)
        {
            try
            {
                if (!_bIsHandlingLeftBtn)
                {
                    return;
                }

                _objZoneUpPosition = e.GetPosition(Zone);

                HandleZoneLeftButtonUp();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// Does not clear _bIsHandlingRightBtnMenu, so in free-select mode HandleMouseUp returns at
        /// once here.
        /// </summary>
        void Zone_RightButtonUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                HandleMouseUp();
            }
            catch(Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// Decides whether the block from the current drag survives, then always forgets it so the
        /// next drag starts fresh.
        /// </summary>
        void HandleMouseUp()
        {
            try
            {
                // In free-select mode a right click is for the context menu, so the current block
                // is left as it is.
                if (_nStyleMode == ZoneStyleMode.ZoneStyle_FreeSelectZone && _bIsHandlingRightBtnMenu)
                {
                    return;
                }

                if (_objNewFreeBlock == null)
                {
                    return;
                }

                // Select-one-block mode shows the rectangle only while dragging and deletes it on
                // release. Other modes delete blocks under 10 pixels in either side, e.g. a 40 by
                // 6 drag.
                if (_nStyleMode == ZoneStyleMode.ZoneStyle_SelectOneBlock)
                {
                    DeleteZoneArea(ref _objNewFreeBlock);
                }
                else if (_objNewFreeBlock.Width < _nMinRectLength || _objNewFreeBlock.Height < _nMinRectLength)
                {
                    DeleteZoneArea(ref _objNewFreeBlock);
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
            finally
            {
                // DeleteZoneArea has already nulled the field on the delete paths; this also
                // clears it when the block is kept.
                try
                {
                    if (_objNewFreeBlock != null)
                        _objNewFreeBlock = null;
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ref ex, true);
                } 
            }
        }

        /// <summary>
        /// Resizes the drag block to the rectangle spanned by the start point and the pointer.
        /// Either button counts, so right drags draw too in modes other than free-select.
        /// </summary>
        void Zone_MouseMove(object sender, MouseEventArgs e)
        {
            try
            {
                if (e.LeftButton != MouseButtonState.Pressed && e.RightButton!= MouseButtonState.Pressed)
                    return;

                // While the context menu is being handled in free-select mode, moves do not draw.
                if (_nStyleMode == ZoneStyleMode.ZoneStyle_FreeSelectZone && _bIsHandlingRightBtnMenu)
                {
                    return;
                }

                if (_objZoneContextMenu == null || _objZoneDownPosition == null)
                    return;

                var objMovePosition = e.GetPosition(Zone);

                // The first move away from the start point creates a zero-size block at that
                // point. A move back onto the start point keeps resizing an existing block, down
                // to zero, but never creates one.
                if (!Equals(objMovePosition, _objZoneDownPosition))
                {
                    if (_objNewFreeBlock == null)
                        GenerateOneZoneArea(0, 0, ref _objNewFreeBlock);
                }
                else
                {
                    if (_objNewFreeBlock == null)
                        return;
                }

                // Taking the minimum corner and absolute sizes lets a drag go in any direction:
                // start (50,80) and pointer (20,100) give left 20, top 80, width 30, height 20.
                double nLeft = Math.Min(objMovePosition.X, _objZoneDownPosition.X);
                double nTop = Math.Min(objMovePosition.Y, _objZoneDownPosition.Y);

                _objNewFreeBlock.Width = Math.Abs(objMovePosition.X - _objZoneDownPosition.X);
                _objNewFreeBlock.Height = Math.Abs(objMovePosition.Y - _objZoneDownPosition.Y);

                Canvas.SetLeft(_objNewFreeBlock, nLeft);
                Canvas.SetTop(_objNewFreeBlock, nTop);

                // The stored area is truncated to whole pixels, so that example becomes corners
                // (20,80) and (50,100). Exports read these values, not the canvas position.
                ZoneArea objNewZoneArea = new ZoneArea()
                {
                    nSequence = _objNewFreeBlock._nZoneIndex,
                    nXpos1 = (int)nLeft,
                    nYpos1 = (int)nTop,
                    nXpos2 = (int)(nLeft + _objNewFreeBlock.Width),
                    nYpos2 = (int)(nTop + _objNewFreeBlock.Height),
                };

                _objNewFreeBlock._ZoneArea = objNewZoneArea;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// The start point is recorded in every mode, but only free-select mode marks a right press
        /// as menu handling.
        /// </summary>
        void Zone_RightMouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                _objZoneDownPosition = e.GetPosition(Zone);

                if (_nStyleMode == ZoneStyleMode.ZoneStyle_FreeSelectZone)
                {
                    _bIsHandlingRightBtnMenu = true;
                }
            }
            catch(Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// Exports blocks on a 0 to 10000 scale of the canvas. Returns null when the canvas or the
        /// tracked set is empty. Runs on the UI thread through Dispatcher.Invoke.
        /// </summary>
        public List<JalvirexFreeBlockMDetectArea> GetAllFreeBlockZones()
        {
            List<JalvirexFreeBlockMDetectArea> listFreeBlockZoneInfos = null;
            try
            {
                Dispatcher.Invoke(() =>
                {
                    try
                    {
                        if (Zone.Children.Count <= 0 ||
                          _dicZoneAreas == null || _dicZoneAreas.Count <= 0)
                            return;

                        listFreeBlockZoneInfos = new List<JalvirexFreeBlockMDetectArea>();


                        // A free slot adds a default entry, so used and free slots both take a
                        // place. The list stops at the cap counting those entries: with cap 4 and
                        // slots 0 and 2 used the result is block 0, empty, block 2, empty.
                        foreach (var objOneInUsedStatus in _dicZoneInUsedStatus)
                        {
                            if (listFreeBlockZoneInfos.Count >= _nZoneDynamicMaxLimit)
                            {
                                break;
                            }

                            if (!objOneInUsedStatus.Value)
                            {
                                JalvirexFreeBlockMDetectArea objFreeXXXNull = new JalvirexFreeBlockMDetectArea();
                                listFreeBlockZoneInfos.Add(objFreeXXXNull);

                                continue;
                            }

                            // Finds the tracked block that owns this slot; if the conversion
                            // throws, nothing is added for the slot.
                            foreach (var objOneZoneArea in _dicZoneAreas)
                            {
                                if (objOneZoneArea.Key._nZoneIndex != objOneInUsedStatus.Key)
                                    continue;

                                JalvirexFreeBlockMDetectArea objFreeXXX = null;

                                try
                                {
                                    if (listFreeBlockZoneInfos.Count >= _nZoneDynamicMaxLimit)
                                    {
                                        break;
                                    }

                                    objFreeXXX = new JalvirexFreeBlockMDetectArea();

                                    double width = objOneZoneArea.Key.ActualWidth;
                                    double height = objOneZoneArea.Key.ActualHeight;

                                    // Edges within 10 pixels of the canvas border are snapped onto
                                    // it. This rewrites the block's stored area, so later exports
                                    // see the snapped values.
                                    if (objOneZoneArea.Key._ZoneArea.nXpos1 <= _nMinRectLength)
                                        objOneZoneArea.Key._ZoneArea.nXpos1 = 0;

                                    if (objOneZoneArea.Key._ZoneArea.nXpos2 >= (Zone.ActualWidth - _nMinRectLength))
                                        objOneZoneArea.Key._ZoneArea.nXpos2 = (int)Zone.ActualWidth;

                                    if (objOneZoneArea.Key._ZoneArea.nYpos1 <= _nMinRectLength)
                                        objOneZoneArea.Key._ZoneArea.nYpos1 = 0;

                                    if (objOneZoneArea.Key._ZoneArea.nYpos2 >= (Zone.ActualHeight - _nMinRectLength))
                                        objOneZoneArea.Key._ZoneArea.nYpos2 = (int)Zone.ActualHeight;

                                    // Uses the smaller corner as origin in case the stored corners
                                    // are reversed.
                                    int nYpos1 = objOneZoneArea.Key._ZoneArea.nYpos1 > objOneZoneArea.Key._ZoneArea.nYpos2 ? objOneZoneArea.Key._ZoneArea.nYpos2 : objOneZoneArea.Key._ZoneArea.nYpos1;

                                    int nXpos1 = objOneZoneArea.Key._ZoneArea.nXpos1 > objOneZoneArea.Key._ZoneArea.nXpos2 ? objOneZoneArea.Key._ZoneArea.nXpos2 : objOneZoneArea.Key._ZoneArea.nXpos1;

                                    // Scales pixels to 0 to 10000: on a 400 pixel wide canvas, x
                                    // 100 and span 200 give x 2500 and width 5000.
                                    objFreeXXX.x = (int)((nXpos1 * 10000) / Zone.ActualWidth);
                                    objFreeXXX.width = (int)(Math.Abs(objOneZoneArea.Key._ZoneArea.nXpos2 - objOneZoneArea.Key._ZoneArea.nXpos1) * 10000 / Zone.ActualWidth);
                                    objFreeXXX.y = (int)((nYpos1 * 10000) / Zone.ActualHeight);
                                    objFreeXXX.height = (int)(Math.Abs(objOneZoneArea.Key._ZoneArea.nYpos2 - objOneZoneArea.Key._ZoneArea.nYpos1) * 10000 / Zone.ActualHeight);
                                    objFreeXXX.enable = 1;
                                }
                                catch (Exception ex)
                                {
                                    ExceptionHelper.ExceptionParser(false, ref ex, true);
                                }

                                if (objFreeXXX == null)
                                {
                                    break;
                                }

                                listFreeBlockZoneInfos.Add(objFreeXXX);

                                break;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        ExceptionHelper.ExceptionParser(false, ref ex, true);
                    }
                });
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }

            return listFreeBlockZoneInfos;
        }

        /// <summary>
        /// Fills the four fixed entries with the first four tracked blocks, each corner scaled to 0
        /// to 10000 with no edge snapping. Only free-select mode tracks blocks, so in other modes
        /// nothing is filled even when the canvas has children.
        /// </summary>
        public PrivacyZoneArea GetAllPrivateZones()
        {
            PrivacyZoneArea objPrivacyZoneArea = null;
            Dispatcher.Invoke(() =>
            {
                try
                {
                    objPrivacyZoneArea = new PrivacyZoneArea();

                    // With no children the first four entries are zeroed, which
                    // ManualGenerateZones treats as absent because their span is 0.
                    if (Zone.Children.Count <= 0)
                    {
                        for (int i = 0; i < 4; i++)
                        {
                            objPrivacyZoneArea.szXpos1[i] = 0;
                            objPrivacyZoneArea.szXpos2[i] = 0;
                            objPrivacyZoneArea.szYpos1[i] = 0;
                            objPrivacyZoneArea.szYpos2[i] = 0;
                        }

                        return;
                    }

                    int nInUsedCounter = 0;
                    foreach (var objFreeBlockStyle in _dicZoneAreas)
                    {
                        try
                        {
                            // Entries beyond four blocks are ignored.
                            if (nInUsedCounter >= 4)
                                break;

                             double width = objFreeBlockStyle.Key.ActualWidth;
                             double height = objFreeBlockStyle.Key.ActualHeight;

                            objPrivacyZoneArea.szXpos1[nInUsedCounter] = (int)((objFreeBlockStyle.Key._ZoneArea.nXpos1 * 10000) / Zone.ActualWidth);
                            objPrivacyZoneArea.szXpos2[nInUsedCounter] = (int)((objFreeBlockStyle.Key._ZoneArea.nXpos2 * 10000) / Zone.ActualWidth);
                            objPrivacyZoneArea.szYpos1[nInUsedCounter] = (int)((objFreeBlockStyle.Key._ZoneArea.nYpos1 * 10000) / Zone.ActualHeight);
                            objPrivacyZoneArea.szYpos2[nInUsedCounter] = (int)((objFreeBlockStyle.Key._ZoneArea.nYpos2 * 10000) / Zone.ActualHeight);
                        }
                        catch (Exception ex)
                        {
                            ExceptionHelper.ExceptionParser(false, ref ex, true);
                        }


                        // The counter advances even when a conversion throws, so that entry keeps
                        // whatever it held.
                        nInUsedCounter++;
                    }
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ref ex, true);
                }
            });

            return objPrivacyZoneArea;
        }

        /// <summary>
        /// Only acts in free-select mode. Clears the canvas, the tracked set and all 64 slot flags
        /// together so none points at a removed block.
        /// </summary>
        public void ClearAllZones()
        {
            try
            {
                if (_nStyleMode != ZoneStyleMode.ZoneStyle_FreeSelectZone)
                    return;

                Dispatcher.Invoke(() =>
                {
                    Zone.Children.Clear();
                    _dicZoneAreas?.Clear();

                    if (_dicZoneInUsedStatus != null)
                    {
                        for (int i = 0; i < _nZoneMaxInUsedNum; i++)
                        {
                            _dicZoneInUsedStatus[i] = false;
                        }
                    }
                });
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// Rebuilds one block in the given slot from 0 to 10000 coordinates. It is refused when the
        /// slot is already used or the input is disabled, negative or empty.
        /// </summary>
        public void ManualGenerateZones(int nSpecifyIndex, JalvirexFreeBlockMDetectArea objJalvirexFreeBlockZoneArea)
        {
            Dispatcher.Invoke(() =>
            {
                try
                {
                    if (objJalvirexFreeBlockZoneArea == null)
                        return;

                    if (objJalvirexFreeBlockZoneArea.enable == 0 ||
                        objJalvirexFreeBlockZoneArea.x <0 || objJalvirexFreeBlockZoneArea.y <0 ||
                        objJalvirexFreeBlockZoneArea.width <= 0 || objJalvirexFreeBlockZoneArea.height <= 0
                        )
                        return;

                    // Width and height below 10 units are raised to 10, which also changes the
                    // caller's object.
                    if (objJalvirexFreeBlockZoneArea.width < _nMinRectLength)
                        objJalvirexFreeBlockZoneArea.width = _nMinRectLength;

                    if (objJalvirexFreeBlockZoneArea.height < _nMinRectLength)
                        objJalvirexFreeBlockZoneArea.height = _nMinRectLength;

                    // Converts to pixels: width 2500 on a 400 pixel canvas gives 100 pixels.
                    double nWidth = (objJalvirexFreeBlockZoneArea.width * Zone.ActualWidth / 10000);
                    double nHeight = (objJalvirexFreeBlockZoneArea.height * Zone.ActualHeight / 10000);

                    // GenerateOneZoneArea reads the block origin from the start-point field, so it
                    // has to be set before the call.
                    _objZoneDownPosition.X = objJalvirexFreeBlockZoneArea.x * Zone.ActualWidth / 10000;
                    _objZoneDownPosition.Y = objJalvirexFreeBlockZoneArea.y * Zone.ActualHeight / 10000;

                    FreeBlockStyle objNewFreeBlock = null;
                    GenerateOneZoneArea(nWidth, nHeight, ref objNewFreeBlock, nSpecifyIndex);
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ref ex, true);
                }
            });
        }

        /// <summary>
        /// Creates one block with the given size at the current start point. Uses nSpecifyIndex as
        /// its slot, or the first free slot when it is -1. A non-null ref means the block already
        /// exists, which is how the move handler creates only one block per drag.
        /// </summary>
        void GenerateOneZoneArea(double nWidth, double nHeight, ref FreeBlockStyle objNewFreeBlock, int nSpecifyIndex = -1)
        {
            try
            {
                if (_dicZoneInUsedStatus == null || objNewFreeBlock != null)
                {
                    return;
                }

                int nIndex = nSpecifyIndex;

                // Every slot in use leaves nIndex at -1, and no block is made.
                if (nSpecifyIndex == -1)
                {
                    foreach (var objOneInUsedStatus in _dicZoneInUsedStatus)
                    {
                        if (objOneInUsedStatus.Value)
                            continue;

                        nIndex = objOneInUsedStatus.Key;
                        break;
                    }
                }

                if (nIndex < 0)
                {
                    return;
                }

                // A slot that is already used is refused, so a manual rebuild cannot replace an
                // existing block.
                if (_dicZoneInUsedStatus.Count < nIndex || _dicZoneInUsedStatus[nIndex] == true)
                {
                    return;
                }

                // The slot is reserved only when the cap check below will show the block, so a
                // block refused at the cap leaves its index free.
                _dicZoneInUsedStatus[nIndex] = _dicZoneAreas.Count < _nZoneDynamicMaxLimit;

                // With four brushes the divisor is 3, so slot 5 takes entry 5 % 3 = 2 and slots
                // cycle over the first three brushes.
                Brush objRadBrush = _szBrushes[nIndex % (_szBrushes.Length - 1)];

                ZoneArea objZoneArea = new ZoneArea()
                {
                    nSequence = nIndex,
                    nXpos1 = (int)_objZoneDownPosition.X,
                    nYpos1 = (int)_objZoneDownPosition.Y,
                    nXpos2 = (int)(_objZoneDownPosition.X + nWidth),
                    nYpos2 = (int)(_objZoneDownPosition.Y + nHeight)
                };

                objNewFreeBlock = new FreeBlockStyle();

                // The block gets the shared context menu, its colour and area, and the value 0.8.
                objNewFreeBlock.InitView(
                                        nIndex,
                                        nWidth,
                                        nHeight,
                                        ref _objZoneContextMenu,
                                        ref objRadBrush,
                                        ref objZoneArea,
                                        0.8);

                Canvas.SetLeft(objNewFreeBlock, _objZoneDownPosition.X);
                Canvas.SetTop(objNewFreeBlock, _objZoneDownPosition.Y);

                // When the cap is reached the block is neither shown nor tracked, and its slot
                // was left free above.
                if (_dicZoneAreas.Count < _nZoneDynamicMaxLimit)
                {
                    Zone.Children.Add(objNewFreeBlock);

                    // Outside free-select mode the block is shown but not tracked, so the cap
                    // check keeps seeing a count of 0.
                    if (_nStyleMode == ZoneStyleMode.ZoneStyle_FreeSelectZone)
                        _dicZoneAreas.Add(objNewFreeBlock, true);
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// Replaces all blocks with those in a four-entry privacy structure. It is queued at
        /// ApplicationIdle and returns before the work runs, so the canvas size is read when the
        /// action executes.
        /// </summary>
        public void ManualGenerateZones(PrivacyZoneArea objPrivacyZoneArea)
        {
            Zone.Dispatcher.BeginInvoke(
            System.Windows.Threading.DispatcherPriority.ApplicationIdle, //Set the priority of the dispatcher event action.
            (Action)(() =>
            {
                try
                {
                    ClearAllZones();

                    for (int i = 0; i < objPrivacyZoneArea.szXpos1.Length; i++)
                    {
                        // Entries whose span is 10 units or less on either axis are skipped, which
                        // includes zeroed entries.
                        if (Math.Abs(objPrivacyZoneArea.szXpos2[i] - objPrivacyZoneArea.szXpos1[i]) <= _nMinRectLength ||
                            Math.Abs(objPrivacyZoneArea.szYpos2[i] - objPrivacyZoneArea.szYpos1[i]) <= _nMinRectLength)
                            continue;

                        double nWidth = (Math.Abs(objPrivacyZoneArea.szXpos2[i] - objPrivacyZoneArea.szXpos1[i]) * Zone.ActualWidth / 10000);
                        double nHeight = (Math.Abs(objPrivacyZoneArea.szYpos2[i] - objPrivacyZoneArea.szYpos1[i]) * Zone.ActualHeight / 10000);

                        // Taking the smaller of each corner pair as origin lets stored corners
                        // come in either order.
                        _objZoneDownPosition.X = Math.Min(objPrivacyZoneArea.szXpos2[i], objPrivacyZoneArea.szXpos1[i]) * Zone.ActualWidth / 10000;
                        _objZoneDownPosition.Y = Math.Min(objPrivacyZoneArea.szYpos2[i], objPrivacyZoneArea.szYpos1[i]) * Zone.ActualHeight / 10000;

                        FreeBlockStyle objNewFreeBlock = null;

                        // Slot -1 lets GenerateOneZoneArea pick the first free slot, so blocks are
                        // renumbered in input order.
                        GenerateOneZoneArea(nWidth, nHeight, ref objNewFreeBlock, -1);
                    }
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ref ex, true);
                }
            }
            ));
        }
    }
}
