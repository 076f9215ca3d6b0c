using System;
using CynoNia.Defines;
using CynoNia.Model.Wins;

namespace EvraVia.ViewsModule
{
    /// <summary>
    /// What a notice or confirm window shows and does: bound as its DataContext
    /// (NotificationViewModule, OperateConfirmViewModule).
    /// </summary>
    public class NotifyData
    {
        #region Properties
        public VMSTaskType OperateType { get; set; }
        public string Title { get; set; } = string.Empty;
        public string Content { get; set; } = string.Empty;
        /// <summary>
        /// Link, program or command run when the user follows the notice.
        /// </summary>
        public string ProcStartCmd { get; set; } = string.Empty;
        /// <summary>
        /// Device the confirmed operation is about.
        /// </summary>
        public string DevUniqueID { get; set; } = string.Empty;
        /// <summary>
        /// One confirm window per id is kept open.
        /// </summary>
        public string ViewUniqueID { get; set; } = string.Empty;
        #endregion

        #region Methods
        /// <summary>
        /// Takes over every value of objFrom.
        /// </summary>
        public void CopyDatas(ref NotifyData objFrom)
        {
            try
            {
                if (objFrom == null)
                {
                    return;
                }
                OperateType = objFrom.OperateType;
                Title = objFrom.Title;
                Content = objFrom.Content;
                ProcStartCmd = objFrom.ProcStartCmd;
                DevUniqueID = objFrom.DevUniqueID;
                ViewUniqueID = objFrom.ViewUniqueID;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }
        #endregion
    }
}
