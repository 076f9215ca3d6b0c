/*
 * Treats a string as empty when it is null or holds only space characters; tabs count as content.
 */
using System;

namespace VMSDatabase.Model.Database
{
    class DBStringHelper
    {
        public static bool IsEmptyOrSpace(in string sContent)
        {
            try
            {
                return ((sContent?.Replace(" ", "")?.Length ?? 0) <= 0);
            }
            catch (Exception)
            {
            }

            return true;
        }
    }
}
