/*
 * Turns a parsed browser request into download items by reading the model's catalogue sheet and
 * keeping the rows whose file ID was requested and is known in the shared allBBKFileDic. The items
 * come out in sheet order, not request order.
 */
using System.Collections.Generic;
using common;
using MyDownloader.DownService;

namespace MyDownloader.App.UI
{
    /// <summary>
    /// 把浏览器请求的文件在该型号目录表中找出来，得到要下载的课程
    /// </summary>
    public class ParseArgmentToSmartClass
    {
        /// <param name="xinghao">请求的机型对应的型号名</param>
        /// <param name="request">解析后的请求</param>
        /// <param name="excelDirectory">目录表所在的目录（以分隔符结尾）</param>
        public List<SmartDownModel> FromDataToSmartDownModel(string xinghao, DownloadFileFromIEOneMachineClass request, string excelDirectory)
        {
            List<SmartDownModel> downloadList = new List<SmartDownModel>();
            CommonDownClass commonDown = DownloadGlobalStaticClass.commonDown;
            List<string> fileIds = new List<string>();
            foreach (ParseArgmentToSmart file in request.Files)
            {
                fileIds.Add(file.FileId);
            }
            string sheetName = Util.FromStringToTableNameString(xinghao);
            // The sheet name doubles as the file name, so excelDirectory must end with a
            // separator; no update time is given here.
            OleDbData oleDbData = new ExcelOper().getMachineReader(excelDirectory + sheetName + ".EDBC", sheetName, "");
            try
            {
                System.Data.Common.DbDataReader reader = oleDbData.OleDbDataReader;
                while (reader.Read())
                {
                    string fileId = reader[5].ToString();
                    // Remove succeeds only once per requested ID, so a file listed in several rows
                    // is taken once. Requested IDs missing from the sheet or from allBBKFileDic
                    // are dropped without notice.
                    if (fileIds.Remove(fileId) && commonDown.allBBKFileDic.ContainsKey(fileId))
                    {
                        downloadList.Add(ThreadAddTreenode.NewSmartDownModel(reader, commonDown.allBBKFileDic[fileId], xinghao));
                    }
                }
            }
            finally
            {
                oleDbData.closeCon();
            }
            return downloadList;
        }
    }
}
