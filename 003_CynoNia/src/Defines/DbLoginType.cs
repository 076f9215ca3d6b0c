namespace CynoNia.Defines
{
    /// <summary>
    /// Which database the logged-in account comes from.
    /// </summary>
    public enum DbLoginType
    {
        DB_LOGIN_NULL = 0,
        LOGIN_TYPE_LOCAL,
        LOGIN_TYPE_CLOUD,
    }

    /// <summary>
    /// Face recognition on live video: off or on (ArcSoft face engine).
    /// </summary>
    public enum AIDetectMode
    {
        OFF = 0,
        AI_ARC_FACE = 1,
    }
}
