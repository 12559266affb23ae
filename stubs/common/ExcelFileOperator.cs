// Stand-in for the maker's common library (ExcelFileOperator), written from this program's calls.
using System.IO;

namespace common
{
    /// <summary>
    /// 目录数据文件（.EDBC）与它的压缩包（.ZIP）：解压、从服务器重新下载
    /// </summary>
    public class ExcelFileOperator
    {
        /// <summary>
        /// 解压到目录；成功为空，压缩包损坏为 "Error"
        /// </summary>
        public string UnMakeZipFile(string zipFile, string directory, string password)
        {
            return new CompressDecompressCalss().UnMakeZipFile(zipFile, directory, password);
        }

        public ExcelPathDirectory GetExcelPathDirectory()
        {
            return new ExcelPathIniOperator().ReadIni();
        }

        /// <summary>
        /// 下载压缩包到数据文件旁（同名 .ZIP）并解压；都成功时为 true
        /// </summary>
        public bool DownAndUnMakeZipFile(string url, string excelPath)
        {
            string directory = Path.GetDirectoryName(excelPath);
            string zipName = Path.GetFileName(excelPath.Replace(".EDBC", ".ZIP"));
            if (!new FileDownLoad(url, directory, zipName).DownLoad())
            {
                return false;
            }
            return this.UnMakeZipFile(Path.Combine(directory, zipName), directory, "") == "";
        }
    }
}
