/*
 * Runs face detection on video frames handed in from outside and draws the detected face boxes on
 * the VideoRectangleVas canvas. SetAboutToAnalysisBitmap stores a frame under a mutex and releases
 * a semaphore that has a maximum count of one. The BackgroundWorker loop in HandleBkgDetectorWork
 * waits on that semaphore, takes the same mutex, runs detection and then clears the stored frame.
 * Results go into the shared _objDetectedInfos lists and are drawn on the UI thread through
 * Dispatcher.Invoke after the old boxes are removed. Analysis waits until a decoded stream exists,
 * the toolbar types match, AI mode is not OFF and the static _bIsInitAIFace flag is set.
 */
using CyvaRia.StreamPlayer.LiveWndHelper;
using CynoNia.Defines;
using CynoNia.Model.TaskDispatcher;
using CynoNia.Model.Wins;
using CynoNia.Model.WinApi;
using EvraVia.Model.AIDetect;
using EvraVia.SDK.FaceSDKModels;
using EvraVia.ViewsModule;
using System;
using EvraVia.Views.VideoListFormat;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Threading;
using WinForms = System.Windows.Forms;

namespace EvraVia.Views.DIYViews.AI
{
    /// <summary>
    /// 容纳人脸识别相关的数据（为了防止偶然性，使用数组+Top2）
    /// </summary>
    public class TrainedImagesList
    {
        /// <summary>
        /// 记录的Index和得分十个值
        /// </summary>
        public List<int> _listTrainedOrder = new List<int>();

        
    }

    /// <summary>
    /// 记录每一帧识别到的人脸
    /// </summary>
    public class DetectedFaceRelatedInfos
    {
        /// <summary>
        /// 识别到的矩形框
        /// </summary>
        public List<MRECT> _listDetectedFaceRect = new List<MRECT>() ;

        /// <summary>
        /// 识别到的标签
        /// </summary>
        public List<string> _listDetectedTags = new List<string>();
    }

    /// <summary>
    /// 人脸框选区域
    /// </summary>
    public partial class AIDetectionView : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// 初始化识别引擎标记
        /// </summary>
        private static bool _bIsInitAIFace = false;

        /// <summary>
        /// 界面最小显示的人脸矩形框
        /// </summary>
        private static Size _nMinSize = new Size(20,20);
        /// <summary>
        /// 线程调用标记
        /// </summary>
        private bool _bIsInitBkgWorker = false;

        /// <summary>
        /// 播放类型(本地/预览/回放)
        /// </summary>
        private readonly ToolBarType _objPlayingType;

        /// <summary>
        /// 检测数据的开始时间
        /// </summary>
        private DateTime _objDetectBeginTime = DateTime.Now;

        /// <summary>
        /// 检测数据的结束时间
        /// </summary>
        private DateTime _objDetectEndTime = DateTime.Now;

        /// <summary>
        /// AI数据显示时间
        /// </summary>
        private DateTime _objUIShowTime = DateTime.Now;

        /// <summary>
        /// 图像数据的互斥变量
        /// </summary>
        private Mutex _objMutexHelper;

        /// <summary>
        /// 图像数据的信号量
        /// </summary>
        private Semaphore _objVideoRfhedSemaphore;

        /// <summary>
        /// 外部送进来的需要首先准备识别的图像数据
        /// </summary>
        private Bitmap _objVideoBitmap;

        /// <summary>
        /// 图像数据的识别结果
        /// </summary>
        private DetectedFaceRelatedInfos _objDetectedInfos = new DetectedFaceRelatedInfos();

        /// <summary>
        /// 主窗口界面模块
        /// </summary>
        private MainWindowModule _objMainWindowModule;

        /// <summary>
        /// 视频数据模块
        /// </summary>
        private LiveCtrlViewModule _objLiveCtrlViewModule;

        /// <summary>
        /// 进行图像识别或运动检测的线程
        /// </summary>
        private BackgroundWorker _objDetectorBkgWorker = null;

        /// <summary>
        /// 构造函数
        /// </summary>
        public AIDetectionView(ToolBarType objToolBarType)
        {
            try
            {
                InitializeComponent();

                // Stored once; the worker loop compares it with the main window's current toolbar
                // type and idles while the two differ.
                _objPlayingType = objToolBarType;
                // Creates the frame semaphore before any worker runs; SetAboutToAnalysisBitmap and
                // ResetAISemaphore both return early while it is null.
                InitView();
            }
            catch (Exception objException)
            {
                ExceptionHelper.ExceptionParser(false, ref objException, true);
            }
        }

