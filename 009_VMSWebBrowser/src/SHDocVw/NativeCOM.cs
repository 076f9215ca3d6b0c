using System.Runtime.InteropServices;

namespace SHDocVw
{
    // Summary:
    //     Represents a method that handles the Microsoft.VisualBasic.Controls.NavigateError*
    //     event of an Microsoft.VisualBasic.Controls.AxWebBrowser.
    //
    // Parameters:
    //   pDisp:
    //     A reference to an object that implements the IDispatch interface.
    //
    //   URL:
    //     The URL to which the WebBrowser control is navigating.
    //
    //   Frame:
    //     The target frame in which to display the document.
    //
    //   StatusCode:
    //     The status code.
    //
    //   Cancel:
    //     true to cancel the event; otherwise false.
    [TypeIdentifier("eab22ac0-30c1-11cf-a7eb-0000c05bae0b", "SHDocVw.DWebBrowserEvents2_NavigateErrorEventHandler")]
    public delegate void DWebBrowserEvents2_NavigateErrorEventHandler([In][MarshalAs(UnmanagedType.IDispatch)] object pDisp, [In][MarshalAs(UnmanagedType.Struct)] ref object URL, [In][MarshalAs(UnmanagedType.Struct)] ref object Frame, [In][MarshalAs(UnmanagedType.Struct)] ref object StatusCode, [In][Out] ref bool Cancel);
}
