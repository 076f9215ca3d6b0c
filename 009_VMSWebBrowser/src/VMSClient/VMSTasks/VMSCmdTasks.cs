/*
 * Starts up a child process from encrypted arguments supplied by its parent, then opens the named
 * pipes that process type needs. The constructor decrypts the arguments by position and connects
 * one VMSCmdTask per pipe name. On success it stores itself in a static field. That static
 * instance is what the static NotifyParentMsg uses to forward messages to the parent. The caller
 * is expected to keep calling GetIsExitedTask, which waits on the pipe tasks and says when the
 * process should end. Once an exit is reported, the static instance is cleared.
 */
using NamedPipeWrapper;
using System;
using System.Collections.Generic;
using System.Text;
using CyvaRia.Protocol.Defines;
using CynoNia.SDK;
using System.Collections.Concurrent;
using CyvaRia.Protocol;
using CyvaRia.Protocol.Translate;
using System.ComponentModel.Design;
using CynoNia.Model.WinApi;
using CynoNia.Model.Log;
using CynoNia.Model;
using CynoNia.Model.Wins;

namespace VMSClient.VMSTasks
{
    /// <summary>
    /// Holds one VMSCmdTask field per pipe role. Only the fields that match the decoded child
    /// process type are ever filled.
    /// </summary>
    class VMSCmdTasks
    {
        /// <summary>
        /// Shared close flag. Any VMSCmdTask sets it when its pipe disconnects, and every task's
        /// GetIsExitedTask then returns true.
        /// </summary>
        public static         bool                          _bIsCloseVMSClient = false;

        /// <summary>
        /// Set only after the pipes connect and cleared once GetIsExitedTask decides to exit. While
        /// it is null, NotifyParentMsg does nothing.
        /// </summary>
        private static        VMSCmdTasks                   _objVMSCmdTasks;

        public                string                        _sLanguageTypeFromVMS;

        private               VMSCmdTask                    _objCmdTask;
        private               VMSCmdTask                    _objLiveTask;
        private               VMSCmdTask                    _objPlaybackTask;
        private               VMSCmdTask                    _objPbWndTask;
        private               VMSCmdTask                    _objWebAppTask;
        private               VMSCmdTask                    _objDataAgentAppTask;

        private          ChildProcessParams                 _objChildProcessParams;
        private readonly string                             _sVMSClientStartupID;
        private readonly string                             _sVMSClientSequence;
        private readonly string                             _sVMSClientStartupTime;
        private readonly string                             _sVMSClientStartupDevFactory;
        private readonly string                             _sVMSClientStartupNamedPipe;
        private readonly string                             _sVMSClientStartupProcID;
        private readonly string                             _sVMSClientStartupProcName;
        private readonly string                             _sVMSClientStartupProcBitVersion;

        private readonly bool                               _bIsErrorParamsFromVMS;

        readonly        LogWriteFilter                      _nLocalCfgDebugLogFilter;
        readonly        int                                 _nVMSClientSequence;
        readonly        PrivChildProcType                   _nChildProcType;

