/*
 * Upgrades a user's local download databases in place. It first loads mapping tables from the data
 * files under the application's Config folder into dictionaries. It then rewrites file IDs, paths
 * and lecture URLs in the downloads, depression and downloads_tmp databases, and finally
 * normalizes machine names and IDs. ModifyAccess drives the whole upgrade and fixes the order:
 * every dictionary is filled before any rewrite reads it, and ReadModDownloads_tmp empties the
 * four file dictionaries, so it comes after ReadModDownloads. Each rewrite reads rows through a
 * reader, builds UPDATE strings in lists, closes the reader's connection, and then hands each list
 * to OleDBProviderHelper.ExecuteNonListQuery.
 */
using System;
using System.Collections.Generic;
using common;
using System.Windows.Forms;

namespace MyDownloader.Extension.UserDataBaseOper
{
    /// <summary>
    /// 对用户数据库提供相关操作
    /// 
    /// 目前主要提供对数据库文件的路径进行相关的修改
    /// </summary>
    public class UserDataOper
    {
        /// <summary>
        /// One instance is shared by the two wrappers at the end of the class and by the lecture
        /// passes, which also call its EncryptString directly; lookups in lectureUrlDic match only
        /// when its output equals the stored URL text exactly.
        /// </summary>
        URLDESOperClass uRLDESOperClass = new URLDESOperClass();

        /// <summary>
        /// 对用户数据库的文件路径进行升级
        /// </summary>
        public void ModifyAccess()
        {
            //读取新数据字典
            this.InitDicOper("资料BBK");
            // The sheets load in this order, and the dictionaries keep the first value seen for a
            // key, so a key found in several sheets takes its ID and path from the earliest sheet.
            this.InitDicOper("资料课程BBK");
            this.InitDicOper("资料BOOKSBBK");
            // Fills lectureUrlDic, which only ModJiangjiDownloads and ModJiangji_tmp read.
            this.InitJYDicOper();

            //修改下载库中的下载路径地址
            this.ReadModDownloads();
            this.ModJiangjiDownloads();
            // ReadModDownloads_tmp clears updateDic1 to updateDic4 when it finishes, so any pass
            // that needs them has to run before it.
            this.ReadModDownloads_tmp();
            this.ModJiangji_tmp();

            //升级下载库中的机型
            this.UpdateNodeMachine();
            // Runs after the renames above and upper-cases machineIds in both the downloads and
            // depression databases.
            this.UpdateMachineIds();
        }

        /// <summary>
        /// 获取EDBC环境下的数据库名称
        /// </summary>
        /// <returns></returns>
        private string GetDatabaseFileForEDBC()
        {
            // The directory string is concatenated directly, so it has to end with a path
            // separator already; the other databases are reached by replacing 'downloads' in this
            // path with 'depression'.
            string databasePath = EnvironmentDirectory.GetEnvironmentDirectory() + "downloads.EDBC";
            return databasePath;
        }

        /// <summary>
        /// 将下载库中的机型名称进行统一的升级
        /// </summary>
        private void UpdateNodeMachine()
        {
            string databasePath = this.GetDatabaseFileForEDBC();

            List<string> updateStatementList = new List<string>();

            // Each statement maps one old machine label to its new spelling, e.g. 'Book 2' becomes
            // 'BOOK2'; the new values never equal an old label, so running this again changes
            // nothing further.
            string statement1 = "update DownloadItem set NodeMachine='BOOK2' WHERE NODEMACHINE='Book 2'";
            string statement2 = "update DownloadItem set NodeMachine='BOOK3' WHERE NODEMACHINE='Book 3'";
            string statement3 = "update DownloadItem set NodeMachine='时尚版S1' WHERE NODEMACHINE='时尚版'";
            string statement4 = "update DownloadItem set NodeMachine='视频学习机H1' WHERE NODEMACHINE='视频学习机 H1'";
            string statement5 = "update DownloadItem set NodeMachine='视频学习机H2' WHERE NODEMACHINE='视频学习机 H2'";
            string statement6 = "update DownloadItem set NodeMachine='视频学习机H3' WHERE NODEMACHINE='视频学习机 H3'";

            updateStatementList.Add(statement1);
            updateStatementList.Add(statement2);
            updateStatementList.Add(statement3);
            updateStatementList.Add(statement4);
            updateStatementList.Add(statement5);
            updateStatementList.Add(statement6);

            // All six statements go to the downloads database in one ExecuteNonListQuery call.
            OleDBProviderHelper helper = new OleDBProviderHelper(databasePath);
            helper.ExecuteNonListQuery(updateStatementList);
            helper = null;
        }

