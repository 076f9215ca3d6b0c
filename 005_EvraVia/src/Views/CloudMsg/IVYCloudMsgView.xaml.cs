using IVYAppSkin.Controls.Button;
using CynoNia.Defines;
using CynoNia.Defines.CloudDefines;
using CynoNia.Model;
using CynoNia.Model.Log;
using CynoNia.Model.TaskDispatcher;
using CynoNia.Model.WinApi;
using CynoNia.Model.Wins;
using EvraVia.Model;
using EvraVia.Model.VMSHelper;
using EvraVia.Model.WebJobs;
using EvraVia.Views.DIYViews.Calendar;
using EvraVia.Views.MainWindowSplitDesign;
using EvraVia.ViewsModule;
using EvraVia.ViewsModule.CloudMsgModle;
using EvraVia.ViewsModule.DataBaseModule;
using EvraVia.ViewsModule.WebModule;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Threading;

namespace EvraVia.Views.CloudMsg
{
    public partial class IVYCloudMsgView : System.Windows.Controls.UserControl
    {
        private const int _nOncePageMaxNums = 200;
        private const int _nMsgMaxQueryNums = 10000;
        private bool _bHasLoadMsgOnce;
        private bool _bIsLoaded;
        private bool _bIsViewNewlyPopup;
        private bool _bIsQueryingCloudMsg;
        private bool _bHasInitMsgDataView;
        private bool _bIsShowMsgFilter;
        private bool _bIsNewGenerateUITask;
        private bool _bHasChgFilter;
        private Mutex _objInvokeMutex;
        private Mutex _objLockMsgMutex;
        private object _objMsgLoadPositionLocker;
        private int _nCurrentMsgIndex;
        private int _nMsgUILoadPosition;
        private CloudMsgTypeInVMS _nMsgTypeToShow;
        private GridLength _objDeleteFilterGridLen;
        private GridLength _objMsgFilterGridLen;
        private GridLength _objSelectAllFilterGridLen;
        private CloudMsgUIModule _objCloudMsgUIModule;
        private IVYCalendarView _objCalendarWnd;
        private Semaphore _objGenerateMsgToUISemaphore;
        private CloudMsgTypeToString _objMsgTypeAllToString;
        private CloudMsgTypeToString _objMsgTypeMotionToString;
        private CloudMsgTypeToString _objMsgTypeHumanToString;
        private CloudMsgTypeToString _objMsgTypeSmartHumanToString;
        private CloudMsgTypeToString _objMsgTypeSoundToString;
        private CloudMsgTypeToString _objMsgTypeVideoCallToString;
        private CloudMsgTypeToString _objMsgTypeVideoMsgToString;
        private CloudMsgTypeToString _objMsgTypeDevFaceToString;
        private CloudMsgTypeToString _objMsgTypeIOToString;
        private CloudMsgTypeToString _objMsgTypeInterConnectToString;
        private CloudMsgTypeToString _objMsgTypeDevPetToString;
        private CloudMsgTypeToString _objMsgTypeTemperatureToString;
        private CloudMsgTypeToString _objMsgTypeHumidityToString;
        private CloudMsgTypeToString _objMsgTypeLowBatteryToString;
        private CloudMsgTypeToString _objMsgTypeAIPushToString;
        private CloudMsgTypeToString _objMsgTypeOtherToString;
        private CloudMsgTypeToString _objMsgTypeSmartAIFaceToString;
        private CloudMsgTypeToString _objMsgTypeSmartVehicleToString;
        private CloudMsgTypeToString _objMsgTypeSmartPackageToString;
        private CloudMsgTypeToString _objMsgTypeSmartAnimalToString;
        private System.Collections.ObjectModel.ObservableCollection<DevMacToName> _listDevsOnShown;
        private System.Collections.ObjectModel.ObservableCollection<CloudMsgTypeToString> _listCloudMsgTypesStringOnShow;
        private ConcurrentDictionary<CloudMsgTypeInVMS, bool> _dicCloudMsgTypesOnLastShow;
        private ConcurrentDictionary<string, string> _dicUpperMacToAccountRelatedDevName;
        private ConcurrentDictionary<string, List<long>> _dicUpperMacToMsgId;
        private ConcurrentDictionary<CloudMsgTypeInVMS, List<long>> _dicAllTypeToMsgId;
        private ConcurrentDictionary<DateTime, List<long>> _dicDateToMsgId;
        private ConcurrentQueue<string> _queuePushCloudMsgs;
        private LocalLanguage _nLocalLanguage;
        private DateTime _objTimeFilterForShow;
        private DateTime _objLatestMsgDate;
        private DateTime _objRefreshMsgNumsInternalByPusher;
        private string _sUpperMacOfSelectedDev;
        private string _sLastLoginedAccount;

        public static ConcurrentDictionary<long, CloudMessageInfos> _dicMsgIdToCloudMessageInfos = null;
        public static SortedDictionary<long, VMSDatabase.Model.Database.CloudMsgInfoInDb> _dicAllMsgIdToInfos = null;
        private static int _nOnePageMaxNums = 30;

        // Layout
        internal Grid CloudMsgUI;
        internal System.Windows.Shapes.Line UIForDispatchItem;
        internal ToggleButton FilterMsgBtn;
        internal ToggleButton DeleteMsgBtn;
        internal StackPanel NoLoginOrMsgEmptyNoticeGrid;
        internal Button CloudLoginBtn;
        internal RowDefinition MsgFilterGrid;
        internal RowDefinition SelectAllGrid;
        internal RowDefinition DeleteFilterGrid;
        internal ComboBox DeviceComboBox;
        internal ComboBox MsgTypeComboBox;
        internal TextBox CalendarTextBox;
        internal Popup CalendarPopupGrid;
        internal Grid CalendarGrid;
        internal CheckBox SelectAllMsgBtn;
        internal ScrollViewer IVYCloudMsgScroller;
        internal Grid IVYCloudMsgGrid;
        internal IVYSysNormalBtn GotoPrePageBtn;
        internal IVYSysNormalBtn GotoNextPageBtn;
        internal TextBox GoToPageNumber;
        internal StackPanel CloudMsgDeleteCtrlGrid;

