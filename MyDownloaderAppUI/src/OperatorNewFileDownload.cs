/*
 * Keeps the client's download records in a local database file, downloads_tmp.EDBC, and converts
 * rows to NewFileDownloadClass objects and back. Most public methods first resolve the file
 * through GetDatabaseFile, which restores it from a backup or downloads and unzips it when it is
 * absent. They then lock on the interned path, so calls on the same path run one at a time, nested
 * calls on one thread included. Writes are text SQL lists of deletes followed by inserts, with
 * URLs stored encrypted in FILEPATH; reads decrypt FILEPATH and map rows through
 * DataTableToNewFileDownloadClass. Caught exceptions are dropped, so a failure shows only as null,
 * an empty record or no change.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Web;
using System.Data.OleDb;
using System.Threading;
using System.Collections;
using System.Xml;
using System.IO;
using BBKEDUSoftApp;
using System.Data.Common;

namespace MyDownloader.App.UI
{
    /// <summary>
    /// 新文件下载操作类
    /// </summary>
    public class OperatorNewFileDownload
    {
        /// <summary>
        /// One cipher object shared by the instance. Lookups such as GetNewFileDownloadClass
        /// compare a freshly encrypted URL against the stored FILEPATH text. They find a row only
        /// if encrypting the same URL again yields exactly the string that was stored.
        /// </summary>
        private common.URLDESOperClass uRLDESOperClass = new common.URLDESOperClass();

        #region 加密解密路径

        /// <summary>
        /// 加密字符串
        /// </summary>
        private string EncryptString(string willEncryptString)
        {
            // Applied to a URL before it is written into FILEPATH or used as a FILEPATH match
            // value in the add, update, lookup and RemoveNewFileDownloadClass paths.
            return uRLDESOperClass.EncryptString(willEncryptString);
        }

        /// <summary>
        /// 解密字符串
        /// </summary>
        private string DecryptString(string willEncryptString)
        {
            // Inverse of EncryptString. It is used on FILEPATH values read back from the database
            // and on the fileURL attributes of the XML import, so those attributes are expected in
            // encrypted form too.
            return uRLDESOperClass.DecryptString(willEncryptString);
        }

        #endregion

        /// <summary>
        /// 转义SQL字符串中的单引号
        /// </summary>
        private static string SqlText(object value)
        {
            // Makes a value fit inside a single-quoted SQL literal by doubling each quote, so it's
            // becomes it''s. A null becomes the empty string, so a null field is stored as ''
            // rather than NULL.
            return value == null ? "" : value.ToString().Replace("'", "''");
        }

        #region 下载文件地址

        /// <summary>
        /// 得到本地数据库文件
        /// </summary>
        private string GetDatabaseFile()
        {
            //新文件下载保存在本地的库
            string databaseFile = common.EnvironmentDirectory.GetEnvironmentDirectory() + "downloads_tmp.EDBC";
            //如果不存在此文件
            if (!File.Exists(databaseFile))
            {
                //先查看备份数据库，如果存在，就用备份数据库替换
                string bakDatabaseFile = common.OleDBProviderHelper.getBakDirectory() + "downloads_tmp.EDBC";
                // With the working copy missing, a backup copy of the same name is preferred over
                // a download. Overwrite is off because the target was just found absent.
                if (File.Exists(bakDatabaseFile))
                {
                    File.Copy(bakDatabaseFile, databaseFile, false);
                    return databaseFile;
                }

                // Reached only when neither file exists. The server address of the zipped database
                // comes from the ini settings read here.
                common.ExcelPathIniOperator excelPathIniOperator = new common.ExcelPathIniOperator();
                common.ExcelPathDirectory excelPathDirectory = excelPathIniOperator.ReadIni();
                // Saves the download into the working folder as downloads_tmp.zip and repeats
                // while that zip has zero length. There is no attempt count, so the loop ends only
                // on a failed download or a non-empty file.
                while (true)
                {
                    //下载本地新文件下载库
                    common.FileDownLoad fileDownLoad = new common.FileDownLoad(excelPathDirectory.DownloadTmpServersPath, common.EnvironmentDirectory.GetEnvironmentDirectory(), "downloads_tmp.zip");
                    // A failed download still returns the database path, even though no file
                    // exists there. Callers go on to open it inside their own try blocks.
                    bool isok = fileDownLoad.DownLoad();
                    if (!isok)
                    {
                        return databaseFile;
                    }
                    // The zip path is the database path with .EDBC replaced by .zip, which equals
                    // the folder plus the name given to FileDownLoad. FileInfo.Length throws if
                    // nothing was written there, and callers call this method before their try
                    // blocks.
                    FileInfo fileInfo = new FileInfo(databaseFile.Replace(".EDBC", ".zip"));
                    if (fileInfo.Length > 0)
                    {
                        break;
                    }
                }
                //解压本地文件
                common.CompressDecompressCalss compressDecompress = new common.CompressDecompressCalss();
                // An empty return from UnMakeZipFile is taken as success: the zip is removed and
                // the extracted database path is returned.
                if (compressDecompress.UnMakeZipFile(databaseFile.Replace(".EDBC", ".zip"), common.EnvironmentDirectory.GetEnvironmentDirectory(), "") == "")
                {
                    File.Delete(databaseFile.Replace(".EDBC", ".zip"));
                    return databaseFile;
                }
                // Any other unzip result gives an empty path. Callers then lock on the interned
                // empty string and hand it to the OLE DB helper.
                return "";
            }
            return databaseFile;
        }

        /// <summary>
        /// Builds the single INSERT that stores one record. The 32 column names and the 32 values
        /// are matched by position, so adding or moving a column needs the same change in both
        /// lists and in DataTableToNewFileDownloadClass. FILEPATH takes encryptStringUrl rather
        /// than a model field, which lets each caller choose the key. A null among
        /// NewDownLoadSmartDownModel, Course, Edition or Content throws NullReferenceException,
        /// which the calling loops catch.
        /// </summary>
        private StringBuilder NewFileDownloadClassToSql(NewFileDownloadClass newFileDownloadClassModel, string encryptStringUrl)
        {
           // The generic columns carry named fields: ATTRIBUTE4 holds MD5Value, and ATTRIBUTE1 to
           // ATTRIBUTE3 hold Chapters_2, Chapters_1 and Chapters_0 in that order. ATTRIBUTE5 holds
           // MachineIds, and dataAddTime gets the current local time in the current culture's
           // format.
           string insertSql ="insert into SmartdownModel "+
              "(autoStart "+
              ",rubbish "+
              ",dataAddTime "+
              ",NODE1"+
              ",NODE2"+
              ",NODE3"+
              ",NODE4"+
              ",NODE5"+
              ",NODE6"+
              ",MACHINEPATH"+
              ",PCPATH"+
              ",FILENAME"+
              ",FILEID"+
              ",FILESIZE"+
              ",ADDTIME"+
              ",EXTNAME"+
              ",SCHOOL"+
              ",TEACHERNAME"+
              ",TEACHERDESCRIPTION"+
              ",EDITION"+
              ",PICPATH"+
              ",CONTENT"+
              ",FILEPATH"+
              ",ISOVERRIDE"+
              ",ISBN"+
              ",ISDEL"+
              ",GRADE"+
              ",ATTRIBUTE4"+
              ",ATTRIBUTE1"+
              ",ATTRIBUTE2"+
              ",ATTRIBUTE3"+
              ",ATTRIBUTE5) "+
              "values("+
              "'"+newFileDownloadClassModel.Modal.ToString()+"'"+
              ",'"+SqlText(newFileDownloadClassModel.Rubbish.ToString())+"'"+
              ",'" + System.DateTime.Now.ToString()+ "'" +
              ",'"+SqlText(newFileDownloadClassModel.NewDownLoadSmartDownModel.Node1)+"'"+
              ",'"+SqlText(newFileDownloadClassModel.NewDownLoadSmartDownModel.Node2)+"'"+
              ",'"+SqlText(newFileDownloadClassModel.NewDownLoadSmartDownModel.Node3)+"'"+
              ",'"+SqlText(newFileDownloadClassModel.NewDownLoadSmartDownModel.Node4)+"'"+
              ",'"+SqlText(newFileDownloadClassModel.NewDownLoadSmartDownModel.Node5)+"'"+
              ",'"+SqlText(newFileDownloadClassModel.NewDownLoadSmartDownModel.Node6)+"'"+
              ",'"+SqlText(newFileDownloadClassModel.NewDownLoadSmartDownModel.MachinePath)+"'"+
              ",'"+SqlText(newFileDownloadClassModel.NewDownLoadSmartDownModel.Course.PCPath)+"'"+
              ",'"+SqlText(newFileDownloadClassModel.NewDownLoadSmartDownModel.Course.FileName)+"'"+
              ",'"+SqlText(newFileDownloadClassModel.NewDownLoadSmartDownModel.Course.Id)+"'"+
              ",'"+SqlText(newFileDownloadClassModel.NewDownLoadSmartDownModel.Course.FileSize)+"'"+
              ",'"+SqlText(newFileDownloadClassModel.NewDownLoadSmartDownModel.Course.AddTime)+"'"+
              ",'"+SqlText(newFileDownloadClassModel.NewDownLoadSmartDownModel.Course.ExtName)+"'"+
              ",'"+SqlText(newFileDownloadClassModel.NewDownLoadSmartDownModel.Course.School)+"'"+
              ",'"+SqlText(newFileDownloadClassModel.NewDownLoadSmartDownModel.Course.TeacherName)+"'"+
              ",'"+SqlText(newFileDownloadClassModel.NewDownLoadSmartDownModel.Course.TeacherDescription)+"'"+
              ",'"+SqlText(newFileDownloadClassModel.NewDownLoadSmartDownModel.Course.Edition.ContentText)+"'"+
              ",'"+SqlText(newFileDownloadClassModel.NewDownLoadSmartDownModel.Course.Pic)+"'"+
              ",'"+SqlText(newFileDownloadClassModel.NewDownLoadSmartDownModel.Course.Content.ContentText)+"'"+
              ",'" + SqlText(encryptStringUrl) + "'"+
              ",'"+SqlText(newFileDownloadClassModel.NewDownLoadSmartDownModel.Course.OverWrite)+"'"+
              ",'"+SqlText(newFileDownloadClassModel.NewDownLoadSmartDownModel.Course.ISBN)+"'"+
              ",'"+SqlText(newFileDownloadClassModel.NewDownLoadSmartDownModel.Course.IsDel)+"'"+
              ",'"+SqlText(newFileDownloadClassModel.NewDownLoadSmartDownModel.Course.Grade)+"'"+
              ",'"+SqlText(newFileDownloadClassModel.NewDownLoadSmartDownModel.Course.MD5Value)+"'"+
              ",'"+SqlText(newFileDownloadClassModel.NewDownLoadSmartDownModel.Chapters_2) + "'" +
              ",'" + SqlText(newFileDownloadClassModel.NewDownLoadSmartDownModel.Chapters_1) + "'" +
              ",'" + SqlText(newFileDownloadClassModel.NewDownLoadSmartDownModel.Chapters_0) + "'" +
              ",'" + SqlText(newFileDownloadClassModel.NewDownLoadSmartDownModel.Course.MachineIds)+ "'" +
              ")";

           // Returned as a StringBuilder, though every caller converts it straight to a string.
           return new StringBuilder(insertSql);
        }

        /// <summary>
        /// Writes the given records and replaces any stored rows with the same encrypted
        /// NewDownLoadUrl. It queues one delete per chunk of URLs and one insert per record, then
        /// hands the whole list to ExecuteDownload_tmpDB in a single call.
        /// </summary>
        public void AddNewFileDownloadClassList(List<NewFileDownloadClass> newFileDownloadClassModelList)
        {

            // The database is resolved before the lock, so restoring or downloading it is not
            // serialized. string.Intern returns one shared object for equal strings, so every
            // caller with the same path gets the same monitor. That monitor is reentrant, so the
            // wrapper methods below can call this method while already holding it.
            string databaseFile = this.GetDatabaseFile();
            //多线程同步处理
            lock (string.Intern(databaseFile))
            {
                try
                {
                    // Checked only after GetDatabaseFile, so even a null or empty list can trigger
                    // a restore or download of the database.
                    if (newFileDownloadClassModelList == null || newFileDownloadClassModelList.Count == 0)
                    {
                        return;
                    }
                    // Deletes are inserted at the front of this list and inserts appended at the
                    // end. At run time every delete therefore precedes every insert, and no row
                    // inserted by this call is removed by one of its own deletes.
                    List<string> sqlList = new List<string>();
                    common.OleDBProviderHelper oleDBProviderHelper = new common.OleDBProviderHelper(databaseFile);
                    // The open IN list for the current chunk. A normal item adds its quoted URL
                    // and a comma; the item closing the chunk adds its URL and a closing
                    // parenthesis.
                    string deleteOleDatabaseCmd = "delete from SmartdownModel where FILEPATH in (";

                    StringBuilder sbInsertCmd;
                    int i = 0;
                    // Stops one short of the end so the last item, handled after the loop, can
                    // close the final IN list. A one-item list skips the loop entirely and leaves
                    // i at 0.
                    for (; i < newFileDownloadClassModelList.Count - 1; i++)
                    {
                        // Items at index 500, 1000 and so on close the current chunk. For 1201
                        // items the deletes cover items 0–500, 501–1000 and 1001–1200. The list
                        // then runs the 1001–1200 delete, the 501–1000 delete and the 0–500
                        // delete, followed by inserts 0 to 1200.
                        if (i != 0 && i % 500 == 0)
                        {
                            //批处理指定一次执行几条加一个事务
                            try
                            {
                                NewFileDownloadClass newFileDownloadClassModel0 = newFileDownloadClassModelList[i];
                                string newFileDownloadClassModel0Url = EncryptString(newFileDownloadClassModel0.NewDownLoadUrl);
                                deleteOleDatabaseCmd += "'" + SqlText(newFileDownloadClassModel0Url) + "')";
                                sbInsertCmd = NewFileDownloadClassToSql(newFileDownloadClassModel0, newFileDownloadClassModel0Url);
                                sqlList.Add(sbInsertCmd.ToString());
                                // Placed at index 0, so this delete runs before every insert,
                                // including those queued before it.
                                sqlList.Insert(0, deleteOleDatabaseCmd);
                                deleteOleDatabaseCmd = "delete from SmartdownModel where FILEPATH in (";
                                continue;
                            }
                            catch (Exception ee)
                            {
                                continue;
                            }
                        }
                        NewFileDownloadClass newFileDownloadClassModel = newFileDownloadClassModelList[i];

                        try
                        {

                            string newFileDownloadClassModelUrl = EncryptString(newFileDownloadClassModel.NewDownLoadUrl);
                            // A comma is always right here because another value always follows,
                            // either a later loop item or the last item after the loop.
                            deleteOleDatabaseCmd += "'" + SqlText(newFileDownloadClassModelUrl) + "',";
                            sbInsertCmd = NewFileDownloadClassToSql(newFileDownloadClassModel, newFileDownloadClassModelUrl);
                            sqlList.Add(sbInsertCmd.ToString());
 
                        }
                        catch (Exception ee)
                        {
                        }
                    }

                    // After the loop i equals Count - 1, so this is the last record. It sits
                    // outside the per-item try, so an exception here reaches the outer catch and
                    // nothing from this call is written.
                    NewFileDownloadClass newFileDownloadClassModel1 = newFileDownloadClassModelList[i];
                    string newFileDownloadClassModelUrl1 = EncryptString(newFileDownloadClassModel1.NewDownLoadUrl);
                    deleteOleDatabaseCmd += "'" + SqlText(newFileDownloadClassModelUrl1) + "')";
                    StringBuilder sbInsertCmd1 = NewFileDownloadClassToSql(newFileDownloadClassModel1, newFileDownloadClassModelUrl1);
                    sqlList.Add(sbInsertCmd1.ToString());
                    // The final delete also goes to the front, ahead of the earlier chunk deletes.
                    sqlList.Insert(0, deleteOleDatabaseCmd);
                    //执行数据库操作
                    oleDBProviderHelper.ExecuteDownload_tmpDB(sqlList);
                    sqlList.Clear();
                }
                catch (Exception ee)
                {
                }
            }
        }

        /// <summary>
        /// 更新下载记录列表
        /// </summary>
        public void UpdateNewFileDownloadClassList(List<NewFileDownloadClass> newFileDownloadClassModelList)
        {
            string databaseFile = this.GetDatabaseFile();
            //多线程同步处理
            lock (string.Intern(databaseFile))
            {
                try
                {
                    if (newFileDownloadClassModelList == null || newFileDownloadClassModelList.Count == 0)
                    {
                        return;
                    }
                    List<string> sqlList = new List<string>();
                    common.OleDBProviderHelper oleDBProviderHelper = new common.OleDBProviderHelper(databaseFile);
                    string deleteOleDatabaseCmd = "delete from SmartdownModel where FILEPATH in (";
                    StringBuilder sbInsertCmd = new StringBuilder();
                    int i = 0;
                    // Follows the same chunk rule as AddNewFileDownloadClassList: items at 500,
                    // 1000 and so on close a delete, which then moves to the front of sqlList.
                    for (; i < newFileDownloadClassModelList.Count - 1; i++)
                    {
                        if (i != 0 && i % 500 == 0)
                        {
                            //批处理指定一次执行几条加一个事务
                            try
                            {
                                NewFileDownloadClass newFileDownloadClassModel0 = newFileDownloadClassModelList[i];

                                // Course.Url becomes the stored key of the new row, while the
                                // delete just below targets NewDownLoadUrl.
                                string nFileDown0 = EncryptString(newFileDownloadClassModel0.NewDownLoadSmartDownModel.Course.Url);
                                string newFileDownloadClassModel0Url = EncryptString(newFileDownloadClassModel0.NewDownLoadUrl);

                                deleteOleDatabaseCmd += "'" + SqlText(newFileDownloadClassModel0Url)  + "')";
                                sbInsertCmd = NewFileDownloadClassToSql(newFileDownloadClassModel0, nFileDown0);
                                sqlList.Add(sbInsertCmd.ToString());
                                sqlList.Insert(0, deleteOleDatabaseCmd);
                                deleteOleDatabaseCmd = "delete from SmartdownModel where FILEPATH in (";
                                continue;
                            }
                            catch (Exception ee)
                            {
                                continue;
                            }
                        }
                        NewFileDownloadClass newFileDownloadClassModel = newFileDownloadClassModelList[i];

                        try
                        {
                            string nFileDown1 = EncryptString(newFileDownloadClassModel.NewDownLoadSmartDownModel.Course.Url);
                            string newFileDownloadClassModelUrl = EncryptString(newFileDownloadClassModel.NewDownLoadUrl);
                            deleteOleDatabaseCmd += "'" + SqlText(newFileDownloadClassModelUrl) + "',";
                            sbInsertCmd = NewFileDownloadClassToSql(newFileDownloadClassModel, nFileDown1);
                            sqlList.Add(sbInsertCmd.ToString());

                        }
                        catch (Exception ee)
                        {
                        }
                    }

                    // The last record closes the final IN list. An exception here drops the whole
                    // batch through the outer catch.
                    NewFileDownloadClass newFileDownloadClassModel1 = newFileDownloadClassModelList[i];
                    string nFileDown = EncryptString(newFileDownloadClassModel1.NewDownLoadSmartDownModel.Course.Url);
                    string newFileDownloadClassModelUrl1 = EncryptString(newFileDownloadClassModel1.NewDownLoadUrl);
                    deleteOleDatabaseCmd += "'" + SqlText(newFileDownloadClassModelUrl1) + "')";
                    StringBuilder sbInsertCmd1 = NewFileDownloadClassToSql(newFileDownloadClassModel1, nFileDown);
                    sqlList.Add(sbInsertCmd1.ToString());
                    sqlList.Insert(0, deleteOleDatabaseCmd);
                    // One helper call runs all deletes first, then all inserts.
                    oleDBProviderHelper.ExecuteDownload_tmpDB(sqlList);
                    sqlList.Clear();
                }
                catch (Exception ee)
                {
                }
            }
        }


        /// <summary>
        /// 根据文件ID更新下载记录列表
        /// </summary>
        public void UpdateNewFileDownloadClassListByFILEID(List<NewFileDownloadClass> newFileDownloadClassModelList)
        {
            string databaseFile = this.GetDatabaseFile();
            //多线程同步处理
            lock (string.Intern(databaseFile))
            {
                try
                {
                    if (newFileDownloadClassModelList == null || newFileDownloadClassModelList.Count == 0)
                    {
                        return;
                    }
                    List<string> sqlList = new List<string>();
                    common.OleDBProviderHelper oleDBProviderHelper = new common.OleDBProviderHelper(databaseFile);
                    string deleteOleDatabaseCmd = "delete from SmartdownModel where FILEID in (";
                    StringBuilder sbInsertCmd = new StringBuilder();
                    int i = 0;
                    // Chunking and ordering match AddNewFileDownloadClassList: boundary items at
                    // 500, 1000 and so on close a chunk, and its delete moves to the front.
                    for (; i < newFileDownloadClassModelList.Count - 1; i++)
                    {
                        if (i != 0 && i % 500 == 0)
                        {
                            //批处理指定一次执行几条加一个事务
                            try
                            {
                                NewFileDownloadClass newFileDownloadClassModel0 = newFileDownloadClassModelList[i];
                                string newFileDownloadClassModel0Url = EncryptString(newFileDownloadClassModel0.NewDownLoadSmartDownModel.Course.Url);
                                deleteOleDatabaseCmd += "'" + SqlText(newFileDownloadClassModel0.NewDownLoadSmartDownModel.Course.Id) + "')";
                                sbInsertCmd = NewFileDownloadClassToSql(newFileDownloadClassModel0, newFileDownloadClassModel0Url);
                                sqlList.Add(sbInsertCmd.ToString());
                                sqlList.Insert(0, deleteOleDatabaseCmd);
                                deleteOleDatabaseCmd = "delete from SmartdownModel where FILEID in (";
                                continue;
                            }
                            catch (Exception ee)
                            {
                                continue;
                            }
                        }
                        NewFileDownloadClass newFileDownloadClassModel = newFileDownloadClassModelList[i];

                        try
                        {
                            string newFileDownloadClassModelUrl = EncryptString(newFileDownloadClassModel.NewDownLoadSmartDownModel.Course.Url);
                            deleteOleDatabaseCmd += "'" + SqlText(newFileDownloadClassModel.NewDownLoadSmartDownModel.Course.Id) + "',";
                            sbInsertCmd = NewFileDownloadClassToSql(newFileDownloadClassModel, newFileDownloadClassModelUrl);
                            sqlList.Add(sbInsertCmd.ToString());

                        }
                        catch (Exception ee)
                        {
                        }
                    }

                    // The last record is handled outside the per-item try, so a failure here loses
                    // the whole batch.
                    NewFileDownloadClass newFileDownloadClassModel1 = newFileDownloadClassModelList[i];
                    string newFileDownloadClassModelUrl1 = EncryptString(newFileDownloadClassModel1.NewDownLoadSmartDownModel.Course.Url);
                    deleteOleDatabaseCmd += "'" + SqlText(newFileDownloadClassModel1.NewDownLoadSmartDownModel.Course.Id) + "')";
                    StringBuilder sbInsertCmd1 = NewFileDownloadClassToSql(newFileDownloadClassModel1, newFileDownloadClassModelUrl1);
                    sqlList.Add(sbInsertCmd1.ToString());
                    sqlList.Insert(0, deleteOleDatabaseCmd);
                    oleDBProviderHelper.ExecuteDownload_tmpDB(sqlList);
                    sqlList.Clear();
                }
                catch (Exception ee)
                {
                }
            }
        }

        /// <summary>
        /// 更新下载下载列放入垃圾箱列表
        /// </summary>
        public void UpdateNewFileDownloadToRubbishClassList(List<NewFileDownloadClass> newFileDownloadClassModelList)
        {
            // Takes the same interned-path lock that AddNewFileDownloadClassList takes again
            // inside. The monitor is reentrant, so the nested lock on this thread does not block.
            string databaseFile = this.GetDatabaseFile();
            //多线程同步处理
            lock (string.Intern(databaseFile))
            {
                try
                {
                    if (newFileDownloadClassModelList == null || newFileDownloadClassModelList.Count == 0)
                    {
                        return;
                    }
                    AddNewFileDownloadClassList(newFileDownloadClassModelList);
                }
                catch (Exception ee)
                {
                }
            }
        }

        /// <summary>
        /// 更新下载记录
        /// </summary>
        public void UpdateNewFileDownloadClass(NewFileDownloadClass newFileDownloadClassModel)
        {
            // By the time the insert runs, this thread holds the path lock three times over, which
            // the reentrant monitor allows; GetDatabaseFile is likewise called at each level.
            string databaseFile = this.GetDatabaseFile();
            //多线程同步处理
            lock (string.Intern(databaseFile))
            {
                try
                {
                    // A null record returns quietly without writing anything.
                    if (newFileDownloadClassModel == null)
                    {
                        return;
                    }
                    List<NewFileDownloadClass> newFileDownloadClassModelList = new List<NewFileDownloadClass>();
                    newFileDownloadClassModelList.Add(newFileDownloadClassModel);
                    UpdateNewFileDownloadToRubbishClassList(newFileDownloadClassModelList);
                }
                catch (Exception ee)
                {
                }
            }
        }

        /// <summary>
        /// 根据文件路径得到下载记录，并在后台删除该记录
        /// </summary>
        public NewFileDownloadClass GetNewFileDownloadClass(string fileURL)
        {
            string databaseFile = this.GetDatabaseFile();
            //多线程同步处理
            lock (string.Intern(databaseFile))
            {
                // This check sits outside the try, so a null fileURL throws NullReferenceException
                // to the caller instead of returning null.
                if (fileURL.Equals(""))
                {
                    return null;
                }
                try
                {
                    // Default result when no row matches. Each row read replaces it, so with
                    // duplicate rows the last one wins.
                    NewFileDownloadClass newFileDownloadClassModel = new NewFileDownloadClass();

                    List<string> DeleteUrl = new List<string>();
                    common.OleDbData oleDbData = null;
                    try
                    {
                        common.OleDBProviderHelper oleDBProviderHelper = new common.OleDBProviderHelper(databaseFile);
                        // The select list omits NODE6, PCPATH, EXTNAME and PICPATH, none of which
                        // the mapper reads. The mapper derives ExtName from the URL instead.
                        string selectSql = "select autoStart ,rubbish ,dataAddTime, NODE1,NODE2,NODE3,NODE4,NODE5,MACHINEPATH, FILENAME,FILEID,FILESIZE,ADDTIME,SCHOOL,TEACHERNAME,TEACHERDESCRIPTION,  EDITION,CONTENT,FILEPATH,ISOVERRIDE,ISBN,ISDEL,GRADE,ATTRIBUTE4 ,ATTRIBUTE1,ATTRIBUTE2,ATTRIBUTE3,ATTRIBUTE5 from SmartdownModel    where FILEPATH='" + SqlText(EncryptString(fileURL)) + "'";
                        oleDbData = oleDBProviderHelper.ExecuteQueryReturnReader(selectSql);
                        oleDBProviderHelper = null;
                        System.Data.Common.DbDataReader oleDbDataReader = oleDbData.OleDbDataReader;
                        while (oleDbDataReader.Read())
                        {
                            string decryptStringUrl = DecryptString(oleDbDataReader["FILEPATH"].ToString());
                            newFileDownloadClassModel = DataTableToNewFileDownloadClass(oleDbDataReader, decryptStringUrl);
                            // Collects the decrypted URL; RemoveNewFileDownloadClass encrypts it
                            // again to build its delete.
                            DeleteUrl.Add(decryptStringUrl);
                        }
                        oleDbDataReader = null;
                        if (DeleteUrl.Count > 0)
                        {
                            // Deletion runs on a separate thread. RemoveNewFileDownloadClass takes
                            // the same interned-path lock, which this thread still holds, so the
                            // delete waits until this method has left the lock. The thread is not
                            // marked IsBackground, so it keeps the process alive until it
                            // finishes.
                            Thread th = new Thread(new ParameterizedThreadStart(RemoveNewFileDownloadClassThread));
                            th.Start(DeleteUrl);
                        }
                        // The finally block still runs and closes the reader's connection before
                        // the value reaches the caller.
                        return newFileDownloadClassModel;
                    }
                    catch (Exception ee)
                    {
                    }
                    finally
                    {
                        // Closes through the OleDbData wrapper whether or not reading succeeded.
                        if (oleDbData != null)
                        {
                            oleDbData.closeCon();
                            oleDbData = null;
                        }
                    }
                    
                }
                catch (Exception ee)
                {
                }
                // Reached only after an exception was caught above.
                return null;
            }
        }

        /// <summary>
        /// Entry point for the deferred delete. ParameterizedThreadStart delivers the URL list as
        /// object, so it is cast back before use. Exceptions are swallowed because an unhandled
        /// exception on a thread would end the process.
        /// </summary>
        private void RemoveNewFileDownloadClassThread(object o)
        {
            try
            {
                List<string> fileURL = (List<string>)o;
                RemoveNewFileDownloadClass(fileURL);
            }
            catch (Exception ee)
            {
            }
        }


        /// <summary>
        /// Copies one reader row into a new NewFileDownloadClass, pairing columns with properties
        /// as NewFileDownloadClassToSql does. Reading a column absent from the caller's SELECT
        /// makes the indexer throw, and the first try stops there but keeps the fields already set.
        /// GetNewFileDownloadClassList selects no ATTRIBUTE5, so its records end with MachineIds
        /// unset.
        /// </summary>
        private NewFileDownloadClass DataTableToNewFileDownloadClass(System.Data.Common.DbDataReader oleDbDataReader, string decryptStringUrl)
        {
            NewFileDownloadClass newFileDownloadClassModel = new NewFileDownloadClass();
            try
            {
                // NewDownLoadUrl and, further down, Course.Url both take the decrypted FILEPATH
                // passed in, not a column of this reader.
                newFileDownloadClassModel.NewDownLoadUrl = decryptStringUrl;

                newFileDownloadClassModel.Modal = false;//session的收藏夹用到

                newFileDownloadClassModel.Rubbish = oleDbDataReader["rubbish"].ToString();
                newFileDownloadClassModel.NewDownLoadSmartDownModel = new common.SmartDownModel();
                newFileDownloadClassModel.NewDownLoadSmartDownModel.Course = new common.Course();

                newFileDownloadClassModel.NewDownLoadSmartDownModel.Node1 = oleDbDataReader["NODE1"].ToString();
                newFileDownloadClassModel.NewDownLoadSmartDownModel.Node2 = oleDbDataReader["NODE2"].ToString();
                newFileDownloadClassModel.NewDownLoadSmartDownModel.Node3 = oleDbDataReader["NODE3"].ToString();
                newFileDownloadClassModel.NewDownLoadSmartDownModel.Node4 = oleDbDataReader["NODE4"].ToString();
                newFileDownloadClassModel.NewDownLoadSmartDownModel.Node5 = oleDbDataReader["NODE5"].ToString();
                newFileDownloadClassModel.NewDownLoadSmartDownModel.MachinePath = oleDbDataReader["MACHINEPATH"].ToString();

                newFileDownloadClassModel.NewDownLoadSmartDownModel.Course.FileName = oleDbDataReader["FILENAME"].ToString();
                newFileDownloadClassModel.NewDownLoadSmartDownModel.Course.Id = oleDbDataReader["FILEID"].ToString();
                newFileDownloadClassModel.NewDownLoadSmartDownModel.Course.FileSize = oleDbDataReader["FILESIZE"].ToString();
                newFileDownloadClassModel.NewDownLoadSmartDownModel.Course.AddTime = oleDbDataReader["ADDTIME"].ToString();
                newFileDownloadClassModel.NewDownLoadSmartDownModel.Course.ExtName = decryptStringUrl.Substring(decryptStringUrl.LastIndexOf(".") + 1, decryptStringUrl.Length - decryptStringUrl.LastIndexOf(".") - 1);
                newFileDownloadClassModel.NewDownLoadSmartDownModel.Course.School = oleDbDataReader["SCHOOL"].ToString();
                newFileDownloadClassModel.NewDownLoadSmartDownModel.Course.TeacherName = oleDbDataReader["TEACHERNAME"].ToString();
                newFileDownloadClassModel.NewDownLoadSmartDownModel.Course.TeacherDescription = oleDbDataReader["TEACHERDESCRIPTION"].ToString();
                newFileDownloadClassModel.NewDownLoadSmartDownModel.Course.Edition = new common.CourseContent();
                newFileDownloadClassModel.NewDownLoadSmartDownModel.Course.Edition.ContentText = oleDbDataReader["EDITION"].ToString();
                newFileDownloadClassModel.NewDownLoadSmartDownModel.Course.Content = new common.CourseContent();
                newFileDownloadClassModel.NewDownLoadSmartDownModel.Course.Content.ContentText = oleDbDataReader["CONTENT"].ToString();
                newFileDownloadClassModel.NewDownLoadSmartDownModel.Course.Url = newFileDownloadClassModel.NewDownLoadUrl;
                newFileDownloadClassModel.NewDownLoadSmartDownModel.Course.OverWrite = oleDbDataReader["ISOVERRIDE"].ToString();
                newFileDownloadClassModel.NewDownLoadSmartDownModel.Course.ISBN = oleDbDataReader["ISBN"].ToString();
                newFileDownloadClassModel.NewDownLoadSmartDownModel.Course.IsDel = oleDbDataReader["ISDEL"].ToString();

                newFileDownloadClassModel.NewDownLoadSmartDownModel.Course.Grade = oleDbDataReader["GRADE"].ToString();
                newFileDownloadClassModel.NewDownLoadSmartDownModel.Course.MD5Value = oleDbDataReader["ATTRIBUTE4"].ToString();
                newFileDownloadClassModel.NewDownLoadSmartDownModel.Chapters_2 = oleDbDataReader["ATTRIBUTE1"].ToString();
                newFileDownloadClassModel.NewDownLoadSmartDownModel.Chapters_1 = oleDbDataReader["ATTRIBUTE2"].ToString();
                newFileDownloadClassModel.NewDownLoadSmartDownModel.Chapters_0 = oleDbDataReader["ATTRIBUTE3"].ToString();
                newFileDownloadClassModel.NewDownLoadSmartDownModel.Course.MachineIds = oleDbDataReader["ATTRIBUTE5"].ToString();
                 
            }
            catch (Exception ee)
            {
            }
            try
            {
                // Read in its own try, so a reader without dataAddTime keeps all the fields set
                // above.
                newFileDownloadClassModel.NewDownLoadSmartDownModel.Course.DataAddTime = oleDbDataReader["dataAddTime"].ToString();
            }
            catch (Exception ee)
            {
            }
            //videplay 采用自动播放
            if (newFileDownloadClassModel.NewDownLoadSmartDownModel.Node1.Equals("视频播放"))
            {
                 // Only a Node1 exactly equal to 视频播放 sets Isplay; other values leave Course's
                 // default.
                 newFileDownloadClassModel.NewDownLoadSmartDownModel.Course.Isplay = "1";
            }


            return newFileDownloadClassModel;
        }
        #region 转换 XML转 数据库 的方法

        /// <summary>
        /// 从XML字符串中得到新文件下载类列表
        /// </summary>                      
        public List<NewFileDownloadClass> GetNewFileDownloadClassListForXML(string fileName)
        {
            // Locks on the interned file name, not the database path, so this serializes only with
            // other reads of the same XML file.
            lock (string.Intern(fileName))
            {

                try
                {
                    //用于去除重复
                    Hashtable hashtable = new Hashtable();
                    List<NewFileDownloadClass> newFileDownloadClassModelList = new List<NewFileDownloadClass>();

                    XmlDocument downLoaditems = new XmlDocument();
                    // With no resolver set, loading resolves no external DTD or entity references.
                    downLoaditems.XmlResolver = null;
                    try
                    {
                        // A failed load is ignored. The empty document then has no DownloadItems
                        // node, ChildNodes below throws NullReferenceException, and the outer
                        // catch returns null.
                        downLoaditems.Load(fileName);
                    }
                    catch (Exception ee)
                    {
                    }
                    XmlNode downLoaditemNode = downLoaditems.SelectSingleNode("DownloadItems");
                    XmlNodeList newDownLoaditemsNode = downLoaditemNode.ChildNodes;
                    // Count is re-read on each pass, which matters because the loop removes nodes
                    // from this live list.
                    for (int i = 0; i < newDownLoaditemsNode.Count; i++)
                    {
                        XmlNode newDownLoadItemNode = newDownLoaditemsNode[i];

                        NewFileDownloadClass newFileDownloadClassModel = new NewFileDownloadClass();
                        newFileDownloadClassModel.NewDownLoadSmartDownModel = new common.SmartDownModel();
                        newFileDownloadClassModel.NewDownLoadSmartDownModel.Course = new common.Course();

                        // The cast is outside the inner try. A child that is not an element, such
                        // as an XML comment, throws InvalidCastException, and the outer catch
                        // returns null for the whole file.
                        XmlElement newDownLoadItemXmlElement = (XmlElement)newDownLoadItemNode;
                        newFileDownloadClassModel.NewDownLoadUrl = DecryptString(newDownLoadItemXmlElement.GetAttribute("fileURL"));
                        //去重
                        if (hashtable.ContainsKey(newFileDownloadClassModel.NewDownLoadUrl))
                        {
                            // Removing the duplicate shifts the next sibling into index i, and i--
                            // cancels the loop's increment so that sibling is not skipped. For
                            // children A, B, A, C the second A is removed at i = 2, then C is read
                            // at i = 2. The document is never saved, so the file keeps its
                            // duplicates.
                            downLoaditemNode.RemoveChild(newDownLoadItemNode);
                            i--;
                            continue;
                        }
                        else
                        {
                            // The URL is recorded before its fields are parsed. If parsing fails
                            // below, later copies of that URL are still treated as duplicates and
                            // dropped.
                            hashtable.Add(newFileDownloadClassModel.NewDownLoadUrl, "");
                            try
                            {
                                newFileDownloadClassModel.Modal = false;//session的收藏夹用到

                                newFileDownloadClassModel.Rubbish = newDownLoadItemXmlElement.GetAttribute("rubbish");
                                // A missing SmartdownModel child leaves this element null,
                                // GetAttribute then throws, and only this record is skipped by the
                                // inner catch.
                                XmlNode SmartdownModelNode = newDownLoadItemXmlElement.SelectSingleNode("SmartdownModel");
                                XmlElement SmartdownModelXmlElement = (XmlElement)SmartdownModelNode;

                                newFileDownloadClassModel.NewDownLoadSmartDownModel.Node1 = SmartdownModelXmlElement.GetAttribute("NODE1");
                                newFileDownloadClassModel.NewDownLoadSmartDownModel.Node2 = SmartdownModelXmlElement.GetAttribute("NODE2");
                                newFileDownloadClassModel.NewDownLoadSmartDownModel.Node3 = SmartdownModelXmlElement.GetAttribute("NODE3");
                                newFileDownloadClassModel.NewDownLoadSmartDownModel.Node4 = SmartdownModelXmlElement.GetAttribute("NODE4");
                                newFileDownloadClassModel.NewDownLoadSmartDownModel.Node5 = SmartdownModelXmlElement.GetAttribute("NODE5");
                                newFileDownloadClassModel.NewDownLoadSmartDownModel.Node6 = SmartdownModelXmlElement.GetAttribute("NODE6");
                                newFileDownloadClassModel.NewDownLoadSmartDownModel.MachinePath = SmartdownModelXmlElement.GetAttribute("MACHINEPATH");
                                newFileDownloadClassModel.NewDownLoadSmartDownModel.Course.PCPath = SmartdownModelXmlElement.GetAttribute("PCPATH");
                                newFileDownloadClassModel.NewDownLoadSmartDownModel.Course.FileName = SmartdownModelXmlElement.GetAttribute("FILENAME");
                                newFileDownloadClassModel.NewDownLoadSmartDownModel.Course.Id = SmartdownModelXmlElement.GetAttribute("FILEID");
                                newFileDownloadClassModel.NewDownLoadSmartDownModel.Course.FileSize = SmartdownModelXmlElement.GetAttribute("FILESIZE");
                                newFileDownloadClassModel.NewDownLoadSmartDownModel.Course.AddTime = SmartdownModelXmlElement.GetAttribute("ADDTIME");
                                newFileDownloadClassModel.NewDownLoadSmartDownModel.Course.ExtName = SmartdownModelXmlElement.GetAttribute("EXTNAME");
                                newFileDownloadClassModel.NewDownLoadSmartDownModel.Course.School = SmartdownModelXmlElement.GetAttribute("SCHOOL");
                                newFileDownloadClassModel.NewDownLoadSmartDownModel.Course.TeacherName = SmartdownModelXmlElement.GetAttribute("TEACHERNAME");
                                newFileDownloadClassModel.NewDownLoadSmartDownModel.Course.TeacherDescription = SmartdownModelXmlElement.GetAttribute("TEACHERDESCRIPTION");
                                newFileDownloadClassModel.NewDownLoadSmartDownModel.Course.Edition = new common.CourseContent();
                                newFileDownloadClassModel.NewDownLoadSmartDownModel.Course.Edition.ContentText = SmartdownModelXmlElement.GetAttribute("EDITION");
                                newFileDownloadClassModel.NewDownLoadSmartDownModel.Course.Pic = SmartdownModelXmlElement.GetAttribute("PICPATH");
                                newFileDownloadClassModel.NewDownLoadSmartDownModel.Course.Content = new common.CourseContent();
                                newFileDownloadClassModel.NewDownLoadSmartDownModel.Course.Content.ContentText = SmartdownModelXmlElement.GetAttribute("CONTENT");
                                newFileDownloadClassModel.NewDownLoadSmartDownModel.Course.Url = newFileDownloadClassModel.NewDownLoadUrl;
                                newFileDownloadClassModel.NewDownLoadSmartDownModel.Course.OverWrite = SmartdownModelXmlElement.GetAttribute("ISOVERRIDE");
                                newFileDownloadClassModel.NewDownLoadSmartDownModel.Course.ISBN = SmartdownModelXmlElement.GetAttribute("ISBN");
                                newFileDownloadClassModel.NewDownLoadSmartDownModel.Course.IsDel = SmartdownModelXmlElement.GetAttribute("ISDEL");

                                newFileDownloadClassModel.NewDownLoadSmartDownModel.Course.Grade = SmartdownModelXmlElement.GetAttribute("GRADE");
                                // Left blank because the XML carries no insertion time;
                                // NewFileDownloadClassToSql writes the current time into
                                // dataAddTime when the record is stored.
                                newFileDownloadClassModel.NewDownLoadSmartDownModel.Course.DataAddTime = "";
                                //videplay 采用自动播放
                                if (newFileDownloadClassModel.NewDownLoadSmartDownModel.Node1.Equals("视频播放"))
                                {
                                    newFileDownloadClassModel.NewDownLoadSmartDownModel.Course.Isplay = "1";
                                }

                                newFileDownloadClassModelList.Add(newFileDownloadClassModel);
                            }
                            catch (Exception ee)
                            {

                            }
                        }
                    }

                    return newFileDownloadClassModelList;
                }
                catch (Exception ee)
                {
                }
                // Null only after an exception outside the per-record try.
                return null;
            }
        }
        #endregion

        /// <summary>
        /// 得到下载记录列表
        /// </summary>
        public List<NewFileDownloadClass> GetNewFileDownloadClassList()
        {
            List<NewFileDownloadClass> newFileDownloadClassModelList = new List<NewFileDownloadClass>();
            string databaseFile = this.GetDatabaseFile();

            #region 转换xml转db
            // The XML import runs outside this method's lock, because AddNewFileDownloadClassList
            // takes the lock itself. The XML is deleted even when parsing returned null; in that
            // case the add returns at once and the file's records are not imported.
            string fileName = databaseFile.Replace(".EDBC", ".xml");
            if (File.Exists(fileName))
            {
                List<NewFileDownloadClass> xmlchange = this.GetNewFileDownloadClassListForXML(fileName);
                this.AddNewFileDownloadClassList(xmlchange);

                File.Delete(fileName);
            }
            #endregion


            //多线程同步处理
            lock (string.Intern(databaseFile))
            {
                try
                {
                    newFileDownloadClassModelList = new List<NewFileDownloadClass>();

                    common.OleDBProviderHelper oleDBProviderHelper = new common.OleDBProviderHelper(databaseFile);

                    // This select has no ATTRIBUTE5, so records mapped from it leave MachineIds
                    // unset.
                    string selectCmd = "select autoStart ,rubbish , dataAddTime, NODE1,NODE2,NODE3,NODE4,NODE5,MACHINEPATH, FILENAME,FILEID,FILESIZE,ADDTIME,SCHOOL,TEACHERNAME,TEACHERDESCRIPTION,  EDITION,CONTENT,FILEPATH,ISOVERRIDE,ISBN,ISDEL,GRADE,ATTRIBUTE4 ,ATTRIBUTE1 ,ATTRIBUTE2 ,ATTRIBUTE3 from SmartdownModel";
                    string countCmd = "select count(*) from SmartdownModel";
                    List<string> deleteOleDatabaseCmd = new List<string>();
                    // Decrypted URLs already returned by this call, used to spot repeats.
                    Hashtable htpath = new Hashtable();
                    //批量删除重复或无效的记录

                    string deleteNewFileDownload = "delete from SmartdownModel where FILEPATH in (";
                    common.OleDbData oleDbData = null;
                    try
                    {
                        // The helper also receives countCmd. Rows are read only when
                        // oleDbData.Count is above zero; otherwise an empty list is returned.
                        oleDbData = oleDBProviderHelper.ExecuteQueryReturnReader(selectCmd, countCmd);
                        if (oleDbData.Count > 0)
                        {
                            System.Data.Common.DbDataReader oleDbDataReader = oleDbData.OleDbDataReader;
                            while (oleDbDataReader.Read())
                            {
                                string decryptStringUrl = DecryptString(oleDbDataReader["FILEPATH"].ToString());

                                // A FILEPATH that decrypts to empty triggers an immediate delete
                                // of every row whose FILEID is not numeric. This runs while the
                                // reader is still open, once for each such row.
                                if (decryptStringUrl.Equals(""))
                                {
                                    oleDBProviderHelper.ExecuteNonQuery("delete from SmartdownModel  where  isnumeric(FILEID)=0");
                                }
                                else
                                {
                                    if (htpath.ContainsKey(decryptStringUrl) || !decryptStringUrl.Contains("http://"))
                                    {
                                        deleteNewFileDownload += "'" + SqlText(decryptStringUrl) + "',";
                                        continue;
                                    }
                                    htpath.Add(decryptStringUrl, "");
                                    // The first row for a URL wins and is mapped while the reader
                                    // is positioned on it.
                                    NewFileDownloadClass newFileDownloadClassModel = DataTableToNewFileDownloadClass(oleDbDataReader, decryptStringUrl);
                                    newFileDownloadClassModelList.Add(newFileDownloadClassModel);
                                }
                            }
                        }
                    }
                    catch (Exception ee)
                    {
                    }
                    finally
                    {
                        // Closes the reader's connection before the cleanup delete goes back to
                        // the database through the helper.
                        if (oleDbData != null)
                        {
                            oleDbData.closeCon();
                            oleDbData = null;
                        }
                    }
                    deleteNewFileDownload += ")";
                    // The delete is queued only when at least one URL was appended, which this
                    // comparison with the bare in () form detects.
                    if (!deleteNewFileDownload.Equals("delete from SmartdownModel where FILEPATH in ()"))
                    {
                        deleteOleDatabaseCmd.Add(deleteNewFileDownload.ToString());
                    }
                    deleteNewFileDownload = null;
                    htpath = null;

                    if (deleteOleDatabaseCmd.Count > 0)
                    {
                        oleDBProviderHelper.ExecuteDownload_tmpDB(deleteOleDatabaseCmd);
                        deleteOleDatabaseCmd.Clear();
                    }
                    oleDBProviderHelper = null;

                    // The finally below still compacts the database before the list reaches the
                    // caller.
                    return newFileDownloadClassModelList;
                }
                catch (Exception ee)
                {
                }
                finally
                {
                    try
                    {
                        // Compaction follows each read that entered the outer try, whether it
                        // succeeded, failed or returned, and its own errors are ignored.
                        common.CompressAccessDB compressAccess = new common.CompressAccessDB();
                        compressAccess.Compact(databaseFile);
                    }
                    catch (Exception ee)
                    {
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// 根据文件路径删除下载记录
        /// </summary>
        public void RemoveNewFileDownloadClass(List<string> fileURL)
        {
            string databaseFile = this.GetDatabaseFile();
            //多线程同步处理
            lock (string.Intern(databaseFile))
            {
                if (fileURL.Count == 0)
                {
                    return;
                }
                try
                {
                    common.OleDBProviderHelper oleDBProviderHelper = new common.OleDBProviderHelper(databaseFile);
                    List<string> deleteOleDatabaseCmd = new List<string>();
                    string deleteNewFileDownload = "delete from SmartdownModel where FILEPATH in (";
                    int i = 0;
                    // Each loop item is appended with a trailing comma. At a boundary the same
                    // item is appended again with the closing parenthesis, so that URL appears
                    // twice in its IN list, which does not change what IN matches. For 502 URLs
                    // the first delete lists items 0–500 plus item 500 again, and the second lists
                    // only item 501.
                    for (; i < fileURL.Count - 1; i++)
                    {
                        deleteNewFileDownload += "'" + SqlText(EncryptString(fileURL[i].ToString())) + "',";
                        if (i != 0 && i % 500 == 0)
                        {
                            deleteNewFileDownload += "'" + SqlText(EncryptString(fileURL[i].ToString())) + "')";
                            deleteOleDatabaseCmd.Add(deleteNewFileDownload.ToString());
                            deleteNewFileDownload = "delete from SmartdownModel where FILEPATH in (";
                        }
                    }
                    // The URL at index Count - 1 closes the final list, so a one-URL list produces
                    // a single delete with one value.
                    deleteNewFileDownload += "'" + SqlText(EncryptString(fileURL[i].ToString())) + "')";
                    deleteOleDatabaseCmd.Add(deleteNewFileDownload.ToString());
                    oleDBProviderHelper.ExecuteDownload_tmpDB(deleteOleDatabaseCmd);
                    deleteOleDatabaseCmd.Clear();
                }
                catch (Exception ee)
                {
                }
            }
        }

        /// <summary>
        /// 根据文件ID删除下载记录
        /// </summary>
        public void RemoveNewFileDownloadClassById(List<string> fileId)
        {
            string databaseFile = this.GetDatabaseFile();
            //多线程同步处理
            lock (string.Intern(databaseFile))
            {
                // A null list throws here, outside the try; an empty one returns without touching
                // the database.
                if (fileId.Count == 0)
                {
                    return;
                }
                try
                {
                    common.OleDBProviderHelper oleDBProviderHelper = new common.OleDBProviderHelper(databaseFile);
                    List<string> deleteOleDatabaseCmd = new List<string>();
                    string deleteNewFileDownload = "delete from SmartdownModel where FILEPATH in (";
                    int i = 0;
                    for (; i < fileId.Count - 1; i++)
                    {
                        if (i != 0 && i % 500 == 0)
                        {
                            deleteNewFileDownload += "'" + SqlText(fileId[i].ToString()) + "')";
                            deleteOleDatabaseCmd.Add(deleteNewFileDownload.ToString());
                            deleteNewFileDownload = "delete from SmartdownModel where FILEPATH in (";
                        }
                        else
                        {
                            deleteNewFileDownload += "'" + SqlText(fileId[i].ToString()) + "',";
                        }
                    }
                    deleteNewFileDownload += "'" + SqlText(fileId[i].ToString()) + "')";
                    deleteOleDatabaseCmd.Add(deleteNewFileDownload.ToString());
                    oleDBProviderHelper.ExecuteDownload_tmpDB(deleteOleDatabaseCmd);
                    deleteOleDatabaseCmd.Clear();
                }
                catch (Exception ee)
                {
                }
            }
        }        
        #endregion
    }
}
