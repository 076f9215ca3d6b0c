/*
 * Message push states, including the transitional starting and stopping states.
 */
namespace EvraVia.ViewsModule.CloudMsgModle
{
    public enum MSG_PUSH_STATE
    {
        STATE_STOP,
        STATE_START,
        STATE_STARTING,
        STATE_STOPPING,
    };
}
