/*
 * Two jobs live here. UpdateMachineIdsByEveryFileForNewMachine extends a Downloader's machine id
 * list and its matching machine path list. It either uses fixed tables for special node names or
 * queries one .EDBC database per machine for the file's encrypted URL or file id, and it returns
 * the result as an UpdateMachineIds. ThreadAddXptable runs a course search on its own background
 * thread over the slice [begin, end) of the downloadable list, using either an exact label filter
 * or a text and pinyin substring match. Hits are collected in batches of 2000, and each batch is
 * turned into table rows on a worker thread; workers lock the shared RowArg. Once every worker has
 * finished, an AutoResetEvent releases the search thread, which pushes all collected rows to the
 * control with progress 100.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;
using common;
using BBKEDUSoftApp;
using XPTable.Editors;
using XPTable.Events;
using XPTable.Models;
using MyDownloader.Core;
using System.Text;
using XPTable.IO;
//增加
using GARSAVO.LM.Utilities;
using System.Text.RegularExpressions;
using System.Linq;
namespace MyDownloader.App.UI
{
    /// <summary>
    /// Updates which machines a download targets. The type strings h2Type and h1V2Type are loaded
    /// lazily through MachineTypeNode.LoadSavedList, and the static machineDictionary maps a
    /// machine name to the table name that is also the base name of that machine's .EDBC file.
    /// </summary>
    class UpdateMachineIdsByEveryFileForNewMachine
    {
        private string _h2Type;

        private string _h1V2Type;

        /// <summary>
        /// The value is read from MachineTypeNode.LoadSavedList only while the backing field is
        /// null, so assigning null makes the next read load it again.
        /// </summary>
        private string h2Type
        {
            get
            {
                if (_h2Type == null)
                {
                    _h2Type = MachineTypeNode.LoadSavedList("h2Type");
                }
                return _h2Type;
            }
            set
            {
                _h2Type = value;
            }
        }

        /// <summary>
        /// Loaded lazily like h2Type: a null backing field means not loaded yet.
        /// </summary>
        private string h1V2Type
        {
            get
            {
                if (_h1V2Type == null)
                {
                    _h1V2Type = MachineTypeNode.LoadSavedList("h1V2Type");
                }
                return _h1V2Type;
            }
            set
            {
                _h1V2Type = value;
            }
        }

        /// <summary>
        /// Machine name to table name, shared by all instances because it is static. It is filled
        /// on demand and reset to null at the end of each UpdateMachineIdsMainThread call, so every
        /// call rebuilds it from the newMachineList it is given.
        /// </summary>
        private static Dictionary<string, string> machineDictionary;

        /// <summary>
        /// Appends to d.MachineIds and d.MachinePath each machine whose database holds this file
        /// but which d does not yet list, together with the path found there, and clears
        /// d.FinishedBefore. The final values, d.SourceIds and the encrypted URL are copied into
        /// the returned UpdateMachineIds. Exceptions are caught, so a failure returns whatever was
        /// filled in before it, possibly an object with nothing set.
        /// </summary>
        public UpdateMachineIds UpdateMachineIdsMainThread(Downloader d, string fileDirectory, List<string> newMachineList)
        {
            // Loaded only when missing or empty; because of the reset at the end, each call
            // normally reloads it here.
            if (machineDictionary == null || machineDictionary.Count == 0)
            {
                machineDictionary = MachineTypeEDBC.LoadSavedListForList(newMachineList);
            }
            // Spaces are removed so the Contains and Equals tests below run against the compact
            // list. In the file-id branch, d.MachineIds itself is appended to without this
            // trimming.
            string machineIds = d.MachineIds.Replace(" ", "");
            // The filepath lookups compare against the encrypted form of the URL, so the key is
            // encrypted the same way before building SQL.
            string strUrl = EncryptString(d.ResourceLocation.URL.ToString());
            // Separator between entries of MachineIds and MachinePath; the two lists are built in
            // parallel, one path appended with each id.
            string split = Util.MachineIdsPathSourceIds();
            UpdateMachineIds updateMachineIds = new UpdateMachineIds();

            string sql = "";
            try
            {
                OleDBProviderHelper edbc;
                // A SourceId ending in .0 is looked up by file id instead of URL. Only the five
                // listed machine names are queried, and only rows in the two NODE2 categories
                // named in the SQL count.
                if (d.SourceId.EndsWith(".0"))
                {
                    foreach (string key in machineDictionary.Keys)
                    {
                        // Both tests are substring tests: the key is skipped if it occurs anywhere
                        // in the compact id list, and it is queried only if it occurs somewhere in
                        // the literal list of five names.
                        if (!machineIds.Contains(key) && "视频学习机H1,视频学习机H2,视频学习机H3,BOOK2,BOOK3".Contains(key))
                        {
                            // Every ".0" is removed from the id, e.g. 1234.0 is queried as fileid
                            // '1234'; single quotes are doubled to keep the SQL literal intact.
                            string str2 = d.SourceId.Replace(".0", "");
                            sql = "select machinepath from " + machineDictionary[key] + " where fileid ='" + str2.Replace("'", "''") + "' AND NODE2 IN ('精华中考课堂','精华高考课堂')";
                            // Each machine has its own database file in fileDirectory, named after
                            // its table.
                            string filePath = fileDirectory + "/" + machineDictionary[key] + ".EDBC";
                            edbc = new OleDBProviderHelper(filePath);
                            OleDbData oleDBData = null;
                            try
                            {
                                oleDBData = edbc.ExecuteQueryReturnReader(sql);
                                System.Data.Common.DbDataReader oleReader = oleDBData.OleDbDataReader;
                                // Only the first returned row is used because the loop body ends
                                // with break; no row means the machine is not added.
                                while (oleReader.Read())
                                {
                                    string machinepath = oleReader["machinePath"].ToString();
                                    d.MachineIds += split + key;
                                    d.MachinePath += split + machinepath;
                                    // Clearing FinishedBefore marks the download as needing work
                                    // for the machine just added.
                                    d.FinishedBefore = false;
                                    break;
                                }
                                oleReader = null;
                            }
                            catch (Exception ex)
                            {
                            }
                            finally
                            {
                                // Closing in finally releases the .EDBC connection even when the
                                // query or read throws, before the next machine's file is opened.
                                if (oleDBData != null)
                                {
                                    oleDBData.closeCon();
                                    oleDBData = null;
                                }
                            }
                            edbc = null;
                        }
                    }
                    updateMachineIds.MachineIds = d.MachineIds;
                    updateMachineIds.MachinePath = d.MachinePath;
                    updateMachineIds.SourceIds = d.SourceIds;
                    updateMachineIds.FileURL = strUrl;
                }
                else
                {
                    // Courses under these node names skip the database and get a fixed
                    // five-machine mapping, and NodeMachine is normalized to the first of the
                    // three names.
                    if (d.NodeMachine.Equals("推荐课程") || d.NodeMachine.Equals("黄冈中学提高课堂(2009-2010年课程)") || d.NodeFunction.Equals("黄冈中学提高课堂(2009-2010年课程)")) {
                        d.NodeMachine = "推荐课程";
                        string temp = "";
                        try {
                            // temp is the part of the current MachinePath before the first
                            // backslash, e.g. a path starting with a folder name followed by a
                            // backslash gives that folder name. With no backslash, IndexOf returns
                            // -1, Substring throws and temp stays empty.
                            temp = d.MachinePath.Substring(0, d.MachinePath.IndexOf("\\"));
                        } catch (Exception){
                        }
                        // Five ids that line up by position with the five paths built next; the
                        // third path is two paths joined by Util.DoubleMachinePath().
                        d.MachineIds = "视频学习机H3" + split + "视频学习机H1" + split + "视频学习机H2" + split + "BOOK2" + split + "BOOK3";
                        d.MachinePath = "名校课堂\\黄冈中学\\" + temp + split
                                        + temp + "\\黄冈中学\\video" + split
                                        + temp + "\\黄冈中学\\video" + Util.DoubleMachinePath() + temp + "\\黄冈中学" + split
                                        + "视频课堂" + split + "视频课堂";
                        d.FinishedBefore = false;
                    }
                    else if (d.NodeMachine.Equals("BOOKS"))
                    {
                        // E-book entries get a fixed list of eleven machine ids and eleven
                        // matching paths, position by position; only the fourth path depends on
                        // the file name.
                        d.MachineIds = "E9000" + split + "BOOK2" + split + "BOOK3" + split
                                        + "视频学习机H3" + split + "视频学习机H1" + split + "视频学习机H2" + split
                                        + "时尚版S1" + split + "9688" + split + "9588" + split + "9388" + split + "T2000";
                        d.MachinePath = "电子图书" + split + "娱乐\\电子图书" + split + "娱乐\\电子图书" + split;
                        // These two file names use the plain multimedia e-book folder as the
                        // fourth path; every other book gets a subfolder below it.
                        if (d.FileName.Equals("步步高") || d.FileName.Equals("阅读能力提高的三个途径"))
                        {
                            d.MachinePath += "多媒体\\电子图书";
                        }
                        else
                        {
                            d.MachinePath += "多媒体\\电子图书\\英文经典";
                        }
                        d.MachinePath += split + "多媒体\\电子图书" + split + "多媒体\\电子图书" + split + "应用\\电子图书" + split
                                         + "应用\\电子图书" + split + "应用\\电子图书" + split + "应用\\电子图书" + split + "工具箱\\电子图书";
                    }
                    else
                    {
                        // Default case: every machine in machineDictionary is checked, not only
                        // the five used in the file-id branch.
                        foreach (string key in machineDictionary.Keys)
                        {
                            // A key counts as already present only when it equals the whole list
                            // or sits next to a separator, so a name that occurs only inside a
                            // longer id is still queried.
                            if (!machineIds.Equals(key) && !machineIds.Contains(split + key) && !machineIds.Contains(key + split))
                            {
                                // Looks the file up by its encrypted URL in the filepath column,
                                // quotes doubled for SQL.
                                sql = "select machinepath from " + machineDictionary[key] + " where filepath ='" + strUrl.Replace("'", "''") + "'";
                                string filePath = fileDirectory + "/" + machineDictionary[key] + ".EDBC";
                                edbc = new OleDBProviderHelper(filePath);
                                OleDbData oleDbData = null;
                                try
                                {
                                    oleDbData = edbc.ExecuteQueryReturnReader(sql);
                                    System.Data.Common.DbDataReader oleReader = oleDbData.OleDbDataReader;
                                    while (oleReader.Read())
                                    {
                                        // The stored id list is stripped of spaces each time a new
                                        // id is appended to it.
                                        d.MachineIds = d.MachineIds.Replace(" ", "") + split + key;
                                        try
                                        {
                                            string machinepath = oleReader["machinepath"].ToString();
                                            d.MachinePath += split + machinepath;
                                        }
                                        catch (Exception ex)
                                        {
                                        }
                                        d.FinishedBefore = false;
                                        break;
                                    }
                                    oleReader = null;
                                }
                                catch (Exception ex)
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
                                edbc = null;
                            }
                        }
                    }
                    // Copied after whichever branch ran, so the fixed mappings above are returned
                    // as well.
                    updateMachineIds.MachineIds = d.MachineIds;
                    updateMachineIds.MachinePath = d.MachinePath;
                    updateMachineIds.SourceIds = d.SourceIds;
                    updateMachineIds.FileURL = strUrl;
                }
            }
            catch (Exception ex)
            { }
            // Cleared so the next call rebuilds the mapping from its own newMachineList instead of
            // reusing this one.
            machineDictionary = null;
            return updateMachineIds;
        }

        //对字符串加密
        private string EncryptString(string willEncryptString)
        {
            URLDESOperClass decryptStore = new URLDESOperClass();
            return decryptStore.EncryptString(willEncryptString);
        }
    }

    /// <summary>
    /// One search job. The constructor stores the inputs and creates the thread without starting
    /// it; StartThread runs ProcessAdd on it. The search thread and the row workers share
    /// smartList, the two counters, rowList and rowAddEvent.
    /// </summary>
    public class ThreadAddXptable
    {
        //外部传入对象
        DownloaderUserControl downloaderUserControl;
        System.Collections.Generic.List<SmartDownModel> smartdownList;
        //线程状态
        Thread thread;
        //搜索关键字
        string content;
        //搜索显示课件
        int begin;
        /// <summary>
        /// Half-open range [begin, end) of smartdownList searched by this instance; every loop also
        /// stops at the list's Count.
        /// </summary>
        int end;
        //表格行参数
        RowArg rowArg = null;
        //异步添加完成标志
        AutoResetEvent rowAddEvent = new AutoResetEvent(false);
        //异步添加线程标志
        int threadStartCount = 0;
        /// <summary>
        /// threadStartCount counts the 2000-hit batch workers started from noticeAddEvent. The
        /// final worker started by ProcessAdd is not counted, which is why the stop count starts at
        /// -1. Example: with one full batch, start is 1; the first worker to finish moves stop to
        /// 0, the second moves it to 1, which matches, and the event is set. With no full batch,
        /// the lone final worker moves stop from -1 to 0, matching start 0.
        /// </summary>
        int threadStopCount = -1;
        //搜索课件要查找的集合
        List<SmartDownModel> smartList = new List<SmartDownModel>();
        //显示课件计数
        int index = 0;
        //行数据集合,用于表格搜索后的数据
        List<Row> rowList = new List<Row>();

        //标签年级数据
        string labelGrade = "";
        //标签科目数据
        string labelSubject = "";
        //标签出版社数据
        string labelPublisher = "";

        //默认提示信息;
        string s1 = "可按课件名、老师姓名、出版社和更新时间进行搜索（多种条件使用空格隔开）";
        /// <summary>
        /// ProcessAdd treats these prompt texts like an empty search box: if content equals any of
        /// them, only the labels are searched.
        /// </summary>
        string s2 = "可按课件名、ISBN、出版社和更新时间进行搜索（多种条件使用空格隔开）";
        string s3 = "可按课件名和更新时间进行搜索（多种条件使用空格隔开）";
        string s4 = "请先选择型号，再进行搜索";
        string s5 = "可按课件名、出版社、更新时间、老师姓名或ISBN进行搜索（多种条件使用空格隔开）";

        /// <summary>
        /// URLs already accepted by noticeAddEvent. A course whose URL is already here is ignored,
        /// so each URL appears at most once in this instance's results even if the list holds it
        /// twice.
        /// </summary>
        private Dictionary<string, string> linshiDic = new Dictionary<string, string>();
        /// <summary>
        /// 课本同步搜索开始,利用线程搜索，且多个线程同时进行
        /// </summary>
        /// <param name="downloaderUserControl">下载表格对象,用来调用addRowToTable方法</param>
        /// <param name="content">搜索关键字</param>
        /// <param name="smartdownList">能下载资源集合<课件信息和下载路径></param>
        /// <param name="begin">集合开始位置</param>
        /// <param name="end">集合结束位置</param>
        /// <param name="rowArg">行数据参数,对应《addRowToTable》方法</param>
        /// <param name="publishListStr">用于区分专题里的课件</param>
        public ThreadAddXptable(DownloaderUserControl downloaderUserControl, string content, List<SmartDownModel> smartdownList, int begin, int end, RowArg rowArg,string publishListStr,long searchNowDate)
        {
            this.downloaderUserControl = downloaderUserControl;
            this.smartdownList = smartdownList;
            this.content = content;
            this.begin = begin;
            this.end = end;
            this.rowArg = rowArg;
            this.smartList = new List<SmartDownModel>();
            this.publishListStr = publishListStr;
            this.searchNowDate = searchNowDate;
            // Subject names that notPinSearch will not look for in a course's content text; a term
            // equal to one of them must match another field.
            subjectDic = new Dictionary<string, object>();
            subjectDic.Add("语文",null);
            subjectDic.Add("数学", null);
            subjectDic.Add("英语", null);
            subjectDic.Add("物理", null);
            subjectDic.Add("化学", null);
            subjectDic.Add("生物", null);
            subjectDic.Add("政治", null);
            subjectDic.Add("历史", null);
            subjectDic.Add("地理", null);
            //实例化线程
            thread = new Thread(new ThreadStart(ProcessAdd));
        }

        /// <summary>
        /// 开启线程
        /// </summary>
        public void StartThread()
        {
            //以后台线程方式启动线程,如果程序关闭,线程随之终止
            thread.IsBackground = true;
            //以比较高的优先级来启动线程
            thread.Priority = ThreadPriority.AboveNormal;
            //启动当前线程
            thread.Start();
        }

        /// <summary>
        /// 添加数据,查找课件过程
        /// </summary>
        private void ProcessAdd()
        {
            // Labels are converted with Util.ToDBC before being compared. Any non-empty label
            // means an explicit filter was chosen.
            labelGrade = Util.ToDBC(downloaderUserControl.labelGrade);
            labelSubject = Util.ToDBC(downloaderUserControl.labelSubject);
            labelPublisher = Util.ToDBC(downloaderUserControl.labelPublisher);
            // With any label set, a search box that is empty or still shows a prompt gives the
            // exact label filter. Otherwise the labels and the typed text are joined into one term
            // list for the text search.
            if (!labelGrade.Equals("") || !labelSubject.Equals("") || !labelPublisher.Equals(""))
            {//全拼音搜索,拼音+文本搜索
                if (content.Equals(s1) || content.Equals(s2) || content.Equals(s3) || content.Equals(s4) || content.Equals(s5) || content.Equals(""))
                {//按照标签数据搜索
                    content = labelGrade + " " + labelSubject + " " + labelPublisher;
                    selectSearch();
                }
                else
                {//按照标签数据和搜索框数据搜索
                    content = labelGrade + " " + labelSubject + " " + labelPublisher + " " + content;
                    clickSearch();
                }

            }
            else
            {//自动判断
                // With no labels, istrue checks whether every typed word is a grade, subject or
                // publisher name. If so, it has already copied them into the label fields, and the
                // exact filter runs. selectSearch reads only the labels, so the joined content
                // here matters only as the text handed to addRow.
                if (istrue())
                {//按照标签数据和搜索框数据搜索(第二阶段过滤掉搜索框和标签中同样的数据)
                    content = labelGrade + " " + labelSubject + " " + labelPublisher + " " + content;
                    selectSearch();
                }
                else
                {//自动判断出的有填写年级或者科目或者出版社或者都没有
                    // Otherwise the typed words are searched as free text, with the empty labels
                    // contributing only spaces, which the split drops.
                    content = Util.ToDBC(labelGrade + " " + labelSubject + " " + labelPublisher + " " + content);
                    clickSearch();
                }
            }

            //搜索完成后添加
            Thread t1 = new Thread(new ParameterizedThreadStart(addSmartDownToRow));
            // Hits left in smartList after the search (fewer than 2000) go to one last worker. All
            // batch workers were counted before this point, so the event is set only after every
            // worker, this one included, has finished. Then the full rowList is pushed.
            t1.Start(smartList);
            //等待添加完成工作
            rowAddEvent.WaitOne();
            //开始添加完成
            addAllRow();
        }
        /// <summary>
        /// 判断是否是年级，科目，出版社
        /// </summary>
        /// <returns></returns>
        private bool istrue()
        {
            // Returns true only if the box holds one to three words and each is a key of the
            // grade, subject or publisher dictionary. While scanning, it copies matching words
            // into the label fields and removes them from content. It stops at the first word that
            // matches none, so labels set before that word remain set even though false is
            // returned.
            bool flag = false;
            string contentLists = Util.ToDBC(content.ToLower().Trim());
            if (!content.Equals(""))
            {
                char[] ch = { ' ' };
                string[] strValues = contentLists.Split(ch, StringSplitOptions.RemoveEmptyEntries);
                // Four or more words are always treated as free text.
                if (strValues.Length < 4)
                {
                    foreach (string str in strValues)
                    {
                        flag = Util.GradeDictionary.ContainsKey(str) || Util.SubjectDictionary.ContainsKey(str) || Util.PublishDictionary.ContainsKey(str);
                        if (!flag)
                        {
                            break;
                        }
                        if (Util.GradeDictionary.ContainsKey(str))
                        {
                            labelGrade = str;
                            content = content.Replace(str, "");
                        }
                        if (Util.SubjectDictionary.ContainsKey(str))
                        {
                            labelSubject = str;
                            content = content.Replace(str, "");
                        }
                        if (Util.PublishDictionary.ContainsKey(str))
                        {
                            labelPublisher = str;
                            content = content.Replace(str, "");
                        }
                    }
                }
            }
            return flag;
        }

        private void clickSearch()
        {
            // Nothing to search when the slice starts past the end of the list.
            if (begin >= smartdownList.Count)
            {
                return;
            }
            // Normalizes the query to lower case and half-width, then applies
            // Util.chineserToNumbe, so it matches the course fields, which are normalized the same
            // way.
            string contentLists = Util.chineserToNumbe(Util.ToDBC(content.ToLower()).Trim());//半角  小写
            if (contentLists.Contains("chongqing"))
            {
                contentLists = contentLists.Replace("chongqing", "zhongqing");
            }
            char[] ch = { ' ' };//分割符
            string[] strValues = contentLists.Split(ch, StringSplitOptions.RemoveEmptyEntries);
            contentLists = "";
            for (int i = 0; i < strValues.Length; i++)
            {
                // A word that Util.IsNumeric accepts once - and . are dropped is kept without
                // them; e.g. 2013-05 becomes 201305, which matches the separator-free date forms
                // from getDate. Other words are kept as typed.
                string strings = strValues[i].Replace("-", "").Replace(".", "");
                if (Util.IsNumeric(strings))
                {
                    strValues[i] = strings;
                    contentLists += strValues[i] + " ";
                }
                else
                {
                    strings = strValues[i];
                    contentLists += strValues[i] + " ";
                }
            }
            contentLists = contentLists.Trim();
            //判断是否存在汉字和数字
            Regex re = new Regex("[\u4e00-\u9fa5]");
            if (re.IsMatch(contentLists) || Util.IsNumeric(contentLists))
            {//true代表含有汉字 ，则不要全拼音和首字母拼音对比
                notPinSearch(strValues, contentLists);
            }
            else
            {//字母开头对比(含有全拼音，首字母拼音和文本内容)
                pinyinSearch(strValues, contentLists);
            }
        }


        //选择条件查询
        public void selectSearch()
        {
            // Exact label filter: a course passes when each non-empty label equals its grade,
            // subject or publisher text, and empty labels are not checked. An exception on one
            // course skips only that course.
            try
            {
                for (int i = begin; i < end && i < smartdownList.Count; i++)
                {
                    try
                    {
                        SmartDownModel smartDown = smartdownList[i];
                        //课件对象
                        Course course = smartDown.Course;
                        string publishList = Util.FindPublishByNumber(course.PublishNo.Equals("") ? "" : smartDown.Course.PublishNo);

                        string gradeStr = Util.GradeIntToString(course.Grade);
                        string subjectStr = Util.FindIntToSubject(course.Subject);
                        bool flag = true;
                        if (flag && !labelGrade.Equals(""))
                        {
                            flag &= labelGrade.Equals(gradeStr);
                        }
                        if (flag && !labelSubject.Equals(""))
                        {
                            flag &= labelSubject.Equals(subjectStr);
                        }
                        if (flag && !labelPublisher.Equals(""))
                        {
                            flag &= labelPublisher.Equals(publishList);
                        }
                        if (flag)
                        {
                            noticeAddEvent(smartDown);
                        }

                    }
                    catch (Exception ex)
                    { }
                }
            }
            catch (Exception ex)
            { }
        }

        /// <summary>
        /// 含有中文的搜索条件查询
        /// </summary>
        /// <param name="contents">搜索条件数组</param>
        public void pinyinSearch(string[] contents, string _content)
        {
            // Every query term must be a substring of at least one course field, either in its
            // normalized text or in its pinyin from syn_HanziToPinyin. The fields are file name,
            // teacher, publisher, grade spellings, ISBN, date forms and subject.
            for (int i = begin; i < end && i < smartdownList.Count; i++)
            {
                SmartDownModel smartDown = smartdownList[i];
                //课件对象
                Course course = smartDown.Course;
                //课件文本内容(课件+出版社+节点信息)
                string fileNameStr = Util.ToDBC(Util.chineserToNumbe(course.FileName.ToLower())).Replace(" ", "");
                string fileStr = Util.ToDBC(course.FileName.ToLower());
                string isbnStr = Util.ToDBC(course.ISBN);
                string teacherNameStr = Util.ToDBC(course.TeacherName);
                string publishList = Util.FindPublishByNumber(smartDown.Course.PublishNo);
                //含有特殊,例如>>在数据库与插入的数据不一样
                if (publishListStr.StartsWith("北京出版社") && (_content.Equals("北京出版社") && publishList.Equals("北京出版社 北京教育出版社") ||
                   (_content.Equals("山东教育出版社") && publishList.Equals("湖南教育出版社/山东教育出版社")) ||
                    (_content.Equals("上海教育出版社") && publishList.Equals("上海教育出版社 牛津大学出版社")) ||
                     (_content.Equals("少年儿童出版社") && publishList.Equals("湖南少年儿童出版社")) ||
                      (_content.Equals("西安交通大学出版社") && publishList.Equals("西安交通大学音像出版社 西安交通大学出版社")) ||
                      (_content.Equals("步步高入学准备") && publishList.Equals("升级版步步高入学准备"))))
                {
                    continue;
                }
                string addTime = Util.ToDBC(course.AddTime);
                string date = getDate(addTime);
                string fileNameStrPinyin = syn_HanziToPinyin.Convert(fileNameStr).ToLower();
                string fileStrPinyin = syn_HanziToPinyin.Convert(fileStr).ToLower();
                string teacherNameStrPinyin = syn_HanziToPinyin.Convert(teacherNameStr).ToLower();
                string publishListStringPinyin = syn_HanziToPinyin.Convert(publishList).ToLower();
                string gradeStr = Util.ToDBC(course.Grade);
                // Course.Grade is a number string; getGradeByNum expands it into several
                // spellings, and Util.chineserToNumbe is then applied so digits and Chinese
                // numerals line up with the normalized query.
                gradeStr = Util.chineserToNumbe(getGradeByNum(gradeStr));
                string gradeStrPinyin = syn_HanziToPinyin.Convert(gradeStr).ToLower();
                string gradeStrPinyinLowerCase = syn_HanziToPinyin.Convert(Util.NumberToChinese(gradeStr)).ToLower();
                string fileForCourseGrade = Util.ToDBC(Util.chineserToNumbe(course.FileName));
                // Grade text is taken from the file name, else Node3, else Node4. A source is kept
                // only if it contains 年级 after the conversions applied to it; if none qualifies,
                // the value is empty.
                if (!fileForCourseGrade.Contains("年级"))
                {
                    fileForCourseGrade = Util.ToDBC(smartDown.Node3);
                    fileForCourseGrade = syn_HanziToPinyin.Convert(fileForCourseGrade).ToLower();
                    if (!fileForCourseGrade.Contains("年级"))
                    {
                        fileForCourseGrade = Util.ToDBC(smartDown.Node4);
                        fileForCourseGrade = syn_HanziToPinyin.Convert(fileForCourseGrade).ToLower();
                        if (!fileForCourseGrade.Contains("年级"))
                        {
                            fileForCourseGrade = "";
                        }
                    }
                }
                fileForCourseGrade = syn_HanziToPinyin.Convert(fileForCourseGrade).ToLower();
                string fileForCourseGradePinyinLowerCase = syn_HanziToPinyin.Convert(Util.NumberToChinese(fileForCourseGrade)).ToLower();

                string subjectStr = Util.FindIntToSubject(smartDown.Course.Subject);
                bool flag = true;
                foreach (string s in contents)
                {//全文本匹配
                    // Terms are combined with AND, and each term is tried against all fields with
                    // OR. The loop stops at the first failing term; e.g. terms a and b pass when a
                    // is found in some field and b in some field, possibly different ones.
                    flag &= fileStrPinyin.Contains(s) || gradeStrPinyin.Contains(s) || gradeStrPinyinLowerCase.Contains(s) || fileForCourseGradePinyinLowerCase.Contains(s)
                          || fileNameStrPinyin.Contains(s) || teacherNameStrPinyin.Contains(s) || publishListStringPinyin.Contains(s) ||
                         fileNameStr.Contains(s) || isbnStr.Contains(s) || publishList.Contains(s) || gradeStr.Contains(s) ||
                          fileForCourseGrade.Contains(s) || date.Contains(s) || teacherNameStr.Contains(s) || subjectStr.Contains(s);
                    if (!flag)
                    {
                        break;
                    }
                }

                if (flag)
                {
                    noticeAddEvent(smartDown);
                }
            }
        }

        /// <summary>
        /// 不含有中文的搜索条件查询,全部为文本内容(课件+出版社+节点信息)
        /// </summary>
        /// <param name="contents">搜索条件数组</param>
        public void notPinSearch(string[] contents, string _content)
        {
            // Match used for queries with Chinese characters or numeric-only queries. No pinyin
            // forms are built; each term must be a substring of a normalized course field, and
            // content text is a fallback. An exception on one course skips only that course.
            for (int i = begin; i < end && i < smartdownList.Count; i++)
            {
                try
                {
                    SmartDownModel smartDown = smartdownList[i];
                    //课件对象
                    Course course = smartDown.Course;
                    //课件文本内容(课件+出版社+节点信息)
                    //半角,小写,去掉空格(含有全角和大写和空格格式)
                    string fileNameStr = Util.ToDBC(Util.chineserToNumbe(course.FileName.ToLower())).Replace(" ", "");
                    string isbnStr = Util.ToDBC(course.ISBN);
                    string teacherNameStr = Util.chineserToNumbe(Util.ToDBC(course.TeacherName));
                    string publishList = Util.chineserToNumbe(Util.FindPublishByNumber(course.PublishNo.ToLower()));
                    //含有特殊,例如>>在数据库与插入的数据不一样
                    if (publishListStr.StartsWith("北京出版社") && ((_content.Equals("北京出版社") && publishList.Equals("北京出版社 北京教育出版社")) ||
                        (_content.Equals("山东教育出版社") && publishList.Equals("湖南教育出版社/山东教育出版社")) ||
                         (_content.Equals("上海教育出版社") && publishList.Equals("上海教育出版社 牛津大学出版社")) ||
                          (_content.Equals("少年儿童出版社") && publishList.Equals("湖南少年儿童出版社")) ||
                           (_content.Equals("西安交通大学出版社") && publishList.Equals("西安交通大学音像出版社 西安交通大学出版社")) ||
                           (_content.Equals("步步高入学准备") && publishList.Equals("升级版步步高入学准备"))))
                    {
                        continue;
                    }
                    string addTime = Util.ToDBC(course.AddTime);
                    string date = getDate(addTime);
                    string gradeStr = Util.ToDBC(course.Grade);
                    gradeStr = Util.chineserToNumbe(getGradeByNum(gradeStr));
                    string fileForCourseGrade = Util.ToDBC(Util.chineserToNumbe(course.FileName));
                    if (!fileForCourseGrade.Contains("年级"))
                    {
                        fileForCourseGrade = Util.ToDBC(smartDown.Node3);
                        if (!fileForCourseGrade.Contains("年级"))
                        {
                            fileForCourseGrade = Util.ToDBC(smartDown.Node4);
                            if (!fileForCourseGrade.Contains("年级"))
                            {
                                fileForCourseGrade = "";
                            }
                        }
                    }
                    string subjectStr = Util.FindIntToSubject(course.Subject);
                    string contentTextStr = Util.ToDBC(Util.chineserToNumbe(course.Content.ContentText.ToLower()));

                    //全文本匹配
                    bool flag = true;
                    foreach (string s in contents)
                    {
                        bool fla = fileNameStr.Contains(s) || isbnStr.Contains(s) || subjectStr.Contains(s) || publishList.Contains(s)
                                  || date.Contains(s) || gradeStr.Contains(s) || teacherNameStr.Contains(s) || fileForCourseGrade.Contains(s);
                        // Content text is searched only when no other field matched and the term
                        // is not a bare subject name. For example, term 数学 must match the subject
                        // or another field, not merely appear in a course's description.
                        if (!fla && !subjectDic.ContainsKey(s))
                        {
                            fla |= contentTextStr.Contains(s);
                        }
                        flag &= fla;
                        if (!flag)
                        {
                            break;
                        }
                    }

                    if (flag)
                    {
                        noticeAddEvent(smartDown);
                    }
                }
                catch (Exception ex)
                { }
            }
        }

        /// <summary>
        /// Expands a numeric grade into one string holding several spellings, so a term can match
        /// any of them. 1-6 give the Util.FindGradeToString text plus 年级, then 小学 plus that text
        /// plus 年级. 7-9 use n = grade % 6, e.g. 8 adds 初中2年级 and 初2. 10-12 use n = grade % 9, e.g.
        /// 11 adds 高中2年级 and 高2. 17 gives 学龄前班. Empty, non-numeric or other values give an empty
        /// string.
        /// </summary>
        public string getGradeByNum(string str)
        {
            StringBuilder sb = new StringBuilder();
            if (!str.Equals(""))
            {
                try
                {
                    int grade = int.Parse(str);
                    if (grade > 0 && grade <= 6)
                    {
                        string temp = Util.FindGradeToString(grade);
                        sb.Append(temp);
                        sb.Append("年级");
                        sb.Append("小学");
                        sb.Append(temp);
                        sb.Append("年级");
                    }
                    else if (grade > 6 && grade <= 9)
                    {
                        string temp = Util.FindGradeToString(grade);
                        sb.Append(temp);
                        sb.Append("年级");
                        grade %= 6;
                        sb.Append("初中");
                        sb.Append(grade);
                        sb.Append("年级");
                        sb.Append("初");
                        sb.Append(grade);
                    }
                    else if (grade > 9 && grade <= 12)
                    {
                        string temp = Util.FindGradeToString(grade);
                        sb.Append(temp);
                        sb.Append("年级");
                        grade %= 9;
                        sb.Append("高中");
                        sb.Append(grade);
                        sb.Append("年级");
                        sb.Append("高");
                        sb.Append(grade);
                    }
                    else if (grade == 17)
                    {
                        sb.Append("学龄前班");
                    }
                }
                catch (Exception ex)
                { }
            }
            return sb.ToString();
        }

        /// <summary>
        /// 通知添加到集合
        /// </summary>
        /// <param name="smartDown">课件对象</param>
        private void noticeAddEvent(SmartDownModel smartDown)
        {
            // Skips a course whose URL was already accepted, even when it reappears at another
            // index.
            if (linshiDic.ContainsKey(smartDown.Course.Url))
            {
                return;
            }
            linshiDic.Add(smartDown.Course.Url, null);
            //添加到搜索结果集合
            smartList.Add(smartDown);
            // After every 2000 new hits, the batch goes to a new worker and smartList is replaced,
            // so the worker owns its list while the search fills the fresh one. threadStartCount
            // is raised before that worker starts, so the count stays ahead of any finish.
            index++;
            //2000条一更新表格
            if (index == 2000)
            {
                //获得集合
                List<SmartDownModel> localList = smartList;
                //重新实例化
                smartList = new List<SmartDownModel>();
                index = 0;
                threadStartCount++;
                Thread t1 = new Thread(new ParameterizedThreadStart(addSmartDownToRow));
                t1.Start(localList);
            }
        }

        /// <summary>
        /// 将符合要求的课件添加到表格中
        /// </summary>
        /// <param name="obj">集合对象</param>
        public void addSmartDownToRow(object obj)
        {
            // Locking rowArg makes workers build rows one batch at a time, so rowList and
            // threadStopCount are changed by one worker at a time.
            lock (rowArg)
            {
                try
                {
                    //强转
                    List<SmartDownModel> objList = obj as List<SmartDownModel>;
                    foreach (SmartDownModel smartDown in objList)
                    {
                        // Each course becomes a table row using the shared RowArg flags and
                        // timestamps; null results are not collected.
                        Row row = downloaderUserControl.addRowToTable(smartDown,
                                                        rowArg.Compareflag,
                                                        rowArg.IsShowProgress,
                                                     rowArg.OldlastUpdatetime,
                                                     rowArg.LastUpdatetime, "");

                        if (row != null)
                        {
                            rowList.Add(row);
                            // When rowList reaches exactly 40 rows, it is pushed once with
                            // progress 0 as an early partial display. rowList is not cleared, so
                            // later rows appear only with the final push.
                            if (rowList.Count == 40)
                            {
                                addRow(rowList, 0);
                            }
                        }
                    }
                }
                catch (Exception ex)
                { }
                finally
                {
                    // Counted in finally so a batch that throws still counts as finished;
                    // otherwise the final comparison would never match and ProcessAdd would keep
                    // waiting.
                    threadStopCount++;
                    if (threadStartCount == threadStopCount)
                    {
                        rowAddEvent.Set();
                    }
                }
            }
        }

        public void addRow(List<Row> list, int progress)
        {
            // Sets XpThreadStartFlag on the control before handing it the rows, the search text,
            // the progress value and searchNowDate.
            downloaderUserControl.XpThreadStartFlag = true;
            downloaderUserControl.addRow(list, content, progress, this.searchNowDate);
        }

        public void addAllRow()
        {
            // Final push of every row collected, with progress 100; ProcessAdd calls it only after
            // the workers have signalled.
            downloaderUserControl.XpThreadStartFlag = true;
            downloaderUserControl.addRow(rowList, content, 100, this.searchNowDate);
        }



        /// <summary>
        /// 给日期一个固定格式
        /// </summary>
        /// <param name="date"></param>
        /// <returns></returns>
        public string getDate(string date)
        {
            // Builds one string holding several spellings of a date split on '-', so a term can
            // match any of them: digits joined with and without leading zeros, then the same with
            // 年/月/日. Example: 2013-05-07 gives "20130507 201357 2013年05月07日 2013年5月7日 ". Input
            // with fewer than three parts throws before anything is appended and yields an empty
            // string.
            StringBuilder sb = new StringBuilder();
            try
            {
                char[] ch = { '-' };//分割符
                string[] dates = date.Split(ch, StringSplitOptions.RemoveEmptyEntries);
                string string1 = dates[0];
                string string2 = dates[1].StartsWith("0") ? dates[1].Substring(1) : dates[1];
                string string3 = dates[2].StartsWith("0") ? dates[2].Substring(1) : dates[2];
                sb.Append(dates[0]);
                sb.Append(dates[1]);
                sb.Append(dates[2]);
                sb.Append(" ");
                sb.Append(string1);
                sb.Append(string2);
                sb.Append(string3);
                sb.Append(" ");
                sb.Append(dates[0]);
                sb.Append("年");
                sb.Append(dates[1]);
                sb.Append("月");
                sb.Append(dates[2]);
                sb.Append("日 ");
                sb.Append(string1);
                sb.Append("年");
                sb.Append(string2);
                sb.Append("月");
                sb.Append(string3);
                sb.Append("日 ");
            }
            catch (Exception ex)
            { }
            return sb.ToString();
        }

        /// <summary>
        /// 关闭线程
        /// </summary>
        public void StopThread()
        {
            // Only a live search thread is aborted and then joined, so the caller returns after it
            // has ended; the row worker threads are not touched here.
            if (thread.IsAlive)
            {
                thread.Abort();//解决无法写入文件
                thread.Join();
            }
        }

        /// <summary>
        /// searchNowDate is passed through to every addRow call; publishListStr gates the publisher
        /// pair exclusions in both text matches.
        /// </summary>
        long searchNowDate = 0;
        Dictionary<string, object> subjectDic = null;
        string publishListStr = "";
    }

    /// <summary>
    /// 表格行参数
    /// </summary>
    public class RowArg
    {
        //构造
        public RowArg(bool compareflag,
                bool isShowProgress,
             DateTime oldlastUpdatetime,
             DateTime lastUpdatetime)
        {
            // Holds the flags and two timestamps passed to addRowToTable for every row.
            // ThreadAddXptable also locks on this instance, so searches sharing one RowArg build
            // their rows one at a time.
            this.compareflag = compareflag;
            this.isShowProgress = isShowProgress;
            this.oldlastUpdatetime = oldlastUpdatetime;
            this.lastUpdatetime = lastUpdatetime;
        }
        public bool Compareflag
        {
            get
            {
                return compareflag;
            }
            set
            {
                compareflag = value;
            }
        }

        public bool IsShowProgress
        {
            get
            {
                return isShowProgress;
            }
            set
            {
                isShowProgress = value;
            }
        }

        public DateTime OldlastUpdatetime
        {
            get
            {
                return oldlastUpdatetime;
            }
            set
            {
                oldlastUpdatetime = value;
            }
        }

        public DateTime LastUpdatetime
        {
            get
            {
                return lastUpdatetime;
            }
            set
            {
                lastUpdatetime = value;
            }
        }

        private bool compareflag;

        private bool isShowProgress;

        private DateTime oldlastUpdatetime;

        private DateTime lastUpdatetime;
    }
}
