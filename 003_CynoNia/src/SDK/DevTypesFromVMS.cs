/*
 * Stores the five type codes that classify a device and offers static get and set methods that
 * accept a possibly null instance. Getters return a fixed default for a null instance or a caught
 * exception, and setters do nothing on null. The in modifier only stops the method from
 * reassigning the caller's reference, so the setters still change the shared object. A fresh
 * instance returns each enum's zero value, which need not match these defaults.
 */
using System;
using VMSDatabase.Model.Database;
using CynoNia.Defines;
using static CynoNia.Defines.SDKDefines;
using CynoNia.Defines.DeviceDefines;
using System.Windows;
using static CynoNia.Defines.CommonLibMainDefines;


namespace CynoNia.SDK
{
    public class DevTypesFromVMS
    {
        /// <summary>
        /// The properties are public, so callers can also set them directly and skip the null
        /// checks in the static methods.
        /// </summary>
        public DevSDKType _nDevSDKType { get; set; }
        public VMSDevType _nVMSDevType { get; set; }
        public SDKDefinedDevType _nSDKDefinedDevType { get; set; }
        public DevBrandType _nDevBrandType { get; set; }
        public DevKitType _nDevKitType { get; set; }

        public static VMSDevType GetVMSDevType(in DevTypesFromVMS objDevTypesFromVMS)
        {
            try
            {
                // A null instance reads as VMS_DEV_IPC, the same value the catch path returns.
                if (objDevTypesFromVMS == null)
                {
                    return VMSDevType.VMS_DEV_IPC;
                }
                // Returns the stored value as it is, with no check that it is a defined enum
                // member.
                return objDevTypesFromVMS._nVMSDevType;
            }
            catch (Exception ex)
            {
                Model.Wins.ExceptionHelper.ExceptionParser(false, in ex, true);
            }
            return VMSDevType.VMS_DEV_IPC;
        }
        public static void SetVMSDevType(in DevTypesFromVMS objDevTypesFromVMS, VMSDevType nVMSDevType)
        {
            try
            {
                // A set on a null instance is skipped silently, so a later get on that same null
                // still returns the default.
                if (objDevTypesFromVMS == null)
                {
                    return;
                }
                objDevTypesFromVMS._nVMSDevType = nVMSDevType;
            }
            catch (Exception ex)
            {
                Model.Wins.ExceptionHelper.ExceptionParser(false, in ex, true);
            }
        }
        /// <summary>
        /// A null object and a caught exception both give ALVOVIA_DEV_JALVIREX_IPC.
        /// </summary>
        public static SDKDefinedDevType GetSDKDefinedDevType(in DevTypesFromVMS objDevTypesFromVMS)
        {
            try
            {
                if (objDevTypesFromVMS == null)
                {
                    return SDKDefinedDevType.ALVOVIA_DEV_JALVIREX_IPC;
                }
                return objDevTypesFromVMS._nSDKDefinedDevType;
            }
            catch (Exception ex)
            {
                Model.Wins.ExceptionHelper.ExceptionParser(false, in ex, true);
            }
            return SDKDefinedDevType.ALVOVIA_DEV_JALVIREX_IPC;
        }

        public static void SetSDKDefinedDevType(in DevTypesFromVMS objDevTypesFromVMS, SDKDefinedDevType nSDKDefinedDevType)
        {
            try
            {
                if (objDevTypesFromVMS == null)
                {
                    return;
                }
                // Like SetVMSDevType, the value lands on the caller's object and every holder of
                // that reference sees it.
                objDevTypesFromVMS._nSDKDefinedDevType = nSDKDefinedDevType;
            }
            catch (Exception ex)
            {
                Model.Wins.ExceptionHelper.ExceptionParser(false, in ex, true);
            }
        }
        public static DevBrandType GetDevBrandType(in DevTypesFromVMS objDevTypesFromVMS)
        {
            try
            {
                if (objDevTypesFromVMS == null)
                {
                    // For example, GetDevBrandType(null) returns DefaultEmpty, while a fresh
                    // instance returns the enum's zero value.
                    return DevBrandType.DefaultEmpty;
                }
                return objDevTypesFromVMS._nDevBrandType;
            }
            catch (Exception ex)
            {
                Model.Wins.ExceptionHelper.ExceptionParser(false, in ex, true);
            }
            return DevBrandType.DefaultEmpty;
        }

        public static void SetDevBrandType(in DevTypesFromVMS objDevTypesFromVMS, DevBrandType nDevBrandType)
        {
            try
            {
                // Null is skipped; otherwise the new brand replaces the old one on the shared
                // object.
                if (objDevTypesFromVMS == null)
                {
                    return;
                }
                objDevTypesFromVMS._nDevBrandType = nDevBrandType;
            }
            catch (Exception ex)
            {
                Model.Wins.ExceptionHelper.ExceptionParser(false, in ex, true);
            }
        }
        public static DevKitType GetDevKitType(in DevTypesFromVMS objDevTypesFromVMS)
        {
            try
            {
                if (objDevTypesFromVMS == null)
                {
                    // Null reads as KIT_NULL, both here and on the catch path.
                    return DevKitType.KIT_NULL;
                }
                return objDevTypesFromVMS._nDevKitType;
            }
            catch (Exception ex)
            {
                Model.Wins.ExceptionHelper.ExceptionParser(false, in ex, true);
            }
            return DevKitType.KIT_NULL;
        }

        public static void SetDevKitType(in DevTypesFromVMS objDevTypesFromVMS, DevKitType nDevKitType)
        {
            try
            {
                // Null is skipped, so the call has no effect and the caller gets no error.
                if (objDevTypesFromVMS == null)
                {
                    return;
                }
                objDevTypesFromVMS._nDevKitType = nDevKitType;
            }
            catch (Exception ex)
            {
                Model.Wins.ExceptionHelper.ExceptionParser(false, in ex, true);
            }
        }
        /// <summary>
        /// A null object and a caught exception both give JalvirexDev.
        /// </summary>
        public static DevSDKType GetDevSDKType(in DevTypesFromVMS objDevTypesFromVMS)
        {
            try
            {
                if (objDevTypesFromVMS == null)
                {
                    return DevSDKType.JalvirexDev;
                }
                return objDevTypesFromVMS._nDevSDKType;
            }
            catch (Exception ex)
            {
                Model.Wins.ExceptionHelper.ExceptionParser(false, in ex, true);
            }
            return DevSDKType.JalvirexDev;
        }

        public static void SetDevSDKType(in DevTypesFromVMS objDevTypesFromVMS, DevSDKType nDevSDKType)
        {
            try
            {
                // Like the other setters, null is skipped without any signal to the caller.
                if (objDevTypesFromVMS == null)
                {
                    return;
                }
                objDevTypesFromVMS._nDevSDKType = nDevSDKType;
            }
            catch (Exception ex)
            {
                Model.Wins.ExceptionHelper.ExceptionParser(false, in ex, true);
            }
        }
    }
}
