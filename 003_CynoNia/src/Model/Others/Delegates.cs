using CynoNia.Defines;

namespace CynoNia.Model.Others
{
    /// <summary>
    /// 传递播报信息到通知界面
    /// </summary>
    /// <param name="nVMSTaskType">任务类型</param>
    /// <param name="sNotification">播报信息</param>
    public delegate void TranslateMsgToNotify(VMSTaskType nVMSTaskType, string sNotification);
}
