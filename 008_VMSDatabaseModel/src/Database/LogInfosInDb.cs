namespace VMSDatabase.Model.Database
{
    /// <summary>
    /// LogInfosInDbDefine in database.
    /// </summary>
    public class LogInfosInDb
    {
        /// <summary>
        /// OperateTime
        /// </summary>
        public string OperateTime { get; set; }
        /// <summary>
        /// 时间戳
        /// </summary>
        public long LogIndex { get; set; }
        /// <summary>
        /// user
        /// </summary>
        public string User { get; set; }
        /// <summary>
        /// Privilege
        /// </summary>
        public int Privilege { get; set; }
        /// <summary>
        /// PrivilegeName
        /// </summary>
        public string PrivilegeName { get; set; }
        /// <summary>
        /// 设备唯一码
        /// </summary>
        public string DevMapUniqueKey { get; set; }
        /// <summary>
        /// 通道ID
        /// </summary>
        public int DevChannel { get; set; }
        /// <summary>
        /// 操作
        /// </summary>
        public string OperationEx { get; set; }

        /// <summary>
        /// Operation type
        /// </summary>
        public int OperationType { get; set; }

        /// <summary>
        /// mark
        /// </summary>
        public string Mark { get; set; }
        /// <summary>
        /// 结果ID
        /// </summary>
        public int OperationResultID { get; set; }
        /// <summary>
        /// 构造函数
        /// </summary>
        public LogInfosInDb()
        {
        }
    }
}
