/*
 * Turns the parent's encrypted start-up parameters into settings, then opens the named-pipe tasks
 * that the child process type needs: three pipes for an SDK process and one each for the local
 * playback, web app and data agent types. Each pipe gets a VMSCmdTask built with the same identity
 * and parameters, then started with RunTask. Main polls GetIsExitedTask, which reports exit when
 * start-up failed or when any required task has exited. A static instance, set only after the
 * pipes connect and cleared on exit, lets the static NotifyParentMsg forward messages to the web
 * app task.
 */
using CyvaRia.Protocol.Defines;
using CynoNia.Model;
using CynoNia.Model.Log;
using CynoNia.Model.WinApi;
using CynoNia.Model.Wins;
using CynoNia.SDK;
using NamedPipeWrapper;
using System;
using System.Collections.Generic;
using System.Text;



namespace VMSClient.VMSTasks {
  class VMSCmdTasks {
    /// <summary>
    /// Entries are read by position: 0 process type, 1 client ID, 2 start time, 3 '+'-joined pipe
    /// names, 4 device factory, 5 log filter, 6 sequence, 7 language; entries after those are
    /// ignored.
    /// </summary>
    public VMSCmdTasks(ref List<string> listSatrtupParamsFromParent) {
      try {
        int nParamIdx = 0;
        string szParamValueOrg = string.Empty;
        string szParamValue = string.Empty;
        foreach (string szParamBase64ED in listSatrtupParamsFromParent) {
          try {
            // Each entry is AES-decrypted with the key from the protocol defines, then the result
            // is Base64-decoded and read as text with Encoding.Default.
            szParamValue = AESHelper.Decrypt(szParamBase64ED, IVYProtocolDefines.GetFVStringA());
            szParamValueOrg = Encoding.Default.GetString(StringHelper.FromBase64String(szParamValue));

            switch (nParamIdx) {
              case 0:
              Int32 nProcType = Convert.ToInt32(szParamValueOrg);
              _nChildProcType = (PrivChildProcType)nProcType;
              break;

              case 1:
              _sVMSClientStartupID = szParamValueOrg;
              break;

              case 2:
              _sVMSClientStartupTime = szParamValueOrg;
              break;

              case 3:
              _sVMSClientStartupNamedPipe = szParamValueOrg;
              break;

              case 4:
              _sVMSClientStartupDevFactory = szParamValueOrg;
              LogHelper.WriteLog(_sVMSClientStartupDevFactory);

              Int32 nFactoryVal = Convert.ToInt32(_sVMSClientStartupDevFactory);
              _objChildProcessParams.nSdkDevFactory = (SDKDefinedDevType)nFactoryVal;
              break;

              case 5:
              _nLocalCfgDebugLogFilter = (LogWriteFilter)Convert.ToInt32(szParamValueOrg);
              break;

              case 6:
              _sVMSClientSequence = szParamValueOrg;
              _nVMSClientSequence = Convert.ToInt32(_sVMSClientSequence);
              break;

              case 7:
              _sLanguageTypeFromVMS = szParamValueOrg;
              break;

              default:
              break;
            }
          } catch (Exception ex) {
            // A bad entry is logged and its field keeps its default value.
            ExceptionHelper.ExceptionParser(false, ref ex);
          }
          // The index advances even after a failure, so later entries keep their positions.
          ++nParamIdx;
        }

        // On failure the error flag stays set and the static instance stays null, so
        // GetIsExitedTask reports exit at once and Main returns.
        if (!ConnectToNamedPipes()) {
          return;
        }
        _bIsErrorParamsFromVMS = false;

        // Published last, so the static NotifyParentMsg can reach only an instance whose pipes
        // connected.
        _objVMSCmdTasks = this;
      } catch(Exception ex) {
        ExceptionHelper.ExceptionParser(false, ref ex);
      }
    }

    #region DataMembers
    /// <summary>
    /// The RennoRexTask worker loops stop once this is true.
    /// </summary>
    public static bool _bIsCloseVMSClient;
    public string _sLanguageTypeFromVMS = string.Empty;
    private CyvaRia.Protocol.Defines.ChildProcessParams _objChildProcessParams = new CyvaRia.Protocol.Defines.ChildProcessParams();

