/*
 * Wraps calls to the native face engine for a single image. DetectFace lists the faces in the
 * image. AgeEstimation and GenderEstimation run one processing pass over that list and read one
 * attribute through ProcessNRead. ExtractFeature detects faces by itself and extracts the feature
 * of the first face. Each step copies managed structures into MemoryUtil buffers, calls the
 * engine, copies results back and frees its buffers in finally. The estimations need a face list
 * from DetectFace and return -1 without calling the engine when it holds no face. ExtractFeature
 * returns unmanaged memory that the caller then owns.
 */
using System;
using System.Drawing;
using CynoNia.Model.Wins;
using EvraVia.Model.FaceEntity;
using EvraVia.SDK.FaceSDKModels;
using EvraVia.SDK.FaceSDKUtils;

namespace EvraVia.Util.FaceUtils
{
    /// <summary>
    /// Face engine steps on one image: find faces, estimate age and gender, extract a feature.
    /// </summary>
    public static class FaceUtil
    {
        #region Detect
        /// <summary>
        /// The faces the engine finds in objImageInfo (faceNum 0 when none or on failure).
        /// </summary>
        public static ASF_MultiFaceInfo DetectFace(IntPtr ptrEngine, ImageInfo objImageInfo)
        {
            // The new structure has faceNum 0 and serves both as the input written for the engine
            // and as the result when detection fails.
            ASF_MultiFaceInfo objMultiFaceInfo = new ASF_MultiFaceInfo();
            IntPtr ptrMultiFaceInfo = MemoryUtil.Malloc(MemoryUtil.SizeOf<ASF_MultiFaceInfo>());
            try
            {
                MemoryUtil.StructureToPtr(objMultiFaceInfo, ptrMultiFaceInfo);
                // A nonzero result leaves objMultiFaceInfo as the empty structure, so callers only
                // need to test faceNum.
                int nResult = ASFFunctions.ASFDetectFaces(ptrEngine, objImageInfo.width, objImageInfo.height, objImageInfo.format, objImageInfo.imgData, ptrMultiFaceInfo);
                if (nResult == 0)
                {
                    // Only the structure is copied back; its faceRects and faceOrients pointer
                    // fields are read later by ExtractFeature.
                    objMultiFaceInfo = MemoryUtil.PtrToStructure<ASF_MultiFaceInfo>(ptrMultiFaceInfo);
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            finally
            {
                // The buffer is freed on every path, including after an exception.
                MemoryUtil.Free(ptrMultiFaceInfo);
            }
            return objMultiFaceInfo;
        }
        #endregion

        #region Estimate
        /// <summary>
        /// Ages of the faces found before; nRetCode is the engine's result (0 = done).
        /// </summary>
        public static ASF_AgeInfo AgeEstimation(IntPtr ptrEngine, ImageInfo objImageInfo, ASF_MultiFaceInfo objMultiFaceInfo, out int nRetCode)
        {
            ASF_AgeInfo objAgeInfo = new ASF_AgeInfo();
            // ASF_AGE selects the age pass and ASFGetAge reads its output; nRetCode is -1 when the
            // face list is empty.
            nRetCode = ProcessNRead(ptrEngine, objImageInfo, objMultiFaceInfo, FaceEngineMask.ASF_AGE, ref objAgeInfo, ASFFunctions.ASFGetAge);
            return objAgeInfo;
        }

        /// <summary>
        /// Genders of the faces found before (0 male, 1 female); nRetCode is the engine's result.
        /// </summary>
        public static ASF_GenderInfo GenderEstimation(IntPtr ptrEngine, ImageInfo objImageInfo, ASF_MultiFaceInfo objMultiFaceInfo, out int nRetCode)
        {
            ASF_GenderInfo objGenderInfo = new ASF_GenderInfo();
            // Same as the age case, with the gender mask and reader.
            nRetCode = ProcessNRead(ptrEngine, objImageInfo, objMultiFaceInfo, FaceEngineMask.ASF_GENDER, ref objGenderInfo, ASFFunctions.ASFGetGender);
            return objGenderInfo;
        }

        /// <summary>
        /// Runs ASFProcess for nMask, then reads its result with funcGet into objInfo.
        /// </summary>
        private static int ProcessNRead<T>(IntPtr ptrEngine, ImageInfo objImageInfo, ASF_MultiFaceInfo objMultiFaceInfo, int nMask, ref T objInfo, Func<IntPtr, IntPtr, int> funcGet)
        {
            // -1 is returned both when there is no face and when an exception occurs.
            int nRetCode = -1;
            if (objMultiFaceInfo.faceNum <= 0)
            {
                return nRetCode;
            }
            // One buffer holds the face list the engine processes, and the other receives the
            // attribute structure of type T.
            IntPtr ptrMultiFaceInfo = MemoryUtil.Malloc(MemoryUtil.SizeOf<ASF_MultiFaceInfo>());
            IntPtr ptrInfo = MemoryUtil.Malloc(MemoryUtil.SizeOf<T>());
            try
            {
                MemoryUtil.StructureToPtr(objMultiFaceInfo, ptrMultiFaceInfo);
                nRetCode = ASFFunctions.ASFProcess(ptrEngine, objImageInfo.width, objImageInfo.height, objImageInfo.format, objImageInfo.imgData, ptrMultiFaceInfo, nMask);
                // The read runs only after a successful process pass, and objInfo is replaced only
                // when both calls return 0; otherwise it keeps the empty structure the caller
                // passed.
                if (nRetCode == 0)
                {
                    nRetCode = funcGet(ptrEngine, ptrInfo);
                    if (nRetCode == 0)
                    {
                        objInfo = MemoryUtil.PtrToStructure<T>(ptrInfo);
                    }
                }
            }
            catch (Exception ex)
            {
                nRetCode = -1;
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            finally
            {
                // Both buffers are freed whatever the result, because objInfo already holds its
                // own copy.
                MemoryUtil.Free(ptrInfo);
                MemoryUtil.Free(ptrMultiFaceInfo);
            }
            return nRetCode;
        }
        #endregion

        #region Feature
        /// <summary>
        /// The feature of the first face in objImage, copied out of the engine (an ASF_FaceFeature
        /// in unmanaged memory, empty when no face is found); objSingleFaceInfo is that face.
        /// </summary>
        public static IntPtr ExtractFeature(IntPtr ptrEngine, Image objImage, out ASF_SingleFaceInfo objSingleFaceInfo)
        {
            // objSingleFaceInfo stays empty on every early return, so a caller can tell no face
            // from a found face.
            objSingleFaceInfo = new ASF_SingleFaceInfo();
            ASF_FaceFeature objEmptyFeature = new ASF_FaceFeature();
            // The returned buffer is allocated and filled with an empty feature before anything
            // else, so every return path hands back a valid ASF_FaceFeature block that the caller
            // must free.
            IntPtr ptrFeatureOut = MemoryUtil.Malloc(MemoryUtil.SizeOf<ASF_FaceFeature>());
            MemoryUtil.StructureToPtr(objEmptyFeature, ptrFeatureOut);
            ImageInfo objImageInfo = null;
            IntPtr ptrSingleFaceInfo = IntPtr.Zero;
            IntPtr ptrFaceFeature = IntPtr.Zero;
            // The original reference is kept so that finally can tell whether objImage was
            // replaced by a scaled copy.
            Image objSrcImage = objImage;
            try
            {
                if (objImage == null)
                {
                    return ptrFeatureOut;
                }
                // Widths that are not a multiple of 4 are cut down to one, with the height kept;
                // for example, 642 pixels wide becomes 640.
                if (objImage.Width % 4 != 0)
                {
                    objImage = ImageUtil.ScaleImage(objImage, objImage.Width - objImage.Width % 4, objImage.Height);
                }
                // ReadBMP produces imgData, which finally frees.
                objImageInfo = ImageUtil.ReadBMP(objImage);
                if (objImageInfo == null)
                {
                    return ptrFeatureOut;
                }
                ASF_MultiFaceInfo objMultiFaceInfo = DetectFace(ptrEngine, objImageInfo);
                if (objMultiFaceInfo.faceNum <= 0)
                {
                    return ptrFeatureOut;
                }
                // Only the first rectangle and orientation are read, so with several faces the
                // feature belongs to the first face the engine lists.
                objSingleFaceInfo.faceRect = MemoryUtil.PtrToStructure<MRECT>(objMultiFaceInfo.faceRects);
                objSingleFaceInfo.faceOrient = MemoryUtil.PtrToStructure<int>(objMultiFaceInfo.faceOrients);

                ptrSingleFaceInfo = MemoryUtil.Malloc(MemoryUtil.SizeOf<ASF_SingleFaceInfo>());
                MemoryUtil.StructureToPtr(objSingleFaceInfo, ptrSingleFaceInfo);
                ptrFaceFeature = MemoryUtil.Malloc(MemoryUtil.SizeOf<ASF_FaceFeature>());
                MemoryUtil.StructureToPtr(objEmptyFeature, ptrFaceFeature);
                int nResult = ASFFunctions.ASFFaceFeatureExtract(ptrEngine, objImageInfo.width, objImageInfo.height, objImageInfo.format, objImageInfo.imgData, ptrSingleFaceInfo, ptrFaceFeature);
                if (nResult != 0)
                {
                    // A failed extraction resets the face info to empty, the same as the no-face
                    // case.
                    objSingleFaceInfo = new ASF_SingleFaceInfo();
                    return ptrFeatureOut;
                }

                // The engine reuses its feature buffer on the next call: keep a copy.
                ASF_FaceFeature objEngineFeature = MemoryUtil.PtrToStructure<ASF_FaceFeature>(ptrFaceFeature);
                // The bytes pass through a managed array into a freshly allocated block, so the
                // returned feature no longer depends on the engine's buffer; the caller owns both
                // this block and ptrFeatureOut.
                byte[] arrFeature = new byte[objEngineFeature.featureSize];
                MemoryUtil.Copy(objEngineFeature.feature, arrFeature, 0, objEngineFeature.featureSize);
                ASF_FaceFeature objCopyFeature = new ASF_FaceFeature();
                objCopyFeature.featureSize = objEngineFeature.featureSize;
                objCopyFeature.feature = MemoryUtil.Malloc(objEngineFeature.featureSize);
                MemoryUtil.Copy(arrFeature, 0, objCopyFeature.feature, objEngineFeature.featureSize);
                MemoryUtil.StructureToPtr(objCopyFeature, ptrFeatureOut);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            finally
            {
                MemoryUtil.Free(ptrSingleFaceInfo);
                MemoryUtil.Free(ptrFaceFeature);
                // imgData is freed only when ReadBMP produced an ImageInfo.
                if (objImageInfo != null)
                {
                    MemoryUtil.Free(objImageInfo.imgData);
                }
                // ScaleImage hands back the frame itself when it cannot scale: only a copy is disposed.
                if (objImage != objSrcImage)
                {
                    objImage.Dispose();
                }
            }
            return ptrFeatureOut;
        }
        #endregion
    }
}
