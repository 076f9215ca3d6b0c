/*
 * Shows one device's display name and online state in a small view. The constructor fills a
 * DeviceViewKeys from the database record and the channel number. The name is written into
 * DeviceNameCheckBox when the control loads, and again each time SetDevNewShowName stores a new
 * name. RefreshDeviceStatus shows or hides IPCDeviceSimpleInfo by online state. Every method
 * catches its own exceptions and hands them to ExceptionHelper.
 */
namespace EvraVia.Views.DeviceInfoRelated;

using System;
using System.Windows;
using CynoNia.Defines;
using CynoNia.Model.Wins;
using VMSDatabase.Model.Database;

public partial class DeviceSimpleInfoView
{
    public int _nCurrentViewSequence;

    public DeviceViewKeys _objDeviceViewKeys;

    public DeviceSimpleInfoView(int nSequence, int nDevChannel, ref DevInfoInDb objDevInfoInDb)
    {
        // Created before the try block, so the keys object exists even if InitializeComponent or
        // InitDevInfos throws.
        _objDeviceViewKeys = new DeviceViewKeys();
        InitializeComponent();

        try
        {
            this._nCurrentViewSequence = nSequence;
            this._objDeviceViewKeys.InitDevInfos(ref objDevInfoInDb);
            // The channel is stored in the player keys nested inside the view keys; it stays unset
            // if InitDevInfos throws first.
            this._objDeviceViewKeys._objDevKeysInPlayer._nDevChannel = nDevChannel;
        }
        catch(Exception ex)
        {
            ExceptionHelper.ExceptionParser(0 != 0, ref ex);
        }
    }

    public void RefreshDeviceStatus(bool bIsOnline)
    {
        try
        {
            DialogHelper.RefreshUIVisibility(this.IPCDeviceSimpleInfo, bIsOnline, true);
        }
        catch (Exception ex)
        {
            ExceptionHelper.ExceptionParser(0 != 0, ref ex);
        }
    }

    private void HandleUsercontrolLoaded(object sender, RoutedEventArgs e)
    {
        try
        {
            RefreshDevShowName();
        }
        catch (Exception ex)
        {
            ExceptionHelper.ExceptionParser(0 != 0, ref ex);
        }
    }

    private void RefreshDevShowName()
    {
        try
        {
            // Dispatcher.Invoke runs the assignment synchronously on the UI thread, so this method
            // can be reached from any thread.
            this.Dispatcher.Invoke(delegate
            {
                this.DeviceNameCheckBox.Content = this._objDeviceViewKeys._sDevShowName;
            });
        }
        catch (Exception ex)
        {
            ExceptionHelper.ExceptionParser(0 != 0, ref ex);
        }
    }

    public void SetDevNewShowName(string sDevNewShowName)
    {
        try
        {
            // The name is stored before the refresh, so a later Loaded event also shows the new
            // name.
            this._objDeviceViewKeys._sDevShowName = sDevNewShowName;
            this.RefreshDevShowName();
        }
        catch (Exception ex)
        {
            ExceptionHelper.ExceptionParser(0 != 0, ref ex);
        }
    }
}
