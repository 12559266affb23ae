/*
 * Reads rows from local data files through common.OleDBProviderHelper by building SELECT
 * statements against a named table, and returns the helper's common.OleDbData result. Most readers
 * share one retry loop of up to three attempts. Each attempt opens a fresh helper and copies its
 * ErrorInfo into this object. When that text reports an unrecognized database format or a deleted
 * record, the file is deleted, downloaded again with CheckAndDownFile.DownLoadDataFile, and the
 * query is retried. getXue999MachineReader, getDepressPathReader and getDirAddPathValueReader make
 * a single attempt instead. Values inside quoted literals pass through EscapeSqlValue, while table
 * names go between square brackets as given.
 */
using System;
using System.Linq;
using System.Data.OleDb;
using System.IO;
using System.Windows.Forms;

namespace MyDownloader.App.UI
{
    public class ExcelOper
    {
        /// <summary>
        /// Holds the helper's error text from the latest attempt of a retrying reader. The
        /// single-attempt readers leave it unchanged, so it is only meaningful right after a
        /// retrying call.
        /// </summary>
        public string ErrorInfo
        {
            get { return errorInfo; }
            set { errorInfo = value; }
        }
        private string errorInfo = "";

        /// <summary>
        /// Doubles each single quote so the value stays inside a '...' literal; for example, O'Neil
        /// becomes O''Neil. Null is returned as null.
        /// </summary>
        private static string EscapeSqlValue(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// 读取教材的更新数据
        /// </summary>
        /// <param name="filename"></param>
        public common.OleDbData getLectureUrl(string fileName, string sheetName)
        { //选中的节点为第一层，读取的为全部的数据
            // Counts attempts. The loop stops after the third, so a file that still cannot be read
            // returns the reader from that last attempt, with ErrorInfo still set.
            int errorNum = 0;
            common.OleDBProviderHelper olehelper;
            string command;
            common.OleDbData reader;
            do
            {
                // A new helper is created on every attempt, so each retry opens the file as it is
                // after the delete and download step.
                olehelper = new common.OleDBProviderHelper(fileName);
                command = "";
                // Reads FILEID and LectureUrl for every row, with no filter.
                command = "select FILEID,LectureUrl  from [" + sheetName + "]";
                reader = olehelper.ExecuteQueryReturnReader(command);
                ErrorInfo = olehelper.ErrorInfo;
                errorNum++;
                // Only these two error texts trigger the repair, and the first one includes a
                // trailing space, so the helper's text must contain it exactly. Any other result,
                // including success with an empty ErrorInfo, ends the loop at once.
                if (ErrorInfo.Contains("不可识别的数据库格式 ") || ErrorInfo.Contains("记录被删除"))
                {
                    try
                    {
                        // Delete and download each have their own try block, so a failed delete
                        // still tries the download. A failure in either simply leads to the next
                        // attempt.
                        File.Delete(fileName);
                    }
                    catch (System.Exception ex)
                    {
                    }
                    try
                    {
                        common.CheckAndDownFile.DownLoadDataFile(fileName);
                    }
                    catch (System.Exception ex)
                    {
                    }
                }
                else
                {
                    break;
                }
            }
            while (errorNum < 3);
            return reader;
        }

        /// <summary>
        /// 读取其它类型文件的信息
        /// </summary>
        /// <param name="filename"></param>
        public common.OleDbData getOtherFiles(string fileName, string sheetName, string xinghao)
        { //选中的节点为第一层，读取的为全部的数据
            int errorNum = 0;
            common.OleDBProviderHelper olehelper;
            string command;
            common.OleDbData reader;
            do
            {
                olehelper = new common.OleDBProviderHelper(fileName);
                command = "";
                // Contains looks for a substring of the comma-joined list, so "视频学习机H2" matches,
                // as does any part of it such as "H3", or an empty string. Those models get a
                // query without ISBN and EDITION.
                if ("视频学习机H1,视频学习机H2,视频学习机H3".Contains(xinghao))
                {
                    command = "select FILEID,INNERFILENAME,CONTENT,MACHINES  from [" + sheetName + "]";
                }
                else
                {
                    // All other models also read ISBN and EDITION.
                    command = "select FILEID,INNERFILENAME, ISBN,EDITION,CONTENT,MACHINES  from [" + sheetName + "]";
                }
                reader = olehelper.ExecuteQueryReturnReader(command);
                ErrorInfo = olehelper.ErrorInfo;
                errorNum++;
                if (ErrorInfo.Contains("不可识别的数据库格式 ") || ErrorInfo.Contains("记录被删除"))
                {
                    try
                    {
                        File.Delete(fileName);
                    }
                    catch (System.Exception ex)
                    {
                    }
                    try
                    {
                        common.CheckAndDownFile.DownLoadDataFile(fileName);
                    }
                    catch (System.Exception ex)
                    {
                    }
                }
                else
                {
                    break;
                }
            }
            while (errorNum < 3);
            return reader;
        }

        /// <summary>
        /// 读取内容或icon的信息
        /// </summary>
        /// <param name="filename"></param>
        public common.OleDbData getContent(string fileName, string sheetName)
        { //选中的节点为第一层，读取的为全部的数据
            int errorNum = 0;
            common.OleDBProviderHelper olehelper;
            string command;
            common.OleDbData reader;
            do
            {
                olehelper = new common.OleDBProviderHelper(fileName);
                command = "";
                // Only the CONTENT and EDITION tables have a query here; each reads ID plus the
                // column with the same name as the table.
                if (sheetName.Equals("CONTENT"))
                {
                    command = "select ID,CONTENT  from [" + sheetName + "]";
                }
                else if (sheetName.Equals("EDITION"))
                {
                    command = "select ID,EDITION  from [" + sheetName + "]";
                }
                reader = olehelper.ExecuteQueryReturnReader(command);
                ErrorInfo = olehelper.ErrorInfo;
                errorNum++;
                if (ErrorInfo.Contains("不可识别的数据库格式 ") || ErrorInfo.Contains("记录被删除"))
                {
                    try
                    {
                        File.Delete(fileName);
                    }
                    catch (System.Exception ex)
                    {
                    }
                    try
                    {
                        common.CheckAndDownFile.DownLoadDataFile(fileName);
                    }
                    catch (System.Exception ex)
                    {
                    }
                }
                else
                {
                    break;
                }
            }
            while (errorNum < 3);
            return reader;
        }

        /// <summary>
        /// 读取未下载完毕前的文件机型信息
        /// </summary>
        public common.OleDbData getXue999MachineReader(string xinghao, string fileName)
        {
            // Single attempt with no repair step. Queries the fixed TB_Resources table through
            // ExecuteQueryReturnReaderXue999 and leaves ErrorInfo untouched.
            string sheetName = "TB_Resources";
            common.OleDBProviderHelper olehelper = new common.OleDBProviderHelper(fileName);
            // LIKE with % on both sides makes this a substring test, so xinghao "H1" also selects
            // rows whose machineIds contain "H10". A % or _ inside xinghao still acts as a
            // wildcard, because only quotes are escaped.
            string command = "select Node2,Node3,Node4,Node5,Node6,Id ,Url ," +
                    "FileName,FileSize,UpdateTime,Grade,Publisher,Subject,ISBN,Edition,machinePath,machineIds" +
              "  from [" + sheetName + "] where machineIds like " +
              " '%" + EscapeSqlValue(xinghao) + "%';";
            common.OleDbData reader = olehelper.ExecuteQueryReturnReaderXue999(command);
            return reader;
        }

        /// <summary>
        /// 读取教材的更新数据
        /// </summary>
        /// <param name="filename"></param>
        public common.OleDbData getEbookMachineReader(string fileName, string sheetName)
        { //选中的节点为第一层，读取的为全部的数据
            int errorNum = 0;
            common.OleDBProviderHelper olehelper;
            string command;
            string commandCount;
            common.OleDbData reader;
            do
            {
                olehelper = new common.OleDBProviderHelper(fileName);
                command = "";
                commandCount = "";

                // Rows come sorted by node2, node3, node4, then sn. A separate count query over
                // the same table is passed along with the row query.
                command = "select NODE1,NODE2,NODE3,NODE4,NODE5,FILEID,MACHINEPATH,SN" +
                                "  from [" + sheetName + "]" +
                                "  order by [node2],[node3],[node4],[sn] ";
                commandCount = "select count(*) from [" + sheetName + "]";
                reader = olehelper.ExecuteQueryReturnReader(command, commandCount);
                ErrorInfo = olehelper.ErrorInfo;
                errorNum++;
                if (ErrorInfo.Contains("不可识别的数据库格式 ") || ErrorInfo.Contains("记录被删除"))
                {
                    try
                    {
                        File.Delete(fileName);
                    }
                    catch (System.Exception ex)
                    {
                    }
                    try
                    {
                        common.CheckAndDownFile.DownLoadDataFile(fileName);
                    }
                    catch (System.Exception ex)
                    {
                    }
                }
                else
                {
                    break;
                }
            }
            while (errorNum < 3);
            return reader;
        }
        /// <summary>
        /// 读取教材的更新数据
        /// </summary>
        /// <param name="filename"></param>
        public common.OleDbData getMachineReader(string fileName, string sheetName, string updateTime)
        { //选中的节点为第一层，读取的为全部的数据
            int errorNum = 0;
            common.OleDBProviderHelper olehelper;
            string command;
            string commandCount;
            common.OleDbData reader;
            do
            {
                olehelper = new common.OleDBProviderHelper(fileName);
                command = "";
                commandCount = "";
                // A non-null, non-empty updateTime limits both the row query and the count query
                // to rows with ADDTIME at or after it, compared against a quoted text literal.
                if (updateTime != null && !updateTime.Equals(""))
                {
                    command = "select NODE1,NODE2,NODE3,NODE4,NODE5,FILEID ,MACHINEPATH,SN,chapters_0,chapters_1,chapters_2" +
                        "  from [" + sheetName + "] where   ADDTIME >= '" +
                    EscapeSqlValue(updateTime) + "'" +
                        "  order by [node2],[node3],[node4],[node5],[sn] ";
                    commandCount = "select count(*) from [" + sheetName + "] where    ([ADDTIME] >= '" +
                    EscapeSqlValue(updateTime) + "')";
                }
                else
                {
                    // Without updateTime every row is read, still ordered by node2 through node5
                    // and then sn, and the count covers the whole table.
                    command = "select NODE1,NODE2,NODE3,NODE4,NODE5,FILEID,MACHINEPATH,SN,chapters_0,chapters_1,chapters_2" +
                "  from [" + sheetName + "]" +
                "  order by [node2],[node3],[node4],[node5],[sn] ";
                    commandCount = "select count(*) from [" + sheetName + "]";
                }
                reader = olehelper.ExecuteQueryReturnReader(command, commandCount);
                ErrorInfo = olehelper.ErrorInfo;
                errorNum++;
                if (ErrorInfo.Contains("不可识别的数据库格式 ") || ErrorInfo.Contains("记录被删除"))
                {
                    try
                    {
                        File.Delete(fileName);
                    }
                    catch (System.Exception ex)
                    {
                    }
                    try
                    {
                        common.CheckAndDownFile.DownLoadDataFile(fileName);
                    }
                    catch (System.Exception ex)
                    {
                    }
                }
                else
                {
                    break;
                }
            }
            while (errorNum < 3);
            return reader;
        }

        /// <summary>
        /// 读取资料的更新数据
        /// </summary>
        /// <param name="filename"></param>
        public common.OleDbData getAllFiles(string fileName, string sheetName, string updateTime)
        { //选中的节点为第一层，读取的为全部的数据
            int errorNum = 0;
            common.OleDBProviderHelper olehelper;
            string command;
            common.OleDbData reader;
            do
            {
                olehelper = new common.OleDBProviderHelper(fileName);
                command = "";
                // updateTime must not be null here, since Equals is called on it directly, while
                // getMachineReader checks for null first. Both branches skip rows whose ISDEL
                // equals '1'.
                if (!updateTime.Equals(""))
                {
                    command = "select FILENAME,FILEID,FILESIZE,ADDTIME,TEACHERNAME " +
                            ",FILEPATH,ISOVERRIDE,GRADE,PUBLISHNO,SUBJECT " +
                        "  from [" + sheetName + "]  where ADDTIME >= '" + EscapeSqlValue(updateTime) + "' AND  ISDEL<>'1'";
                }
                else
                {
                    command = "select FILENAME,FILEID " +
                        ",FILESIZE,ADDTIME,TEACHERNAME,FILEPATH,ISOVERRIDE,GRADE,PUBLISHNO,SUBJECT " +
                        "  from [" + sheetName + "] where ISDEL<>'1'";
                }
                reader = olehelper.ExecuteQueryReturnReader(command);
                ErrorInfo = olehelper.ErrorInfo;
                errorNum++;
                if (ErrorInfo.Contains("不可识别的数据库格式 ") || ErrorInfo.Contains("记录被删除"))
                {
                    try
                    {
                        File.Delete(fileName);
                    }
                    catch (System.Exception ex)
                    {
                    }
                    try
                    {
                        common.CheckAndDownFile.DownLoadDataFile(fileName);
                    }
                    catch (System.Exception ex)
                    {
                    }
                }
                else
                {
                    break;
                }
            }
            while (errorNum < 3);
            return reader;
        }

        /// <summary>
        /// 读取电子书列表
        /// </summary>
        /// <param name="filename"></param>
        public common.OleDbData getEbookFiles(string fileName, string sheetName)
        { //选中的节点为第一层，读取的为全部的数据
            int errorNum = 0;
            common.OleDBProviderHelper olehelper;
            string command;
            common.OleDbData reader;
            do
            {
                olehelper = new common.OleDBProviderHelper(fileName);
                command = "";
                // Reads every row whose ISDEL is not '1', with no time filter.
                command = "select FILENAME,FILEID " +
                        ",FILESIZE,ADDTIME,FILEPATH,MACHINES  from [" + sheetName + "]  where ISDEL<>'1'";

                reader = olehelper.ExecuteQueryReturnReader(command);
                ErrorInfo = olehelper.ErrorInfo;
                errorNum++;
                if (ErrorInfo.Contains("不可识别的数据库格式 ") || ErrorInfo.Contains("记录被删除"))
                {
                    try
                    {

                        File.Delete(fileName);
                    }
                    catch (System.Exception ex)
                    {
                     }
                    try
                    {
                        common.CheckAndDownFile.DownLoadDataFile(fileName);
                    }
                    catch (System.Exception ex)
                    {
                    }
                }
                else
                {
                    break;
                }
            }
            while (errorNum < 3);
            return reader;
        }
        /// <summary>
        /// 读取学生读书推荐列表
        /// </summary>
        /// <param name="filename"></param>
        public common.OleDbData getRecormandFiles(string fileName, string sheetName)
        { //选中的节点为第一层，读取的为全部的数据
            int errorNum = 0;
            common.OleDBProviderHelper olehelper;
            string command;
            common.OleDbData reader;
            do
            {
                olehelper = new common.OleDBProviderHelper(fileName);
                command = "";
                // Uses the same ISDEL filter as getEbookFiles and also reads TEACHERNAME, GRADE
                // and SUBJECT.
                command = "select FILENAME,FILEID " +
                    ",FILESIZE,ADDTIME,TEACHERNAME,FILEPATH,GRADE,MACHINES,SUBJECT   from [" + sheetName + "]  where ISDEL<>'1'";
                reader = olehelper.ExecuteQueryReturnReader(command);
                ErrorInfo = olehelper.ErrorInfo;
                errorNum++;
                if (ErrorInfo.Contains("不可识别的数据库格式 ") || ErrorInfo.Contains("记录被删除"))
                {
                    try
                    {
                        File.Delete(fileName);
                    }
                    catch (Exception ex)
                    {
                    }
                    try
                    {
                        common.CheckAndDownFile.DownLoadDataFile(fileName);
                    }
                    catch (Exception ex)
                    {
                    }
                }
                else
                {
                    break;
                }
            }
            while (errorNum < 3);
            return reader;
        }

        /// <summary>
        /// 读取云文件的解压情况
        /// </summary>
        /// <param name="sourceId"></param>
        /// <returns></returns>
        public common.OleDbData getDepressPathReader(string sourceId)
        {
            // Reads depression.EDBC from the environment directory in one attempt with no repair.
            // The count query uses the same sourceId filter, so it counts only that id's headItem
            // rows.
            string destFileName = common.EnvironmentDirectory.GetEnvironmentDirectory() + "depression.EDBC";
            common.OleDBProviderHelper olehelper = new common.OleDBProviderHelper(destFileName);
            string command = "select sourceId,destDirectory from headItem where sourceId = '" + EscapeSqlValue(sourceId) + "'";
            string countCommand = "select count(*) from headItem where sourceId = '" + EscapeSqlValue(sourceId) + "'";
            common.OleDbData reader = olehelper.ExecuteQueryReturnReader(command, countCommand);
            return reader;
        }

        /// <summary>
        /// 读取云文件的解压情况
        /// </summary>
        /// <param name="sourceId"></param>
        /// <returns></returns>
        public common.OleDbData getDirAddPathValueReader(string sourceId)
        {
            string destFileName = common.EnvironmentDirectory.GetEnvironmentDirectory() + "depression.EDBC";
            common.OleDBProviderHelper olehelper = new common.OleDBProviderHelper(destFileName);
            // Same file and sourceId lookup as getDepressPathReader, but reads the fileItem table
            // and returns dirAddPathValue.
            string command = "select sourceId,dirAddPathValue from fileItem where sourceId = '" + EscapeSqlValue(sourceId) + "'";
            string countCommand = "select count(*) from fileItem where sourceId = '" + EscapeSqlValue(sourceId) + "'";
            common.OleDbData reader = olehelper.ExecuteQueryReturnReader(command, countCommand);
            return reader;
        }
    }
}
