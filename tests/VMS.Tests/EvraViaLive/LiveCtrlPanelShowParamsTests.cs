using CynoNia.Defines;
using EvraVia.Views.MainWindowSplitDesign.LiveDeviceCtrler;
using Xunit;

namespace VMS.Tests.EvraViaLive
{
    /// <summary>
    /// Live control panels (JOBS 9): the panels a device offers are paged three at a time, and a
    /// page past the last shows the last one.
    /// </summary>
    public class LiveCtrlPanelShowParamsTests
    {
        [Fact]
        public void FivePanelsMakeTwoPagesAndTooHighPageShowsTheLast()
        {
            LiveCtrlShowFlags objFlags = new LiveCtrlShowFlags
            {
                _bIsShowPTZCommPanel = true,
                _bIsShowCruisePanel = true,
                _bIsShowPresetPanel = true,
                _bIsShowVisionPanel = true,
                _bHasAudioVolume = true,
            };
            LiveCtrlPanelShowParams objShowParams = new LiveCtrlPanelShowParams();
            objShowParams.StoreNewestShowFlag(ref objFlags);
            Assert.Equal(2, objShowParams._nTotalCanShowPanelPages);

            int nPageShowIndex = 5;
            objShowParams.CheckIfCanShowUI(ref nPageShowIndex, out LiveCtrlShowFlags objShown);
            Assert.Equal(2, nPageShowIndex);
            Assert.True(objShown._bIsShowVisionPanel && objShown._bHasAudioVolume);
            Assert.False(objShown._bIsShowPTZCommPanel || objShown._bIsShowCruisePanel || objShown._bIsShowPresetPanel);
        }
    }
}
