/*
 * Holds one requested file ID, taken from the browser's download address and read back when
 * matching sheet rows.
 */
namespace MyDownloader.App.UI
{
    /// <summary>
    /// 浏览器请求中的一个文件（目录表中的 FILEID）
    /// </summary>
    public class ParseArgmentToSmart
    {
        private string fileId;

        public ParseArgmentToSmart(string fileId)
        {
            this.fileId = fileId;
        }

        public string FileId
        {
            get { return this.fileId; }
        }
    }
}
