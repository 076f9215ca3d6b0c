using System;

namespace EvraVia.SDK.FaceSDKModels
{
    /// <summary>
	/// 检测模式
	/// </summary>
	public struct DetectionMode
    {
        //视频模式，针对非静态场景
        public const uint ASF_DETECT_MODE_VIDEO = 0x00000000;
        //图像模式，针对静态场景
        public const uint ASF_DETECT_MODE_IMAGE = 0xFFFFFFFF;
    }

    /// <summary>
    /// Bit flags that are OR-ed together to pick which engine features are switched on, e.g.
    /// ASF_FACE_DETECT | ASF_AGE gives 0x9.
    /// </summary>
    public struct FaceEngineMask
    {
        //空值
        public const int ASF_NONE = 0x00000000;
        //开启人脸检测功能
        public const int ASF_FACE_DETECT = 0x00000001;
        //开启人脸特征功能 
        public const int ASF_FACERECOGNITION = 0x00000004;
        //开启年龄功能 
        public const int ASF_AGE = 0x00000008;
        //开启性别功能 
        public const int ASF_GENDER = 0x00000010;
        //开启三维角度功能	
        public const int ASF_FACE3DANGLE = 0x00000020;

        //开启活体功能
        public const int ASF_LIVENESS = 0x00000080;

        //开启IR活体功能
        public const int ASF_IR_LIVENESS = 0x00000400;
    }

    /// <summary>
    /// 6方向角度
    /// </summary>
    public struct ASF_OrientCode
    {
        /// <summary>
        /// IO.
        /// </summary>
        public const int ASF_OC_0 = 0x1;        // 0 degree	

        /// <summary>
        /// 90.
        /// </summary>
        public const int ASF_OC_90 = 0x2;     // 90 degree

        /// <summary>
        /// 270.
        /// </summary>
        public const int ASF_OC_270 = 0x3;     // 270 degree

        /// <summary>
        /// 180.
        /// </summary>
        public const int ASF_OC_180 = 0x4;    // 180 degree

        /// <summary>
        /// 30.
        /// </summary>
        public const int ASF_OC_30 = 0x5;    // 30
        /// <summary>
        /// 60.
        /// </summary>
        public const int ASF_OC_60 = 0x6;    // 60
        /// <summary>
        /// The March_OC_120.
        /// </summary>
        public const int ASF_OC_120 = 0x7;    // 120
        /// <summary>
        /// The March_OC_150.
        /// </summary>
        public const int ASF_OC_150 = 0x8;    // 150
        /// <summary>
        /// The March_OC_210.
        /// </summary>
        public const int ASF_OC_210 = 0x9;    // 210
        /// <summary>
        /// The March_OC_240.
        /// </summary>
        public const int ASF_OC_240 = 0xa;    // 240
        /// <summary>
        /// The March_OC_300.
        /// </summary>
        public const int ASF_OC_300 = 0xb;    // 300
        /// <summary>
        /// The March_OC_330.
        /// </summary>
        public const int ASF_OC_330 = 0xc;    // 330
    }

    /// <summary>
    /// Orientation priority passed to the engine; only the last value widens the search past the
    /// four right angles.
    /// </summary>
    public struct ASF_OrientPriority
    {
        /// <summary>
        /// The March_OP_0_ONLY.
        /// </summary>
        public const int ASF_OP_0_ONLY = 0x1;        // only consider 0°                          
        /// <summary>
        /// The March_OP_90_ONLY.
        /// </summary>
        public const int ASF_OP_90_ONLY = 0x2;    // only consider 90°                         	
        /// <summary>
        /// The March_OP_270_ONLY.
        /// </summary>
        public const int ASF_OP_270_ONLY = 0x3;    // only consider 270°                         	
        /// <summary>
        /// The March_OP_180_ONLY.
        /// </summary>
        public const int ASF_OP_180_ONLY = 0x4;     // only consider 180°                         	
        /// <summary>
        /// The March_OP_0_HIGHER_EXT.
        /// </summary>
        public const int ASF_OP_0_HIGHER_EXT = 0x5;    // first consider 0°，then consider 30°、60°、90°、120°、150°、180°、210°、240°、270°、300°、330°    
    }