        private void UpdateMachineIds()
        {
            string databasePath = this.GetDatabaseFileForEDBC();

            List<string> updateStatementList = new List<string>();

            // UCASE upper-cases machineIds in every DownloadItem row, e.g. 'ab12' becomes 'AB12'.
            string statement1 = "Update DownloadItem SET machineIds=UCASE(machineIds)";
            updateStatementList.Add(statement1);

            OleDBProviderHelper helper = new OleDBProviderHelper(databasePath);
            helper.ExecuteNonListQuery(updateStatementList);
            helper = null;

            updateStatementList.Clear();

            // Switches to the depression database; the list was cleared first so the DownloadItem
            // statement is not sent there as well.
            databasePath = databasePath.Replace("downloads", "depression");
            string statement2 = "Update headItem SET machineIds=UCASE(machineIds)";
            updateStatementList.Add(statement2);

            helper = new OleDBProviderHelper(databasePath);
            helper.ExecuteNonListQuery(updateStatementList);
            helper = null;

            updateStatementList.Clear();
        }

        /// <summary>
        /// Key is the first ';'-separated token of a MD5CRYPT value from the data sheets, and the
        /// value is that row's FILEID; the two download passes match it against the first token of
        /// attribute4.
        /// </summary>
        private Dictionary<string, string> updateDic1 = new Dictionary<string, string>();

        /// <summary>
        /// Same keys as updateDic1, filled in the same step, with the row's FILEPATH as the value.
        /// </summary>
        private Dictionary<string, string> updateDic2 = new Dictionary<string, string>();

        //资料文件名 -> FileID
        private Dictionary<string, string> updateDic3 = new Dictionary<string, string>();

        //资料文件名 -> 文件路径
        private Dictionary<string, string> updateDic4 = new Dictionary<string, string>();

        //讲义字典  讲义地址 -> FileID
        private Dictionary<string, string> lectureUrlDic = new Dictionary<string, string>();

        /// <summary>
        /// 对写入SQL语句的值进行转义
        /// </summary>
        private static string EscapeSql(string value)
        {
            // Doubles each single quote so a value can sit inside a '...' SQL literal, e.g. it's
            // becomes it''s; null becomes an empty literal.
            return value == null ? "" : value.Replace("'", "''");
        }

