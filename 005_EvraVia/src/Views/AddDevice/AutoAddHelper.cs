/*
 * Holds plain public state: a step value, a login result code, and a retry counter with its limit
 * constant.
 */
using EvraVia.Defines;

namespace EvraVia.Views.AddDevice
{
    public class AutoAddHelper
    {
        public const int _nDefaultAccountMaxRetry = 5;

        public AutoAddStep _nAutoAddStep;

        public int _nLoginResult;

        public int _nDefaultAccountRetryCounter = 0;
    }
}
