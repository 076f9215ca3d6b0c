/*
 * Lets LINQ to SQL's DataContext run over a SQLite connection. DatabaseHelper passes an already
 * open SQLiteConnection to the IDbConnection constructor, while the single-string constructor
 * builds its own SQLiteConnection from a connection string.
 */
using System.Data;
using System.Data.Linq;
using System.Data.Linq.Mapping;
using System.Data.SQLite;

namespace VMSDatabase.Model.Database
{
    public class SQLiteDataContext : DataContext
    {
        //创建类时构造函数必须采用以参数形式传入的数据库地址
        public SQLiteDataContext(string sConnectionString, MappingSource mappingSource)
            : base(sConnectionString, mappingSource)
        {

        }

        public SQLiteDataContext(IDbConnection objConnection, MappingSource mappingSource)
               : base(objConnection, mappingSource)
        {

        }

        public SQLiteDataContext(string connectionString)
                : base(new SQLiteConnection(connectionString))
        {

        }

        public SQLiteDataContext(IDbConnection objConnection)
                : base(objConnection)
        {

        }
    }
}
