/*
 * Keeps a process-wide pool of AsyncTcpClient connections keyed by server address and port, and
 * routes connect, send and close requests to them by that key. ConnectAsync reuses a healthy
 * pooled client and refuses while another caller's connect for the same key is still running.
 * Otherwise it replaces a stale entry with a new client, which is pooled before its connect is
 * awaited. Callers keep the returned key for the send and close methods; an empty key means no
 * connection was made.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading.Tasks;
using CynoNia.Model.Log;
using CynoNia.Model.Wins;

namespace CynoNia.Model.Tcp
{
    public  class AsyncTcpClientManager
    {

        /// <summary>
        /// Counts every pooled entry, including clients whose connect is still in progress.
        /// </summary>
        private const int MAX_CONNECTIONS = 100;

        // 静态的连接池
        // Key: 连接的唯一标识符 (e.g., "ip+port")
        // Value: 对应的 AsyncTcpClient 实例
        private static ConcurrentDictionary<string, AsyncTcpClient> _dicAsyncTcpClients = null;
        
        /// <summary>
        /// Guards only the lazy creation of the pool dictionary; lookups and updates rely on
        /// ConcurrentDictionary.
        /// </summary>
        private static readonly object _lockObject = new object();

        /// <summary>
        /// Clients whose connect attempt has not yet completed.
        /// </summary>
        private static readonly ConcurrentDictionary<AsyncTcpClient, byte> _dicConnectingClients = new ConcurrentDictionary<AsyncTcpClient, byte>();
        

        /// <summary>
        /// 建立连接
        /// </summary>
        /// <param name="bIsPublisherTool">是否发布工具模式</param>
        /// <param name="sServerIPAddress">服务器IP地址</param>
        /// <param name="nServerPort">服务器端口</param>
        /// <param name="onDataReceivedCallback">数据接收回调</param>
        /// <returns>连接标识，失败时为空字符串</returns>
        public static async Task<string> ConnectAsync(bool bIsPublisherTool, string sServerIPAddress, int nServerPort, Action<string, byte[]> onDataReceivedCallback)
        {
            // Doubles as the return value: the key on success or reuse, empty on refusal or
            // failure.
            string  sAsyncTcpClientOperateKey= string.Empty;
            try
            {
                // 确保线程安全
                lock (_lockObject)
                {
                    if (_dicAsyncTcpClients == null)
                    {
                        _dicAsyncTcpClients = new ConcurrentDictionary<string, AsyncTcpClient>();
                    }
                }
                
                // Example: server "srv" and port 9000 give the key "srv+9000"; publisher mode is
                // not part of the key, so each address and port pair has one entry.
                sAsyncTcpClientOperateKey = sServerIPAddress+"+"+nServerPort.ToString();
                
                // 检查连接数是否超过限制
                if (_dicAsyncTcpClients.Count >= MAX_CONNECTIONS)
                {
                    // The limit is checked before the existing-key lookup, so with 100 entries
                    // even a request for an already pooled key returns empty.
                    LogHelper.WriteLog(string.Format("Connection limit reached. Max connections: {0}", MAX_CONNECTIONS));
                    return string.Empty;
                }
                
                // An existing entry is handled in one of three ways: reused if healthy, refused
                // with an empty key if still connecting, or removed and closed before a new client
                // is built.
                if (_dicAsyncTcpClients.TryGetValue(sAsyncTcpClientOperateKey, out var oldClient))
                {
                    // 检查连接是否仍然有效
                    if (IsClientConnected(oldClient))
                    {
                        LogHelper.WriteLog("Connection already exists and is active: " + sAsyncTcpClientOperateKey);
                        // 连接已存在并且有效，直接返回
                        return sAsyncTcpClientOperateKey;
                    }
                    else if (oldClient != null && _dicConnectingClients.ContainsKey(oldClient))
                    {
                        // Another caller is still connecting this client
                        return string.Empty;
                    }
                    else
                    {
                        // 连接已断开，移除并重新创建
                        _dicAsyncTcpClients.TryRemove(sAsyncTcpClientOperateKey, out _);
                        // The removed client is no longer reachable through the pool once this
                        // call is made.
                        oldClient?.AutoCloseSocketThenReconnect();
                    }
                }

                var newClient = new AsyncTcpClient(onDataReceivedCallback);
                // The client is marked as connecting before it enters the pool, so a caller that
                // finds it in the pool also finds the mark. The byte value is unused; this
                // dictionary serves as a set.
                _dicConnectingClients.TryAdd(newClient, 0);
                // Fails if another caller pooled the same key after the lookup above; this client
                // is then discarded and an empty key returned.
                if( _dicAsyncTcpClients.TryAdd(sAsyncTcpClientOperateKey, newClient))
                {
                    bool isConnected;
                    try
                    {
                        isConnected = await newClient.ConnectAsync(bIsPublisherTool, sServerIPAddress, nServerPort, sAsyncTcpClientOperateKey);
                    }
                    finally
                    {
                        // The finally clears the connecting mark even if the connect throws, so
                        // later calls for this key are not refused forever.
                        _dicConnectingClients.TryRemove(newClient, out _);
                    }
                    if (!isConnected)
                    {
                        // On a failed connect the entry is removed, so the next ConnectAsync for
                        // this key builds a fresh client.
                        _dicAsyncTcpClients.TryRemove(sAsyncTcpClientOperateKey, out _); // 连接失败，从池中移除
                        newClient?.AutoCloseSocketThenReconnect();
                        sAsyncTcpClientOperateKey = string.Empty;
                        LogHelper.WriteLog(string.Format("Failed to connect to {0}:{1}", sServerIPAddress, nServerPort));
                    }
                    else
                    {
                        LogHelper.WriteLog(string.Format("Successfully connected to {0}:{1}", sServerIPAddress, nServerPort));
                    }
                }
                else
                {
                    _dicConnectingClients.TryRemove(newClient, out _);
                    newClient?.AutoCloseSocketThenReconnect();
                    sAsyncTcpClientOperateKey = string.Empty;
                }

            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ex);
            }
            return sAsyncTcpClientOperateKey;
        }
        
        /// <summary>
        /// 从连接池中获取指定标识的连接
        /// </summary>
        /// <param name="sAsyncTcpClientOperateKey"></param>
        /// <param name="objAsyncTcpClient"></param>
        /// <returns></returns>
        private static bool GetAsyncTcpClientByOperateKey(string sAsyncTcpClientOperateKey, out AsyncTcpClient objAsyncTcpClient)
        {
            // For a null key, ContainsKey throws ArgumentNullException, which the catch logs, and
            // false is returned with a null client.
            objAsyncTcpClient = null;
            try
            {
                // 检查字典是否已初始化
                if (_dicAsyncTcpClients == null || !_dicAsyncTcpClients.ContainsKey(sAsyncTcpClientOperateKey))
                {
                    return false;
                }
                objAsyncTcpClient = _dicAsyncTcpClients[sAsyncTcpClientOperateKey];
                return true;
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ex);
            }

            return false;
        }



        /// <summary>
        /// 向已建立的连接发送本机网卡标识（发布工具模式）
        /// </summary>
        /// <param name="sAsyncTcpClientOperateKey"></param>
        /// <returns></returns>
        public static async Task<bool> SendIsIMEINetDevicePublisherModeAsync(string sAsyncTcpClientOperateKey)
        {
            try
            {
                // Sends the string returned by WindowInfos.GetMacByNetworkInterface, with
                // publisher mode set on the client first.
                var sIMEIMessage =  WindowInfos.GetMacByNetworkInterface();
                var bIsIMEINetDevicePublisherMode = true;
                return await SendWithRetryAsync(sAsyncTcpClientOperateKey, sIMEIMessage, bIsIMEINetDevicePublisherMode);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ex);
            }
            return false;
        }





        /// <summary>
        /// 向已建立的连接发送数据
        /// </summary>
        /// <param name="sAsyncTcpClientOperateKey"></param>
        /// <param name="sMessage"></param>
        /// <param name="bIsIMEINetDevicePublisherMode"></param>
        /// <returns></returns>
        public static async Task<bool> SendWithRetryAsync(string sAsyncTcpClientOperateKey, string sMessage, bool bIsIMEINetDevicePublisherMode = false)
        {
            try
            {
                // An unknown or null key returns false without sending anything.
                if (!GetAsyncTcpClientByOperateKey(sAsyncTcpClientOperateKey, out var objAsyncTcpClient))
                {
                    return false;
                }
                
                // A false flag leaves the client's mode as it was; this method only ever turns the
                // mode on.
                if (bIsIMEINetDevicePublisherMode)
                {
                    // 当是标记模式，则设置该内部标记，用于发送IMEINet标记的会话（发布工具时，需要发送IMEINet标记）
                    objAsyncTcpClient.SetIsIMEINetDevicePublisherMode(bIsIMEINetDevicePublisherMode);
                }
                
                return await objAsyncTcpClient.SendWithRetryAsync( sMessage);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ex);
            }
            return false;
        }



        /// <summary>
        /// 关闭指定的连接
        /// </summary>
        /// <param name="sAsyncTcpClientOperateKey"></param>
        public static void Close(string sAsyncTcpClientOperateKey)
        {
            try
            {
                if (!GetAsyncTcpClientByOperateKey(sAsyncTcpClientOperateKey, out var objAsyncTcpClient))
                {
                    return;
                }

                // Shutdown runs before the entry is removed; an unknown key does nothing and logs
                // nothing.
                objAsyncTcpClient.Shutdown();
                _dicAsyncTcpClients?.TryRemove(sAsyncTcpClientOperateKey, out _);
                LogHelper.WriteLog("Connection shutdown and removed: " + sAsyncTcpClientOperateKey);
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ex);
            }
        }

        
        /// <summary>
        /// 检查连接是否仍然有效
        /// </summary>
        /// <param name="client">AsyncTcpClient实例</param>
        /// <returns>连接是否有效</returns>
        private static bool IsClientConnected(AsyncTcpClient client)
        {
            try
            {
                // A null client, or one whose health check throws, counts as not connected.
                if (client == null)
                    return false;
                
                // 使用新的连接健康方法
                return client.IsConnectionHealthy();
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ex);
                return false;
            }
        }
        
        /// <summary>
        /// 关闭所有连接
        /// </summary>
        public static void CloseAllConnections()
        {
            try
            {
                if (_dicAsyncTcpClients == null)
                    return; // 静态尚未初始化，无连接可关闭
                
                // Keys are copied first so Close can remove entries while the loop runs; the
                // logged count is the size of that copy.
                var keys = _dicAsyncTcpClients.Keys.ToArray();
                foreach (var key in keys)
                {
                    Close(key);
                }
                
                LogHelper.WriteLog($"All {keys.Length} connections have been closed.");
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ex);
            }
        }
        
        /// <summary>
        /// 获取活动连接数量
        /// </summary>
        /// <returns>活动连接数量</returns>
        public static int GetActiveConnectionCount()
        {
            // Includes entries still connecting and entries whose connection has dropped but not
            // yet been cleaned up.
            return _dicAsyncTcpClients?.Count ?? 0;
        }
        
        /// <summary>
        /// 清理无效连接
        /// </summary>
        public static void CleanupInvalidConnections()
        {
            try
            {
                if (_dicAsyncTcpClients == null)
                    return; // 静态尚未初始化，无需清理
                
                var invalidKeys = new System.Collections.Generic.List<string>();
                
                // ConcurrentDictionary allows enumeration while other threads change it; removals
                // are made in the second loop, after enumeration ends.
                foreach (var kvp in _dicAsyncTcpClients)
                {
                    if (!IsClientConnected(kvp.Value))
                    {
                        invalidKeys.Add(kvp.Key);
                    }
                }
                
                foreach (var key in invalidKeys)
                {
                    Close(key);
                }
                
                if (invalidKeys.Count > 0)
                {
                    LogHelper.WriteLog($"Cleaned up {invalidKeys.Count} invalid connections.");
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.ExceptionParser(false, ex);
            }
        }
    }
}
