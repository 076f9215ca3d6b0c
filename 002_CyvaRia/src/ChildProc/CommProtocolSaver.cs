/*
 * Holds containers for replies read from named pipes: a single-command slot pairs an auto-reset
 * event with the reply object. The other classes group such slots, or queue items for live and
 * playback data.
 */
using CyvaRia.Protocol.Defines;
using CynoNia.Model.Wins;
using CynoNia.SDK;
using System;
using System.Collections.Concurrent;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Metadata.W3cXsd2001;
using System.Security.Policy;
using System.Threading;
using NamedPipeWrapper;

namespace CyvaRia.ChildProc
{
    /// <summary>
    /// The event starts unsignaled, so a WaitOne blocks until Set is called; AutoResetEvent then
    /// resets itself after releasing one waiter.
    /// </summary>
    public class PipeOneCmdRespData
    {
        public AutoResetEvent _objRespEvent = new AutoResetEvent(false);

        public object _objRespContent;
    }

    public class PipeCmdRespDatas
    {
        /// <summary>
        /// Slots are keyed by a ulong, so each outstanding command needs its own distinct key.
        /// </summary>
        public ConcurrentDictionary<ulong, PipeOneCmdRespData> dicRespContents = new ConcurrentDictionary<ulong, PipeOneCmdRespData>();
    }

    public class PipeLiveRespDatas
    {
        public AutoResetEvent _objRespLiveCmdEvent = new AutoResetEvent(false);

        public object _objLiveContent;

        /// <summary>
        /// It starts at zero, so WaitOne blocks until Release is called; releasing past the 1048576
        /// maximum throws SemaphoreFullException.
        /// </summary>
        public readonly Semaphore _objStreamsSemaphore = new Semaphore(0, 1048576);

        public ConcurrentQueue<Object> _queueLiveStreamContents = new ConcurrentQueue<object>();
    }

    public class PipePlaybackRespDatas
    {
        /// <summary>
        /// 回放响应信号量
        /// </summary>
        public readonly Semaphore objRespSemaphore = new Semaphore(0, 1048576);
        /// <summary>
        /// Same keyed slot layout as PipeCmdRespDatas, alongside a counting semaphore and queue for
        /// playback data.
        /// </summary>
        public ConcurrentDictionary<ulong, PipeOneCmdRespData> dicRespContents = new ConcurrentDictionary<ulong, PipeOneCmdRespData>();
        public ConcurrentQueue<object> _queuePlaybackStreamContents = new ConcurrentQueue<object>();
    }
}
