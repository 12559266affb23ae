// Stand-in for the maker's catalogue-update library (ExcelFileUpdateLibrary), written from this program's calls.
using System;
using System.IO;
using System.Net;
using common;

namespace ExcelFileUpdateLibrary
{
    /// <summary>
    /// 把机器上的文件传到服务器（目录服务器上的 /upload?machine=型号&amp;name=文件名，文件内容为请求体）
    /// </summary>
    public class UploadFilesClass
    {
        public void UploadFile(string filePath, string machine)
        {
            try
            {
                Uri server = new Uri(new ExcelPathIniOperator().ReadIni().ServersDirectory);
                Uri url = new Uri(server, "/upload?machine=" + Uri.EscapeDataString(machine) + "&name=" + Uri.EscapeDataString(Path.GetFileName(filePath)));
                using (WebClient client = new WebClient())
                {
                    client.UploadData(url, File.ReadAllBytes(filePath));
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
    }
}
