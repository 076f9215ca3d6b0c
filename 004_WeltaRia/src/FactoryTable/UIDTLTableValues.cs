/*
 * A typed UIDTLTableValue collection; its body is empty, so BaseTableValues supplies all its
 * members.
 */
namespace WeltaRia.FactoryTable {
    using WeltaRia.Defines;

    public class UIDTLTableValues : BaseTableValues<UIDTLTableValue> {

    }
}
