namespace VMSDatabase.Model.Database
{
    /// <summary>
    /// GroupInfosInDbDefine in database.
    /// </summary>
    public class GroupInfosInDb
    {
        /// <summary>
        /// CreateTimeTicks
        /// </summary>
        public long CreateTimeTicks { get; set; }
        /// <summary>
        /// Name
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// TotalDevNums
        /// </summary>
        public int TotalDevNums { get; set; }
        /// <summary>
        /// OnlineDevNums
        /// </summary>
        public int OnlineDevNums { get; set; }

        /// <summary>
        /// 用于设备列表中设备显示的先后顺序
        /// </summary>
        public int UIShowIndex { get; set; }
        /// <summary>
        /// 级别，根0，少级+1  DevGroupLevel
        /// </summary>
        public int GroupLevel { get; set; }

        /// <summary>
        /// GroupParent
        /// </summary>
        public long GroupParent { get; set; }

        /// <summary>
        /// IsExpand
        /// </summary>
        public bool IsExpand { get; set; }
        /// <summary>
        /// mark
        /// </summary>
        public string Mark { get; set; }
        /// <summary>
        /// CloudUserID
        /// </summary>
        public string CloudUserID { get; set; }
        /// <summary>
        /// 构造函数
        /// </summary>
        public GroupInfosInDb()
        {
        }
    }
}
