// Stand-in for the maker's common library (FileDownLoad), written from this program's calls.
using System;
using System.IO;
using System.Net;

namespace common
{
    /// <summary>
    /// 用 HTTP 下载一个文件到指定目录
    /// </summary>
    public class FileDownLoad
    {
        private string url;
        private string directory;
        private string fileName;

        public FileDownLoad(string url, string directory, string fileName)
        {
            this.url = url;
            this.directory = directory;
            this.fileName = fileName;
        }

        /// <summary>
        /// 下载成功为 true；失败时不留下不完整的文件
        /// </summary>
        public bool DownLoad()
        {
            string file = Path.Combine(this.directory, this.fileName);
            try
            {
                Directory.CreateDirectory(this.directory);
                using (WebClient client = new WebClient())
                {
                    client.DownloadFile(this.url, file);
                }
                return true;
            }
            catch (Exception)
            {
                try
                {
                    File.Delete(file);
                }
                catch (Exception)
                {
                }
                return false;
            }
        }
    }
}
