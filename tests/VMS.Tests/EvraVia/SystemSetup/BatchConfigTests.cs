using EvraVia.ViewsModule.DeviceUIModule;
using Xunit;

namespace VMS.Tests.EvraVia.SystemSetup
{
    /// <summary>
    /// Batch import of device configs (BatchCfgImportView -> DevConfigSetView.HandleBatchImportCfg):
    /// the view marks the device as importing and polls DevConfigSetModule.CheckIfImportOK until the
    /// device's answer (DeviceInfoWnd.EventImportCfgResultChange -> SetDevCfgImportResults) arrives.
    /// </summary>
    public class BatchConfigTests
    {
        [Fact]
        public void ImportReadsAsRunningUntilTheDeviceAnswers()
        {
            string sDevKey = "batch-import-" + System.Guid.NewGuid().ToString("N");

            DevConfigSetModule.SetDevCfgAboutToImport(sDevKey);
            Assert.Equal(1, DevConfigSetModule.CheckIfImportOK(sDevKey, out bool bIsImporting));
            Assert.True(bIsImporting);

            DevConfigSetModule.SetDevCfgImportResults(sDevKey, 0);
            Assert.Equal(0, DevConfigSetModule.CheckIfImportOK(sDevKey, out bIsImporting));
            Assert.False(bIsImporting);

            // A device never marked reads as failed, not running.
            Assert.Equal(1, DevConfigSetModule.CheckIfImportOK("batch-import-unknown", out bIsImporting));
            Assert.False(bIsImporting);
        }
    }
}
