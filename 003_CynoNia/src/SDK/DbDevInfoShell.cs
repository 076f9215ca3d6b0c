/*
 * Wraps one DevInfoInDb reference so that its LocalAbilities value can be set and queried per
 * LocalAbilityType through IVYDevDefinesHelper, and so that its data can be copied into a
 * DevBaseInfos. SetDevInfoInDb must run first. Until then the field is null, and every other
 * method hits a null reference. That exception is caught and passed to
 * ExceptionHelper.ExceptionParser, so nothing changes and GetLocalAbility returns false.
 */
using CynoNia.Model.Wins;
using System;
using VMSDatabase.Model.Database;

namespace CynoNia.SDK
{
    /// <summary>
    /// 长连接设备数据库参数壳
    /// </summary>
    public class DbDevInfoShell
    {
        /// <summary>
        /// 设备数据库类
        /// </summary>
        public DevInfoInDb _objDevInfoInDb;

        /// <summary>
        /// 设置设备数据库参数
        /// </summary>
        /// <param name="objDevInfoInDb"></param>
        public void SetDevInfoInDb(DevInfoInDb objDevInfoInDb)
        {
            try
            {
                // Stores the caller's instance itself, not a copy, so changes made later through
                // SetLocalAbilities show up in the caller's object.
                _objDevInfoInDb = objDevInfoInDb;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ex);
            }
        }

        /// <summary>
        /// 设置本地能力集
        /// </summary>
        /// <param name="objLocalAbilityType"></param>
        /// <param name="bIsEnable"></param>
        public void SetLocalAbilities(LocalAbilityType objLocalAbilityType, bool bIsEnable)
        {
            try
            {
                // The value is read into a local, changed by the helper through ref, and written
                // back on the next line; without the write-back the change would be lost.
                uint nLocalAbilities = _objDevInfoInDb.LocalAbilities;
                Model.Device.IVYDevDefinesHelper.SetDevLocalRecordAbilities(objLocalAbilityType, bIsEnable, ref nLocalAbilities);
                _objDevInfoInDb.LocalAbilities = nLocalAbilities;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ex);
            }
        }

        /// <summary>
        /// 获取本地能力集
        /// </summary>
        /// <param name="objLocalAbilityType"></param>
        /// <returns></returns>
        public bool GetLocalAbility(LocalAbilityType objLocalAbilityType)
        {
            try
            {
                // The helper gets the current LocalAbilities value and the requested type; a
                // caught exception gives false, the same as a disabled ability.
                return Model.Device.IVYDevDefinesHelper.GetLocalAbility(_objDevInfoInDb.LocalAbilities, objLocalAbilityType);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ex);
            }
            return false;
        }

        /// <summary>
        /// 拷贝所有设备信息
        /// </summary>
        /// <param name="objDevBaseInfo"></param>
        public void CopyDatas(ref DevBaseInfos objDevBaseInfo)
        {
            try
            {
                // The destination field is passed by ref, so CopyDatas can write into it or put a
                // new instance there; a null objDevBaseInfo throws here and is caught.
                _objDevInfoInDb.CopyDatas(ref objDevBaseInfo._objInfoInDb, true, false, false);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ex);
            }
        }
    }
}
