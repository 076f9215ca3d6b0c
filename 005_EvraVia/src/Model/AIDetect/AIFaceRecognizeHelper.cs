/*
 * Runs face detection on video frames through a native face engine. A lazily created singleton
 * holds one AIFaceRecognizeHelper. SwitchOnOrOffAIFace activates and starts the engine, or shuts
 * it down. Each frame goes from DoArcSoftDetect to HandleArcSoftDetect and then to
 * HandleAIAnalysisVideo, which adds one rectangle and one tag string per detected face to the
 * caller's lists. LoadTrainFaces extracts features from specially named .png files in the
 * face-train folder, and CompareFeature scores a feature against them. The static _bIsInitHelper
 * flag gates every engine call, and the static _mutexAIEngine serializes engine use across
 * shutdown, training load and detection.
 */
using CyvaRia.StreamPlayer.LiveWndHelper;
using CynoNia.Defines;
using CynoNia.Model.Log;
using CynoNia.Model.VMSHelper;
using CynoNia.Model.Wins;
using EvraVia.Model.FaceEntity;
using EvraVia.SDK.FaceSDKUtils;
using EvraVia.Util.FaceUtils;
using EvraVia.Model.Wins;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Drawing;
using System.IO;
using CynoNia.Model.WinApi;
using EvraVia.SDK.FaceSDKModels;

namespace EvraVia.Model.AIDetect
{
    /// <summary>
    /// Holds the one shared AIFaceRecognizeHelper. The static helpers in AIFaceRecognizeHelper
    /// always reach the engine through Instance._objAIFaceRecognizeHelper, so they all use the same
    /// engine handle, feature list and name map.
    /// </summary>
    public sealed class AIFaceRecognizeHelperSingleton
    {
        ///////////////////////////////单件
        private static readonly Lazy<AIFaceRecognizeHelperSingleton> lazyAIFaceRecognizeHelperSingleton = new Lazy<AIFaceRecognizeHelperSingleton>(() => new AIFaceRecognizeHelperSingleton());

        /// <summary>
        /// Creating the Lazy value runs the private constructor on first access only. If that
        /// throws, the getter logs the exception and returns null instead of passing it on.
        /// </summary>
        public static AIFaceRecognizeHelperSingleton Instance
        {
            get
            {
                try
                {
                    // Reading .Value is what triggers the first construction, so this check also
                    // builds the instance.
                    if (lazyAIFaceRecognizeHelperSingleton == null || lazyAIFaceRecognizeHelperSingleton.Value == null)
                        return null;

                    return lazyAIFaceRecognizeHelperSingleton.Value;
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ref ex);
                }

                // Reached only after an exception, so callers must treat a null Instance as "not
                // available".
                return null;
            }
        }



