/*
 * Login flow steps, with the cloud steps and the local steps each bracketed by their own Begin and
 * End members.
 */
namespace EvraVia.ViewsModule.UserLoginModule
{
    public enum LoginStep
    {
        SwitchLoginMode,
        CloudMode_Begin,
        CloudLogin,
        CloudMode_End,
        LocalMode_Begin,
        LocalLogin,
        LocalSignUp,
        LocalSignUpConfirm,
        LocalMode_End,
    }
}
