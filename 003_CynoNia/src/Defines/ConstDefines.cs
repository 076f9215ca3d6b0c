namespace CynoNia.Defines
{
    /// <summary>
    /// Shared constants of the views.
    /// </summary>
    public static class ConstDefines
    {
        #region 界面遮罩
        /// <summary>
        /// Opacity of a disabled control (DialogHelper.RefreshUIVisibility's disabled state).
        /// </summary>
        public const double _GUIMaskLayerOpacity40 = 0.4;

        /// <summary>
        /// Opacity of an enabled control.
        /// </summary>
        public const double _GUIMaskLayerOpacity100 = 1.0;
        #endregion
    }
}
