/*
 * Lists the ways a player window is matched to a device IP; IPSequence is the default value 0.
 */
namespace CyvaRia.Model.Tools
{
    public enum PlayerWndToIPMode
    {
        IPSequence,
        BindedIP,
        NormalMode,
    }
}