        /// <summary>
        /// Reads the startup values by their position in the list. Then it connects the pipes and,
        /// only if that succeeds, clears the failure flag and publishes this instance.
        /// </summary>
        public VMSCmdTasks(ref List<string> listSatrtupParamsFromParent)
        {
            _sLanguageTypeFromVMS           = string.Empty;

            _objChildProcessParams          = new ChildProcessParams();
            _sVMSClientStartupID            = string.Empty;
            _sVMSClientSequence             = string.Empty;
            _sVMSClientStartupTime          = string.Empty;
            _sVMSClientStartupDevFactory    = string.Empty;
            _sVMSClientStartupNamedPipe     = string.Empty;
            _sVMSClientStartupProcID        = string.Empty;
            _sVMSClientStartupProcName      = string.Empty;
            _sVMSClientStartupProcBitVersion= string.Empty;

            // Stays true if any step below returns early or throws. GetIsExitedTask then reports
            // exit immediately.
            _bIsErrorParamsFromVMS          = true;

            try
            {
                #region Get Startup Params
                int nIndex                  = 0;
                string sValue               = string.Empty;
                string sDecryptedBase64     = string.Empty;
                // Each parameter has its own try block, and the index is advanced outside it. A
                // value that fails to decrypt or parse is skipped, and the next value still lands
                // in its own slot. Parameters after the eighth are ignored.
                foreach (string sParam in listSatrtupParamsFromParent)
                {
                    try
                    {
                        // Each value is AES-decrypted with a key taken from
                        // IVYProtocolDefines.GetFVStringA(). The result is Base64 text, which is
                        // then decoded to bytes and read with the system default encoding.
                        sDecryptedBase64 = AESHelper.Decrypt(sParam, IVYProtocolDefines.GetFVStringA());
                        sValue              = System.Text.Encoding.Default.GetString(StringHelper.FromBase64String(sDecryptedBase64));

                        // The position sets the meaning: 0 is the process type, 1 the startup ID,
                        // 2 the startup time, 3 the pipe names, 4 the device factory, 5 the log
                        // filter, 6 the sequence number, and 7 the language.
                        switch(nIndex)
                        {
                            case 0:
                                {
                                    // The number is cast to the enum without a range check, so a
                                    // value outside its members matches no case in
                                    // ConnectToNamedPipes.
                                    int nParamsValue = System.Convert.ToInt32(sValue);
                                    _nChildProcType  = (PrivChildProcType)nParamsValue;
                                }
                                break;
                            case 1 :
                                _sVMSClientStartupID            = sValue;
                                break;
                            case 2 :
                                _sVMSClientStartupTime          = sValue;
                                break;
                            case 3 :
                                _sVMSClientStartupNamedPipe     = sValue;
                                break;
                            case 4 :
                                {
                                    _sVMSClientStartupDevFactory    = sValue;

                                    LogHelper.WriteLog(_sVMSClientStartupDevFactory);

                                    // The device factory is also kept as text. The same value is
                                    // parsed as an integer into the shared parameters that every
                                    // pipe task copies.
                                    int nParamsValue                = System.Convert.ToInt32(_sVMSClientStartupDevFactory);
                                    _objChildProcessParams.nSdkDevFactory = (SDKDefinedDevType)nParamsValue;
                                }
                                break;
                            case 5 :
                                _nLocalCfgDebugLogFilter        = (LogWriteFilter)System.Convert.ToInt32(sValue);
                                break;
                            case 6 :
                                _sVMSClientSequence             = sValue;
                                // If parsing throws here, the string form has already been stored,
                                // but the integer keeps its default of zero.
                                _nVMSClientSequence             = System.Convert.ToInt32(_sVMSClientSequence);
                                break;
                            case 7 :
                                _sLanguageTypeFromVMS           = sValue;
                                break;
                        }
                    }
                    catch(Exception e)
                    {
                        ExceptionHelper.ExceptionParser(false, ref e);
                    }

                    // Advanced for every parameter, whether it parsed or not.
                    nIndex++;
                }
            
                // Runs only after the whole list has been read, because it depends on the process
                // type and the pipe names.
                if(!ConnectToNamedPipes())
                {
                    return;
                }

                _bIsErrorParamsFromVMS          = false;

                // Published only after a successful connect, so the static notify path never sees
                // a half-built instance.
                _objVMSCmdTasks                 = this;
            #endregion
            }
            catch (Exception e)
            {
                ExceptionHelper.ExceptionParser(false, ref e);
            }
        }

