using System;
using System.Collections.Generic;
using System.Numerics;
using System.Text;
using CynoNia.Model.Wins;

namespace EvraVia.Model.WebJobs
{
    /// <summary>
    /// RSA decryption with a public key (the cloud encrypts the secret key with its private key):
    /// m = c^e mod n per key-sized block, PKCS#1 v1.5 padding removed.
    /// </summary>
    public static class RSAHelper
    {
        #region Decrypt
        /// <summary>
        /// Decrypts the Base64 cipher with the Base64 DER public key (X.509 SubjectPublicKeyInfo or
        /// PKCS#1 RSAPublicKey) and reads the plain bytes as UTF-8; empty on failure.
        /// </summary>
        public static string DecryptByPublicKey(string sCipherBase64, string sPublicKeyBase64)
        {
            try
            {
                if (string.IsNullOrEmpty(sCipherBase64) || string.IsNullOrEmpty(sPublicKeyBase64))
                {
                    return string.Empty;
                }
                byte[] arrModulus;
                byte[] arrExponent;
                if (!ReadPublicKey(Convert.FromBase64String(sPublicKeyBase64), out arrModulus, out arrExponent))
                {
                    return string.Empty;
                }
                BigInteger objModulus = ToUnsigned(arrModulus);
                BigInteger objExponent = ToUnsigned(arrExponent);
                int nKeyLength = TrimLeadingZeros(arrModulus).Length;

                byte[] arrCipher = Convert.FromBase64String(sCipherBase64);
                if (nKeyLength <= 0 || arrCipher.Length % nKeyLength != 0)
                {
                    return string.Empty;
                }
                List<byte> listPlain = new List<byte>();
                for (int nOffset = 0; nOffset < arrCipher.Length; nOffset += nKeyLength)
                {
                    byte[] arrBlock = new byte[nKeyLength];
                    Array.Copy(arrCipher, nOffset, arrBlock, 0, nKeyLength);
                    byte[] arrDecoded = ToFixedLength(BigInteger.ModPow(ToUnsigned(arrBlock), objExponent, objModulus), nKeyLength);
                    // PKCS#1 v1.5: 00 01|02 <padding> 00 <data>
                    if (arrDecoded[0] != 0x00 || (arrDecoded[1] != 0x01 && arrDecoded[1] != 0x02))
                    {
                        return string.Empty;
                    }
                    int nSeparator = Array.IndexOf(arrDecoded, (byte)0x00, 2);
                    if (nSeparator < 0)
                    {
                        return string.Empty;
                    }
                    for (int nPos = nSeparator + 1; nPos < arrDecoded.Length; nPos++)
                    {
                        listPlain.Add(arrDecoded[nPos]);
                    }
                }
                return Encoding.UTF8.GetString(listPlain.ToArray());
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return string.Empty;
        }
        #endregion

        #region DER
        /// <summary>
        /// Modulus and exponent of a DER public key.
        /// </summary>
        private static bool ReadPublicKey(byte[] arrDer, out byte[] arrModulus, out byte[] arrExponent)
        {
            arrModulus = null;
            arrExponent = null;
            int nPos = 0;
            // SEQUENCE
            if (ReadTag(arrDer, ref nPos, 0x30) < 0)
            {
                return false;
            }
            int nInnerPos = nPos;
            if (arrDer[nInnerPos] == 0x30)
            {
                // SubjectPublicKeyInfo: skip AlgorithmIdentifier, enter BIT STRING (first byte: unused bits)
                int nAlgLength = ReadTag(arrDer, ref nInnerPos, 0x30);
                nInnerPos += nAlgLength;
                if (ReadTag(arrDer, ref nInnerPos, 0x03) < 0)
                {
                    return false;
                }
                nInnerPos++;
                if (ReadTag(arrDer, ref nInnerPos, 0x30) < 0)
                {
                    return false;
                }
            }
            int nModulusLength = ReadTag(arrDer, ref nInnerPos, 0x02);
            if (nModulusLength <= 0)
            {
                return false;
            }
            arrModulus = new byte[nModulusLength];
            Array.Copy(arrDer, nInnerPos, arrModulus, 0, nModulusLength);
            nInnerPos += nModulusLength;
            int nExponentLength = ReadTag(arrDer, ref nInnerPos, 0x02);
            if (nExponentLength <= 0)
            {
                return false;
            }
            arrExponent = new byte[nExponentLength];
            Array.Copy(arrDer, nInnerPos, arrExponent, 0, nExponentLength);
            return true;
        }

        /// <summary>
        /// Reads a tag and its length at nPos (nPos then points to the content); -1 on another tag.
        /// </summary>
        private static int ReadTag(byte[] arrDer, ref int nPos, byte nTag)
        {
            if (nPos >= arrDer.Length || arrDer[nPos] != nTag)
            {
                return -1;
            }
            nPos++;
            int nLength = arrDer[nPos++];
            if ((nLength & 0x80) != 0)
            {
                int nBytes = nLength & 0x7F;
                nLength = 0;
                for (int i = 0; i < nBytes; i++)
                {
                    nLength = (nLength << 8) | arrDer[nPos++];
                }
            }
            return nLength;
        }

        /// <summary>
        /// Big-endian unsigned bytes to a BigInteger.
        /// </summary>
        private static BigInteger ToUnsigned(byte[] arrBigEndian)
        {
            byte[] arrLittleEndian = new byte[arrBigEndian.Length + 1];
            for (int i = 0; i < arrBigEndian.Length; i++)
            {
                arrLittleEndian[i] = arrBigEndian[arrBigEndian.Length - 1 - i];
            }
            return new BigInteger(arrLittleEndian);
        }

        /// <summary>
        /// A BigInteger as nLength big-endian bytes.
        /// </summary>
        private static byte[] ToFixedLength(BigInteger objValue, int nLength)
        {
            byte[] arrLittleEndian = objValue.ToByteArray();
            byte[] arrResult = new byte[nLength];
            for (int i = 0; i < nLength && i < arrLittleEndian.Length; i++)
            {
                arrResult[nLength - 1 - i] = arrLittleEndian[i];
            }
            return arrResult;
        }

        /// <summary>
        /// The bytes without the leading zeros DER puts before a positive integer.
        /// </summary>
        private static byte[] TrimLeadingZeros(byte[] arrValue)
        {
            int nStart = 0;
            while (nStart < arrValue.Length - 1 && arrValue[nStart] == 0)
            {
                nStart++;
            }
            byte[] arrResult = new byte[arrValue.Length - nStart];
            Array.Copy(arrValue, nStart, arrResult, 0, arrResult.Length);
            return arrResult;
        }
        #endregion
    }
}
