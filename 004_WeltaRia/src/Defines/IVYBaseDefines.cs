/*
 * Holds shared constants and a length-only check on IVY001 values. A value passes when its length
 * fits either of two length rules, and its characters are never inspected. The file also defines a
 * 2000 read limit and the string codes for the publish states.
 */
using CynoNia.Model.Wins;
using System;

namespace WeltaRia.Defines
{
    /// <summary>
    /// IVY基本参数定义类
    /// </summary>
    public class IVYBaseDefines
    {
        /// <summary>
        /// 校验IVY001数据是否合法
        /// </summary>
        /// <param name="sValue"></param>
        /// <returns></returns>
        public static Boolean IsDevicePublishValidValue(String sValue) //是否为合法的IVY001数据
        {
            try
            {
                // Taken together the two rules accept lengths 12, 15 to 22, 24 and 32. For
                // example, a 21-character value passes through the second rule, while a
                // 14-character value fails both and returns false.
                return IsValidType1Value(sValue) || IsValidType2Value(sValue);
            }
            catch(Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return false;
        }

        /// <summary>
        /// 校验第一种形式的SN是否合法
        /// </summary>
        /// <param name="sValue"></param>
        /// <returns></returns>
        private static Boolean IsValidType1Value(String sValue) //是否为合法的IVY001第一种形式
        {
            try
            {
                // With a null value, sValue?.Length yields a null int?, so every comparison is
                // false and the method returns false without throwing. Lengths 19 and 20 also
                // satisfy the second rule.
                return 12 == sValue?.Length || (sValue?.Length >= 15 && sValue?.Length <= 20) || 32 == sValue?.Length;
            }
            catch(Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return false;
        }

        /// <summary>
        /// 校验第二种形式的SN是否合法
        /// </summary>
        /// <param name="sValue"></param>
        /// <returns></returns>
        private static Boolean IsValidType2Value(String sValue) //是否为合法的IVY001第二种形式
        {
            try
            {
                // Accepts 24 or 19 to 22. The 19 to 22 range overlaps the first rule at 19 and 20.
                return 24 == sValue?.Length || (sValue?.Length >= 19 && sValue?.Length <= 22);
            }
            catch(Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return false;
        }
    }

    /// <summary>
    /// IVY数据库访问定义类
    /// </summary>
    public class WeltaRiaDefines
    {
        /// <summary>
        /// Shared upper bound of 2000 records for a single read.
        /// </summary>
        public const int _nOnceReadMaxNums = 2000; //一次获取的最大记录数
    }

    /// <summary>
    /// IVYSN发布开启解锁状态
    /// 状态流转为Init-Locked-Release-Unlocked-Init...，也即循环流转
    /// </summary>
    public class IVYSNPublishState //客户端发布时状态设置
    {
        /// <summary>
        /// The states are stored as the strings "0" to "4", so any comparison must use these exact
        /// strings. The cycle order given in the summary (Init, Locked, Release, Unlocked) is not
        /// numeric order, and _sSuccess "1" is not part of that cycle.
        /// </summary>
        public const String _sInit = "0"; //初始化状态
        public const String _sSuccess = "1"; //已发布成功
        public const String _sLocked = "2"; //请求发布设备已加锁状态，防止其他请求再次申请发布
        public const String _sRelease = "3"; //服务器已发布设备信息到文件 
        public const String _sUnlocked = "4"; //客户端已发布设备信息到IPCTEST 
    }
}
