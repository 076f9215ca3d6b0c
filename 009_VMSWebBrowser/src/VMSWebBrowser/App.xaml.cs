using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows;
using CynoNia.Model.Log;
using CynoNia.Model.Wins;
using CyvaRia.Protocol.Translate;
using VMSClient.VMSTasks;
using VMSWebBrowser.Model.Wins;
using LocalConfigHelper = VMSWebBrowser.Model.Wins.LocalConfigHelper;
using VMSWebBrowser.SDK;

namespace VMSWebBrowser
{
    /// <summary>
    /// Start of the web child process: reads the parent's startup parameters, opens the pipe
    /// through VMSCmdTasks and keeps a hidden MainWindow that GotoUrl shows. The process ends
    /// when the parent goes.
    /// </summary>
    public partial class App : Application
    {
        #region Fields

        // 父进程启动参数建立的管道任务
        private VMSCmdTasks _objVMSCmdTasks;

        #endregion

        #region Startup

        private void OnAppStartup(object sender, StartupEventArgs e)
        {
            try
            {
                // 本地配置的日志过滤
                IVYWebAppCaller.IniteSdk((LogWriteFilter)LocalConfigHelper._ShowDebugLog);

                // The browser emulation value must be set before the WebBrowser control is created.
                new IEKernelHelper().DraftIEEdition(false);

                // Created hidden; GotoUrl shows it.
                MainWindow = new MainWindow();

                string[] szArgs = e.Args;
                IVYTranslateProtocol.ReadFromParentProc(ref szArgs, out string sLanguageTypeFromVMS, out List<string> listChildProcessParams);

                LogHelper.WriteLog("VMSCmdTasks");
                _objVMSCmdTasks = new VMSCmdTasks(ref listChildProcessParams);

                Thread objExitWatchThread = new Thread(WatchExitedTask)
                {
                    IsBackground = true,
                };
                objExitWatchThread.Start();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        /// <summary>
        /// Polls the pipe tasks as 006's Program.Main does; bad startup values or a closed pipe end
        /// the process.
        /// </summary>
        private void WatchExitedTask()
        {
            try
            {
                LogHelper.WriteLog("GetIsExitedTask");
                while (false == _objVMSCmdTasks.GetIsExitedTask())
                {
                    Thread.Sleep(1000);
                }

                LogHelper.WriteLog("Exit Process");
                Dispatcher.BeginInvoke(new Action(() => Shutdown()));
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
        }

        #endregion
    }
}