        /// <summary>
        /// 升级下载库中的文件路径
        /// 
        /// 需要另两个库中存在升级后相应的数据
        /// </summary>
        private void ReadModDownloads()
        {
            // DownloadItem and SegmentItem statements are for the downloads database, and fileItem
            // and headItem statements are for the depression database, so each batch runs on its
            // own file.
            List<string> modList = new List<string>();
            List<string> modSegmentList = new List<string>();
            List<string> modFileList = new List<string>();
            List<string> modHeadList = new List<string>();

            OleDBProviderHelper oleDBProviderHelper = null;
            string databasePath = this.GetDatabaseFileForEDBC();
            string strSQL = "select attribute4, sourceId, fn from DownloadItem";
            oleDBProviderHelper = new OleDBProviderHelper(databasePath);

            OleDbData oleDbData = null;

            string updateModStatement = "";

            try
            {
                // An exception from here on ends the read, for example when an attribute4 made
                // only of ';' splits to an empty array; statements queued before it still run
                // after the finally block.
                oleDbData = oleDBProviderHelper.ExecuteQueryReturnReader(strSQL);
                System.Data.Common.DbDataReader oleDbReader = oleDbData.OleDbDataReader;

                while (oleDbReader.Read())
                {
                    // Column order follows the SELECT: 0 attribute4, 1 sourceId, 2 fn.
                    string tmpSourceId = oleDbReader[1].ToString();
                    string tmpAttribute4 = oleDbReader[0].ToString();
                    string fileName = oleDbReader[2].ToString();

                    //返回id
                    if (!tmpAttribute4.Equals(""))
                    {
                        // Only the first token is the key, e.g. 'abc;def' gives 'abc', which
                        // matches how InitDicOper keys updateDic1 and updateDic2.
                        string[] strTmp = tmpAttribute4.Split(new Char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
                        string attribute4 = strTmp[0];

                        // A non-empty attribute4 that is not in both dictionaries leaves the row
                        // unchanged, and the file-name lookup below is not tried for it.
                        if (updateDic1.ContainsKey(attribute4) && updateDic2.ContainsKey(attribute4))
                        {
                            // If the mapped ID equals the current sourceId, only the path changes,
                            // in DownloadItem.URL and headItem.Attribute1; otherwise the ID is
                            // rewritten too.
                            string newSourceId = updateDic1[attribute4].ToString();
                            string newPath = updateDic2[attribute4].ToString();

                            //直接修改即可
                            if (newSourceId.Equals(tmpSourceId))
                            {
                                //下载库进行修改
                                updateModStatement = "update DownloadItem set URL='" + EscapeSql(newPath) + "'  where sourceId='" + EscapeSql(tmpSourceId) + "'";
                                modList.Add(updateModStatement);
                                updateModStatement = "";

                                //headitem库的attribute1需要进行相应的修改
                                updateModStatement = "update headItem set Attribute1='" + EscapeSql(newPath) + "'  where sourceId='" + EscapeSql(tmpSourceId) + "'";
                                modHeadList.Add(updateModStatement);
                                updateModStatement = "";
                            }
                            else//sourceid不相同的情况下，需要进行非常多的修改了
                            {
                                // Every table keyed by sourceId is moved from the old ID to the
                                // new one, so DownloadItem, SegmentItem, fileItem and headItem
                                // rows keep pointing at each other.
                                updateModStatement = "update DownloadItem set sourceId='" + EscapeSql(newSourceId) + "', URL='" + EscapeSql(newPath) + "'  where sourceId='" + EscapeSql(tmpSourceId) + "'";
                                modList.Add(updateModStatement);
                                updateModStatement = "";

                                updateModStatement = "update SegmentItem set sourceId='" + EscapeSql(newSourceId) + "' where sourceId='" + EscapeSql(tmpSourceId) + "'";
                                modSegmentList.Add(updateModStatement);
                                updateModStatement = "";

                                updateModStatement = "update fileItem set sourceId='" + EscapeSql(newSourceId) + "' where sourceId='" + EscapeSql(tmpSourceId) + "'";
                                modFileList.Add(updateModStatement);
                                updateModStatement = "";

                                updateModStatement = "update headItem set sourceId='" + EscapeSql(newSourceId) + "', Attribute1='" + EscapeSql(newPath) + "'  where sourceId='" + EscapeSql(tmpSourceId) + "'";
                                modHeadList.Add(updateModStatement);
                                updateModStatement = "";
                            }
                        }
                    }
                    else if (updateDic3.ContainsKey(fileName) && updateDic4.ContainsKey(fileName))
                    {
                        // Fallback for rows with an empty attribute4: fn is looked up in
                        // updateDic3 and updateDic4, and the same two cases as above follow.
                        string newSourceId = updateDic3[fileName].ToString();
                        string newPath = updateDic4[fileName].ToString();

                        //直接修改即可
                        if (newSourceId.Equals(tmpSourceId))
                        {
                            //下载库进行修改
                            updateModStatement = "update DownloadItem set URL='" + EscapeSql(newPath) + "'  where sourceId='" + EscapeSql(tmpSourceId) + "'";
                            modList.Add(updateModStatement);
                            updateModStatement = "";

                            //headitem库的attribute1需要进行相应的修改
                            updateModStatement = "update headItem set Attribute1='" + EscapeSql(newPath) + "'  where sourceId='" + EscapeSql(tmpSourceId) + "'";
                            modHeadList.Add(updateModStatement);
                            updateModStatement = "";
                        }
                        else//sourceid不相同的情况下，需要进行非常多的修改了
                        {
                            updateModStatement = "update DownloadItem set sourceId='" + EscapeSql(newSourceId) + "', URL='" + EscapeSql(newPath) + "'  where sourceId='" + EscapeSql(tmpSourceId) + "'";
                            modList.Add(updateModStatement);
                            updateModStatement = "";

                            updateModStatement = "update SegmentItem set sourceId='" + EscapeSql(newSourceId) + "' where sourceId='" + EscapeSql(tmpSourceId) + "'";
                            modSegmentList.Add(updateModStatement);
                            updateModStatement = "";

                            updateModStatement = "update fileItem set sourceId='" + EscapeSql(newSourceId) + "' where sourceId='" + EscapeSql(tmpSourceId) + "'";
                            modFileList.Add(updateModStatement);
                            updateModStatement = "";

                            updateModStatement = "update headItem set sourceId='" + EscapeSql(newSourceId) + "', Attribute1='" + EscapeSql(newPath) + "'  where sourceId='" + EscapeSql(tmpSourceId) + "'";
                            modHeadList.Add(updateModStatement);
                            updateModStatement = "";
                        }
                    }
                    
                }
            }
            catch (System.Exception ex)
            {

            }
            finally
            {
                // The reader's connection is closed before any update runs.
                if (oleDbData != null)
                {
                    oleDbData.closeCon();
                    oleDbData = null;
                }
            }

            oleDBProviderHelper = null;

            if (modList.Count > 0)
            {
                // Created only when there are DownloadItem statements.
                oleDBProviderHelper = new OleDBProviderHelper(databasePath);
                oleDBProviderHelper.ExecuteNonListQuery(modList);
                modList.Clear();
            }

            if (modSegmentList.Count > 0)
            {
                // SegmentItem statements are queued only together with DownloadItem ones, so
                // whenever this list is non-empty the helper above exists.
                oleDBProviderHelper.ExecuteNonListQuery(modSegmentList);
                modSegmentList.Clear();
            }

            oleDBProviderHelper = null;

            // fileItem and headItem are in the depression database.
            databasePath = databasePath.Replace("downloads", "depression");

            oleDBProviderHelper = new OleDBProviderHelper(databasePath);

            if (modFileList.Count > 0)
            {
                oleDBProviderHelper.ExecuteNonListQuery(modFileList);
                modFileList.Clear();
            }

            if (modHeadList.Count > 0)
            {
                oleDBProviderHelper.ExecuteNonListQuery(modHeadList);
                modHeadList.Clear();
            }

            oleDBProviderHelper = null;
        }

        /// <summary>
        /// Applies the same mapping as ReadModDownloads to SmartdownModel in downloads_tmp, where
        /// FILEID stands in the place of sourceId and FILEPATH in the place of the URL; only one
        /// table is involved, so each case becomes a single UPDATE.
        /// </summary>
        private void ReadModDownloads_tmp()
        {
            List<string> modList = new List<string>();

            // downloads_tmp sits in the same directory as the downloads database.
            string databasePath = EnvironmentDirectory.GetEnvironmentDirectory() + "downloads_tmp.EDBC";
            string strSQL = "select attribute4, FILEID, FILENAME from SmartdownModel";
            OleDBProviderHelper oleDBProviderHelper = new OleDBProviderHelper(databasePath);

            OleDbData oleDbData = null;

            string updateModStatement = "";

            try
            {
                oleDbData = oleDBProviderHelper.ExecuteQueryReturnReader(strSQL);
                System.Data.Common.DbDataReader oleDbReader = oleDbData.OleDbDataReader;

                while (oleDbReader.Read())
                {
                    // Columns: 0 attribute4, 1 FILEID, 2 FILENAME; the file name is read only when
                    // attribute4 is empty.
                    string tmpMd5 = oleDbReader[1].ToString();
                    string tmpAttribute4 = oleDbReader[0].ToString();

                    //返回id
                    if (!tmpAttribute4.Equals(""))
                    {
                        string[] strTmp = tmpAttribute4.Split(new Char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
                        string attribute4 = strTmp[0];

                        if (updateDic1.ContainsKey(attribute4) && updateDic2.ContainsKey(attribute4))
                        {
                            string newSourceId = updateDic1[attribute4].ToString();
                            string newPath = updateDic2[attribute4].ToString();

                            //直接修改即可
                            if (newSourceId.Equals(tmpMd5))
                            {
                                updateModStatement = "update SmartdownModel set FILEPATH='" + EscapeSql(newPath) + "'  where FILEID='" + EscapeSql(tmpMd5) + "'";
                                modList.Add(updateModStatement);
                                updateModStatement = "";
                            }
                            else//sourceid不相同的情况下，需要进行非常多的修改了
                            {
                                updateModStatement = "update SmartdownModel set FILEID='" + EscapeSql(newSourceId) + "', FILEPATH='" + EscapeSql(newPath) + "'  where FILEID='" + EscapeSql(tmpMd5) + "'";
                                modList.Add(updateModStatement);
                                updateModStatement = "";
                            }
                        }
                    }
                    else//是否包含sourceid
                    {
                        string fileName = oleDbReader[2].ToString();

                        if (updateDic3.ContainsKey(fileName) && updateDic4.ContainsKey(fileName))
                        {
                            string newSourceId = updateDic3[fileName].ToString();
                            string newPath = updateDic4[fileName].ToString();

                            //直接修改即可
                            if (newSourceId.Equals(tmpMd5))
                            {
                                updateModStatement = "update SmartdownModel set FILEPATH='" + EscapeSql(newPath) + "'  where FILEID='" + EscapeSql(tmpMd5) + "'";
                                modList.Add(updateModStatement);
                                updateModStatement = "";
                            }
                            else//sourceid不相同的情况下，需要进行非常多的修改了
                            {
                                updateModStatement = "update SmartdownModel set FILEID='" + EscapeSql(newSourceId) + "', FILEPATH='" + EscapeSql(newPath) + "'  where FILEID='" + EscapeSql(tmpMd5) + "'";
                                modList.Add(updateModStatement);
                                updateModStatement = "";
                            }
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {

            }
            finally
            {
                if (oleDbData != null)
                {
                    oleDbData.closeCon();
                    oleDbData = null;
                }
            }

            if (modList.Count > 0)
            {
                oleDBProviderHelper.ExecuteNonListQuery(modList);
                modList.Clear();
            }

            oleDBProviderHelper = null;

            // Empties the four file dictionaries after their last use in ModifyAccess;
            // lectureUrlDic is kept for the lecture passes.
            updateDic1.Clear();
            updateDic2.Clear();

            updateDic3.Clear();
            updateDic4.Clear();
        }

        /// <summary>
        /// 进行升级数据的组织
        /// </summary>
        private void InitDicOper(string sheetName)
        {            
            // sheetName names both the data file under the startup folder's Config\EDBLKData and
            // the table read from it, e.g. sheet X reads table X from X.EDBC.
            string databasePath = Application.StartupPath + @"\Config\EDBLKData\" + sheetName + ".EDBC";
            // MD5CRYPT (column 0) supplies the keys of updateDic1 and updateDic2, and FILENAME
            // (column 3) the keys of updateDic3 and updateDic4; FILEID (1) and FILEPATH (2) are
            // the values.
            string strSQL = "select MD5CRYPT, FILEID, FILEPATH, FILENAME from " + sheetName;
            OleDBProviderHelper oleDBProviderHelper = new OleDBProviderHelper(databasePath);

            OleDbData oleDbData = null;

            try
            {
                oleDbData = oleDBProviderHelper.ExecuteQueryReturnReader(strSQL);
                System.Data.Common.DbDataReader oleDbReader = oleDbData.OleDbDataReader;

                while (oleDbReader.Read())
                {
                    // A row that throws, such as a MD5CRYPT made only of ';', is skipped, and
                    // reading goes on with the next row.
                    try
                    {
                        string condition = oleDbReader[0].ToString();
                        if (!condition.Equals(""))
                        {
                            string[] strTmp = condition.Split(new Char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);

                            string id = strTmp[0];

                            // ContainsKey keeps the first value for a key, both within one sheet
                            // and across sheets loaded earlier.
                            if (!updateDic1.ContainsKey(id))
                            {
                                updateDic1.Add(id, oleDbReader[1].ToString());
                            }

                            if (!updateDic2.ContainsKey(id))
                            {
                                updateDic2.Add(id, oleDbReader[2].ToString());
                            }
                        }                        

                        // File-name entries are added even when MD5CRYPT is empty, so updateDic3
                        // and updateDic4 can hold keys the first two lack, including an empty file
                        // name.
                        string fileName = oleDbReader[3].ToString();

                        if (!updateDic3.ContainsKey(fileName))
                        {
                            updateDic3.Add(fileName, oleDbReader[1].ToString());
                        }

                        if (!updateDic4.ContainsKey(fileName))
                        {
                            updateDic4.Add(fileName, oleDbReader[2].ToString());
                        }
                    }
                    catch (System.Exception ex)
                    {

                    }
                }
            }
            catch (System.Exception ex)
            {

            }
            finally
            {
                if (oleDbData != null)
                {
                    oleDbData.closeCon();
                    oleDbData = null;
                }
            }

            oleDBProviderHelper = null;
        }

        /// <summary>
        /// 初始化讲义url字典
        /// </summary>
        private void InitJYDicOper()
        {
            // Lecture URLs are read only from the first data file, from its LectureUrl table.
            string databasePath = Application.StartupPath + @"\Config\EDBLKData\资料BBK.EDBC";

            string strSQL = "select FILEID, LECTUREURL from  LectureUrl";
            OleDBProviderHelper oleDBProviderHelper = new OleDBProviderHelper(databasePath);

            OleDbData oleDbData = null;

            try
            {
                oleDbData = oleDBProviderHelper.ExecuteQueryReturnReader(strSQL);
                System.Data.Common.DbDataReader oleDbReader = oleDbData.OleDbDataReader;

                while (oleDbReader.Read())
                {
                    string fileidStr = oleDbReader[0].ToString();
                    string url = oleDbReader[1].ToString();

                    // Keyed by the URL text as stored; for a duplicate URL the first FILEID wins.
                    if (!lectureUrlDic.ContainsKey(url))
                    {
                        lectureUrlDic.Add(url, fileidStr);
                    }
                }
            }
            catch (System.Exception ex)
            {

            }
            finally
            {
                if (oleDbData != null)
                {
                    oleDbData.closeCon();
                    oleDbData = null;
                }
            }

            oleDBProviderHelper = null;
        }

        /// <summary>
        /// 修改数据库中的讲义数据
        /// </summary>
        private void ModJiangjiDownloads()
        {
            List<string> modList = new List<string>();
            List<string> modHeadItemList = new List<string>();

            string databasePath = this.GetDatabaseFileForEDBC();
            // Selects lecture rows: fn starting with the '(讲义)' prefix and sourceId ending in
            // '.0'.
            string strSQL = "select sourceId, URL from DownloadItem where fn like '(讲义)%' and sourceId like '%.0'";
            OleDBProviderHelper oleDBProviderHelper = new OleDBProviderHelper(databasePath);

            OleDbData oleDbData = null;

            string updateModStatement = "";

            try
            {
                oleDbData = oleDBProviderHelper.ExecuteQueryReturnReader(strSQL);
                System.Data.Common.DbDataReader oleDbReader = oleDbData.OleDbDataReader;

                while (oleDbReader.Read())
                {
                    string tmpSourceId = oleDbReader[0].ToString();
                    string tmpURL = oleDbReader[1].ToString();

                    // The URL is decrypted, its old host prefix is swapped for the new one if
                    // present, and it is encrypted again; rows without the old prefix are still
                    // re-encrypted and rewritten.
                    string realUrl = this.DecryptString(tmpURL);

                    if (realUrl.StartsWith("http://www.old-lectures.example/"))
                    {
                        realUrl = realUrl.Replace("http://www.old-lectures.example/", "http://dv.new-lectures.example/");
                    }

                    string encrptUrl = uRLDESOperClass.EncryptString(realUrl);

                    string newSourceId = tmpSourceId;

                    //讲义字典中找到了，说明需要进行更新
                    if (lectureUrlDic.ContainsKey(encrptUrl))
                    {
                        //下载库进行修改
                        newSourceId = lectureUrlDic[encrptUrl].ToString();
                        // A match gives the new ID, and SegmentItem and fileItem rows are moved to
                        // it; the two lists are split by database, not by table.
                        updateModStatement = "update SegmentItem set sourceId='" + EscapeSql(newSourceId) + "'  where sourceId='" + EscapeSql(tmpSourceId) + "'";
                        modList.Add(updateModStatement);

                        updateModStatement = "update fileItem set sourceId='" + EscapeSql(newSourceId) + "'  where sourceId='" + EscapeSql(tmpSourceId) + "'";
                        modHeadItemList.Add(updateModStatement);
                    }

                    // DownloadItem and headItem are matched on the old encrypted URL rather than
                    // sourceId, and are rewritten even without a dictionary match, in which case
                    // sourceId keeps its old value.
                    updateModStatement = "update DownloadItem set URL='" + EscapeSql(encrptUrl) + "', sourceId='" + EscapeSql(newSourceId) + "'  where URL='" + EscapeSql(tmpURL) + "'";
                    modList.Add(updateModStatement);

                    updateModStatement = "update headItem set Attribute1='" + EscapeSql(encrptUrl) + "', sourceId='" + EscapeSql(newSourceId) + "'  where Attribute1='" + EscapeSql(tmpURL) + "'";
                    modHeadItemList.Add(updateModStatement);

                    updateModStatement = "";                    
                }
            }
            catch (System.Exception ex)
            {

            }
            finally
            {
                if (oleDbData != null)
                {
                    oleDbData.closeCon();
                    oleDbData = null;
                }
            }

            if (modList.Count > 0)
            {
                // This list holds both SegmentItem and DownloadItem statements, all for the
                // downloads database.
                oleDBProviderHelper = new OleDBProviderHelper(databasePath);
                oleDBProviderHelper.ExecuteNonListQuery(modList);
                modList.Clear();
            }

            oleDBProviderHelper = null;

            // modHeadItemList holds the fileItem and headItem statements, which run against the
            // depression database.
            databasePath = databasePath.Replace("downloads", "depression");

            oleDBProviderHelper = new OleDBProviderHelper(databasePath);

            if (modHeadItemList.Count > 0)
            {
                oleDBProviderHelper.ExecuteNonListQuery(modHeadItemList);
                modHeadItemList.Clear();
            }

            oleDBProviderHelper = null;
        }

        /// <summary>
        /// Performs the same lecture rewrite as ModJiangjiDownloads on SmartdownModel in
        /// downloads_tmp, with FILEID and FILEPATH in place of sourceId and URL; it relies on
        /// lectureUrlDic still being filled.
        /// </summary>
        private void ModJiangji_tmp()
        {
            List<string> modList = new List<string>();

            string databasePath = EnvironmentDirectory.GetEnvironmentDirectory() + "downloads_tmp.EDBC";
            string strSQL = "select FILEID, FILEPATH from SmartdownModel where FILENAME like '(讲义)%' and FILEID like '%.0'";
            OleDBProviderHelper oleDBProviderHelper = new OleDBProviderHelper(databasePath);

            OleDbData oleDbData = null;

            string updateModStatement = "";

            try
            {
                oleDbData = oleDBProviderHelper.ExecuteQueryReturnReader(strSQL);
                System.Data.Common.DbDataReader oleDbReader = oleDbData.OleDbDataReader;

                while (oleDbReader.Read())
                {
                    string tmpFileId = oleDbReader[0].ToString();
                    string tmpURL = oleDbReader[1].ToString();

                    string realUrl = this.DecryptString(tmpURL);

                    if (realUrl.StartsWith("http://www.old-lectures.example/"))
                    {
                        realUrl = realUrl.Replace("http://www.old-lectures.example/", "http://dv.new-lectures.example/");
                    }

                    string encrptUrl = uRLDESOperClass.EncryptString(realUrl);

                    string newSourceId = tmpFileId;

                    if (lectureUrlDic.ContainsKey(encrptUrl))
                    {
                        newSourceId = lectureUrlDic[encrptUrl].ToString();
                    }

                    // Matched on the old FILEPATH, so one statement rewrites every row sharing
                    // that path; a repeated statement for the same path either matches nothing or
                    // writes the same values.
                    updateModStatement = "update SmartdownModel set FILEPATH='" + EscapeSql(encrptUrl) + "', FILEID='" + EscapeSql(newSourceId) + "'  where FILEPATH='" + EscapeSql(tmpURL) + "'";
                    modList.Add(updateModStatement);
                }
            }
            catch (System.Exception ex)
            {

            }
            finally
            {
                if (oleDbData != null)
                {
                    oleDbData.closeCon();
                    oleDbData = null;
                }
            }

            if (modList.Count > 0)
            {
                oleDBProviderHelper.ExecuteNonListQuery(modList);
                modList.Clear();
            }

            oleDBProviderHelper = null;
        }

        /// <summary>
        /// 对地址进行加密
        /// </summary>
        /// <param name="willEncryptString"></param>
        /// <returns></returns>
        public string EncryptString(string willEncryptString)
        {
            // Public, so code outside this class can encrypt a URL with the same instance the
            // lecture passes use.
            return this.uRLDESOperClass.EncryptString(willEncryptString);
        }

        /// <summary>
        /// 对地址进行解密
        /// </summary>
        /// <param name="willEncryptString"></param>
        /// <returns></returns>
        private string DecryptString(string willEncryptString)
        {
            // Used by the two lecture passes to turn a stored URL back into plain text before the
            // prefix swap.
            return this.uRLDESOperClass.DecryptString(willEncryptString);
        }  
    }
}
