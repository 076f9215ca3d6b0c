using System;
using System.Security.Cryptography;
using System.Text;
using CynoNia.Model.Wins;

namespace EvraVia.Model.WebJobs
{
    /// <summary>
    /// SHA-256 digests as the cloud compares them (lower-case hex, like StringHelper.GenerateMD5).
    /// </summary>
    public static class SHAHelper
    {
        #region SHA256
        /// <summary>
        /// Lower-case hex SHA-256 of arrContent; empty when arrContent is null.
        /// </summary>
        public static string SHA256EncryptString(ref byte[] arrContent)
        {
            StringBuilder objHex = new StringBuilder();
            try
            {
                if (arrContent == null)
                {
                    return string.Empty;
                }
                using (SHA256 objSha256 = SHA256.Create())
                {
                    byte[] arrHash = objSha256.ComputeHash(arrContent);
                    for (int nPos = 0; nPos < arrHash.Length; nPos++)
                    {
                        objHex.Append(arrHash[nPos].ToString("x2"));
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return objHex.ToString();
        }
        #endregion
    }
}