    /// <summary>
    /// Pixel format codes for image data handed to the engine; the buffer layout must match the
    /// chosen code.
    /// </summary>
    public struct ASF_ImagePixelFormat
    {
        /// <summary>
        /// The March_ASVL_PAF_RGB24_B8_G8_R8.
        /// </summary>
        public const int ASVL_PAF_RGB24_B8G8R8 = 0x00000201;
        /// <summary>
        /// The March_ASVL_PAF_GRAY.
        /// </summary>
        public const int ASVL_PAF_GRAY = 0x701;             //<! GRAY里存的就是Gray 数据
    }

    /// <summary>
    /// Face rectangle in pixel coordinates; right and bottom are edges, so width is right minus
    /// left.
    /// </summary>
    public struct MRECT
    {
        /// <summary>
        /// 左边位置.
        /// </summary>
        public Int32 left;

        /// <summary>
        /// 上边位置.
        /// </summary>
        public Int32 top;

        /// <summary>
        /// 右边位置.
        /// </summary>
        public Int32 right;

        /// <summary>
        /// 下边位置.
        /// </summary>
        public Int32 bottom;
    }

    /// <summary>
    /// Version text returned by the engine; strings are marshalled using the default rules because
    /// no layout attributes are given.
    /// </summary>
    public struct ASF_VERSION
    {
        /// <summary>
        /// The string.
        /// </summary>
        public string version;

        /// <summary>
        /// The string.
        /// </summary>
        public string buildDate;

        /// <summary>
        /// The string.
        /// </summary>
        public string copyRight;
    }

    /// <summary>
    /// Per-face gender results: genderArray points to num ints owned by the engine, one for each
    /// detected face.
    /// </summary>
    public struct ASF_GenderInfo
    {
        /// <summary>
        /// The first.
        /// </summary>
        public IntPtr genderArray;

        /// <summary>
        /// The int.
        /// </summary>
        public int num;
    }

    /// <summary>
    /// Per-face ages: ageArray points to num ints, in the same order as the faces that were
    /// detected.
    /// </summary>
    public struct ASF_AgeInfo
    {
        /// <summary>
        /// The first.
        /// </summary>
        public IntPtr ageArray;

        /// <summary>
        /// The int.
        /// </summary>
        public int num;
    }

    /// <summary>
    /// Per-face liveness results: isLive points to num ints, one for each face.
    /// </summary>
    public struct ASF_LivenessInfo
    {
        /// <summary>
        /// The first.
        /// </summary>
        public IntPtr isLive;

        /// <summary>
        /// The int.
        /// </summary>
        public int num;
    }

    /// <summary>
    /// Detection output: faceRects points to faceNum MRECT values and faceOrients to faceNum ints;
    /// the memory belongs to the engine.
    /// </summary>
    public struct ASF_MultiFaceInfo
    {
        /// <summary>
        /// The first.
        /// </summary>
        public IntPtr faceRects;

        /// <summary>
        /// The first.
        /// </summary>
        public IntPtr faceOrients;

        /// <summary>
        /// The int.
        /// </summary>
        public Int32 faceNum;

        /// <summary>
        /// The first.
        /// </summary>
        public IntPtr faceID;
    }

    /// <summary>
    /// Feature blob: feature points to featureSize bytes; copy them before the engine reuses its
    /// buffer.
    /// </summary>
    public struct ASF_FaceFeature
    {
        /// <summary>
        /// The first.
        /// </summary>
        public IntPtr feature;

        /// <summary>
        /// The int.
        /// </summary>
        public Int32 featureSize;
    }

    /// <summary>
    /// Each pointer refers to num values, one per face, listed in detection order.
    /// </summary>
    public struct ASF_Face3DAngle
    {
        public IntPtr roll;
        public IntPtr yaw;
        public IntPtr pitch;
        public IntPtr status;

        public int num;
    };

    /// <summary>
    /// A single face passed back to the engine, such as a rectangle and orientation picked from
    /// ASF_MultiFaceInfo.
    /// </summary>
    public struct ASF_SingleFaceInfo
    {
        /// <summary>
        /// The m rect.
        /// </summary>
        public MRECT faceRect;

        /// <summary>
        /// The int.
        /// </summary>
        public Int32 faceOrient;
    }
}
