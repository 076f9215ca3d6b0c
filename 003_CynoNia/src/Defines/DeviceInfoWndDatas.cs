/*
 * Holds the state a device info window shares with its two BackgroundWorkers and gives those
 * workers one place to ask whether to stop. StopAllWorks raises the quit flag and requests
 * cancellation. Worker loops poll IsNeedQuitWorkerTask, which reports quit on a null object, a
 * pending cancel, the flag or any exception.
 */
using CynoNia.Model.Wins;
using CynoNia.SDK;
using System;
using System.Windows;
using System.ComponentModel;

namespace CynoNia.Defines
{
    public class DeviceInfoWndDatas
    {
        public bool _bIsNeedWorkerThreadQuit = false;
        public bool _bHasGetNewDevUI = false;
        public bool _bIsInitBaseUIInfos = false;

        public string _sThumbnailFullName;
        public string _sCameraPath;
        public Point _targetPoint;

        public ALVOVIA_EVENT _objDeviceEvent;
        public BackgroundWorker _objDevEventWorker; /* Check Offline All The Time after Login */
        public BackgroundWorker _objCloudNDeviceInfosWorker;
        public DateTime _objNextSnapBKImageTime = DateTime.Now;

        /// <summary>
        /// Only a null reference counts as empty; the field contents are not checked.
        /// </summary>
        public static bool IsEmpty(in DeviceInfoWndDatas objDeviceInfoWndDatas)
        {
            try
            {
                if(null == objDeviceInfoWndDatas)
                {
                    return true;
                }
                return false;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, in ex, true);
            }
            
            return true;
        }

        public void StopAllWorks()
        {
            try
            {
                // The flag is set before the cancel calls, so it takes effect even if a
                // CancelAsync call throws.
                _bIsNeedWorkerThreadQuit = true;
                _objDevEventWorker?.CancelAsync();
                _objCloudNDeviceInfosWorker?.CancelAsync();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, in ex, true);
            }
        }

        public static bool IsNeedQuitWorkerTask(in DeviceInfoWndDatas objDeviceInfoWndDatas)
        {
            try
            {
                if (null == objDeviceInfoWndDatas)
                {
                    return true;
                }
                
                // IsCancellationPending also returns true while either worker is still null, so a
                // task polling this quits until both workers are assigned.
                if (true == objDeviceInfoWndDatas.IsCancellationPending())
                {
                    return true;
                }

                if (true == objDeviceInfoWndDatas._bIsNeedWorkerThreadQuit)
                {
                    return true;
                }
                
                return false;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, in ex, true);
            }
            
            // An exception makes the worker stop rather than keep running.
            return true;
        }

        public bool IsCancellationPending()
        {
            try
            {
                // Both workers are checked, so a cancel requested on either one also stops tasks
                // tied to the other.
                if( null == _objDevEventWorker 
                    || null == _objCloudNDeviceInfosWorker
                    || true == _objDevEventWorker.CancellationPending
                    || true == _objCloudNDeviceInfosWorker.CancellationPending
                    )
                {
                    return true;
                }
                return false;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, in ex, true);
            }
            return true;
        }
    }
}
