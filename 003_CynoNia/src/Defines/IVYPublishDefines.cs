/*
 * Holds the build-wide brand settings and derives the dependent runtime values from them. The
 * brand is the constant _nVMSCompany, so every refresh takes the same switch branch.
 * RefreshPublishDefines resets cloud access and auto-start, then sets the OEM code, OEM flag,
 * cloud code string and player window style from that brand and the local config. GetVMSUpdateName
 * maps the same brand to a name used for upgrade lookup. Fields that RefreshPublishDefines writes
 * hold their initial values until it runs, so it should be called before they are read.
 */
using System;
using CynoNia.Model.Wins;

namespace CynoNia.Defines
{
    /* For VMS publish tools to modify*/
    public class IVYPublishDefines
    {
        /* 1.Brand & Property*/
        public const VMSCompany _nVMSCompany = VMSCompany.Norvenix;
        public const bool _bIsUseDDNS = true;
        public const bool _bIsDebugTestUI = false;
        public const bool _bIsUseAI = false;
        public const bool _bIsDataBaseNeedPwd = true;
        /// <summary>
        /// When true, RefreshPublishDefines sets _nMaxLiveWnds back to the normal limit of 64.
        /// </summary>
        public static bool _bIsUseOtherLiveStyle = false;
        public static bool _bIsShowCloudUI = true;
        /* 2.Different Tool Version */
        public static bool _bVMSNameIsNorvenixVMS = true;
        public static bool _bIsOEMVersion = false;
        public static CloudUsageType _nCloudUsageAbility = CloudUsageType.AllAccess;
        public static VMSOemCode _nVMSOemCode = VMSOemCode.Norvenix;
        public static string _sVMSOEMCodeForCloud = "";
        /* 3.Protocol Define */
        public static bool _bIsNoLogoutAfterCreateAccount = false;
        /* 4.Thread Task Num*/
        public const int _nNormalPublishMaxLiveWnds = 64;
        /// <summary>
        /// Starts at 64, the same value RefreshPublishDefines restores when _bIsUseOtherLiveStyle
        /// is true.
        /// </summary>
        public static int _nMaxLiveWnds = 64;
        public static int _nFactoryToolMaxLiveWnds = 64;
        /* 5.Swap&Play Real Time Live Window*/
        public static VideoListStyle _nLiveVideoListStyle = VideoListStyle._2x2Style;
        /// <summary>
        /// Default only; RefreshPublishDefines replaces it with LocalConfigHelper._PlayerWndStyle.
        /// </summary>
        public static PlayerWndStyle _nPlayerWndStyle = PlayerWndStyle.FullScreen;
        /// <summary>
        /// GetVMSUpdateName picks one of these names by brand.
        /// </summary>
        public const string _sNorvenixVMSUpgradeName = "com.norvenix.VMS"; /* Software name in cloud */
        public const string _sOemVMSUpgradeName = "com.oem.VMS";
        public const string _sBrarolorVMSUpgradeName = "com.brarolor.VMS";
        public const string _sTorvovoVMSUpgradeName = "com.torvovo.VMS";
        public const string _sLantetorVMSUpgradeName = "com.lantetor.VMS";
        public const string _sAmbientVMSUpgradeName = "com.ambient.VMS";
        public const string _sNorreLixVMSUpgradeName = "com.norrelix.VMS";
        public const string _sVYANETVMSUpgradeName = "com.cynolio.VMS";
        /// <summary>
        /// Returns true once the name is built. sFactoryUpgradeName is set before the try, so after
        /// an exception the caller still gets a non-null string along with false.
        /// </summary>
        public static bool GetVMSUpdateName(out string sFactoryUpgradeName)
        {
            bool bRet = false;
            sFactoryUpgradeName = "";
            try
            {
                // The switch tests _nVMSCompany, so the name chosen follows the configured brand.
                switch (_nVMSCompany)
                {
                    case VMSCompany.Norvenix:
                        sFactoryUpgradeName = _sNorvenixVMSUpgradeName;
                        break;
                    case VMSCompany.Brarolor:
                        sFactoryUpgradeName = _sBrarolorVMSUpgradeName;
                        break;
                    case VMSCompany.Torvovo:
                        sFactoryUpgradeName = _sTorvovoVMSUpgradeName;
                        break;
                    case VMSCompany.Lantetor:
                        sFactoryUpgradeName = _sLantetorVMSUpgradeName;
                        break;
                    case VMSCompany.Ambient:
                        sFactoryUpgradeName = _sAmbientVMSUpgradeName;
                        break;
                    case VMSCompany.NorreLix:
                        sFactoryUpgradeName = _sNorreLixVMSUpgradeName;
                        break;
                    case VMSCompany.Oem:
                        sFactoryUpgradeName = _sOemVMSUpgradeName;
                        break;
                    // CYNOLIO and unknown brands leave the name empty, so the result is just
                    // "_x64".
                    case VMSCompany.CYNOLIO:
                        break;
                    default:
                        break;
                }
                // Appended on every path, e.g. "com.norvenix.VMS" becomes "com.norvenix.VMS_x64".
                sFactoryUpgradeName += "_x64";
                bRet = true;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, in ex, true);
            }
            return bRet;
        }
        /// <summary>
        /// Cloud access and auto-start are reset before the switch, but
        /// _bIsNoLogoutAfterCreateAccount is only ever set to true here. A brand with no case keeps
        /// whatever _nVMSOemCode already holds: with the initial Norvenix code it gets an empty
        /// cloud code string, yet _bIsOEMVersion becomes true.
        /// </summary>
        public static void RefreshPublishDefines()
        {
            try
            {
                if(true == _bIsUseOtherLiveStyle)
                {
                    _nMaxLiveWnds = _nNormalPublishMaxLiveWnds;
                }

                // Reset first so that only the CYNOLIO case narrows cloud access and the other
                // brands keep full access.
                _nCloudUsageAbility = CloudUsageType.AllAccess;
                // Auto-start defaults to off here; only Norvenix, TORROBEX and Brarolor turn it back
                // on below.
                VMSViewDefines._bIsAutoStartup = false;
                switch (_nVMSCompany)
                {
                    // Norvenix and TORROBEX share one branch, and it is the only place this method
                    // sets _bIsOEMVersion to false.
                    case VMSCompany.Norvenix:
                    case VMSCompany.TORROBEX:
                        VMSViewDefines._bIsAutoStartup = true;
                        _nVMSOemCode = VMSOemCode.Norvenix;
                        _bIsOEMVersion = false;
                        break;
                    case VMSCompany.Ambient:
                        {
                            _bIsNoLogoutAfterCreateAccount = true;
                            _nVMSOemCode = VMSOemCode.SolroRen;
                        }
                        break;
                    case VMSCompany.Torvovo:
                        _nVMSOemCode = VMSOemCode.Torvovo;
                        break;
                    case VMSCompany.Lantetor:
                        _nVMSOemCode = VMSOemCode.Lantetor;
                        break;
                    case VMSCompany.NorreLix:
                        _nVMSOemCode = VMSOemCode.NorreLix;
                        break;
                    case VMSCompany.CYNOLIO:
                        _nVMSOemCode = VMSOemCode.CYNOLIO;
                        // The three flags are combined with bitwise OR into one value, replacing
                        // the AllAccess set above.
                        _nCloudUsageAbility = CloudUsageType.ShowNoAccess | CloudUsageType.ShowComPrePaidCoupon
                                              |CloudUsageType.ShowCardCoupon; 
                        break;
                    case VMSCompany.Brarolor:
                    case VMSCompany.Oem:
                        {
                            _nVMSOemCode = VMSOemCode.BusinessThree;
                            // Brarolor and Oem share the BusinessThree code; only Brarolor turns
                            // auto-start back on.
                            if(VMSCompany.Brarolor == _nVMSCompany)
                            {
                                VMSViewDefines._bIsAutoStartup = true;
                            }
                        }
                        break;
                }

                // Every brand except Norvenix and TORROBEX counts as OEM, including brands with no
                // case in the switch above.
                if(VMSCompany.Norvenix != _nVMSCompany && VMSCompany.TORROBEX != _nVMSCompany)
                {
                    _bIsOEMVersion = true;
                }

                // Norvenix sends an empty code to the cloud; other brands send the numeric enum
                // value as text.
                _sVMSOEMCodeForCloud = _nVMSOemCode == VMSOemCode.Norvenix ? "" : ((int)_nVMSOemCode).ToString();

                // This runs last in the try, so an exception earlier in the method leaves the
                // player style unchanged.
                _nPlayerWndStyle = LocalConfigHelper._PlayerWndStyle;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, in ex, true);
            }
        }
    }
}
