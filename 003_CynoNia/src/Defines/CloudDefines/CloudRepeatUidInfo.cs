using System;
using System.Collections.Generic;
using CynoNia.Model.WinApi;
using CynoNia.Model.Wins;

namespace CynoNia.Defines.CloudDefines
{
    /// <summary>
    /// Cloud answer listing devices whose UID or MAC is known to be repeated.
    /// </summary>
    public class CloudRepeatUidInfo
    {
        public string errorCode { get; set; }
        public CloudRepeatUidData data { get; set; } = new CloudRepeatUidData();
    }

    public class CloudRepeatUidData
    {
        public int total { get; set; }
        public ulong lastupdate { get; set; }
        public List<CloudRepeatMacOrUidRecords> records { get; set; } = new List<CloudRepeatMacOrUidRecords>();
    }

    /// <summary>
    /// One repeat record: source and target MAC and UID. The cloud and the local copy keep
    /// them AES-encrypted; in memory they are kept decrypted.
    /// </summary>
    public class CloudRepeatMacOrUidRecords
    {
        public string smac { get; set; }
        public string tmac { get; set; }
        public string suid { get; set; }
        public string tuid { get; set; }

        /// <summary>
        /// Takes the decrypted values of an encrypted record.
        /// </summary>
        public void SetDecryptInfos(CloudRepeatMacOrUidRecords objEncrypted)
        {
            try
            {
                smac = AESHelper.Decrypt(objEncrypted.smac);
                tmac = AESHelper.Decrypt(objEncrypted.tmac);
                suid = AESHelper.Decrypt(objEncrypted.suid);
                tuid = AESHelper.Decrypt(objEncrypted.tuid);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// Takes the encrypted values of a decrypted record.
        /// </summary>
        public void SetEncryptInfos(CloudRepeatMacOrUidRecords objDecrypted)
        {
            try
            {
                smac = AESHelper.Encrypt(objDecrypted.smac);
                tmac = AESHelper.Encrypt(objDecrypted.tmac);
                suid = AESHelper.Encrypt(objDecrypted.suid);
                tuid = AESHelper.Encrypt(objDecrypted.tuid);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }
    }
}
