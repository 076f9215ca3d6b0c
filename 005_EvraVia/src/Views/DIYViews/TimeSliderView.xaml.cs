/*
 * Draws one day of recording and alarm periods as coloured blocks on a canvas above a slider, with
 * a name label on the left and a count on the right. GenerateTimeSpan clears the canvas and its
 * block dictionary, then turns each recording entry and each alarm log into a block through
 * CreateOneTimeSpan, clamped to the day that starts at objBeginTime. CreateOneTimeSpan places each
 * block in proportion to the canvas width and records it in _dicRecordTimeSpanList with its
 * unclamped times. TransformHourMode later walks that dictionary to hide or reposition every block
 * for another hour window. UI work goes through Dispatcher.Invoke, and on Loaded the DataContext
 * becomes the shared playback module when one is obtained.
 */
using System;
using System.Collections.Generic;
using CynoNia.SDK;
using CynoNia.Defines;
using CynoNia.Defines.CloudDefines;
using CynoNia.Model.WinApi;
using CynoNia.Model.Wins;
using EvraVia.Model.Wins;
using PlaybackTimeCtrler = EvraVia.ViewsModule.MainWindowSplitDesign.PlaybackTimeCtrler;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Diagnostics.CodeAnalysis;

namespace EvraVia.Views.DIYViews
{
    public partial class TimeSliderView : UserControl
    {
        /// <summary>
        /// CreateOneTimeSpan always lays out against this fixed hour mode, while TransformHourMode
        /// takes the mode as an argument.
        /// </summary>
        private const HourSelectionMode _n24HourShowMode = HourSelectionMode.Hour24Mode;

        internal Grid TimeSpanListGrid;
        internal TextBlock TimeSliderName;
        internal Grid CloudMaskGrid;
        internal Canvas TimeSpanList;
        internal TextBlock TimeSpanListNumText;
        internal Grid TimeSliderGrid;
        internal Slider TimeSlider;
        internal Grid BackgroundExampleSource;
        internal TextBlock CloudNormalColorTimeSpan;
        internal TextBlock CloudMotionColorTimeSpan;
        internal TextBlock CloudSoundColorTimeSpan;
        internal TextBlock CloudHumanColorTimeSpan;
        internal TextBlock CloudOtherColorTimeSpan;
        internal TextBlock LightBlueColorTimeSpan;
        internal TextBlock RedColorTimeSpan;
        internal TextBlock GreenColorTimeSpan;
        /// <summary>
        /// Makes InitializeComponent build the visual tree at most once; a later call returns at
        /// once, which matters because the method is public and the constructor also calls it.
        /// </summary>
        private bool _contentLoaded;
        /// <summary>
        /// Holds the window start and total seconds that GetTimeContainerRelated fills; every
        /// CreateOneTimeSpan call overwrites it before reading it.
        /// </summary>
        private TimeContainerInfos _obj24HourContainerInfo;
        /// <summary>
        /// Holds every block put on the canvas, keyed by its begin time (shifted on a clash), with
        /// its original begin and end; TransformHourMode walks it, and ClearTimeSliderList empties
        /// it together with the canvas.
        /// </summary>
        private Dictionary<DateTime, TimeTextBlock> _dicRecordTimeSpanList;

        #region 构造函数

