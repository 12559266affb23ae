/*
 * Splits the protocol address the browser passes in into a machine ID and a list of requested file
 * IDs, which ParseArgmentToSmartClass later matches against the catalogue sheet.
 */
using System;
using System.Web;

namespace MyDownloader.App.UI
{
    /// <summary>
    /// 解析浏览器经下载协议传来的地址，形如 “协议名://download/?machineId=机型编码&amp;fileIds=编号,编号”
    /// （参数名不分大小写，值按 URL 编码）
    /// </summary>
    public class ParseDownloadFileFromIEClass
    {
        public DownloadFileFromIEOneMachineClass ParseIEURL(string url)
        {
            DownloadFileFromIEOneMachineClass request = new DownloadFileFromIEOneMachineClass();
            int queryIndex = url.IndexOf('?');
            // Without a '?', the whole address is treated as the query string.
            string query = queryIndex == -1 ? url : url.Substring(queryIndex + 1);
            foreach (string pair in query.Split(new char[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
            {
                int equalIndex = pair.IndexOf('=');
                if (equalIndex == -1)
                {
                    continue;
                }
                string key = pair.Substring(0, equalIndex).Trim().ToLower();
                // Values are URL-decoded before the comma split, so an encoded comma also
                // separates IDs; for example fileIds=3,%204 yields 3 and 4 after trimming.
                string value = HttpUtility.UrlDecode(pair.Substring(equalIndex + 1)).Trim();
                if (key.Equals("machineid"))
                {
                    request.MachineId = value;
                }
                else if (key.Equals("fileids") || key.Equals("fileid"))
                {
                    foreach (string fileId in value.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
                    {
                        request.Files.Add(new ParseArgmentToSmart(fileId.Trim()));
                    }
                }
            }
            return request;
        }
    }
}
