/*
 * Packs a key id, a value id and report values into a '|'-separated upload string, and parses such
 * strings back into the same properties. GenerateUploadDatas writes
 * key|value|report3|report4|[report5|]timestamp, and ParseFromUploadDatas splits on '|', restores
 * what it can and checks the ids with IVYBaseDefines.IsDevicePublishValidValue. Both methods set
 * instance properties as a side effect and hand exceptions to ExceptionHelper instead of throwing.
 */
using CynoNia.Model.WinApi;
using CynoNia.Model.Wins;
using WeltaRia.FactoryTable;
using System;

namespace WeltaRia.Defines
{
    public class SelfUniqueCheckDatas
    {
        public string sPCIPAddress { get; set; }
        public string SelfUniqueCheckKeyId { get; set; }
        public string SelfUniqueCheckValueId { get; set; }
        public string sDevUIDTTValue3 { get; set; }
        public string sReportId3Value { get; set; }
        public string sReportId4Value { get; set; }
        public string sReportId5Value { get; set; }
        public string sUploadTime { get; set; }        

        /// <summary>
        /// Returns an empty string unless sPCIPAddress and SelfUniqueCheckKeyId are both set, and
        /// also overwrites sDevUIDTTValue3 with the report values and the current local time.
        /// </summary>
        public string GenerateUploadDatas()
        {
            string sSubmitLabelValue = string.Empty;
            string sValue5;
            try
            {               
                if (!string.IsNullOrEmpty(sPCIPAddress) && !string.IsNullOrEmpty(SelfUniqueCheckKeyId))
                {
                    // Report 5 and its separator are dropped when blank, so the result has five
                    // parts without it and six with it.
                    sValue5 = StringHelper.IsEmptyOrSpace(sReportId5Value) ? "" : sReportId5Value+"|";
                    sDevUIDTTValue3 = sReportId3Value + "|" + sReportId4Value + "|" + sValue5 + DateTime.Now.ToString("yyyy-MM-dd__HH_mm_ss");                    
                    sSubmitLabelValue = string.Format("{0}|{1}|{2}", SelfUniqueCheckKeyId, SelfUniqueCheckValueId, sDevUIDTTValue3);
                }                
            }
            catch (Exception ex) { ExceptionHelper.ExceptionParser(false, ref ex); }
            return sSubmitLabelValue;
        }

        public bool ParseFromUploadDatas(bool bIsNeedCheckUniqueKeyToValue, UIDTTTableValue objUIDTTTableValue, string sRemoteIpAddress = "")
        {
            bool bIsValid = false;
            try
            {
                // A '|' inside any table value would shift the later parts.
                string sUploadedDatas = objUIDTTTableValue._sTT001Value + "|" + objUIDTTTableValue._sTT002Value + "|" + objUIDTTTableValue._sTT003Value;               
                bIsValid = ParseFromUploadDatas(bIsNeedCheckUniqueKeyToValue, sUploadedDatas, sRemoteIpAddress);
            }
            catch (Exception ex) { ExceptionHelper.ExceptionParser(false, ref ex); }
            return bIsValid;
        }

        public bool ParseFromUploadDatas(bool bIsNeedCheckUniqueKeyToValue, string sUploadedDatas,  string sRemoteIpAddress = "")
        {
            bool bIsValid = false;
            try
            {
                if (StringHelper.IsEmpty(sUploadedDatas)) return bIsValid;                              
                string[] vArrays = sUploadedDatas.Split('|');
                if (vArrays == null || vArrays.Length < 3) return bIsValid;

                SelfUniqueCheckKeyId = vArrays[0]; 
                SelfUniqueCheckValueId = vArrays[1];
                // With four parts the fourth is taken as an IP address, not a report value; with
                // three only the two ids are read. Fields not written here keep their earlier
                // values.
                if (vArrays.Length == 3 || vArrays.Length == 4)
                {
                    if (vArrays.Length == 4) sPCIPAddress = vArrays[3];                    
                }
                else if(vArrays.Length >= 5)
                {
                    if (vArrays.Length >= 3) sReportId3Value = vArrays[2];
                    if (vArrays.Length >= 4) sReportId4Value = vArrays[3];
                    // Without report 5, part five from GenerateUploadDatas is the 20-character
                    // timestamp, so the 12-character check keeps it out of sReportId5Value.
                    if (vArrays.Length >= 5 && vArrays[4].Length  == 12) sReportId5Value = vArrays[4];
                }

                sUploadTime = DateTime.Now.ToString();

                // For "K|V|a|b" this builds "a|b", everything after the two ids.
                string sDevUIDTTValue3 = string.Empty; int iLength = vArrays.Length; int i = 0;
                for (int ii = 2; ii < iLength; ii++)
                {
                    if (i++ > 0) sDevUIDTTValue3 += "|";
                    sDevUIDTTValue3 += vArrays[ii];
                }
                this.sDevUIDTTValue3 = sDevUIDTTValue3;

                {
                    // The remote address fills in the IP only if none was parsed or set before;
                    // the value id is checked only when bIsNeedCheckUniqueKeyToValue is true.
                    if (StringHelper.IsEmpty(sPCIPAddress) && !StringHelper.IsEmpty(sRemoteIpAddress)) sPCIPAddress = sRemoteIpAddress;
                    bIsValid = IVYBaseDefines.IsDevicePublishValidValue(SelfUniqueCheckKeyId) &&
                        (!bIsNeedCheckUniqueKeyToValue || IVYBaseDefines.IsDevicePublishValidValue(SelfUniqueCheckValueId));
                }
            }
            catch (Exception ex) { ExceptionHelper.ExceptionParser(false, ref ex); }
            return bIsValid;
        }
    }
}
