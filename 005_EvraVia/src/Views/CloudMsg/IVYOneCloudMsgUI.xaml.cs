/*
 * Shows one cloud message as a list row or push popup: device name with an optional channel
 * suffix, local time, description, a red or gray read border, a selection checkbox and, when
 * allowed, the first picture of the message's rich media. The constructor only stores data; the
 * Loaded handler binds the CloudMsgUIModule from DataContext, fills the labels and parses the
 * Media JSON into a request object and a folder under the app's Temp directory. It then shows
 * already-extracted pictures or queues a dispatcher task. That task downloads the container file,
 * splits it into numbered .jpg files plus a Pic.md count file, and registers the row in the static
 * IVYCloudMsgView._dicMsgIdToCloudMessageInfos table. Clicks mark the message read in the
 * database, report selection changes, open a detail dialog or retry the download.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using CynoNia.Defines;
using CynoNia.Defines.CloudDefines;
using CynoNia.Model.Http;
using CynoNia.Model.Log;
using CynoNia.Model.Others;
using CynoNia.Model.TaskDispatcher;
using CynoNia.Model.WinApi;
using CynoNia.Model.Wins;
using CyvaRia.Model.FileRelated;
using EvraVia.Model.WebJobs;
using EvraVia.ViewsModule.CloudMsgModle;
using EvraVia.ViewsModule.DataBaseModule;
using EvraVia.Views.DIYViews.CloudRelated;
using Newtonsoft.Json;
using VMSDatabase.Model.Database;
using NAudio.Wave;
using System.Speech.Synthesis;

namespace EvraVia.Views.CloudMsg
{
    /// <summary>
    /// IVYOneCloudMsgUI.xaml 的交互逻辑
    /// </summary>
    public partial class IVYOneCloudMsgUI : UserControl
    {
        #region 通知事件

        /// <summary>
        /// Raised by HandleClickSelect with this row's message id and the checkbox state; may stay
        /// null, as the call uses ?.Invoke.
        /// </summary>
        public NotifyMsgSelectChgEvent HandleMsgSelectChg = null;
        /// <summary>
        /// Raised from the finally block of HandleClickMsgToMarkReaded, so it fires after every
        /// click, even when there is no message data or the database update throws.
        /// </summary>
        public NotifyMsgReadedEvent HandleMsgReaded = null;

        #endregion

        #region 详细数据域

        /// <summary>
        /// Marker file written into the rich-media folder after parsing; it holds the picture count
        /// as text, and ParseRichMediaPicToUI treats its presence as "pictures ready".
        /// </summary>
        public const string _sParsedPicToLocalFileName = "Pic.md";
        /// <summary>
        /// Each extracted picture is saved as its index plus this extension, so the first one is
        /// always 0.jpg inside the rich-media folder.
        /// </summary>
        public const string _sDefaultSavePicNameEx = ".jpg";
        public const string _sGifSavePicNameEx = ".gif";
        private readonly string _sDevName = string.Empty;
        /// <summary>
        /// Set by SetRemoveFromCloudMsgViewFlag; the queued download checks it when it runs, so a
        /// row removed after queueing does no network or file work.
        /// </summary>
        private bool _bIsDeleted = false;
        /// <summary>
        /// XAML width of the delete column, captured in InitCloudMsgUI before the column is shrunk
        /// to 5; SetShowRemoveUI(true) restores it, so InitCloudMsgUI has to run first or the
        /// restored width is the default GridLength.
        /// </summary>
        private GridLength _objDeleteFilterGridLen;
        private readonly bool _bIsSelected;
        private readonly bool _bIsCanShowRichMedia;
        /// <summary>
        /// Push popup mode: queues the alert sound, keeps the delete column hidden, skips the
        /// rich-media table registration and ignores clicks that would open the detail dialog.
        /// </summary>
        private readonly bool _bIsCreateForPushPopup;
        private readonly long _nMsgId;
        private readonly DateTime _objMsgTime;
        /// <summary>
        /// Folder path ending in a backslash, Temp\&lt;DevMac&gt;\&lt;yyyyMMdd&gt;\&lt;media
        /// id&gt;\; stays empty until AnalysisCloudMsgInfos accepts the message, and the picture
        /// and temp file names are appended to it directly.
        /// </summary>
        private string _sRichMediaDataPath = string.Empty;
        /// <summary>
        /// Parsed Media JSON; its id, res and pre fields feed the download URL, and it is copied
        /// into the shared message table.
        /// </summary>
        private DevRichMediaReqInfo _objDevRichMediaReqInfoHere = null;
        private CloudMsgInfoInDb _objCloudMsgInfoInDb = null;
        /// <summary>
        /// Taken from DataContext on the first Loaded; it stays null when DataContext is not a
        /// CloudMsgUIModule, and InitCloudMsgUI and HandleLoaded both dereference it for list rows.
        /// </summary>
        private CloudMsgUIModule _objCloudMsgUIModule = null;

        #endregion

        /// <summary>
        /// Position of this row in the message list, written only through SetUIIndex.
        /// </summary>
        public int _nIndexInMsgListUI;
        /// <summary>
        /// Only builds the XAML tree; all message fields keep their defaults, so the Loaded logic
        /// finds no message data to show.
        /// </summary>
        public IVYOneCloudMsgUI()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// The timestamp string must parse as Int64 and MsgId must be numeric; a failed conversion
        /// is caught, so fields after it keep defaults. For example, a non-numeric sTimeStamp
        /// leaves _nMsgId at 0 and _objCloudMsgInfoInDb null while the XAML is still built.
        /// </summary>
        public IVYOneCloudMsgUI(bool bIsCreateForPushPopup, bool bIsSelected,
            string sTimeStamp, string sDevName, CloudMsgInfoInDb objCloudMsgInfoInDb, bool bIsCanShowRichMedia = false)
        {
            // Assigned before the try so the readonly field still holds a non-null value when a
            // later conversion throws.
            _sDevName = string.Empty;
            _sRichMediaDataPath = string.Empty;
            try
            {
                this.InitializeComponent();
                _bIsCanShowRichMedia = bIsCanShowRichMedia;
                _bIsCreateForPushPopup = bIsCreateForPushPopup;

                long nTimeStamp = Convert.ToInt64(sTimeStamp);
                // The parsed Int64 is reinterpreted as unsigned and turned into a local-time
                // DateTime; this time names the dated folder and fills MsgTriggerDateText.
                _objMsgTime = TimeHelper.Transform1970TicksFromUTC2CurrentTimeZoneUTCOffset((ulong)nTimeStamp);

                _nMsgId = Convert.ToInt64(objCloudMsgInfoInDb.MsgId);
                _sDevName = sDevName;
                _bIsSelected = bIsSelected;
                _objCloudMsgInfoInDb = objCloudMsgInfoInDb;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        public void SetUIIndex(int nIndexInMsgListUI)
        {
            _nIndexInMsgListUI = nIndexInMsgListUI;
        }

        /// <summary>
        /// Hiding first unchecks the checkbox so a hidden row does not stay marked; showing
        /// restores the saved column width, and hiding collapses the column to 5 pixels instead of
        /// removing it.
        /// </summary>
        public void SetShowRemoveUI(bool bIsShow)
        {
            try
            {
                if (!bIsShow)
                {
                    IsShowDeleteBtn.IsChecked = false;
                }
                if (bIsShow)
                {
                    IsShowDeleteColumnDefinition.Width = _objDeleteFilterGridLen;
                }
                else
                {
                    IsShowDeleteColumnDefinition.Width = new GridLength(5);
                }
                DialogHelper.RefreshUIVisibility(IsShowDeleteBtn, bIsShow, false, 0.4);
               
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// Changes only the checkbox; HandleMsgSelectChg is raised from HandleClickSelect, not from
        /// here.
        /// </summary>
        public void SetSelectedUI(bool bIsSelected)
        {
            try
            {
                IsShowDeleteBtn.IsChecked = bIsSelected;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// Static: resets the dispatcher's rich-media picture queue that every row pushes into, not
        /// just one row's task.
        /// </summary>
        public static void ResetQueueRichMediaLoadWorker()
        {
            try
            {
                ThreadQueueDispatcher.ResetCloudRichMediaPicTask();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }
        /// <summary>
        /// Steps run in a fixed order: the module is bound before InitCloudMsgUI writes to it,
        /// InitCloudMsgUI saves the column width before SetShowRemoveUI uses it, and
        /// AnalysisCloudMsgInfos sets the folder path before ParseRichMediaPicToUI reads it. WPF
        /// can raise Loaded again when the control re-enters the visual tree, and each time these
        /// steps repeat.
        /// </summary>
        private void HandleLoaded(object sender, RoutedEventArgs e)
        {
            try
            {
                if (_objCloudMsgUIModule == null)
                {
                    if (this.DataContext != null && this.DataContext is CloudMsgUIModule)
                    {
                        _objCloudMsgUIModule = this.DataContext as CloudMsgUIModule;
                    }
                }
                // The alert goes through the dispatcher's face-alert queue because
                // PlayHumanFaceDetectedSound blocks until playback or speech ends.
                if (_bIsCreateForPushPopup)
                {
                    ThreadQueueDispatcher.PushCloudAIFaceAlertTask(
                        34,
                        PlayHumanFaceDetectedSoundSync);
                }
                InitCloudMsgUI();
                bool bIsCloudMsgViewDelFilter = false;
                // Popups never read the view's delete filter, so their delete column is always
                // hidden.
                if (!_bIsCreateForPushPopup)
                {
                    bIsCloudMsgViewDelFilter = _objCloudMsgUIModule._IsDeleteFilterChecked;
                }
                SetShowRemoveUI(bIsCloudMsgViewDelFilter);
              
                // 检查图片信息
                bool bIsNeedQueryRichMediaInfo = false;
                AnalysisCloudMsgInfos(out bIsNeedQueryRichMediaInfo);
                // The rich-media grid is shown only when the Media JSON parsed and its folder lies
                // inside Temp.
                DialogHelper.RefreshUIVisibility(RichMediaGrid, bIsNeedQueryRichMediaInfo, false, 0.4);

                // 仅当启用查询云云端消息中图片等富媒体信息标识符时才尝试查询图片等信息
                if (bIsNeedQueryRichMediaInfo && _bIsCanShowRichMedia)
                {
                    // Pictures extracted by an earlier load (Pic.md and 0.jpg both present) are
                    // shown at once with no network request; a download is queued only when they
                    // are missing.
                    if (!ParseRichMediaPicToUI(_sRichMediaDataPath))
                    {
                        PushPicSourceLoadTask();
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }

        }

        /// <summary>
        /// Adapts PlayHumanFaceDetectedSound to the dispatcher's delegate shape and always reports
        /// that the queue needs no clearing.
        /// </summary>
        private void PlayHumanFaceDetectedSoundSync(out bool bIsNeedClearCurrentThreadTasks)
        {
            bIsNeedClearCurrentThreadTasks = false;
            try
            {
                PlayHumanFaceDetectedSound();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }
        /// <summary>
        /// Skips queueing while CloudHostUrlHelper still reports that rich-media server info is
        /// needed; this method does not retry by itself, and HandleRecallDownloadGif calls it again
        /// on a user click.
        /// </summary>
        private void PushPicSourceLoadTask()
        {
            try
            {
                if (CloudHostUrlHelper.IsNeedGetRichMediaSrvInfo())
                {
                    return;
                }
                ThreadQueueDispatcher.PushCloudRichMediaPicTask(
                   78,
                   HandleGetCloudPicSourceSync);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// Only sets a flag; queued tasks read it when they run, so work already running is not
        /// stopped.
        /// </summary>
        public void SetRemoveFromCloudMsgViewFlag()
        {
            try
            {
                _bIsDeleted = true;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }
        /// <summary>
        /// Runs on the dispatcher; for a removed row it returns at once and sets the out flag to
        /// ask the dispatcher to clear the current thread's tasks.
        /// </summary>
        private void HandleGetCloudPicSourceSync(out bool bIsNeedClearCurrentThreadTasks)
        {
            bIsNeedClearCurrentThreadTasks = false;
            try
            {
                if (_bIsDeleted)
                {
                    bIsNeedClearCurrentThreadTasks = true;
                    return;
                }
                GetCloudPicSource();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// Returns true only when the download or cache check, the split and the display step all
        /// ran without an exception; the display step's own result is ignored. bIsPicSourceReqFail
        /// starts true, so every early return counts as a failure in the finally block.
        /// </summary>
        private bool GetCloudPicSource()
        {
            bool bRet = false;
            bool bIsPicSourceReqFail = true;
            try
            {
                // Both the request info from AnalysisCloudMsgInfos and the static server info with
                // its base url must exist, or no URL can be built.
                if (_objDevRichMediaReqInfoHere == null || _objDevRichMediaReqInfoHere.res == null
                    || CloudHostUrlHelper._objRichMediaSrvInfo == null
                    || CloudHostUrlHelper._objRichMediaSrvInfo.url == null)
                {
                    return false;
                }

                string sRichId = _objDevRichMediaReqInfoHere.id;
                if (StringHelper.IsEmpty(ref sRichId))
                {
                    return false;
                }
                // res may print as text wrapped in quotes; the text between the first and last
                // quote is kept. For example, "jpg" with quotes gives nStart 1 and nEnd 4, so
                // Substring(1, 3) yields jpg.
                string sPicResourceType = _objDevRichMediaReqInfoHere.res.ToString();
                if (StringHelper.IsEmpty(ref sPicResourceType))
                {
                    return false;
                }
                if (sPicResourceType.Contains("\""))
                {
                    int nStart = sPicResourceType.IndexOf('"') + 1;
                    int nEnd = sPicResourceType.LastIndexOf('"');
                    sPicResourceType = sPicResourceType.Substring(nStart, nEnd - nStart);
                }
                bool bPicSourceIsGif = sPicResourceType.Contains("gif", StringComparison.OrdinalIgnoreCase);
                // The folder path ends with a backslash, so the temp file sits inside the
                // message's folder.
                string sRichMediaDataFile = _sRichMediaDataPath + "temp.file";
                // The folder for the temp file must be available before downloading; if the helper
                // returns false the method stops and the finally block treats it as a failure.
                if (!VMSFileHelper.JudgeNCreateDirectory(sRichMediaDataFile, string.Empty, VMSTaskType.CloudGetMsgPicTask, false))
                {
                    return false;
                }

                // 从服务器读取对应源数据
                bool bIsRequestSrvData = true;
                // A non-empty temp.file from an earlier run is reused instead of downloading
                // again; a zero-length file is fetched again.
                if (File.Exists(sRichMediaDataFile))
                {
                    FileInfo objFileInfo = new FileInfo(sRichMediaDataFile);
                    if (objFileInfo.Length > 0)
                    {
                        bIsRequestSrvData = false;
                    }
                }
                if (bIsRequestSrvData)
                {
                    // RequestPicSourceToLocal returns false only on an exception; a failed HTTP
                    // request returns true with the out flag set, and parsing then proceeds on
                    // whatever file exists.
                    if (!RequestPicSourceToLocal(bPicSourceIsGif, sRichId, sRichMediaDataFile, sPicResourceType, out bIsPicSourceReqFail))
                    {
                        return false;
                    }
                }
                else
                {
                    bIsPicSourceReqFail = false;
                }
                // 将源数据解析为图片存放在本地
                ParseCloudRichMediaDataToPic(_sRichMediaDataPath, sRichMediaDataFile);
                // 解析成功后，显示界面
                ParseRichMediaPicToUI(_sRichMediaDataPath);
                bRet = true;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            finally
            {
                try
                {
                    if (bIsPicSourceReqFail)
                    {
                        DialogHelper.RefreshUIVisibility(ReloadMsgPicDependOnGrid, false, false, 0.4);
                    }
                    else
                    {
                        DialogHelper.RefreshUIVisibility(MsgPicLoadSuccToHideItem, false, false, 0.4);
                    }

                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ref ex);
                }
            }
            return bRet;
        }

        /// <summary>
        /// Builds the rich_media/security_get query from the server base url, device MAC, resource
        /// type, media id, pre index, the server's sysDate and the sign info's subsign. Parameters
        /// are inserted with string.Format and are not URL-encoded.
        /// </summary>
        private bool RequestPicSourceToLocal(bool bPicSourceIsGif, string sRichId, string sRichMediaDataFile, string sPicResourceType, out bool bIsPicSourceReqFail)
        {
            bIsPicSourceReqFail = true;

            try
            {
                string sRichMediaUrlReqTemp = string.Empty;
                string sIndex = _objDevRichMediaReqInfoHere.pre.ToString();
                sRichMediaUrlReqTemp = string.Format(CloudHostUrlHelper._objRichMediaSrvInfo.url +
                    "/rich_media/security_get?" + "devId={0}&type={1}&mediaId={2}&index={3}&timestamp={4}&token={5}",
                    _objCloudMsgInfoInDb.DevMac, sPicResourceType, sRichId,
                    sIndex, CloudHostUrlHelper._objRichMediaSrvInfo.sysDate,
                    CloudHostUrlHelper._objCloudSrvSignInfo.subsign);
                // 一定要使用同步的方式读取
                bIsPicSourceReqFail = !HttpWebSockHelper.RequestToFile(false, ref sRichMediaUrlReqTemp, ref sRichMediaDataFile);
                LogHelper.WriteDebugLog(0,
                  LogWriteFilter._nCloudMsgDebugLog,
                  $"@@@@@@ PicSourceNetLoad msg_id[{_nMsgId}], id[{_objDevRichMediaReqInfoHere?.id}] is_fail_flag[{bIsPicSourceReqFail}]");
                // Returns true whenever no exception occurs; whether the download itself worked
                // travels only through bIsPicSourceReqFail.
                return true;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return false;
        }
        /// <summary>
        /// The out flag becomes true only when Media is non-empty, DevMac is set, the JSON parses
        /// and the folder built from MAC, date and media id resolves inside Temp. For example,
        /// DevMac A1B2 and id 77 give &lt;AppPath&gt;Temp\A1B2\&lt;yyyyMMdd&gt;\77\.
        /// </summary>
        private void AnalysisCloudMsgInfos(out bool bHasRichMedia)
        {
            bHasRichMedia = false;
            try
            {
                if (_objCloudMsgInfoInDb == null)
                {
                    return;
                }
                string sMedia = _objCloudMsgInfoInDb.Media; // 图片等其他富媒体信息
                if (StringHelper.IsEmpty(ref sMedia) || _objCloudMsgInfoInDb.DevMac == null)
                {
                    return;
                }

                DevRichMediaReqInfo objDevRichMediaReqInfo = JsonConvert.DeserializeObject<DevRichMediaReqInfo>(_objCloudMsgInfoInDb.Media);
                if (objDevRichMediaReqInfo == null)
                {
                    return;
                }
                string sTempBasePath = GlobalDefines._sAppPath + @"Temp\";
                string sRichMediaDataPath = sTempBasePath + _objCloudMsgInfoInDb.DevMac + @"\" +
                    _objMsgTime.ToString("yyyyMMdd") + @"\" + objDevRichMediaReqInfo.id + @"\";
                // MAC or id values containing path segments such as ..\ can resolve outside Temp;
                // such messages are treated as having no rich media, and the fields stay unset.
                if (!IsPathInsideFolder(sRichMediaDataPath, sTempBasePath))
                {
                    return;
                }
                _objDevRichMediaReqInfoHere = objDevRichMediaReqInfo;
                _sRichMediaDataPath = sRichMediaDataPath;
                bHasRichMedia = true;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// Both paths are made absolute, and the base gets a trailing separator so that a sibling
        /// folder sharing the prefix does not match. For example, base C:\App\Temp becomes
        /// C:\App\Temp\, so C:\App\TempX\a is rejected; the comparison ignores case.
        /// </summary>
        private static bool IsPathInsideFolder(string sPath, string sBaseFolder)
        {
            string sFullBase = Path.GetFullPath(sBaseFolder);
            if (!sFullBase.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                sFullBase += Path.DirectorySeparatorChar;
            }
            string sFullPath = Path.GetFullPath(sPath);
            return sFullPath.StartsWith(sFullBase, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Records this row in the static msgid table that IVYCloudMsgView owns; it is called after
        /// pictures are confirmed on disk, and only for list rows that may show rich media.
        /// </summary>
        private void AutoGenerateRichMediaMap(long nMsgId, string sRichMediaDataPath)
        {
            try
            {
                //　必须指针存在
                if (IVYCloudMsgView._dicMsgIdToCloudMessageInfos == null)
                {
                    return;
                }
                // Rows that may not show rich media and push popups never enter the table, so only
                // list rows are registered.
                if (!_bIsCanShowRichMedia)
                {
                    return;
                }
                if (_bIsCreateForPushPopup)
                {
                    return;
                }
                // 说明：接下来这部分代码的作用；采用删除元素前只接管
                // 1、将整个　msgid -> CloudMessageInfos 表创建出来;
                // 2、如果不存在时，将　msgid -> CloudMessageInfos 进行更新，采用非　null 元素
                // 3，如果存在，则对库中元素中　null 元素进行赋值处理，并且对非　null 元素其今后不再改变
                // 初始化后，基本上　msgid -> CloudMessageInfos　不再发生改变, 指定：_objIVYOneCloudMsgUI始终不变
                // 使用集合判断元素是否累积
                if (!IVYCloudMsgView._dicMsgIdToCloudMessageInfos.ContainsKey(nMsgId))
                {
                    // 只能在首次出现时进行赋值
                    IVYCloudMsgView._dicMsgIdToCloudMessageInfos.TryAdd(nMsgId, new CloudMessageInfos()
                    {
                        _bIsSelected = false,
                        _sMsgId = nMsgId.ToString(),
                        _sRichMediaPath = sRichMediaDataPath,
                        _objIVYOneCloudMsgUI = this,
                        _objDevRichMediaReqInfo = _objDevRichMediaReqInfoHere,
                        _sRichId = _objDevRichMediaReqInfoHere?.id
                    });
                    // Logged only on first insertion; Convert.ToUInt32 throws for timestamps
                    // outside the UInt32 range, but the entry has already been added, and the
                    // exception is caught below.
                    DateTime objMsgTime = TimeHelper.Transform1970TicksFromUTC2CurrentTimeZoneUTCOffset(
                       Convert.ToUInt32(_objCloudMsgInfoInDb.TimeStamp));
                    LogHelper.WriteDebugLog(0,
                       LogWriteFilter._nCloudMsgDebugLog,
                      $"+++New Msg3{nMsgId}-{_objDevRichMediaReqInfoHere?.id}, time{objMsgTime.ToString("yyyy-MM-dd__HH_mm_ss")}, isDeleted{_objCloudMsgInfoInDb.IsDeleted}");
                }
                else
                {
                    // A key holding null gets a fresh entry; an existing entry keeps its selection
                    // flag and msgid while path, request info, owning row and rich id are
                    // overwritten with this row's values.
                    if (IVYCloudMsgView._dicMsgIdToCloudMessageInfos[nMsgId] == null)
                    {
                        IVYCloudMsgView._dicMsgIdToCloudMessageInfos[nMsgId] = new CloudMessageInfos()
                        {
                            _bIsSelected = false,
                            _sMsgId = nMsgId.ToString(),
                            _sRichMediaPath = sRichMediaDataPath,
                            _objIVYOneCloudMsgUI = this,
                            _objDevRichMediaReqInfo = _objDevRichMediaReqInfoHere,
                            _sRichId = _objDevRichMediaReqInfoHere?.id
                        };
                    }
                    else
                    {
                        IVYCloudMsgView._dicMsgIdToCloudMessageInfos[nMsgId]._sRichMediaPath = sRichMediaDataPath;
                        IVYCloudMsgView._dicMsgIdToCloudMessageInfos[nMsgId]._objDevRichMediaReqInfo = _objDevRichMediaReqInfoHere;
                        if (IVYCloudMsgView._dicMsgIdToCloudMessageInfos[nMsgId]._objIVYOneCloudMsgUI != this)
                        {
                            IVYCloudMsgView._dicMsgIdToCloudMessageInfos[nMsgId]._objIVYOneCloudMsgUI = this;
                        }
                        IVYCloudMsgView._dicMsgIdToCloudMessageInfos[nMsgId]._sRichId = _objDevRichMediaReqInfoHere?.id;
                    }
                }
                // Logs the id and path on every call, whichever branch ran.
                LogHelper.WriteDebugLog(0,
                        LogWriteFilter._nCloudMsgDebugLog,
                       nMsgId, sRichMediaDataPath);
            }
            catch (Exception e)
            {
                ExceptionHelper.ExceptionParser(false, ref e);
            }
        }
        /// <summary>
        /// True means only that Pic.md and 0.jpg exist; the image is decoded later through
        /// BeginInvoke, because this runs both on the UI thread during Loaded and on a dispatcher
        /// thread after a download. Only the first picture is shown here.
        /// </summary>
        private bool ParseRichMediaPicToUI(string sRichMediaDataPath)
        {
            bool bRet = false;
            try
            {
                if (StringHelper.IsEmpty(ref sRichMediaDataPath))
                {
                    return bRet;
                }
                string sFlagFile = Path.Combine(sRichMediaDataPath, _sParsedPicToLocalFileName);
                if (!File.Exists(sFlagFile))
                {
                    return bRet;
                }
                // Plain concatenation relies on the folder's trailing backslash, giving
                // <folder>0.jpg.
                string sPicFile = sRichMediaDataPath + @"0" + _sDefaultSavePicNameEx;
                if (!File.Exists(sPicFile))
                {
                    return bRet;
                }
                // 检查条件准备完毕
                long nMsgId = Convert.ToInt64(_objCloudMsgInfoInDb.MsgId);
                // 收集解析完毕的信息域
                AutoGenerateRichMediaMap(nMsgId, sRichMediaDataPath);
                // 体现到界面上
                bRet = true;
                RichMediaPic.Dispatcher.BeginInvoke(new Action(() =>
                {
                    DialogHelper.RefreshUIVisibility(RichMediaPic, true, false, 0.4);
                    // The bitmap is decoded at the Image control's width and height; a null result
                    // leaves the previous source in place.
                    BitmapImage  bitmapImage = DialogHelper.GetBitmapImageByStream(sPicFile, (int)RichMediaPic.Width, (int)RichMediaPic.Height);
                    if (bitmapImage == null)
                    {
                        return;
                    }
                    RichMediaPic.Source = bitmapImage;
                    bitmapImage = null;
                }));
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return bRet;
        }


        /// <summary>
        /// The container starts with 4 bytes of decimal text giving the JSON header's length, then
        /// the header, then payloads in order. For example, "0042" means a 42-byte header; count 2
        /// with data [{"length0":1000},{"length1":500}] yields 0.jpg of 1000 bytes, 1.jpg of 500
        /// bytes and Pic.md holding "2".
        /// </summary>
        private void ParseCloudRichMediaDataToPic(string sRichMediaDataPath, string sRichMediaDataFile)
        {
            try
            {
                if (StringHelper.IsEmpty(ref sRichMediaDataFile))
                {
                    return;
                }
                if (!File.Exists(sRichMediaDataFile))
                {
                    return;
                }
                bool bIsNeedReload = false;
                int nFileLength = 0;
                int nHeadCountLen = 0;
                string sHeadCountLen = string.Empty;
                byte[] temp4 = new byte[4];
                byte[] temp = null;
                byte[] temp2 = null;
                // bIsNeedReload is true only after a full split or the single-file fallback; every
                // other exit, including the early returns, deletes temp.file in the finally block
                // so the next load downloads it again.
                using (FileStream fs = new FileStream(sRichMediaDataFile, FileMode.Open))
                {
                    try
                    {
                        nFileLength = (int)fs.Length;
                        if (nFileLength <= 4)
                        {
                            // A file of 4 bytes or fewer cannot hold a header, so it is deleted
                            // through the finally block.
                            return;  //总数据小于4字节直接返回
                        }
                        fs.Read(temp4, 0, 4);        //将源数据中前4字节赋值到temp数组
                        // Encoding.Default decodes the length bytes; zero padding and spaces are
                        // removed before the number check.
                        sHeadCountLen = Encoding.Default.GetString(temp4);      //将头协议数据最长长度转换为string
                        sHeadCountLen = sHeadCountLen.Trim().Replace("\0", "");
                        // 针对数据不是标准，可能是大文件一次性传输的方式
                        if (!NumberValidationRule.CheckNumberRegex(sHeadCountLen, 4, "", false,
                             0, int.MaxValue))
                        {
                            // 将文件置为有效状态即可, 存放一个相同文件，数量位 "1"，否则，图片始终不会加载
                            temp2 = Encoding.Default.GetBytes("1");
                            // When the first 4 bytes are not a number, the whole file is taken as
                            // one picture: Pic.md gets "1" and the file is copied to 0.jpg,
                            // overwriting any earlier copy.
                            using (FileStream fs2 = new FileStream(Path.Combine(sRichMediaDataPath, _sParsedPicToLocalFileName),
                                FileMode.Create))
                            {
                                fs2.Write(temp2, 0, temp2.Length);
                            }
                            string sSingFile = sRichMediaDataPath + @"0" + _sDefaultSavePicNameEx;
                            File.Copy(sRichMediaDataFile, sSingFile, true);
                            bIsNeedReload = true;
                            return;
                        }
                        nHeadCountLen = Convert.ToInt32(sHeadCountLen);  //计算头协议数据长度
                                                                         // 错误数据
                        if (nHeadCountLen > nFileLength - 4 || nHeadCountLen <= 0)
                        {
                            return;
                        }
                        temp = new byte[nHeadCountLen];      //根据头协议长度设置temp数组的长度
                        fs.Read(temp, 0, nHeadCountLen);     //将头协议数据赋值到temp数组
                        sHeadCountLen = Encoding.Default.GetString(temp4);      //将头协议数据最长长度转换为string
                        RichMediaHeadProtocol objRichMediaHeadProtocol = JsonConvert.DeserializeObject<RichMediaHeadProtocol>(Encoding.Default.GetString(temp));
                        if (objRichMediaHeadProtocol == null || objRichMediaHeadProtocol.count == null ||
                            objRichMediaHeadProtocol.data == null || objRichMediaHeadProtocol.msgid == null)
                        {
                            return;
                        }
                        // count, data and msgid must all be present; a count of zero or less stops
                        // before Pic.md is written, so the row stays unparsed.
                        int nMsgCount = Convert.ToInt32(objRichMediaHeadProtocol.count);
                        if (nMsgCount <= 0)
                        {
                            return;
                        }

                        // 将文件总个数写入文件中，方便后续读取
                        sHeadCountLen = nMsgCount.ToString();
                        // Pic.md is written before any payload is extracted, so it exists even if
                        // a later payload fails.
                        temp2 = Encoding.Default.GetBytes(sHeadCountLen);
                        using (FileStream fs2 = new FileStream(Path.Combine(sRichMediaDataPath, _sParsedPicToLocalFileName),
                            FileMode.Create))
                        {
                            fs2.Write(temp2, 0, temp2.Length);
                        }

                        int nMedialLength = 0;
                        string _sMedialLengthStart = "length";
                        // Payloads are read one after another from the stream position the header
                        // left; an entry's failure is logged and the loop moves to the next index.
                        for (int j = 0; j < nMsgCount; j++)
                        {
                            try
                            {
                                // The length key carries the entry index, so entry 0 is read from
                                // "length0" and entry 1 from "length1".
                                string sMedialLengthType = _sMedialLengthStart + j.ToString();
                                if (objRichMediaHeadProtocol.data[j] == null || !objRichMediaHeadProtocol.data[j].HasValues)
                                {
                                    continue;
                                }
                                sHeadCountLen = objRichMediaHeadProtocol.data[j][sMedialLengthType].ToString();
                                nMedialLength = Convert.ToInt32(sHeadCountLen);
                                if (nMedialLength <= 0)
                                {
                                    continue;
                                }
                                temp2 = new byte[nMedialLength];      //根据头协议长度设置temp数组的长度
                                fs.Read(temp2, 0, nMedialLength);     //将头协议数据赋值到temp数组
                                // Each payload overwrites <folder><index>.jpg, with the same
                                // extension whatever the source type.
                                using (FileStream fs2 = new FileStream(sRichMediaDataPath + j.ToString() + _sDefaultSavePicNameEx,
                                    FileMode.Create))
                                {
                                    fs2.Write(temp2, 0, temp2.Length);
                                }
                            }
                            catch (Exception ex)
                            {
                                ExceptionHelper.ExceptionParser(false, ref ex);
                            }
                        }
                        bIsNeedReload = true;
                    }
                    catch (Exception ex)
                    {
                        ExceptionHelper.ExceptionParser(false, ref ex);
                    }
                    finally
                    {
                        try
                        {
                            if (!bIsNeedReload)
                            {
                                // The stream is closed before deletion, as the file cannot be
                                // deleted while this handle holds it open.
                                fs.Close();
                                File.Delete(sRichMediaDataFile);
                            }
                        }
                        catch (Exception ex)
                        {
                            ExceptionHelper.ExceptionParser(false, ref ex);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// Only message type 19 goes on. A message whose ImageBaseInfoIdEx is "0" always plays.
        /// Otherwise playback needs bIsNormalCycle: when the end hour is above the start hour it is
        /// set at any hour, and when the window wraps, for example start 22 and end 7, it holds at
        /// 23 or 3 but not at 12.
        /// </summary>
        public void PlayHumanFaceDetectedSound()
        {
            try
            {
                if (_objCloudMsgInfoInDb == null)
                {
                    return;
                }
                // 仅针对静音时段 仅针对人脸识别动作播放语音提示
                if (_objCloudMsgInfoInDb.MsgType != 19)
                {
                    return;
                }
                bool bIsNormalCycle = false;
                if (_objCloudMsgInfoInDb.ImageBaseInfoIdEx != "0")
                {
                    if (VMSViewDefines._nAIFaceFullAlertEndHour > VMSViewDefines._nAIFaceFullAlertStartHour)
                    {
                        bIsNormalCycle = true;
                    }
                    else
                    {
                        if (DateTime.Now.Hour < VMSViewDefines._nAIFaceFullAlertEndHour ||
                            DateTime.Now.Hour >= VMSViewDefines._nAIFaceFullAlertStartHour)
                        {
                            bIsNormalCycle = true;
                        }
                    }
                }
                // 组默是非静音时段，仅针对静音时段处理
                if (_objCloudMsgInfoInDb.ImageBaseInfoIdEx != "0" && !bIsNormalCycle)
                {
                    return;
                }
                // 后续语音提示播报！
                string sHumanFaceAudio = Path.Combine(GlobalDefines._sAppPath, "Resources/Sound/humanface.wav");
                // The wav file must exist even when the title is spoken instead, because this
                // check comes before both branches.
                if (!File.Exists(sHumanFaceAudio))
                {
                    return;
                }
                // A title that passes the AlphaNumberZHCN rule over its whole length plays the wav
                // file; any other title is read aloud by the speech synthesizer. A null title
                // throws and is caught.
                if (RegexValidationRule.DoRegex(false, "", RegexRuleType.AlphaNumberZHCN, _objCloudMsgInfoInDb.Title, 1, _objCloudMsgInfoInDb.Title.Length))
                {
                    // 播报语音提示，这里无法与　Task 结合执行，否则不会播报
                    using (WaveStream waveStream = new WaveFileReader(sHumanFaceAudio))
                    using (WaveOutEvent waveOutEvent = new WaveOutEvent())
                    {
                        waveOutEvent.Init(waveStream);
                        waveOutEvent.Play();
                        // Playback is asynchronous, so the thread polls every 100 ms until the
                        // state leaves Playing, which keeps the output device alive until the
                        // sound ends.
                        while (waveOutEvent.PlaybackState == NAudio.Wave.PlaybackState.Playing)
                        {
                            Task.Delay(100).Wait();
                        }
                    }
                }
                else
                {
                    // 播报语音提示，这里无法与　Task 结合执行，否则不会播报
                    using (SpeechSynthesizer speechSynthesizer = new SpeechSynthesizer())
                    {
                        // Picks the installed voice that best matches the female and teen hints;
                        // Speak blocks until the title has been spoken.
                        speechSynthesizer.SelectVoiceByHints(VoiceGender.Female, VoiceAge.Teen);
                        speechSynthesizer.Rate = 0;
                        speechSynthesizer.Speak(_objCloudMsgInfoInDb.Title);
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }
        /// <summary>
        /// The saved width, checkbox state and time text are set even without message data; device
        /// name, read border, type translation and description need _objCloudMsgInfoInDb.
        /// </summary>
        private void InitCloudMsgUI()
        {
            try
            {
                // 初始化首次宽度，为后续宽度存储防止切换异常
                _objDeleteFilterGridLen = IsShowDeleteColumnDefinition.Width;
                IsShowDeleteColumnDefinition.Width = new GridLength(5);
                IsShowDeleteBtn.IsChecked = _bIsSelected;
                MsgTriggerDateText.Text = _objMsgTime.ToString("yyyy-MM-dd HH:mm:ss");
                if (_objCloudMsgInfoInDb == null)
                {
                    return;
                }



                string sDevName = _sDevName;
                ///// 增加云存储视图专用逻辑，解析出通道号出来
                //  '183136_10_480p:-CH2 Motion Detection'
                // 云存储视图需保证字段属性中有效信息
                if (_objCloudMsgInfoInDb.Description != null && _objCloudMsgInfoInDb.Description.Length > 0
                    && _objCloudMsgInfoInDb.Description.Contains(":-CH", StringComparison.OrdinalIgnoreCase))
                {
                    string sSonDevChInfo = string.Empty; // 183136_10_480p:-CH 2 Motion Detection
                    string[] sTemps = _objCloudMsgInfoInDb.Description.ToUpper().Split(':');
                    if (sTemps != null && sTemps.Length > 1)
                    {
                        sSonDevChInfo = sTemps[1].Split(' ')[0]; // -CH 2
                        sSonDevChInfo = sSonDevChInfo.Replace("-", "_");
                        sDevName += sSonDevChInfo;
                    }
                }
                DeviceNameText.Text = sDevName;
                // Only unread messages get the red border; read ones keep the border set in XAML.
                if (!_objCloudMsgInfoInDb.IsReaded)
                {
                    MsgReadStatusBorder.BorderBrush = VMSViewDefines._redbrush;
                }
                string sVMSMsgTitle;
                // The translated type is stored on the shared module; the translated title output
                // is not used here.
                _objCloudMsgUIModule._CloudMsgTypeInVMS = CloudMsgUIModule.TranslateMsgToVMSType(_objCloudMsgInfoInDb.MsgType, _objCloudMsgInfoInDb.Title,
                    out sVMSMsgTitle);

                MsgTriggerDetailText.Text = _objCloudMsgInfoInDb.Description;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        // 将云消息设置为已读状态
        public void SetMsgReadedStatusOnly()
        {
            try
            {
       
                // Uses BeginInvoke so it can be called from any thread; it changes only the border
                // colour and leaves the database untouched.
                MsgReadStatusBorder.Dispatcher.BeginInvoke(new Action(()=> {
                    MsgReadStatusBorder.BorderBrush = VMSViewDefines._grayborderbrush;
                }));
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        // 将消息设置为已读状态
        private void HandleClickMsgToMarkReaded(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (_objCloudMsgInfoInDb == null)
                {
                    return;
                }

                // The border turns gray before the database write, so the row looks read even if
                // UpdateCloudMsgs throws.
                SetMsgReadedStatusOnly();

                _objCloudMsgInfoInDb.IsReaded = true;
                // IsReaded is set on the same object this row holds, so later reads in this
                // control see the read state.
                CloudMsgUniqueModule.UpdateCloudMsgs(ref _objCloudMsgInfoInDb);
                
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            finally
            {
                try
                {
                    HandleMsgReaded?.Invoke();
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ref ex);
                }
            }
        }
        private void HandleClickSelect(object sender, RoutedEventArgs e)
        {
            try
            {
                // A three-state checkbox can report null; that counts as not selected.
                bool bIsSelected = IsShowDeleteBtn.IsChecked ?? false;
                HandleMsgSelectChg?.Invoke(_nMsgId, bIsSelected);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        // 显示富媒体信息告警详情
        private void HandleShowRichMedia(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Popups never open the detail dialog; list rows open a modal RichMediaPopupView
                // for this message id and block here until it closes.
                if (_bIsCreateForPushPopup)
                {
                    return;
                }
                RichMediaPopupView objRichMediaPopupView = new RichMediaPopupView(_nMsgId);
                objRichMediaPopupView.ShowDialog();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        private void HandleRecallDownloadGif(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Clicks are ignored while ReloadMsgPicDependOnGrid is visible; it becomes visible
                // here and is hidden again only by GetCloudPicSource's failure branch, so one
                // retry runs at a time.
                if (ReloadMsgPicDependOnGrid == null || ReloadMsgPicDependOnGrid.Visibility == Visibility.Visible)
                {
                    return;
                }
                DialogHelper.RefreshUIVisibility(ReloadMsgPicDependOnGrid, true, false, 0.4);
                PushPicSourceLoadTask();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }
    }
}