        /// <summary>
        /// Both collections are created before the layout is built, so they exist even when
        /// InitializeComponent throws; the exception goes to ExceptionHelper and is not rethrown,
        /// so construction always completes.
        /// </summary>
        public TimeSliderView()
        {
            _obj24HourContainerInfo = new TimeContainerInfos();
            _dicRecordTimeSpanList = new Dictionary<DateTime, TimeTextBlock>();
            try
            {
                InitializeComponent();
                InitView();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// Attached to Loaded in InitializeComponent; the DataContext changes only when the lookup
        /// returns true and yields a non-null instance, otherwise it stays as it was.
        /// </summary>
        private void HandleLoaded(object sender, RoutedEventArgs e)
        {
            try
            {
                PlaybackTimeCtrler.PlaybackUICtrlModule objPlaybackUICtrlModule = null;
                if (PlaybackTimeCtrler.PlaybackUICtrlModule.GetPlaybackUICtrlModuleInstance(out objPlaybackUICtrlModule) && objPlaybackUICtrlModule != null)
                {
                    this.DataContext = objPlaybackUICtrlModule;
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        private void InitView()
        {
        }
        #endregion

        #region 界面布局

        /// <summary>
        /// Builds two rows: a star-height strip with columns of 100, star and 40 for name, canvas
        /// and count, and an auto-height row for the slider. CloudMaskGrid and TimeSpanList share
        /// column 1, and the canvas is added later so it draws on top. ClipToBounds hides blocks
        /// with a negative left or a width past the edge. The collapsed sample grid is never shown;
        /// its blocks only hold the brushes that CreateOneTimeSpan copies into new spans.
        /// </summary>
        public void InitializeComponent()
        {
            if (_contentLoaded)
            {
                return;
            }
            _contentLoaded = true;

            Grid objRootGrid = new Grid();
            objRootGrid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Star) });
            objRootGrid.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });

            //时间段列表
            TimeSpanListGrid = new Grid();
            TimeSpanListGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(100) });
            TimeSpanListGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
            TimeSpanListGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(40) });
            Grid.SetRow(TimeSpanListGrid, 0);

            TimeSliderName = new TextBlock()
            {
                VerticalAlignment = VerticalAlignment.Center,
                TextTrimming = TextTrimming.CharacterEllipsis,
            };
            Grid.SetColumn(TimeSliderName, 0);
            TimeSpanListGrid.Children.Add(TimeSliderName);

            CloudMaskGrid = new Grid();
            Grid.SetColumn(CloudMaskGrid, 1);
            TimeSpanListGrid.Children.Add(CloudMaskGrid);

            TimeSpanList = new Canvas()
            {
                ClipToBounds = true,
            };
            Grid.SetColumn(TimeSpanList, 1);
            TimeSpanListGrid.Children.Add(TimeSpanList);

            TimeSpanListNumText = new TextBlock()
            {
                Text = 0.ToString(),
                HorizontalAlignment = HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Center,
            };
            Grid.SetColumn(TimeSpanListNumText, 2);
            TimeSpanListGrid.Children.Add(TimeSpanListNumText);
            objRootGrid.Children.Add(TimeSpanListGrid);

            //时间滑杆
            TimeSliderGrid = new Grid();
            Grid.SetRow(TimeSliderGrid, 1);
            TimeSlider = new Slider()
            {
                VerticalAlignment = VerticalAlignment.Center,
            };
            TimeSliderGrid.Children.Add(TimeSlider);
            objRootGrid.Children.Add(TimeSliderGrid);

            //各类时间段的颜色样例
            BackgroundExampleSource = new Grid()
            {
                Visibility = Visibility.Collapsed,
            };
            CloudNormalColorTimeSpan = new TextBlock() { Background = new SolidColorBrush(Color.FromRgb(0x4A, 0x90, 0xE2)) };
            CloudMotionColorTimeSpan = new TextBlock() { Background = new SolidColorBrush(Color.FromRgb(0xF5, 0xA6, 0x23)) };
            CloudSoundColorTimeSpan = new TextBlock() { Background = new SolidColorBrush(Color.FromRgb(0x9B, 0x59, 0xB6)) };
            CloudHumanColorTimeSpan = new TextBlock() { Background = new SolidColorBrush(Color.FromRgb(0xE7, 0x4C, 0x3C)) };
            CloudOtherColorTimeSpan = new TextBlock() { Background = new SolidColorBrush(Color.FromRgb(0x95, 0xA5, 0xA6)) };
            LightBlueColorTimeSpan = new TextBlock() { Background = new SolidColorBrush(Color.FromRgb(0x87, 0xCE, 0xFA)) };
            RedColorTimeSpan = new TextBlock() { Background = new SolidColorBrush(Color.FromRgb(0xFF, 0x00, 0x00)) };
            GreenColorTimeSpan = new TextBlock() { Background = new SolidColorBrush(Color.FromRgb(0x32, 0xCD, 0x32)) };
            foreach (TextBlock objExampleBlock in new TextBlock[] { CloudNormalColorTimeSpan, CloudMotionColorTimeSpan, CloudSoundColorTimeSpan, CloudHumanColorTimeSpan, CloudOtherColorTimeSpan, LightBlueColorTimeSpan, RedColorTimeSpan, GreenColorTimeSpan })
            {
                BackgroundExampleSource.Children.Add(objExampleBlock);
            }
            objRootGrid.Children.Add(BackgroundExampleSource);

            this.Content = objRootGrid;
            this.Loaded += HandleLoaded;
        }
        #endregion

        #region 实现时间滑杆上的时间段

        /// <summary>
        /// Runs on the UI thread through Dispatcher.Invoke, blocking the caller until done. Left is
        /// (beginSecs - containerBeginSecs) * canvasWidth / totalSecs and width is lengthSecs *
        /// canvasWidth / totalSecs; e.g. a container starting at midnight with 86400 total seconds
        /// and a width of 864 puts 06:00–07:00 at left 21600*864/86400 = 216, width 36. Before
        /// layout ActualWidth is 0, so left and width come out 0 until TransformHourMode recomputes
        /// them.
        /// </summary>
        public void CreateOneTimeSpan(DateTime objBeginTime, DateTime objEndTime, String sOwnerKeyName, TimeSliderColorStyle objTimeSliderColorStyle = TimeSliderColorStyle.ScheduleTimeColor)
        {
            try
            {
                this.Dispatcher.Invoke(() =>
                {
                    try
                    {
                        TimeSliderName.Text = sOwnerKeyName;
                        // Refreshes the shared container from objBeginTime's date; the 1 sits in
                        // the argument position that TransformHourMode fills with nCurrentBlock.
                        DialogHelperEx.GetTimeContainerRelated(objBeginTime, _n24HourShowMode, 1, ref _obj24HourContainerInfo);
                        double nControlerWidthValue = TimeSpanList.ActualWidth;
                        Int64 nBeginTimeSecs = 0L, nEndTimeSecs = 0L, nTwoTimeSecs = 0L;
                        // Fills begin seconds, end seconds and the span length in seconds; only
                        // the begin seconds and the length feed the layout below.
                        TimeHelper.GetTwoTimeSeconds(ref objBeginTime, ref objEndTime, ref nBeginTimeSecs, ref nEndTimeSecs, ref nTwoTimeSecs);
                        double nNewLeft = (nBeginTimeSecs - _obj24HourContainerInfo.nBeginTimeSecs) * nControlerWidthValue / _obj24HourContainerInfo.nTotalTimeSecs;
                        double nNewWidth = nTwoTimeSecs * nControlerWidthValue / _obj24HourContainerInfo.nTotalTimeSecs;
                        double nNewRight = nNewLeft + nNewWidth;
                        TimeTextBlock objNewTextBlock = new TimeTextBlock();
                        // Falls back to the canvas's declared Height while ActualHeight is still 0
                        // before the first layout pass.
                        System.Windows.Controls.TextBlock objNewTimeSpanBlock = new System.Windows.Controls.TextBlock()
                        {
                            Height = (TimeSpanList.ActualHeight != 0) ? TimeSpanList.ActualHeight : TimeSpanList.Height,
                        };
                        // Brushes are shared with the hidden samples, so changing a sample's
                        // background changes every later span of that style. Cloud styles are half
                        // transparent, and ZIndex sets which wins on overlap: human 3, motion and
                        // sound 2, normal 1, other 0; schedule is 0, manual 2, and any other style
                        // gets the GreenColorTimeSpan brush at 1.
                        switch (objTimeSliderColorStyle)
                        {
                            case TimeSliderColorStyle.CloudNormalTimeColor:
                                objNewTimeSpanBlock.Background = CloudNormalColorTimeSpan.Background;
                                objNewTimeSpanBlock.Opacity = 0.5;
                                Panel.SetZIndex(objNewTimeSpanBlock, 1);
                                break;
                            case TimeSliderColorStyle.CloudMotionTimeColor:
                                objNewTimeSpanBlock.Background = CloudMotionColorTimeSpan.Background;
                                objNewTimeSpanBlock.Opacity = 0.5;
                                Panel.SetZIndex(objNewTimeSpanBlock, 2);
                                break;
                            case TimeSliderColorStyle.CloudSoundTimeColor:
                                objNewTimeSpanBlock.Background = CloudSoundColorTimeSpan.Background;
                                objNewTimeSpanBlock.Opacity = 0.5;
                                Panel.SetZIndex(objNewTimeSpanBlock, 2);
                                break;
                            case TimeSliderColorStyle.CloudHumanTimeColor:
                                objNewTimeSpanBlock.Background = CloudHumanColorTimeSpan.Background;
                                objNewTimeSpanBlock.Opacity = 0.5;
                                Panel.SetZIndex(objNewTimeSpanBlock, 3);
                                break;
                            case TimeSliderColorStyle.CloudOtherTimeColor:
                                objNewTimeSpanBlock.Background = CloudOtherColorTimeSpan.Background;
                                objNewTimeSpanBlock.Opacity = 0.5;
                                Panel.SetZIndex(objNewTimeSpanBlock, 0);
                                break;
                            case TimeSliderColorStyle.ScheduleTimeColor:
                                objNewTimeSpanBlock.Background = LightBlueColorTimeSpan.Background;
                                Panel.SetZIndex(objNewTimeSpanBlock, 0);
                                break;
                            case TimeSliderColorStyle.ManualTimeColor:
                                objNewTimeSpanBlock.Background = RedColorTimeSpan.Background;
                                Panel.SetZIndex(objNewTimeSpanBlock, 2);
                                break;
                            default:
                                objNewTimeSpanBlock.Background = GreenColorTimeSpan.Background;
                                Panel.SetZIndex(objNewTimeSpanBlock, 1);
                                break;
                        }
                        // The block is on the canvas before its position is set; the attached
                        // Canvas values take effect whenever they are assigned.
                        TimeSpanList.Children.Add(objNewTimeSpanBlock);
                        Canvas.SetLeft(objNewTimeSpanBlock, nNewLeft);
                        Canvas.SetRight(objNewTimeSpanBlock, nNewRight);
                        objNewTimeSpanBlock.Width = nNewWidth;
                        // The unclamped times are kept so TransformHourMode can recompute the
                        // block for a different window.
                        objNewTextBlock._objBeginTime = objBeginTime;
                        objNewTextBlock._objEndTime = objEndTime;
                        objNewTextBlock._objTextBlock = objNewTimeSpanBlock;
                        // A span whose begin time is already a key is stored under the next free
                        // key, found by adding one minute at a time, because Dictionary.Add throws
                        // on a duplicate key.
                        if (_dicRecordTimeSpanList.ContainsKey(objBeginTime))
                        {
                            //实际过程中可能会出现这个集合中有重复的key，导致程序报异常，这里直接把时间往后推一分钟
                            DateTime objShiftedTime = objBeginTime.AddMinutes(1);
                            // Example: keys 08:00 and 08:01 already exist and a new span begins at
                            // 08:00, so it is stored under 08:02; its stored begin time stays
                            // 08:00, only the key moves.
                            while (_dicRecordTimeSpanList.ContainsKey(objShiftedTime))
                            {
                                objShiftedTime = objShiftedTime.AddMinutes(1);
                            }
                            _dicRecordTimeSpanList.Add(objShiftedTime, objNewTextBlock);
                        }
                        else
                        {
                            _dicRecordTimeSpanList.Add(objBeginTime, objNewTextBlock);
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
        }

        /// <summary>
        /// Resets the count to 0, shows the new owner name and drops every block and its dictionary
        /// entry in one dispatcher call, so the canvas and the dictionary stay in step.
        /// </summary>
        private void ClearTimeSliderList(string sOwnerName)
        {
            this.Dispatcher.Invoke(() =>
            {
                try
                {
                    TimeSpanListNumText.Text = 0.ToString();
                    TimeSliderName.Text = sOwnerName;
                    TimeSpanList.Children.Clear();
                    _dicRecordTimeSpanList.Clear();
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ref ex, true);
                }
            });
        }

        /// <summary>
        /// Moves the existing blocks to a new hour window instead of rebuilding them; nothing
        /// happens when no blocks are recorded. The window comes from GetTimeContainerRelated for
        /// nToHourMode and nCurrentBlock and is rebuilt as nBeginHour:00:00 to nEndHour:59:59 on
        /// objBeginTime's date.
        /// </summary>
        public void TransformHourMode(DateTime objBeginTime, HourSelectionMode nToHourMode, Int32 nCurrentBlock)
        {
            try
            {
                if (_dicRecordTimeSpanList == null)
                {
                    return;
                }
                if (_dicRecordTimeSpanList.Count <= 0)
                {
                    return;
                }
                TimeContainerInfos objNewContainer = new TimeContainerInfos();
                DialogHelperEx.GetTimeContainerRelated(objBeginTime, nToHourMode, nCurrentBlock, ref objNewContainer);
                // Only the year, month and day of the incoming time are kept; the hour comes from
                // the container.
                objBeginTime = new DateTime(objBeginTime.Year, objBeginTime.Month, objBeginTime.Day, objNewContainer.nBeginHour, 0, 0);
                DateTime objEndTime = new DateTime(objBeginTime.Year, objBeginTime.Month, objBeginTime.Day, objNewContainer.nEndHour, 59, 59);
                // Exclusive hour bound: for a window ending at hour 11 it is 12, so a block
                // beginning at 11:40 is kept and one beginning at 12:00 is hidden.
                Int32 nEndTimeHour = objNewContainer.nEndHour + 1;
                Int64 nBeginTimeSecs = 0L, nEndTimeSecs = 0L, nTwoTimeSecs = 0L;
                double nNewLeft = 0, nNewRight = 0, nNewWidth = 0;
                // Sampled once, so every block in this pass scales to the same width.
                double nControlerWidthValue = TimeSpanList.ActualWidth;
                this.Dispatcher.Invoke(() =>
                {
                    // A block is hidden and skipped when it begins on another day, when it both
                    // begins and ends before the window on the same day, or when it begins at or
                    // after nEndTimeHour; any other block is shown and resized. The try inside the
                    // loop lets the other blocks be handled when one throws.
                    foreach (KeyValuePair<DateTime, TimeTextBlock> kvp in _dicRecordTimeSpanList)
                    {
                        try
                        {
                            // Compares only the day of the month, not the month or year.
                            if (kvp.Value._objBeginTime.Day != objBeginTime.Day)
                            {
                                DialogHelper.RefreshUIVisibility(kvp.Value._objTextBlock, false, false, 0.4);
                                continue;
                            }
                            //跨天
                            if (kvp.Value._objBeginTime.Hour < objNewContainer.nBeginHour && kvp.Value._objEndTime.Day == objBeginTime.Day && kvp.Value._objEndTime.Hour < objNewContainer.nBeginHour)
                            {
                                DialogHelper.RefreshUIVisibility(kvp.Value._objTextBlock, false, false, 0.4);
                                continue;
                            }
                            if (kvp.Value._objBeginTime.Hour >= nEndTimeHour)
                            {
                                DialogHelper.RefreshUIVisibility(kvp.Value._objTextBlock, false, false, 0.4);
                                continue;
                            }
                            DateTime objRecordBeginTime = kvp.Value._objBeginTime;
                            DateTime objRecordEndTime = kvp.Value._objEndTime;
                            DialogHelper.RefreshUIVisibility(kvp.Value._objTextBlock, true, false, 0.4);
                            //跨天
                            if (objRecordBeginTime.Hour < objBeginTime.Hour)
                            {
                                // A block that starts before the window is clipped to the window
                                // start, so its left becomes 0; e.g. 07:30–09:00 in a window from
                                // 08:00 is drawn from 08:00.
                                objRecordBeginTime = objBeginTime;
                            }
                            if (objRecordEndTime.Hour > nEndTimeHour)
                            {
                                // The end is clipped only when its hour is above nEndTimeHour; an
                                // end hour equal to it is kept, and the width cap below limits how
                                // far the block reaches.
                                objRecordEndTime = objEndTime;
                            }
                            TimeHelper.GetTwoTimeSeconds(ref objRecordBeginTime, ref objRecordEndTime, ref nBeginTimeSecs, ref nEndTimeSecs, ref nTwoTimeSecs);
                            // Same proportion as CreateOneTimeSpan, against the new container;
                            // e.g. a container from 08:00 with 14400 total seconds and a width of
                            // 720 gives 09:00–09:30 a left of 3600*720/14400 = 180 and a width of
                            // 1800*720/14400 = 90.
                            nNewLeft = (nBeginTimeSecs - objNewContainer.nBeginTimeSecs) * nControlerWidthValue / objNewContainer.nTotalTimeSecs;
                            nNewWidth = nTwoTimeSecs * nControlerWidthValue / objNewContainer.nTotalTimeSecs;
                            //当前录像时长大于或等于1个小时，记如果当前秒数刚好比1个小时多几秒，此时时段半路断掉，需要自动将宽度设置为控件宽度 -- 20221205
                            if (nNewWidth >= nControlerWidthValue)
                            {
                                // A span as long as the window or longer fills exactly the canvas
                                // width.
                                nNewWidth = nControlerWidthValue;
                            }
                            nNewRight = nNewLeft + nNewWidth;
                            if (nNewRight < 0)
                            {
                                // The right value is never negative, even for a block whose left
                                // lies before the canvas.
                                nNewRight = 0;
                            }
                            // The block is reused, so its brush, ZIndex and dictionary key stay as
                            // CreateOneTimeSpan set them.
                            Canvas.SetLeft(kvp.Value._objTextBlock, nNewLeft);
                            Canvas.SetRight(kvp.Value._objTextBlock, nNewRight);
                            kvp.Value._objTextBlock.Width = nNewWidth;
                        }
                        catch (Exception ex)
                        {
                            ExceptionHelper.ExceptionParser(false, ref ex, true);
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
        /// Entry point for one day of data. The canvas is cleared only when device keys are given,
        /// and the method returns right after clearing when there are no records, so alarm logs are
        /// drawn only together with records. Records are drawn first and alarm logs after them.
        /// </summary>
        internal void GenerateTimeSpan(DateTime objBeginTime, ref DeviceViewKeys objDevViewKeys, ref SortedList<DateTime, DevPlaybackInfos> listRecordInfos, ref SortedList<DateTime, DateTime> listAlarmLogs)
        {
            try
            {
                if (objDevViewKeys != null)
                {
                    ClearTimeSliderList(objDevViewKeys._sDevShowName);
                }
                if ((listRecordInfos == null) || (listRecordInfos.Count <= 0))
                {
                    return;
                }
                GenerateRecordTimeSpan(objBeginTime, ref objDevViewKeys, ref listRecordInfos);
                GenerateAlarmLogsTimeSpan(objBeginTime, ref objDevViewKeys, ref listAlarmLogs);
                // The count shown is the number of recording entries; alarm log spans are not
                // counted.
                Int32 nTimeSpanListCount = listRecordInfos.Count;
                this.Dispatcher.Invoke(() =>
                {
                    TimeSpanListNumText.Text = nTimeSpanListCount.ToString();
                });
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// Each alarm log key is a start and its value an end; the start is raised to objBeginTime
        /// and the end lowered to the last second of that day. Every log uses ManualTimeColor.
        /// Example: with objBeginTime at midnight of day D, a log from D-1 23:50 to D 00:10 is
        /// drawn from 00:00 to 00:10.
        /// </summary>
        private void GenerateAlarmLogsTimeSpan(DateTime objBeginTime, ref DeviceViewKeys objDevViewKeys, ref SortedList<DateTime, DateTime> listAlarmLogs)
        {
            try
            {
                if (listAlarmLogs == null)
                {
                    return;
                }
                // With objBeginTime at midnight this is 23:59:59 of the same day.
                DateTime objDayEndTime = objBeginTime.AddDays(1).AddSeconds(-1);
                TimeSliderColorStyle objTimeSliderColorStyle = TimeSliderColorStyle.ManualTimeColor;
                foreach (KeyValuePair<DateTime, DateTime> kvp in listAlarmLogs)
                {
                    try
                    {
                        // The initial DateTime.Now is replaced in both branches below.
                        DateTime objStartTime = DateTime.Now;
                        if (objBeginTime.CompareTo(kvp.Key) > 0)
                        {
                            objStartTime = objBeginTime;
                        }
                        else
                        {
                            objStartTime = kvp.Key;
                        }
                        DateTime objEndTime = kvp.Value;
                        if (objDayEndTime.CompareTo(objEndTime) < 0)
                        {
                            objEndTime = objDayEndTime;
                        }
                        CreateOneTimeSpan(objStartTime, objEndTime, objDevViewKeys._sDevShowName, objTimeSliderColorStyle);
                    }
                    catch (Exception ex)
                    {
                        ExceptionHelper.ExceptionParser(false, ref ex, true);
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// Records are keyed by their start, and each value carries its end; both are clamped to
        /// the day the same way as alarm logs. Each entry gets its own style, so the value set here
        /// before the loop is always replaced.
        /// </summary>
        private void GenerateRecordTimeSpan(DateTime objBeginTime, ref DeviceViewKeys objDevViewKeys, ref SortedList<DateTime, DevPlaybackInfos> listRecordInfos)
        {
            try
            {
                if (listRecordInfos == null)
                {
                    return;
                }
                DateTime objDayEndTime = objBeginTime.AddDays(1).AddSeconds(-1); //注意本需求中只按照某1天的录像进行搜索,所以这里算出当天结束的时间
                TimeSliderColorStyle objTimeSliderColorStyle = TimeSliderColorStyle.ScheduleTimeColor;
                foreach (KeyValuePair<DateTime, DevPlaybackInfos> kvp in listRecordInfos)
                {
                    try
                    {
                        //0.预处理 - 获取当前录像类型
                        if (kvp.Value._nPlaybackPathType == PlaybackPathType.CloudPath)
                        {
                            // Cloud records map the SDK record type as an int: 24H and timer share
                            // the normal style, human and face alarms share the human style, and
                            // unknown types take the other style.
                            switch (kvp.Value._nSDKRecordType)
                            {
                                case (int)CloudRecordTypeInVMS.CloudVideoType24H:
                                case (int)CloudRecordTypeInVMS.CloudVideoTypeTimer:
                                    objTimeSliderColorStyle = TimeSliderColorStyle.CloudNormalTimeColor;
                                    break;
                                case (int)CloudRecordTypeInVMS.MotionAlarm:
                                    objTimeSliderColorStyle = TimeSliderColorStyle.CloudMotionTimeColor;
                                    break;
                                case (int)CloudRecordTypeInVMS.SoundAlarm:
                                    objTimeSliderColorStyle = TimeSliderColorStyle.CloudSoundTimeColor;
                                    break;
                                case (int)CloudRecordTypeInVMS.HumanAlarm:
                                case (int)CloudRecordTypeInVMS.SmartAIFaceAlarm:
                                    objTimeSliderColorStyle = TimeSliderColorStyle.CloudHumanTimeColor;
                                    break;
                                default:
                                    objTimeSliderColorStyle = TimeSliderColorStyle.CloudOtherTimeColor;
                                    break;
                            }
                        }
                        else
                        {
                            // Other paths use the VMS record type; motion detection and unknown
                            // types take AlarmTimeColor, which has no case in CreateOneTimeSpan
                            // and so gets its default brush.
                            switch (kvp.Value._nVMSRecordType)
                            {
                                case RecordType.AlarmRecord:
                                    objTimeSliderColorStyle = TimeSliderColorStyle.ManualTimeColor;
                                    break;
                                case RecordType.ScheduleRecord:
                                    objTimeSliderColorStyle = TimeSliderColorStyle.ScheduleTimeColor;
                                    break;
                                case RecordType.MotionDetectionRecord:
                                default:
                                    objTimeSliderColorStyle = TimeSliderColorStyle.AlarmTimeColor;
                                    break;
                            }
                        }
                        //1.控件处理
                        DateTime objStartTime = DateTime.Now;
                        if (objBeginTime.CompareTo(kvp.Key) > 0)
                        {
                            objStartTime = objBeginTime;
                        }
                        else
                        {
                            objStartTime = kvp.Key;
                        }
                        DateTime objEndTime = DateTime.Now;
                        // Ends past the last second of the day are cut to it; earlier ends are
                        // kept.
                        objEndTime = (objDayEndTime.CompareTo(kvp.Value._objEndTime) < 0) ? objDayEndTime : kvp.Value._objEndTime;
                        // Each call does its own Dispatcher.Invoke, so a list of n records makes n
                        // separate trips to the UI thread.
                        CreateOneTimeSpan(objStartTime, objEndTime, objDevViewKeys._sDevShowName, objTimeSliderColorStyle);
                    }
                    catch (Exception ex)
                    {
                        ExceptionHelper.ExceptionParser(false, ref ex, true);
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }
        #endregion 实现时间滑杆上的时间段
    }
}
