namespace VMSDatabase.Model.Database
{
    /// <summary>
    /// 数据库表中定义对象, 含枚举值
    /// </summary>
    public class DatabaseDefines
    {
        /// <summary>
        /// Result of comparing a table with its expected definition. Values start at 0 for OK, so
        /// any non-zero value means the table needs work.
        /// </summary>
        public enum CheckDBTableStatus
        {
            TableStatusOK = 0,          // 表格正常
            TableNotExist = 1,          // 表格不存在
            LackColumn = 2,             // 缺少列
            NeedDelColumn = 3,          // 需要删除列
            NeedModifyColumn = 4,       // 需要修改列
        }
    }
}
