/*
 * Keeps the state one device shows while it is being added: identity and network values,
 * configuration names, IMEI and ICCID values, status flags and the factory tool result. The
 * constructor clears the flags. CopyDatas then fills identity and network values from a database
 * record, and CopyFromDevConfig fills configuration values from a device configuration. Each step
 * sets only its own fields, so values from earlier calls stay until something overwrites them.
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
    public class DevInfoInAddView
    {
        public bool IsAddedToDb { get; set; }
        public bool HasFactoryInfoErrors { get; set; }
        public bool HasUploadMacToSelfUniqueCheckServer { get; set; }
        public bool HasUploadMacToSelfUniqueCheckServerCalled { get; set; }
        public bool IsSelfPrecheckUniqueIDOKUI { get; set; }
        public bool IsShowFactoryToolNotifies { get; set; }
        public bool IsPublishedByOtherPC { get; set; }
        /// <summary>
        /// The constructor and CopyDatas both reset this to None.
        /// </summary>
        public FactoryToolExcuteResult IsFactoryToolSucceed { get; set; }
        public int PublishStatus { get; set; }
        public int TestStatus { get; set; }
        public int WiFiRealDBM { get; set; }
        public Int32 Port { get; set; }
        public string DevMapUniqueKey { get; set; }
        public string DevOperateUniqueKey { get; set; }
        public string IP { get; set; }
        public string Name { get; set; }
        public string Mac { get; set; }
        public string Uid { get; set; }
        public string SN { get; set; }
        public string ProductName { get; set; }
        public string DevTypeName { get; set; }
        public string IV001Name { get; set; }
        public string IV001MatchErrors { get; set; }
        public string MacUidMatchErrors { get; set; }
        public string CloudConfigName { get; set; }
        public string DevConfigName { get; set; }
        public string DevConfigId { get; set; }
        public string OemCode { get; set; }
        public string IOTID { get; set; }
        public string IMEIValue { get; set; }
        public string ICCIDValue { get; set; }



        public DevInfoInAddView()
        {
            try
            {
                // Strings are left null and integers zero; only the flags and the factory result
                // get explicit starting values.
                IsAddedToDb = false;
                HasFactoryInfoErrors = false;
                IsShowFactoryToolNotifies = false;
                IsFactoryToolSucceed = FactoryToolExcuteResult.None;
                HasUploadMacToSelfUniqueCheckServer = false;
                HasUploadMacToSelfUniqueCheckServerCalled = false;
                IsSelfPrecheckUniqueIDOKUI = false;
                IsPublishedByOtherPC = false;
            }
            catch (Exception ex)
            {
                Model.Wins.ExceptionHelper.ExceptionParser(false, in ex, true);
            }
        }

        public void CopyDatas(ref DevInfoInDb objDevInfoInDb)
        {
            try
            {
                // These two are reset before the null check, so even a null record clears an
                // earlier factory notice and result.
                IsShowFactoryToolNotifies = false;
                IsFactoryToolSucceed = FactoryToolExcuteResult.None;
                if (objDevInfoInDb is null)
                {
                    return;
                }
                // Only the keys, IP, port, name, MAC, UID, product name and type name are copied.
                // SN, the configuration fields and the status flags keep their current values.
                DevMapUniqueKey = objDevInfoInDb.DevMapUniqueKey;
                DevOperateUniqueKey = objDevInfoInDb.DevOperateUniqueKey;
                IP = objDevInfoInDb.IP;
                Port = objDevInfoInDb.Port;
                Name = objDevInfoInDb.Name;
                Mac = objDevInfoInDb.Mac;
                Uid = objDevInfoInDb.Uid;
                ProductName = objDevInfoInDb.ProductName;
                DevTypeName = objDevInfoInDb.DevTypeName;
            }
            catch (Exception ex)
            {
                Model.Wins.ExceptionHelper.ExceptionParser(false, in ex, true);
            }
        }

        public void CopyFromDevConfig(in IVYPTZConfigParamEx objIVYPTZConfigParamEx)
        {
            try
            {
                // A null configuration leaves all three fields as they were.
                if (objIVYPTZConfigParamEx == null)
                {
                    return;
                }
           
                // Only the model name, OEM code and IOT product ID are taken; DevConfigId and
                // CloudConfigName are not touched.
                DevConfigName = objIVYPTZConfigParamEx.modelname;
                OemCode = objIVYPTZConfigParamEx.oemcode;
                IOTID = objIVYPTZConfigParamEx.iotProductId;
            }
            catch (Exception ex)
            {
                Model.Wins.ExceptionHelper.ExceptionParser(false, in ex, true);
            }
        }
    }
}
