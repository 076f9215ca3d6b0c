using WeltaRia.Defines;

namespace WeltaRia.FactoryTable
{
    /// <summary>
    /// Collection type for UIDTA records as the agent service returns them
    /// </summary>
    public class UIDTATableValues : BaseTableValues<UIDTATableValue>
    {

    }
}
