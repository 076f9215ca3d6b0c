using System;
using CynoNia.Defines;
using CynoNia.Model.Wins;

namespace CyvaRia.StreamPlayer.LiveWndHelper
{
    /// <summary>
    /// Layout state of the live video grid shared by the live windows.
    /// </summary>
    public class LiveWndManager
    {
        #region DataMembers
        /// <summary>
        /// Privilege of the signed-in VMS user; the live windows offer their actions by it.
        /// </summary>
        public static VMSLoginPrivilege _VMSLoginPrivilege { get; set; } = VMSLoginPrivilege.Privilege_Visitor;
        #endregion

        /// <summary>
        /// The shared free-layout info of the video grid; false when the singleton is not there.
        /// </summary>
        public static bool GetFreeGenListInfoInstance(out FreeGenVideoListInfo objFreeGenVideoListInfo)
        {
            objFreeGenVideoListInfo = null;
            try
            {
                objFreeGenVideoListInfo = LiveWndManagerSingleton.Instance?._objFreeGenVideoListInfo;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }

            return objFreeGenVideoListInfo != null;
        }
    }

    /// <summary>
    /// Free-layout settings of the live video grid.
    /// </summary>
    public class FreeGenVideoListInfo
    {
        /// <summary>
        /// Windows shown on one page.
        /// </summary>
        public int _nOnePageWndNums = 1;
    }
}
