using System;
using System.Runtime.InteropServices;

namespace CyvaRia.Protocol.Defines
{
    /// <summary>
    /// Values 0 to 7 are sent in IVYWebCommonCmdReq.nSubCmd; order is fixed by the numbers in the
    /// comments.
    /// </summary>
    public enum IVYWebGotoStep
    {
        GotoCoupon,//0：进入优惠码支付界面(原积分兑换界面)
        GotoBuyIntroduce, //1:进入购买详情界面(过渡),A客户端需要更新
        GotoBuyNow,//2：进入购买界面
        GotoFree,//3：进入免费试用界面（仅显示元素，领取，购买按钮及关闭键）
        GotoActivate,//4：进入激活界面 
        GotoUrlOnly,//5：仅打开url
        ShutDownClient,//6:仅通知父框体升级
        RefreshVMSCloudOrders,//7.刷新VMSCloud订阅信息
        // Steps the client runs itself (or pages it opens by URL); they follow the child's steps.
        CHECK_DEVICE_INFO_STEP,//8: recheck the devices' cloud service info
        UPGRADE_TO_PAYPAL_OR_BALANCESTEP2,//9: activate the free storage offer (web notice)
        UPGRADE_TO_PAYPAL_OR_BALANCESTEP3,//10: activate the free storage offer
        IVY_CN_WEB_PAGE_STEP,//11: the cloud home page in the web child
        WGT_Portal,//12: the cloud portal page
        _IVYWebGotoStep_TestDNS,//13: the address used to test the cloud host
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct IVYWebCommonCmdReq
    {
        public Int32 nCmdType;       //0:表示启动 1:表示退出 2:表示重启
        /// <summary>
        /// Ignored unless nCmdType is 0.
        /// </summary>
        public Int32 nSubCmd;            //IVYWebGotoStep,当nCmdType取0时有效
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct IVYWebClientPushMsgReq
    {
        public Int32 nReportType;
        public Int32 nSubReportCmd;
        public Int32 nResult;
        /// <summary>
        /// The message is limited to 512 chars.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 512)] public string szReportSelfExcuteMsg;
    }
}
