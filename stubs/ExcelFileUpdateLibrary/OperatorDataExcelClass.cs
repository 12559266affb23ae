// Stand-in for the maker's catalogue-update library (ExcelFileUpdateLibrary), written from this program's calls.
using System;
using System.IO;
using System.Net;
using common;

namespace ExcelFileUpdateLibrary
{
    /// <summary>
    /// 从服务器更新目录数据文件：服务器上的压缩包（ServersDirectory + 文件名.ZIP）比本地文件新时，下载解压替换本地文件
    /// </summary>
    public class OperatorDataExcelClass
    {
        /// <summary>
        /// 本地文件的修改时间记为服务器压缩包的时间，服务器没有更新的文件时不再下载；连不上服务器时本地文件不变
        /// </summary>
        public void FromDateDataToExcel(string excelPath)
        {
            ExcelFileOperator excelFileOperator = new ExcelFileOperator();
            string url = excelFileOperator.GetExcelPathDirectory().ServersDirectory + Path.GetFileNameWithoutExtension(excelPath) + ".ZIP";
            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
                request.Method = "HEAD";
                DateTime serverTime;
                using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                {
                    serverTime = response.LastModified.ToUniversalTime();
                }
                if (File.Exists(excelPath) && serverTime <= File.GetLastWriteTimeUtc(excelPath))
                {
                    return;
                }
                bool updated = excelFileOperator.DownAndUnMakeZipFile(url, excelPath);
                File.Delete(excelPath.Replace(".EDBC", ".ZIP"));
                if (updated)
                {
                    File.SetLastWriteTimeUtc(excelPath, serverTime);
                }
            }
            catch (UriFormatException)
            {
            }
            catch (WebException)
            {
            }
            catch (IOException)
            {
            }
        }

        /// <summary>
        /// 两次更新之间不占用任何资源
        /// </summary>
        public void Dispose()
        {
        }
    }
}
