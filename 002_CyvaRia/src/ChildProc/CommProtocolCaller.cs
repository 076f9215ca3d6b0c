/*
 * Sends single commands to child processes through VMSProtocolCaller. One resets a channel on the
 * local playback process; the other makes the web child process load a URL, retrying after a fresh
 * launch. Both follow the same steps: fill a request struct, build an IVYPrivProtocolHead with
 * IniteReqHead, set nSdkCmdEx, call SendProtocolMsg with a timeout, then pattern-match the reply
 * type and return its nResult. A missing or mismatched reply, or an exception, leaves the default
 * result of 1, and 0 is treated as success by the retry loop.
 */
using CyvaRia.ChildProc;
using CyvaRia.Protocol.Defines;
using CynoNia.Model.Wins;
using CynoNia.SDK;
using System;
using System.Threading;

namespace CyvaRia.ChildProc
{
    public class CommProtocolCaller
    {
        #region LocalPb LIB的接口调用实现函数 

        /// <summary>
        /// Description : 重置指定PB通道
        /// </summary>
        /// <param name="nPlaybackChan"> -- 回放通道</param>
        /// <returns></returns>
        public static int IVYPb_ResetPlayer(uint nPlaybackChan)
        {
            // 1 is returned for no reply, a reply of another type or an exception; otherwise the
            // child's own nResult comes back.
            int nRet = 1;

            try
            {
                IVYPbCommandReqOnly objChanReq = new IVYPbCommandReqOnly
                {
                    nChannel = nPlaybackChan
                };

                // 构造请求的头部信息
                SDKDefinedDevType nDevFactory = SDKDefinedDevType.GHB700;
                // The channel number doubles as the serial child id, for example channel 3 gives
                // "3", and is also passed as the index to IniteReqHead.
                string sSerialChildID = nPlaybackChan.ToString();
                IVYPrivProtocolHead objReqHead = new IVYPrivProtocolHead();
                VMSProtocolCaller.IniteReqHead(PrivChildProcType.LocalPbProc,
                    (uint)nDevFactory, (int)nPlaybackChan, ref sSerialChildID, ref objReqHead);

                // 设置完整的请求头部
                objReqHead.nSdkCmdEx = PrivProtocolSdkCmdEx.ResetPb;

                byte[] objMsgRespCommInfo = null;

                // 发送自定义的消息
                object objMsgResp = VMSProtocolCaller.SendProtocolMsg(PrivChildProcType.LocalPbProc, objReqHead.nSdkCmdEx,
                    nDevFactory, sSerialChildID,
                    1000, ref objReqHead, in objChanReq, ref objMsgRespCommInfo,
                    out _);

                // A null reply fails this match as well, so it also yields 1.
                if (!(objMsgResp is RennoRexRespResultCodeOnly objResp))
                {
                    return nRet;
                }

                nRet = objResp.nResult;
            }
            catch (Exception e)
            {
                ExceptionHelper.ExceptionParser(false, ref e, true);
            }

            return nRet;
        }

        /// <summary>
        /// Description : 让网页子进程跳转到指定网址
        /// </summary>
        /// <param name="bIsCallAfterCreateProc"> -- 是否刚创建子进程后调用</param>
        /// <param name="objReqCmd"> -- 结构体指针：web请求内容</param>
        /// <param name="nWebWidth"></param>
        /// <param name="nWebHeight"></param>
        /// <returns></returns>
        public static int IVYWeb_GoToUrl(bool bIsCallAfterCreateProc, ref IVYWebCommonReq objReqCmd, int nWebWidth = 460, int nWebHeight = 760)
        {
            int nRet = 1;

            try
            {
                // Thread.Sleep takes milliseconds, so a freshly launched child gets two seconds
                // before the first attempt.
                if (bIsCallAfterCreateProc)
                {
                    // 先休眠2秒，防止子进程刚创建尚未启动完成，导致第一条命令获取子进程失败
                    Thread.Sleep(2000);
                }

                // The deadline is set after the initial sleep. With attempts that fail at once,
                // they run at about 0, 2, 4, 6 and 8 seconds past it, so about five tries. A
                // single slow send can itself last up to its own timeout.
                DateTime objCheckTimeLimit = DateTime.Now.AddSeconds(10);

                while (objCheckTimeLimit.CompareTo(DateTime.Now) > 0)
                {
                    nRet = IVYWeb_GoToUrl(ref objReqCmd, nWebWidth, nWebHeight);
                    // Without bIsCallAfterCreateProc the loop always exits after one attempt,
                    // whatever the result; only the after-create case retries until 0 or the
                    // deadline.
                    if (0 == nRet || !bIsCallAfterCreateProc)
                    {
                        break;
                    }

                    Thread.Sleep(2000);
                }
            }
            catch (Exception e)
            {
                ExceptionHelper.ExceptionParser(false, ref e, true);
            }

            return nRet;
        }

        /// <summary>
        /// Description : 发送跳转网址的命令到网页子进程
        /// </summary>
        /// <param name="objReqCmd"> -- 结构体指针：web请求内容</param>
        /// <param name="nWebWidth"></param>
        /// <param name="nWebHeight"></param>
        /// <returns></returns>
        static int IVYWeb_GoToUrl(ref IVYWebCommonReq objReqCmd, int nWebWidth = 460, int nWebHeight = 760)
        {
            int nRet = 1;

            try
            {
                // The size is written into the caller's struct through ref, so after the call the
                // caller's request carries 460×760 unless other sizes were passed.
                objReqCmd.nWidth = nWebWidth;
                objReqCmd.nHeight = nWebHeight;

                // 构造请求的头部信息
                int nCommonWebIndex = (int)CommonChildProcType.WebWnd;
                // The serial id is the WebWnd enum's numeric value as a string, the same numeric
                // form GetChildProcessIndex converts back into a type.
                string sSerialChildID = nCommonWebIndex.ToString();
                SDKDefinedDevType nDevFactory = SDKDefinedDevType.GHB700;

                IVYPrivProtocolHead objReqHead = new IVYPrivProtocolHead();
                // The web request uses index 0, unlike the playback call, which passes its channel
                // number.
                VMSProtocolCaller.IniteReqHead(PrivChildProcType.WebApp, (uint)nDevFactory, 0, ref sSerialChildID, ref objReqHead);

                // 设置完整的请求头部
                objReqHead.nSdkCmdEx = PrivProtocolSdkCmdEx.CommonCallGotoUrl;

                byte[] objMsgRespCommInfo = null;

                // 发送自定义的消息
                object objMsgResp = VMSProtocolCaller.SendProtocolMsg(PrivChildProcType.WebApp, objReqHead.nSdkCmdEx,
                    nDevFactory, sSerialChildID,
                    10000, ref objReqHead, in objReqCmd,
                    ref objMsgRespCommInfo, out _);
                // A reply of any type other than IVYWebCommonResp, including null, keeps the
                // result at 1.
                if (!(objMsgResp is IVYWebCommonResp objResp))
                {
                    return nRet;
                }

                nRet = objResp.nResult;
            }
            catch (Exception e)
            {
                ExceptionHelper.ExceptionParser(false, ref e, true);
            }

            return nRet;

        }

        #endregion
    }
}