        /// <summary>
        /// 初始化界面
        /// </summary>
        private void InitView()
        {
            try
            {

                if (_objVideoRfhedSemaphore == null)
                {
                    // Initial count 0 and maximum 1: the worker blocks until a frame is signalled,
                    // and at most one pending signal is held, so frames arriving faster than
                    // detection collapse into a single wake-up.
                    _objVideoRfhedSemaphore = new Semaphore(0,1);
                }
            }
            catch (Exception objException)
            {
                ExceptionHelper.ExceptionParser(false, ref objException, true);
            }
        }


       


        /// <summary>
        /// 当控件Load的时候调用（但是这个Load有时候在Annoucement弹出时候会调用）
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HandleLoaded(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                // Cancelling on dispatcher shutdown sets CancellationPending, which ends the while
                // loop in HandleBkgDetectorWork at its next check.
                this.Dispatcher.ShutdownStarted += (objTempSender, objTempEventArgs) =>
                {

                    _objDetectorBkgWorker?.CancelAsync();
                };

            }
            catch (Exception objException)
            {
                ExceptionHelper.ExceptionParser(false, ref objException, true);
            } 
        }

        /// <summary>
        /// 初始化AI数据
        /// </summary>
        private void InitAIFaceRelateds(ref LiveCtrlViewModule objLiveCtrlViewModule)
        {
            try
            {
                
                // _bIsInitAIFace is static, so once any instance sets it every AIDetectionView
                // skips this method; the shown code never sets it back to false.
                if (_bIsInitAIFace)
                {
                    return;
                }


                if (objLiveCtrlViewModule._AIDetectMode == AIDetectMode.OFF)
                {
                    return;
                }
                // Only AI_ARC_FACE can set the flag; any other mode returns and leaves it false,
                // so the worker calls this method again on its next pass.
                if (objLiveCtrlViewModule._AIDetectMode == AIDetectMode.AI_ARC_FACE)
                {

                    if (!AIFaceRecognizeHelper._bIsInitHelper)
                    {
                        return;
                    }

                    // Requires both the helper's static init flag and a non-null singleton helper;
                    // if either is missing the flag stays false and the attempt repeats on the
                    // worker's next loop, about one second later.
                    if (AIFaceRecognizeHelperSingleton.Instance == null || AIFaceRecognizeHelperSingleton.Instance._objAIFaceRecognizeHelper == null)
                    {
                        return;
                    }
                     
                    _bIsInitAIFace = true;
                }
                else
                {
                    return;
                }



            }
            catch (Exception objException)
            {
                ExceptionHelper.ExceptionParser(false, ref objException, true);
            }
        }

        /// <summary>
        /// 启动识别线程
        /// </summary>
        public void StartDetectWorker()
        {
            try
            {


                if (true)
                { 
                    return;
                }

                //只有本地播放或是预览播放界面采用这个工具栏
                if (!(_objPlayingType == ToolBarType.PlaybackBar || _objPlayingType == ToolBarType.LiveBar))
                {
                    return;
                }


                

                WorkerBaseDispatcher.InitBackgroundWorker(new DoWorkEventHandler(HandleBkgDetectorWork), null, null, ref _objDetectorBkgWorker);
                // DisableAllDetectorUI and RefreshDetectorAnalysisUI leave the canvas untouched
                // while this flag is false.
                _bIsInitBkgWorker = true;

            }
            catch (Exception objException)
            {
                ExceptionHelper.ExceptionParser(false, ref objException, true);
            }
        }

        /// <summary>
        /// 终止线程
        /// </summary>
        public void StopDetectWorker()
        {
            try
            {
                // CancelAsync only requests cancellation; the loop finishes its current pass,
                // including any one-second sleep, before it exits.
                _objDetectorBkgWorker?.CancelAsync();
                _bIsInitBkgWorker = false;

                DisableAllDetectorUI();
            }
            catch (Exception objException)
            {
                ExceptionHelper.ExceptionParser(false, ref objException, true);
            }
        } 

        
        /// <summary>
        /// 重置人脸识别的信号
        /// 解码画图的时候会进行复制，所以在复制完成后就会重置AI识别的数据
        /// </summary>
        public void ResetAISemaphore()
        {
            try
            { 
                if (_objVideoRfhedSemaphore == null)
                {
                    return;
                }
                // Wakes the worker without storing a new frame; if the last frame was already
                // consumed, _objVideoBitmap is null and detection returns without touching the
                // results. Releasing while the count is already 1 throws SemaphoreFullException,
                // which the catch below reports.
                _objVideoRfhedSemaphore.Release();
            }
            catch (Exception objException)
            {
                ExceptionHelper.ExceptionParser(false, ref objException, true);
            }
        }

        /// <summary>
        /// 从外部传入图像数据的方法，直接将数据传入内部，把识别的任务完全交给AIDetectionView
        /// </summary>
        /// <param name="objBitmap"></param>
        /// <returns></returns>
        public bool SetAboutToAnalysisBitmap(Bitmap objBitmap)
        {
            bool bResult = false;
            try
            {  
                // Returns false for a null frame or while the semaphore is null.
                if (objBitmap == null || _objVideoRfhedSemaphore == null)
                { 
                    return bResult;
                }
                 
                // Shares _objMutexHelper with DoAIDetectInMutex, so a frame cannot be replaced
                // while detection is reading it.
                using (MutexHelper obectHelper = new MutexHelper(ref _objMutexHelper))
                {

                    // Waits at most 60 ms; since detection and the UI redraw both run inside the
                    // worker's lock, a frame offered during a longer detection is dropped and
                    // false is returned.
                    if (!obectHelper.WaitOne(60))
                    { 
                        return bResult;
                    }

                    // Only the reference is kept; an earlier frame that was not yet consumed is
                    // replaced, so the worker analyses the latest frame stored.
                    _objVideoBitmap = objBitmap; 
                    bResult = true;
                }

            }
            catch (Exception objException)
            {
                ExceptionHelper.ExceptionParser(false, ref objException, true);
            }
            finally
            {
                try
                { 
                    // Signals the worker only after the using block has released the mutex. If a
                    // signal is still pending, the release throws SemaphoreFullException, which is
                    // caught below; the result stays true because the frame was stored.
                    if (bResult)
                    {
                        _objVideoRfhedSemaphore.Release();
                    }
                }
                catch (Exception objException)
                {
                    ExceptionHelper.ExceptionParser(false, ref objException, true);
                }
            }

            return bResult;
        }

        /// <summary>
        /// 分析图像数据的线程
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HandleBkgDetectorWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                // The loop reads CancellationPending from this field, so the field must hold the
                // worker before this handler runs.
                if (_objDetectorBkgWorker == null)
                {
                    return;
                }
                // Both module instances are fetched into fields once per worker run; if either is
                // unavailable the worker ends at once instead of retrying.
                if (!(MainWindowModule.CheckMainModuleCanProceed(out _objMainWindowModule) && _objMainWindowModule != null))
                {
                    return;
                }

                if (!(LiveCtrlViewModule.GetLiveCtrlViewModuleInstance(out _objLiveCtrlViewModule) && _objLiveCtrlViewModule != null))
                {
                    return;
                }
                 
                bool bIsNeedSleep = false;

                bool bIsShowDebugLog = false;

                bool bIsFirstLoop = true;

                // Runs until cancellation or until the main module reports quitting; each pass
                // either idles or analyses one frame.
                while (!_objDetectorBkgWorker.CancellationPending && !_objMainWindowModule._IsQuitVMS)
                {
                    try
                    {
                        ///标记需要Sleep
                        bIsNeedSleep = true;

                         
                        // Idle gate: no semaphore, no decoded stream, a different player type in
                        // front, or AI turned off. The continue still runs the finally block, so
                        // each idle pass sleeps one second.
                        if (_objVideoRfhedSemaphore == null
                            ||
                            !_objMainWindowModule._HasDecodedStream
                            ||
                            _objPlayingType != _objMainWindowModule._ToolBarType
                            ||
                            _objLiveCtrlViewModule._AIDetectMode == AIDetectMode.OFF
                            )
                        {
                            // Clears the canvas the first time the gate fails; after that flag is
                            // cleared, later idle passes leave the canvas alone.
                            if (bIsFirstLoop)
                            {
                                DisableAllDetectorUI();
                            }
                            bIsFirstLoop = false;

                            continue;
                        }

                        

                        if (!_bIsInitAIFace && _objLiveCtrlViewModule._AIDetectMode != AIDetectMode.OFF)
                        {
                            // Even after a successful init the loop continues and sleeps, so
                            // detection starts on the following pass.
                            InitAIFaceRelateds(ref _objLiveCtrlViewModule);
                            continue;
                        }


                        //人脸数据还没有送进来则等待后继续
                        if (!_objVideoRfhedSemaphore.WaitOne(1000))
                        { 
                            continue;
                        }

                        // Consumes one semaphore signal; bIsNeedSleep becomes false only if the
                        // mutex was obtained, which switches the finally block from sleeping to
                        // signalling the video lists.
                        DoAIDetectInMutex(bIsShowDebugLog, ref bIsNeedSleep);
                        

                    }
                    catch (Exception objException)
                    {

                        ExceptionHelper.ExceptionParser(false, ref objException, true);
                    }
                    finally
                    {
                        // Example: with no frame, WaitOne waits 1000 ms and then this sleeps 1000
                        // ms, so an idle loop checks about every two seconds; after a real
                        // analysis there is no sleep and the next wait starts at once.
                        if (bIsNeedSleep)
                        {
                            Thread.Sleep(1000);
                        }
                        else
                        {
                            // Both the live and the playback list refresh semaphores are signalled
                            // after each analysed frame.
                            LiveVideoFreeGenList.SetRefreshVideoSemaphore();

                            PlaybackVideoList.SetRefreshVideoSemaphore();

                        }
                    }
                }
            }
            catch (Exception objException)
            {
                ExceptionHelper.ExceptionParser(false, ref objException, true);
            }
        }

        /// <summary>
        /// 分析图像数据
        /// </summary>
        private void DoAIDetectInMutex(bool bIsShowDebugLog, ref bool bIsNeedSleep)
        {
            try
            {
                // Holds the same lock as SetAboutToAnalysisBitmap for the whole detection and the
                // UI update.
                using (MutexHelper objectHelper = new MutexHelper(ref _objMutexHelper))
                {
                    //查看是否获取到互斥变量了，没有的话continue继续等待
                    if (!objectHelper.WaitOne(60))
                    {
                        
                        return;
                    }
                    //在这才会代表实际进行了分析工作
                    bIsNeedSleep = false;

                    if (bIsShowDebugLog)
                    {
                        _objDetectBeginTime = DateTime.Now;
                    }
                    // 进行图像的识别工作
                    if (_objLiveCtrlViewModule._AIDetectMode == AIDetectMode.AI_ARC_FACE)
                    {
                        // The mode is re-read under the lock; for any mode other than AI_ARC_FACE
                        // nothing is detected, but the frame is still cleared below.
                        DetectFacesUsingArcSoftFace(_objLiveCtrlViewModule._AIFaceNeedDetectAge, ref _objDetectEndTime);
                    }


                    if (bIsShowDebugLog)
                    {
                        _objUIShowTime = DateTime.Now;
                    }
                    
                    // Dropping the reference means a later signal without a new frame finds null
                    // and draws nothing new.
                    _objVideoBitmap = null;



                }

            }
            catch (Exception objException)
            {
                ExceptionHelper.ExceptionParser(false, ref objException, true);
            }
        }

        #region 基于识别器的一些列操作

        /// <summary>
        /// 使用ArcSoft-Face识别图像中的人脸
        /// </summary>
        /// <param name="bAIFaceNeedDetectAge"></param>
        /// <param name="objDetectEndTime"></param>
        private void DetectFacesUsingArcSoftFace(bool bAIFaceNeedDetectAge, ref DateTime objDetectEndTime)
        {
            try
            {
                // Returns before clearing when no frame is stored, so the boxes already on the
                // canvas stay.
                if (_objVideoBitmap == null || _objDetectedInfos == null)
                {
                    return;
                }
                // Both lists are cleared before DoArcSoftDetect fills them by ref, so results
                // never mix frames; the drawing code pairs the two lists by index.
                _objDetectedInfos._listDetectedTags.Clear();
                _objDetectedInfos._listDetectedFaceRect.Clear();


                AIFaceRecognizeHelper.DoArcSoftDetect(bAIFaceNeedDetectAge, ref _objVideoBitmap, ref _objDetectedInfos._listDetectedTags, ref _objDetectedInfos._listDetectedFaceRect);


                objDetectEndTime = DateTime.Now;

                // Invoke is synchronous: the worker, still holding the frame mutex, waits until
                // the UI thread has cleared and redrawn the boxes.
                this.VideoRectangleVas.Dispatcher.Invoke(new Action(() =>
                {

                    // Clearing first removes the previous frame's boxes; both calls already run on
                    // the UI thread, where their own Invoke calls execute directly.
                    DisableAllDetectorUI();
                    RefreshDetectorAnalysisUI();

                }));
            }
            catch (Exception objException)
            {
                ExceptionHelper.ExceptionParser(false, ref objException, true);
            }
        }

        #endregion

        /// <summary>
        /// 隐藏所有检测框
        /// </summary>
        public void DisableAllDetectorUI()
        {
            try
            {

 
                // Until the static face flag is set there are no boxes to clear, so the UI thread
                // is not touched.
                if (!_bIsInitAIFace)
                {
                    return;
                }

                this.Dispatcher.Invoke(new Action(() =>
                {
                    // Also requires _bIsInitBkgWorker, so nothing is cleared unless the flag set
                    // by StartDetectWorker is true.
                    if (VideoRectangleVas == null || !_bIsInitBkgWorker)
                    {
                        return;
                    }
                    VideoRectangleVas.Children.Clear();

                }));
            }
            catch (Exception objException)
            {
                ExceptionHelper.ExceptionParser(false, ref objException, true);
            }
        }

       /// <summary>
        /// 刷新有识别到人脸后的框选界面
       /// </summary>
        private void RefreshDetectorAnalysisUI()
        {
            try
            {
                this.VideoRectangleVas.Dispatcher.Invoke(new Action(() =>
                {
                    try
                    {       
                        // Same flag check as DisableAllDetectorUI; empty or missing results return
                        // and leave the canvas as it was cleared.
                        if (VideoRectangleVas == null || !_bIsInitBkgWorker)
                        {
                            return;
                        }
                        if (_objDetectedInfos == null || _objDetectedInfos._listDetectedFaceRect == null 
                            ||
                            _objDetectedInfos._listDetectedFaceRect.Count <= 0)
                        {
                           
                            return;
                        }

                        for (int nIndex = 0; nIndex < _objDetectedInfos._listDetectedFaceRect.Count; nIndex++)
                            try
                            {
                           

                                    // The tag is read at the rect's index, so the tag list must be
                                    // at least as long as the rect list; a shorter list throws
                                    // here and only that box is skipped by the inner catch.
                                    AIDetectedAreaView objDrawImage = new AIDetectedAreaView(_objDetectedInfos._listDetectedFaceRect[nIndex], _objDetectedInfos._listDetectedTags[nIndex]);

                                    if (objDrawImage == null)
                                    {
                                        continue;
                                    }


                                    VideoRectangleVas.Children.Add(objDrawImage);
                                    // The MRECT fields are cast to double and used as the Canvas
                                    // attached properties as they are.
                                    System.Windows.Controls.Canvas.SetLeft(objDrawImage, (double) _objDetectedInfos._listDetectedFaceRect[nIndex].left);
                                    System.Windows.Controls.Canvas.SetTop(objDrawImage, (double)_objDetectedInfos._listDetectedFaceRect[nIndex].top); 
                                    System.Windows.Controls.Canvas.SetRight(objDrawImage, (double)_objDetectedInfos._listDetectedFaceRect[nIndex].right);
                                    System.Windows.Controls.Canvas.SetBottom(objDrawImage, (double)_objDetectedInfos._listDetectedFaceRect[nIndex].bottom)                              ;

                                }
                                catch (Exception objException1)
                                {
                                    ExceptionHelper.ExceptionParser(false, ref objException1, true);
                                } 
                    }
                    catch (Exception objException)
                    {
                        ExceptionHelper.ExceptionParser(false, ref objException, true);
                    }

                }));
            }
            catch (Exception objException)
            {
                ExceptionHelper.ExceptionParser(false, ref objException, true);
            }
        }

    }
}
