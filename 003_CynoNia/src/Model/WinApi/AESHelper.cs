/*
 * Encrypts and decrypts text and byte arrays with Rijndael (AES) in ECB mode, using a key and a
 * vector held in two static fields of AESEncryptInfos. Each string method first calls SetAdapt,
 * which runs once under a lock. It reads the stored key and vector through
 * StringHelper.GetFVString, turns each from hex text into a string, decrypts that with a second
 * Rijndael setup whose key and vector come from two further GetFVString slots, and writes the
 * results back. Only when both values are replaced is the one-shot flag set. The two byte-array
 * methods skip this step and build a 16-byte key from the caller's string.
 */
using CynoNia.Defines;
using CynoNia.Model.Wins;
using System;
using System.Security.Cryptography;
using System.Text;

namespace CynoNia.Model.WinApi
{
    /// <summary>
    /// 为AES编码的公用信息
    /// </summary>
    class AESEncryptInfos
    {
        /// <summary>
        /// AES加密信息
        /// </summary>
        internal static string _sPublicAESKey = "";
        /// <summary>
        /// AES的Vector内容。
        /// </summary>
        internal static string _sAESDefaultVector = "";

        /// <summary>
        /// 获取AES 加密的KEY值。
        /// </summary>
        /// <returns></returns>
        internal static string GetFVStringB()
        {
            try
            {
                return StringHelper.GetFVString(ref _sPublicAESKey, FVStringType.FVStringB);
            }
            catch (Exception objErr)
            {
                // Errors go to ExceptionParser, and the method then falls through to return an
                // empty string.
                ExceptionHelper.ExceptionParser(false, objErr);
            }
            return "";
        }

        /// <summary>
        /// 设置AES 加密的KEY值
        /// </summary>
        /// <param name="sContent"></param>
        /// <returns></returns>
        internal static bool SetFVStringB(string sContent)
        {
            try
            {
                // Returning false leaves the stored key untouched. SetAdapt then stops before
                // marking adaptation as done when HandleSetAdapt hands back nothing usable.
                if (StringHelper.IsEmpty(sContent))
                {
                    return false;
                }
                _sPublicAESKey = sContent;
                return true;
            }
            catch (Exception objErr)
            {
                ExceptionHelper.ExceptionParser(false, objErr);
            }
            return false;
        }

        /// <summary>
        /// 获取AES的Vector内容
        /// </summary>
        /// <returns></returns>
        internal static string GetFVStringC()
        {
            try
            {
                return StringHelper.GetFVString(ref _sAESDefaultVector, FVStringType.FVStringC);
            }
            catch (Exception objErr)
            {
                ExceptionHelper.ExceptionParser(false, objErr);
            }
            return "";
        }

        /// <summary>
        /// 设置AES的Vector内容
        /// </summary>
        /// <param name="sContent"></param>
        /// <returns></returns>
        internal static bool SetFVStringC(string sContent)
        {
            try
            {
                // Same guard as SetFVStringB: an empty vector never overwrites the field, so
                // SetAdapt stops before setting its flag.
                if (StringHelper.IsEmpty(sContent))
                {
                    return false;
                }
                _sAESDefaultVector = sContent;
                return true;
            }
            catch (Exception objErr)
            {
                ExceptionHelper.ExceptionParser(false, objErr);
            }
            return false;
        }
    }
    /// <summary>
    /// AES加上解密算法
    /// </summary>
    public class AESHelper
    {
        /// <summary>
        /// 是否已经进行过适配
        /// </summary>
        static bool _bHasSetAdapt = false;
        /// <summary>
        /// 适配独锁
        /// </summary>
        static readonly object _objAdapterLock = new object();


