/*
 * A bindable row model for a channel's pairing state. The Channel, Mac and IsAdded setters store
 * the value in a private backing property and raise OnPropertyChanged with the property name, so
 * bound views refresh. objChildNodeInfos holds node data without raising any notification.
 * Exceptions thrown in the setters are logged instead of propagated.
 */
using System;
using CynoNia.Defines.DeviceDefines;
using CynoNia.Model.Wins;
using CynoNia.MVVM;

namespace EvraVia.Views.DeviceSetup.NVRSetupViews.DevManagerChildViews
{
    /// <summary>
    /// 通道配对状态
    /// </summary>
    public class NVRChanPairStatus : IVYBaseMvvmModule
    {
        /// <summary>
        /// 子节点信息
        /// </summary>
        public NorvenixNVRChildNode objChildNodeInfos { get; set; }

        /// <summary>
        /// 通道号（1~n）
        /// </summary>
        private int nChannel { get; set; }
        public int Channel
        {
            get { return nChannel; }
            set
            {
                try
                {
                    nChannel = value;
                    // The notification name is a literal and must match the property name exactly,
                    // or bound controls will not refresh.
                    this.OnPropertyChanged("Channel");
                }
                catch (Exception exception)
                {
                    //写日志
                    ExceptionHelper.ExceptionParser(false, ref exception, true);
                }
            }
        }

        /// <summary>
        /// Mac
        /// </summary>
        private string sMac { get; set; }
        public string Mac
        {
            get { return sMac; }
            set
            {
                try
                {
                    sMac = value;
                    this.OnPropertyChanged("Mac");
                }
                catch (Exception exception)
                {
                    //写日志
                    ExceptionHelper.ExceptionParser(false, ref exception, true);
                }
            }
        }

        /// <summary>
        /// 配对状态
        /// </summary>
        private bool bIsAdded { get; set; }
        public bool IsAdded
        {
            get { return bIsAdded; }
            set
            {
                try
                {
                    // The notification is raised on every assignment, even when the new value
                    // equals the old one.
                    bIsAdded = value;
                    this.OnPropertyChanged("IsAdded");
                }
                catch (Exception exception)
                {
                    //写日志
                    ExceptionHelper.ExceptionParser(false, ref exception, true);
                }
            }
        }
    }
}
