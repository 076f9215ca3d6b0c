/*
 * Holds a scrolling debug text: each new message is put at the top of the text shown so far, and
 * the stored history is trimmed so it cannot grow without end.
 */
using CynoNia.Model.WinApi;
using CynoNia.Model.Wins;
using CynoNia.MVVM;
using System;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;

namespace EvraVia.ViewsModule.DeviceSetup.DIYUserControls
{
    class DebugSdkCallInfoWndUIModule : IVYBaseMvvmModule
    {
        const int _nMaxShowingSize = 1024 * 512;
        //cutting to showing size
        const int _nCutToShowingSize = 1024 * 128;
        string _sHistoryShowingMsg = string.Empty;
        private string _sDebugInfos = string.Empty;
        public string _DebugInfos
        {
            get { return _sDebugInfos; }
            set
            {
                try
                {
                    // The newest entry goes first. When the history is over 524,288 characters, it
                    // is cut to its first 131,072, which are its newest entries. The cut happens
                    // before prepending: e.g. a 600,000-character history plus a 10-character
                    // value gives 131,072 + 11 characters.
                    string sDebugInfos = value + "\n";
                    if (_sHistoryShowingMsg.Length > _nMaxShowingSize)
                    {
                        _sHistoryShowingMsg = _sHistoryShowingMsg.Substring(0, _nCutToShowingSize);
                    }
                    sDebugInfos += _sHistoryShowingMsg;
                    _sHistoryShowingMsg = sDebugInfos;
                    _sDebugInfos = StringHelper.IsEmpty(ref sDebugInfos) ? string.Empty : sDebugInfos;
                    OnPropertyChanged("_DebugInfos");
                }
                catch (Exception ex)
                {
                    ExceptionHelper.ExceptionParser(false, ref ex);
                }
            }
        }
    }
}
