// Stand-in for the maker's catalogue-update library (ExcelFileUpdateLibrary), written from this program's calls.
using System;
using System.Collections.Specialized;
using System.Net;
using common;

namespace ExcelFileUpdateLibrary
{
    /// <summary>
    /// 下载统计：把下载完成的课件记到服务器的下载日志（目录服务器上的 /downlog）
    /// </summary>
    public class CreateDownlog
    {
        public void Addbbk_downlog(int downid, string user, string ip, int prodid, int downtype, int downcount)
        {
            NameValueCollection fields = new NameValueCollection();
            fields.Add("downid", downid.ToString());
            fields.Add("user", user);
            fields.Add("ip", ip);
            fields.Add("prodid", prodid.ToString());
            fields.Add("downtype", downtype.ToString());
            fields.Add("downcount", downcount.ToString());
            try
            {
                Uri server = new Uri(new ExcelPathIniOperator().ReadIni().ServersDirectory);
                using (WebClient client = new WebClient())
                {
                    client.UploadValues(new Uri(server, "/downlog"), fields);
                }
            }
            catch (UriFormatException)
            {
            }
            catch (WebException)
            {
            }
        }
    }
}
