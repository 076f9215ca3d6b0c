// Binding of the ArcSoft face engine (libarcsoft_face_engine.dll, native, not shipped here):
// only the calls AIFaceRecognizeHelper and FaceUtil make. Without the engine each call throws
// DllNotFoundException, which the callers catch.
using System;
using System.Runtime.InteropServices;

namespace EvraVia.SDK.FaceSDKUtils
{
    /// <summary>
    /// P/Invoke declarations of the ArcSoft face engine.
    /// </summary>
    public static class ASFFunctions
    {
        #region Properties
        /// <summary>
        /// The engine's library name.
        /// </summary>
        public const string _sDllPath = "libarcsoft_face_engine.dll";
        #endregion

        #region Engine
        /// <summary>
        /// Activates the engine with the app id and SDK key; 0 (or already activated) on success.
        /// </summary>
        [DllImport(_sDllPath, EntryPoint = "ASFActivation", CallingConvention = CallingConvention.Cdecl)]
        public static extern int ASFActivation(string appId, string sdkKey);

        /// <summary>
        /// Creates an engine handle in pEngine for the detect mode and feature mask.
        /// </summary>
        [DllImport(_sDllPath, EntryPoint = "ASFInitEngine", CallingConvention = CallingConvention.Cdecl)]
        public static extern int ASFInitEngine(uint detectMode, int detectFaceOrientPriority, int detectFaceScaleVal, int detectFaceMaxNum, int combinedMask, ref IntPtr pEngine);

        /// <summary>
        /// Finds the faces of an image; detectedFaces points to an ASF_MultiFaceInfo.
        /// </summary>
        [DllImport(_sDllPath, EntryPoint = "ASFDetectFaces", CallingConvention = CallingConvention.Cdecl)]
        public static extern int ASFDetectFaces(IntPtr pEngine, int width, int height, int format, IntPtr imgData, IntPtr detectedFaces);

        /// <summary>
        /// Runs age, gender, 3D angle or liveness (combinedMask) on faces found before.
        /// </summary>
        [DllImport(_sDllPath, EntryPoint = "ASFProcess", CallingConvention = CallingConvention.Cdecl)]
        public static extern int ASFProcess(IntPtr pEngine, int width, int height, int format, IntPtr imgData, IntPtr detectedFaces, int combinedMask);

        /// <summary>
        /// Extracts the feature of one face; faceFeature points to an ASF_FaceFeature owned by the engine.
        /// </summary>
        [DllImport(_sDllPath, EntryPoint = "ASFFaceFeatureExtract", CallingConvention = CallingConvention.Cdecl)]
        public static extern int ASFFaceFeatureExtract(IntPtr pEngine, int width, int height, int format, IntPtr imgData, IntPtr faceInfo, IntPtr faceFeature);

        /// <summary>
        /// Compares two ASF_FaceFeature; similarity is 0..1.
        /// </summary>
        [DllImport(_sDllPath, EntryPoint = "ASFFaceFeatureCompare", CallingConvention = CallingConvention.Cdecl)]
        public static extern int ASFFaceFeatureCompare(IntPtr pEngine, IntPtr faceFeature1, IntPtr faceFeature2, ref float similarity);

        /// <summary>
        /// Reads the ages of the last ASFProcess into an ASF_AgeInfo.
        /// </summary>
        [DllImport(_sDllPath, EntryPoint = "ASFGetAge", CallingConvention = CallingConvention.Cdecl)]
        public static extern int ASFGetAge(IntPtr pEngine, IntPtr ageInfo);

        /// <summary>
        /// Reads the genders of the last ASFProcess into an ASF_GenderInfo.
        /// </summary>
        [DllImport(_sDllPath, EntryPoint = "ASFGetGender", CallingConvention = CallingConvention.Cdecl)]
        public static extern int ASFGetGender(IntPtr pEngine, IntPtr genderInfo);

        /// <summary>
        /// Frees the engine handle.
        /// </summary>
        [DllImport(_sDllPath, EntryPoint = "ASFUninitEngine", CallingConvention = CallingConvention.Cdecl)]
        public static extern int ASFUninitEngine(IntPtr pEngine);
        #endregion
    }
}
