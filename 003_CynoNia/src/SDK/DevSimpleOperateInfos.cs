/*
 * Carries a few identifying values for simple device operations. CopyDatas refreshes them from
 * another instance and reports whether the name changed.
 */
using System;
using VMSDatabase.Model.Database;
using CynoNia.Defines;
using static CynoNia.Defines.SDKDefines;
using CynoNia.Defines.DeviceDefines;
using System.Windows;
using static CynoNia.Defines.CommonLibMainDefines;


namespace CynoNia.SDK
{
    public class DevSimpleOperateInfos
    {
        public string DevMapUniqueKey { get; set; }
        public string Name { get; set; }
        public string Mac { get; set; }
        public string UpperMac { get; set; }
        public string Uid { get; set;}


        public void CopyDatas(ref DevSimpleOperateInfos objDevSimpleOperateInfos, out bool bIsNewNameSet)
        {
            bIsNewNameSet = false;
            try
            {
                DevMapUniqueKey = objDevSimpleOperateInfos.DevMapUniqueKey;
                // Uses ordinal string equality, so a change of case, or a change between null and
                // empty, counts as a new name. A null argument throws before this point, so the
                // flag stays false.
                if (Name != objDevSimpleOperateInfos.Name)
                {
                    bIsNewNameSet = true;
                }
                Name = objDevSimpleOperateInfos.Name;
                Mac = objDevSimpleOperateInfos.Mac;
                UpperMac = objDevSimpleOperateInfos.UpperMac;
                Uid = objDevSimpleOperateInfos.Uid;
            }
            catch (Exception ex)
            {
                Model.Wins.ExceptionHelper.ExceptionParser(false, in ex, true);
            }
        }
    }
}