    private static VMSCmdTasks _objVMSCmdTasks;
  
    private VMSCmdTask _objCmdTask;
    private VMSCmdTask _objLiveTask;
    private VMSCmdTask _objPlaybackTask;
    private VMSCmdTask _objPbWndTask;
    private VMSCmdTask _objWebAppTask;
    private VMSCmdTask _objDataAgentAppTask;
    private readonly LogWriteFilter _nLocalCfgDebugLogFilter;
    private readonly string _sVMSClientStartupID = string.Empty;
    private readonly string _sVMSClientSequence = string.Empty;
    private readonly int _nVMSClientSequence;
    private readonly string _sVMSClientStartupTime = string.Empty;
    private readonly string _sVMSClientStartupDevFactory = string.Empty;
    private readonly string _sVMSClientStartupNamedPipe = string.Empty;
    private readonly string _sVMSClientStartupProcID = string.Empty;
    private readonly string _sVMSClientStartupProcName = string.Empty;
    private readonly string _sVMSClientStartupProcBitVersion = string.Empty;

    private readonly PrivChildProcType _nChildProcType;
    /// <summary>
    /// Starts true and is cleared only after ConnectToNamedPipes succeeds.
    /// </summary>
    private readonly bool _bIsErrorParamsFromVMS = true;
    #endregion

    private bool ConnectToNamedPipes() {
      bool isConnectOK = false;
      try {
        // Pipe names arrive joined by '+'; for example "a+b+c" splits into three names.
        string[] szNamedPipes = _sVMSClientStartupNamedPipe.Split(new char[] { '+' });
        switch (_nChildProcType) {
          case PrivChildProcType.SDKProc:
          isConnectOK = ConnectToSdkNamedPipe(ref szNamedPipes);
          break;

          case PrivChildProcType.LocalPbProc:
          // Non-SDK types use only the first name; any further names are ignored.
          if (!StringHelper.IsEmpty<string>(ref szNamedPipes)) {
            string szNamedPipeName = szNamedPipes[0];
            isConnectOK = ConnectToNamePipe(szNamedPipeName, ref _objPbWndTask);
          }
          break;

          case PrivChildProcType.WebApp:
            if (!StringHelper.IsEmpty<string>(ref szNamedPipes)) {
              string szNamedPipeName = szNamedPipes[0];
              isConnectOK = ConnectToNamePipe(szNamedPipeName, ref _objWebAppTask);
            }
          break;

          case PrivChildProcType.DataAgent:
          if (!StringHelper.IsEmpty<string>(ref szNamedPipes)) {
            string szNamedPipeName = szNamedPipes[0];
            isConnectOK = ConnectToNamePipe(szNamedPipeName, ref _objDataAgentAppTask);
          }
          break;

          // An unknown process type connects nothing, and the method returns false.
          default:
          break;
        }
      } catch (Exception ex) {
        ExceptionHelper.ExceptionParser(false, ref ex);
      }

      return isConnectOK;
    }

    /// <summary>
    /// Does nothing before the instance has connected or after GetIsExitedTask has reported exit.
    /// </summary>
    public static void NotifyParentMsg(ref byte[] byteMsgToNotifyParent) {
      try {
        if (_objVMSCmdTasks == null) {
          return;
        }

        _objVMSCmdTasks.HandleNotifyParentMsg(ref byteMsgToNotifyParent);
      }catch(Exception ex) {
        ExceptionHelper.ExceptionParser(false, ref ex);
      }
    }

    private void HandleNotifyParentMsg(ref byte[] byteMsgToNotifyParent) {
      try {
        if (StringHelper.IsEmpty<byte>(ref byteMsgToNotifyParent)) {
          return;
        }


        // Only the web app type forwards messages; other types drop them.
        switch (_nChildProcType) {
          case PrivChildProcType.WebApp:
          if (_objWebAppTask != null) {
            _objWebAppTask.NotifyParentMsg(ref byteMsgToNotifyParent);
          }
          break;
        }
      }catch(Exception ex) {
        ExceptionHelper.ExceptionParser(false, ref ex);
      }
    }

