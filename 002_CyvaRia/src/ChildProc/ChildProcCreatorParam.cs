/*
 * Bundles the name, parameters, sequence index and anonymous pipe server of a newly created child
 * process into one object.
 */
using System;
using CynoNia;
using CynoNia.Defines;
using CynoNia.Model.Log;
using CyvaRia.Protocol.Defines;
using CynoNia.Model.TaskDispatcher;
using CynoNia.Model.Wins;
using System.IO.Pipes;

namespace CyvaRia.ChildProc
{
    public class ChildProcCreatorParam
    {
        public string _sNewSdkChildProcName = String.Empty;
        public ChildProcessParams _objNewProcParam = null;
        public int _nNewChildProcSequence;
        public AnonymousPipeServerStream _objNewPipeServer = null;
    }
}
