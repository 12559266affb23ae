// Stand-in for the maker's common library (CompressDecompressCalss), written from this program's calls.
using System;
using System.IO;
using System.IO.Compression;

namespace common
{
    /// <summary>
    /// ZIP 解压
    /// </summary>
    public class CompressDecompressCalss
    {
        /// <summary>
        /// 把压缩包中的文件解压到目录（覆盖同名文件）；成功为空，失败为 "Error"。
        /// 程序中的压缩包都没有密码。
        /// </summary>
        public string UnMakeZipFile(string zipFile, string directory, string password)
        {
            try
            {
                using (ZipArchive archive = ZipFile.OpenRead(zipFile))
                {
                    foreach (ZipArchiveEntry entry in archive.Entries)
                    {
                        string target = Path.Combine(directory, entry.FullName.Replace('\\', '/').Replace('/', Path.DirectorySeparatorChar));
                        if (entry.Name.Length == 0)
                        {
                            Directory.CreateDirectory(target);
                            continue;
                        }
                        Directory.CreateDirectory(Path.GetDirectoryName(target));
                        entry.ExtractToFile(target, true);
                    }
                }
                return "";
            }
            catch (Exception)
            {
                return "Error";
            }
        }
    }
}
