/*
 * Runs the child process: reads the launch arguments passed by the parent into a parameter list,
 * builds the task set from that list, then polls until the set reports that it has exited. Any
 * exception goes to the shared exception parser.
 */
using System;
using System.Collections.Generic;

namespace VMSClient {
  class Program {
    static void Main(string[] args){
      try{
        string sLanguageTypeFromVMS;
        List<string> childProcessParams;
        CyvaRia.Protocol.Translate.IVYTranslateProtocol.ReadFromParentProc(ref args, out sLanguageTypeFromVMS, out childProcessParams);

        CynoNia.Model.Log.LogHelper.WriteLog("VMSCmdTasks");
        VMSTasks.VMSCmdTasks objVMSCmdTasks = new VMSTasks.VMSCmdTasks(ref childProcessParams);
        if (objVMSCmdTasks == null)
          return;

        CynoNia.Model.Log.LogHelper.WriteLog("GetIsExitedTask");
        // One-second polling keeps Main alive while the pipe tasks run on other threads.
        while (false == objVMSCmdTasks.GetIsExitedTask()){
          System.Threading.Thread.Sleep(1000);
        }

        CynoNia.Model.Log.LogHelper.WriteLog("Exit Process");
      }catch (Exception ex){
        CynoNia.Model.Wins.ExceptionHelper.ExceptionParser(false, ref ex);
      }
    }
  }
}
