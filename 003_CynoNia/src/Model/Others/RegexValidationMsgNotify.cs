using System;
using CynoNia.Defines;
using CynoNia.Model.Wins;

namespace CynoNia.Model.Others
{
    /// <summary>
    /// Passes validation messages of the rules to the notice view that the program registers.
    /// </summary>
    public static class RegexValidationMsgNotify
    {
        public static TranslateMsgToNotify TranslateMsgToNotifyFun;

        public static void TranslateMsgToNotifyUI(VMSTaskType nVMSTaskType, string sNotification)
        {
            try
            {
                TranslateMsgToNotifyFun?.Invoke(nVMSTaskType, sNotification);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }
    }
}
