namespace CynoNia.Defines
{
    /// <summary>
    /// SDK-side constants, imported with `using static`.
    /// </summary>
    public static class SDKDefines
    {
    }

    /// <summary>
    /// Constants shared by the common library, imported with `using static`.
    /// </summary>
    public static class CommonLibMainDefines
    {
    }
}
