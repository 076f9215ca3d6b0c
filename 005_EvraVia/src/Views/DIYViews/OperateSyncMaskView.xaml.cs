/*
 * Shows and hides overlay masks on this control: a wait mask while an operation runs, then a
 * success or failure mask after a save. Each visibility change is queued with BeginInvoke at
 * Background priority on UIForDispatchItem's dispatcher, so callers can use any thread and do not
 * wait for the change. Delayed removals run on thread-pool tasks that sleep first. A typical
 * sequence is SetWaitAWhileMask, then RemoveWaitAWhileMask with the save result, after which the
 * result mask hides itself after two seconds.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

using System.Windows.Threading;
using System.Timers;
using System.Threading;

using CynoNia.Defines;

using CynoNia.Model.Wins;
using WinForms = System.Windows.Forms;
using System.Diagnostics.CodeAnalysis;

using EvraVia.Model.AIDetect;
using System.Runtime.Remoting.Messaging;
using CyvaRia.StreamPlayer;
using static System.Net.WebRequestMethods;
using CynoNia.Model.TaskDispatcher;
using EvraVia.Views.VideoListFormat;
using EvraVia.ViewsModule;

namespace EvraVia.Views.DIYViews
{
    /// <summary>
    /// OperateSyncMaskView.xaml 的交互逻辑
    /// </summary>
    public partial class OperateSyncMaskView : UserControl
    {
        /// <summary>
        ///构造函数
        /// </summary>
        public OperateSyncMaskView()
        {
            try
            {
                InitializeComponent();
                InitView();
            }
            catch (Exception objException)
            {
                ExceptionHelper.ExceptionParser(false, ref objException, true);
            } 
        }

        /// <summary>
        /// 初始化界面
        /// </summary>
        private void InitView()
        {
            
           
        }

         
        /// <summary>
        /// 去除等待遮罩界面
        /// </summary>
        /// <param name="bIsSave">是否是保存操作</param>
        /// <param name="nResult">操作的结果，0-成功，-1失败，其他直接忽略</param>
        private void RemoveWaitAWhileMaskUI(bool bIsSave,int nResult)
        {
            try
            {
                // Queued rather than invoked, so the timed pool tasks can call this without
                // blocking on the UI thread.
                this.UIForDispatchItem.Dispatcher.BeginInvoke(
                    new Action(() =>
                    {

                        try
                        {
                            DialogHelper.RefreshUIVisibility(
                                this.WaitAWhileMaskGrid,
                                false,
                                false,
                                0.4d);

                            

                            // Calls that are not saves only drop the wait mask; no result mask is
                            // shown.
                            if (!bIsSave)
                            {
                                return;
                            }

                            // Any non-zero result, including values other than -1, shows FailMask.
                            if (nResult == 0)
                            {
                                DialogHelper.RefreshUIVisibility(
                                    this.SuccessMask,
                                    true,
                                    false,
                                    0.4d);
                            }
                            else
                            {
                                DialogHelper.RefreshUIVisibility(
                                    this.FailMask,
                                    true,
                                    false,
                                    0.4d);
                            }

                            // Starts the default 2000 ms timer that hides both result masks.
                            AutoRemoveSaveMask();
                         }
                        catch (Exception objdException)
                        {
                            ExceptionHelper.ExceptionParser(false, ref objdException, true);
                        }
                       

                    })
                    , System.Windows.Threading.DispatcherPriority.Background);


            }
            catch (Exception objException)
            {
                ExceptionHelper.ExceptionParser(false, ref objException, true);
            }
        }

        /// <summary>
        /// 去除等待遮罩 
        /// </summary>
        /// <param name="bIsSave">是否是保存操作，true-是</param>
        /// <param name="nResult">操作的结果，0-成功，-1失败，其他直接忽略</param>
        /// <param name="nRemoveWaitAWhileTime">去除遮罩的时间，0则表示立即调用</param>
        public void RemoveWaitAWhileMask(bool bIsSave, int nResult, int nRemoveWaitAWhileTime=0)
        {
            try
            {
                

                // Zero queues the removal at once; for example, 500 first sleeps half a second on
                // a pool thread.
                if (nRemoveWaitAWhileTime == 0)
                { 
                    RemoveWaitAWhileMaskUI(bIsSave, nResult);
                    return;
                }

                // The task body lies outside this try block, so an exception inside it, such as
                // Thread.Sleep rejecting a negative delay other than -1, does not reach
                // ExceptionHelper.
                Task.Factory.StartNew(() =>
                {

                    Thread.Sleep(nRemoveWaitAWhileTime);

                    RemoveWaitAWhileMaskUI(bIsSave, nResult);

                });
            }
            catch (Exception objException)
            {
                ExceptionHelper.ExceptionParser(false, ref objException, true);
            }

        }

        /// <summary>
         /// 自动去除遮罩
        /// </summary>
        public void AutoRemoveSaveMask(int nRemoveTime=2000)
        {
            try
            {
                // Hides both SuccessMask and FailMask whichever one is showing, so a result mask
                // shown again within the delay is hidden by the earlier timer.
                Task.Factory.StartNew(() =>
                {

                    Thread.Sleep(nRemoveTime);

                    this.UIForDispatchItem.Dispatcher.BeginInvoke(
                        new Action(() =>
                        {
                            DialogHelper.RefreshUIVisibility(
                                this.SuccessMask,
                                false,
                                false,
                                0.4d);

                            DialogHelper.RefreshUIVisibility(
                                this.FailMask,
                                false,
                                false,
                                0.4d);
                        })
                        , System.Windows.Threading.DispatcherPriority.Background);

                });

            }
            catch (Exception objException)
            {
                ExceptionHelper.ExceptionParser(false, ref objException, true);
            }
        }

        /// <summary>
        /// 设置等待遮罩界面
        /// </summary>
        private void SetWaitAWhileMaskUI()
        {
            try
            {
                // Checked before queueing; the queued lambda then uses the grid with no further
                // check.
                if (this.WaitAWhileMaskGrid == null)
                {
                    return;
                }

                this.UIForDispatchItem.Dispatcher.BeginInvoke(
                    new Action(() =>
                    {
                        DialogHelper.RefreshUIVisibility(
                            this.WaitAWhileMaskGrid,
                            true,
                            false,
                            0.4d);
                    })
                    , System.Windows.Threading.DispatcherPriority.Background);

            }
            catch (Exception objException)
            {
                ExceptionHelper.ExceptionParser(false, ref objException, true);
            }
        }


        /// <summary>
        /// 设置等待遮罩
        /// </summary>
        /// <param name="nRemoveTime">去除的时间，小于等于1000则不自动去除</param>
        public void SetWaitAWhileMask(int nRemoveTime=0)
        {
            try
            {
                //显示等待遮罩界面
                SetWaitAWhileMaskUI();


                // Example: 0 or 1000 keeps the mask until RemoveWaitAWhileMask is called; 3000
                // hides it after three seconds with bIsSave false, so no result mask follows.
                if (nRemoveTime <= 1000)
                {
                    return;
                }
                Task.Factory.StartNew(() =>
                {
                    Thread.Sleep(nRemoveTime);

                    //隐藏等待遮罩界面
                    RemoveWaitAWhileMaskUI(false, 0);

                });
            }
            catch (Exception objException)
            {
                ExceptionHelper.ExceptionParser(false, ref objException, true);
            }
        }
    }
}
