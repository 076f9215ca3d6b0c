using System;
using System.Linq;
using CynoNia.Defines;
using Xunit;

namespace VMS.Tests.CynoNiaJobs
{
    /// <summary>
    /// The setup views find their own pages by testing header &lt; menu &lt; header_End
    /// (IsSelfSetupMenu / GetNVRShowingMenu), so every section must stay a closed range.
    /// </summary>
    public class CynoNiaSetupMenuTests
    {
        [Fact]
        public void SetupMenuSectionsStayClosedRanges()
        {
            var arrMenus = Enum.GetValues(typeof(DeviceSetupMenu)).Cast<DeviceSetupMenu>().OrderBy(n => (int)n).ToArray();
            var arrEnds = arrMenus.Where(n => n.ToString().EndsWith("_End", StringComparison.Ordinal)).ToArray();
            Assert.Equal(arrMenus.Length, arrMenus.Select(n => (int)n).Distinct().Count());
            foreach (DeviceSetupMenu nEnd in arrEnds)
            {
                var nHeader = (DeviceSetupMenu)Enum.Parse(typeof(DeviceSetupMenu), nEnd.ToString().Replace("_End", ""));
                Assert.True(nHeader < nEnd);
                // Nothing between a header and its end may be another section's header or end.
                Assert.DoesNotContain(arrMenus, n => n > nHeader && n < nEnd
                    && (arrEnds.Contains(n) || arrEnds.Any(e => e.ToString() == n + "_End")));
            }
            Assert.True(DeviceSetupMenu.BasicSetting < DeviceSetupMenu.MasterTimeSettings
                && DeviceSetupMenu.MasterTimeSettings < DeviceSetupMenu.BasicSetting_End);
        }
    }
}
