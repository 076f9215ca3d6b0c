/*
 * Shows modal confirmation dialogs keyed by a view ID and keeps at most one dialog per ID in the
 * static dictionary _dicOperateViews. NewConfirmWindow either refreshes the dialog already
 * registered under objNotifyData.ViewUniqueID or creates, registers and shows a new one.
 * Dialog_Closed removes the entry when that dialog closes, so the same ID can open a fresh dialog
 * afterwards.
 */
using CynoNia.Defines;
using CynoNia.Model.Wins;
using EvraVia.Views;
using System;
using System.Collections.Generic;
using System.Windows;

namespace EvraVia.ViewsModule
{
    class OperateConfirmViewModule
    {
        #region Value Defines
        public static int _nPosition = 0;
        public static Dictionary<string, OperateConfirmView> _dicOperateViews = new Dictionary<string, OperateConfirmView>();
        #endregion

        /// <summary>
        /// Only a newly created dialog blocks: ShowDialog returns after it closes, and the result
        /// is the view's _bIsUserClickConfirm. A call for an ID that is already open updates that
        /// dialog's data, brings it to the top and returns false at once; an exception also gives
        /// false.
        /// </summary>
        public static bool NewConfirmWindow(ref NotifyData objNotifyData, bool bIsAutoVanish)
        {
            bool bIsCancel = false;
            try
            {
                if (null == _dicOperateViews)
                {
                    return bIsCancel;
                }

                //已经存在的提示操作框
                if (_dicOperateViews.ContainsKey(objNotifyData.ViewUniqueID))
                {
                    _dicOperateViews[objNotifyData.ViewUniqueID].DataContext = objNotifyData;
                    _dicOperateViews[objNotifyData.ViewUniqueID].Topmost = true;
                    _dicOperateViews[objNotifyData.ViewUniqueID].UpdateLayout();
                }
                else
                {
                    OperateConfirmView wndNotify = new OperateConfirmView(ref objNotifyData, bIsAutoVanish);
                    wndNotify.Closed += Dialog_Closed;
                    // The dialog is registered before ShowDialog, so a second call with the same
                    // ID while this dialog is open takes the update branch.
                    _dicOperateViews.Add(objNotifyData.ViewUniqueID, wndNotify);
                    wndNotify.ShowDialog();
                    bIsCancel = wndNotify._bIsUserClickConfirm;
                }
            }
            catch (Exception ex)
            {
                 ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
            return bIsCancel;
        }
        private static void Dialog_Closed(object sender, EventArgs e)
        {
            try
            {
                if (null == sender)
                {
                    return;
                }
                OperateConfirmView objOperateConfirmView = sender as OperateConfirmView;
                _dicOperateViews.Remove(objOperateConfirmView._sViewUniqueID);
            }
            catch (Exception ex)
            {
                 ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }
    }
}
