/*
 * Keeps one TCP connection to a server given by IP address and port, and passes each received
 * chunk to a callback together with the operate key. ConnectAsync records the endpoint and opens
 * the socket, and OpenSocketAsync starts a background receive loop bound to that socket's stream
 * and token. Sends go through a one-slot semaphore; each attempt checks the connection, reconnects
 * if AutoReconnect allows, and writes with a timeout. CloseSocket cancels the loop and drops the
 * socket so the next send reconnects, and Shutdown also sets a flag that stops further send
 * attempts.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using CynoNia.Model.Log;
using CynoNia.Model.Wins;

namespace CynoNia.Model.Tcp
{
    /// <summary>
    /// One TCP connection to a server endpoint. Received data is handed to the callback with the
    /// connection's key; a send on a closed connection connects again first (AutoReconnect).
    /// </summary>
    public class AsyncTcpClient
    {
        #region define
        private readonly Action<string, byte[]> _objOnDataReceived;
        private readonly AsyncTcpClientConfig _objConfig = new AsyncTcpClientConfig();
        /// <summary>
        /// One slot, so only one send or reconnect touches the socket at a time.
        /// </summary>
        private readonly SemaphoreSlim _objSendLock = new SemaphoreSlim(1, 1);
        private TcpClient _objTcpClient;
        private NetworkStream _objStream;
        private CancellationTokenSource _objReceiveCts;
        private string _sServerIPAddress;
        private int _nServerPort;
        private string _sOperateKey;
        private bool _bIsPublisherTool;
        private bool _bIsIMEINetDevicePublisherMode;
        /// <summary>
        /// Volatile so a Shutdown on another thread is seen by a retry loop already running.
        /// </summary>
        private volatile bool _bIsShutdown;
        #endregion

        public AsyncTcpClient(Action<string, byte[]> onDataReceivedCallback)
        {
            _objOnDataReceived = onDataReceivedCallback;
        }

        #region api
        public async Task<bool> ConnectAsync(bool bIsPublisherTool, string sServerIPAddress, int nServerPort, string sOperateKey)
        {
            try
            {
                _bIsPublisherTool = bIsPublisherTool;
                _sServerIPAddress = sServerIPAddress;
                _nServerPort = nServerPort;
                _sOperateKey = sOperateKey;
                // Clears an earlier Shutdown so the same client can connect again.
                _bIsShutdown = false;
                // Only an IP address is dialled: an empty or other text resolves to nothing here.
                if (!IPAddress.TryParse(sServerIPAddress ?? string.Empty, out _))
                {
                    LogHelper.WriteLog("AsyncTcpClient: not an IP address: " + sServerIPAddress);
                    return false;
                }
                return await OpenSocketAsync();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            return false;
        }

        public void SetIsIMEINetDevicePublisherMode(bool bIsIMEINetDevicePublisherMode)
        {
            _bIsIMEINetDevicePublisherMode = bIsIMEINetDevicePublisherMode;
        }

        /// <summary>
        /// Sends the message as UTF-8, connecting again and retrying up to MaxRetryAttempts times.
        /// </summary>
        public async Task<bool> SendWithRetryAsync(string sMessage)
        {
            // Encoded once, outside the retry loop; a null message sends zero bytes.
            byte[] byteDatas = Encoding.UTF8.GetBytes(sMessage ?? string.Empty);
            for (int nAttempt = 0; nAttempt < _objConfig.MaxRetryAttempts && !_bIsShutdown; nAttempt++)
            {
                await _objSendLock.WaitAsync();
                try
                {
                    // When the connection is down and cannot be reopened, the attempt ends here.
                    // Finally still releases the semaphore, but the retry delay at the bottom is
                    // skipped.
                    if (!IsConnectionHealthy() && (!_objConfig.AutoReconnect || !await OpenSocketAsync()))
                    {
                        continue;
                    }
                    Task objWrite = _objStream.WriteAsync(byteDatas, 0, byteDatas.Length);
                    // Races the write against a delay; a write that loses is abandoned and the
                    // socket is closed, which ends that attempt.
                    if (await Task.WhenAny(objWrite, Task.Delay(_objConfig.SendTimeoutMs)) == objWrite)
                    {
                        // Awaiting the finished write surfaces any error it hit, which the catch
                        // turns into a failed attempt.
                        await objWrite;
                        return true;
                    }
                    CloseSocket();
                }
                catch (Exception ex)
                {
                    LogHelper.WriteLog("AsyncTcpClient send failed: " + _sOperateKey, ex);
                    CloseSocket();
                }
                finally
                {
                    _objSendLock.Release();
                }
                // Reached only after a timed-out or failed write. The lock is already released, so
                // other senders can try during the wait.
                await Task.Delay(_objConfig.RetryDelayMs);
            }
            return false;
        }

        public bool IsConnectionHealthy()
        {
            try
            {
                // Connected only reflects the last socket operation, so a poll is also needed to
                // notice a peer that has gone away.
                Socket objSocket = _objTcpClient?.Client;
                if (objSocket == null || !objSocket.Connected)
                {
                    return false;
                }
                // Readable with nothing to read means the peer has closed the connection.
                return !(objSocket.Poll(0, SelectMode.SelectRead) && objSocket.Available == 0);
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Closes the socket; the next send opens it again.
        /// </summary>
        public void AutoCloseSocketThenReconnect()
        {
            CloseSocket();
        }

        /// <summary>
        /// Closes the socket for good.
        /// </summary>
        public void Shutdown()
        {
            _bIsShutdown = true;
            CloseSocket();
        }
        #endregion

        #region socket
        private async Task<bool> OpenSocketAsync()
        {
            try
            {
                // Closes any earlier socket first, which also cancels its receive loop.
                CloseSocket();
                var objTcpClient = new TcpClient();
                Task objConnect = objTcpClient.ConnectAsync(_sServerIPAddress, _nServerPort);
                // A connect that does not finish within ConnectionTimeoutMs, or finishes without a
                // connection, is closed and reported as a failure.
                if (await Task.WhenAny(objConnect, Task.Delay(_objConfig.ConnectionTimeoutMs)) != objConnect || !objTcpClient.Connected)
                {
                    objTcpClient.Close();
                    return false;
                }
                // Already complete here; awaiting it rethrows a connect error into the catch.
                await objConnect;
                _objTcpClient = objTcpClient;
                _objStream = objTcpClient.GetStream();
                _objReceiveCts = new CancellationTokenSource();
                // The loop captures this stream and token, so a later reconnect that replaces the
                // fields does not redirect an old loop; that loop ends when its own token is
                // cancelled.
                NetworkStream objStream = _objStream;
                CancellationToken objToken = _objReceiveCts.Token;
                _ = Task.Run(() => ReceiveLoopAsync(objStream, objToken));
                return true;
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("AsyncTcpClient connect failed: " + _sServerIPAddress + ":" + _nServerPort, ex);
            }
            return false;
        }

        private async Task ReceiveLoopAsync(NetworkStream objStream, CancellationToken objToken)
        {
            // One receive buffer per loop, reused for every read.
            byte[] byteBuffer = new byte[_objConfig.BufferSize];
            try
            {
                while (!objToken.IsCancellationRequested)
                {
                    int nRead = await objStream.ReadAsync(byteBuffer, 0, byteBuffer.Length, objToken);
                    // A read of zero bytes means the peer closed its side, so the loop ends.
                    if (nRead <= 0)
                    {
                        break;
                    }
                    // Each chunk is copied out because the next read overwrites the receive
                    // buffer.
                    byte[] byteData = new byte[nRead];
                    Buffer.BlockCopy(byteBuffer, 0, byteData, 0, nRead);
                    _objOnDataReceived?.Invoke(_sOperateKey, byteData);
                }
            }
            catch (Exception)
            {
                // The socket was closed; the next send connects again.
            }
        }

        private void CloseSocket()
        {
            try
            {
                _objReceiveCts?.Cancel();
                _objStream?.Close();
                _objTcpClient?.Close();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ref ex);
            }
            finally
            {
                // Cleared even if a close threw, so the health check reports disconnected and the
                // next send reconnects.
                _objReceiveCts = null;
                _objStream = null;
                _objTcpClient = null;
            }
        }
        #endregion
    }
}
