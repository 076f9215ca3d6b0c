/*
 * Declares an empty helper class whose constructor does no work.
 */
namespace VMSDatabase
{
    public class VMSDatabaseHelper
    {
        public VMSDatabaseHelper()
        {
        }
    }
}
