/*
 * Lets the user mark motion-detection zones over a device snapshot or live video, and turns the
 * marks into the text or object that callers read back. Callers set the detection style, channel
 * and stored zones (SetDetectionAreaStyle, SetZoneArea) before the control loads. On Loaded,
 * InitView picks one of three modes: free rectangles with per-zone sensitivity, up to two
 * rectangles stored as corner points in an X0ToX15ZoneArea, or a row/column grid where each row is
 * an integer bitmask. When the host window closes, RecordAllZones writes the current selection
 * back into _sZoneArea or _objX0ToX15Zones, which GetZoneArea and GetDoorBellZoneArea return.
 * Mouse handlers drive the grid selection through the shared BlockSelectionModule, and a delayed
 * dispatcher task fills the background image.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using CyvaRia.Defines;
using CynoNia.Model.WinApi;
using CynoNia.Model.Wins;
using CynoNia.Model.TaskDispatcher;

using CynoNia.Defines;
using CynoNia.Defines.DeviceDefines;

using EvraVia.ViewsModule.DeviceSetup;
using EvraVia.Model.VMSHelper;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace EvraVia.Views.DeviceSetup.DIYUserControls
{
    /// <summary>
    /// ImageZoneSelect.xaml 的交互逻辑
    /// </summary>
    public partial class ImageZoneSelect : UserControl
    {
        //设置区域编码参数
        private ulong _nRowColumnMaxValue = 0;
        /// <summary>
        /// Tracks which button is held. Set on button-down, reset to None on button-up and on
        /// mouse-leave; HandleMouseMove forwards drags only while it is LeftButtonDown or
        /// RightButtonDown.
        /// </summary>
        private Defines.MouseClickStatus _nMouseClickStatus = new Defines.MouseClickStatus();
        /// <summary>
        /// Grid cells in row-major order, so cell (row j, column k) sits at index j * _nColumnCount
        /// + k. GetRowColumnClickedArea, SetRowColumnZoneArea and
        /// SetRowColumnZoneAreaToShowInvalidUI all depend on this order.
        /// </summary>
        private List<DateOneGridStyle> _listDateOneGridStyle = new List<DateOneGridStyle>();
        private bool _bIsInitedView = false;
        private DevDetectAreaStyle _objDevDetectAreaStyle = new DevDetectAreaStyle();
        /// <summary>
        /// Rectangle editor for the free-block and X0ToX15 modes. The constructor may replace it
        /// before it is added to FreeDetectionZoneSetGrid, and InitView later resets its zone limit
        /// for each mode.
        /// </summary>
        private ZoneSelectStyle _objMultiSelectZoneStyle = new ZoneSelectStyle(0, 3);
        /// <summary>
        /// Selection overlay hosted in SingleSelectStyle; the mouse handlers feed it press, move
        /// and release events in every mode except FreeBlock.
        /// </summary>
        private ZoneSelectStyle _objSingleSelectZoneStyle = new ZoneSelectStyle(1, uint.MaxValue);
        private Point _ZonePosition;
        private ImageZonePurposeType _nImageZonePurposeType = ImageZonePurposeType.Default;
        /// <summary>
        /// Passed to each grid cell built in InitRowColumnViewUI.
        /// </summary>
        private DateOneGridSelectedType _nActivatedNextSelectType = DateOneGridSelectedType.SelectedAsRed;
        private OneBlockPosition _objClickDownPos = new OneBlockPosition();
        private OneBlockPosition _objClickUpPos = new OneBlockPosition();
        /// <summary>
        /// Reused on every mouse-up and on ClearAllSelected; each caller overwrites all five of its
        /// fields before handing it to BlockSelectionModule.HandleMouseUp.
        /// </summary>
        private BlockSelectParams _objBlockSelectParams = new BlockSelectParams();
        private int _nCurrentChannel = 0;
        /// <summary>
        /// Filled by GetRowColumnNum in InitView's row/column branch and left at 0 in the other
        /// modes, so the row/column loops elsewhere do nothing until that branch has run.
        /// </summary>
        private int _nColumnCount;
        private int _nRowCount;
        private IntPtr _ptrPlayerWndHandle = IntPtr.Zero;
        //参数信息
        private readonly SetupViewDevParams _objDevParams;
        private readonly SetupViewCommonParams _objDevSetupParams;
        //直播窗口信息
        private DevInfoInPlayer _objLiveDevChanInfos = new DevInfoInPlayer();
        //区域编码
        private string _sZoneArea = string.Empty;
        //要在背景上显示无效区域参数而提取的
        private string _sZoneAreaInBackgroundToShowInvalidZones = string.Empty;
        /// <summary>
        /// Corner points for the X0ToX15 mode. The first rectangle goes into indexes 0 to 3 and the
        /// second into indexes 8 to 11.
        /// </summary>
        private X0ToX15ZoneArea _objX0ToX15Zones = null;

        /// <summary>
        /// Optional arguments choose the selection kind handed to new grid cells and whether the
        /// DetectionStyle panel is shown.
        /// </summary>
        public ImageZoneSelect(DateOneGridSelectedType nActivatedNextSelectType = DateOneGridSelectedType.SelectedAsRed,
            ImageZonePurposeType nImageZonePurposeType = ImageZonePurposeType.Default)
        {
            try
            {
                InitializeComponent();
                _nImageZonePurposeType = nImageZonePurposeType;
                _nActivatedNextSelectType = nActivatedNextSelectType;
                // Pulls the parameters of the device being configured; _objDevParams may come back
                // null, and later code checks it before use.
                DevSetupWindow.GetSetupDevParams(out _objDevParams, out _objDevSetupParams);

                if (_objLiveDevChanInfos != null && _objDevParams != null)
                {
                    _objLiveDevChanInfos.SetPlayKeyInfos(_nCurrentChannel, _objDevParams._sDevUniqueKey);
                }

                CynoNia.SDK.DevFlagsFromVMS objDevFlagsFromVMS = null;
                _objDevParams?.GetDevFlagsFromVMS(ref objDevFlagsFromVMS);

                // For this kit type, the free-detection area is hidden and the multi-zone editor
                // is rebuilt with different constructor arguments. The swap has to happen before
                // the Children.Add below, or the old instance would be the one placed in the grid.
                if (objDevFlagsFromVMS != null && 
                    (int)objDevFlagsFromVMS._nDevKitType == (int)CynoNia.SDK.DevKitType.k2MP30FPS)
                {
                    DialogHelper.RefreshUIVisibility(FreeDetectionZoneSetGrid, false, false, 0.4);
                    _objMultiSelectZoneStyle = new ZoneSelectStyle(0, 1);
                }

                // Both editors are created in field initialisers and added here once, so they
                // exist before InitView sets zone limits on them.
                if(SingleSelectStyle != null && _objSingleSelectZoneStyle != null)
                {
                    this.SingleSelectStyle.Children.Add(_objSingleSelectZoneStyle);
                }

                if(FreeDetectionZoneSetGrid != null && _objMultiSelectZoneStyle != null)
                {
                    this.FreeDetectionZoneSetGrid.Children.Add(_objMultiSelectZoneStyle);
                }
            }
            catch (Exception exp)
            {
                ExceptionHelper.ExceptionParser(false, ref exp);
            }
        }

        /// <summary>
        /// Must be called before the control loads, because InitView and every record/restore path
        /// switch on _objDevDetectAreaStyle._nDevDetectionType. A null style keeps the previous
        /// one; otherwise the stored value is the result of ObjPropertyHelper.TranslateObject.
        /// </summary>
        public void SetDetectionAreaStyle(ref DevDetectAreaStyle objDevDetectAreaStyle, int nCurrentChannel)
        {
            try
            {
                // The channel is pushed into the live-player key right away, so the background
                // video started later by CapturePictureAsBkImg uses it.
                _nCurrentChannel = nCurrentChannel;

                if (_objLiveDevChanInfos != null && _objDevParams != null)
                {
                    _objLiveDevChanInfos.SetPlayKeyInfos(_nCurrentChannel, _objDevParams._sDevUniqueKey);
                }

                if(objDevDetectAreaStyle != null)
                {
                    _objDevDetectAreaStyle = ObjPropertyHelper<DevDetectAreaStyle, DevDetectAreaStyle>.TranslateObject(objDevDetectAreaStyle);
                }
            }
            catch(Exception exp)
            {
                ExceptionHelper.ExceptionParser(false, ref exp);
            }
        }

        /// <summary>
        /// Builds the editor for the current detection type and restores the stored zones into it.
        /// FreeBlock and X0ToX15 share the rectangle editor; every other type takes the row/column
        /// path.
        /// </summary>
        private void InitView()
        {
            try
            {
                // The early return still runs the finally block below, so the background capture
                // is scheduled even when the grid is absent.
                if (FreeDetectionZoneSetGrid == null) return;

                switch (_objDevDetectAreaStyle._nDevDetectionType)
                {
                    case DevDetectionType.FreeBlock:
                    case DevDetectionType.X0ToX15Block:
                        {
                            // In FreeBlock mode the zone limit equals _nFreeBlockNum, and the
                            // sensitivity rows are hidden to match: with 1 zone only Zone1 stays
                            // visible, with 2 zones Zone3 is hidden, with 3 or more all three
                            // show.
                            if(_objDevDetectAreaStyle._nDevDetectionType == DevDetectionType.FreeBlock)
                            {
                                //设置区域编码最多区域数目
                                _objMultiSelectZoneStyle.ResetLimitedZoneMax((uint)_objDevDetectAreaStyle._nFreeBlockNum);
                                DialogHelper.RefreshUIVisibility(FreeDetectionExGrid, true);
                                if (_objDevDetectAreaStyle._nFreeBlockNum < 3)
                                {
                                    DialogHelper.RefreshUIVisibility(Zone3SensitivityGrid, false);
                                }
                                if (_objDevDetectAreaStyle._nFreeBlockNum < 2)
                                {
                                    DialogHelper.RefreshUIVisibility(Zone2SensitivityGrid, false);
                                }
                            }
                            else if(_objDevDetectAreaStyle._nDevDetectionType == DevDetectionType.X0ToX15Block)
                            {
                                //设置区域编码最多区域数目
                                _objMultiSelectZoneStyle.ResetLimitedZoneMax(2);
                                // X0ToX15 mode allows two rectangles, matching the two corner
                                // groups written by RecordX0ToX15Zones, and has no per-zone
                                // sensitivity rows. An empty corner object is created so that
                                // recording on close has a target.
                                DialogHelper.RefreshUIVisibility(FreeDetectionExGrid, false);
                                if(_objX0ToX15Zones == null)
                                {
                                    _objX0ToX15Zones = new X0ToX15ZoneArea();
                                }
                            }
                            //自由模式紧邻展示
                            InitFreeSelectedArea();
                            // SetSelectZoneArea has already rebuilt the rectangles from _sZoneArea
                            // or _objX0ToX15Zones before the area is shown.
                            DialogHelper.RefreshUIVisibility(FreeDetectionZoneSetGrid, true);
                        }
                        break;
                    default:
                        {
                            //行列模式紧邻展示
                            _objDevDetectAreaStyle.GetRowColumnNum(out _nRowCount, out _nColumnCount);
                            // Every bit of one row set. With 4 columns: 2^4 - 1 = 15 (binary
                            // 1111). RecordRowColumnZones writes this value into each row when
                            // nothing is selected.
                            _nRowColumnMaxValue = (ulong)Math.Pow(2, _nColumnCount) - 1;

                            //初始化展示 区域配置 形态
                            InitRowColumnSelectedArea(RowColumnDetectionZoneSetGrid);
                            // Row/column mode uses the cell grid only, so both free-block panels
                            // are hidden.
                            DialogHelper.RefreshUIVisibility(FreeDetectionZoneSetGrid, false);
                            DialogHelper.RefreshUIVisibility(FreeDetectionExGrid, false);
                        }
                        break;
                }

                // The detection-style panel is visible only for the Default purpose.
                DialogHelper.RefreshUIVisibility(DetectionStyle, this._nImageZonePurposeType == ImageZonePurposeType.Default);
                return;
            }
            catch(Exception exp)
            {
                ExceptionHelper.ExceptionParser(false, ref exp);
            }
            finally
            {
                // Runs after both the normal return and a caught exception, so a background
                // capture is always queued once InitView starts.
                try
                {
                    //延期30毫秒，等待播放稳定，再抓图
                    ThreadQueueDispatcher.PushDevSetupBusinessTask(30, CapturePictureAsBkImg);
                }
                catch (Exception exp)
                {
                    ExceptionHelper.ExceptionParser(false, ref exp);
                }
            }
        }

        /// <summary>
        /// DataContext is set to the shared week/date selection module, the same object
        /// HandleMouseButtonUp later reads click positions from. Closed is hooked so the selection
        /// is recorded when the host window closes.
        /// </summary>
        private void HandleLoaded(object sender, RoutedEventArgs e)
        {
            try
            {
                DataContext = BlockSelectionModule._objWeekDateSelectModule;
                InitView();
                Window.GetWindow(this).Closed += HandleClose;
            }
            catch (Exception exp)
            {
                ExceptionHelper.ExceptionParser(false, ref exp);
            }
        }

        /// <summary>
        /// Records the selection into _sZoneArea or _objX0ToX15Zones when the host window closes;
        /// callers read it afterwards with GetZoneArea or GetDoorBellZoneArea.
        /// </summary>
        private void HandleClose(object sender, EventArgs e)
        {
            try
            {
                RecordAllZones();
            }
            catch (Exception exp)
            {
                ExceptionHelper.ExceptionParser(false, ref exp);
            }
        }

        /// <summary>
        /// Replaces the stored zones and clears the background overlay, so the next restore draws
        /// only this selection. It takes effect only if called before InitView runs.
        /// </summary>
        public void SetZoneArea(string sArea)
        {
            try
            {
                _sZoneArea = sArea;
                _sZoneAreaInBackgroundToShowInvalidZones = string.Empty;
            }
            catch (Exception exp)
            {
                ExceptionHelper.ExceptionParser(false, ref exp);
            }
        }

        /// <summary>
        /// Stores both the editable zones and a second zone list that SetSelectZoneArea draws as a
        /// background overlay.
        /// </summary>
        public void SetZoneArea(string sArea, string sZoneAreaInBackgroundToShowInvalidZones)
        {
            try
            {
                _sZoneArea = sArea;
                _sZoneAreaInBackgroundToShowInvalidZones = sZoneAreaInBackgroundToShowInvalidZones;
            }
            catch (Exception exp)
            {
                ExceptionHelper.ExceptionParser(false, ref exp);
            }
        }

        /// <summary>
        /// Keeps the caller's reference, so RecordX0ToX15Zones writes its corners into the caller's
        /// object on close.
        /// </summary>
        public void SetZoneArea(ref X0ToX15ZoneArea objDoorBellArea)
        {
            try
            {
                _objX0ToX15Zones = objDoorBellArea;
            }
            catch(Exception exp)
            {
                ExceptionHelper.ExceptionParser(false, ref exp);
            }
        }

        /// <summary>
        /// Returns the same object that RecordX0ToX15Zones filled, or null if no corners were ever
        /// set and InitView did not create them.
        /// </summary>
        public X0ToX15ZoneArea GetDoorBellZoneArea()
        {
            try
            {
                return _objX0ToX15Zones;
            }
            catch (Exception exp)
            {
                ExceptionHelper.ExceptionParser(false, ref exp);
            }
            return null;
        }

        /// <summary>
        /// Holds whatever RecordAllZones last built, or the text given to SetZoneArea if nothing
        /// has been recorded since.
        /// </summary>
        public string GetZoneArea()
        {
            try
            {
                return this._sZoneArea;
            }
            catch (Exception exp)
            {
                ExceptionHelper.ExceptionParser(false, ref exp);
            }
            return "";
        }

        /// <summary>
        /// Decides which grid zones to keep when a newer motion area arrives, and stores the newer
        /// area as the background overlay either way.
        /// </summary>
        public string GetZoneAreaComparingWithNewestMotionArea(string sNewestMotionAreaZones)
        {
            try
            {
                _sZoneAreaInBackgroundToShowInvalidZones = sNewestMotionAreaZones;
                // If either side is empty, the newer text is returned but _sZoneArea is left
                // unchanged.
                if (StringHelper.IsEmpty(ref _sZoneArea) || StringHelper.IsEmpty(ref sNewestMotionAreaZones)) return sNewestMotionAreaZones;
                bool bHasSameAreas = false;
                int nRowColumnCount = 0;

                //注意紧邻时的处理
                //先检查是否有效区域改动过
                List<int> listRowColumnArea = JsonConvert.DeserializeObject<List<int>>(sNewestMotionAreaZones);
                // Both texts must be JSON integer arrays (one bitmask per row); other content
                // throws and ends in the catch, returning "".
                List<int> listOldRowColumnArea = JsonConvert.DeserializeObject<List<int>>(_sZoneArea);
                // The old zones are kept only if at least one cell is set in both. Example: old
                // [3] and new [1] share bit 0, so [3] is kept; old [2] and new [1] share nothing,
                // so _sZoneArea becomes [1]. If InitView has not set _nRowCount yet, nothing is
                // compared and the new text always wins.
                CheckIfLegalBlueRedAreaZone(listOldRowColumnArea, listRowColumnArea, out nRowColumnCount, out bHasSameAreas);

                //两个如果都有1的话 保持旧值
                return (_sZoneArea = bHasSameAreas ? _sZoneArea : sNewestMotionAreaZones);
            }
            catch (Exception exp)
            {
                ExceptionHelper.ExceptionParser(false, ref exp);
            }
            return "";
        }

        /// <summary>
        /// Resets the corners first, so a rectangle that was removed leaves zeros instead of its
        /// old coordinates.
        /// </summary>
        private void RecordX0ToX15Zones()
        {
            try
            {
                _objX0ToX15Zones.Reset();
                // With no rectangles drawn, the corners stay reset and the free-block JSON default
                // is written into _sZoneArea instead.
                List<JalvirexFreeBlockMDetectArea> listFreeBlockZones = _objMultiSelectZoneStyle.GetAllFreeBlockZones();
                if(listFreeBlockZones == null || listFreeBlockZones.Count <= 0)
                {
                    HandleRecordFreeBlockZones(ref listFreeBlockZones);
                    return;
                }
                // Rectangle 0 becomes four corners, clockwise from x,y. Example: x 100, y 50,
                // width 300, height 200 gives (100,50), (400,50), (400,250), (100,250). A
                // rectangle with zero width or height is skipped and its corners stay reset.
                if(listFreeBlockZones.Count >= 1 && listFreeBlockZones[0] != null &&
                    listFreeBlockZones[0].width > 0 && listFreeBlockZones[0].height > 0)
                {
                    _objX0ToX15Zones.X0 = listFreeBlockZones[0].x;
                    _objX0ToX15Zones.Y0 = listFreeBlockZones[0].y;
                    _objX0ToX15Zones.X1 = listFreeBlockZones[0].x + listFreeBlockZones[0].width;
                    _objX0ToX15Zones.Y1 = listFreeBlockZones[0].y;
                    _objX0ToX15Zones.X2 = listFreeBlockZones[0].x + listFreeBlockZones[0].width;
                    _objX0ToX15Zones.Y2 = listFreeBlockZones[0].y + listFreeBlockZones[0].height;
                    _objX0ToX15Zones.X3 = listFreeBlockZones[0].x;
                    _objX0ToX15Zones.Y3 = listFreeBlockZones[0].y + listFreeBlockZones[0].height;
                }

                // The second rectangle fills corner indexes 8 to 11 in the same clockwise order;
                // any rectangles after the second are ignored.
                if (listFreeBlockZones.Count >= 2 && listFreeBlockZones[1] != null &&
                    listFreeBlockZones[1].width > 0 && listFreeBlockZones[1].height > 0)
                {
                    _objX0ToX15Zones.X8 = listFreeBlockZones[1].x;
                    _objX0ToX15Zones.Y8 = listFreeBlockZones[1].y;
                    _objX0ToX15Zones.X9 = listFreeBlockZones[1].x + listFreeBlockZones[1].width;
                    _objX0ToX15Zones.Y9 = listFreeBlockZones[1].y;
                    _objX0ToX15Zones.X10 = listFreeBlockZones[1].x + listFreeBlockZones[1].width;
                    _objX0ToX15Zones.Y10 = listFreeBlockZones[1].y + listFreeBlockZones[1].height;
                    _objX0ToX15Zones.X11 = listFreeBlockZones[1].x;
                    _objX0ToX15Zones.Y11 = listFreeBlockZones[1].y + listFreeBlockZones[1].height;
                }
            }
            catch(Exception exp)
            {
                ExceptionHelper.ExceptionParser(false, ref exp);
            }
        }

        private void HandleRecordFreeBlockZones(ref List<JalvirexFreeBlockMDetectArea> listFreeBlockZones)
        {
            try
            {
                // Builds the JSON text by hand, with exactly _nFreeBlockNum entries, whatever the
                // number of drawn rectangles. The keys x, y, width, height, enable and sensitivity
                // are the ones read back as JalvirexFreeBlockMDetectArea in SetSelectZoneArea.
                _sZoneArea = "[";
                // Loops over the style's zone count, not the list length. With _nFreeBlockNum 0
                // the result is "[]".
                for (var nIndex = 0; nIndex < _objDevDetectAreaStyle._nFreeBlockNum; nIndex++)
                {
                    if (nIndex != 0)
                    {
                        _sZoneArea += ",";
                    }
                    _sZoneArea += "{";
                    try
                    {
                        // Index 0 with no drawn rectangle gets a default enabled 10000 by 10000
                        // rectangle at 0,0. Later indexes without a rectangle get zero size and
                        // enable 0.
                        if (listFreeBlockZones != null && nIndex < listFreeBlockZones.Count)
                        {
                            _sZoneArea += ("\"x\":" + listFreeBlockZones[nIndex].x + ",");
                            _sZoneArea += ("\"y\":" + listFreeBlockZones[nIndex].y + ",");
                            _sZoneArea += ("\"width\":" + listFreeBlockZones[nIndex].width + ",");
                            _sZoneArea += ("\"height\":" + listFreeBlockZones[nIndex].height + ",");
                            _sZoneArea += "\"enable\":1,";
                        }
                        else
                        {
                            if (nIndex == 0)
                            {
                                _sZoneArea += "\"x\":0,\"y\":0,\"width\":10000,\"height\":10000,\"enable\":1,";
                            }
                            else
                            {
                                _sZoneArea += "\"x\":0,\"y\":0,\"width\":0,\"height\":0,\"enable\":0,";
                            }
                        }

                        // Sensitivity comes from the combo box of the same index, turned into a
                        // device value by TransformSelectedSensity. Only indexes 0 to 2 have a
                        // combo box.
                        if (nIndex == 0)
                        {
                            _sZoneArea += ("\"sensitivity\":" + TransformSelectedSensity(ref Sensity1));
                        }
                        else if (nIndex == 1)
                        {
                            _sZoneArea += ("\"sensitivity\":" + TransformSelectedSensity(ref Sensity2));
                        }
                        else if (nIndex == 2)
                        {
                            _sZoneArea += ("\"sensitivity\":" + TransformSelectedSensity(ref Sensity3));
                        }
                    }
                    catch (Exception exp)
                    {
                        ExceptionHelper.ExceptionParser(false, ref exp);
                    }
                    _sZoneArea += "}";
                }
                _sZoneArea += "]";
            }
            catch (Exception exp)
            {
                ExceptionHelper.ExceptionParser(false, ref exp);
            }
        }

        /// <summary>
        /// Always rebuilds _sZoneArea, even when no rectangle is drawn, because
        /// HandleRecordFreeBlockZones pads with default entries.
        /// </summary>
        private void RecordFreeBlockZones()
        {
            try
            {
                List<JalvirexFreeBlockMDetectArea> listFreeBlockZones = _objMultiSelectZoneStyle.GetAllFreeBlockZones();
                HandleRecordFreeBlockZones(ref listFreeBlockZones);
            }
            catch (Exception exp)
            {
                ExceptionHelper.ExceptionParser(false, ref exp);
            }
        }

        /// <summary>
        /// Writes one decimal bitmask per row, for example "[5,0,0]" when row 0 has cells 0 and 2
        /// selected (1 + 4).
        /// </summary>
        private void RecordRowColumnZones()
        {
            bool bIsStillInit = true;
            try
            {
                ulong[] szRowColumnZoneArray = GetRowColumnClickedArea();
                // The return still runs the finally block, so an empty result is handled like an
                // empty selection.
                if (StringHelper.IsEmpty(ref szRowColumnZoneArray)) return;

                // Scans for any selected cell; bIsStillInit stays true only when every row is 0.
                for (int nIndex = 0; nIndex < szRowColumnZoneArray.Length; nIndex++)
                {
                    if (szRowColumnZoneArray[nIndex] > 0)
                    {
                        bIsStillInit = false;
                        break;
                    }
                }

                // Overwrites _sZoneArea only when something is selected; the finally block covers
                // the other case.
                if (!bIsStillInit)
                {
                    this._sZoneArea = "[";
                    for (int nIndex = 0; nIndex < szRowColumnZoneArray.Length; nIndex++)
                    {
                        this._sZoneArea += szRowColumnZoneArray[nIndex].ToString();

                        if (nIndex < szRowColumnZoneArray.Length - 1)
                        {
                            this._sZoneArea += ",";
                        }
                    }
                    this._sZoneArea += "]";
                }
            }
            catch (Exception exp)
            {
                ExceptionHelper.ExceptionParser(false, ref exp);
            }
            finally
            {
                try
                {
                    int nRowCount, nColumnCount;
                    _objDevDetectAreaStyle.GetRowColumnNum(out nRowCount, out nColumnCount);
                    // An empty selection is stored as every row fully set. With 3 rows and 4
                    // columns the result is "[15,15,15]".
                    if (bIsStillInit)
                    {
                        string sRowZoneMaxValue = _nRowColumnMaxValue.ToString();
                        string sRowMaxZoneValues = "[";
                        for (int nIndex = 0; nIndex < nRowCount; nIndex++)
                        {
                            if (nIndex != 0)
                            {
                                sRowMaxZoneValues += ",";
                            }

                            sRowMaxZoneValues += sRowZoneMaxValue;
                        }
                        sRowMaxZoneValues += "]";
                        _sZoneArea = sRowMaxZoneValues;
                    }
                }
                catch (Exception exp)
                {
                    ExceptionHelper.ExceptionParser(false, ref exp);
                }
            }
        }

        /// <summary>
        /// The return value is not used by HandleClose; the result goes through the _sZoneArea and
        /// _objX0ToX15Zones fields.
        /// </summary>
        private string RecordAllZones()
        {
            try
            {
                // Without device info nothing is recorded, and the previous _sZoneArea stays as it
                // was.
                if (_objDevParams == null || _objDevParams._objDeviceInfo == null) return "";

                switch (_objDevDetectAreaStyle._nDevDetectionType)
                {
                    case DevDetectionType.FreeBlock:
                        {
                            //开始录制
                            RecordFreeBlockZones();
                            break;
                        }
                    case DevDetectionType.RowColumn:
                        {
                            RecordRowColumnZones();
                            break;
                        }
                    case DevDetectionType.X0ToX15Block:
                        {
                            RecordX0ToX15Zones();
                            break;
                        }
                }
                return this._sZoneArea;
            }
            catch (Exception exp)
            {
                ExceptionHelper.ExceptionParser(false, ref exp);
            }
            return this._sZoneArea;
        }

        /// <summary>
        /// Returns null unless the mode is RowColumn. Otherwise the array has one entry per row,
        /// with bit k set when column k of that row is selected.
        /// </summary>
        private ulong[] GetRowColumnClickedArea()
        {
            ulong[] szRowColumnZoneArray = null;
            try
            {
                if (_objDevDetectAreaStyle._nDevDetectionType != DevDetectionType.RowColumn) return null;
                int nRowCount, nColumnCount;
                _objDevDetectAreaStyle.GetRowColumnNum(out nRowCount, out nColumnCount);

                // The array length comes from a fresh GetRowColumnNum call, while the loop below
                // uses the _nRowCount and _nColumnCount fields set in InitView.
                szRowColumnZoneArray = new ulong[nRowCount];
                if (szRowColumnZoneArray == null) return null;

                // The cells are WPF elements, so their state is read on the UI thread through
                // Dispatcher.Invoke.
                this.Dispatcher.Invoke(() =>
                {
                    int nIndex = 0;
                    int nRealColumnIndex = 0;
                    for (int j = 0; j < _nRowCount; j++)
                    {
                        ulong nTemp = 0;
                        for (int k = 0; k < _nColumnCount; k++)
                        {
                            nRealColumnIndex++;
                            // Row-major index: for row 1, column 2 in a 4-column grid, 1 * 4 + 2 =
                            // 6. Row 0 gives k directly, the same value.
                            nIndex = j > 0 ? j * _nColumnCount + k : k;

                            // A cell that has been clicked adds 1 << k to its row. Clicks on
                            // columns 0 and 2 give 1 + 4 = 5.
                            nTemp = (UInt64)(!_listDateOneGridStyle.ElementAt(nIndex)._bIsNotClicked ? 1 : 0) << k;
                            szRowColumnZoneArray[j] += nTemp;
                        }
                    }
                });
            }
            catch (Exception exp)
            {
                ExceptionHelper.ExceptionParser(false, ref exp);
            }
            return szRowColumnZoneArray;
        }

        /// <summary>
        /// 灵敏度选择
        /// </summary>
        /// <param name="nSensity"></param>
        public void SelectSensityUI(ref ComboBox objComboBox, int nSensity)
        {
            try
            {
                // Maps a device sensitivity value to a combo index: 2→0, 0→2, 3→3, 4→4, and any
                // other value, 1 included, →1.
                if (objComboBox == null) return;

                switch (nSensity)
                {
                    case 0:
                        objComboBox.SelectedIndex = 2; break;
                    case 2:
                        objComboBox.SelectedIndex = 0; break;
                    case 3:
                        objComboBox.SelectedIndex = 3; break;
                    case 4:
                        objComboBox.SelectedIndex = 4; break;
                    default:
                        objComboBox.SelectedIndex = 1; break;
                }
            }
            catch (Exception exp)
            {
                ExceptionHelper.ExceptionParser(false, ref exp);
            }
        }

        /// <summary>
        /// Inverse of SelectSensityUI for values 0 to 4: index 2→0, 0→2, 3→3, 4→4, anything else→1.
        /// A null combo gives 1, and an exception leaves 0.
        /// </summary>
        public int TransformSelectedSensity(ref ComboBox objComboBox)
        {
            int nSensity = 0;

            try
            {
                if (objComboBox == null)
                {
                    return 1;
                }

                switch (objComboBox.SelectedIndex)
                {
                    case 2:
                        nSensity = 0; break;
                    case 0:
                        nSensity = 2; break;
                    case 3:
                        nSensity = 3; break;
                    case 4:
                        nSensity = 4; break;
                    default:
                        nSensity = 1; break;
                }
            }
            catch (Exception exp)
            {
                ExceptionHelper.ExceptionParser(false, ref exp);
            }
            return nSensity;
        }

        /// <summary>
        /// 设置行列模式的默认配置
        /// </summary>
        /// <param name="listRowColumnArea"></param>
        private void SetRowColumnZoneArea(ref List<int> listRowColumnArea)
        {
            // Restores plain row/column selection from per-row bitmasks, with no background
            // overlay.
            try
            {
                int nIndex = 0;
                int nRealColumnIndex = 0;
                bool bIsUnSelected = false;
                if (listRowColumnArea == null) return;

                DateOneGridClickType nClickType = DateOneGridClickType.FromDataSourceLoad;
                // Rows stop at the smaller of the grid's row count and the list length; rows the
                // list does not cover keep their current state.
                for (int j = 0, nCount = listRowColumnArea.Count; j < _nRowCount && j < nCount; j++)
                {
                    for (int k = 0; k < _nColumnCount; k++)
                    {
                        try
                        {
                            nRealColumnIndex++;
                            nIndex = j > 0 ? j * _nColumnCount + k : k;

                            // A clear bit marks the cell unselected. Row value 5 on 3 columns:
                            // column 0 selected, 1 unselected, 2 selected.
                            bIsUnSelected = ((listRowColumnArea[j] >> k) & 1) != 1;
                            _listDateOneGridStyle.ElementAt(nIndex).ClickThisGrid(nClickType, bIsUnSelected);
                        }
                        catch (Exception exp)
                        {
                            ExceptionHelper.ExceptionParser(false, ref exp);
                        }
                    }
                }
            }
            catch (Exception exp)
            {
                ExceptionHelper.ExceptionParser(false, ref exp);
            }
        }

        /// <summary>
        /// 检查是否合法 红区域是否重叠
        /// </summary>
        /// <param name="listRowColumnArea"></param>
        /// <param name="listRowColumnMDetectAreaToShowInvalidUI"></param>
        /// <param name="nRowColumnCount"></param>
        /// <param name="bHasSameAreas"></param>
        private void CheckIfLegalBlueRedAreaZone(in List<int> listRowColumnArea, in List<int> listRowColumnMDetectAreaToShowInvalidUI,
            out int nRowColumnCount, out bool bHasSameAreas)
        {
            // Reports whether any cell is set in both lists and how many rows they share (the
            // shorter list's length).
            bHasSameAreas = false;
            nRowColumnCount = 0;
            try
            {
                // Comparing only the shared rows prevents an index-out-of-range when one list is
                // shorter.
                nRowColumnCount = listRowColumnMDetectAreaToShowInvalidUI.Count > listRowColumnArea.Count ?
                     listRowColumnArea.Count : listRowColumnMDetectAreaToShowInvalidUI.Count;

                long nOneZone = 0;
                for (int j = 0; j < _nRowCount && j < nRowColumnCount; j++)
                {
                    for (int k = 0; k < _nColumnCount; k++)
                    {
                        try
                        {
                            nOneZone = (listRowColumnArea[j] >> k) & 1;
                            // One shared cell is enough; the break leaves only the current row's
                            // column loop, and the flag stays true from then on.
                            if (((listRowColumnMDetectAreaToShowInvalidUI[j] >> k) & 1) == 1 && nOneZone == 1)
                            {
                                if (!bHasSameAreas) bHasSameAreas = true;
                                break;
                            }
                        }
                        catch (Exception exp)
                        {
                            ExceptionHelper.ExceptionParser(false, ref exp);
                        }
                    }
                }
            }
            catch(Exception exp)
            {
                ExceptionHelper.ExceptionParser(false, ref exp);
            }
        }

        /// <summary>
        /// 设置行列模式的蓝红区域配置 蓝区域为无效区域
        /// </summary>
        /// <param name="listRowColumnArea"></param>
        private void SetRowColumnZoneAreaToShowInvalidUI(ref List<int> listRowColumnArea, ref List<int> listRowColumnMDetectAreaToShowInvalidUI)
        {
            // Draws two states on each cell: the selected zones and the background zones, which
            // the summary calls invalid. The second state always comes from the background list.
            try
            {
                int nIndex = 0;
                int nRealColumnIndex = 0;
                bool bIsUnSelected = false, bIsUnSelected2 = false;
                long nOneZone = 0, nOneZone2 = 0;
                // Either list being null or empty leaves the grid untouched.
                if (listRowColumnArea == null || listRowColumnArea.Count <= 0 ||
                    listRowColumnMDetectAreaToShowInvalidUI == null || listRowColumnMDetectAreaToShowInvalidUI.Count <= 0) return;

                DateOneGridClickType nClickType = DateOneGridClickType.FromDataSourceLoad;

                int nRowColumnCount = 0;
                bool bHasSameAreas = false;
                CheckIfLegalBlueRedAreaZone(in listRowColumnArea, in listRowColumnMDetectAreaToShowInvalidUI,
                    out nRowColumnCount, out bHasSameAreas);

                for (int j = 0; j < _nRowCount && j < nRowColumnCount; j++)
                {
                    for (int k = 0; k < _nColumnCount; k++)
                    {
                        try
                        {
                            nRealColumnIndex++;
                            nIndex = j > 0 ? j * _nColumnCount + k : k;

                            nOneZone2 = (listRowColumnMDetectAreaToShowInvalidUI[j] >> k) & 1;
                            // If the two lists share no cell, the first state copies the
                            // background bits too. Example, 3 columns: area [6] with background
                            // [3] share bit 1, so the first state is 6 and the second is 3; area
                            // [4] with background [3] share nothing, so both states are 3.
                            if(bHasSameAreas)
                            {
                                nOneZone = (listRowColumnArea[j] >> k) & 1;
                            }
                            else
                            {
                                nOneZone = nOneZone2;
                            }

                            bIsUnSelected = nOneZone != 1;
                            bIsUnSelected2 = nOneZone2 != 1;

                            // The first flag marks the cell unselected in the zone layer, the
                            // second in the background layer.
                            _listDateOneGridStyle.ElementAt(nIndex).ClickThisGrid(nClickType, bIsUnSelected, bIsUnSelected2);
                        }
                        catch (Exception exp)
                        {
                            ExceptionHelper.ExceptionParser(false, ref exp);
                        }
                    }
                }
            }
            catch (Exception exp)
            {
                ExceptionHelper.ExceptionParser(false, ref exp);
            }
        }

        /// <summary>
        /// Rebuilds the rectangles from stored corners: index 0 comes from corners 0, 1 and 3,
        /// index 1 from corners 8, 9 and 11.
        /// </summary>
        private void SetX0ToX15ZoneArea()
        {
            try
            {
                if (_objX0ToX15Zones == null) return;

                // Existing rectangles are removed first, so calling this again does not stack
                // duplicates.
                _objMultiSelectZoneStyle.ClearAllZones();

                bool bHasFirstDetectionWhiteArea = false;
                bool bHasSecondDetectionWhiteArea = false;

                // A corner group counts as a rectangle only when its width and height edges differ
                // from the origin and end at a positive coordinate.
                if (_objX0ToX15Zones.X1 != _objX0ToX15Zones.X0 && _objX0ToX15Zones.X1 > 0 &&
                    _objX0ToX15Zones.Y3 != _objX0ToX15Zones.Y0 && _objX0ToX15Zones.Y3 > 0)
                {
                    bHasFirstDetectionWhiteArea = true;
                }
                if (_objX0ToX15Zones.X9 != _objX0ToX15Zones.X8 && _objX0ToX15Zones.X9 > 0 &&
                    _objX0ToX15Zones.Y11 != _objX0ToX15Zones.Y8 && _objX0ToX15Zones.Y11 > 0)
                {
                    bHasSecondDetectionWhiteArea = true;
                }
                
                // When neither group is valid, Reset clears every corner, so partial leftovers do
                // not reach the device on the next record.
                if(!bHasFirstDetectionWhiteArea && !bHasSecondDetectionWhiteArea)
                {
                    _objX0ToX15Zones.Reset();
                }

                if (_objX0ToX15Zones.X1 != _objX0ToX15Zones.X0 && _objX0ToX15Zones.X1 > 0 &&
                    _objX0ToX15Zones.Y3 != _objX0ToX15Zones.Y0 && _objX0ToX15Zones.Y3 > 0)
                {
                    JalvirexFreeBlockMDetectArea objOneModel = new JalvirexFreeBlockMDetectArea();

                    objOneModel.x = _objX0ToX15Zones.X0;
                    objOneModel.y = _objX0ToX15Zones.Y0;
                    // Example: X0 100, X1 400, Y0 50, Y3 250 gives width 300 and height 200, which
                    // RecordX0ToX15Zones turns back into the same corners.
                    objOneModel.width = Math.Abs(_objX0ToX15Zones.X1 - _objX0ToX15Zones.X0);
                    objOneModel.height = Math.Abs(_objX0ToX15Zones.Y3 - _objX0ToX15Zones.Y0);

                    // Corner data holds no sensitivity, so 1 is used; SelectSensityUI maps it to
                    // combo index 1.
                    objOneModel.sensitivity = 1;
                    objOneModel.enable = 1;

                    SelectSensityUI(ref this.Sensity1, objOneModel.sensitivity);
                    _objMultiSelectZoneStyle.ManualGenerateZones(0, objOneModel);
                }

                if (_objX0ToX15Zones.X9 != _objX0ToX15Zones.X8 && _objX0ToX15Zones.X9 > 0 &&
                    _objX0ToX15Zones.Y11 != _objX0ToX15Zones.Y8 && _objX0ToX15Zones.Y11 > 0)
                {
                    JalvirexFreeBlockMDetectArea objOneModel = new JalvirexFreeBlockMDetectArea();

                    objOneModel.x = _objX0ToX15Zones.X8;
                    objOneModel.y = _objX0ToX15Zones.Y8;
                    objOneModel.width = Math.Abs(_objX0ToX15Zones.X9 - _objX0ToX15Zones.X8);
                    objOneModel.height = Math.Abs(_objX0ToX15Zones.Y11 - _objX0ToX15Zones.Y8);

                    objOneModel.sensitivity = 1;
                    objOneModel.enable = 1;

                    SelectSensityUI(ref this.Sensity2, objOneModel.sensitivity);
                    _objMultiSelectZoneStyle.ManualGenerateZones(1, objOneModel);
                }
            }
            catch(Exception exp)
            {
                ExceptionHelper.ExceptionParser(false, ref exp);
            }
        }

        /// <summary>
        /// An empty or null list returns before ClearAllZones, so the editor keeps whatever it
        /// showed.
        /// </summary>
        private void SetFreeBlockZoneArea(ref List<JalvirexFreeBlockMDetectArea> listFreeBlockArea)
        {
            try
            {
                if (listFreeBlockArea == null || listFreeBlockArea.Count <= 0) return;
                _objMultiSelectZoneStyle.ClearAllZones();
                int nIndex = 0;
                foreach (var objOneModel in listFreeBlockArea)
                {
                    _objMultiSelectZoneStyle.ManualGenerateZones(nIndex, objOneModel);
                    nIndex++;

                    // nIndex has already been incremented, so 1, 2 and 3 mean the first three
                    // rectangles; their sensitivities set Sensity1, Sensity2 and Sensity3.
                    if (nIndex == 1)
                    {
                        SelectSensityUI(ref this.Sensity1, objOneModel.sensitivity);
                    }
                    else if (nIndex == 2)
                    {
                        SelectSensityUI(ref this.Sensity2, objOneModel.sensitivity);
                    }
                    else if (nIndex == 3)
                    {
                        SelectSensityUI(ref this.Sensity3, objOneModel.sensitivity);
                    }
                }
            }
            catch (Exception exp)
            {
                ExceptionHelper.ExceptionParser(false, ref exp);
            }
        }

        /// <summary>
        /// Restores the stored zones into whichever editor InitView built; it needs the cell grid
        /// or rectangle editor to exist first.
        /// </summary>
        private void SetSelectZoneArea()
        {
            try
            {
                if (_objDevParams == null || _objDevParams._objDeviceInfo == null) return;
                // X0ToX15 restores from the corner object, so an empty _sZoneArea does not block
                // it.
                if(_objDevDetectAreaStyle._nDevDetectionType == DevDetectionType.X0ToX15Block)
                {
                    SetX0ToX15ZoneArea();
                    return;
                }

                //解析处理区域编码
                if(StringHelper.IsEmpty(ref this._sZoneArea)) return;

                dynamic jObj = JsonConvert.DeserializeObject(_sZoneArea);
                if (jObj == null) return;

                JArray jsonObj;
                // Anything that is not a JSON array, such as a single object, is ignored and
                // nothing is restored.
                if (StringHelper.ParseDynamicToJArray(jObj, out jsonObj) == false) return;//类型转换，将dynamic 转为 JArray

                switch (_objDevDetectAreaStyle._nDevDetectionType)
                {
                    case DevDetectionType.FreeBlock:
                        {
                            // Each element needs the x, y, width, height, enable and sensitivity
                            // keys that HandleRecordFreeBlockZones writes.
                            List<JalvirexFreeBlockMDetectArea> listFreeBlockZones = JsonConvert.DeserializeObject<List<JalvirexFreeBlockMDetectArea>>(_sZoneArea);
                            SetFreeBlockZoneArea(ref listFreeBlockZones);

                            //要在背景上显示无效区域
                            if (!StringHelper.IsEmpty(ref _sZoneAreaInBackgroundToShowInvalidZones))
                            {
                                //生成一个过渡 表示启动无效区域
                                List<int> listOldRowColumnArea = new List<int>();

                                // The background text is a list of row bitmasks even in free-block
                                // mode.
                                List<int> listRowColumnMDetectAreaToShowInvalidUI = JsonConvert.DeserializeObject<List<int>>(_sZoneAreaInBackgroundToShowInvalidZones);
                                foreach (int nValue in listRowColumnMDetectAreaToShowInvalidUI)
                                {
                                    // int.MaxValue sets bits 0 to 30 of every row, so the overlap
                                    // test passes wherever the background has any bit set in that
                                    // range, and the first state then follows the zone list.
                                    listOldRowColumnArea.Add(int.MaxValue);
                                }

                                SetRowColumnZoneAreaToShowInvalidUI(ref listOldRowColumnArea, ref listRowColumnMDetectAreaToShowInvalidUI);
                            }
                        }
                        break;
                    case DevDetectionType.RowColumn:
                        {
                            List<int> listRowColumnArea = JsonConvert.DeserializeObject<List<int>>(_sZoneArea);
                            // Without background text, the simpler restore is used and only the
                            // zone layer is set.
                            if (StringHelper.IsEmpty(ref _sZoneAreaInBackgroundToShowInvalidZones))
                            {
                                SetRowColumnZoneArea(ref listRowColumnArea);
                            }
                            else
                            {
                                // Both texts are row-bitmask arrays here;
                                // SetRowColumnZoneAreaToShowInvalidUI decides which one fills the
                                // zone layer.
                                List<int> listRowColumnMDetectAreaToShowInvalidUI = JsonConvert.DeserializeObject<List<int>>(_sZoneAreaInBackgroundToShowInvalidZones);
                                SetRowColumnZoneAreaToShowInvalidUI(ref listRowColumnArea, ref listRowColumnMDetectAreaToShowInvalidUI);
                            }
                        }
                        break;
                }
            }
            catch (Exception exp)
            {
                ExceptionHelper.ExceptionParser(false, ref exp);
            }
        }

        /// <summary>
        /// Runs as a task queued by InitView. It returns 0 when it has run, including after a
        /// caught exception, and the code below when device parameters are absent.
        /// </summary>
        private int CapturePictureAsBkImg(System.Threading.CancellationToken ct, DeviceSetupMenu nSetupMenuName)
        {
            try
            {
                if (_objDevParams == null || StringHelper.IsEmpty(ref _objDevParams._sDevUniqueKey))
                    return 0x0FF00002;

                if (_objDevParams._objDeviceInfo == null) return 0x0FF00002;
                CynoNia.SDK.DevFlagsFromVMS objDevFlagsFromVMS = null;
                _objDevParams?.GetDevFlagsFromVMS(ref objDevFlagsFromVMS);

                // Raw-device status comes from the VMS flags; without flags the device is treated
                // as not raw.
                bool bIsVMSRawDevice = objDevFlagsFromVMS != null ? objDevFlagsFromVMS._nVMSDevType == CynoNia.SDK.VMSDevType.kVMSDevRawDeviceType : false;

                //刷新设备最近的快照 做为背景图片
                VMSDeviceUIHelper.GetLocalNewestSnapShotAsBkImg(_objDevParams, FirstScreenVideoUIElement);

                //刷新设备视频 做为背景图片
                VMSDeviceUIHelper.RefreshVideoAsBackground(
                    bIsVMSRawDevice,
                    ref _objLiveDevChanInfos,
                    ref FirstScreenVideoUIElement,
                    ref SecondScreenVideoUIElement);
            }
            catch (Exception exp)
            {
                ExceptionHelper.ExceptionParser(false, ref exp);
            }
            // Reached after the snapshot and video calls, and also after a caught exception.
            return 0;
        }

        /// <summary>
        /// Thin wrapper so both rectangle modes restore through SetSelectZoneArea.
        /// </summary>
        private void InitFreeSelectedArea()
        {
            try
            {
                SetSelectZoneArea();
            }
            catch (Exception exp)
            {
                ExceptionHelper.ExceptionParser(false, ref exp);
            }
        }

        /// <summary>
        /// Only RowColumn mode builds cells. A rebuild first clears the old cells and grid
        /// children, so calling InitView again does not double them.
        /// </summary>
        private void InitRowColumnSelectedArea(Grid objGrid)
        {
            try
            {
                if (_listDateOneGridStyle == null) return;
                if (_objDevDetectAreaStyle == null || _objDevDetectAreaStyle._nDevDetectionType != DevDetectionType.RowColumn) return;

                if (_listDateOneGridStyle.Count > 0)
                {
                    _listDateOneGridStyle.Clear();
                    objGrid.Children.Clear();
                }

                // Rows and columns are defined before the cells are placed, since each cell is
                // pinned to one row and column.
                DialogHelper.InitRows(_nRowCount, ref objGrid);
                DialogHelper.InitColumns(_nColumnCount, ref objGrid);

                //刷新尺寸大小位置
                InitRowColumnViewUI(objGrid);

                // Restoring comes last because SetSelectZoneArea indexes into
                // _listDateOneGridStyle, which is empty until InitRowColumnViewUI has run.
                SetSelectZoneArea();
            }
            catch(Exception exp)
            {
                ExceptionHelper.ExceptionParser(false, ref exp);
            }
        }

        /// <summary>
        /// Creates one cell per row and column, in the row-major order the bitmask methods expect.
        /// </summary>
        private void InitRowColumnViewUI(Grid objGrid)
        {
            try
            {
                for (int i = 0; i < _nRowCount; i++)
                {
                    for (int j = 0; j < _nColumnCount; j++)
                    {
                        try
                        {
                            DateOneGridStyle objDateOneGridStyle = new DateOneGridStyle(
                                DateOneGridPurposeType.ImageZone,
                                i, j,
                                this._nActivatedNextSelectType,
                                VMSViewDefines._whitebrush);

                            if (objDateOneGridStyle == null) continue;

                            // Adding to the grid goes through the grid's dispatcher; the cell list
                            // itself is filled on the calling thread.
                            objGrid.Dispatcher.Invoke(() =>
                            {
                                objGrid.Children.Add(objDateOneGridStyle);
                                Grid.SetColumn(objDateOneGridStyle, j);
                                Grid.SetRow(objDateOneGridStyle, i);
                            });
                            // A cell whose creation throws is skipped and never added to the list,
                            // which would shift the index of every later cell.
                            _listDateOneGridStyle.Add(objDateOneGridStyle);
                        }
                        catch (Exception exp)
                        {
                            ExceptionHelper.ExceptionParser(false, ref exp);
                        }
                    }
                }
            }
            catch (Exception exp)
            {
                ExceptionHelper.ExceptionParser(false, ref exp);
            }
        }

        #region 鼠标事件

        /// <summary>
        /// Shared by both button-down handlers, which set _nMouseClickStatus before calling it.
        /// </summary>
        private void Zone_MouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (_objDevParams == null || _objDevParams._objDeviceInfo == null) return;
                // In free-block mode the rectangle editor takes the mouse input, so the grid
                // overlay ignores it.
                if (_objDevDetectAreaStyle._nDevDetectionType == DevDetectionType.FreeBlock) return;
                _ZonePosition = e.GetPosition(this.RowColumnDetectionZoneSetGrid);
                // Each press sends a release before the new press to the overlay.
                _objSingleSelectZoneStyle?.SetLeftMouseUp(e);
                _objSingleSelectZoneStyle?.SetLeftMouseDown(e);
            }
            catch (Exception exp)
            {
                ExceptionHelper.ExceptionParser(false, ref exp);
            }
        }

        /// <summary>
        /// Both buttons drag through SetLeftMouseMove, since the overlay has no separate
        /// right-button drag.
        /// </summary>
        private void HandleMouseMove(object sender, MouseEventArgs e)
        {
            try
            {
                if (_objDevParams == null || _objDevParams._objDeviceInfo == null) return;
                if (_objDevDetectAreaStyle._nDevDetectionType == DevDetectionType.FreeBlock) return;
                switch (_nMouseClickStatus)
                {
                    case Defines.MouseClickStatus.LeftButtonDown:
                    case Defines.MouseClickStatus.RightButtonDown:
                        {
                            _objSingleSelectZoneStyle?.SetLeftMouseMove(e);
                        }
                        break;
                }
            }
            catch (Exception exp)
            {
                ExceptionHelper.ExceptionParser(false, ref exp);
            }
        }

        /// <summary>
        /// Right-button style cancel over the whole grid: from (0,0) to (_nRowCount,_nColumnCount),
        /// for example (3,4) on a 3 by 4 grid. Does nothing in free-block mode or without device
        /// info.
        /// </summary>
        public void ClearAllSelected()
        {
            try
            {
                if (_objDevParams == null || _objDevParams._objDeviceInfo == null) return;
                if (_objDevDetectAreaStyle._nDevDetectionType == DevDetectionType.FreeBlock) return;
                bool bIsCancel = true;
                OneBlockPosition objClickDownPos = new OneBlockPosition();
                OneBlockPosition objClickUpPos = new OneBlockPosition();

                objClickDownPos._nRow = 0;
                objClickDownPos._nColumn = 0;

                objClickUpPos._nRow = _nRowCount;
                objClickUpPos._nColumn = _nColumnCount;
                _objBlockSelectParams._nRowCount = _nRowCount;
                _objBlockSelectParams._nColumnCount = _nColumnCount;
                _objBlockSelectParams._bIsNeedAnalysisUnSelected = false;
                _objBlockSelectParams._objClickDownPos = objClickDownPos;
                _objBlockSelectParams._objClickUpPos = objClickUpPos;

                bool bShouldRecord;
                // bShouldRecord is discarded; the cells change state but _sZoneArea is rebuilt
                // only when the window closes.
                BlockSelectionModule.HandleMouseUp(RowColumnBlockDataType.ImageZone,
                    bIsCancel,
                    ref _objBlockSelectParams,
                    ref _listDateOneGridStyle,
                    out bShouldRecord);
            }
            catch (Exception exp)
            {
                ExceptionHelper.ExceptionParser(false, ref exp);
            }
        }

        /// <summary>
        /// Left release passes false and right release passes true as the cancel flag, so the right
        /// button undoes a selection over the dragged range.
        /// </summary>
        private void HandleMouseButtonUp(bool bIsCancelClick, MouseButtonEventArgs e)
        {
            try
            {
                if (_objDevParams == null || _objDevParams._objDeviceInfo == null) return;
                if (_objDevDetectAreaStyle._nDevDetectionType == DevDetectionType.FreeBlock) return;
                _objSingleSelectZoneStyle?.SetLeftMouseUp(e);
                // Drag start and end come from the shared selection module that also serves as
                // DataContext; if it is null, the last stored positions are reused.
                if (BlockSelectionModule._objWeekDateSelectModule != null)
                {
                    _objClickDownPos = BlockSelectionModule._objWeekDateSelectModule._ClickDownPosition;
                    _objClickUpPos = BlockSelectionModule._objWeekDateSelectModule._ClickUpPosition;
                }

                _objBlockSelectParams._nRowCount = _nRowCount;
                _objBlockSelectParams._nColumnCount = _nColumnCount;
                _objBlockSelectParams._bIsNeedAnalysisUnSelected = false;
                _objBlockSelectParams._objClickDownPos = _objClickDownPos;
                _objBlockSelectParams._objClickUpPos = _objClickUpPos;

                bool bShouldRecord;
                BlockSelectionModule.HandleMouseUp(RowColumnBlockDataType.ImageZone,
                    bIsCancelClick,
                    ref _objBlockSelectParams,
                    ref _listDateOneGridStyle,
                    out bShouldRecord);

                // Cleared only when the mouse-up reaches this line; the early returns above leave
                // the status as it was.
                _nMouseClickStatus = Defines.MouseClickStatus.None;
            }
            catch (Exception exp)
            {
                ExceptionHelper.ExceptionParser(false, ref exp);
            }
        }

        /// <summary>
        /// Forwards a left release as a non-cancel mouse-up.
        /// </summary>
        private void HandleLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                HandleMouseButtonUp(false, e);
            }
            catch (Exception exp)
            {
                ExceptionHelper.ExceptionParser(false, ref exp);
            }
        }

        /// <summary>
        /// Forwards a right release as a cancel mouse-up.
        /// </summary>
        private void HandleRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                HandleMouseButtonUp(true, e);
            }
            catch (Exception exp)
            {
                ExceptionHelper.ExceptionParser(false, ref exp);
            }
        }

        /// <summary>
        /// Leaving while a button is down ends the drag as if the button were released there, with
        /// null event arguments.
        /// </summary>
        private void HandleMouseLeave(object sender, MouseEventArgs e)
        {
            try
            {
                switch (_nMouseClickStatus)
                {
                    case Defines.MouseClickStatus.LeftButtonDown:
                        {
                            HandleLeftButtonUp(sender, null);
                        }
                        break;
                    case Defines.MouseClickStatus.RightButtonDown:
                        {
                            HandleRightButtonUp(sender, null);
                        }
                        break;
                }
                // Reset again here because HandleMouseButtonUp returns before clearing it in
                // free-block mode or without device info.
                _nMouseClickStatus = Defines.MouseClickStatus.None;
            }
            catch (Exception exp)
            {
                ExceptionHelper.ExceptionParser(false, ref exp);
            }
        }

        /// <summary>
        /// The status is set before Zone_MouseDown, so HandleMouseMove forwards moves as soon as
        /// the press starts.
        /// </summary>
        private void HandleLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                _nMouseClickStatus = Defines.MouseClickStatus.LeftButtonDown;
                Zone_MouseDown(sender, e);
            }
            catch (Exception exp)
            {
                ExceptionHelper.ExceptionParser(false, ref exp);
            }
        }

        /// <summary>
        /// Same as the left press; the button is told apart only at release, through the cancel
        /// flag.
        /// </summary>
        private void HandleRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                _nMouseClickStatus = Defines.MouseClickStatus.RightButtonDown;
                Zone_MouseDown(sender, e);
            }
            catch (Exception exp)
            {
                ExceptionHelper.ExceptionParser(false, ref exp);
            }
        }
        #endregion

    }
}
