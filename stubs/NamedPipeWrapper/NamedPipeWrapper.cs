// Stand-in for the NamedPipeWrapper library (not served as a package): a small working replacement
// over System.IO.Pipes with only the members the VMS code calls. Each message goes over the pipe as
// a 4-byte little-endian length followed by its bytes; only byte[] messages are used by the callers.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Pipes;
using System.Threading;

namespace NamedPipeWrapper
{
    /// <summary>
    /// Called when a connection opens or closes.
    /// </summary>
    public delegate void ConnectionEventHandler<TRead, TWrite>(in NamedPipeConnection<TRead, TWrite> connection)
        where TRead : class
        where TWrite : class;

    /// <summary>
    /// Called when a message arrives on a connection.
    /// </summary>
    public delegate void ConnectionMessageEventHandler<TRead, TWrite>(in NamedPipeConnection<TRead, TWrite> connection, in TRead message)
        where TRead : class
        where TWrite : class;

    /// <summary>
    /// Called when a pipe error occurs.
    /// </summary>
    public delegate void PipeExceptionEventHandler(Exception exception);

    /// <summary>
    /// One open pipe: reads messages on its own thread and writes them on the caller's thread.
    /// </summary>
    public class NamedPipeConnection<TRead, TWrite>
        where TRead : class
        where TWrite : class
    {
        #region Fields
        private static int _nNextId;
        private readonly int _nId;
        private readonly PipeStream _objStream;
        private readonly object _objWriteLock = new object();
        private Thread _objReadThread;
        private int _nIsClosed;
        #endregion

        internal NamedPipeConnection(PipeStream objStream)
        {
            _nId = Interlocked.Increment(ref _nNextId);
            _objStream = objStream;
        }

        private bool IsConnected => _nIsClosed == 0 && _objStream.IsConnected;

        #region Events
        internal event ConnectionEventHandler<TRead, TWrite> Disconnected;

        internal event ConnectionMessageEventHandler<TRead, TWrite> ReceiveMessage;

        internal event PipeExceptionEventHandler Error;
        #endregion

        #region Methods
        internal void Open()
        {
            _objReadThread = new Thread(ReadLoop) { IsBackground = true, Name = "NamedPipeRead" + _nId };
            _objReadThread.Start();
        }

        /// <summary>
        /// Writes the first nLength bytes of the message.
        /// </summary>
        public void PushMessage(int nLength, ref TWrite objMessage)
        {
            bool bIsSuccess = false;
            DateTime dtStart = default, dtFinish = default, dtRecvFinish = default;
            PushMessage(nLength, ref objMessage, ref bIsSuccess, ref dtStart, ref dtFinish, ref dtRecvFinish);
        }

        /// <summary>
        /// Writes the first nLength bytes of the message; reports success and when the write started,
        /// finished and was flushed.
        /// </summary>
        public void PushMessage(int nLength, ref TWrite objMessage, ref bool bIsSuccess, ref DateTime dtStart,
            ref DateTime dtFinish, ref DateTime dtRecvFinish)
        {
            bIsSuccess = false;
            dtStart = DateTime.Now;
            try
            {
                byte[] byteData = objMessage as byte[] ?? new byte[0];
                int nCount = Math.Max(0, Math.Min(nLength, byteData.Length));
                byte[] byteFrame = new byte[4 + nCount];
                BitConverter.GetBytes(nCount).CopyTo(byteFrame, 0);
                Buffer.BlockCopy(byteData, 0, byteFrame, 4, nCount);
                lock (_objWriteLock)
                {
                    if (!IsConnected)
                    {
                        return;
                    }

                    _objStream.Write(byteFrame, 0, byteFrame.Length);
                    dtFinish = DateTime.Now;
                    _objStream.Flush();
                    dtRecvFinish = DateTime.Now;
                }

                bIsSuccess = true;
            }
            catch (Exception ex)
            {
                Error?.Invoke(ex);
                Close();
            }
        }

        /// <summary>
        /// Closes the pipe; the disconnect event is raised once.
        /// </summary>
        public void Close()
        {
            if (Interlocked.Exchange(ref _nIsClosed, 1) != 0)
            {
                return;
            }

            try
            {
                _objStream.Dispose();
            }
            catch (Exception ex)
            {
                Error?.Invoke(ex);
            }

            Disconnected?.Invoke(this);
        }

        private void ReadLoop()
        {
            try
            {
                byte[] byteHead = new byte[4];
                while (_nIsClosed == 0)
                {
                    if (!ReadExactly(byteHead))
                    {
                        break;
                    }

                    int nCount = BitConverter.ToInt32(byteHead, 0);
                    if (nCount < 0)
                    {
                        break;
                    }

                    byte[] byteBody = new byte[nCount];
                    if (!ReadExactly(byteBody))
                    {
                        break;
                    }

                    TRead objMessage = byteBody as TRead;
                    ReceiveMessage?.Invoke(this, objMessage);
                }
            }
            catch (Exception ex)
            {
                if (_nIsClosed == 0)
                {
                    Error?.Invoke(ex);
                }
            }

            Close();
        }

        private bool ReadExactly(byte[] byteBuffer)
        {
            int nOffset = 0;
            while (nOffset < byteBuffer.Length)
            {
                int nRead = _objStream.Read(byteBuffer, nOffset, byteBuffer.Length - nOffset);
                if (nRead <= 0)
                {
                    return false;
                }

                nOffset += nRead;
            }

            return true;
        }
        #endregion
    }

