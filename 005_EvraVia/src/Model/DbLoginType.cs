namespace EvraVia.Model
{
    /// <summary>
    /// Which database the logged-in account comes from (VMSDbManager._nDbLoginMode).
    /// </summary>
    public enum DbLoginType
    {
        DB_LOGIN_NULL = 0,
        LOGIN_TYPE_LOCAL,
        LOGIN_TYPE_CLOUD,
    }
}
