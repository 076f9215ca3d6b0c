/*
 * Enumerations for custom setup controls: where a grid cell click came from, what the grid is for,
 * its selection colour, the image-zone purpose, the sensitivity label wording, the week grid
 * granularity, and the zone selection style.
 */
namespace EvraVia.Views.DeviceSetup.DIYUserControls
{
    public enum DateOneGridClickType
    {
        FromDataSourceLoad,
        FromUI,
    }

    public enum DateOneGridPurposeType
    {
        WeekDate,
        ImageZone,
    }

    public enum DateOneGridSelectedType
    {
        UnSelected,
        SelectedAsRed,
        SelectedAsGreen,
        SelectedAsBlue,
    }

    public enum ImageZonePurposeType
    {
        Default,
        BlueRedLight,
    }

    public enum SensitivityTextStyle
    {
        UseLowHigh,
        UseMinMax,
    }

    public enum WeekDateUIMode
    {
        HalfAnHour,
        AnHour,
    }

    internal enum ZoneStyleMode
    {
        ZoneStyle_FreeSelectZone,
        ZoneStyle_SelectOneBlock,
    }
}
