/*
 * Holds the data types a video management client passes between its database layer, device list,
 * video player and decoder. These are playback file rows, wrappers that fill log and account
 * database records, device grid rows, frame buffers, snapshot command options, device keys for the
 * player, and a lazily created global holder. DevKeysInPlayer, a device unique key plus a channel,
 * is embedded in DeviceViewKeys and DevInfoInPlayer. StreamFrameDatas works in one of two modes: a
 * pinned managed frame set by LockAllInOneFrame, or unmanaged Y0/Y1/U/V planes sized by
 * AllocBuffer. ResetBufferIntPtr releases memory according to whichever mode was last used. Most
 * methods catch exceptions and pass them to ExceptionHelper.ExceptionParser(false, ex) instead of
 * letting them reach the caller.
 */
using System;
using System.Collections.Concurrent;
using System.Runtime.InteropServices;
using System.Windows;
using VMSDatabase.Model.Database;
using CynoNia.Model.WinApi;
using CynoNia.SDK;
using CynoNia.Model.Wins;

namespace CynoNia.Defines
{
    /// <summary>
    /// Property bag for one playback file entry: a display number, name, start time text and type
    /// string, plus the DateTime range and device playback info it came from.
    /// </summary>
    public class FileStyleRecordInfos
    {
        public int Number { get; set; }
        public string FileName { get; set; }
        public string StartTime { get; set; }
        public string Type { get; set;}

        public DateTime objBeginTime { get; set; }
        public DateTime objEndTime { get; set; }

        public DevPlaybackInfos objPlaybackFileInfos { get; set; }
    }

    /// <summary>
    /// Fills a LogInfosInDb record. SetLogInfosInDb must be called first; otherwise SetVMSLog
    /// dereferences a null field, and the exception is caught and reported with nothing written.
    /// </summary>
    public class DbLogInfosShell
    {
        public LogInfosInDb _objLogInfosInDb = null;
        public void SetLogInfosInDb(LogInfosInDb objDbLogInfosShell)
        {
            try
            {
                _objLogInfosInDb = objDbLogInfosShell;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ex);
            }
        }

