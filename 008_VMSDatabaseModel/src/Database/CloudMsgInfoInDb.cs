namespace VMSDatabase.Model.Database
{
    /// <summary>
    /// CloudMsgInfoInDbDefine in database.
    /// </summary>
    public class CloudMsgInfoInDb
    {
        /// <summary>
        /// 唯一消息ID
        /// </summary>
        public string MsgId { get; set; }
        /// <summary>
        /// 设备Mac
        /// </summary>
        public string DevMac { get; set; }
        /// <summary>
        /// Title
        /// </summary>
        public string Title { get; set; }
        /// <summary>
        /// AlertText
        /// </summary>
        public string AlertText { get; set; }
        /// <summary>
        /// Description
        /// </summary>
        public string Description { get; set; }
        /// <summary>
        /// Sound
        /// </summary>
        public string Sound { get; set; }
        /// <summary>
        /// MsgType
        /// </summary>
        public int MsgType { get; set; }
        /// <summary>
        /// 3:video; 4:photo.
        /// </summary>
        public int ContentType { get; set; }
        /// <summary>
        /// TimeStamp
        /// </summary>
        public string TimeStamp { get; set; }
        /// <summary>
        /// Badge
        /// </summary>
        public int Badge { get; set; }

        /// <summary>
        /// ContentAvailable
        /// </summary>
        public int ContentAvailable { get; set; }
        /// <summary>
        /// 已读(TRUE , FALSE)
        /// </summary>
        public bool IsReaded { get; set; }
        /// <summary>
        /// 已删除(TRUE , FALSE)
        /// </summary>
        public bool IsDeleted { get; set; }
        /// <summary>
        /// CloudUserID
        /// </summary>
        public string CloudUserID { get; set; }
        /// <summary>
        /// 消息媒体图片集合(List<IVTCloudMessageImageItem> json)
        /// </summary>
        public string Media { get; set; }

        /// <summary>
        /// 此处为是否使用subyListEx的标志。当为true时，证明后台返回了bodyListEx或者已经转换了body字段。
        /// </summary>
        public int ReservedItem { get; set; }

        /// <summary>
        /// 最新消息带来的照片Baseinfo Id 用于过滤消息和照片的缩略图显示
        /// </summary>
        public string ImageBaseInfoIdEx { get; set; }

        /// <summary>
        /// 构造函数
        /// </summary>
        public CloudMsgInfoInDb()
        {
        }

    }
}