        /// <summary>
        /// Built together with the singleton. Every path that uses the engine reads this field.
        /// </summary>
        public AIFaceRecognizeHelper _objAIFaceRecognizeHelper = new AIFaceRecognizeHelper();
        private AIFaceRecognizeHelperSingleton()
        {
        }
    }

    public class AIFaceRecognizeHelper
    {

        public IntPtr _prtImageFeature = new IntPtr();
        //ArcSoftFace
        private ASF_AgeInfo _objAgeInfo;
        /// <summary>
        /// Age and gender results are overwritten on each frame when age detection is requested.
        /// They are then read by face index in HandleAIAnalysisVideo while the engine mutex is
        /// still held.
        /// </summary>
        private ASF_GenderInfo _objGenderInfo;
        private ASF_LivenessInfo _objLiveInfo;
        private ASF_Face3DAngle _objFace3DAngleInfo;
        /// <summary>
        /// Static, so one flag is shared by all instances, while the engine handle belongs to the
        /// instance. It is set only when engine initialization returns 0, and cleared only by
        /// UninitAIFaceHelper.
        /// </summary>
        public static bool _bIsInitHelper = false;

        /// <summary>
        /// Touches Instance only to force the singleton to be created before anything else uses it.
        /// </summary>
        public static void InitSingleton()
        {
            try
            {
                var objAIFaceRecognizeHelper = AIFaceRecognizeHelperSingleton.Instance;
            }
            catch (Exception objec)
            {

                ExceptionHelper.ExceptionParser(false, ref objec);
            }
        }


        /// <summary>
        /// Passed by ref to the engine init call, which writes the handle here. Detection, feature
        /// extraction and comparison all use this handle.
        /// </summary>
        public IntPtr _objVideoCommEngine = IntPtr.Zero;
        /// <summary>
        /// A process-wide Mutex that guards the engine handle and the feature list. A thread that
        /// owns a Mutex can wait on it again, so LoadTrainFaces can be entered from code that
        /// already holds it.
        /// </summary>
        private static Mutex _mutexAIEngine = new Mutex();

        /// <summary>
        /// Native feature pointers, one per training image in which a face was found. Its order is
        /// the order of the folder listing in LoadTrainFaces.
        /// </summary>
        public List<IntPtr> _listFeaturesOfImage = new List<IntPtr>();//识别同一张人脸时使用
        /// <summary>
        /// Best-match score that CompareFeature requires. A best score below this value gives index
        /// -1.
        /// </summary>
        private readonly float threshold = 0.8f;//人脸比对小于0.8，则匹配上
        /// <summary>
        /// Maps the leading number of a training file name to the name part. It is filled in
        /// LoadTrainFaces and read when a match is found.
        /// </summary>
        public Dictionary<int, string> _dicTrainedImageNames = new Dictionary<int, string>();//为了生成标签

        public AIFaceRecognizeHelper()
        {

        }

        /// <summary>
        /// Turning on starts the engine only when it is not already running, so a second "on" does
        /// not reload training faces. Turning off always asks for shutdown, and shutdown returns at
        /// once if nothing is running.
        /// </summary>
        public static void SwitchOnOrOffAIFace(bool bIsArcAIStatusOn)
        {
            try
            {
                InitSingleton();
                if (AIFaceRecognizeHelperSingleton.Instance == null || AIFaceRecognizeHelperSingleton.Instance._objAIFaceRecognizeHelper == null)
                    return;

                var objAIFaceRecognizeHelper = AIFaceRecognizeHelperSingleton.Instance._objAIFaceRecognizeHelper;
                if (bIsArcAIStatusOn && !AIFaceRecognizeHelper._bIsInitHelper)
                {
                    objAIFaceRecognizeHelper.InitAIFaceHelper();
                }
                else if (!bIsArcAIStatusOn)
                {
                    objAIFaceRecognizeHelper.UninitAIFaceHelper();
                }
            }

            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// Initializes first and loads training faces only if that succeeded. A failed init leaves
        /// the feature list as it was.
        /// </summary>
        private void InitAIFaceHelper()
        {
            try
            {
                if (!_bIsInitHelper)
                {
                    InitAIFaceRelateds();
                }

                if (_bIsInitHelper)
                {
                    LoadTrainFaces();
                }
            }
            catch (Exception objec)
            {

                ExceptionHelper.ExceptionParser(false, ref objec);
            }
        }

        /// <summary>
        /// Takes the engine mutex so that shutdown cannot overlap a detection or a training load
        /// that is using the handle.
        /// </summary>
        private void UninitAIFaceHelper()
        {
            try
            {
                if (!_bIsInitHelper)
                    return;

                _mutexAIEngine.WaitOne();
                try
                {
                    if (_objVideoCommEngine != null)
                    {
                        int result = ASFFunctions.ASFUninitEngine(_objVideoCommEngine);
                    }

                    // Cleared even when the shutdown call returns an error code, so detection
                    // stops from now on.
                    _bIsInitHelper = false;
                }
                catch (Exception objec)
                {
                    ExceptionHelper.ExceptionParser(false, ref objec);
                }

                // Released after the inner catch, so an exception during shutdown still frees the
                // mutex.
                _mutexAIEngine.ReleaseMutex();
            }
            catch (Exception objec)
            {

                ExceptionHelper.ExceptionParser(false, ref objec);
            }
        }

        /// <summary>
        /// Activates the SDK with the app id and key, then creates the engine. _bIsInitHelper is
        /// set only when the create call returns 0. If either credential is blank, or activation
        /// throws, it returns without touching the flag.
        /// </summary>
        private void InitAIFaceRelateds()
        {
            if (_bIsInitHelper)
                return;

            try
            {
                string sAppId = "<ARCSOFT_APP_ID>";
                string sSDKKey32 = "<ARCSOFT_SDK_KEY_32>";
                string sSDKKey64 = "<ARCSOFT_SDK_KEY_64>";
                string strSDKInfo = string.Empty;
                bool is64CPU = false;
                is64CPU = false;

                // is64CPU is fixed to false just above, so the 32-bit key is the one checked here
                // and passed below.
                if (string.IsNullOrWhiteSpace(sAppId) || string.IsNullOrWhiteSpace(is64CPU ? sSDKKey64 : sSDKKey32))
                {
                    LogHelper.WriteDebugLog(0, LogWriteFilter._nAIDetectDebugLog, "AI Face string null");
                    return;
                }
                int result = 0;
                //激活引擎    
                try
                {
                    // The activation result code is only logged below. Only an exception from this
                    // call stops initialization.
                    result = ASFFunctions.ASFActivation(sAppId, is64CPU ? sSDKKey64 : sSDKKey32);

                }
                catch (Exception ex)
                {
                    strSDKInfo = "Activate-AI-SDK Result:" + ex.Message;
                    LogHelper.WriteDebugLog(result, LogWriteFilter._nAIDetectDebugLog, strSDKInfo);
                    return;
                }
                int detectMode;
                detectMode = -1;
                int detectFaceOrientPriority;//检测脸部的角度优先值
                detectFaceOrientPriority = ASF_OrientPriority.ASF_OP_0_ONLY;
                int detectFaceScaleVal;//人脸最小尺寸
                detectFaceScaleVal = 2;
                int detectFaceMaxNum;//最大需要检测的人脸个数
                detectFaceMaxNum = 15;
                int combinedMask;//引擎需要初始化的功能组合
                // The engine is created with detect, age and gender functions only. These are the
                // only estimations HandleAIAnalysisVideo can get results from.
                combinedMask = FaceEngineMask.ASF_FACE_DETECT | FaceEngineMask.ASF_AGE | FaceEngineMask.ASF_GENDER;

                // The -1 mode is cast to uint before the call, and the remaining values go through
                // unchanged: orientation only 0, scale value 2, and at most 15 faces.
                result = ASFFunctions.ASFInitEngine((uint)detectMode, detectFaceOrientPriority, detectFaceScaleVal, detectFaceMaxNum, combinedMask, ref _objVideoCommEngine);

                strSDKInfo += "\nASF Init Engine Result:" + result;
                LogHelper.WriteDebugLog(result, LogWriteFilter._nAIDetectDebugLog, "ASF Init Engine Result:");
                // On failure the collected message is put on the live control view's notice field
                // so the user can see it. The helper stays uninitialized.
                if (result != 0)
                {
                    LiveCtrlViewModule objLiveCtrlModel;
                    if (LiveCtrlViewModule.GetLiveCtrlViewModuleInstance(out objLiveCtrlModel))
                    {
                        objLiveCtrlModel._EBikeAIDetectNotice = strSDKInfo;
                    }
                }
                else
                {
                    _bIsInitHelper = true;
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// Rebuilds the feature list and name map from the face-train folder under the engine
        /// mutex. The finally block releases the mutex on every path, including the early returns.
        /// </summary>
        public void LoadTrainFaces()
        {
            _mutexAIEngine.WaitOne();
            try
            {
                if (_listFeaturesOfImage == null)
                    return;

                DirectoryInfo objDirectory = new DirectoryInfo(VMSPathHelper._sFaceTrainPath);
                if (objDirectory == null)
                    return;

                // Both collections are cleared before the scan, so a reload replaces earlier
                // training data instead of adding to it.
                _dicTrainedImageNames.Clear();
                _listFeaturesOfImage.Clear();
                int nIndex = 0;
                foreach (var file in objDirectory.GetFiles())
                {
                    // Only names that contain ".png", "_" and "+" are read. Every other file in
                    // the folder is ignored.
                    if (file.Name.IndexOf(".png", StringComparison.OrdinalIgnoreCase) >= 0
                        && file.Name.IndexOf("_", StringComparison.OrdinalIgnoreCase) >= 0
                        && file.Name.IndexOf("+", StringComparison.OrdinalIgnoreCase) >= 0
                        )
                    {
                        ASF_SingleFaceInfo singleFaceInfo = new ASF_SingleFaceInfo();
                        var image = ImageUtil.readFromFile(file.FullName);
                        if (image != null)
                        {
                            var feature = FaceUtil.ExtractFeature(_objVideoCommEngine, image, out singleFaceInfo);
                            // A feature is kept only when a face rectangle was found. The name
                            // entry below is still added even when no face was found.
                            if (singleFaceInfo.faceRect.left != 0 || singleFaceInfo.faceRect.right != 0)
                            {
                                _listFeaturesOfImage.Add(feature);
                            }

                            image?.Dispose();
                            // The name is split at '_' and then at '+'. For example, "3_abc+1.png"
                            // gives index 3 and name "abc". If the part before '_' is not a
                            // number, Convert throws, and the rest of the scan ends in the catch.
                            string[] arrInfo = file.Name.Split('_');
                            nIndex = Convert.ToInt32(arrInfo[0]);

                            string sName = arrInfo[1].Split('+')[0];

                            // If two files share a leading number, the first name read is kept.
                            if (!this._dicTrainedImageNames.ContainsKey(nIndex))
                            {
                                this._dicTrainedImageNames.Add(nIndex, sName);
                            }
                        }

                    }

                }

            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            finally
            {
                _mutexAIEngine.ReleaseMutex();
            }
        }

        /// <summary>
        /// Static entry point for frame callers. Any exception, including one from reaching the
        /// singleton, is logged and swallowed, so the caller's lists may come back partly filled.
        /// </summary>
        public static void DoArcSoftDetect(bool bAIFaceNeedDetectAge, ref System.Drawing.Bitmap objSrcBitmap, ref List<string> listDetectedTags, ref List<MRECT> listDetectedFaceRect)
        {
            try
            {
                if (AIFaceRecognizeHelperSingleton.Instance._objAIFaceRecognizeHelper == null)
                    return;

                AIFaceRecognizeHelperSingleton.Instance._objAIFaceRecognizeHelper.HandleArcSoftDetect(bAIFaceNeedDetectAge, ref objSrcBitmap, ref listDetectedTags, ref listDetectedFaceRect);
            }
            catch (Exception objec)
            {
                ExceptionHelper.ExceptionParser(false, ref objec);
            }
        }

        /// <summary>
        /// Prepares the frame for the engine and runs detection under the mutex. Tags and
        /// rectangles are added to the caller's lists and never cleared here. Frames are skipped
        /// while the engine is not initialized.
        /// </summary>
        private void HandleArcSoftDetect(bool bAIFaceNeedDetectAge, ref System.Drawing.Bitmap objSrcBitmap, ref List<string> listDetectedTags, ref List<MRECT> listDetectedFaceRect)
        {
            ImageInfo imageInfo = null;
            System.Drawing.Image objScaledImage = null;
            try
            {
                if (!_bIsInitHelper)
                    return;

                if (objSrcBitmap == null || listDetectedTags == null || listDetectedFaceRect == null)
                    return;

                System.Drawing.Image objImage = objSrcBitmap;
                if (objImage == null)
                    return;

                // The engine is fed widths that are multiples of 4. For example, a 1922-pixel-wide
                // frame is scaled to 1920 wide with the same height.
                if (objImage.Width % 4 != 0)
                {
                    objImage = ImageUtil.ScaleImage(objImage, objImage.Width - objImage.Width % 4, objImage.Height);//默认处理为4的倍数，需要使用者自己修改相应的调用方法，使图像符合4的倍数；
                    // ScaleImage hands back the frame itself when it cannot scale: only a copy is disposed.
                    if (objImage != objSrcBitmap)
                        objScaledImage = objImage;
                }
                imageInfo = ImageUtil.ReadBMP(objImage);//需要图像使用buffer数据(rgb 24)的方式调用引擎，各家图像库解析数据的库不同，需要使用者自行实现；
                                                        //调用的图像库为： System.Drawing;
                if (imageInfo == null)
                    return;

                // The flag is checked again after taking the mutex, because a shutdown may have
                // finished while this thread was waiting.
                _mutexAIEngine.WaitOne();
                try
                {
                    if (_bIsInitHelper)
                        HandleAIAnalysisVideo(bAIFaceNeedDetectAge, ref objSrcBitmap, ref objImage, ref imageInfo, ref listDetectedTags, ref listDetectedFaceRect);
                }
                catch (Exception objec)
                {
                    ExceptionHelper.ExceptionParser(false, ref objec);
                }
                // Released outside a finally. The inner catch keeps detection exceptions from
                // skipping this line.
                _mutexAIEngine.ReleaseMutex();

                // 释放内存
                if (imageInfo != null)
                {
                    // The pixel buffer made by ReadBMP is native memory and must be freed here
                    // once the engine is done with it.
                    MemoryUtil.Free(imageInfo.imgData);
                }
            }
            catch (Exception objec)
            {

                ExceptionHelper.ExceptionParser(false, ref objec);
            }
            finally
            {
                // Disposes only the scaled copy this method made. The caller's bitmap is left
                // untouched.
                objScaledImage?.Dispose();
            }
        }

        /// <summary>
        /// Detects faces and builds one tag string per face. Age and gender are only estimated when
        /// bAIFaceNeedDetectAge is true. Otherwise ageRtn and genderRtn stay -1 and those tags are
        /// left out.
        /// </summary>
        private void HandleAIAnalysisVideo(bool bAIFaceNeedDetectAge, ref System.Drawing.Bitmap objSrcBitmap, ref Image objSrcImage, ref ImageInfo objImageInfo, ref List<string> listDetectedTags, ref List<MRECT> listDetectedFaceRect)
        {
            try
            {
                if (objImageInfo == null || listDetectedTags == null || listDetectedFaceRect == null)
                    return;

               
                //计算人脸数据
                ASF_MultiFaceInfo  detectedFaces = FaceUtil.DetectFace(_objVideoCommEngine, objImageInfo);
                //年龄检测
                int ageRtn = -1;
                //性别检测
                int genderRtn =-1;
                //人脸3D角度检测
                int face3DRtn =-1;
                //活体检测
                int  live3DRtn = -1;
                // Both estimations use the faces found by the same DetectFace call, so their
                // arrays line up with the face indexes read below.
                if (bAIFaceNeedDetectAge)
                {
                    _objAgeInfo = FaceUtil.AgeEstimation(_objVideoCommEngine, objImageInfo, detectedFaces, out ageRtn);
                    _objGenderInfo = FaceUtil.GenderEstimation(_objVideoCommEngine, objImageInfo, detectedFaces, out genderRtn);
                }
                string sTags = "";
                // 输出年龄
                for (int index = 0; index < detectedFaces.faceNum; index++)
                {
                  
                    try
                    {
                        sTags = "";
                        int age = 0;
                        // Reads the face rectangle at this index from the native array by stepping
                        // index times the size of MRECT. Face 2, for example, starts at faceRects
                        // + 2 * SizeOf<MRECT>.
                        MRECT faceRect = MemoryUtil.PtrToStructure<MRECT>(detectedFaces.faceRects + MemoryUtil.SizeOf<MRECT>() * index);
                        listDetectedFaceRect.Add(faceRect);
                        int orient = MemoryUtil.PtrToStructure<int>(detectedFaces.faceOrients + MemoryUtil.SizeOf<int>() * index);
                        // A return code of 0 means the estimation succeeded. Only then is the age
                        // array read at this face index.
                        if (ageRtn == 0)
                        {
                            age = MemoryUtil.PtrToStructure<int>(_objAgeInfo.ageArray + MemoryUtil.SizeOf<int>() * index);
                            sTags += "Age:" + age;
                            sTags += "\n";
                        }

                        int gender = -1;
                        if (genderRtn == 0)
                        {
                            gender = MemoryUtil.PtrToStructure<int>(_objGenderInfo.genderArray + MemoryUtil.SizeOf<int>() * index);
                            // A gender value of 0 gives "Male" and any other value gives "Female".
                            // For example, age 30 and gender 0 produce the tag "Age:30\nMale\n".
                            sTags += gender == 0 ? "Male" : "Female";
                            sTags += "\n";
                        }

                        int isLive = 0;
                        if (live3DRtn == 0 && _objLiveInfo.num > 0)
                        {
                            isLive = MemoryUtil.PtrToStructure<int>(_objLiveInfo.isLive + MemoryUtil.SizeOf<int>() * index);
                            sTags += isLive == 1 ? "Real person" : "Fake person";
                            sTags += "\n";

                        }

                        int face3DStatus = -1;
                        if (face3DRtn == 0)
                        {
                            face3DStatus = MemoryUtil.PtrToStructure<int>(_objFace3DAngleInfo.status + MemoryUtil.SizeOf<int>() * index);
                            sTags += face3DStatus != 0 ? "Not Belivable-face" : "Belivable-face";
                            sTags += "\n";
                        }

                      
                        // Added even when empty, so after each face that finishes without error
                        // the tag list and the rectangle list stay in step.
                        listDetectedTags.Add(sTags);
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

        /// <summary>
        /// Matches a face against the training features and adds either the matched name or
        /// "Unknown" to sTags. An unknown face may be saved as a new training image.
        /// </summary>
        private void CompareSimilarFace(int nIsLive, int nFace3DStatus, ref Image objSrcImage, ref Bitmap objSrcBitmap, ref MRECT objFaceMrect, ref string sTags)
        {
            try
            {
                if (_listFeaturesOfImage == null || _listFeaturesOfImage.Count <= 0)
                    return;

                ASF_SingleFaceInfo singleFaceInfo = new ASF_SingleFaceInfo();
                // The face box size is computed from the detected rectangle so that GeneratePic
                // can crop that area from the source bitmap.
                int nWidth = objFaceMrect.right - objFaceMrect.left;
                int nHeight = objFaceMrect.bottom - objFaceMrect.top;
                // The feature is extracted from the whole image passed in. The out face info is
                // used below to tell whether a face was found.
                var ptrFeature = FaceUtil.ExtractFeature(_objVideoCommEngine, objSrcImage, out singleFaceInfo);

                float nSimilarity = 0;//人脸相似度比对分值
                int nCurrIndex = CompareFeature(ptrFeature, out nSimilarity);

                // The extracted feature is native memory and is freed right after the comparison.
                MemoryUtil.Free(ptrFeature);
                // Needs a score above 0.6 and a name entry for the returned index. The score is
                // rounded to two places, for example "abc Similar:0.87".
                if (nSimilarity > 0.6f && _dicTrainedImageNames.ContainsKey(nCurrIndex))
                {
                    sTags += _dicTrainedImageNames[nCurrIndex] + " Similar:" + Math.Round(nSimilarity,2).ToString();
                    sTags += "\n";
                }
                else
                {
                    // Saves a crop only when the face is marked live, its 3D status is 0, and both
                    // rectangle edges are non-zero. The training set is then reloaded.
                    if (nIsLive == 1 && nFace3DStatus == 0 && singleFaceInfo.faceRect.left != 0 && singleFaceInfo.faceRect.right != 0)
                    {
                        // The file name is the current time plus ".png", placed in the face-train
                        // folder.
                        var fileName = VMSPathHelper._sFaceTrainPath + DateTime.Now.ToString("yyyy-MM-dd__HH_mm_ss") + ".png";
                        DialogHelperEx.GeneratePic(ref objSrcBitmap, ref objFaceMrect, nWidth, nHeight, fileName);
                        LoadTrainFaces();
                    }
                    sTags += "Unknown";
                    sTags += "\n";
                }
            }
            catch (Exception objec)
            {
                ExceptionHelper.ExceptionParser(false, ref objec);
            }
        }

        /// <summary>
        /// Compares the feature with every stored training feature and returns the list position of
        /// the highest score. If the list is empty, or the best score is below the threshold, it
        /// returns -1. For example, scores 0.5, 0.85 and 0.7 give index 1.
        /// </summary>
        private int CompareFeature(IntPtr ptrFeatures, out float nSimilarity)
        {
            nSimilarity = 0;
            int index = -1;
            try
            {
                if (_listFeaturesOfImage == null || _listFeaturesOfImage.Count <= 0)
                    return index;
                
                float fMaxSimilarity = 0;
                for (int i = 0; i < _listFeaturesOfImage.Count; i++)
                {
                    // The compare result code is not checked. Only the score written into
                    // nSimilarity decides the best match.
                    int result = ASFFunctions.ASFFaceFeatureCompare(_objVideoCommEngine, ptrFeatures, _listFeaturesOfImage[i]
                        , ref nSimilarity);
                    if (nSimilarity > fMaxSimilarity)
                    {
                        fMaxSimilarity = nSimilarity;
                        index = i;
                    }

                }
                // With a threshold of 0.8, a best score of 0.79 is rejected, so index becomes -1.
                if (fMaxSimilarity < threshold)
                {
                    index = -1;
                }
              
                   
            }
            catch (Exception objec)
            {

                ExceptionHelper.ExceptionParser(false, ref objec);
            }
            return index;
        }
    }
}
