// Stand-in for the maker's common library (EnvironmentDirectory), written from this program's calls.
using System;
using System.IO;

namespace common
{
    /// <summary>
    /// 每个用户自己的数据目录（下载列表库、记录文件等）
    /// </summary>
    public class EnvironmentDirectory
    {
        /// <summary>
        /// 用户应用程序数据目录下的 MyDownloader 目录，以目录分隔符结尾；不存在时创建
        /// </summary>
        public static string GetEnvironmentDirectory()
        {
            string directory = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "MyDownloader");
            Directory.CreateDirectory(directory);
            return directory + Path.DirectorySeparatorChar;
        }
    }
}
