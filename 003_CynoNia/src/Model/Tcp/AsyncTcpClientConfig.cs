namespace CynoNia.Model.Tcp
{
    /// <summary>
    /// AsyncTcpClient 配置类
    /// </summary>
    public class AsyncTcpClientConfig
    {
        /// <summary>
        /// 最大重试次数
        /// </summary>
        public int MaxRetryAttempts { get; set; } = 3;
        
        /// <summary>
        /// 重试间隔（毫秒）
        /// </summary>
        public int RetryDelayMs { get; set; } = 1000;
        
        /// <summary>
        /// 连接超时时间（毫秒）
        /// </summary>
        public int ConnectionTimeoutMs { get; set; } = 5000;
        
        /// <summary>
        /// 发送超时时间（毫秒）
        /// </summary>
        public int SendTimeoutMs { get; set; } = 3000;
        
        /// <summary>
        /// 接收超时时间（毫秒）
        /// </summary>
        public int ReceiveTimeoutMs { get; set; } = 3000;
        
        /// <summary>
        /// 是否自动重连
        /// </summary>
        public bool AutoReconnect { get; set; } = true;
        
        /// <summary>
        /// 心跳间隔（毫秒）
        /// </summary>
        public int HeartbeatIntervalMs { get; set; } = 30000; // 30秒
        
        /// <summary>
        /// 是否启用自适应心跳间隔
        /// </summary>
        public bool UseAdaptiveHeartbeat { get; set; } = true; // 默认启用
        
        /// <summary>
        /// 自适应心跳最小间隔（毫秒）
        /// </summary>
        public int AdaptiveHeartbeatMinMs { get; set; } = 10000; // 10秒
        
        /// <summary>
        /// 自适应心跳最大间隔（毫秒）
        /// </summary>
        public int AdaptiveHeartbeatMaxMs { get; set; } = 60000; // 60秒
        
        /// <summary>
        /// 缓冲区大小（字节）
        /// </summary>
        public int BufferSize { get; set; } = 8192; // 8KB
        
        /// <summary>
        /// DataReceiver 最大池大小（同时最多处理的独立请求数）
        /// </summary>
        public int MaxPoolSize { get; set; } = 10;
        
        /// <summary>
        /// DataReceiver 初始池大小（预热数量）
        /// </summary>
        public int InitialPoolSize { get; set; } = 5;
        
        /// <summary>
        /// 是否启用详细日志（生产环境建议关闭）
        /// </summary>
        public bool EnableDetailedLogging { get; set; } = true;
        
        /// <summary>
        /// 连接健康检查间隔（毫秒）
        /// </summary>
        public int ConnectionHealthCheckIntervalMs { get; set; } = 5000; // 5秒
        
        /// <summary>
        /// 生成器守护线程最大重试次数（-1表示无限重试）
        /// </summary>
        public int MaxGuardianRetries { get; set; } = -1;
        
    }
}