        // Init
        public IVYCloudMsgView()
        {
            _nLocalLanguage = LocalLanguage.Language_En;
            _objTimeFilterForShow = DateTime.Now.Date;
            _objLatestMsgDate = DateTime.Now.Date;
            _objRefreshMsgNumsInternalByPusher = DateTime.MinValue;
            _sUpperMacOfSelectedDev = string.Empty;
            _sLastLoginedAccount = string.Empty;

            try
            {
                this.InitializeComponent();

                _objIVYCloudMsgView = this;

                this.InitMembers();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        private void InitializeComponent()
        {
            this.Loaded += this.HandleLoaded;

            this.CloudMsgUI = new Grid();
            this.CloudMsgUI.IsVisibleChanged += this.HandlePopupMsgView;
            this.CloudMsgUI.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });
            this.MsgFilterGrid = new RowDefinition() { Height = new GridLength(40) };
            this.CloudMsgUI.RowDefinitions.Add(this.MsgFilterGrid);
            this.SelectAllGrid = new RowDefinition() { Height = new GridLength(32) };
            this.CloudMsgUI.RowDefinitions.Add(this.SelectAllGrid);
            this.CloudMsgUI.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Star) });
            this.CloudMsgUI.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });
            this.DeleteFilterGrid = new RowDefinition() { Height = new GridLength(40) };
            this.CloudMsgUI.RowDefinitions.Add(this.DeleteFilterGrid);
            this.Content = this.CloudMsgUI;

            this.UIForDispatchItem = new System.Windows.Shapes.Line() { Visibility = Visibility.Collapsed };
            this.CloudMsgUI.Children.Add(this.UIForDispatchItem);

            // Tool bar
            StackPanel objToolBar = new StackPanel() { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
            Button objReadAllBtn = new Button() { Content = "Read all", Margin = new Thickness(4) };
            objReadAllBtn.Click += this.HandleReadAllMsg;
            objToolBar.Children.Add(objReadAllBtn);
            this.FilterMsgBtn = new ToggleButton() { Content = "Filter", Margin = new Thickness(4) };
            this.FilterMsgBtn.Click += this.HandleFliterMsg;
            objToolBar.Children.Add(this.FilterMsgBtn);
            this.DeleteMsgBtn = new ToggleButton() { Content = "Delete", Margin = new Thickness(4) };
            this.DeleteMsgBtn.Click += this.HandleShowDeleteUI;
            objToolBar.Children.Add(this.DeleteMsgBtn);
            Grid.SetRow(objToolBar, 0);
            this.CloudMsgUI.Children.Add(objToolBar);

            // Filter
            StackPanel objFilterPanel = new StackPanel() { Orientation = Orientation.Horizontal };
            this.DeviceComboBox = new ComboBox() { MinWidth = 120, Margin = new Thickness(4) };
            this.DeviceComboBox.DropDownClosed += this.HandleShowMsgOfSelectedDev;
            objFilterPanel.Children.Add(this.DeviceComboBox);
            this.MsgTypeComboBox = new ComboBox() { MinWidth = 120, Margin = new Thickness(4) };
            this.MsgTypeComboBox.DropDownClosed += this.HandleShowMsgOfSelectedType;
            objFilterPanel.Children.Add(this.MsgTypeComboBox);
            this.CalendarTextBox = new TextBox() { MinWidth = 100, Margin = new Thickness(4), IsReadOnly = true };
            this.CalendarTextBox.PreviewMouseLeftButtonUp += this.HandlePopupCalendarDateUI;
            objFilterPanel.Children.Add(this.CalendarTextBox);
            this.CalendarGrid = new Grid();
            this.CalendarPopupGrid = new Popup()
            {
                PlacementTarget = this.CalendarTextBox,
                Placement = PlacementMode.Bottom,
                StaysOpen = false,
                Child = this.CalendarGrid
            };
            objFilterPanel.Children.Add(this.CalendarPopupGrid);
            Grid.SetRow(objFilterPanel, 1);
            this.CloudMsgUI.Children.Add(objFilterPanel);

            // Select all
            this.SelectAllMsgBtn = new CheckBox() { Content = "Select all", Margin = new Thickness(4), VerticalAlignment = VerticalAlignment.Center };
            this.SelectAllMsgBtn.Click += this.HandleSelectAllMsg;
            Grid.SetRow(this.SelectAllMsgBtn, 2);
            this.CloudMsgUI.Children.Add(this.SelectAllMsgBtn);

            // Msg list
            this.IVYCloudMsgGrid = new Grid();
            this.IVYCloudMsgScroller = new ScrollViewer()
            {
                VerticalScrollBarVisibility = ScrollBarVisibility.Auto,
                Content = this.IVYCloudMsgGrid
            };
            this.IVYCloudMsgScroller.ScrollChanged += this.ScrollViewer_ScrollChanged;
            Grid.SetRow(this.IVYCloudMsgScroller, 3);
            this.CloudMsgUI.Children.Add(this.IVYCloudMsgScroller);

            this.NoLoginOrMsgEmptyNoticeGrid = new StackPanel() { HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Center };
            this.CloudLoginBtn = new Button() { Content = "Login", Margin = new Thickness(4) };
            this.CloudLoginBtn.Click += this.HandleLoginCloudAccount;
            this.NoLoginOrMsgEmptyNoticeGrid.Children.Add(this.CloudLoginBtn);
            Grid.SetRow(this.NoLoginOrMsgEmptyNoticeGrid, 3);
            this.CloudMsgUI.Children.Add(this.NoLoginOrMsgEmptyNoticeGrid);

            // Pages
            StackPanel objPagePanel = new StackPanel() { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Center };
            this.GotoPrePageBtn = new IVYSysNormalBtn() { Content = "<", Margin = new Thickness(4) };
            ((ButtonBase)this.GotoPrePageBtn).Click += this.HandleShowPrePageLog;
            objPagePanel.Children.Add(this.GotoPrePageBtn);
            this.GotoNextPageBtn = new IVYSysNormalBtn() { Content = ">", Margin = new Thickness(4) };
            ((ButtonBase)this.GotoNextPageBtn).Click += this.HandleShowNextPageLog;
            objPagePanel.Children.Add(this.GotoNextPageBtn);
            this.GoToPageNumber = new TextBox() { MinWidth = 40, Margin = new Thickness(4) };
            objPagePanel.Children.Add(this.GoToPageNumber);
            IVYSysNormalBtn objGoToPageBtn = new IVYSysNormalBtn() { Content = "Go", Margin = new Thickness(4) };
            ((ButtonBase)objGoToPageBtn).Click += this.HandleGoToPageLog;
            objPagePanel.Children.Add(objGoToPageBtn);
            Grid.SetRow(objPagePanel, 4);
            this.CloudMsgUI.Children.Add(objPagePanel);

            // Delete
            this.CloudMsgDeleteCtrlGrid = new StackPanel() { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
            Button objDeleteBtn = new Button() { Content = "Delete", Margin = new Thickness(4) };
            objDeleteBtn.Click += this.HandleDeleteSelectedMsg;
            this.CloudMsgDeleteCtrlGrid.Children.Add(objDeleteBtn);
            Button objCancelBtn = new Button() { Content = "Cancel", Margin = new Thickness(4) };
            objCancelBtn.Click += this.HandleCancelSelectMsg;
            this.CloudMsgDeleteCtrlGrid.Children.Add(objCancelBtn);
            Grid.SetRow(this.CloudMsgDeleteCtrlGrid, 5);
            this.CloudMsgUI.Children.Add(this.CloudMsgDeleteCtrlGrid);
        }

        private void HandleLoaded(object sender, RoutedEventArgs e)
        {
            try
            {
                if(_bIsLoaded)
                {
                    this.SetSearchFilterChangedFlag(false);

                    return;
                }

                if(!CloudMsgUIModule.CheckModuleCanProceed(out _objCloudMsgUIModule))
                {
                    return;
                }

                _objCloudMsgUIModule._IsExpanded = false;

                this.DataContext = _objCloudMsgUIModule;

                this.InitView();

                this.InitCalendarView();

                this.CalendarTextBox.Text = DateTime.Now.ToShortDateString();

                this.HandleDelOldestRichMediaDatas();

                _bIsLoaded = true;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        private void HandleDelOldestRichMediaDatas()
        {
            try
            {
                string sAllMsgMediaDataPath = CynoNia.Model.VMSHelper.VMSPathHelper._sTempPath;
                List<string> listDeletingPaths = new List<string>() { sAllMsgMediaDataPath };
                new AutoCleanupTask(true, string.Empty, ref listDeletingPaths);
            }
            catch(Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        private void InitMembers()
        {
            try
            {
                this.InitMsgTypeToStringItems();

                if(_objGenerateMsgToUISemaphore == null)
                {
                    _objGenerateMsgToUISemaphore = new Semaphore(0, 1);
                }

                if(_dicAllMsgIdToInfos == null)
                {
                    _dicAllMsgIdToInfos = new System.Collections.Generic.SortedDictionary<long, VMSDatabase.Model.Database.CloudMsgInfoInDb>();
                }

                if(_dicMsgIdToCloudMessageInfos == null)
                {
                    _dicMsgIdToCloudMessageInfos = new System.Collections.Concurrent.ConcurrentDictionary<long, CloudMessageInfos>();
                }

                if(_dicUpperMacToMsgId == null)
                {
                    _dicUpperMacToMsgId = new System.Collections.Concurrent.ConcurrentDictionary<string, System.Collections.Generic.List<long>>();
                }

                if(_dicAllTypeToMsgId == null)
                {
                    _dicAllTypeToMsgId = new System.Collections.Concurrent.ConcurrentDictionary<CloudMsgTypeInVMS, System.Collections.Generic.List<long>>();
                }

                if(_dicDateToMsgId == null)
                {
                    _dicDateToMsgId = new System.Collections.Concurrent.ConcurrentDictionary<DateTime, System.Collections.Generic.List<long>>();
                }

                if(_listCloudMsgTypesStringOnShow == null)
                {
                    _listCloudMsgTypesStringOnShow = new System.Collections.ObjectModel.ObservableCollection<CloudMsgTypeToString>();
                }

                if(_dicCloudMsgTypesOnLastShow == null)
                {
                    _dicCloudMsgTypesOnLastShow = new System.Collections.Concurrent.ConcurrentDictionary<CloudMsgTypeInVMS, bool>();
                }

                if(_listDevsOnShown == null)
                {
                    _listDevsOnShown = new System.Collections.ObjectModel.ObservableCollection<DevMacToName>();
                }

                LocalizationHelper.TranslateLanFileTypeToLanType(LocalConfigHelper._SavedLanguage, out _nLocalLanguage);

            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        private void ResetCloudMsgFilterInUI()
        {
            try
            {
                _dicCloudMsgTypesOnLastShow?.Clear();

                this.UIForDispatchItem.Dispatcher.BeginInvoke((Action)(() =>
                {
                    try
                    {
                        using (MutexHelper objMutex = new MutexHelper(ref _objLockMsgMutex))
                        {
                            if (!objMutex.WaitOne(5000))
                            {
                                return;
                            }

                            _listCloudMsgTypesStringOnShow?.Clear();

                            _listCloudMsgTypesStringOnShow.Add(_objMsgTypeAllToString);

                            this.MsgTypeComboBox.SelectedIndex = 0;
                        }
                    }
                    catch (Exception ex)
                    {
                        ExceptionHelper.ExceptionParser(false, ref ex);
                    }
                }));
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        private void InitMsgTypeToStringItems()
        {
            try
            {
                _objMsgTypeAllToString = new CloudMsgTypeToString()
                {
                    nType = CloudMsgTypeInVMS.AllAlarm,
                    sType = LanguageDefines._objCloudMsgTypeAll.ToString()
                };

                _objMsgTypeMotionToString = new CloudMsgTypeToString()
                {
                    nType = CloudMsgTypeInVMS.MotionAlarm,
                    sType = LanguageDefines._objCloudMsgTypeMotion.ToString()
                };

                _objMsgTypeHumanToString = new CloudMsgTypeToString()
                {
                    nType = CloudMsgTypeInVMS.HumanAlarm,
                    sType = LanguageDefines._objCloudMsgTypeHuman.ToString()
                };

                _objMsgTypeSmartHumanToString = new CloudMsgTypeToString()
                {
                    nType = CloudMsgTypeInVMS.SmartAIHumanAlarm,
                    sType = LanguageDefines._objCloudMsgTypeHuman.ToString()
                };

                _objMsgTypeSoundToString = new CloudMsgTypeToString()
                {
                    nType = CloudMsgTypeInVMS.SoundAlarm,
                    sType = LanguageDefines._objCloudMsgTypeSound.ToString()
                };

                _objMsgTypeSmartAIFaceToString = new CloudMsgTypeToString()
                {
                    nType = CloudMsgTypeInVMS.SmartAIFaceAlarm,
                    sType = LanguageDefines._objCloudMsgTypeFace.ToString()
                };

                _objMsgTypeVideoCallToString = new CloudMsgTypeToString()
                {
                    nType = CloudMsgTypeInVMS.VideoCallAlarm,
                    sType = LanguageDefines._objCloudMsgTypeVideoCall.ToString()
                };

                _objMsgTypeVideoMsgToString = new CloudMsgTypeToString()
                {
                    nType = CloudMsgTypeInVMS.VideoMsgAlarm,
                    sType = LanguageDefines._objCloudMsgTypeVideoMsg.ToString()
                };

                _objMsgTypeDevFaceToString = new CloudMsgTypeToString()
                {
                    nType = CloudMsgTypeInVMS.DevFaceAlarm,
                    sType = LanguageDefines._objCloudMsgTypeDevFace.ToString()
                };

                _objMsgTypeIOToString = new CloudMsgTypeToString()
                {
                    nType = CloudMsgTypeInVMS.IOAlarm,
                    sType = LanguageDefines._objCloudMsgTypeIO.ToString()
                };

                _objMsgTypeTemperatureToString = new CloudMsgTypeToString()
                {
                    nType = CloudMsgTypeInVMS.TemperatureAlarm,
                    sType = LanguageDefines._objCloudMsgTypeTemperature.ToString()
                };

                _objMsgTypeHumidityToString = new CloudMsgTypeToString()
                {
                    nType = CloudMsgTypeInVMS.HumidityAlarm,
                    sType = LanguageDefines._objCloudMsgTypeHumidity.ToString()
                };

                _objMsgTypeInterConnectToString = new CloudMsgTypeToString()
                {
                    nType = CloudMsgTypeInVMS.InterConnectionMsg,
                    sType = LanguageDefines._objCloudMsgTypeLinkage.ToString()
                };

                _objMsgTypeDevPetToString = new CloudMsgTypeToString()
                {
                    nType = CloudMsgTypeInVMS.DevPetAlarm,
                    sType = LanguageDefines._objPetDetection.ToString()
                };

                _objMsgTypeSmartAnimalToString = new CloudMsgTypeToString()
                {
                    nType = CloudMsgTypeInVMS.SmartAIAnimalAlarm,
                    sType = LanguageDefines._objCloudMsgTypeAnimal.ToString()
                };

                _objMsgTypeSmartVehicleToString = new CloudMsgTypeToString()
                {
                    nType = CloudMsgTypeInVMS.SmartAIVehicleAlarm,
                    sType = LanguageDefines._objCloudMsgTypeVehicle.ToString()
                };

                _objMsgTypeSmartPackageToString = new CloudMsgTypeToString()
                {
                    nType = CloudMsgTypeInVMS.SmartAIPackageAlarm,
                    sType = LanguageDefines._objCloudMsgTypePackage.ToString()
                };

                _objMsgTypeLowBatteryToString = new CloudMsgTypeToString()
                {
                    nType = CloudMsgTypeInVMS.BPIBatteryAlarm,
                    sType = LanguageDefines._objCloudMsgTypeLowBattery.ToString()
                };

                _objMsgTypeAIPushToString = new CloudMsgTypeToString()
                {
                    nType = CloudMsgTypeInVMS.AIPushMsgAlarm,
                    sType = LanguageDefines._objCloudMsgTypeAIPush.ToString()
                };

                _objMsgTypeOtherToString = new CloudMsgTypeToString()
                {
                    nType = CloudMsgTypeInVMS.OtherAlarm,
                    sType = LanguageDefines._objCloudMsgTypeOther.ToString()
                };
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        private void InitView()
        {
            try
            {
                _objDeleteFilterGridLen = DeleteFilterGrid.Height;
                DeleteFilterGrid.Height = new System.Windows.GridLength(0);
                DialogHelper.RefreshUIVisibility(this.CloudMsgDeleteCtrlGrid, false);

                _objMsgFilterGridLen = MsgFilterGrid.Height;
                MsgFilterGrid.Height = new System.Windows.GridLength(0);

                _objSelectAllFilterGridLen = SelectAllGrid.Height;
                SelectAllGrid.Height = new System.Windows.GridLength(0);

                _listDevsOnShown.Clear();
                DeviceComboBox.Items.Clear();
                DeviceComboBox.ItemsSource = _listDevsOnShown;
                DeviceComboBox.SelectedValuePath = "sMac";
                DeviceComboBox.DisplayMemberPath = "sName";
                DeviceComboBox.SelectedIndex = 0;

                MsgTypeComboBox.Items.Clear();
                MsgTypeComboBox.ItemsSource = _listCloudMsgTypesStringOnShow;
                MsgTypeComboBox.SelectedValuePath = "nType";
                MsgTypeComboBox.DisplayMemberPath = "sType";
                MsgTypeComboBox.SelectedIndex = 0;

                this.InitMsgViewDataUI();

                this.ResetCloudMsgFilterInUI();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        // Popup Calendar
        private void HandlePopupMsgView(object sender, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                if(!_bIsLoaded)
                {
                    return;
                }

                this.SetSearchFilterChangedFlag(false);
                if(!Model.Wins.DialogHelperEx.IsUIChgEnableAbilityToTrue(ref e))
                {
                    return;
                }

                MainWindowModule objMainModule = null;
                if(!MainWindowModule.CheckMainModuleCanProceed(out objMainModule))
                {
                    return;
                }
                this.ResetCalendarDate();
                this.HandleShowDeleteUI(false);
                this.HandleShowFilterUI(false);

                _sUpperMacOfSelectedDev = string.Empty;
                _nMsgTypeToShow = CloudMsgTypeInVMS.AllAlarm;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        // Calendar
        private void InitCalendarView()
        {
            try
            {
                if(_objCalendarWnd != null)
                {
                    return;
                }
                _objCalendarWnd = new IVYCalendarView();
                this.CalendarGrid.Children.Add(_objCalendarWnd);
                _objCalendarWnd.HandleNotifyClickedDay += new NotifyCalendarClickedDayEvent(this.HandleNotifyClickedDay);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        private void HandleNotifyClickedDay()
        {
            try
            {
                this.UIForDispatchItem.Dispatcher.BeginInvoke((Action)(() =>
                {
                    try
                    {
                        using (MutexHelper objMutex = new MutexHelper(ref _objLockMsgMutex))
                        {
                            if (!objMutex.WaitOne(5000))
                            {
                                return;
                            }
                            this.CalendarPopupGrid.IsOpen = false;
                            this.ShowMsgAtSelectedChgUI();
                        }
                    }
                    catch (Exception ex)
                    {
                        ExceptionHelper.ExceptionParser(false, ref ex);
                    }
                }));
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        private void HandlePopupCalendarDateUI(object sender, MouseButtonEventArgs e)
        {
            try
            {
                ConcurrentDictionary<DateTime, bool> dicMsgTimesHasMsg = new ConcurrentDictionary<DateTime, bool>();
                foreach (var objPair in _dicDateToMsgId)
                {
                    dicMsgTimesHasMsg.TryAdd(objPair.Key, true);
                }
                this._objCalendarWnd.SetDateToMsg(dicMsgTimesHasMsg);

                this.CalendarPopupGrid.IsOpen = true;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        public static void NotifyFilterChgByDevNameChged()
        {
            try
            {
                if(_objIVYCloudMsgView == null)
                {
                    return;
                }

                _objIVYCloudMsgView.SetSearchFilterChangedFlag();
            }
            catch(Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        // Calendar
        private void ResetCalendarDate()
        {
            try
            {
                CloudMsgUniqueModule.GetCloudMsgsLatestTime(out _objLatestMsgDate);

                if (_objTimeFilterForShow != _objLatestMsgDate)
                {
                    this.SetSearchFilterChangedFlag();

                    _objTimeFilterForShow = _objLatestMsgDate;
                }
                this.CalendarTextBox.Text = _objTimeFilterForShow.ToShortDateString();
                _objCalendarWnd.HandleSaveClickedDate(_objTimeFilterForShow);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }
        private void ReloadCalendarDateUI()
        {
            try
            {
                if (_objCalendarWnd == null)
                {
                    return;
                }

                DateTime objCalandarDate = _objCalendarWnd.GetCalandarDate();
                objCalandarDate = objCalandarDate.Date;
                if(_objTimeFilterForShow.Ticks != objCalandarDate.Ticks)
                {
                    this.SetSearchFilterChangedFlag();
                }

                _objTimeFilterForShow = objCalandarDate;
                this.CalendarTextBox.Text = _objTimeFilterForShow.ToShortDateString();

            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        // Read
        private void HandleReadAllMsg(object sender, RoutedEventArgs e)
        {
            try
            {
                CloudMsgUniqueModule.SetCloudMsgsReaded();

                foreach (var r in _dicAllMsgIdToInfos)
                {
                    r.Value.IsReaded = true;
                }

                foreach (var r in _dicMsgIdToCloudMessageInfos)
                {
                    if (r.Value == null)
                    {
                        continue;
                    }
                    if (r.Value._objIVYOneCloudMsgUI == null)
                    {
                        continue;
                    }
                    r.Value._objIVYOneCloudMsgUI.SetMsgReadedStatusOnly();
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            finally
            {
                try
                {
                    bool bIsCallWithCloudPushNotify = false;
                    List<VMSDatabase.Model.Database.CloudMsgInfoInDb> listMsg = null;
                    this.RefreshMsgReadedNums(bIsCallWithCloudPushNotify, ref listMsg);
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ref ex);
                }
            }
        }

        // Select all
        private void HandleSelectAllMsg(object sender, RoutedEventArgs e)
        {
            try
            {
                var isChecked = SelectAllMsgBtn.IsChecked;
                bool bIsSelected = isChecked.GetValueOrDefault();

                foreach (var r in _dicMsgIdToCloudMessageInfos)
                {
                    if(r.Value == null)
                    {
                        continue;
                    }
                    if (r.Value._objIVYOneCloudMsgUI == null)
                    {
                        continue;
                    }

                    r.Value._bIsSelected = bIsSelected;

                    r.Value._objIVYOneCloudMsgUI.SetSelectedUI(bIsSelected);
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        private void HandleDeleteSelectedMsg(object sender, RoutedEventArgs e)
        {
            try
            {
                if (_dicMsgIdToCloudMessageInfos == null)
                {
                    return;
                }

                if (_dicMsgIdToCloudMessageInfos.Count <= 0)
                {
                    return;
                }

                if (_dicAllMsgIdToInfos == null)
                {
                    return;
                }

                if (_dicAllMsgIdToInfos.Count <= 0)
                {
                    return;
                }

                VMSDatabase.Model.Database.CloudMsgInfoInDb objCloudMsgInfoInDb = null;
                System.Collections.Generic.List<VMSDatabase.Model.Database.CloudMsgInfoInDb> listCloudMsgToUpdated = new System.Collections.Generic.List<VMSDatabase.Model.Database.CloudMsgInfoInDb>();
                foreach (var objPair in _dicMsgIdToCloudMessageInfos)
                {
                    try
                    {
                        if (objPair.Value == null)
                        {
                            continue;
                        }
                        if (!_dicAllMsgIdToInfos.ContainsKey(objPair.Key))
                        {
                            continue;
                        }

                        if (!objPair.Value._bIsSelected)
                        {
                            continue;
                        }

                        objCloudMsgInfoInDb = _dicAllMsgIdToInfos[objPair.Key];
                        objCloudMsgInfoInDb.IsDeleted = true;

                        listCloudMsgToUpdated.Add(objCloudMsgInfoInDb);
                    }
                    catch (Exception ex)
                    {
                        ExceptionHelper.ExceptionParser(false, ref ex);
                    }
                }

                CloudMsgUniqueModule.StoreCloudMsgs(ref listCloudMsgToUpdated);

                this.SetSearchFilterChangedFlag();
                this.GenerateCloudMsgToUIListTask(true);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        private void HandleCancelSelectMsg(object sender, RoutedEventArgs e)
        {
            try
            {
                this.HandleShowDeleteUI(false);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        private void HandleShowDeleteUI(bool bIsShow)
        {
            try
            {
                if(bIsShow)
                {
                    this.SelectAllGrid.Height = _objSelectAllFilterGridLen;
                    this.DeleteFilterGrid.Height = _objDeleteFilterGridLen;
                }
                else
                {
                    this.SelectAllGrid.Height = new System.Windows.GridLength(0);
                    this.DeleteFilterGrid.Height = new System.Windows.GridLength(0);
                }

                DialogHelper.RefreshUIVisibility(this.CloudMsgDeleteCtrlGrid, bIsShow);

                foreach (var r in _dicMsgIdToCloudMessageInfos)
                {
                    if(r.Value == null)
                    {
                        continue;
                    }
                    if(r.Value._objIVYOneCloudMsgUI == null)
                    {
                        continue;
                    }
                    r.Value._objIVYOneCloudMsgUI.SetShowRemoveUI(bIsShow);

                    r.Value._bIsSelected = false;
                }

                if(!bIsShow)
                {
                    this.DeleteMsgBtn.IsChecked = false;
                    SelectAllMsgBtn.IsChecked = false;
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        private void HandleRefreshReadedNums()
        {
            try
            {
                bool bIsCallWithCloudPushNotify = false;
                List<VMSDatabase.Model.Database.CloudMsgInfoInDb> listMsg = null;
                this.RefreshMsgReadedNums(bIsCallWithCloudPushNotify, ref listMsg);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        private void QueryNewestAllMsgsIfIsNull(ref List<VMSDatabase.Model.Database.CloudMsgInfoInDb> listCloudMsgToShow)
        {
            try
            {
                if (listCloudMsgToShow == null)
                {
                    string sAccount;
                    listCloudMsgToShow = CloudMsgUniqueModule.QueryNewestCloudMsg(_nMsgMaxQueryNums, out sAccount);

                    if (!_sLastLoginedAccount.Equals(sAccount))
                    {
                        _sLastLoginedAccount = sAccount;

                        this.ResetCloudMsgListUI();
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }


        private static IVYCloudMsgView _objIVYCloudMsgView = null;
        private void RefreshMsgReadedNums(bool bCallFromCloudPushNotify, ref List<VMSDatabase.Model.Database.CloudMsgInfoInDb> listCloudMsgToShow)
        {
            bool bIsMainUIChanged = false;
            int nTotalUnreadMsgNums = 0;
            MainWindowModule objMainWindowModule = null;
            try
            {
                if (!MainWindowModule.CheckMainModuleCanProceed(out objMainWindowModule))
                {
                    return;
                }

                if (_dicUpperMacToAccountRelatedDevName == null)
                {
                    return;
                }

                if (_dicUpperMacToAccountRelatedDevName.Count <= 0)
                {
                    return;
                }

                if (bCallFromCloudPushNotify)
                {
                    if (DateTime.Now.CompareTo(_objRefreshMsgNumsInternalByPusher) <= 0)
                    {
                        return;
                    }

                    _objRefreshMsgNumsInternalByPusher = DateTime.Now.AddSeconds(1);
                }

                bIsMainUIChanged = true;
                this.QueryNewestAllMsgsIfIsNull(ref listCloudMsgToShow);

                if (listCloudMsgToShow == null)
                {
                    return;
                }

                if (listCloudMsgToShow.Count <= 0)
                {
                    return;
                }

                string sTempMac = string.Empty;
                foreach (VMSDatabase.Model.Database.CloudMsgInfoInDb objMsg in listCloudMsgToShow)
                {
                    try
                    {
                        string sMac = objMsg.DevMac;
                        if (StringHelper.IsEmpty(ref sMac))
                        {
                            continue;
                        }
                        sTempMac = objMsg.DevMac.ToUpper();
                        if (!_dicUpperMacToAccountRelatedDevName.ContainsKey(sTempMac))
                        {
                            continue;
                        }

                        if (!objMsg.IsReaded)
                        {
                            ++nTotalUnreadMsgNums;
                        }
                    }
                    catch(Exception ex)
                    {
                        ExceptionHelper.ExceptionParser(false, ref ex);
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            finally
            {
                try
                {
                    if (bIsMainUIChanged)
                    {
                        this.RefreshUnreadUIInMainBar(nTotalUnreadMsgNums, ref objMainWindowModule);
                    }
                }
                catch(Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ref ex);
                }
            }
        }

        private void HandleMsgSelectChg(long nMsgId, bool bIsChecked)
        {
            try
            {
                if (_dicMsgIdToCloudMessageInfos != null && _dicMsgIdToCloudMessageInfos.Count > 0 && _dicMsgIdToCloudMessageInfos.ContainsKey(nMsgId))
                {
                    _dicMsgIdToCloudMessageInfos[nMsgId]._bIsSelected = bIsChecked;
                }


                // refresh single unselect
                if (!bIsChecked)
                {
                    this.UIForDispatchItem.Dispatcher.BeginInvoke((Action)(() =>
                    {
                        try
                        {
                            SelectAllMsgBtn.IsChecked = false;
                        }
                        catch (Exception ex)
                        {
                            ExceptionHelper.ExceptionParser(false, ref ex);
                        }
                    }));

                    return;
                }

                foreach (var r in _dicMsgIdToCloudMessageInfos)
                {
                    if (r.Value == null)
                    {
                        return;
                    }
                    if(!r.Value._bIsSelected)
                    {
                        return;
                    }
                }

                this.UIForDispatchItem.Dispatcher.BeginInvoke((Action)(() =>
                {
                    try
                    {
                        SelectAllMsgBtn.IsChecked = true;
                    }
                    catch (Exception ex)
                    {
                        ExceptionHelper.ExceptionParser(false, ref ex);
                    }
                }));
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        private void HandleShowDeleteUI(object sender, RoutedEventArgs e)
        {
            try
            {
                var isChecked = this.DeleteMsgBtn.IsChecked;
                bool bIsShow = isChecked.GetValueOrDefault();
                this.HandleShowDeleteUI(bIsShow);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        public static int PushCloudMsg(string sCloudMsg)
        {
            try
            {
                if (_objIVYCloudMsgView == null)
                {
                    return 0;
                }

                _objIVYCloudMsgView.HandlePushCloudMsg(sCloudMsg);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }

            return 0;
        }

        public static void ShowCloudMsg()
        {
            try
            {
                if (_objIVYCloudMsgView == null)
                {
                    return;
                }

                _objIVYCloudMsgView.HandleShowCloudMsg();
            }
            catch(Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        public static void RefreshIfCloudLogined(bool bIsCloudLogined)
        {
            try
            {
                if (_objIVYCloudMsgView == null)
                {
                    return;
                }

                _objIVYCloudMsgView.HandleRefreshLoginedUI(bIsCloudLogined);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        private void HandleRefreshLoginedUI(bool bIsCloudLogined)
        {
            try
            {
                var bIsUICreated = !bIsCloudLogined;
                DialogHelper.RefreshUIVisibility(this.CloudLoginBtn, bIsUICreated);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        private void ClearMsgFilterInAnalysisAllMsg()
        {
            try
            {
                _dicAllTypeToMsgId?.Clear();
                _dicDateToMsgId?.Clear();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        private void AttachMsgTypeToMsgId(CloudMsgTypeInVMS nMsgType, long nMsgId)
        {
            try
            {
                if(!_dicAllTypeToMsgId.ContainsKey(nMsgType))
                {
                    _dicAllTypeToMsgId.TryAdd(nMsgType, new System.Collections.Generic.List<long>());
                }

                _dicAllTypeToMsgId[nMsgType].Add(nMsgId);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        private void ResetMsgInAnalysisAllMsgFail()
        {
            try
            {
                _dicUpperMacToMsgId.Clear();
                _dicAllMsgIdToInfos.Clear();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        private void AnalysisCloudMsgToDic(ref List<VMSDatabase.Model.Database.CloudMsgInfoInDb> listCloudMsgToShow, out bool bHasMsgOrDevChg)
        {
            bHasMsgOrDevChg = false;
            try
            {
                // 1.1.Prepare Data, 0.5.Must update all msg, cannot just update newly.as : scrolled downs load next 100, click code then lost
                this.ClearMsgFilterInAnalysisAllMsg();

                if (listCloudMsgToShow == null || listCloudMsgToShow.Count <= 0 || _dicUpperMacToAccountRelatedDevName == null || _dicUpperMacToAccountRelatedDevName.Count <= 0)
                {
                    bHasMsgOrDevChg = true;

                    this.ResetMsgInAnalysisAllMsgFail();

                    return;
                }

                long nMsgId = 0;
                string sMsgInDatabaseTitle = string.Empty;
                CloudMsgTypeInVMS nLastMsgType = CloudMsgTypeInVMS.OtherAlarm;

                Dictionary<long, bool> dicTempMsgIds = new Dictionary<long, bool>();

                string sTempMac = string.Empty;
                foreach (VMSDatabase.Model.Database.CloudMsgInfoInDb objCloudMsgInfoInDb in listCloudMsgToShow)
                {
                    try
                    {
                        nMsgId = Convert.ToInt64(objCloudMsgInfoInDb.MsgId);
                        dicTempMsgIds.Add(nMsgId, true);

                        string sMac = objCloudMsgInfoInDb.DevMac;
                        if (StringHelper.IsEmpty(ref sMac))
                        {
                            continue;
                        }

                        sTempMac = objCloudMsgInfoInDb.DevMac.ToUpper();
                        if (!_dicUpperMacToAccountRelatedDevName.ContainsKey(sTempMac))
                        {
                            if (_dicUpperMacToMsgId.ContainsKey(sTempMac))
                            {
                                bHasMsgOrDevChg = true;

                                foreach (long nItem in _dicUpperMacToMsgId[sTempMac])
                                {
                                    if (_dicAllMsgIdToInfos.ContainsKey(nItem))
                                    {
                                        _dicAllMsgIdToInfos.Remove(nItem);
                                    }
                                }

                                _dicUpperMacToMsgId.TryRemove(sTempMac, out _);
                            }

                            continue;
                        }

                        DateTime objTimeStamp = TimeHelper.Transform1970TicksFromUTC2CurrentTimeZoneUTCOffset((ulong)Convert.ToInt64(objCloudMsgInfoInDb.TimeStamp));
                        LogHelper.WriteDebugLog(0, LogWriteFilter._nCloudMsgDebugLog, string.Format("@@@@New Msg{0}, time{1}", nMsgId, objTimeStamp.ToString("yyyy-MM-dd__HH_mm_ss")));
                        objTimeStamp = objTimeStamp.Date;
                        if (!_dicDateToMsgId.ContainsKey(objTimeStamp))
                        {
                            _dicDateToMsgId.TryAdd(objTimeStamp, new System.Collections.Generic.List<long>());
                        }
                        _dicDateToMsgId[objTimeStamp].Add(nMsgId);


                        int nMsgType = objCloudMsgInfoInDb.MsgType;

                        sMsgInDatabaseTitle = objCloudMsgInfoInDb.Title;

                        string sDescription;
                        nLastMsgType = CloudMsgUIModule.TranslateMsgToVMSType((CloudMsgType)nMsgType, sMsgInDatabaseTitle, out sDescription);

                        // if change, then update, upadted on last
                        this.AttachMsgTypeToMsgId(nLastMsgType, nMsgId);


                        if (_dicAllMsgIdToInfos.ContainsKey(nMsgId))
                        {
                            continue;
                        }

                        bHasMsgOrDevChg = true;
                        _dicAllMsgIdToInfos.Add(nMsgId, objCloudMsgInfoInDb);

                        if (!_dicUpperMacToMsgId.ContainsKey(sTempMac))
                        {
                            _dicUpperMacToMsgId.TryAdd(sTempMac, new System.Collections.Generic.List<long>());
                        }
                        _dicUpperMacToMsgId[sTempMac].Add(nMsgId);
                    }
                    catch (Exception ex)
                    {
                        ExceptionHelper.ExceptionParser(false, ref ex);
                    }
                }

                List<long> listRemovingMsgIds = new List<long>();
                foreach (var objMsgId in _dicAllMsgIdToInfos)
                {
                    try
                    {
                        if (dicTempMsgIds.ContainsKey(objMsgId.Key))
                        {
                            continue;
                        }

                        bHasMsgOrDevChg = true;
                        listRemovingMsgIds.Add(objMsgId.Key);
                    }
                    catch (Exception ex)
                    {
                        ExceptionHelper.ExceptionParser(false, ref ex);
                    }
                }

                foreach (long itemMsgId in listRemovingMsgIds)
                {
                    try
                    {
                        _dicAllMsgIdToInfos.Remove(itemMsgId);
                    }
                    catch (Exception ex)
                    {
                        ExceptionHelper.ExceptionParser(false, ref ex);
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }


        private void RefreshUnreadUIInMainBar(int nUnreadedNum, ref MainWindowModule objMainWindowModule)
        {
            try
            {
                if (objMainWindowModule == null)
                {
                    return;
                }

                nUnreadedNum = nUnreadedNum > 99 ? 99 : nUnreadedNum;
                objMainWindowModule._TotalUnreadMsgNum = nUnreadedNum.ToString();
                objMainWindowModule._IsShowUnreadMsg = nUnreadedNum == 0 ? false : true;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        private void RefreshFromDbToNewestUI(bool bIsCallByPopupAction, bool bCallFromCloudPushNotify)
        {
            List<VMSDatabase.Model.Database.CloudMsgInfoInDb> listCloudMsgToShow0 = null;
            try
            {
                // 2.analysis for show
                using (MutexHelper objMutex = new MutexHelper(ref _objLockMsgMutex))
                {
                    if (!objMutex.WaitOne(5000))
                    {
                        return;
                    }

                    _dicUpperMacToAccountRelatedDevName = VMSExpandBarView.GetAccountRelatedUpperMacToDevName();
                    this.QueryNewestAllMsgsIfIsNull(ref listCloudMsgToShow0);

                    bool bHasMsgOrDevChg;
                    this.AnalysisCloudMsgToDic(ref listCloudMsgToShow0, out bHasMsgOrDevChg);

                    if(_bIsViewNewlyPopup)
                    {
                        bHasMsgOrDevChg = true;
                        _bIsViewNewlyPopup = false;
                    }

                    this.RefreshMsgReadedNums(bCallFromCloudPushNotify, ref listCloudMsgToShow0);

                    if (_objCloudMsgUIModule == null || !_objCloudMsgUIModule._IsExpanded)
                    {
                        return;
                    }

                    // 3.判断变更:Notify: hisday current day msg -- rebuild
                    if (!bHasMsgOrDevChg && !_bHasChgFilter)
                    {
                        return;
                    }

                    this.GenerateCloudMsgToUIListTask(bHasMsgOrDevChg);
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        private void GenerateDevListUI()
        {
            try
            {
                _dicUpperMacToAccountRelatedDevName = VMSExpandBarView.GetAccountRelatedUpperMacToDevName();

                if (_listDevsOnShown == null)
                {
                    return;
                }

                this.UIForDispatchItem.Dispatcher.BeginInvoke((Action)(() =>
                {
                    try
                    {
                        using (MutexHelper objMutex = new MutexHelper(ref _objLockMsgMutex))
                        {
                            if (!objMutex.WaitOne(5000))
                            {
                                return;
                            }

                            int nCount = 0;
                            int nIndex = 0;

                            _listDevsOnShown.Clear();

                            _listDevsOnShown.Add(new DevMacToName()
                            {
                                sMac = LanguageDefines._objAllDev.ToString(),
                                sName = LanguageDefines._objAllDev.ToString()
                            });

                            if (_dicUpperMacToAccountRelatedDevName != null)
                            {
                                foreach (var v in _dicUpperMacToAccountRelatedDevName)
                                {
                                    if (v.Key == _sUpperMacOfSelectedDev)
                                    {
                                        nIndex = nCount + 1;
                                    }
                                    _listDevsOnShown.Add(new DevMacToName()
                                    {
                                        sMac = v.Key,
                                        sName = v.Value
                                    });

                                    ++nCount;
                                }
                            }

                            this.DeviceComboBox.SelectedIndex = nIndex;
                        }
                    }
                    catch (Exception ex)
                    {
                        ExceptionHelper.ExceptionParser(false, ref ex);
                    }
                }));
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        private void ResetCloudMsgListUI()
        {
            try
            {
                IVYOneCloudMsgUI.ResetQueueRichMediaLoadWorker();

                if (this.IVYCloudMsgGrid == null)
                {
                    return;
                }
                this.UIForDispatchItem.Dispatcher.BeginInvoke((Action)(() =>
                {
                    try
                    {
                        using (MutexHelper objMutex = new MutexHelper(ref _objLockMsgMutex))
                        {
                            if (!objMutex.WaitOne(5000))
                            {
                                return;
                            }

                            IVYCloudMsgGrid.Children.Clear();

                            SystemHelper.CallGCFunction();
                        }
                    }
                    catch (Exception ex)
                    {
                        ExceptionHelper.ExceptionParser(false, ref ex);
                    }
                }), System.Windows.Threading.DispatcherPriority.Normal, new object[] { });
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            finally
            {
                try
                {
                    _nCurrentMsgIndex = 0;
                    if (_dicMsgIdToCloudMessageInfos != null)
                    {
                        // 因为消息数据区器更新前，Msg组件内部数据未更新，不刷新会影响Msg显示UI顺序和数据不一致问题，故通知UI后续的丢弃数据，后续待消息数据更新后，Msg全量更新
                        foreach (var r in _dicMsgIdToCloudMessageInfos)
                        {
                            if (r.Value == null)
                            {
                                continue;
                            }

                            if (r.Value._objIVYOneCloudMsgUI == null)
                            {
                                continue;
                            }

                            r.Value._objIVYOneCloudMsgUI.SetRemoveFromCloudMsgViewFlag();
                        }

                        _dicMsgIdToCloudMessageInfos.Clear();
                    }
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ref ex);
                }
            }
        }

        private void DeleteOrAttachMsgTypeFilterInUI(CloudMsgTypeInVMS nMsgType, bool bIsDeleteNotAttach)
        {
            try
            {
                switch (nMsgType)
                {
                    case CloudMsgTypeInVMS.AllAlarm:
                        if (bIsDeleteNotAttach)
                        {
                            _listCloudMsgTypesStringOnShow.Remove(_objMsgTypeAllToString);
                        }
                        else
                        {
                            if (!_listCloudMsgTypesStringOnShow.Contains(_objMsgTypeAllToString))
                            {
                                _listCloudMsgTypesStringOnShow.Add(_objMsgTypeAllToString);
                            }
                        }
                        break;

                    case CloudMsgTypeInVMS.MotionAlarm:
                        if (bIsDeleteNotAttach)
                        {
                            _listCloudMsgTypesStringOnShow.Remove(_objMsgTypeMotionToString);
                        }
                        else
                        {
                            if (!_listCloudMsgTypesStringOnShow.Contains(_objMsgTypeMotionToString))
                            {
                                _listCloudMsgTypesStringOnShow.Add(_objMsgTypeMotionToString);
                            }
                        }
                        break;

                    case CloudMsgTypeInVMS.HumanAlarm:
                    case CloudMsgTypeInVMS.SmartAIHumanAlarm:
                        if (bIsDeleteNotAttach)
                        {
                            _listCloudMsgTypesStringOnShow.Remove(_objMsgTypeSmartHumanToString);
                        }
                        else
                        {
                            if (!_listCloudMsgTypesStringOnShow.Contains(_objMsgTypeSmartHumanToString))
                            {
                                _listCloudMsgTypesStringOnShow.Add(_objMsgTypeSmartHumanToString);
                            }
                        }
                        break;

                    case CloudMsgTypeInVMS.SoundAlarm:
                        if (bIsDeleteNotAttach)
                        {
                            _listCloudMsgTypesStringOnShow.Remove(_objMsgTypeSoundToString);
                        }
                        else
                        {
                            if (!_listCloudMsgTypesStringOnShow.Contains(_objMsgTypeSoundToString))
                            {
                                _listCloudMsgTypesStringOnShow.Add(_objMsgTypeSoundToString);
                            }
                        }
                        break;

                    case CloudMsgTypeInVMS.DevFaceAlarm:
                    case CloudMsgTypeInVMS.SmartAIFaceAlarm:
                        if (bIsDeleteNotAttach)
                        {
                            _listCloudMsgTypesStringOnShow.Remove(_objMsgTypeSmartAIFaceToString);
                        }
                        else
                        {
                            if (!_listCloudMsgTypesStringOnShow.Contains(_objMsgTypeSmartAIFaceToString))
                            {
                                _listCloudMsgTypesStringOnShow.Add(_objMsgTypeSmartAIFaceToString);
                            }
                        }
                        break;

                    case CloudMsgTypeInVMS.VideoCallAlarm:
                        if (bIsDeleteNotAttach)
                        {
                            _listCloudMsgTypesStringOnShow.Remove(_objMsgTypeVideoCallToString);
                        }
                        else
                        {
                            if (!_listCloudMsgTypesStringOnShow.Contains(_objMsgTypeVideoCallToString))
                            {
                                _listCloudMsgTypesStringOnShow.Add(_objMsgTypeVideoCallToString);
                            }
                        }
                        break;

                    case CloudMsgTypeInVMS.VideoMsgAlarm:
                        if (bIsDeleteNotAttach)
                        {
                            _listCloudMsgTypesStringOnShow.Remove(_objMsgTypeVideoMsgToString);
                        }
                        else
                        {
                            if (!_listCloudMsgTypesStringOnShow.Contains(_objMsgTypeVideoMsgToString))
                            {
                                _listCloudMsgTypesStringOnShow.Add(_objMsgTypeVideoMsgToString);
                            }
                        }
                        break;

                    case CloudMsgTypeInVMS.IOAlarm:
                        if (bIsDeleteNotAttach)
                        {
                            _listCloudMsgTypesStringOnShow.Remove(_objMsgTypeIOToString);
                        }
                        else
                        {
                            if (!_listCloudMsgTypesStringOnShow.Contains(_objMsgTypeIOToString))
                            {
                                _listCloudMsgTypesStringOnShow.Add(_objMsgTypeIOToString);
                            }
                        }
                        break;

                    case CloudMsgTypeInVMS.TemperatureAlarm:
                        if (bIsDeleteNotAttach)
                        {
                            _listCloudMsgTypesStringOnShow.Remove(_objMsgTypeTemperatureToString);
                        }
                        else
                        {
                            if (!_listCloudMsgTypesStringOnShow.Contains(_objMsgTypeTemperatureToString))
                            {
                                _listCloudMsgTypesStringOnShow.Add(_objMsgTypeTemperatureToString);
                            }
                        }
                        break;

                    case CloudMsgTypeInVMS.HumidityAlarm:
                        if (bIsDeleteNotAttach)
                        {
                            _listCloudMsgTypesStringOnShow.Remove(_objMsgTypeHumidityToString);
                        }
                        else
                        {
                            if (!_listCloudMsgTypesStringOnShow.Contains(_objMsgTypeHumidityToString))
                            {
                                _listCloudMsgTypesStringOnShow.Add(_objMsgTypeHumidityToString);
                            }
                        }
                        break;

                    case CloudMsgTypeInVMS.InterConnectionMsg:
                        if (bIsDeleteNotAttach)
                        {
                            _listCloudMsgTypesStringOnShow.Remove(_objMsgTypeInterConnectToString);
                        }
                        else
                        {
                            if (!_listCloudMsgTypesStringOnShow.Contains(_objMsgTypeInterConnectToString))
                            {
                                _listCloudMsgTypesStringOnShow.Add(_objMsgTypeInterConnectToString);
                            }
                        }
                        break;

                        case CloudMsgTypeInVMS.DevPetAlarm:
                        if (bIsDeleteNotAttach)
                        {
                            _listCloudMsgTypesStringOnShow.Remove(_objMsgTypeDevPetToString);
                        }
                        else
                        {
                            if (!_listCloudMsgTypesStringOnShow.Contains(_objMsgTypeDevPetToString))
                            {
                                _listCloudMsgTypesStringOnShow.Add(_objMsgTypeDevPetToString);
                            }
                        }
                        break;

                    case CloudMsgTypeInVMS.SmartAIAnimalAlarm:
                        if (bIsDeleteNotAttach)
                        {
                            _listCloudMsgTypesStringOnShow.Remove(_objMsgTypeSmartAnimalToString);
                        }
                        else
                        {
                            if (!_listCloudMsgTypesStringOnShow.Contains(_objMsgTypeSmartAnimalToString))
                            {
                                _listCloudMsgTypesStringOnShow.Add(_objMsgTypeSmartAnimalToString);
                            }
                        }
                        break;

                    case CloudMsgTypeInVMS.SmartAIVehicleAlarm:
                        if (bIsDeleteNotAttach)
                        {
                            _listCloudMsgTypesStringOnShow.Remove(_objMsgTypeSmartVehicleToString);
                        }
                        else
                        {
                            if (!_listCloudMsgTypesStringOnShow.Contains(_objMsgTypeSmartVehicleToString))
                            {
                                _listCloudMsgTypesStringOnShow.Add(_objMsgTypeSmartVehicleToString);
                            }
                        }
                        break;

                    case CloudMsgTypeInVMS.SmartAIPackageAlarm:
                        if (bIsDeleteNotAttach)
                        {
                            _listCloudMsgTypesStringOnShow.Remove(_objMsgTypeSmartPackageToString);
                        }
                        else
                        {
                            if (!_listCloudMsgTypesStringOnShow.Contains(_objMsgTypeSmartPackageToString))
                            {
                                _listCloudMsgTypesStringOnShow.Add(_objMsgTypeSmartPackageToString);
                            }
                        }
                        break;
                        
                    case CloudMsgTypeInVMS.BPIBatteryAlarm:
                        if (bIsDeleteNotAttach)
                        {
                            _listCloudMsgTypesStringOnShow.Remove(_objMsgTypeLowBatteryToString);
                        }
                        else
                        {
                            if (!_listCloudMsgTypesStringOnShow.Contains(_objMsgTypeLowBatteryToString))
                            {
                                _listCloudMsgTypesStringOnShow.Add(_objMsgTypeLowBatteryToString);
                            }
                        }
                        break;
                        
                    case CloudMsgTypeInVMS.AIPushMsgAlarm:
                        if (bIsDeleteNotAttach)
                        {
                            _listCloudMsgTypesStringOnShow.Remove(_objMsgTypeAIPushToString);
                        }
                        else
                        {
                            if (!_listCloudMsgTypesStringOnShow.Contains(_objMsgTypeAIPushToString))
                            {
                                _listCloudMsgTypesStringOnShow.Add(_objMsgTypeAIPushToString);
                            }
                        }
                        break;

                    default:
                        if (bIsDeleteNotAttach)
                        {
                            _listCloudMsgTypesStringOnShow.Remove(_objMsgTypeOtherToString);
                        }
                        else
                        {
                            if (!_listCloudMsgTypesStringOnShow.Contains(_objMsgTypeOtherToString))
                            {
                                _listCloudMsgTypesStringOnShow.Add(_objMsgTypeOtherToString);
                            }
                        }
                        break;
                }
            }
            catch(Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        private void AttachMsgTypeFilterInUIEx(ref ConcurrentDictionary<CloudMsgTypeInVMS, bool> dicNowCloudMsgTypesOnShow)
        {
            try
            {
                foreach (var objPair in dicNowCloudMsgTypesOnShow)
                {
                    CloudMsgTypeInVMS nMsgType = objPair.Key;

                    this.DeleteOrAttachMsgTypeFilterInUI(nMsgType, false);
                }

                foreach (var objPair in this._dicCloudMsgTypesOnLastShow)
                {
                    CloudMsgTypeInVMS nMsgType = objPair.Key;

                    if(VMSCloudHelper.IsContainsSameCloudMsgType(nMsgType, ref dicNowCloudMsgTypesOnShow))
                    {
                        continue;
                    }

                    // remove
                    this.DeleteOrAttachMsgTypeFilterInUI(nMsgType, true);
                }



                this._dicCloudMsgTypesOnLastShow.Clear();
                // deep copy： previous&now
                foreach (var objPair in dicNowCloudMsgTypesOnShow)
                {
                    this._dicCloudMsgTypesOnLastShow.TryAdd(objPair.Key, true);
                }

            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        private void GenerateMsgToUI(ConcurrentDictionary<CloudMsgTypeInVMS, bool> dicNowCloudMsgTypesOnShow, SortedDictionary<long, VMSDatabase.Model.Database.CloudMsgInfoInDb> dicMsgForGenerateToUI)
        {
            try
            {
                _bHasLoadMsgOnce = true;

                if (dicMsgForGenerateToUI == null)
                {
                    return;
                }
                if (_dicUpperMacToAccountRelatedDevName == null)
                {
                    return;
                }

                this.UIForDispatchItem.Dispatcher.BeginInvoke((Action)(() =>
                {
                    this.AttachMsgTypeFilterInUIEx(ref dicNowCloudMsgTypesOnShow);
                }), DispatcherPriority.Background);


                _nMsgUILoadPosition = 0;
                int nRefreshTotalCount = 0;

                int nQueryCount = _dicAllMsgIdToInfos.Count;

                // should minis current row
                long nMsgIdMin = 0;
                foreach (var objPair in _dicMsgIdToCloudMessageInfos)
                {
                    if(nMsgIdMin == 0 || nMsgIdMin > objPair.Key)
                    {
                        nMsgIdMin = objPair.Key;
                    }
                }

                int nCount = 0;
                foreach (var dicItem in dicMsgForGenerateToUI)
                {
                    try
                    {
                        long nKey = dicItem.Key;
                        VMSDatabase.Model.Database.CloudMsgInfoInDb objValue = dicItem.Value;
                        long nMsgId = Convert.ToInt64(objValue.MsgId);

                        if (_bIsNewGenerateUITask)
                        {
                            return; // exit all
                        }

                        if (objValue == null)
                        {
                            continue;
                        }
                        string sMac = objValue.DevMac;
                        if (StringHelper.IsEmpty(ref sMac))
                        {
                            continue;
                        }

                        string sTempMac = objValue.DevMac.ToUpper();
                        if (!_dicUpperMacToAccountRelatedDevName.ContainsKey(sTempMac))
                        {
                            continue;
                        }

                        // Total msgs
                        int nTempNum = nCount++;
                        int nMsgIndexInUI = _nMsgMaxQueryNums - nQueryCount + nTempNum;
                        if (nCount > _nMsgMaxQueryNums)
                        {
                            break;
                        }
                        // Only page show max nums
                        if (nCount > _nOnePageMaxNums)
                        {
                            if(nMsgIdMin == 0)
                            {
                                break; // load fail
                            }

                            if(nKey <= nMsgIdMin)
                            {
                                break;
                            }
                        }
                        _nCurrentMsgIndex = _nMsgMaxQueryNums - nMsgIndexInUI;

                        DateTime objTimeStamp = TimeHelper.Transform1970TicksFromUTC2CurrentTimeZoneUTCOffset(Convert.ToUInt32(objValue.TimeStamp));
                        if(objValue.IsDeleted || _dicMsgIdToCloudMessageInfos.ContainsKey(nKey))
                        {
                            LogHelper.WriteDebugLog(0, LogWriteFilter._nCloudMsgDebugLog, string.Format("+++New Msg1{0}-{1}, time{2}, isDeleted{3}", nMsgId, nKey, objTimeStamp.ToString("yyyy-MM-dd__HH_mm_ss"), objValue.IsDeleted));
                            continue;
                        }

                        Interlocked.Increment(ref nRefreshTotalCount);

                        LogHelper.WriteDebugLog(0, LogWriteFilter._nCloudMsgDebugLog, string.Format("+++New Msg2{0}-{1}, time{2}, isDeleted{3}",nMsgId, nKey, objTimeStamp.ToString("yyyy-MM-dd__HH_mm_ss"), objValue.IsDeleted));
                        this.UIForDispatchItem.Dispatcher.BeginInvoke((Action)(() =>
                        {
                            bool bIsSelected = SelectAllMsgBtn.IsChecked.GetValueOrDefault();

                            IVYOneCloudMsgUI objMsgUI = new IVYOneCloudMsgUI(false, bIsSelected, objValue.TimeStamp, _dicUpperMacToAccountRelatedDevName[sTempMac], objValue, true);
                            objMsgUI.SetUIIndex(nMsgIndexInUI);
                            objMsgUI.HandleMsgSelectChg += this.HandleMsgSelectChg;
                            objMsgUI.HandleMsgReaded += this.HandleRefreshReadedNums;
                            IVYCloudMsgGrid.Children.Add(objMsgUI);
                            Grid.SetRow(objMsgUI, nMsgIndexInUI);
                            _dicMsgIdToCloudMessageInfos.TryAdd(nKey, new CloudMessageInfos()
                            {
                                _bIsSelected = bIsSelected,
                                _sMsgId = nKey.ToString(),
                                _objIVYOneCloudMsgUI = objMsgUI
                            });

                            int nTempMsgUILoadPosition = Interlocked.Increment(ref _nMsgUILoadPosition);
                            if (_objGenerateMsgToUISemaphore != null)
                            {
                                if (nTempMsgUILoadPosition >= nRefreshTotalCount)
                                {
                                    while (_objGenerateMsgToUISemaphore.WaitOne(10))
                                    {
                                        System.Threading.Thread.Sleep(1);
                                    }
                                    _objGenerateMsgToUISemaphore.Release();
                                }
                            }
                        }), DispatcherPriority.Normal);
                    }
                    catch(Exception ex)
                    {
                        ExceptionHelper.ExceptionParser(false, ref ex);
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        private void InitMsgViewDataUI()
        {
            try
            {
                if (_bHasInitMsgDataView)
                {
                    return;
                }
                _bHasInitMsgDataView = true;

                this.UIForDispatchItem.Dispatcher.BeginInvoke((Action)(() =>
                {
                    try
                    {
                        using (MutexHelper objMutex = new MutexHelper(ref _objLockMsgMutex))
                        {
                            if (!objMutex.WaitOne(5000))
                            {
                                return;
                            }

                            for (int nIndex = 0; nIndex < _nMsgMaxQueryNums; nIndex++)
                            {
                                System.Windows.Controls.RowDefinition objItem = new System.Windows.Controls.RowDefinition()
                                {
                                    Focusable = true,
                                    Height = new System.Windows.GridLength(1, System.Windows.GridUnitType.Star)
                                };
                                this.IVYCloudMsgGrid.RowDefinitions.Add(objItem);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        ExceptionHelper.ExceptionParser(false, ref ex);
                    }
                }), System.Windows.Threading.DispatcherPriority.Normal, new object[] { });
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        private void HandleShowFilterUI(bool bIsShow)
        {
            try
            {
                if (!bIsShow)
                {
                    _bIsShowMsgFilter = false;
                    MsgFilterGrid.Height = new System.Windows.GridLength(0);
                    this.FilterMsgBtn.IsChecked = false;
                }
                else
                {
                    _bIsShowMsgFilter = true;
                    this.MsgFilterGrid.Height = this._objMsgFilterGridLen;
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        private void HandleFliterMsg(object sender, RoutedEventArgs e)
        {
            try
            {
                var isChecked = this.FilterMsgBtn.IsChecked;
                bool bIsShow = isChecked.GetValueOrDefault();
                this.HandleShowFilterUI(bIsShow);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        private void ShowMsgAtSelectedChgUI()
        {
            try
            {
                this.ReloadCalendarDateUI();

                this.GenerateCloudMsgToUIListTask(false);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        private void HandleShowMsgOfSelectedType(object sender, EventArgs e)
        {
            try
            {
                if(!_bIsLoaded)
                {
                    return;
                }

                int nIndex = this.MsgTypeComboBox.SelectedIndex;
                if (_listCloudMsgTypesStringOnShow.Count > nIndex)
                {
                    CloudMsgTypeToString objTypeToStrings = _listCloudMsgTypesStringOnShow[nIndex];
                    if (VMSCloudHelper.IsSameCloudMsgTypeInVMS(_nMsgTypeToShow, objTypeToStrings.nType))
                    {
                        return;
                    }
                    this.SetSearchFilterChangedFlag();
                    _nMsgTypeToShow = objTypeToStrings.nType;
                }

                this.ShowMsgAtSelectedChgUI();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        private void HandleLoginCloudAccount(object sender, RoutedEventArgs e)
        {
            try
            {
                MainWindowModule.SwitchCloudLogin(Window.GetWindow(this));
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        private void HandlePushCloudMsgAsync(out bool bIsNeedClearCurrentThreadTasks)
        {
            bIsNeedClearCurrentThreadTasks = false;
            try
            {
                if (_queuePushCloudMsgs == null)
                {
                    return;
                }

                _dicUpperMacToAccountRelatedDevName = VMSExpandBarView.GetAccountRelatedUpperMacToDevName();
                if (_dicUpperMacToAccountRelatedDevName == null)
                {
                    return;
                }

                string sCloudMsg = string.Empty;
                if (!_queuePushCloudMsgs.TryDequeue(out sCloudMsg) || StringHelper.IsEmpty(ref sCloudMsg))
                {
                    return;
                }

                LogHelper.WriteDebugLog(0, LogWriteFilter._nCloudMsgDebugLog, string.Format("###New Msg: {0}", sCloudMsg));
                if (!CloudHostUrlHelper._bHasAnalysisToUseForeignNet
                    || this._nLocalLanguage == LocalLanguage.kr_ko
                    || this._nLocalLanguage == LocalLanguage.Language_ZhCHS
                    || sCloudMsg.Contains("?,"))
                {
                    string[] arrStrNames = new string[]
                    {
                        "mac",
                        "id",
                        "msgId",
                        "res",
                        "alert",
                        "mediaId",
                        "title",
                        "msgType",
                        "msg_type",
                        "description",
                        "imageBaseInfoId"
                    };

                    sCloudMsg = StringHelper.ToUTF8String(true, sCloudMsg, arrStrNames);
                }

                LogHelper.WriteDebugLog(0, LogWriteFilter._nCloudMsgDebugLog, "== Push-CloudMsg ==", sCloudMsg);
                VMSDatabase.Model.Database.CloudMsgInfoInDb objCloudMsgInfoInDb = null;
                bool bOk = CloudMsgUIModule.SavePushCloudMsg(sCloudMsg, out objCloudMsgInfoInDb);
                int nMsgType = objCloudMsgInfoInDb.MsgType;
                if (nMsgType == 60)
                {
                    LogHelper.WriteDebugLog(0, LogWriteFilter._nCloudMsgDebugLog, string.Format("@@@@New Msg{0}, nMsgType{1}", objCloudMsgInfoInDb.MsgId, nMsgType));
                }

                if (!bOk)
                {
                    return;
                }
                string sMac = objCloudMsgInfoInDb.DevMac;
                if (StringHelper.IsEmpty(ref sMac))
                {
                    return;
                }
                string sTempMac = objCloudMsgInfoInDb.DevMac.ToUpper();
                if (!_dicUpperMacToAccountRelatedDevName.ContainsKey(sTempMac))
                {
                    return;
                }

                bool bCallFromCloudPushNotify = true;
                this.RefreshFromDbToNewestUI(true, bCallFromCloudPushNotify);

                this.UIForDispatchItem.Dispatcher.BeginInvoke((Action)(() =>
                {
                    try
                    {
                        NotificationViewModule.TranslateMsgToNotify(VMSTaskType.CloudPushMsgTask, objCloudMsgInfoInDb.MsgId.ToString());
                    }
                    catch (Exception ex)
                    {
                        ExceptionHelper.ExceptionParser(false, ref ex);
                    }
                }));
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        private void HandleGetAccountNewestMsgAsync(out bool bIsNeedClearCurrentThreadTasks)
        {
            bIsNeedClearCurrentThreadTasks = false;
            try
            {
                _bIsQueryingCloudMsg = true;
                if (_dicUpperMacToAccountRelatedDevName != null && _dicUpperMacToAccountRelatedDevName.Count > 0)
                {
                    CloudMsgUIModule.QueryDevOrDevsLatestCloudMsg(_dicUpperMacToAccountRelatedDevName.Count);
                }

                bool bCallFromCloudPushNotify = false;
                this.RefreshFromDbToNewestUI(false, bCallFromCloudPushNotify);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            finally
            {
                try
                {
                    _bIsQueryingCloudMsg = false;
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ref ex);
                }
            }
        }

        private void HandleGenerateMsgListUISync(out bool bIsNeedClearCurrentThreadTasks)
        {
            bIsNeedClearCurrentThreadTasks = false;
            try
            {
                _bIsNewGenerateUITask = false;

                bool bIsMacFilterActive = false;
                if (_bIsShowMsgFilter)
                {
                    if (_sUpperMacOfSelectedDev != null && _sUpperMacOfSelectedDev.Length > 0)
                    {
                        if (!_sUpperMacOfSelectedDev.Equals(LanguageDefines._objAllDev.ToString().ToUpper()))
                        {
                            bIsMacFilterActive = true;
                        }
                    }
                }

                SortedDictionary<long, VMSDatabase.Model.Database.CloudMsgInfoInDb> dicCloudMsgsAllowToShow = new SortedDictionary<long, VMSDatabase.Model.Database.CloudMsgInfoInDb>(new DescendingComparer<long>());
                ConcurrentDictionary<CloudMsgTypeInVMS, bool> dicNowCloudMsgTypesOnShow = new ConcurrentDictionary<CloudMsgTypeInVMS, bool>();
                bool bHasNewMsg;
                this.CheckCloudMsgsAllowToShow(bIsMacFilterActive, ref dicCloudMsgsAllowToShow, ref dicNowCloudMsgTypesOnShow, out bHasNewMsg);
                if (dicCloudMsgsAllowToShow == null || dicCloudMsgsAllowToShow.Count <= 0)
                {
                    DialogHelper.RefreshUIVisibility(NoLoginOrMsgEmptyNoticeGrid, true);
                    return;
                }

                DialogHelper.RefreshUIVisibility(NoLoginOrMsgEmptyNoticeGrid, false);

                if (!bHasNewMsg)
                {
                    return;
                }

                using (MutexHelper objMutex = new MutexHelper(ref _objLockMsgMutex))
                {
                    if (!objMutex.WaitOne(5000))
                    {
                        return;
                    }

                    try
                    {
                        this.GenerateMsgToUI(dicNowCloudMsgTypesOnShow, dicCloudMsgsAllowToShow);
                    }
                    catch(Exception ex)
                    {
                        ExceptionHelper.ExceptionParser(false, ref ex);
                    }
                }

                if(_objGenerateMsgToUISemaphore != null)
                {
                    _objGenerateMsgToUISemaphore.WaitOne(5000);
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        private void CheckCloudMsgsAllowToShow(bool bIsMacFilterActive, ref SortedDictionary<long, VMSDatabase.Model.Database.CloudMsgInfoInDb> dicCloudMsgsAllowToShow, ref ConcurrentDictionary<CloudMsgTypeInVMS, bool> dicNowCloudMsgTypesOnShow, out bool bHasNewMsg)
        {
            bHasNewMsg = false;
            try
            {
                CloudMsgTypeInVMS nMsgType = CloudMsgTypeInVMS.AllAlarm;
                string sMsgInDatabaseTitle = string.Empty;
                foreach (KeyValuePair<DateTime, List<long>> objDateTime in _dicDateToMsgId)
                {
                    try
                    {
                        if (objDateTime.Key != this._objTimeFilterForShow.Date)
                        {
                            continue;
                        }

                        foreach (long nMsgId in objDateTime.Value)
                        {
                            try
                            {
                                VMSDatabase.Model.Database.CloudMsgInfoInDb objCloudMsgInfoInDb = _dicAllMsgIdToInfos[nMsgId];
                                if (objCloudMsgInfoInDb == null)
                                {

                                    continue;
                                }

                                int nMsgTypeInDatabase = objCloudMsgInfoInDb.MsgType;
                                sMsgInDatabaseTitle = objCloudMsgInfoInDb.Title;

                                
                                string sDescription;
                                nMsgType = CloudMsgUIModule.TranslateMsgToVMSType((CloudMsgType)nMsgTypeInDatabase, sMsgInDatabaseTitle, out sDescription);
                                if (!dicNowCloudMsgTypesOnShow.ContainsKey(nMsgType))
                                {
                                    dicNowCloudMsgTypesOnShow.TryAdd(nMsgType, true);
                                }
                                if(this._bIsShowMsgFilter)
                                {
                                    if(bIsMacFilterActive && objCloudMsgInfoInDb.DevMac.ToUpper() != _sUpperMacOfSelectedDev)
                                    {
                                        continue;
                                    }
                                    if(_nMsgTypeToShow != CloudMsgTypeInVMS.AllAlarm)
                                    {
                                        if(!VMSCloudHelper.IsSameCloudMsgTypeInVMS(_nMsgTypeToShow, nMsgType))
                                        {
                                            continue;
                                        }
                                    }
                                }

                                if (!_dicAllMsgIdToInfos.ContainsKey(nMsgId))
                                {
                                    continue;
                                }

                                dicCloudMsgsAllowToShow.Add(nMsgId, objCloudMsgInfoInDb);

                                if (!bHasNewMsg && !_dicMsgIdToCloudMessageInfos.ContainsKey(nMsgId))
                                {
                                    bHasNewMsg = true;
                                }
                            }
                            catch (Exception ex)
                            {
                                ExceptionHelper.ExceptionParser(false, ref ex);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        ExceptionHelper.ExceptionParser(false, ref ex);
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        private void HandleDevNewestMsgAsync(out bool bIsNeedClearCurrentThreadTasks)
        {
            bIsNeedClearCurrentThreadTasks = false;
            try
            {
                _bIsQueryingCloudMsg = true;
                bool bIsMacFilterActive = false;
                if (_bIsShowMsgFilter)
                {
                    if (_sUpperMacOfSelectedDev != null
                        && _sUpperMacOfSelectedDev.Length > 0
                        && !_sUpperMacOfSelectedDev.Equals(LanguageDefines._objAllDev.ToString().ToUpper())
                        )
                    {
                        bIsMacFilterActive = true;
                    }
                }
                if (bIsMacFilterActive && _dicUpperMacToAccountRelatedDevName != null && _dicUpperMacToAccountRelatedDevName.Count > 0)
                {
                    if (_dicUpperMacToAccountRelatedDevName.ContainsKey(_sUpperMacOfSelectedDev))
                    {
                        CloudMsgUIModule.QueryDevOrDevsLatestCloudMsg(1, _sUpperMacOfSelectedDev);
                    }
                }

                bool bCallFromCloudPushNotify = false;
                this.RefreshFromDbToNewestUI(false, bCallFromCloudPushNotify);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            finally
            {
                try
                {
                    _bIsQueryingCloudMsg = false;
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ref ex);
                }
            }
        }

        private void HandlePushCloudMsg(string sCloudMsg)
        {
            try
            {
                if (_queuePushCloudMsgs == null)
                {
                    _queuePushCloudMsgs = new ConcurrentQueue<string>();
                }

                _queuePushCloudMsgs.Enqueue(sCloudMsg);

                ThreadQueueDispatcher.PushCloudPushMsgNotifierTask((int)VMSTaskType.CloudPushMsgTask, new ThreadCallBackFun1(this.HandlePushCloudMsgAsync));
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        private void HandleShowCloudMsg()
        {
            try
            {
                CloudMsgPushModule.Init();
                if(!_bIsLoaded)
                {
                    return;
                }

                if (_bIsQueryingCloudMsg)
                {
                    return;
                }
                _bIsViewNewlyPopup = true;

                this.GenerateDevListUI();

                ThreadQueueDispatcher.PushCloudMsgTask((int)VMSTaskType.CloudGetMsgTask, new ThreadCallBackFun1(this.HandleGetAccountNewestMsgAsync));
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }


        private void GenerateCloudMsgToUIListTask(bool bHasNewMsgInserted)
        {
            try
            {
                if (!_bHasChgFilter && !bHasNewMsgInserted)
                {
                    return;
                }

                if(_bHasChgFilter)
                {
                    _bHasChgFilter = false;
                    this.ResetCloudMsgListUI();
                }

                _bIsNewGenerateUITask = true;
                ThreadQueueDispatcher.PushCloudMsgTask((int)VMSTaskType.CloudMsgUITask, new ThreadCallBackFun1(this.HandleGenerateMsgListUISync));
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        private void SetSearchFilterChangedFlag(bool bHasChgFilter = true)
        {
            try
            {
                _nOnePageMaxNums = 30;

                _bHasChgFilter = bHasChgFilter;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }


        private void HandleShowMsgOfSelectedDev(object sender, EventArgs e)
        {
            try
            {
                if(!_bIsLoaded)
                {
                    return;
                }

                if (_bIsQueryingCloudMsg)
                {
                    return;
                }

                if (this._listDevsOnShown == null)
                {
                    return;
                }

                if (!CloudBusinessModule.IsCanAccess(CloudUsageType.PushMessage))
                {
                    return;
                }

                string sDevMac = string.Empty;
                int nIndex = this.DeviceComboBox.SelectedIndex;
                if (this._listDevsOnShown.Count > nIndex)
                {
                    sDevMac = this._listDevsOnShown[nIndex].sMac.ToUpper(); // UpperMac
                    if (_sUpperMacOfSelectedDev != sDevMac)
                    {
                        this.SetSearchFilterChangedFlag();
                    }
                    else
                    {
                        return;
                    }
                    _sUpperMacOfSelectedDev = sDevMac;
                }

                ThreadQueueDispatcher.PushCloudMsgTask((int)VMSTaskType.CloudGetMsgTask, new ThreadCallBackFun1(this.HandleDevNewestMsgAsync));
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        private void HandleShowPrePageLog(object sender, RoutedEventArgs e)
        {
            try
            {
                this._objCloudMsgUIModule._LogCurrentPage--;

                this.GenerateCloudMsgToUIListTask(true);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        private void HandleShowNextPageLog(object sender, RoutedEventArgs e)
        {
            try
            {
                this._objCloudMsgUIModule._LogCurrentPage++;

                this.GenerateCloudMsgToUIListTask(true);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        private void HandleGoToPageLog(object sender, RoutedEventArgs e)
        {
            try
            {
                uint nPageNum = Convert.ToUInt32(this.GoToPageNumber.Text);
                this._objCloudMsgUIModule._LogCurrentPage = (int)nPageNum;

                this.GenerateCloudMsgToUIListTask(true);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        private void ScrollViewer_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            try
            {
                if(!_bHasLoadMsgOnce)
                {
                    return;
                }
                if(this.IVYCloudMsgScroller.VerticalOffset < this.IVYCloudMsgScroller.ScrollableHeight)
                {
                    return;
                }

                if(_nOnePageMaxNums < _dicAllMsgIdToInfos.Count)
                {
                    _nOnePageMaxNums += _nOncePageMaxNums;
                }

                this.GenerateCloudMsgToUIListTask(true);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }
    }
}
