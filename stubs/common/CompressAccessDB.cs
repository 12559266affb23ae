// Stand-in for the maker's common library (CompressAccessDB), written from this program's calls.
using Mono.Data.Sqlite;

namespace common
{
    /// <summary>
    /// 压缩数据库文件，收回删除记录占用的空间
    /// </summary>
    public class CompressAccessDB
    {
        public void Compact(string dataFile)
        {
            using (SqliteConnection connection = new OleDBProviderHelper(dataFile).Open())
            using (SqliteCommand command = new SqliteCommand("VACUUM", connection))
            {
                command.ExecuteNonQuery();
            }
        }
    }
}
