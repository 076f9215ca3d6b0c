/*
 * Outcome codes of an LDS parse; 0, the default, means not parsed yet.
 */
namespace CynoNia.Model.LDS
{
    public enum LDSParaseResult
    {
        LDSUnParase = 0,
        LDSParaseOK,
        LDSParaseConflit,
        LDSParaseEmpty,
        LDSParaseFail,
    }
}
