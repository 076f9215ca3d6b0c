/*
 * Declares two enums nested in DeviceInfoWnd: the kinds of popup notice and the steps of a
 * device-info refresh.
 */
namespace EvraVia.Views.DeviceInfoRelated;

using System;
using System.Windows.Controls;

public partial class DeviceInfoWnd : UserControl, IDisposable
{
  public enum PopupNoticeType
  {
    OpenSDCard,

    ImportFile
  }

  public enum RefreshDeviceInfoStep
  {
    None,
    DevAbility,
    DevInfo,
    DevTime,
    End
  }
}