        /// <summary>
        /// AES 加密算法，加密 加密后的字符串。
        /// </summary>
        /// <param name="sInputString">输入的字符串</param>
        /// <returns></returns>
        public static string Encrypt( string sInputString )
        {
            try
            {
                // SetAdapt runs before the empty check, so the stored key is converted even on a
                // call whose input is empty.
                SetAdapt();
                if (StringHelper.IsEmpty(sInputString))
                {
                    return string.Empty;
                }

                // The two-argument overload calls SetAdapt again. Once the flag is set, that call
                // returns at once inside the lock.
                return Encrypt(sInputString, AESEncryptInfos.GetFVStringB() );
            }
            catch (Exception objErr)
            {
                ExceptionHelper.ExceptionParser(false, objErr);
            }
            return string.Empty;
        }

        /// <summary>
        /// AES 加密算法解密 解密后的字符串。
        /// </summary>
        /// <param name="sInputString">输入的字符串</param>
        /// <returns></returns>
        public static string Decrypt( string sInputString)
        {
            try
            {
                // Same order as Encrypt: the key must be converted before GetFVStringB is read for
                // decryption.
                SetAdapt();
                if (StringHelper.IsEmpty(sInputString))
                {
                    return string.Empty;
                }
                return Decrypt(sInputString, AESEncryptInfos.GetFVStringB());
            }
            catch (Exception objErr)
            {
                ExceptionHelper.ExceptionParser(false, objErr);
            }
            return string.Empty;
        }

        /// <summary>
        /// 进行适配的算法，只能在当前库中适用。
        /// </summary>
        /// <returns></returns>
        static bool SetAdapt()
        {
            bool bSuccess = false;
            try
            {
                // The lock makes concurrent first calls convert the stored values one at a time. A
                // waiting thread then finds the flag set and returns.
                lock (_objAdapterLock)
                {
                    try
                    {
                        // bSuccess becomes true before any check, so the early returns for a
                        // missing or unusable value also report true. Only _bHasSetAdapt records
                        // whether adaptation finished.
                        bSuccess = true;
                        if (_bHasSetAdapt)
                        {
                            return bSuccess;
                        }
                        string sTempContent = AESEncryptInfos.GetFVStringB();
                        if (StringHelper.IsEmpty(sTempContent))
                        {
                            return bSuccess;
                        }

                        // The stored key is hex text. Its bytes are read with Encoding.Default,
                        // the ANSI code page on .NET Framework and UTF-8 on .NET Core, and the
                        // result must be Base64 for HandleSetAdapt. For example, hex "4142" gives
                        // the bytes 0x41 0x42, which become "AB".
                        sTempContent = Encoding.Default.GetString(sTempContent.ParseHexToToByteString());
                        // The decrypted key replaces the hex form in the field that later
                        // GetFVStringB calls pass to GetFVString.
                        if (false == AESEncryptInfos.SetFVStringB((HandleSetAdapt(sTempContent))))
                        {
                            return bSuccess;
                        }

                        sTempContent = AESEncryptInfos.GetFVStringC();
                        if (StringHelper.IsEmpty(sTempContent))
                        {
                            return bSuccess;
                        }
                        sTempContent = Encoding.Default.GetString(sTempContent.ParseHexToToByteString());
                        if (false == AESEncryptInfos.SetFVStringC((HandleSetAdapt(sTempContent))))
                        {
                            return bSuccess;
                        }

                        // This must come last: HandleSetAdapt returns an empty string once the
                        // flag is set, so setting it earlier would make the vector step fail.
                        _bHasSetAdapt = true;
                    }
                    catch (Exception objErr)
                    {
                        ExceptionHelper.ExceptionParser(false, objErr);
                    }
                }
            }
            catch (Exception objErr)
            {
                ExceptionHelper.ExceptionParser(false, objErr);
            }
            return bSuccess;
        }

