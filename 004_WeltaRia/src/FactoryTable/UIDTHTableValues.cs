/*
 * Typed collection of UIDTHTableValue rows built on generic BaseTableValues.
 */
using WeltaRia.Defines;

namespace WeltaRia.FactoryTable
{
    public class UIDTHTableValues : BaseTableValues<UIDTHTableValue>
    {

    }
}
