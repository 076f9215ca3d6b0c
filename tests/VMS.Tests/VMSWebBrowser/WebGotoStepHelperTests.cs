/*
 * Checks the web child's URL building without any window. A goto-url request is packed as the
 * parent packs it, unpacked as the child unpacks it through IVYTranslateProtocol, and passed to
 * WebGotoStepHelper.AnalysisWebUrlFromVMSOld. The test then compares the returned URL and the step
 * it writes back. One case opens a coupon page with client and account values, the other a foreign
 * buy-now page for one device MAC.
 */
using CyvaRia.Protocol.Defines;
using CyvaRia.Protocol.Translate;
using VMSWebBrowser.Model;
using Xunit;

namespace VMS.Tests.WebBrowser
{
    /// <summary>
    /// The web child's job without WPF: the parent's goto-url request crosses the pipe format and
    /// becomes the cloud page URL that MainWindow.GotoUrl opens.
    /// </summary>
    public class WebGotoStepHelperTests
    {
        /// <summary>
        /// Round trip through the pipe format: the reported length must match the packed bytes, and
        /// the command must survive, before the decoded request is returned.
        /// </summary>
        private static IVYWebCommonReq ReadRequestAsChild(IVYWebCommonReq objParentReq)
        {
            // 父进程: CommProtocolCaller.IVYWeb_GoToUrl 的请求头
            IVYPrivProtocolHead objParentHead = new IVYPrivProtocolHead
            {
                nCmd = PrivProtocolCmd.WebAppCall,
                nSdkCmdEx = PrivProtocolSdkCmdEx.CommonCallGotoUrl,
                szOperateKey = "0_4",
            };
            byte[] byteReqEx = null;
            IVYTranslateProtocol.TransPrivProtocolToArray(in objParentHead, in objParentReq, ref byteReqEx, out byte[] byteSent, out int nSentLength);
            Assert.Equal(byteSent.Length, nSentLength);

            // 子进程: VMSCmdTask.DispatchRecvedDatas -> IVYWebAppCaller.ExcuteCmd
            IVYPrivProtocolHead objChildHead = new IVYPrivProtocolHead();
            // The extra request bytes are discarded; only the decoded request and head are
            // checked.
            object objParams = IVYTranslateProtocol.TransReqArrayToProtocol(in byteSent, ref objChildHead, out _);
            Assert.Equal(PrivProtocolSdkCmdEx.CommonCallGotoUrl, objChildHead.nSdkCmdEx);
            return Assert.IsType<IVYWebCommonReq>(objParams);
        }

        [Fact]
        public void CouponRequestFromParentOpensCouponListUrl()
        {
            IVYWebCommonReq objReq = new IVYWebCommonReq
            {
                nWebGotoStep = IVYWebGotoStep.GotoCoupon,
                nWidth = 460,
                nHeight = 760,
                szWebTitle = "Coupon",
                szLanguage = "en",
                szOEMCode = "OEM1",
                szCountry = "US",
                szOpenId = "open1",
                szAccessToken = "tok1",
                szCloudUrlHead = "http://127.0.0.1:8080",
            };
            // The client id is set through SetClientId instead of the initializer and reappears as
            // clientId in the URL.
            objReq.SetClientId("client1");

            IVYWebCommonReq objWebReq = ReadRequestAsChild(objReq);
            // The step starts as GotoUrlOnly, so ending at GotoCoupon shows the call took the step
            // from the request.
            IVYWebGotoStep nLatestStep = IVYWebGotoStep.GotoUrlOnly;
            bool bIsOK = WebGotoStepHelper.AnalysisWebUrlFromVMSOld(ref nLatestStep, ref objWebReq, out string sUrl);

            Assert.True(bIsOK);
            Assert.Equal(IVYWebGotoStep.GotoCoupon, nLatestStep);
            Assert.Equal(460, objWebReq.nWidth);
            Assert.Equal("Coupon", objWebReq.szWebTitle);
            // szCloudUrlHead plus /mobile/coupon_list, then clientId, openId, accessToken,
            // language, oemCode and country in that order, followed by the fixed hideTit=1, os and
            // appName values.
            Assert.Equal("http://127.0.0.1:8080/mobile/coupon_list?clientId=client1&openId=open1&accessToken=tok1&language=en&oemCode=OEM1&country=US&hideTit=1&os=vmsWin&appName=vmsWin", sUrl);
        }

        [Fact]
        public void ForeignBuyNowWithDeviceMacOpensThatDevicesServicePage()
        {
            IVYWebCommonReq objReq = new IVYWebCommonReq
            {
                _bIsForeignUrl = true,
                nWebGotoStep = IVYWebGotoStep.GotoBuyNow,
                szLanguage = "en",
                szOEMCode = "OEM1",
                szCountry = "US",
                szDevMacId = "AABBCC",
                szCloudUrlHead = "http://127.0.0.1:8080",
            };

            IVYWebCommonReq objWebReq = ReadRequestAsChild(objReq);
            IVYWebGotoStep nLatestStep = IVYWebGotoStep.GotoUrlOnly;
            // Only the URL is checked here, not the returned flag or step.
            WebGotoStepHelper.AnalysisWebUrlFromVMSOld(ref nLatestStep, ref objWebReq, out string sUrl);

            Assert.StartsWith("http://127.0.0.1:8080/mobile/smart_service?goto=mine&", sUrl);
            // supportCvrMacs stays empty because no value was set, and ipcMac carries szDevMacId.
            Assert.Contains("&country=US&oemCode=OEM1&supportCvrMacs=&ipcMac=AABBCC&", sUrl);
        }
    }
}