        public void SetVMSLog(VMSLogContentType nLogType,string sDetail)
        {
            try
            {
                // The enum is stored as its integer value, since the record's OperationType is an
                // int.
                _objLogInfosInDb.OperationType = (int)nLogType;
                // A null detail is written as an empty string, so OperationEx never receives null
                // from this method.
                _objLogInfosInDb.OperationEx = sDetail ?? ""; 
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ex);
            }
        }
    }

    /// <summary>
    /// Fills derived fields of an AccountInfoInDb record. Call SetAccountInfoInDb, then
    /// GenerateRelatedInfos; PreJobAboutNextNewAccount clears keys before the next account is
    /// prepared.
    /// </summary>
    public class DbAccountInfoShell
    {
        public AccountInfoInDb _objAccountInfoInDb = null;

        public void SetAccountInfoInDb(AccountInfoInDb objAccountInfoInDb)
        {
            try
            {
                _objAccountInfoInDb = objAccountInfoInDb;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ex);
            }
        }

        /// <summary>
        /// Returns false only when no record has been set. Otherwise it normalizes the privilege,
        /// sets its display name and then tries to build the unique key.
        /// </summary>
        public bool GenerateRelatedInfos()
        {
            try
            {
                if (_objAccountInfoInDb == null)
                {
                    return false;
                }

                // Admin and operator get their localized names. Any other stored value, such as an
                // unknown integer, is rewritten to visitor so that Privilege and PrivilegeName
                // agree.
                switch (_objAccountInfoInDb.Privilege)
                {
                    case (int)AccountPrivilege.ePriName_Admin:
                        _objAccountInfoInDb.PrivilegeName = LanguageDefines._objAdmin.ToString();
                        break;
                    case (int)AccountPrivilege.ePriName_Operator:
                        _objAccountInfoInDb.PrivilegeName = LanguageDefines._objOperator.ToString();
                        break;
                    default:
                        _objAccountInfoInDb.Privilege = (int)AccountPrivilege.ePriName_Visitor;
                        _objAccountInfoInDb.PrivilegeName = LanguageDefines._objVisitor.ToString();
                        break;
                }

                // Runs after the privilege is settled. The key does not depend on it, and its
                // result is not checked here.
                GenerateUniqueKey();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ex);
            }

            return true;
        }

        /// <summary>
        /// Clears UniqueKey, OperateKey and Password. The next GenerateUniqueKey then builds a new
        /// key from a new OperateKey instead of keeping the previous account's key.
        /// </summary>
        public void PreJobAboutNextNewAccount()
        {
            try
            {
                _objAccountInfoInDb.UniqueKey = "";
                _objAccountInfoInDb.OperateKey = "";
                _objAccountInfoInDb.Password = "";
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ex);
            }
        }

        /// <summary>
        /// Builds UniqueKey from OperateKey and AccountScope. Returns true if a key exists or was
        /// made, and false when there is no record, no OperateKey or an exception.
        /// </summary>
        private bool GenerateUniqueKey()
        {
            try
            {
                if (_objAccountInfoInDb == null)
                {
                    return false;
                }

                // A non-empty key is left as is, so repeated calls never change an existing key.
                if (_objAccountInfoInDb.UniqueKey != null
                    && _objAccountInfoInDb.UniqueKey.Length > 0)
                {
                    return true;
                }

                // Without an OperateKey there is nothing to build the key from.
                if (StringHelper.IsEmpty(_objAccountInfoInDb.OperateKey))
                {
                    return false;
                }

                // Example: OperateKey "abc" and an AccountScope that prints as 2 give the
                // UniqueKey "abc_2".
                _objAccountInfoInDb.UniqueKey = _objAccountInfoInDb.OperateKey + "_" + _objAccountInfoInDb.AccountScope.ToString();

                return true;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ex);
            }

            return false;
        }
    }
    /// <summary>
    /// Row data for a device in the device grid: its IP, formatted unique ID and MAC, plus a
    /// counter of times it was not in a search result.
    /// </summary>
    public class DataGridItemInfo
    {
        /// <summary>
        /// 最多未被SDK搜索到次数
        /// </summary>
        public const uint _nMaxNotInSearchCountToRfsUI = 8u;

        /// <summary>
        /// 最多连续ping不通次数
        /// </summary>
        public const uint _nMaxPingFailCountToRfsUI = 6u;
        /// <summary>
        /// A uint counter that starts at 0. The two constants above give limits for search misses
        /// and ping failures.
        /// </summary>
        public uint _nNotInSearchListCount { get; set; }

        /// <summary>
        /// 设备IP
        /// </summary>
        public string _sIP { get; set; }

        /// <summary>
        /// 设备唯一格式化ID
        /// </summary>
        public string _sUid { get; set; }

        /// <summary>
        /// 设备MAC
        /// </summary>
        public string _sMac { get; set; }


        /// <summary>
        /// 构造函数
        /// </summary>
        public DataGridItemInfo()
        {
            try
            {
                // The strings start empty, not null, so grid bindings and comparisons see "" for a
                // new row.
                _sIP = "";
                _sUid = "";
                _sMac = "";
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ex);
            }
        }

        /// <summary>
        /// 从实时搜索数据包、数据库的相关设备信息数据类型到当前数据类型数据的拷贝
        /// </summary>
        public void CopyDatas(ref DevInfoFromSearchNDb objDevInfoFromSearchNDb)
        {
            try
            {
                // The three values are copied straight from the search/database record, including
                // any null they hold.
                _sIP = objDevInfoFromSearchNDb._IP;
                _sUid = objDevInfoFromSearchNDb._UID;
                _sMac = objDevInfoFromSearchNDb._MAC;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ex);
            }
        }
    }

    /// <summary>
    /// Frame buffers for one video stream. They hold either a pinned managed frame exposed through
    /// _ptrStreamAllInOne, or four unmanaged planes (Y0, Y1, U, V) that grow and are reused across
    /// frames.
    /// </summary>
    public class StreamFrameDatas
    {
        /// <summary>
        /// Set by AllocBuffer. ResetBufferIntPtr frees the plane memory only while this is true.
        /// </summary>
        private bool _bIsYUVInAllocMode = false;
        /// <summary>
        /// The height and stride of the last AllocBuffer call. A larger value on a later call
        /// forces the matching planes to be reallocated.
        /// </summary>
        private int _nAllocVideoHeight = 0, _nAllocVideoStride = 0;
        public IntPtr _ptrY0Buffer = IntPtr.Zero, _ptrUBuffer = IntPtr.Zero, _ptrY1Buffer = IntPtr.Zero, _ptrVBuffer = IntPtr.Zero, _ptrHardwareDecodeSurface = IntPtr.Zero;
        public bool _bIsHardwareDecode = false;
        /// <summary>
        /// The handle starts out allocated, pinning a boxed IntPtr.Zero. LockAllInOneFrame frees it
        /// before pinning a real frame.
        /// </summary>
        public GCHandle _objGCHandle = GCHandle.Alloc(IntPtr.Zero, GCHandleType.Pinned);
        /// <summary>
        /// _ptrStreamAllInOne的所指向的整帧宽度
        /// </summary>
        public int _nStreamY0Width, _nStreamUWidth, _nStreamY1Width, _nStreamVWidth, _nStreamWidth, _nStreamHeight, _nStreamAllInOne, _nBufferSizeInClient;
        /// <summary>
        /// Reused receive buffer handed out by AllocBufferInClient. Its length is header plus body
        /// of the largest request that caused a reallocation.
        /// </summary>
        public byte[] _byteBufferInClient = null;
        public IntPtr _ptrStreamAllInOne = IntPtr.Zero;

        /// <summary>
        /// Zeroing the widths makes the next AllocBuffer see every positive width as growth, so all
        /// four planes are allocated again after a reset.
        /// </summary>
        public void ResetBufferIntPtr()
        {
            try
            {
                _nStreamY0Width = 0;
                _nStreamY1Width = 0;
                _nStreamUWidth = 0;
                _nStreamVWidth = 0;

                // Y0, Y1, U and V memory is freed here only after AllocBuffer has set alloc mode;
                // otherwise the pointers are just cleared.
                if (_ptrY1Buffer != IntPtr.Zero && _bIsYUVInAllocMode)
                    Marshal.FreeHGlobal(_ptrY1Buffer);
                _ptrY1Buffer = IntPtr.Zero;
                if (_ptrY0Buffer != IntPtr.Zero && _bIsYUVInAllocMode)
                    Marshal.FreeHGlobal(_ptrY0Buffer);
                _ptrY0Buffer = IntPtr.Zero;
                if (_ptrUBuffer != IntPtr.Zero && _bIsYUVInAllocMode)
                    Marshal.FreeHGlobal(_ptrUBuffer);
                _ptrUBuffer = IntPtr.Zero;
                if (_ptrVBuffer != IntPtr.Zero && _bIsYUVInAllocMode)
                    Marshal.FreeHGlobal(_ptrVBuffer);
                _ptrVBuffer = IntPtr.Zero;
                // The pinned handle is freed only while _ptrStreamAllInOne is set, that is, after
                // LockAllInOneFrame and before an AllocBuffer call clears the pointer.
                if (_ptrStreamAllInOne != IntPtr.Zero)
                {
                    _objGCHandle.Free();
                    _ptrStreamAllInOne = IntPtr.Zero;
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ex);
            }
        }

        /// <summary>
        /// A new array is made only when the body size exceeds the last recorded body size or no
        /// array exists. The header length is added to the size but not compared. Example: bodies
        /// 100, 50, 80 allocate 100+h, keep it for 50, then allocate again for 80, because the
        /// recorded size became 50.
        /// </summary>
        public void AllocBufferInClient(int nProtocolHeaderLen,int nBodyDataTotalSize, out byte[] byteBuffer)
        {
            byteBuffer = null;
            try
            {
                if (_nBufferSizeInClient < nBodyDataTotalSize || _byteBufferInClient == null)
                {
                    _byteBufferInClient = new byte[nProtocolHeaderLen + nBodyDataTotalSize];
                }
                _nBufferSizeInClient = nBodyDataTotalSize;
                byteBuffer = _byteBufferInClient;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ex);
            }
        }

        public void LockAllInOneFrame(in byte[] byteFrameData)
        {
            try
            {
                // A null or empty frame is ignored, and the previously pinned frame stays in
                // place.
                if (byteFrameData == null || byteFrameData.Length == 0)
                {
                    return;
                }
                if (_objGCHandle.IsAllocated)
                {
                    // Only one array is pinned at a time, so the old handle is released before the
                    // new frame is pinned.
                    _objGCHandle.Free();
                }
                _nStreamAllInOne = byteFrameData.Length;
                // Pinning keeps the array fixed in memory and alive. _ptrStreamAllInOne stays
                // valid until the next lock or a reset.
                _objGCHandle = GCHandle.Alloc(byteFrameData, GCHandleType.Pinned);
                _ptrStreamAllInOne = _objGCHandle.AddrOfPinnedObject();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ex);
            }
        }

        /// <summary>
        /// 分配各个缓冲区
        /// </summary>
        public void AllocBuffer(int nYWidth, int nUWidth, int nVWidth, int nVideoHeight, int nVideoStride)
        {
            // Y planes are sized width × height and reallocated when their width or the height
            // grows. U and V are sized width × stride and reallocated when their width or the
            // stride grows. Smaller requests keep the larger blocks.
            try
            {
                // Switches to plane mode, so ResetBufferIntPtr will free these blocks, and drops
                // the all-in-one pointer.
                _bIsYUVInAllocMode = true;
                _ptrStreamAllInOne = IntPtr.Zero;
                // The growth flags must be computed before the stored height and stride are
                // overwritten, or growth would never be detected.
                bool bHeightGrown = _nAllocVideoHeight < nVideoHeight;
                bool bStrideGrown = _nAllocVideoStride < nVideoStride;
                _nAllocVideoHeight = nVideoHeight;
                _nAllocVideoStride = nVideoStride;
                //Y0
                if (_nStreamY0Width < nYWidth || bHeightGrown)
                {
                    if (_ptrY0Buffer != IntPtr.Zero)
                    {
                        Marshal.FreeHGlobal(_ptrY0Buffer);
                        _ptrY0Buffer = IntPtr.Zero;
                    }

                    // Example: a Y width of 1920 and a height of 1080 allocate 2,073,600 bytes.
                    _ptrY0Buffer = Marshal.AllocHGlobal(nYWidth * nVideoHeight);
                }
                // The current width is stored even when smaller, so a later return to a larger
                // width reallocates.
                _nStreamY0Width = nYWidth;
                //Y1
                if (_nStreamY1Width < nYWidth || bHeightGrown)
                {
                    if (_ptrY1Buffer != IntPtr.Zero)
                    {
                        Marshal.FreeHGlobal(_ptrY1Buffer);
                        _ptrY1Buffer = IntPtr.Zero;
                    }

                    _ptrY1Buffer = Marshal.AllocHGlobal(nYWidth * nVideoHeight);
                }
                _nStreamY1Width = nYWidth;

                //U
                if (_nStreamUWidth < nUWidth || bStrideGrown)
                {
                    if (_ptrUBuffer != IntPtr.Zero)
                    {
                        Marshal.FreeHGlobal(_ptrUBuffer);
                        _ptrUBuffer = IntPtr.Zero;
                    }

                    // Example: a U width of 960 and a stride of 540 allocate 518,400 bytes.
                    _ptrUBuffer = Marshal.AllocHGlobal(nUWidth * nVideoStride);
                }
                _nStreamUWidth = nUWidth;
                //V
                if (_nStreamVWidth < nVWidth || bStrideGrown)
                {
                    if (_ptrVBuffer != IntPtr.Zero)
                    {
                        Marshal.FreeHGlobal(_ptrVBuffer);
                        _ptrVBuffer = IntPtr.Zero;
                    }

                    _ptrVBuffer = Marshal.AllocHGlobal(nVWidth * nVideoStride);
                }
                _nStreamVWidth = nVWidth;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ex);
            }
        }
    }
    /// <summary>
    /// Options for one player command: whether to show a popup notice, whether to save one key
    /// frame as a picture, how many frames to wait for a key frame, and the output file names.
    /// </summary>
    public class PlayerExCmdParams
    {
        /// <summary>
        /// 最大取关键帧帧数限制，超出此限制无论是否能满足选项条件都将停止抓拍（防止旁路预览CPU占用率不正常的上升情况，比如因抓不到关键帧而抓拍导致CPU占用率升高）
        /// </summary>
        public const int _nMaxDelaySnapAtNum = 2;

        /// <summary>
        /// 是否需要在播放器的主界面弹出界面透明化提示
        /// </summary>
        public bool bIsPopupNotifyMsg = false;
        /// <summary>
        /// 是否存1帧关键帧为jpg图
        /// </summary>
        public bool bIsSaveOneKeyFrameToPic = false;
        /// <summary>
        /// 延时保存IFrameToPic的关键帧数目，如果当前帧不是关键帧则再等待这么多帧，关键帧到来时立马强制抓图；如果连续这么多帧都不是关键帧则自动强制抓一帧图片
        /// </summary>
        public int nDelaySnapAtNum = _nMaxDelaySnapAtNum;
        /// <summary>
        /// Names of the thumbnail and picture files used when a snapshot is saved.
        /// </summary>
        public string sThumbnailName = "";
        public string sPicName = "";

        /// <summary>
        /// 重置抓拍标志 
        /// </summary>
        public void ResetToNoSnapFlag()
        {
            try
            {
                // Restores the countdown to its maximum of 2 and turns snapshot saving off.
                nDelaySnapAtNum = _nMaxDelaySnapAtNum;
                bIsSaveOneKeyFrameToPic = false;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ex);
            }
        }

        /// <summary>
        /// Copies the popup flag, the save flag and both names, but not nDelaySnapAtNum, so the
        /// countdown keeps this instance's value. A null source raises an exception that is caught
        /// and reported.
        /// </summary>
        public void SetPlayerExCmdParams(ref PlayerExCmdParams objPlayerExCmdParams)
        {
            try
            {
                bIsPopupNotifyMsg = objPlayerExCmdParams.bIsPopupNotifyMsg;
                bIsSaveOneKeyFrameToPic = objPlayerExCmdParams.bIsSaveOneKeyFrameToPic;
                sPicName = objPlayerExCmdParams.sPicName;
                sThumbnailName = objPlayerExCmdParams.sThumbnailName;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ex);
            }
        }
    }
    /// <summary>
    /// Identifies a video source in the player by device unique key and channel number.
    /// </summary>
    public class DevKeysInPlayer
    {
        public string _sDevUniqueKey = "";
        /// <summary>
        /// DVR通道
        /// </summary>
        public int _nDevChannel = 0;

        /// <summary>
        /// Treats a null object or an empty unique key as empty. The channel is not considered.
        /// </summary>
        public static bool IsEmpty(in DevKeysInPlayer objDevKeysInPlayer)
        {
            try
            {
                if (objDevKeysInPlayer == null
                    || StringHelper.IsEmpty(objDevKeysInPlayer._sDevUniqueKey))
                {
                    return true;
                }
                return false;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ex);
            }
            return true;
        }

        public void CopyDatas(DevKeysInPlayer objDevKeysInPlayer)
        {
            try
            {
                // With a null source the null channel cannot be cast to int. The exception is
                // caught, and both fields keep their old values.
                _nDevChannel = (int)objDevKeysInPlayer?._nDevChannel;
                _sDevUniqueKey = objDevKeysInPlayer?._sDevUniqueKey;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ex);
            }
        }

        /// <summary>
        /// Sets both fields directly. Unlike IsEmpty, no check is made on the key.
        /// </summary>
        public void CopyDatas(int nDevChannel, string sDevUniqueKey)
        {
            try
            {
                _nDevChannel = nDevChannel;
                _sDevUniqueKey = sDevUniqueKey;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ex);
            }
        }

        public string GetDevOperateKey()
        {
            try
            {
                // Example: key "ABC" and channel 3 give "ABC+|+3".
                return _sDevUniqueKey + "+|+" + _nDevChannel.ToString();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ex);
            }
            return "";
        }

        public string GetDevOperateKeyForLog()
        {
            try
            {
                // Pads the key with '0' to at least 16 characters and keeps the first 8. For
                // example, "A1B2" on channel 3 gives "A1B20000+|+3". A null key throws, and the
                // method returns "".
                return _sDevUniqueKey.PadRight(16, '0').Substring(0, 8) + "+|+"
                    + _nDevChannel.ToString();
            }
            catch (Exception ex)
            { ExceptionHelper.ExceptionParser(false, ex); }
            return "";
        }
    }
    /// <summary>
    /// Keys a device view uses: its index in the search list, login key, MAC, display name, player
    /// keys, usable NVR channels by number and SDK device type.
    /// </summary>
    public class DeviceViewKeys
    {
        /// <summary>
        /// 实时搜索到的下标
        /// </summary>
        public int _nIndexInSearch = 0;
        /// <summary>
        /// 最前端设备回放时间
        /// </summary>
        public DateTime _objFormostPlaybackTime;
        /// <summary>
        /// 登陆用的KEY
        /// </summary>
        public string _sDevOperateKey = null;
        /// <summary>
        /// 设备唯一MAC
        /// </summary>
        public string _sDevMac = null;
        public string _sDevShowName;
        /// <summary>
        /// 实时RTSP视频源KEY(可以为单通道设备和NVR设备)
        /// </summary>
        public DevKeysInPlayer _objDevKeysInPlayer = new DevKeysInPlayer();
        /// <summary>
        /// 内置NVR那些可以进行操作的通道，作为DevSmartKey
        /// </summary>
        public ConcurrentDictionary<int, RecordChanAbility> _dicNVRUniqueOperateChans
            = new ConcurrentDictionary<int, RecordChanAbility>();

        /// <summary>
        /// RTSP流媒体转发工具终端辨别符
        /// </summary>
        public SDKDefinedDevType _nSDKDefinedDevType;

        /// <summary>
        /// True only when the object, its player keys and their unique key are all present.
        /// </summary>
        public static bool IsDevInfosNotNull(ref DeviceViewKeys objDeviceViewKeys)
        {
            try
            {
                if (objDeviceViewKeys == null ||
                    objDeviceViewKeys._objDevKeysInPlayer == null
                    || StringHelper.IsEmpty(objDeviceViewKeys._objDevKeysInPlayer._sDevUniqueKey)
                    )
                {
                    return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ex);
            }
            return false;
        }

        public void InitDevInfos(ref DevInfoInDb objDevInfoInDb)
        {
            try
            {
                // Channel 0 is set first. This method fills only the unique key, login key, name
                // and type from the database record.
                _objDevKeysInPlayer._nDevChannel = 0;

                // With a null record the ?. operators leave the unique key, login key and name
                // null.
                _objDevKeysInPlayer._sDevUniqueKey = objDevInfoInDb?.DevMapUniqueKey;

                _sDevOperateKey = objDevInfoInDb?.DevOperateUniqueKey;
                _sDevShowName = objDevInfoInDb?.Name;
                // When the record or its DevType is null, 1000 is cast to SDKDefinedDevType
                // instead.
                _nSDKDefinedDevType = (SDKDefinedDevType)(objDevInfoInDb?.DevType??1000);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ex);
            }
        }
    }

    /// <summary>
    /// Player-side state of one device connection: render scale, player and focus-line channels,
    /// group, IP, play position, focus list style, and a private key object.
    /// </summary>
    public class DevInfoInPlayer
    {
        /// <summary>
        /// 对于NVR：nRenderScaleRatio是主码流数据预览有关的CODEC分辨率倍数（视频缓冲区大小、图像质量递减（数码倍增、耗CPU）），如果nDevChannel==-1（主机本机）则nRenderScaleRatio永远为1
        /// 对于MD：nRenderScaleRatio是该SERVER下全部通道的播放分辨率倍数
        /// 对于单通道直连设备（NVR直连设备 或IPC/MD直连设备）：nRenderScaleRatio是主码流数据预览有关的CODEC分辨率倍数（视频缓冲区大小、图像质量递减（数码倍增、耗CPU））
        /// 配置文件中会持久化保存
        /// 未执行视频预览之前，即始终为0（因为当前连接最多的情况是try setting的某几个连接，此时分辨率倍数是无意义的，视频预览会复位分辨率倍数的，复位后才生效）
        /// 
        /// !!! 不同连接切换前先置为0的原因是判断该通道是否正在预览视频 !!!
        /// </summary>
        public int _nRenderScaleRatio = 1;//该通道（1~128）、该NVR（）、该IPC等连接的分辨率分辨率倍数（ 取值：1/2/4 ）：
        public int _nPlayerChan;
        public int _nFocusLineChan;
        public long _nGroupId = 0;
        public string _sIPAddress = string.Empty;
        /// <summary>
        /// Readonly, and the setters write into it instead of replacing it. A reference returned by
        /// GetDevKeysInPlayer therefore keeps showing later changes.
        /// </summary>
        private readonly DevKeysInPlayer _objDevKeysInPlayer = new DevKeysInPlayer();
        public Point _objPlayPosition = new Point();
        public VideoListStyle _objFocusVideoListStyle;

        /// <summary>
        /// Creates the target when it is null and copies into it. The ref parameter hands the new
        /// instance back to the caller.
        /// </summary>
        public static void CopyDatas(ref DevInfoInPlayer objDevInfoInPlayer,
            ref DevInfoInPlayer objSourceDevInfoInPlayer)
        {
            try
            {
                if (objDevInfoInPlayer == null) { objDevInfoInPlayer = new DevInfoInPlayer(); }
                objDevInfoInPlayer?.CopyDatas(ref objSourceDevInfoInPlayer);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ex);
            }
        }
        /// <summary>
        /// Copies every field except _nGroupId. The key values go into this instance's own key
        /// object, so the two instances never share it.
        /// </summary>
        public void CopyDatas(ref DevInfoInPlayer objDevInfoInPlayer)
        {
            try
            {
                if (objDevInfoInPlayer == null)
                {
                    return;
                }
                _nRenderScaleRatio = objDevInfoInPlayer._nRenderScaleRatio;
                _nPlayerChan = objDevInfoInPlayer._nPlayerChan;
                _nFocusLineChan = objDevInfoInPlayer._nFocusLineChan;
                _objPlayPosition = objDevInfoInPlayer._objPlayPosition;
                _objFocusVideoListStyle = objDevInfoInPlayer._objFocusVideoListStyle;
                _sIPAddress = objDevInfoInPlayer._sIPAddress;
                _objDevKeysInPlayer._nDevChannel = objDevInfoInPlayer._objDevKeysInPlayer._nDevChannel;
                _objDevKeysInPlayer._sDevUniqueKey = objDevInfoInPlayer._objDevKeysInPlayer._sDevUniqueKey;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ex);
            }
        }

        public static DevKeysInPlayer GetDevKeysInPlayer(in DevInfoInPlayer objDevInfoInPlayer)
        {
            try
            {
                return objDevInfoInPlayer?.GetDevKeysInPlayer();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ex);
            }
            return null;
        }
        /// <summary>
        /// Returns the internal key object itself, not a copy, or null when its unique key is
        /// empty.
        /// </summary>
        public DevKeysInPlayer  GetDevKeysInPlayer()
        {
            try
            {
                if (_objDevKeysInPlayer == null
                    || StringHelper.IsEmpty(_objDevKeysInPlayer._sDevUniqueKey))
                {
                    return null;
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ex);
            }
            return _objDevKeysInPlayer;
        }

        public void SetPlayKeyInfos(in DevKeysInPlayer objDevKeysInPlayer)
        {
            try
            {
                // A null source resets the keys to channel 0 and an empty key.
                _objDevKeysInPlayer._nDevChannel = objDevKeysInPlayer == null ? 0 : objDevKeysInPlayer._nDevChannel;
                _objDevKeysInPlayer._sDevUniqueKey = objDevKeysInPlayer == null ? string.Empty : objDevKeysInPlayer._sDevUniqueKey;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ex);
            }
        }

        public void SetPlayKeyInfos(int nDevChannel, string sDevUniqueKey)
        {
            try
            {
                _objDevKeysInPlayer._nDevChannel = nDevChannel;
                _objDevKeysInPlayer._sDevUniqueKey = sDevUniqueKey;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ex);
            }
        }
        public void SetPlayKeyInfos(int nDevChannel, string sDevUniqueKey,string sIPAddress)
        {
            try
            {
                _sIPAddress = sIPAddress;
                _objDevKeysInPlayer._nDevChannel = nDevChannel;
                _objDevKeysInPlayer._sDevUniqueKey = sDevUniqueKey;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ex);
            }
        }

        /// <summary>
        /// Changes only the unique key; the channel is kept.
        /// </summary>
        public void SetPlayKey( string sDevUniqueKey)
        {
            try
            {
                _objDevKeysInPlayer._sDevUniqueKey = sDevUniqueKey;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ex);
            }
        }
    }

    /// <summary>
    /// Process-wide holder of one GlobalDefines object. It is created on the first read of
    /// Instance.
    /// </summary>
    public sealed class GlobalDefinesSingleton
    {
        public GlobalDefines _objGlobalDefines = new GlobalDefines();

        /// <summary>
        /// Returns null if reading the lazy value throws; the exception is reported.
        /// </summary>
        public static GlobalDefinesSingleton Instance
        {
            get
            {
                try
                {
                    return lazyGlobalDefinesSingleton == null
                || lazyGlobalDefinesSingleton.Value == null
                ? null : lazyGlobalDefinesSingleton.Value;
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ex);
                }
                return null;
            }
        }

        /// <summary>
        /// A private constructor, so the only instance is the one made by the lazy factory.
        /// </summary>
        private GlobalDefinesSingleton() { }

        /// <summary>
        /// Passing true selects thread-safe lazy creation, so concurrent first reads still produce
        /// a single instance.
        /// </summary>
        private static readonly Lazy<GlobalDefinesSingleton> lazyGlobalDefinesSingleton =
        new Lazy<GlobalDefinesSingleton>        (
        () =>
        {
            return new GlobalDefinesSingleton();
        },
            true);
    }
}
