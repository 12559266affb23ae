// Stand-in for the maker's common library (OleDBProviderHelper), written from this program's calls.
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace common
{
    /// <summary>
    /// 打开一个 .EDBC 数据库文件（此处为 SQLite 文件）执行程序中的 Access SQL：
    /// select top N 改写为 limit N，isnumeric、UCASE 由注册的函数提供。
    /// </summary>
    public class OleDBProviderHelper
    {
        private static readonly Regex TopRegex = new Regex(@"^\s*select\s+top\s+(\d+)\s+(.*?)[\s;]*$", RegexOptions.IgnoreCase | RegexOptions.Singleline);

        private string dataFile;
        private string errorInfo = "";

        static OleDBProviderHelper()
        {
            SqliteFunction.RegisterFunction(typeof(IsNumericFunction));
            SqliteFunction.RegisterFunction(typeof(UCaseFunction));
        }

        public OleDBProviderHelper(string dataFile)
        {
            this.dataFile = dataFile;
        }

        /// <summary>
        /// 最近一次执行的错误信息，成功时为空；文件损坏时与 Jet 一样报“不可识别的数据库格式”
        /// </summary>
        public string ErrorInfo
        {
            get { return this.errorInfo; }
        }

        /// <summary>
        /// 数据库备份目录，以目录分隔符结尾
        /// </summary>
        public static string getBakDirectory()
        {
            return Path.Combine(EnvironmentDirectory.GetEnvironmentDirectory(), "Bak") + Path.DirectorySeparatorChar;
        }

        public OleDbData ExecuteQueryReturnReader(string sql)
        {
            return this.ExecuteQueryReturnReader(sql, null);
        }

        /// <summary>
        /// 先执行计数查询，再读出查询结果（读出后即关闭连接，不锁住数据库文件）；失败时读取器为 null
        /// </summary>
        public OleDbData ExecuteQueryReturnReader(string sql, string countSql)
        {
            try
            {
                using (SqliteConnection connection = this.Open())
                {
                    int count = 0;
                    if (countSql != null)
                    {
                        using (SqliteCommand countCommand = new SqliteCommand(ToSqlite(countSql), connection))
                        {
                            count = Convert.ToInt32(countCommand.ExecuteScalar());
                        }
                    }
                    DataTable table = new DataTable();
                    using (SqliteDataAdapter adapter = new SqliteDataAdapter(ToSqlite(sql), connection))
                    {
                        adapter.Fill(table);
                    }
                    this.errorInfo = "";
                    return new OleDbData(table.CreateDataReader(), count);
                }
            }
            catch (Exception ex)
            {
                this.SetError(ex);
                return new OleDbData(null, 0);
            }
        }

        public OleDbData ExecuteQueryReturnReaderXue999(string sql)
        {
            return this.ExecuteQueryReturnReader(sql);
        }

        /// <summary>
        /// 查询结果装入 DataSet；失败时返回 null
        /// </summary>
        public DataSet ExecuteQueryReturnDataSet(string sql)
        {
            try
            {
                using (SqliteConnection connection = this.Open())
                using (SqliteDataAdapter adapter = new SqliteDataAdapter(ToSqlite(sql), connection))
                {
                    DataSet dataSet = new DataSet();
                    adapter.Fill(dataSet);
                    this.errorInfo = "";
                    return dataSet;
                }
            }
            catch (Exception ex)
            {
                this.SetError(ex);
                return null;
            }
        }

        public void ExecuteNonQuery(string sql)
        {
            this.ExecuteList(new List<string> { sql });
        }

        public void ExecuteNonListQuery(List<string> sqlList)
        {
            this.ExecuteList(sqlList);
        }

        public void ExecuteNonListQueryScan(List<string> sqlList)
        {
            this.ExecuteList(sqlList);
        }

        public void ExecuteNonListQueryForDepress(List<string> sqlList)
        {
            this.ExecuteList(sqlList);
        }

        public void ExecuteDownload_tmpDB(List<string> sqlList)
        {
            this.ExecuteList(sqlList);
        }

        /// <summary>
        /// 列表中的语句在一个事务中执行，任何一条失败则全部回滚
        /// </summary>
        private void ExecuteList(List<string> sqlList)
        {
            try
            {
                using (SqliteConnection connection = this.Open())
                using (SqliteTransaction transaction = connection.BeginTransaction())
                {
                    foreach (string sql in sqlList)
                    {
                        using (SqliteCommand command = new SqliteCommand(ToSqlite(sql), connection, transaction))
                        {
                            command.ExecuteNonQuery();
                        }
                    }
                    transaction.Commit();
                    this.errorInfo = "";
                }
            }
            catch (Exception ex)
            {
                this.SetError(ex);
            }
        }

        /// <summary>
        /// 打开已存在的数据库文件（不存在时不新建）
        /// </summary>
        internal SqliteConnection Open()
        {
            SqliteConnectionStringBuilder builder = new SqliteConnectionStringBuilder();
            builder.DataSource = this.dataFile;
            builder.FailIfMissing = true;
            SqliteConnection connection = new SqliteConnection(builder.ToString());
            connection.Open();
            return connection;
        }

        private static string ToSqlite(string sql)
        {
            Match top = TopRegex.Match(sql);
            if (top.Success)
            {
                return "select " + top.Groups[2].Value + " limit " + top.Groups[1].Value;
            }
            return sql;
        }

        private void SetError(Exception ex)
        {
            SqliteException sqliteException = ex as SqliteException;
            if (sqliteException != null && (sqliteException.ErrorCode == SQLiteErrorCode.NotADatabase || sqliteException.ErrorCode == SQLiteErrorCode.Corrupt))
            {
                this.errorInfo = "不可识别的数据库格式 '" + this.dataFile + "'。";
            }
            else
            {
                this.errorInfo = ex.Message;
            }
        }

        /// <summary>
        /// Access 的 IsNumeric：能读作数字时为真（-1），否则为假（0）
        /// </summary>
        [SqliteFunction(Name = "isnumeric", Arguments = 1, FuncType = FunctionType.Scalar)]
        private class IsNumericFunction : SqliteFunction
        {
            public override object Invoke(object[] args)
            {
                return Util.IsNumeric(Convert.ToString(args[0])) ? -1 : 0;
            }
        }

        /// <summary>
        /// Access 的 UCASE：转为大写
        /// </summary>
        [SqliteFunction(Name = "UCASE", Arguments = 1, FuncType = FunctionType.Scalar)]
        private class UCaseFunction : SqliteFunction
        {
            public override object Invoke(object[] args)
            {
                if (args[0] == null || args[0] is DBNull)
                {
                    return args[0];
                }
                return Convert.ToString(args[0]).ToUpperInvariant();
            }
        }
    }
}
