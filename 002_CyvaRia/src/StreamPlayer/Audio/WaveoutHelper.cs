/*
 * Plays raw 16-bit mono PCM that is pushed in chunks through NAudio, with a choice of left, right
 * or both stereo sides. Initialization builds a pipeline once: a large BufferedWaveProvider
 * receives the samples, a MonoToStereoProvider16 spreads them over two channels with per-side
 * volume, and a WaveOut device reads from it. Two flags drive the life cycle: _bIsInited is set by
 * initialization and cleared by disposal, and _bIsRunning is set when playback starts and cleared
 * by stop or dispose. PlayData starts playback lazily on the first chunk after init or stop, and
 * _objLocker serializes the state changes.
 */
using System;
using System.Collections.Generic;
using CynoNia.Model.Wins;
using NAudio.Wave;

namespace CyvaRia.StreamPlayer.Audio
{
    /// <summary>
    /// 音频播放类
    /// </summary>
    public class WaveoutHelper
    {
        #region 私有变量：声明

        /// <summary>
        /// sampleRate, 16 bits, one channel; bytes given to PlayData must match this layout.
        /// </summary>
        private WaveFormat _objWaveOutFormat;
        private MonoToStereoProvider16 _objMonoToStereo;
        private BufferedWaveProvider _objBufferWaveProvider;
        private WaveOut _objWaveOutPlayer;
        /// <summary>
        /// True from OpenPlayer's Play until StopPlayer or DisposePlayer; PlayData drops data while
        /// it is false.
        /// </summary>
        private bool _bIsRunning = false;
        /// <summary>
        /// 是否初始化
        /// </summary>
        private bool _bIsInited = false;
        /// <summary>
        /// Stored on init and applied to the stereo volumes when the player is built; later
        /// changes go through SetPlayChannel while running.
        /// </summary>
        private PCMPlayerChannel _nAudioChannel;

        #endregion