        /// <summary>
        /// Picks the pipes to open from the process type. An unlisted type returns false, which
        /// leaves the instance in its failed state.
        /// </summary>
        private bool ConnectToNamedPipes()
        {
            bool bRes                                   = false;

            try
            {
                // Several pipe names are joined with '+'. For example, "a+b+c" becomes three names
                // for the SDK case.
                string[] szNamedPipes                   = _sVMSClientStartupNamedPipe.Split('+');

                switch(_nChildProcType)
                {
                    // The SDK process needs three pipes: command, live and playback.
                    case  PrivChildProcType.SDKProc:
                        {
                             bRes                        = ConnectToSdkNamedPipe(ref szNamedPipes);
                        }
                        break;
                    // The single-pipe types use only the first name and ignore any others.
                    case  PrivChildProcType.LocalPbProc:
                        {
                             if(!StringHelper.IsEmpty(ref szNamedPipes))
                            {
                                string sPlaybackPipeName    = szNamedPipes[0];
                                bRes                        = ConnectToNamePipe(sPlaybackPipeName, ref _objPbWndTask);
                            }

                        }
                        break;
                    case  PrivChildProcType.WebApp:
                        {
                             if(!StringHelper.IsEmpty(ref szNamedPipes))
                            {
                                string sWebAppPipeName      = szNamedPipes[0];
                                bRes                        = ConnectToNamePipe(sWebAppPipeName, ref _objWebAppTask);
                            }

                        }
                        break;
                    case  PrivChildProcType.DataAgent:
                        {
                             if(!StringHelper.IsEmpty(ref szNamedPipes))
                            {
                                string sDataAgentPipeName   = szNamedPipes[0];
                                bRes                        = ConnectToNamePipe(sDataAgentPipeName, ref _objDataAgentAppTask);
                            }

                        }
                        break;
                }
            }
            catch(Exception e)
            {
                ExceptionHelper.ExceptionParser(false, ref e);
            }

            return bRes;
        }

        /// <summary>
        /// Static entry point for the rest of the program. It does nothing before the constructor
        /// succeeds or after an exit has been reported.
        /// </summary>
        public  static void NotifyParentMsg(ref byte[] byteMsgToNotifyParent)
        {
            try
            {
                if(_objVMSCmdTasks == null)
                {
                    return;
                }

                _objVMSCmdTasks.HandleNotifyParentMsg(ref byteMsgToNotifyParent);
            }
            catch(Exception e)
            {
                ExceptionHelper.ExceptionParser(false, ref e);
            }
        }

        private void HandleNotifyParentMsg(ref byte[] byteMsgToNotifyParent)
        {
            try
            {
                if(StringHelper.IsEmpty(ref byteMsgToNotifyParent))
                {
                    return;
                }

                // Only the WebApp type forwards messages to its parent. For every other type the
                // message is dropped.
                switch(_nChildProcType)
                {
                    case  PrivChildProcType.WebApp:
                        {
                            if (_objWebAppTask != null)
                            {
                                _objWebAppTask.NotifyParentMsg(ref byteMsgToNotifyParent);
                            }
                        }
                        break;
                    default:
                        break;
                }

            }
            catch(Exception e)
            {
                ExceptionHelper.ExceptionParser(false, ref e);
            }
        }

        /// <summary>
        /// Needs at least three names, which are read by the PipeType values. All three connections
        /// are attempted even when an earlier one fails, and the result is true only if none
        /// failed.
        /// </summary>
        private bool ConnectToSdkNamedPipe(ref string[] szNamedPipes)
        {
            bool bRes                                   = false;

            try
            {
                bool bIsSomeFail        = false;

                if (szNamedPipes.Length < 3)
                {
                    return bRes;
                }

                if (!ConnectToNamePipe(szNamedPipes[(int)PipeType.CmdPipe], ref _objCmdTask))
                {
                    bIsSomeFail = true;
                }

                if (!ConnectToNamePipe(szNamedPipes[(int)PipeType.LivePipe], ref _objLiveTask))
                {
                    bIsSomeFail = true;
                }

                if (!ConnectToNamePipe(szNamedPipes[(int)PipeType.PlaybackPipe], ref _objPlaybackTask))
                {
                    bIsSomeFail = true;
                }

                if(!bIsSomeFail)
                {
                    bRes = true;
                }
            }
            catch(Exception e)
            {
                ExceptionHelper.ExceptionParser(false, ref e);
            }

            return bRes;
        }

