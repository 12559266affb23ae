// Stand-in for the maker's common library (OleDbData), written from this program's calls.
using System.Data.Common;

namespace common
{
    /// <summary>
    /// 一次查询的结果：读取器和计数查询得到的行数
    /// </summary>
    public class OleDbData
    {
        private DbDataReader reader;
        private int count;

        internal OleDbData(DbDataReader reader, int count)
        {
            this.reader = reader;
            this.count = count;
        }

        /// <summary>
        /// 查询失败时为 null
        /// </summary>
        public DbDataReader OleDbDataReader
        {
            get { return this.reader; }
        }

        /// <summary>
        /// 计数查询的结果；没有计数查询时为 0
        /// </summary>
        public int Count
        {
            get { return this.count; }
        }

        /// <summary>
        /// 关闭读取器
        /// </summary>
        public void closeCon()
        {
            if (this.reader != null)
            {
                this.reader.Close();
            }
        }
    }
}
