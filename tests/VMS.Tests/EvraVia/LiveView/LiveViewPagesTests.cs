using CynoNia.Defines;
using CyvaRia.StreamPlayer.LiveWndHelper;
using Xunit;

namespace VMS.Tests.EvraVia.LiveView
{
    /// <summary>
    /// The live grid's pages as LiveCtrlView turns them (page buttons and the page cruise
    /// loop, LiveCtrlView.HandleLiveCruiseLoopTask): the page count follows the layout, the pages
    /// wrap around, and the cruise runs only while its loop holds more than one page.
    /// </summary>
    public class LiveViewPagesTests
    {
        [Fact]
        public void PagesFollowTheLayoutWrapAroundAndBoundTheCruise()
        {
            LiveCtrlViewModule objModule = LiveCtrlViewModuleSingleton.Instance._objLiveCtrlViewModule;
            VideoListStyle nOldStyle = IVYPublishDefines._nLiveVideoListStyle;
            int nOldMaxWnds = IVYPublishDefines._nMaxLiveWnds;
            try
            {
                IVYPublishDefines._nLiveVideoListStyle = VideoListStyle._3x3Style;
                IVYPublishDefines._nMaxLiveWnds = 20;
                LiveCtrlViewModule.MinusLiveCruiseLoopPage(true);

                // 20 windows at 9 a page: 3 pages.
                Assert.Equal(3, LiveCtrlViewModule.RefreshLivePageIndexInfos());
                Assert.Equal(3, LiveCtrlViewModule._dicLivePageIndexInfos.Count);
                objModule._LiveCurrentPageNo = 3;
                Assert.Equal(1, LiveCtrlViewModule.GotoNextPageNo());
                Assert.Equal(3, LiveCtrlViewModule.GotoPrivPageNo());

                Assert.False(LiveCtrlViewModule.GetIsLiveCruiseAvailable());
                LiveCtrlViewModule.AddLiveCruiseLoopPage(false);
                Assert.True(LiveCtrlViewModule.GetIsLiveCruiseAvailable());
                // The cruise loop holds pages 1 and 2: from page 2 it goes back to 1.
                objModule._LiveCurrentPageNo = 2;
                Assert.Equal(1, LiveCtrlViewModule.LiveCruiseLoopGotoNo());
                Assert.Equal(2, LiveCtrlViewModule.LiveCruiseLoopGotoNo());

                // A 2x2 layout of the same windows has 5 pages.
                IVYPublishDefines._nLiveVideoListStyle = VideoListStyle._2x2Style;
                Assert.Equal(5, LiveCtrlViewModule.RefreshLivePageIndexInfos());
            }
            finally
            {
                LiveCtrlViewModule.MinusLiveCruiseLoopPage(true);
                IVYPublishDefines._nLiveVideoListStyle = nOldStyle;
                IVYPublishDefines._nMaxLiveWnds = nOldMaxWnds;
                objModule._LiveCurrentPageNo = 1;
                LiveCtrlViewModule.RefreshLivePageIndexInfos();
            }
        }
    }
}