        #region 构造函数
        /// <summary>
        /// 构造函数，音频播放
        /// </summary>
        /// <param name="sampleRate">采样频率</param>
        /// <param name="deviceNumber">音频设备：一般为 0</param>
        /// <param name="playerChannel"> 音频通道选择</param>
        internal WaveoutHelper(int sampleRate, int deviceNumber = 0, PCMPlayerChannel playerChannel = PCMPlayerChannel.Both)
        {
            // Must be created before CheckInited, because InitWaveoutHelper locks on it and
            // locking on a null reference throws.
            _objLocker = new object();
            try
            {
                //检测是否被初始化过
                CheckInited(sampleRate, deviceNumber, playerChannel);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        #endregion

        #region 音频播放：初始化

        //进程锁：控制更改元素时的线程阻塞
        private object _objLocker;

        /// <summary>
        /// 初始化设备
        /// </summary>
        /// <param name="sampleRate">采样频率</param>
        /// <param name="deviceNumber">音频设备：一般为 0</param>
        /// <param name="playerChannel"> 音频通道选择</param>
        public void InitWaveoutHelper(int sampleRate, int deviceNumber = 0, PCMPlayerChannel playerChannel = PCMPlayerChannel.Both)
        {
            try
            {
                // Checked outside the lock, so once initialized, calls with a different rate,
                // device or channel are ignored until DisposePlayer clears the flag.
                if (_bIsInited) return;

                lock (_objLocker)
                {
                    // Mono 16-bit at 16000 Hz, for example, is 32,000 bytes per second, so the 5
                    // MiB buffer (5,242,880 bytes) holds about 164 seconds. With
                    // DiscardOnBufferOverflow set, AddSamples drops excess bytes instead of
                    // throwing.
                    _nAudioChannel = playerChannel;

                    //播放参数初始化
                    _objWaveOutFormat = new WaveFormat(sampleRate, 16, 1);

                    //数据缓冲存储区
                    _objBufferWaveProvider = new BufferedWaveProvider(_objWaveOutFormat)
                    {
                        //设置发生缓冲溢出时自动丢弃挤满的缓存数据
                        DiscardOnBufferOverflow = true,
                        BufferLength = 5 * 1024 * 1024
                    };

                    //声道
                    _objMonoToStereo = new MonoToStereoProvider16(_objBufferWaveProvider);
                    // Right mutes the left side and Left mutes the right side; Both, or any other
                    // value, leaves both sides at full volume.
                    _objMonoToStereo.LeftVolume = playerChannel == PCMPlayerChannel.Right ? 0 : 1;
                    _objMonoToStereo.RightVolume = playerChannel == PCMPlayerChannel.Left ? 0 : 1;

                    //创建新的音频播放输出拷贝
                    _objWaveOutPlayer = new WaveOut { DeviceNumber = deviceNumber };

                    //设置声音播放特性
                    if (_objMonoToStereo != null)
                        _objWaveOutPlayer.Init(_objMonoToStereo);

                    // Set last, so an exception above leaves the helper uninitialized and a later
                    // CheckInited retries the whole build.
                    _bIsInited = true;
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }

        }

        /// <summary>
        /// 播放初始化检测,如果 未被初始化 则初始化
        /// </summary>
        /// <param name="sampleRate">采样频率</param>
        /// <param name="deviceNumber">音频设备：一般为 0 </param>
        /// <param name="playerChannel"> 音频通道选择</param>
        public void CheckInited(int sampleRate, int deviceNumber = 0, PCMPlayerChannel playerChannel = PCMPlayerChannel.Both)
        {
            try
            {
                // deviceNumber is passed along and InitWaveoutHelper opens WaveOut on that
                // device.
                InitWaveoutHelper(sampleRate, deviceNumber, playerChannel);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        #endregion

        #region 音频播放：控制

        /// <summary>
        /// 打开播放器
        /// </summary>
        private void OpenPlayer()
        {
            try
            {
                if (_objWaveOutPlayer is null)
                    return;

                lock (_objLocker)
                {
                    // A device that is already playing is left alone; otherwise Play starts
                    // pulling from the stereo provider, which yields silence while the buffer is
                    // empty.
                    if (_objWaveOutPlayer.PlaybackState == PlaybackState.Playing)
                        return;

                    //开始播放音频片段
                    _objWaveOutPlayer.Play();
                    _bIsRunning = true;
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// 播放音频
        /// </summary>
        /// <param name="data">pcm 数据</param>
        public void PlayData(byte[] data)
        {
            // Order matters: the player is opened first so that the running flag is set before the
            // check below. The first chunk after init or StopPlayer opens the device and is then
            // queued, while chunks that arrive before init are dropped; a null array throws and is
            // logged.
            try
            {
                //重新打开声音播放器
                if (CheckIfCanOpenPlayer())
                    OpenPlayer();

                //检测 是否运行
                if (!_bIsRunning)
                    return;

                //缓存声音数据
                _objBufferWaveProvider.AddSamples(data, 0, data.Length);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }


        /// <summary>
        /// 清空播放器数据
        /// </summary>
        public void ClearPlayer()
        {
            try
            {
                if (_objWaveOutPlayer is null)
                    return;

                // Drops queued samples without stopping the device, so playback continues with
                // whatever arrives next.
                _objBufferWaveProvider.ClearBuffer();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// 停止音频播放
        /// </summary>
        public void StopPlayer()
        {
            try
            {
                if (_objWaveOutPlayer is null)
                    return;

                lock (_objLocker)
                {
                    // Clearing the flag makes CheckIfCanOpenPlayer true again, so the next
                    // PlayData restarts playback.
                    _bIsRunning = false;
                    //结束音频片段的播放
                    if (_objWaveOutPlayer.PlaybackState != PlaybackState.Stopped)
                        _objWaveOutPlayer.Stop();
                }

                // Done after stopping, so nothing left in the buffer plays when playback restarts.
                _objBufferWaveProvider.ClearBuffer();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// 释放音频播放器
        /// </summary>
        public void DisposePlayer()
        {
            try
            {
                if (_objWaveOutPlayer is null)
                    return;

                lock (_objLocker)
                {
                    // Clearing _bIsInited lets InitWaveoutHelper build a new format, buffer and
                    // device on its next call; until then PlayData drops data. The disposed device
                    // object stays referenced.
                    _bIsInited = false;
                    _bIsRunning = false;
                    _objWaveOutPlayer.Dispose();
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// 正在播放时修改声道再播放
        /// </summary>
        /// <param name="playerChannel">音频通道</param>
        public bool SetPlayChannel(PCMPlayerChannel playerChannel)
        {
            // Volumes change only on a running pipeline. Before playback starts, or after a stop,
            // the call returns false and the channel chosen at init stays; _nAudioChannel is not
            // updated here.
            if (!_bIsRunning)
                return false;

            if (_objWaveOutPlayer is null)
                return false;

            if (_objMonoToStereo is null)
                return false;

            try
            {
                switch (playerChannel)
                {
                    case PCMPlayerChannel.Left:
                        {
                            _objMonoToStereo.LeftVolume = 1;
                            _objMonoToStereo.RightVolume = 0;
                            break;
                        }
                    case PCMPlayerChannel.Right:
                        {
                            _objMonoToStereo.LeftVolume = 0;
                            _objMonoToStereo.RightVolume = 1;
                            break;
                        }
                    case PCMPlayerChannel.Both:
                        {
                            _objMonoToStereo.LeftVolume = 1;
                            _objMonoToStereo.RightVolume = 1;
                            break;
                        }
                    default:
                        {
                            return false;
                        }
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }

            // Also reached when setting a volume throws, since the catch only logs.
            return true;
        }

        #endregion

        #region 音频播放：处理
        /// <summary>
        /// 检查播放器是否可以启动
        /// </summary>
        /// <returns></returns>
        public bool CheckIfCanOpenPlayer()
        {
            try
            {
                // True only between initialization and the first play, or after StopPlayer;
                // PlayData uses it to decide whether to call OpenPlayer.
                return _bIsInited && !_bIsRunning;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }

            return false;
        }
        #endregion

        #region 音频播放：查询

        /// <summary>
        /// 获取所有音频播放设备
        /// </summary>
        /// <returns></returns>
        public Dictionary<int, WaveOutCapabilities> GetPlayDevices
        {
            get
            {
                Dictionary<int, WaveOutCapabilities> dic = null;
                try
                {
                    dic = new Dictionary<int, WaveOutCapabilities>();
                    int nSysAudioCount = WaveOut.DeviceCount;
                    // Keys are device numbers 0 to DeviceCount-1, the same values accepted as
                    // deviceNumber. If a query fails, the entries gathered so far are returned.
                    for (int i = 0; i < nSysAudioCount; i++)
                    {
                        WaveOutCapabilities ci = WaveOut.GetCapabilities(i);
                        dic.Add(i, ci);
                    }
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ref ex);
                }
                return dic;
            }
        }

        #endregion
    }
}
