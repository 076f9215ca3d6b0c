namespace EvraVia.ViewsModule
{
    /// <summary>
    /// Gender codes of the cloud profile (AccountInfoInCloud.Gender); Auto (0) is the value of a
    /// profile that has none, shown and saved as Male by the profile editor.
    /// </summary>
    public enum CloudUserGender
    {
        Auto = 0,
        Male = 1,
        Female = 2,
    }
}
