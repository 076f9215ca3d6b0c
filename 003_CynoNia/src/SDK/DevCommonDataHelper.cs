/*
 * Picks the channel a request goes to: an IPC always gets 0, another device keeps a positive
 * channel, and zero or a negative channel becomes 0.
 */
using CynoNia.Model.Wins;
using System;
using static CynoNia.Defines.CommonLibMainDefines;
using CynoNia.Defines.DeviceDefines;
using static CynoNia.Defines.SDKDefines;
using static CynoNia.Model.Wins.LocalConfigHelper;

namespace CynoNia.SDK
{
    public class DevCommonDataHelper
    {
        public static int GetDstChannel(bool bIsIPC, int nChannel)
        {
            Int32 nDstChannel = 0;
            try
            {
                // For example, (false, 3) gives 3, (true, 3) gives 0 and (false, -1) gives 0.
                if (!bIsIPC && (nChannel > 0))
                {
                    nDstChannel = nChannel;
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, in ex, true);
            }
            return nDstChannel;
        }
    }
}
