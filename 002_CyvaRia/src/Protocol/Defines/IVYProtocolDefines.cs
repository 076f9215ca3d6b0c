/*
 * Shared protocol constants and a few static helpers used around child processes and pipes:
 * command size limits, counts, pipe head strings and a version string. GetFVStringA passes the
 * shared _sPipeEncodeKey field by reference to StringHelper. The two transform methods map a pipe
 * handle value to a client-side number and back, using today's date.
 * CalcChildProcExcuteBeforeSeconds turns a timeout into an absolute deadline in whole seconds.
 * ChildProcessParams identifies a child process, and the RennoRexRespRet classes hold decoded
 * response payloads. Each helper catches exceptions and hands them to
 * ExceptionHelper.ExceptionParser.
 */
using System;


namespace CyvaRia.Protocol.Defines
{
    public class IVYProtocolDefines
    {
        public const int _nOperateKeyLen = 64;

        /// <summary>
        /// 12 * 1024 = 12288 bytes; the next constant is twice that, 24576.
        /// </summary>
        public const int _nMaxSdkCmdLength = 12 * 1024;
        public const int _nMMaxSdkCmdLength = 24 * 1024;
        /// <summary>
        /// Number of 100-nanosecond DateTime ticks in one second; dividing Ticks by it gives whole
        /// seconds since 0001-01-01.
        /// </summary>
        public const long _nDateTimeToSecondTicks = 10000000;

        public const int _nOneProcFillSameFacIPCNums = 3;
        public const int _nOneProcFillSameFacNVRNums = 1;
        public const int _nOneProcDispatchTaskNums = 6;

        public const string _sProtocolVersion = "1.0.0.1";

        public const string _sProtocolBeginFlag = "Params+";
        public const string _sCmdPipeHead = "CMDPE";
        public const string _sLivePipeHead = "LIVEPE";
        public const string _sPlaybackPipeHead = "PBPE";
        public const string _sPbWndPipeHead = "PBWPE";
        public const string _sWebAppWndPipeHead = "WEBWPE";
        public const string _sDataAgentPipeHead = "DATAAGENTPE";

        /// <summary>
        /// Not readonly, so any code may replace it, and GetFVStringA passes it by ref, so
        /// StringHelper.GetFVString can assign it too.
        /// </summary>
        public static string _sPipeEncodeKey = "";

        #region Static Methods
        /// <summary>
        /// Returns what StringHelper.GetFVString produces for the AccessControl type, or an empty
        /// string when that call throws.
        /// </summary>
        public static string GetFVStringA()
        {
            try
            {
                //接口字符串加密
                return CynoNia.Model.WinApi.StringHelper.GetFVString(ref _sPipeEncodeKey, CynoNia.Defines.FVStringType.AccessControl);
            }
            catch (Exception ex)
            {
                CynoNia.Model.Wins.ExceptionHelper.ExceptionParser(false, ref ex, true);
            }

            return "";
        }

        //VMS
        // (nPipeClientHandle - 31) * 8 + 16 + (dctNow.Ticks & 0xFFFF)
        // nPipeClientHandle = (nPipeClientHandle - (dctNow.Ticks & 0xFFFF) - 16) / 8 + 31;

        #region VMSAnonymousPipeTran

        private const int _nVMSAnonymousPipeMultiplier = 8;

        private const int _nVMSAnonymousPipeMinus = 31;

        private const int _nVMSAnonymousPipeAddend = 16;