    /// <summary>
    /// Pipe server: accepts any number of clients on one pipe name.
    /// </summary>
    public class NamedPipeServer<TReadWrite> where TReadWrite : class
    {
        #region Fields
        private readonly string _sPipeName;
        private readonly List<NamedPipeConnection<TReadWrite, TReadWrite>> _lstConnections = new List<NamedPipeConnection<TReadWrite, TReadWrite>>();
        private NamedPipeServerStream _objWaitingStream;
        private Thread _objListenThread;
        private volatile bool _bIsRunning;
        #endregion

        public NamedPipeServer(string sPipeName)
        {
            _sPipeName = sPipeName;
        }

        #region Events
        public event ConnectionEventHandler<TReadWrite, TReadWrite> ClientConnectFun;

        public event ConnectionEventHandler<TReadWrite, TReadWrite> ClientDisConnectFun;

        public event ConnectionMessageEventHandler<TReadWrite, TReadWrite> ClientMessageFun;

        public event PipeExceptionEventHandler ErrorFun;
        #endregion

        #region Methods
        /// <summary>
        /// Starts listening for clients on a background thread.
        /// </summary>
        public void Start()
        {
            if (_bIsRunning)
            {
                return;
            }

            _bIsRunning = true;
            _objListenThread = new Thread(ListenLoop) { IsBackground = true, Name = "NamedPipeServer " + _sPipeName };
            _objListenThread.Start();
        }

        /// <summary>
        /// Stops listening and closes every connection.
        /// </summary>
        public void Stop()
        {
            _bIsRunning = false;
            try
            {
                _objWaitingStream?.Dispose();
            }
            catch (Exception ex)
            {
                ErrorFun?.Invoke(ex);
            }

            NamedPipeConnection<TReadWrite, TReadWrite>[] szConnections;
            lock (_lstConnections)
            {
                szConnections = _lstConnections.ToArray();
                _lstConnections.Clear();
            }

            foreach (var objConnection in szConnections)
            {
                objConnection.Close();
            }
        }

        /// <summary>
        /// True while the server accepts clients.
        /// </summary>
        public bool CheckIfIsRunning()
        {
            return _bIsRunning && _objListenThread != null && _objListenThread.IsAlive;
        }

        private void ListenLoop()
        {
            while (_bIsRunning)
            {
                NamedPipeServerStream objStream = null;
                try
                {
                    objStream = new NamedPipeServerStream(_sPipeName, PipeDirection.InOut,
                        NamedPipeServerStream.MaxAllowedServerInstances, PipeTransmissionMode.Byte, PipeOptions.None);
                    _objWaitingStream = objStream;
                    objStream.WaitForConnection();
                    _objWaitingStream = null;
                    if (!_bIsRunning)
                    {
                        objStream.Dispose();
                        break;
                    }

                    var objConnection = new NamedPipeConnection<TReadWrite, TReadWrite>(objStream);
                    objConnection.ReceiveMessage += OnReceiveMessage;
                    objConnection.Disconnected += OnDisconnected;
                    objConnection.Error += OnError;
                    lock (_lstConnections)
                    {
                        _lstConnections.Add(objConnection);
                    }

                    objConnection.Open();
                    ClientConnectFun?.Invoke(objConnection);
                }
                catch (Exception ex)
                {
                    objStream?.Dispose();
                    if (_bIsRunning)
                    {
                        ErrorFun?.Invoke(ex);
                        Thread.Sleep(100);
                    }
                }
            }
        }

        private void OnReceiveMessage(in NamedPipeConnection<TReadWrite, TReadWrite> objConnection, in TReadWrite objMessage)
        {
            ClientMessageFun?.Invoke(objConnection, objMessage);
        }

        private void OnDisconnected(in NamedPipeConnection<TReadWrite, TReadWrite> objConnection)
        {
            lock (_lstConnections)
            {
                _lstConnections.Remove(objConnection);
            }

            ClientDisConnectFun?.Invoke(objConnection);
        }

        private void OnError(Exception ex)
        {
            ErrorFun?.Invoke(ex);
        }
        #endregion
    }

    /// <summary>
    /// Pipe client: connects to a server on the named machine ("." is this one).
    /// </summary>
    public class NamedPipeClient<TReadWrite> where TReadWrite : class
    {
        #region Fields
        private readonly string _sPipeName;
        private readonly string _sServerName;
        private NamedPipeConnection<TReadWrite, TReadWrite> _objConnection;
        #endregion

        public NamedPipeClient(string sPipeName, string sServerName = ".")
        {
            _sPipeName = sPipeName;
            _sServerName = sServerName;
        }

        #region Events
        public event ConnectionMessageEventHandler<TReadWrite, TReadWrite> ServerMsgFun;

        public event ConnectionEventHandler<TReadWrite, TReadWrite> DisConnectFun;
        #endregion

        #region Methods
        /// <summary>
        /// Connects (waiting up to 30 s for the server) and starts reading.
        /// </summary>
        public void Start()
        {
            var objStream = new NamedPipeClientStream(_sServerName, _sPipeName, PipeDirection.InOut, PipeOptions.None);
            objStream.Connect(30000);
            _objConnection = new NamedPipeConnection<TReadWrite, TReadWrite>(objStream);
            _objConnection.ReceiveMessage += (in NamedPipeConnection<TReadWrite, TReadWrite> objConn, in TReadWrite objMsg) => ServerMsgFun?.Invoke(objConn, objMsg);
            _objConnection.Disconnected += (in NamedPipeConnection<TReadWrite, TReadWrite> objConn) => DisConnectFun?.Invoke(objConn);
            _objConnection.Open();
        }
        #endregion
    }
}