        /// <summary>
        /// Decrypts one Base64 value with a fixed key and vector from the FVStringD and FVStringE
        /// slots, using ISO10126 padding. Any error, including a key that is not 16, 24 or 32 UTF-8
        /// bytes, yields an empty string.
        /// </summary>
        static string HandleSetAdapt(string sInputString)
        {
            try
            {
                if (_bHasSetAdapt)
                {
                    return "";
                }
                string sKey = string.Empty;
                // sKey is passed by ref and also assigned the return value, so the result is
                // whatever GetFVString returns.
                sKey = StringHelper.GetFVString(ref sKey, FVStringType.FVStringD);

                string sIV = string.Empty;
                sIV = StringHelper.GetFVString(ref sIV, FVStringType.FVStringE);

                byte[] bKeyArray = Encoding.UTF8.GetBytes(sKey);
                byte[] toEncryptArray = sInputString.FromBase64String();

                RijndaelManaged rDel = new RijndaelManaged
                {
                    Key = bKeyArray,
                    Mode = CipherMode.ECB,
                    Padding = PaddingMode.ISO10126,
                    IV = Encoding.UTF8.GetBytes(sIV)
                };
                ICryptoTransform cTransform = rDel.CreateDecryptor();
                // TransformFinalBlock removes the ISO10126 padding. A wrong key or a length that
                // is not a multiple of 16 throws, and the catch below turns that into an empty
                // string.
                byte[] resultArray = cTransform.TransformFinalBlock(toEncryptArray, 0, toEncryptArray.Length);

                return Encoding.UTF8.GetString(resultArray);
            }
            catch (Exception objErr)
            {
                ExceptionHelper.ExceptionParser(false, objErr);
            }
            return "";
        }

        /// <summary>
        /// AES 加密算法，加密 加密后的字符串。
        /// </summary>
        /// <param name="sInputString">输入的字符串</param>
        /// <returns></returns>
        public static string Encrypt(string sInputString, string sAESPublicKey)
        {
            try
            {
                SetAdapt();
                if (StringHelper.IsEmpty(sInputString))
                {
                    return string.Empty;
                }
                // The key bytes are not padded or cut here, so the key string must encode to
                // exactly 16, 24 or 32 UTF-8 bytes; 16 ASCII characters give AES-128. Other
                // lengths throw on Key and return an empty string.
                byte[] keyArray = Encoding.UTF8.GetBytes(sAESPublicKey);

                byte[] toEncryptArray = Encoding.UTF8.GetBytes(sInputString);

                string sDefaultVector = AESEncryptInfos.GetFVStringC();

                RijndaelManaged rDel = new RijndaelManaged
                {
                    Key = keyArray,
                    Mode = CipherMode.ECB,
                    Padding = PaddingMode.PKCS7,
                    IV = Encoding.UTF8.GetBytes(sDefaultVector)
                };
                ICryptoTransform cTransform = rDel.CreateEncryptor();
                byte[] resultArray = null;

                // PKCS7 pads to the next multiple of 16 and always adds at least one byte. A
                // 5-byte input becomes 16 bytes, and a 16-byte input becomes 32 bytes.
                resultArray = cTransform.TransformFinalBlock(toEncryptArray, 0, toEncryptArray.Length);

                // The ciphertext goes out as Base64, so 16 bytes become 24 characters, which
                // Decrypt expects back.
                return resultArray.ToBase64String(0, resultArray.Length);
            }
            catch (Exception objErr)
            {
                ExceptionHelper.ExceptionParser(false, objErr);
            }
            return string.Empty;
        }

        /// <summary>
        /// AES 加密算法解密 解密后的字符串。
        /// </summary>
        /// <param name="sInputString">输入的字符串</param>
        /// <returns></returns>
        public static string Decrypt(string sInputString, string sAESPublicKey)
        {
            try
            {
                SetAdapt();
                if (StringHelper.IsEmpty(sInputString))
                {
                    return string.Empty;
                }
                string sDefaultVector = AESEncryptInfos.GetFVStringC();

                byte[] keyArray = Encoding.UTF8.GetBytes(sAESPublicKey);

                // The input must be Base64 of a multiple of 16 bytes. Bad input throws and returns
                // an empty string, the same value as for empty input or empty plaintext.
                byte[] toEncryptArray = sInputString.FromBase64String();

                // The key, mode, padding and vector must match Encrypt's exactly for the PKCS7
                // padding check to pass.
                RijndaelManaged rDel = new RijndaelManaged
                {
                    Key = keyArray,
                    Mode = CipherMode.ECB,
                    Padding = PaddingMode.PKCS7,
                    IV = Encoding.UTF8.GetBytes(sDefaultVector)
                };
                ICryptoTransform cTransform = rDel.CreateDecryptor();
                byte[] resultArray = cTransform.TransformFinalBlock(toEncryptArray, 0, toEncryptArray.Length);

                return Encoding.UTF8.GetString(resultArray);
            }
            catch (Exception objErr)
            {
                ExceptionHelper.ExceptionParser(false, objErr);
            }
            return string.Empty;
        }

