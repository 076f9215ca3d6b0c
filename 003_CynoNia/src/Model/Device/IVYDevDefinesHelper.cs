/*
 * Normalizes device product names and reads or writes single-bit local ability flags packed into a
 * uint mask, with one helper classifying numeric device type codes. The mask methods share one
 * layout: bit 0 is schedule recording, bit 1 is alarm recording and bit 2 is alarm snapshot.
 * GetLocalAbility reads a bit and SetDevLocalRecordAbilities rewrites the caller's mask in place
 * through its ref parameter. Each method routes exceptions to ExceptionHelper.ExceptionParser
 * instead of throwing.
 */
using CynoNia.Model.Wins;
using CynoNia.SDK;
using System;

namespace CynoNia.Model.Device
{
    public class IVYDevDefinesHelper
    {
        /// <summary>
        /// Removes every space, forward slash, NUL character and backslash from the name, so "IPC
        /// 2/4" becomes "IPC24"; all other characters are kept.
        /// </summary>
        public static void GetProductNameForVMSUsageBeyondCloud(string sProductName, out string sProductNameForVMSSelfUseage)
        {
            sProductNameForVMSSelfUseage = string.Empty;

            try
            {
                // The input is copied before the Contains checks, so a null name makes the out
                // value null and the resulting exception goes to the handler.
                sProductNameForVMSSelfUseage = sProductName;
                if (sProductNameForVMSSelfUseage.Contains(" "))
                {
                    sProductNameForVMSSelfUseage = sProductNameForVMSSelfUseage.Replace(" ", "");
                }

                if (sProductNameForVMSSelfUseage.Contains("/"))
                {
                    sProductNameForVMSSelfUseage = sProductNameForVMSSelfUseage.Replace("/", "");
                }

                if (sProductNameForVMSSelfUseage.Contains("\0"))
                {
                    sProductNameForVMSSelfUseage = sProductNameForVMSSelfUseage.Replace("\0", "");
                }

                if (sProductNameForVMSSelfUseage.Contains("\\"))
                {
                    sProductNameForVMSSelfUseage = sProductNameForVMSSelfUseage.Replace("\\", "");
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, in ex, true);
            }
        }

        public static bool IsDevTypeNVR(uint nDevType)
        {
            try
            {
                // Only the codes 2, 3 and 1001 count as true; every other code falls through to
                // false.
                switch (nDevType)
                {
                    case 2u:
                    case 1001u:
                    case 3u:
                        return true;
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, in ex, true);
            }
            return false;
        }

        public static bool GetLocalAbility(uint LocalAbilities, LocalAbilityType objLocalAbilityType)
        {
            // Starts true, so the method returns true if an exception occurs before the assignment
            // below.
            bool bIsSupported = true;
            try
            {
                uint nAbility = LocalAbilities;
                // For a value not listed here the whole mask is tested unshifted, so the result is
                // true if any bit is set.
                switch (objLocalAbilityType)
                {
                    case LocalAbilityType.ScheduleRecordAbility:
                        nAbility = nAbility & (0x01 << 0);
                        break;
                    case LocalAbilityType.AlarmRecordAbility:
                        // With LocalAbilities = 5 (binary 101), this gives (5 >> 1) & 1 = 0, so
                        // alarm recording reports false, while alarm snapshot gives (5 >> 2) & 1 =
                        // 1, true.
                        nAbility = (nAbility >> 1) & 0x01;
                        break;
                    case LocalAbilityType.AlarmSnapShotAbility:
                        nAbility = (nAbility >> 2) & 0x01;
                        break;
                }
                bIsSupported = (nAbility != 0);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, in ex, true);
            }

            return bIsSupported;
        }

        public static void SetDevLocalRecordAbilities(LocalAbilityType objLocalAbilityType, bool bIsEnable, ref uint LocalAbilities)
        {
            try
            {
                uint nLocalAbilityTestFlag = 0;
                uint nAbility = LocalAbilities;
                switch (objLocalAbilityType)
                {
                    case LocalAbilityType.ScheduleRecordAbility:
                        nLocalAbilityTestFlag = (0x01 << 0);
                        nAbility = nAbility;
                        break;
                    case LocalAbilityType.AlarmRecordAbility:
                        nLocalAbilityTestFlag = (0x01 << 1);
                        nAbility >>= 1;
                        break;
                    case LocalAbilityType.AlarmSnapShotAbility:
                        nLocalAbilityTestFlag = (0x01 << 2);
                        nAbility >>= 2;
                        break;
                }
                // nAbility now holds the current state of the chosen bit; for an unlisted type the
                // flag stays 0, so the mask is left unchanged.
                nAbility &= 0x01;
                // The flag is added or subtracted only when the bit must change, so no carry or
                // borrow reaches other bits; enabling alarm recording on 5 gives 5 + 2 = 7.
                if (nAbility == 1)
                {
                    if (!bIsEnable)
                    {
                        LocalAbilities = LocalAbilities - nLocalAbilityTestFlag;
                    }
                }
                else
                {
                    if (bIsEnable)
                    {
                        LocalAbilities = LocalAbilities + nLocalAbilityTestFlag;
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, in ex, true);
            }
        }
    }
}