    private bool ConnectToSdkNamedPipe(ref string[] szNamedPipes) {
      bool bIsConnectOK = false;
      try {
        bool bIsNamedPipeInvalid = false;
        // Three names are required, indexed by the PipeType values; with fewer, no connection is
        // attempted and the result is false.
        if(szNamedPipes.Length < 3) {
          return bIsConnectOK;
        }

        // All three connections are attempted even after one fails, and the result is true only if
        // every one succeeds.
        if(false == ConnectToNamePipe(szNamedPipes[(int)(PipeType.CmdPipe)], ref _objCmdTask)) {
          bIsNamedPipeInvalid = true;
        }

        if(false == ConnectToNamePipe(szNamedPipes[(int)(PipeType.LivePipe)], ref _objLiveTask)) {
          bIsNamedPipeInvalid = true;
        }

        if(false == ConnectToNamePipe(szNamedPipes[(int)(PipeType.PlaybackPipe)], ref _objPlaybackTask)) {
          bIsNamedPipeInvalid = true;
        }

        if(bIsNamedPipeInvalid == false) {
          bIsConnectOK = true;
        }
      } catch(Exception ex) {
        ExceptionHelper.ExceptionParser(false, ref ex);
      }
      return bIsConnectOK;
    }

    private bool ConnectToNamePipe(string sPipeName, ref VMSCmdTask objTask) {
      bool bIsConnectOK = false;
      try {
        if (StringHelper.IsEmpty(ref sPipeName)) {
          return bIsConnectOK;
        }

        // An existing task is reused rather than rebuilt; a new task gets the shared identity, log
        // filter and child-process parameters plus its own pipe name.
        if (objTask == null) {
          objTask = new VMSCmdTask(_nChildProcType, _nLocalCfgDebugLogFilter, _sVMSClientStartupID, _nVMSClientSequence, _sVMSClientStartupTime, sPipeName, ref _objChildProcessParams);
        }

        objTask?.RunTask();


        // Success means RunTask returned without throwing; an exception makes the result false.
        bIsConnectOK = true;
      } catch(Exception ex) {
        ExceptionHelper.ExceptionParser(false, ref ex);
      }
      return bIsConnectOK;
    }

    public bool GetIsExitedTask() {
      bool bIsExitedTask = true;
      try {
        // Exit is reported while start-up has failed, while a required task is missing, or once
        // any required task says it has exited; for an SDK process, one of the three exiting is
        // enough.
        if (_bIsErrorParamsFromVMS) {
          return bIsExitedTask;
        }

        switch (_nChildProcType) {
          case PrivChildProcType.SDKProc:
          if (_objCmdTask == null || _objLiveTask == null || _objPlaybackTask == null) {
            return bIsExitedTask;
          }

          if (_objCmdTask.GetIsExitedTask() || _objLiveTask.GetIsExitedTask() || _objPlaybackTask.GetIsExitedTask()) {
            return bIsExitedTask;
          }
          break;

          case PrivChildProcType.LocalPbProc:
          if (_objPbWndTask == null) {
            return bIsExitedTask;
          }

          if (_objPbWndTask.GetIsExitedTask()) {
            return bIsExitedTask;
          }
          break;

          case PrivChildProcType.WebApp:
          if (_objWebAppTask == null) {
            return bIsExitedTask;
          }

          if(_objWebAppTask.GetIsExitedTask()) {
            return bIsExitedTask;
          }
          break;

          case PrivChildProcType.DataAgent:
          if (_objDataAgentAppTask == null) {
            return bIsExitedTask;
          }

          if (_objDataAgentAppTask.GetIsExitedTask()) {
            return bIsExitedTask;
          }
          break;


          default:
          break;
        }
        bIsExitedTask = false;
      } catch(Exception ex) {
        ExceptionHelper.ExceptionParser(false, ref ex);
      } finally {
        try {
          // Clearing the static instance on exit makes further parent notifications do nothing.
          if (bIsExitedTask) {
            _objVMSCmdTasks = null;
          }
        } catch (Exception exSub) {
          ExceptionHelper.ExceptionParser(false, ref exSub);
        }
      }
      return bIsExitedTask;
    }
  }
}