        /// <summary>
        /// Creates the task only when the slot is empty, and stores it through the ref parameter so
        /// the matching field is set. An existing task is reused.
        /// </summary>
        private bool ConnectToNamePipe(string sPipeName, ref VMSCmdTask objTask)
        {
            bool bRes                                   = false;

            try
            {
                if(StringHelper.IsEmpty(ref sPipeName))
                {
                    return bRes;
                }

                if(objTask == null)
                {
                    // Every task shares the decoded startup values and the same ChildProcessParams
                    // object, which each task copies.
                    objTask = new VMSCmdTask(_nChildProcType, _nLocalCfgDebugLogFilter, _sVMSClientStartupID, _nVMSClientSequence, _sVMSClientStartupTime, sPipeName, ref _objChildProcessParams);
                }

                // For a task whose pipe failed to start, this raises the quit flag.
                objTask?.RunTask();

                // True here means only that the name was not empty and nothing threw. A task that
                // failed to start its pipe still counts as connected, and its failure shows later
                // through GetIsExitedTask.
                bRes  = true;
            }
            catch(Exception e)
            {
                ExceptionHelper.ExceptionParser(false, ref e);
            }

            return bRes;
        }

        /// <summary>
        /// Returns true when the process should exit and false when it should keep running. Each
        /// task it asks may wait up to 10 seconds. In the SDK case, the three checks stop at the
        /// first one that reports exit. If none does, a call can take about 30 seconds.
        /// </summary>
        public bool GetIsExitedTask()
        {
            bool bRes                                   = true;

            try
            {
                // bRes starts as true, so every early return or exception means exit.
                if(_bIsErrorParamsFromVMS)
                {
                    return bRes;
                }

                switch(_nChildProcType)
                {
                    case  PrivChildProcType.SDKProc:
                        {
                            if(_objCmdTask ==  null
                            || _objLiveTask ==  null
                            || _objPlaybackTask ==  null)
                            {
                                return bRes;
                            }

                            // Any one of the three pipes reporting exit ends the whole process.
                            if(_objCmdTask.GetIsExitedTask()
                            || _objLiveTask.GetIsExitedTask()
                            || _objPlaybackTask.GetIsExitedTask())
                            {
                                return bRes;
                            }
                        }
                        break;
                    case  PrivChildProcType.LocalPbProc:
                        {
                            if(_objPbWndTask ==  null)
                            {
                                return bRes;
                            }

                            if(_objPbWndTask.GetIsExitedTask())
                            {
                                return bRes;
                            }
                        }
                        break;
                    case  PrivChildProcType.WebApp:
                        {
                            if(_objWebAppTask ==  null)
                            {
                                return bRes;
                            }

                            if(_objWebAppTask.GetIsExitedTask())
                            {
                                return bRes;
                            }
                        }
                        break;
                    case  PrivChildProcType.DataAgent:
                        {
                            if(_objDataAgentAppTask ==  null)
                            {
                                return bRes;
                            }

                            if(_objDataAgentAppTask.GetIsExitedTask())
                            {
                                return bRes;
                            }
                        }
                        break;
                }
                // Reached only when every required task exists and none reported exit.
                bRes  = false;
            }
            catch(Exception e)
            {
                ExceptionHelper.ExceptionParser(false, ref e);
            }
            finally
            {
                try
                {
                    // When exit is decided, the static instance is cleared, so later
                    // NotifyParentMsg calls become no-ops.
                    if(bRes)
                    {
                        _objVMSCmdTasks = null;
                    }
                }
                catch(Exception e)
                {
                    ExceptionHelper.ExceptionParser(false, ref e);
                }

            }

            return bRes;
        }
       
    }
}
