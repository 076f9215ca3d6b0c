using CynoNia.SDK;

namespace CynoNia
{
    /// <summary>
    /// Result codes of the device login steps. Those with an SDK result of the same meaning are
    /// that result; the two VMS-only ones sit in the VMS result range (0x0FF000xx).
    /// </summary>
    public static class ErrorHead
    {
        public const int X_ResultSucceedHead = (int)ALVOVIA_RESULT.IVY_RESULT_SUCCESS;
        public const int X_CallSdkApiFailedHead = (int)ALVOVIA_RESULT.IVY_RESULT_API_ERR;
        public const int LoginDetectedIncorrectNameOrPwdHead = (int)ALVOVIA_RESULT.IVY_RESULT_USER_ACCOUNT_ERR;
        public const int X_AllocDevHandleFailedForLogin = (int)ALVOVIA_RESULT.IVY_RESULT_HANDLE_ERR;
        /// <summary>
        /// Another caller is logging the device in or out right now.
        /// </summary>
        public const int X_OtherProcLoginingOrLogouting = 0x0FF0000A;
        /// <summary>
        /// A publish login found no play login to build on.
        /// </summary>
        public const int LoginForPlayPublish_NoLoginForPlayHandleAtXth = 0x0FF0000B;
    }
}
