/*
 * Holds the common parameters of a web request as a fixed-layout struct whose strings marshal as
 * inline character buffers of fixed size. EncodeBySecurity AES-encrypts the client id, open id and
 * access token in place, and a private flag records that this has happened. SetClientId clears
 * that flag. CopyDatas takes every field from another instance and then decrypts the copy if the
 * values came over encrypted. The client id is private, so it is read and written only through
 * GetClientId and SetClientId.
 */
using FFmpeg.AutoGen;
using CyvaRia.Defines;
using CyvaRia.StreamPlayer.Video;
using CynoNia.Defines;
using CynoNia.Model.Log;
using CynoNia.Model.Wins;
using CynoNia.Model.WinApi;
using CynoNia.SDK;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Concurrent;
using System.Runtime.InteropServices;

namespace CyvaRia.Protocol.Defines
{
    //********************************************************
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct IVYWebCommonReq
    {
        /// <summary>
        /// True while szClientId, szOpenId and szAccessToken hold ciphertext. It keeps
        /// EncodeBySecurity and DecodeBySecurity from running twice in a row on the same values.
        /// </summary>
        private bool _bHasEncoded;

        public bool _bIsForeignUrl;
        public bool _bUserSupport24HStore;

        public IVYWebGotoStep nWebGotoStep;
        public int nWidth;
        public int nHeight;
        public int nHideTit;

        /// <summary>
        /// ByValTStr marshals each string inline in a buffer of SizeConst characters, so a longer
        /// value is cut short when the struct is marshaled. The layout is sequential with Pack = 1,
        /// so field order and sizes fix the marshaled layout.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16)]
        public String szLanguage;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16)]
        public String szOEMCode;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
        public String szCountry;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
        public String szDevMacId;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
        public String szDevName;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
        public String szWebTitle;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
        private String szClientId;   //私有

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
        public String szOpenId;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
        public String szAccessToken;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 1024)]
        public String szCloudUrlHead;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 1024)]
        public String szSupport24HStoreDevMacs;
        //---------------------------------------------------------
        public void CopyDatas(ref IVYWebCommonReq objReq)
        {
            try
            {
                _bUserSupport24HStore = objReq._bUserSupport24HStore;
                _bIsForeignUrl = objReq._bIsForeignUrl;
                _bHasEncoded = objReq._bHasEncoded;

                nWebGotoStep = objReq.nWebGotoStep;
                nWidth = objReq.nWidth;
                nHeight = objReq.nHeight;
                nHideTit = objReq.nHideTit;

                szLanguage = objReq.szLanguage;
                szOEMCode = objReq.szOEMCode;
                szCountry = objReq.szCountry;
                szDevMacId = objReq.szDevMacId;
                szDevName = objReq.szDevName;
                szWebTitle = objReq.szWebTitle;

                szClientId = objReq.szClientId;
                szOpenId = objReq.szOpenId;
                szAccessToken = objReq.szAccessToken;
                szCloudUrlHead = objReq.szCloudUrlHead;
                szSupport24HStoreDevMacs = objReq.szSupport24HStoreDevMacs;

                DecodeBySecurity();
            }
            catch (Exception objEx)
            {
                ExceptionHelper.ExceptionParser(false, ref objEx);
            }
        }
        //---------------------------------------------------------
        public String GetClientId()
        {
            try
            {
                return szClientId;
            }
            catch (Exception objEx)
            {
                ExceptionHelper.ExceptionParser(false, ref objEx);
            }

            return "";
        }
        //---------------------------------------------------------
        public void SetClientId(String sClientId)
        {
            try
            {
                //设置了Client的ID,表示Guide Link可能已发生改变,要求重新编码加密
                _bHasEncoded = false;
                szClientId = sClientId;
            }
            catch (Exception objEx)
            {
                ExceptionHelper.ExceptionParser(false, ref objEx);
            }
        }
        //---------------------------------------------------------
        public void EncodeBySecurity()
        {
            try
            {
                if (_bHasEncoded)
                {
                    return;
                }

                _bHasEncoded = true;
                //对一些数据进行简单的加密
                //Guide Link 之类
                if ((null != szClientId) && (szClientId.Length > 0))
                {
                    szClientId = AESHelper.Encrypt(szClientId, IVYProtocolDefines.GetFVStringA());
                }

                if ((null != szOpenId) && (szOpenId.Length > 0))
                {
                    szOpenId = AESHelper.Encrypt(szOpenId, IVYProtocolDefines.GetFVStringA());
                }

                if ((null != szAccessToken) && (szAccessToken.Length > 0))
                {
                    szAccessToken = AESHelper.Encrypt(szAccessToken, IVYProtocolDefines.GetFVStringA());
                }
            }
            catch (Exception objEx)
            {
                ExceptionHelper.ExceptionParser(false, ref objEx);
            }
        }
        //---------------------------------------------------------
        private void DecodeBySecurity()
        {
            try
            {
                if (!_bHasEncoded)
                {
                    return;
                }

                _bHasEncoded = false;
                if ((null != szClientId) && (szClientId.Length > 0))
                    szClientId = AESHelper.Decrypt(szClientId, IVYProtocolDefines.GetFVStringA());

                if ((null != szOpenId) && (szOpenId.Length > 0))
                    szOpenId = AESHelper.Decrypt(szOpenId, IVYProtocolDefines.GetFVStringA());

                if ((null != szAccessToken) && (szAccessToken.Length > 0))
                    szAccessToken = AESHelper.Decrypt(szAccessToken, IVYProtocolDefines.GetFVStringA());
            }
            catch (Exception objEx)
            {
                ExceptionHelper.ExceptionParser(false, ref objEx);
            }
        }
    }
}
