namespace WeltaRia.Defines
{
    /// <summary>
    /// SQL语句定义类
    /// </summary>
    public class IVYSQLDefines
    {
        /// <summary>
        /// A filter value equal to this single space is sent as column='' by GenerateExcuteSqlEx,
        /// because empty filter values are otherwise left out. A real one-space value therefore
        /// cannot be searched for.
        /// </summary>
        public const string _sSetEmptyValue = " "; //设置为空状态
    }
}
