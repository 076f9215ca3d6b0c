// Stand-in for the layout constants Renderer.Core carries for the client's XAML (read there with
// x:Static): plain sizes, margins and colors of the device set-up windows.
using System.Windows;

namespace EvraVia.WPF.Defines
{
    /// <summary>
    /// Left menu buttons of the IPC and NVR set-up windows.
    /// </summary>
    public static class MenuButtonCommonDefines
    {
        public static readonly Thickness IPC_LEFTMENU_BUTTON_MARGIN = new Thickness(0, 0, 0, 2);
        public static readonly double IPC_LEFTMENU_BUTTON_FONT_SIZE = 14;
        public static readonly Style IPC_LEFTMENU_BUTTONBACKCOLOR = null;
        public static readonly Thickness NVR_LEFTMENU_BUTTON_MARGIN = new Thickness(0, 0, 0, 2);
        public static readonly double NVR_LEFTMENU_BUTTON_FONT_SIZE = 14;
        public static readonly Style NVR_LEFTMENU_BUTTONBACKCOLOR = null;
    }

    /// <summary>
    /// Frame, title, separator and save/cancel buttons of the pop-up set-up windows.
    /// </summary>
    public static class PopWindowShareDefines
    {
        public static readonly string POP_DEVMGM_WND_BORDER_COLOR = "#FF3A3F4B";
        public static readonly Thickness POP_DEVMGM_WND_BORDER_WIDTH = new Thickness(1);
        public static readonly string POP_DEVMGM_WND_CONTENT_COLOR = "#FF1F232B";
        public static readonly GridLength POP_DEVMGM_WND_CONTENT_CONTROL_RECT_HEIGHT = new GridLength(40);
        public static readonly GridLength POP_DEVMGM_WND_CONTENT_MENU_CONTROL_RECT_HEIGHT = new GridLength(1, GridUnitType.Star);
        public static readonly Thickness POP_DEVSET_WND_CONTENT_TITLE_CONTROL_RECT = new Thickness(0);
        public static readonly string POP_DEVMGM_CONTROL_BUTTONBACKGROUND = "#FF2A2F3A";
        public static readonly string POP_DEVMGM_WND_TITLE_COLOR = "#FFFFFFFF";
        public static readonly double POP_DEVMGM_CONTROL_BUTTON_WIDTH = 40;
        public static readonly double POP_DEVMGM_CONTROL_BUTTON_HEIGHT = 40;
        public static readonly Thickness POP_DEVMGM_WND_SETTING_PAGE_TITLE_MARGIN = new Thickness(20, 10, 0, 0);
        public static readonly double POP_DEVMGM_WND_SETTING_PAGE_TITLE_HEIGHT = 30;
        public static readonly string POP_DEVMGM_WND_SETTING_PAGE_TITLE_COLOR = "#FFFFFFFF";
        public static readonly double POP_DEVMGM_WND_SETTING_PAGE_TITLE_FONT_SIZE = 16;
        public static readonly string POP_DEVMGM_WND_LINE_PEN_COLOR = "#FF3A3F4B";
        public static readonly double POP_DEVMGM_WND_LINE_PEN_THICKNESS = 1;
        public static readonly double POP_DEVMGM_WND_LINE_SETTINGPAGE_X2 = 760;
        public static readonly double POP_PAGESAVE_BUTTON_HEIGHT = 30;
        public static readonly double POP_PAGESAVE_BUTTON_WIDTH = 100;
        public static readonly string POP_PAGESAVE_BUTTON_BACKGROUND = "#FF1E90FF";
        public static readonly string POP_PAGESAVE_BUTTON_FONTCOLOR = "#FFFFFFFF";
        public static readonly double POP_PAGESAVE_BUTTON_FONTSIZE = 14;
        public static readonly Thickness POP_PAGESAVE_BUTTON_BORDERWIDTH = new Thickness(0);
        public static readonly string POP_PAGESAVE_BUTTON_BORDER = "#FF1E90FF";
        public static readonly Thickness POP_PAGESAVE_BUTTON_MARGIN = new Thickness(0, 0, 10, 0);
        public static readonly double POP_PAGECANCEL_BUTTON_HEIGHT = 30;
        public static readonly double POP_PAGECANCEL_BUTTON_WIDTH = 100;
        public static readonly string POP_PAGECANCEL_BUTTON_BACKGROUND = "#FF3A3F4B";
        public static readonly string POP_PAGECANCEL_BUTTON_FONTCOLOR = "#FFFFFFFF";
        public static readonly double POP_PAGECANCEL_BUTTON_FONTSIZE = 14;
        public static readonly Thickness POP_PAGECANCEL_BUTTON_BORDERWIDTH = new Thickness(1);
        public static readonly string POP_PAGECANCEL_BUTTON_BORDER = "#FF5A5F6B";
        public static readonly Thickness POP_PAGECANCEL_BUTTON_MARGIN = new Thickness(10, 0, 0, 0);
    }
}
