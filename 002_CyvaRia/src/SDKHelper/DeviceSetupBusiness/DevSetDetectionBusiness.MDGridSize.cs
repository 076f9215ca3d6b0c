/*
 * Copies the motion-detection grid size that a device reports in a dynamic response into an area
 * style object. Only the INVR SDK type is parsed. Rows and columns each come from a short field
 * name first, with a long name as fallback, and any conversion error is passed to the exception
 * helper.
 */
using System;
using System.Collections.Concurrent;
using CynoNia.Defines.DeviceDefines;
using VMSDatabase.Model;
using CynoNia.Model.Wins;
using CynoNia.SDK;

namespace CyvaRia.SDKHelper.DeviceSetupBusiness
{
    public partial class DevSetDetectionBusiness
    {
        /// <summary>
        /// Only the style's row and column fields are written, and each stays unchanged when
        /// neither of its response fields is present.
        /// </summary>
        private static void AnalysisMDAreaToMDStyleEx(DevSDKType nDevSDKType,
                ref dynamic objDynamicResponse,
                ref DevDetectAreaStyle objDevDetectAreaStyle)
        {
            try
            {
                switch (nDevSDKType)
                {
                    // INONE, like any type without a case here, leaves the style untouched.
                    case DevSDKType.INONE:
                    {
                    }
                        break;
                    case DevSDKType.INVR:
                    {
                        // rowNum wins over rowNumber when both exist. Going through ToString lets
                        // numeric or string fields convert, e.g. "16" becomes 16.
                        if (objDynamicResponse.rowNum != null)
                        {
                            objDevDetectAreaStyle._nMotionDetectRowNum = (int)Convert.ToInt32(objDynamicResponse.rowNum.ToString());
                        }
                        else
                        {
                            if(objDynamicResponse.rowNumber != null)
                            {
                                objDevDetectAreaStyle._nMotionDetectRowNum =  (int)Convert.ToInt32(objDynamicResponse.rowNumber.ToString());
                            }
                        }

                        if (objDynamicResponse.colNum != null)
                        {
                            objDevDetectAreaStyle._nMotionDetectColumnNum =  (int)Convert.ToInt32(objDynamicResponse.colNum.ToString());
                        }
                        else
                        {
                            if (objDynamicResponse.colNumber != null)
                            {
                                objDevDetectAreaStyle._nMotionDetectColumnNum = (int)Convert.ToInt32(objDynamicResponse.colNumber.ToString());
                            }
                        }
                    }
                        break;
                    
                }
            }
            catch(Exception ex)
            {
                // A non-numeric value makes Convert.ToInt32 throw, and the exception is caught
                // here. A row count set before a failing column conversion stays set.
                ExceptionHelper.ExceptionParser(false, ref ex, true);
            }
        }
    }
}
