/*
 * Keeps the SSL content of VMSConfigDefines in step with a file named VMS.property in the
 * application folder. InitSSLLocalProperty resolves the path once and, when the file is missing,
 * creates it from the current in-memory content. RefreshReadSSLFile then loads the file into
 * VMSConfigDefines, and UpdateSSLFile writes the in-memory content back over the file. Errors go
 * to ExceptionHelper and are not thrown.
 */
using System;
using System.IO;
using System.Text;
using CynoNia.Defines;
using CynoNia.Model.WinApi;
using CynoNia.Model.Wins;
using EvraVia.Defines;

namespace EvraVia.ViewsModule.WebModule.CloudBusiness
{
    class CloudCertificateFile
    {
        #region Fields

        private static readonly string _sLocalSSLFileName = "VMS.property";
        /// <summary>
        /// Resolved on first use and cached; both public methods go through InitSSLLocalProperty
        /// before using it.
        /// </summary>
        private static string _sSSLFullPath = string.Empty;

        #endregion

        #region Methods
        #region Local files Parser

        private static bool InitSSLLocalProperty()
        {
            try
            {
                if (StringHelper.IsEmpty(ref _sSSLFullPath))
                    _sSSLFullPath = Path.Combine(GlobalDefines._sAppPath, _sLocalSSLFileName);

                if (StringHelper.IsEmpty(ref _sSSLFullPath))
                    return false;

                if (File.Exists(_sSSLFullPath))
                    return true;

                // A missing file is created from GetSSLContent, so the first RefreshReadSSLFile
                // reads back the content already in memory.
                UpdateSSLFileContent(true);
                return true;

            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
            return false;
        }

        public static void RefreshReadSSLFile()
        {
            try
            {
                if (!InitSSLLocalProperty())
                    return;

                FileInfo cFileInfo = new FileInfo(_sSSLFullPath);
                // An empty file leaves the in-memory SSL content unchanged.
                if (cFileInfo.Length <= 0)
                    return;

                using (FileStream cFstream = cFileInfo.OpenRead())
                {
                    if (null == cFstream)
                        return;

                    byte[] pBytes = new byte[cFileInfo.Length];
                    cFstream.Read(pBytes, 0, pBytes.Length);

                    string sContentVal = Encoding.Default.GetString(pBytes);
                    // Only non-empty text replaces the SSL content.
                    if (null != sContentVal && sContentVal.Length > 0)
                        VMSConfigDefines.SetSSLContent(sContentVal);
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
            return;
        }

        private static void UpdateSSLFileContent(bool bIsCallAtInit = false)
        {
            try
            {
                //1.If Already existed,Not Create//
                if (bIsCallAtInit && File.Exists(_sSSLFullPath))
                    return;

                //2.Update Content with aes default key//
                using (FileStream pCSVFileStream = new FileStream(_sSSLFullPath, FileMode.Create))
                {
                    string sVal = VMSConfigDefines.GetSSLContent();
                    // The hex text is written as ASCII bytes with no line ending added.
                    byte[] pBytes = System.Text.Encoding.ASCII.GetBytes(sVal);
                    //锁文件的时候会抛异常，让用户知道.//
                    pCSVFileStream.Write(pBytes, 0, pBytes.Length);
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }

        #endregion

        #region Update DataList to Csv files

        /// <summary>
        /// 创建文件结构
        /// </summary>
        public static void UpdateSSLFile()
        {
            try
            {
                if(!InitSSLLocalProperty())
                    return;
                
                UpdateSSLFileContent(false);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }
        #endregion
        #endregion Methods
    }
}