        /// <summary>
        /// 使用XML或者JSON更新KEY的算法的加密
        /// </summary>
        /// <param name="toEncryptArray"></param>
        /// <param name="sAESPublicKey"></param>
        /// <returns></returns>
        public static byte[] EncryptAsCloudRule(ref byte[] toEncryptArray, string sAESPublicKey)
        {
            try
            {
                // Non-ASCII characters become '?' under ASCII encoding, so such keys lose
                // information before they reach the key array.
                byte[] barrEncryptKey = Encoding.ASCII.GetBytes(sAESPublicKey);
                byte[] barrKeyInput = new byte[16];
                // Copies into a zero-filled 16-byte array, so the AES key is always 128 bits.
                // "abc" becomes 61 62 63 followed by 13 zero bytes, and a key longer than 16
                // characters is cut to its first 16.
                for (int nIndex = 0; nIndex < barrEncryptKey.Length && nIndex < barrKeyInput.Length; nIndex++)
                {
                    barrKeyInput[nIndex] = barrEncryptKey[nIndex];
                }

                RijndaelManaged rDel = new RijndaelManaged
                {
                    Key = barrKeyInput,
                    Mode = CipherMode.ECB,
                    Padding = PaddingMode.PKCS7
                };
                ICryptoTransform cTransform = rDel.CreateEncryptor();

                // On any error the method returns null instead of an array, so callers must check
                // for null.
                return cTransform.TransformFinalBlock(toEncryptArray, 0, toEncryptArray.Length);
            }
            catch (Exception objErr)
            {
                ExceptionHelper.ExceptionParser(false, objErr);
            }
            return null;
        }

        /// <summary>
        /// 使用XML或者JSON更新KEY的算法的解密
        /// </summary>
        /// <param name="toEncryptArray"></param>
        /// <param name="sAESPublicKey"></param>
        /// <returns></returns>
        public static bool DecryptAsCloudRule(ref byte[] toEncryptArray, string sAESPublicKey, out byte[] szSSLDecrypt)
        {
            bool bRet = false;
            // The out value is set to null first, so it is assigned even when an exception skips
            // the decryption.
            szSSLDecrypt = null;
            try
            {
                byte[] barrEncryptKey = Encoding.ASCII.GetBytes(sAESPublicKey);
                byte[] barrKeyInput = new byte[16];
                // The key is built the same way as in EncryptAsCloudRule, which is required for
                // this method to reverse it.
                for (int nIndex = 0; nIndex < barrEncryptKey.Length && nIndex < barrKeyInput.Length; nIndex++)
                {
                    barrKeyInput[nIndex] = barrEncryptKey[nIndex];
                }

                RijndaelManaged rDel = new RijndaelManaged
                {
                    Key = barrKeyInput,
                    Mode = CipherMode.ECB,
                    Padding = PaddingMode.PKCS7
                };

                ICryptoTransform cTransform = rDel.CreateDecryptor();

                szSSLDecrypt = cTransform.TransformFinalBlock(toEncryptArray, 0, toEncryptArray.Length);
                // bRet becomes true only after TransformFinalBlock succeeds. A wrong key or bad
                // padding throws, leaving false and a null output.
                bRet = true;
            }
            catch (Exception objErr)
            {
                ExceptionHelper.ExceptionParser(false, objErr);
            }
            return bRet;
        }

    }
}