        /// <summary>
        /// Steps: subtract 31, multiply by 8, add 16, then add the low 16 bits of today's midnight
        /// tick count. Example: 35 becomes (35 - 31) * 8 + 16 = 48, plus that daily offset. If an
        /// exception is thrown partway, the caller's value is left partly transformed.
        /// </summary>
        public static void TransformVMSAnonymousPipeToClient(ref long nPipeClientHandle)
        {
            try
            {
                // Date drops the time of day, so the offset stays the same all local day; a value
                // maps back correctly only when both transforms run on the same local date.
                DateTime dctNow = DateTime.Now.Date;

                nPipeClientHandle = nPipeClientHandle - _nVMSAnonymousPipeMinus;
                nPipeClientHandle = nPipeClientHandle * _nVMSAnonymousPipeMultiplier;
                nPipeClientHandle = nPipeClientHandle + _nVMSAnonymousPipeAddend;

                nPipeClientHandle = nPipeClientHandle + (dctNow.Ticks & 0xFFFF);
            }
            catch (Exception ex)
            {
                CynoNia.Model.Wins.ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// Reverses the forward steps in reverse order; the division by 8 is integer division, so
        /// only values made by the forward transform come back exactly. Continuing the example, 48
        /// plus the offset returns (48 - 16) / 8 + 31 = 35.
        /// </summary>
        public static void TransformClientToVMSAnonymousPipe(ref long nPipeClientHandle)
        {
            try
            {
                DateTime dctNow = DateTime.Now.Date;

                nPipeClientHandle = nPipeClientHandle - (dctNow.Ticks & 0xFFFF);
                nPipeClientHandle = nPipeClientHandle - _nVMSAnonymousPipeAddend;
                nPipeClientHandle = nPipeClientHandle / _nVMSAnonymousPipeMultiplier;
                nPipeClientHandle = nPipeClientHandle + _nVMSAnonymousPipeMinus;
            }
            catch (Exception ex)
            {
                CynoNia.Model.Wins.ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }
        #endregion

        /// <summary>
        /// 计算子进程间执行截至时间（秒）
        /// </summary>
        public static ulong CalcChildProcExcuteBeforeSeconds(int nTimeoutMilliseconds)
        {
            ulong ulDatetime = 0;
            try
            {
                // The deadline is now plus the timeout, truncated to whole seconds: 5000 ms at
                // 10:00:00.700 gives the second count of 10:00:05. The result stays 0 if
                // AddMilliseconds throws for a date out of range.
                DateTime dt = DateTime.Now;
                dt = dt.AddMilliseconds(nTimeoutMilliseconds);
                ulDatetime = (ulong)(dt.Ticks / _nDateTimeToSecondTicks);
            }
            catch (Exception ex)
            {
                CynoNia.Model.Wins.ExceptionHelper.ExceptionParser(false, ref ex, true);
            }

            return ulDatetime;
        }

        #endregion Static Methods
    }

    /// <summary>
    /// Describes a child process by type, device family and playback window index; only the type
    /// feeds GetChildProcKey.
    /// </summary>
    public class ChildProcessParams
    {
        public PrivChildProcType nChildProcType;
        public CynoNia.SDK.SDKDefinedDevType nSdkDevFactory;

        public int nPbWndIndex;

        #region Construct

        public string GetChildProcKey()
        {
            string chKey = string.Empty;
            try
            {
                // The key is the enum's numeric value as text, e.g. a type with value 3 gives "3",
                // so instances differing only in nSdkDevFactory or nPbWndIndex share a key.
                chKey = ((int)nChildProcType).ToString();
            }
            catch (Exception ex)
            {
                CynoNia.Model.Wins.ExceptionHelper.ExceptionParser(false, ref ex, true);
            }

            return chKey;
        }

        /// <summary>
        /// A null argument throws on the first read, before any field is assigned, so this instance
        /// stays unchanged.
        /// </summary>
        public void CopyFrom(ref ChildProcessParams objChildProcessParams)
        {
            try
            {
                nChildProcType = objChildProcessParams.nChildProcType;
                nSdkDevFactory = objChildProcessParams.nSdkDevFactory;
                nPbWndIndex = objChildProcessParams.nPbWndIndex;
            }
            catch (Exception ex)
            {
                CynoNia.Model.Wins.ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }
        #endregion Construct
    }

    #region ReturnStruct

    public class RennoRexRespRetNYUVDatas
    {
        public byte[] byteResponseDatas = null;
        public RennoRexRespResultNYUVSize objRennoRexRespResultNYUVSize = default;
    }

    /// <summary>
    /// Filled by TransSDKRespIntPtrToProtocol for variable-length responses: the leading int
    /// result, then the bytes after it, or null when there are none.
    /// </summary>
    public class RennoRexRespRetNDatas
    {
        public int nResult;
        public byte[] byteResponseDatas = null;
    }

    #endregion ReturnStruct
}
