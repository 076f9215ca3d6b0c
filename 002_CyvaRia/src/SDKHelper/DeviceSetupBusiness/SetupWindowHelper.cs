/*
 * Converts values between device or SDK encodings and what the setup window's controls hold:
 * sensitivity levels, slider positions for alarm record times, and numeric result or log codes
 * turned into localized text from LanguageDefines. A few predicates decide per device whether a
 * setting applies, first checking availability through SetupViewDevParams and then the model read
 * via GetDevBaseInfos. Every method catches its own exceptions, passes them to ExceptionHelper and
 * returns the value set before the failure, so callers get a default instead of an exception.
 */
using CyvaRia.Defines;
using CynoNia.Defines;
using CynoNia.Model.Wins;
using CynoNia.SDK;
using System;

namespace CyvaRia.SDKHelper.DeviceSetupBusiness
{
    public class SetupWindowHelper
    {
        #region Sensitive
        /// <summary>
        /// 3代转换
        /// </summary>
        public static void TranslatePirSensitivityToUI(int nPirSensitivity, ref int nSensitivityUI)
        {
            try
            {
                // Mirrors the value around 2, so 0 and 2 swap and 1 stays 1; values outside 0..2
                // fold back through Math.Abs, e.g. 3 gives 1, 4 gives 2 and -1 gives 3.
                nSensitivityUI = Math.Abs(2 - nPirSensitivity);
                if (nSensitivityUI < 0) nSensitivityUI = 0;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        public static void TranslateUISensitivityToPir(int nSensitivityUI, ref int nPirSensitivity)
        {
            try
            {
                // Same formula as TranslatePirSensitivityToUI, so on 0..2 each function undoes the
                // other: UI 0 becomes 2 and 2 becomes 0.
                nPirSensitivity = Math.Abs(2 - nSensitivityUI);
                if (nPirSensitivity < 0) nPirSensitivity = 0;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// TransSDKToUISensitivity
        /// </summary>
        public static void TransSDKToUISensitivity(int nSenstivity, ref int nDstSenstivity)
        {
            try
            {
                // SDK levels 0, 1 and 2 map to UI levels 3, 4 and 5.
                switch (nSenstivity)
                {
                    case 0:
                        nDstSenstivity = 3;
                        break;
                    case 1:
                        nDstSenstivity = 4;
                        break;
                    case 2:
                        nDstSenstivity = 5;
                        break;
                    default:
                        // Other values count down from 5 with a floor of 1: 3 gives 2, 4 gives 1,
                        // 7 gives 1 and -1 gives 6.
                        nDstSenstivity = 5 - nSenstivity;
                        nDstSenstivity = nDstSenstivity <= 0 ? 1 : nDstSenstivity;
                        break;
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        public static int TransMotionToDevFaceSDKSensitivity(int nSenstivity)
        {
            int result = 2;
            try
            {
                // Reverses 0..2, so 0 gives 2 and 2 gives 0, and any other value maps to the
                // middle level 1.
                switch (nSenstivity)
                {
                    case 0:
                        result = 2;
                        break;
                    case 1:
                        result = 1;
                        break;
                    case 2:
                        result = 0;
                        break;
                    default:
                        result = 1;
                        break;
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }

            return result;
        }

        public static void TransUIToSDKSensitivity(ref int nSenstivity)
        {
            try
            {
                // Inverse of TransSDKToUISensitivity: UI 3, 4 and 5 map back to SDK 0, 1 and 2.
                switch (nSenstivity)
                {
                    case 3:
                        nSenstivity = 0;
                        break;
                    case 4:
                        nSenstivity = 1;
                        break;
                    case 5:
                        nSenstivity = 2;
                        break;
                    default:
                        // Same 5-minus-value with floor 1 as the forward mapping, so UI 1 and 2 go
                        // to 4 and 3 and come back unchanged, while UI 0 goes to 5 and returns as
                        // 1.
                        nSenstivity = 5 - nSenstivity;
                        nSenstivity = nSenstivity <= 0 ? 1 : nSenstivity;
                        break;
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }
        #endregion

        public static bool CheckDisplaySubStreamInfo(in SetupViewDevParams objDevParams)
        {
            bool bResult = true;
            try
            {
                // Without device parameters, or when the availability check fails, the answer is
                // true, so only a model that is actually read can make it false.
                if (objDevParams == null || !SetupViewDevParams.IsDevAvailablePsFirstParamFalseIsSendCmd(in objDevParams, true, true, false)) return true;

                DevBaseInfos objDevModel = null;
                // When GetDevBaseInfos returns null the answer is false, the opposite of the
                // missing-parameters case above.
                if (objDevParams.GetDevBaseInfos(ref objDevModel) == null) return false;
                // Models matching IsModel9000To10000 or IsNorvenixC2E give false; every other
                // model keeps the default true.
                if (objDevModel.IsModel9000To10000()) return false;
                if (objDevModel.IsNorvenixC2E()) return false;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }

            return bResult;
        }

        public static string TransToLogContent(int nLogContentType)
        {
            string sResult = "";
            try
            {
                // Codes 0 to 9, 13, 14 and 16 have strings; any other code, such as 10 or 15,
                // returns the empty string.
                switch (nLogContentType)
                {
                    case 0:
                        sResult = LanguageDefines._objLogContent0.ToString();
                        break;
                    case 1:
                        sResult = LanguageDefines._objMotionDetectionNWord.ToString();
                        break;
                    case 2:
                        sResult = LanguageDefines._objSoundDetectionNWord.ToString();
                        break;
                    case 3:
                        sResult = LanguageDefines._objLogContent3.ToString();
                        break;
                    case 4:
                        sResult = LanguageDefines._objLogContent4.ToString();
                        break;
                    case 5:
                        sResult = LanguageDefines._objLogContent5.ToString();
                        break;
                    case 6:
                        sResult = LanguageDefines._objLogContent6.ToString();
                        break;
                    case 7:
                        sResult = LanguageDefines._objLogContent7.ToString();
                        break;
                    case 8:
                        sResult = LanguageDefines._objLogContent8.ToString();
                        break;
                    case 9:
                        sResult = LanguageDefines._objHumanDetectionNWord.ToString();
                        break;
                    case 13:
                        sResult = LanguageDefines._objFaceDetectionNWord.ToString();
                        break;
                    case 14:
                        sResult = LanguageDefines._objCarDetectionNWord.ToString();
                        break;
                    case 16:
                        sResult = LanguageDefines._objPetDetection.ToString();
                        break;
                    default:
                        break;
                }
            }
            catch (Exception Ex)
            {
                ExceptionHelper.ExceptionParser(false, ref Ex);
            }

            return sResult;
        }
        /// <summary>
        /// IsNorvenixX2Model
        /// </summary>
        public static bool IsNorvenixX2Model(in SetupViewDevParams objDevParams)
        {
            bool bResult = false;
            try
            {
                // Unlike CheckDisplaySubStreamInfo and IsCanSendPCAudioAlarmConfig, every failed
                // check here, including missing parameters, answers false.
                if (objDevParams == null || !SetupViewDevParams.IsDevAvailablePsFirstParamFalseIsSendCmd(in objDevParams, true, true, false)) return false;

                DevBaseInfos objDevModel = null;
                if (objDevParams.GetDevBaseInfos(ref objDevModel) == null) return false;

                bResult = objDevModel.IsNorvenixX2();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }

            return bResult;
        }

        public static bool IsCanSendPCAudioAlarmConfig(in SetupViewDevParams objDevParams)
        {
            bool bResult = true;
            try
            {
                // Missing parameters or a failed availability check answer true; only missing
                // model info or an IsNorvenixC2E model answers false.
                if (objDevParams == null || !SetupViewDevParams.IsDevAvailablePsFirstParamFalseIsSendCmd(in objDevParams, true, true, false)) return true;
                DevBaseInfos objDevModel = null;
                if (objDevParams.GetDevBaseInfos(ref objDevModel) == null)
                {
                    return false;
                }
                if (objDevModel.IsNorvenixC2E())
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }


            return bResult;
        }

        public static void TranslateMailErrorResult(ref int nResult, ref string sNotification)
        {
            try
            {
                // Covers 2 to 9 and 64 to 78; for any other code, including 0 and 1, sNotification
                // keeps the caller's value, and nResult is never changed.
                switch (nResult)
                {
                    case 2:
                        sNotification = LanguageDefines._objMailTestResult2.ToString();
                        break;
                    case 3:
                        sNotification = LanguageDefines._objMailTestResult3.ToString();
                        break;
                    case 4:
                        sNotification = LanguageDefines._objMailTestResult4.ToString();
                        break;
                    case 5:
                        sNotification = LanguageDefines._objMailTestResult5.ToString();
                        break;
                    case 6:
                        sNotification = LanguageDefines._objMailTestResult6.ToString();
                        break;
                    case 7:
                        sNotification = LanguageDefines._objMailTestResult7.ToString();
                        break;
                    case 8:
                        sNotification = LanguageDefines._objMailTestResult8.ToString();
                        break;
                    case 9:
                        sNotification = LanguageDefines._objMailTestResult9.ToString();
                        break;
                    case 64:
                        sNotification = LanguageDefines._objMailTestResult64.ToString();
                        break;
                    case 65:
                        sNotification = LanguageDefines._objMailTestResult65.ToString();
                        break;
                    case 66:
                        sNotification = LanguageDefines._objMailTestResult66.ToString();
                        break;
                    case 67:
                        sNotification = LanguageDefines._objMailTestResult67.ToString();
                        break;
                    case 68:
                        sNotification = LanguageDefines._objMailTestResult68.ToString();
                        break;
                    case 69:
                        sNotification = LanguageDefines._objMailTestResult69.ToString();
                        break;
                    case 70:
                        sNotification = LanguageDefines._objMailTestResult70.ToString();
                        break;
                    case 71:
                        sNotification = LanguageDefines._objMailTestResult71.ToString();
                        break;
                    case 72:
                        sNotification = LanguageDefines._objMailTestResult72.ToString();
                        break;
                    case 73:
                        sNotification = LanguageDefines._objMailTestResult73.ToString();
                        break;
                    case 74:
                        sNotification = LanguageDefines._objMailTestResult74.ToString();
                        break;
                    case 75:
                        sNotification = LanguageDefines._objMailTestResult75.ToString();
                        break;
                    case 76:
                        sNotification = LanguageDefines._objMailTestResult76.ToString();
                        break;
                    case 77:
                        sNotification = LanguageDefines._objMailTestResult77.ToString();
                        break;
                    case 78:
                        sNotification = LanguageDefines._objMailTestResult78.ToString();
                        break;
                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }

        }

        /// <summary>
        /// translate Ftp test error
        /// </summary>
        public static void TranslateFtpTestError(ref int nResult, ref string sNotification)
        {
            try
            {
                // Codes -1 to -4 get specific notices; every other value, including 0 and positive
                // codes, gets the generic failure text, so sNotification is overwritten unless the
                // lookup throws.
                switch (nResult)
                {
                    case -1:
                        sNotification = LanguageDefines._objFtpNotice1.ToString();
                        break;
                    case -2:
                        sNotification = LanguageDefines._objFtpNotice2.ToString();
                        break;
                    case -3:
                        sNotification = LanguageDefines._objFtpNotice3.ToString();
                        break;
                    case -4:
                        sNotification = LanguageDefines._objFtpNotice4.ToString();
                        break;
                    default:
                        sNotification = LanguageDefines._objFail.ToString();
                        break;
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// Returns true only when objObject is not null and the device passes the availability
        /// check. Null arguments give false rather than an exception.
        /// </summary>
        /// <summary>
        /// The check for calls that have no view object: only the device parameters are checked.
        /// </summary>
        public static bool CheckViewModule(in SetupViewDevParams objDevParams)
        {
            // Passes the parameters as the view object too, so the object check in the other
            // overload fails only when the parameters themselves are null.
            return CheckViewModule(in objDevParams, objDevParams);
        }

        public static bool CheckViewModule(in SetupViewDevParams objDevParams, object objObject)
        {
            bool bResult = false;

            try
            {
                // A null view object answers false before the device is looked at.
                if (objObject == null) return bResult;
                // This availability check passes false as its first flag, where the other helpers
                // in this class pass true.
                if (objDevParams == null || !SetupViewDevParams.IsDevAvailablePsFirstParamFalseIsSendCmd(in objDevParams, false, true, false)) return bResult;

                // Reached only when both the object and the device checks pass.
                bResult = true;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }

            return bResult;
        }

        /// <summary>
        /// convert
        /// </summary>
        public static int SliderTranslateToAlarmRecordTime(int nValue)
        {
            int nResult = 0;
            try
            {
                // Slider steps 0 to 5 give 10 to 60 in tens and steps 6 to 9 give 120 to 300 in
                // sixties, e.g. step 7 gives 180; any other position returns 0.
                switch (nValue)
                {
                    case 0:
                        nResult = 10;
                        break;
                    case 1:
                        nResult = 20;
                        break;
                    case 2:
                        nResult = 30;
                        break;
                    case 3:
                        nResult = 40;
                        break;
                    case 4:
                        nResult = 50;
                        break;
                    case 5:
                        nResult = 60;
                        break;
                    case 6:
                        nResult = 120;
                        break;
                    case 7:
                        nResult = 180;
                        break;
                    case 8:
                        nResult = 240;
                        break;
                    case 9:
                        nResult = 300;
                        break;
                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }

            return nResult;
        }

        public static int AlarmRecordTimeTranslateToSlider(int nValue)
        {
            int nResult = 0;
            try
            {
                // Exact inverse of SliderTranslateToAlarmRecordTime for the ten listed times; any
                // other time, e.g. 45 or 90, lands on slider position 0, the same as 10.
                switch (nValue)
                {
                    case 10:
                        nResult = 0;
                        break;
                    case 20:
                        nResult = 1;
                        break;
                    case 30:
                        nResult = 2;
                        break;
                    case 40:
                        nResult = 3;
                        break;
                    case 50:
                        nResult = 4;
                        break;
                    case 60:
                        nResult = 5;
                        break;
                    case 120:
                        nResult = 6;
                        break;
                    case 180:
                        nResult = 7;
                        break;
                    case 240:
                        nResult = 8;
                        break;
                    case 300:
                        nResult = 9;
                        break;
                    default:
                        break;
                }

            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }

            return nResult;
        }
    }
}
