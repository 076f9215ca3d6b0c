using System;
using System.Collections.Generic;

using CynoNia.Defines;
using CynoNia.Model.Wins;

namespace EvraVia.Views.MainWindowSplitDesign.LiveDeviceCtrler
{
    /// <summary>
    /// Pages of the live control panels: the panels the device offers, at most
    /// LiveCtrlShowFlags._nMaxPanelNumsInOnePage on one page, in the order the view lays them out.
    /// </summary>
    public class LiveCtrlPanelShowParams
    {
        #region private member

        private LiveCtrlShowFlags _objNewestShowFlags = new LiveCtrlShowFlags();

        /// <summary>
        /// Pages the stored flags need (at least one).
        /// </summary>
        public int _nTotalCanShowPanelPages = 1;

        #endregion

        #region public function

        /// <summary>
        /// Keeps the newest flags and works out the page count from them.
        /// </summary>
        public void StoreNewestShowFlag(ref LiveCtrlShowFlags objLiveCtrlShowFlags)
        {
            try
            {
                _objNewestShowFlags = objLiveCtrlShowFlags ?? new LiveCtrlShowFlags();
                int nPanels = GetShownPanels(_objNewestShowFlags).Count;
                int nPerPage = LiveCtrlShowFlags._nMaxPanelNumsInOnePage;
                _nTotalCanShowPanelPages = Math.Max(1, (nPanels + nPerPage - 1) / nPerPage);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        /// <summary>
        /// Brings nPageShowIndex (from 1) into the pages there are and gives the flags of the
        /// panels on that page.
        /// </summary>
        public void CheckIfCanShowUI(ref int nPageShowIndex, out LiveCtrlShowFlags objAboutToShowFlags)
        {
            objAboutToShowFlags = null;
            try
            {
                nPageShowIndex = Math.Max(1, Math.Min(nPageShowIndex, _nTotalCanShowPanelPages));
                List<int> listPanels = GetShownPanels(_objNewestShowFlags);
                int nPerPage = LiveCtrlShowFlags._nMaxPanelNumsInOnePage;

                objAboutToShowFlags = new LiveCtrlShowFlags();
                for (int i = (nPageShowIndex - 1) * nPerPage; i < listPanels.Count && i < nPageShowIndex * nPerPage; i++)
                {
                    switch (listPanels[i])
                    {
                        case 0: objAboutToShowFlags._bIsShowPTZCommPanel = true; break;
                        case 1: objAboutToShowFlags._bIsShowCruisePanel = true; break;
                        case 2: objAboutToShowFlags._bIsShowPresetPanel = true; break;
                        case 3: objAboutToShowFlags._bIsShowGuardPanel = true; break;
                        case 4: objAboutToShowFlags._bIsShowWLPanel = true; break;
                        case 5: objAboutToShowFlags._bIsShowVisionPanel = true; break;
                        case 6: objAboutToShowFlags._bHasAudioVolume = true; break;
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        #endregion

        #region private function

        /// <summary>
        /// Panels the flags ask for, by their column in the view (0 PTZ .. 6 volume).
        /// </summary>
        private static List<int> GetShownPanels(LiveCtrlShowFlags objFlags)
        {
            List<int> listPanels = new List<int>();
            bool[] arrIsShow =
            {
                objFlags._bIsShowPTZCommPanel, objFlags._bIsShowCruisePanel, objFlags._bIsShowPresetPanel,
                objFlags._bIsShowGuardPanel, objFlags._bIsShowWLPanel, objFlags._bIsShowVisionPanel,
                objFlags._bHasAudioVolume
            };
            for (int i = 0; i < arrIsShow.Length; i++)
            {
                if (arrIsShow[i])
                {
                    listPanels.Add(i);
                }
            }
            return listPanels;
        }

        #endregion
    }
}
