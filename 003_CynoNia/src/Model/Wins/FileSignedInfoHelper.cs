/*
 * Reports whether a file carries a certificate that X509Certificate2 can load, returning false for
 * missing files or when loading throws.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace CynoNia.Model.Wins
{
    public class FileSignedInfoHelper
    {
        public static bool GetFileSignedInfo(string sFileFullName)
        {
            bool bsigned = false;
            try
            {
                if (!File.Exists(sFileFullName))
                    return bsigned;

                // Unsigned files make this constructor throw, so control jumps to the catch and
                // the result stays false; the certificate's chain or validity is never checked.
                X509Certificate2 x509Certificate2 = new X509Certificate2(sFileFullName);
                x509Certificate2.GetEffectiveDateString();
                bsigned = true;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ex, true);
            }
            return bsigned;
        }
    }
}
