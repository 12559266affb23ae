/*
 * Loads course records from OleDb readers into the shared dictionaries of
 * DownloadGlobalStaticClass.commonDown, chiefly allBBKFileDic keyed by course Id. getAllBBKData,
 * getEbookData and getRecormandData each build new Course objects and replace any entry with the
 * same Id, so whichever runs last wins for a shared Id, while getContentBBKData fills contentDic
 * and editionDic. getRemainBBKData and getLectureBBKData only enrich or derive from courses
 * already in allBBKFileDic, and getRemainBBKData also looks up contentDic and editionDic, so they
 * have effect only after those are loaded. Every loader drops a row whose handling throws, keeps
 * reading, and closes the connection in finally.
 */
using System;
using System.Collections.Generic;
using System.Data.OleDb;
using common;
using MyDownloader.DownService;

namespace MyDownloader.App.UI
{
    /// <summary>
    /// 在应用程序使用前，将EXCEL表中数据加载到内存中
    /// </summary>
    public class GetDataToMemory
    {
        /// <summary>
        /// dateSetArg and isFlag are set only by the two-argument constructor; with the
        /// parameterless one isFlag stays false and dateSetArg is never read.
        /// </summary>
        DateSetArg dateSetArg;
        private bool isFlag;
        private URLDESOperClass _uRLDESOperClass;

        /// <summary>
        /// Fetched from DownloadGlobalStaticClass when the instance is built; every loader reads
        /// and writes the dictionaries it exposes rather than any state of its own.
        /// </summary>
        private CommonDownClass commonDown = DownloadGlobalStaticClass.commonDown;

        public GetDataToMemory()
        {
            
        }

        /// <summary>
        /// With isFlag true, getAllBBKData reads dateSetArg.UpdateTime, so dateSetArg must be
        /// non-null in that case.
        /// </summary>
        public GetDataToMemory(DateSetArg dateSetArg, bool isFlag)
        {
            this.dateSetArg = dateSetArg;
            this.isFlag = isFlag;
        }

        /// <summary>
        /// An empty cell returns an empty string without touching the decryptor; DBNull prints as
        /// an empty string, so a null database value also lands here.
        /// </summary>
        private string DecryptString(string willEncryptString)
        {
            if (!willEncryptString.Equals(""))
            {
                return uRLDESOperClass.DecryptString(willEncryptString);
            }
            return "";
        }

        /// <summary>
        /// The decryptor is created on first use and then reused for every row of every loader run
        /// on this instance.
        /// </summary>
        private URLDESOperClass uRLDESOperClass
        {
            get
            {
                if (_uRLDESOperClass == null)
                {
                    _uRLDESOperClass = new URLDESOperClass();
                }
                return _uRLDESOperClass;
            }
        }

        /// <summary>
        /// 将EXCEL表所有数据取出来
        /// </summary>
        public void getAllBBKData()
        {
            #region
            // The path is excelDirectory with the file name appended directly, so excelDirectory
            // must already end with a path separator.
            String excelDir = commonDown.excelDirectory + "资料BBK.EDBC";
            String sheetName = "资料BBK";
            OleDbData oleDbData;
            // With isFlag set, dateSetArg.UpdateTime is handed to getAllFiles; otherwise an empty
            // string goes in its place.
            if (isFlag)
            {
                oleDbData = new ExcelOper().getAllFiles(excelDir, sheetName, dateSetArg.UpdateTime);
            }
            else
            {
                oleDbData = new ExcelOper().getAllFiles(excelDir, sheetName, "");
            }

            System.Data.Common.DbDataReader oleDbDataReader =  oleDbData.OleDbDataReader;
            try
            {
                // x counts every row read, including rows later dropped by the inner catch.
                int x = 0;
                while (oleDbDataReader.Read())
                {
                    x++;
                    // A failure in one row, for example a school key that teacherDic does not
                    // hold, drops only that row; the outer loop carries on with the next.
                    try
                    {
                        Course course = new Course();
                        course.FileName = oleDbDataReader[0].ToString();
                        course.Id = oleDbDataReader[1].ToString();
                        course.FileSize = oleDbDataReader[2].ToString();

                        string addTime = oleDbDataReader[3].ToString();
                        // Only the first 10 characters of the add time are kept; a non-empty value
                        // shorter than 10 characters makes Substring throw and the whole row is
                        // dropped.
                        if (!addTime.Equals(""))
                        {
                            course.AddTime = addTime.Substring(0, 10);
                        }

                        string teacherNo = oleDbDataReader[4].ToString();
                        // An empty value and "0" both mean no teacher, leaving School and
                        // TeacherName unset. Otherwise schools are tried in the key order of
                        // teacherInfoDic and the first whose teacherDic map holds the number
                        // supplies both fields; if none does, both stay unset.
                        if (!teacherNo.Equals("") && !teacherNo.Equals("0"))
                        {
                            //教师编号
                            foreach (string schoolName in commonDown.teacherInfoDic.Keys)
                            {
                                Dictionary<string, Teacher> dd = commonDown.teacherDic[schoolName];
                                if (dd.ContainsKey(teacherNo))
                                {
                                    //学校名称
                                    course.School = schoolName;
                                    //教师名称
                                    course.TeacherName = dd[teacherNo].Name;
                                    break;
                                }
                            }
                        }

                        //编码
                        string encryptString = DecryptString(oleDbDataReader[5].ToString());
                        // Url holds the decrypted column-5 value, or an empty string when the cell
                        // was empty.
                        course.Url = encryptString;

                        course.OverWrite = oleDbDataReader[6].ToString(); //是否已经被更新过
                        course.Grade = oleDbDataReader[7].ToString(); //年级
                        course.PublishNo = oleDbDataReader[8].ToString(); //电子教材授权使用号
                        course.Subject = oleDbDataReader[9].ToString(); //科目

                        // Remove then Add replaces an existing Course with the same Id, since Add
                        // alone throws on a duplicate key; a later row or a later loader therefore
                        // overwrites an earlier one.
                        if (commonDown.allBBKFileDic.ContainsKey(course.Id))
                        {
                            commonDown.allBBKFileDic.Remove(course.Id);
                            commonDown.allBBKFileDic.Add(course.Id, course);
                        }
                        else
                        {
                            commonDown.allBBKFileDic.Add(course.Id, course);
                        }

                        // Util.setProcessWorkingSet runs every 9999 rows read, e.g. after rows
                        // 9999 and 19998, and once more in finally.
                        if (x % 9999 == 0)
                        {
                            Util.setProcessWorkingSet(); //释放程序内存
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                try
                {
                    if (oleDbData != null)
                    {
                        oleDbData.closeCon();
                    }
                    // Because this is in finally, eventAllFileOver is set whether reading finished
                    // or failed, so it marks the end of the attempt, not its success.
                    if (commonDown.eventAllFileOver != null)
                    {
                        commonDown.eventAllFileOver.Set(); //声明对所有课程资料加载工作完毕
                    }
                    Util.setProcessWorkingSet(); //释放程序内存
                }
                catch (Exception)
                {
                }
            }
            #endregion
        }

        /// <summary>
        /// 获取BOOKSBBK表中的数据
        /// </summary>
        public void getEbookData()
        {
            String excelDir = commonDown.excelDirectory + "资料BOOKSBBK.EDBC";
            String sheetName = "资料BOOKSBBK";
            // Columns 0 to 3 match getAllBBKData, but the encrypted URL sits in column 4 and no
            // teacher, grade, subject or publish number is read.
            OleDbData oleDbData = new ExcelOper().getEbookFiles(excelDir, sheetName);

            System.Data.Common.DbDataReader oleDbDataReader = oleDbData.OleDbDataReader;
            try
            {
                while (oleDbDataReader.Read())
                {
                    try
                    {
                        Course course = new Course();
                        course.FileName = oleDbDataReader[0].ToString();
                        course.Id = oleDbDataReader[1].ToString();
                        course.FileSize = oleDbDataReader[2].ToString();

                        string addTime = oleDbDataReader[3].ToString();
                        //添加日期
                        if (!addTime.Equals(""))
                        {
                            course.AddTime = addTime.Substring(0, 10);
                        }

                        //编码
                        string encryptString = DecryptString(oleDbDataReader[4].ToString());
                        course.Url = encryptString;
                        // Ebook rows share allBBKFileDic with the other loaders; an Id already
                        // present is replaced by this row's Course, dropping the fields only the
                        // earlier loader set.
                        if (commonDown.allBBKFileDic.ContainsKey(course.Id))
                        {
                            commonDown.allBBKFileDic.Remove(course.Id);
                            commonDown.allBBKFileDic.Add(course.Id, course);
                        }
                        else
                        {
                            commonDown.allBBKFileDic.Add(course.Id, course);
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                try
                {
                    if (oleDbData != null)
                    {
                        oleDbData.closeCon();
                    }
                    Util.setProcessWorkingSet(); //释放程序内存
                }
                catch (Exception)
                {
                }
            }
        }

        public void getRecormandData()
        {
            // The flag is set before the file is opened, so it stays true even if loading fails.
            Util.isLoadRecormand = true;
            String excelDir = commonDown.excelDirectory + "资料课程BBK.EDBC";
            String sheetName = "资料课程BBK";
            OleDbData oleDbData = new ExcelOper().getRecormandFiles(excelDir, sheetName);

            System.Data.Common.DbDataReader oleDbDataReader = oleDbData.OleDbDataReader;
            try
            {
                while (oleDbDataReader.Read())
                {
                    try
                    {
                        Course course = new Course();
                        course.FileName = oleDbDataReader[0].ToString();
                        course.Id = oleDbDataReader[1].ToString();
                        course.FileSize = oleDbDataReader[2].ToString();

                        string addTime = oleDbDataReader[3].ToString();
                        // As in getAllBBKData, a non-empty date shorter than 10 characters throws
                        // and the row is dropped.
                        if (!addTime.Equals(""))//添加日期
                        {
                            course.AddTime = addTime.Substring(0, 10);
                        }

                        //编号
                        string teacherNo = oleDbDataReader[4].ToString();
                        if (!teacherNo.Equals("") && !teacherNo.Equals("0"))
                        {
                            //教师编号
                            foreach (string schoolName in commonDown.teacherInfoDic.Keys)
                            {
                                Dictionary<string, Teacher> dd = commonDown.teacherDic[schoolName];
                                if (dd.ContainsKey(teacherNo))
                                {
                                    //学校名称
                                    course.School = schoolName;
                                    //教师名称
                                    course.TeacherName = dd[teacherNo].Name;
                                    break;
                                }
                            }
                        }

                        //编码
                        string encryptString = DecryptString(oleDbDataReader[5].ToString());
                        course.Url = encryptString;

                        // Column 7 is not read; grade comes from column 6 and subject from column
                        // 8, whereas getAllBBKData reads them from columns 7 and 9, and OverWrite
                        // and PublishNo are left unset here.
                        course.Grade = oleDbDataReader[6].ToString();
                        course.Subject = oleDbDataReader[8].ToString();
                        if (commonDown.allBBKFileDic.ContainsKey(course.Id))
                        {
                            commonDown.allBBKFileDic.Remove(course.Id);
                            commonDown.allBBKFileDic.Add(course.Id, course);
                        }
                        else
                        {
                            commonDown.allBBKFileDic.Add(course.Id, course);
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                try
                {
                    if (oleDbData != null)
                    {
                        oleDbData.closeCon();
                    }
                    Util.setProcessWorkingSet(); //释放程序内存
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// 获取BBK表内剩余数据
        /// </summary>
        public void getRemainBBKData(string xinghao)
        {
            string excelDir = commonDown.excelDirectory + "资料BBK.EDBC";
            String sheetName = "资料BBK";
            // getOtherFiles receives xinghao, and the same value decides below which column layout
            // the rows are read with.
            OleDbData oleDbData = new ExcelOper().getOtherFiles(excelDir, sheetName, xinghao);

            System.Data.Common.DbDataReader oleDbDataReader = oleDbData.OleDbDataReader;
            try
            {
                // This is a substring test on the fixed text, so a full name such as 视频学习机H2, a
                // fragment such as H2, or an empty string all take this branch.
                if ("视频学习机H1,视频学习机H2,视频学习机H3".Contains(xinghao))
                {
                    #region 加载相应对象
                    while (oleDbDataReader.Read())
                    {
                        try
                        {
                            string id = oleDbDataReader[0].ToString();
                            // Rows whose Id was not loaded earlier are skipped; this method only
                            // fills fields on existing courses and never adds any.
                            if (commonDown.allBBKFileDic.ContainsKey(id))
                            {
                                commonDown.allBBKFileDic[id].InnerFileName = oleDbDataReader[1].ToString();
                                string contextKey = oleDbDataReader[2].ToString();
                               
                                // A key missing from contentDic leaves Content as it was, so
                                // getContentBBKData("CONTENT") must have run first for Content to
                                // be filled.
                                if (commonDown.contentDic.ContainsKey(contextKey))
                                {
                                    commonDown.allBBKFileDic[id].Content = commonDown.contentDic[contextKey];
                                }
                            }
                        }
                        catch (Exception)
                        {
                        }
                    }
                    #endregion
                }
                else
                {
                    #region 加载相应对象
                    while (oleDbDataReader.Read())
                    {
                        try
                        {
                            string id = oleDbDataReader[0].ToString();
                            if (commonDown.allBBKFileDic.ContainsKey(id))
                            {
                                // In this layout column 2 is the ISBN and columns 3 and 4 hold the
                                // edition and content keys, one column further right than in the
                                // branch above.
                                commonDown.allBBKFileDic[id].InnerFileName = oleDbDataReader[1].ToString();
                                
                                commonDown.allBBKFileDic[id].ISBN = oleDbDataReader[2].ToString();//专属文件名
                                
                                //版本
                                string editionKey = oleDbDataReader[3].ToString();
                                // Edition is filled only when editionDic, loaded by
                                // getContentBBKData("EDITION"), already has the key; otherwise it
                                // keeps its earlier value.
                                if (commonDown.editionDic.ContainsKey(editionKey))
                                {
                                    commonDown.allBBKFileDic[id].Edition = commonDown.editionDic[editionKey];
                                }
                                
                                //科目
                                string contextKey = oleDbDataReader[4].ToString();                                
                                if (commonDown.contentDic.ContainsKey(contextKey))
                                {
                                    commonDown.allBBKFileDic[id].Content = commonDown.contentDic[contextKey];
                                }
                            }
                        }
                        catch (Exception)
                        {
                        }
                    }
                    #endregion
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                try
                {
                    if (oleDbData != null)
                    {
                        oleDbData.closeCon();
                    }
                    Util.setProcessWorkingSet(); //释放程序内存
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// 讲义下载链接地址
        /// </summary>
        public void getLectureBBKData()
        {
            // Reads the LectureUrl sheet of the same file and, for each known course with a
            // non-empty decrypted URL, adds a separate handout course derived from it.
            String excelDir = commonDown.excelDirectory + "资料BBK.EDBC";
            String sheetName = "LectureUrl";
            OleDbData oleDbData = new ExcelOper().getLectureUrl(excelDir, sheetName);
            System.Data.Common.DbDataReader oleDbDataReader = oleDbData.OleDbDataReader;
            try
            {
                while (oleDbDataReader.Read())
                {
                    try
                    {
                        string id = oleDbDataReader[0].ToString();
                        if (commonDown.allBBKFileDic.ContainsKey(id))
                        {
                            string encryptString = DecryptString(oleDbDataReader[1].ToString());
                            // An empty decrypted URL adds nothing for that row.
                            if (!encryptString.Equals(""))
                            {
                                Course course = new Course();
                                // Appending ".0" keeps the handout from colliding with its base
                                // course, e.g. base Id 123 gives 123.0; running the loader again
                                // replaces the earlier handout under that key.
                                course.Id = id + ".0";
                                course.Url = encryptString;
                                // The prefix and the .ZYB ending are added so the suffix tests
                                // below can match on the end of the base name.
                                course.FileName = "(讲义)" + commonDown.allBBKFileDic[id].FileName + ".ZYB";

                                string courseFileName = course.FileName;
                                string courseUrl = encryptString;
                                // The numbered (A) cases are tested before the plain (A) case
                                // because a name ending in 1(A).ZYB also ends in (A).ZYB. Example:
                                // base name X1 gives (讲义)X1.ZYB; Remove at Length-5 with count 1
                                // drops the 1, giving (讲义)X.ZYB, and in the URL 1zyb becomes zyb
                                // and " .rar" becomes ".rar".
                                if (courseFileName.EndsWith("1.ZYB"))
                                {
                                    course.FileName = courseFileName.Remove(courseFileName.Length - 5, 1);
                                    course.Url = courseUrl.Replace("1zyb","zyb").Replace(" .rar",".rar");
                                }
                                else if (courseFileName.EndsWith("1(A).ZYB"))
                                {
                                    // Length-8 with count 4 removes the digit and (A), e.g.
                                    // (讲义)X1(A).ZYB becomes (讲义)X.ZYB; the URL loses " 1(A)" first
                                    // and then any remaining 1(A).
                                    course.FileName = courseFileName.Remove(courseFileName.Length - 8, 4);
                                    courseUrl = courseUrl.Replace(" 1(A)", "");
                                    course.Url = courseUrl.Replace("1(A)","");
                                }
                                else if (courseFileName.EndsWith("2(A).ZYB"))
                                {
                                    course.FileName = courseFileName.Remove(courseFileName.Length - 8, 4);
                                    courseUrl = courseUrl.Replace(" 2(A)", "");
                                    course.Url = courseUrl.Replace("2(A)", "");
                                }
                                else if (courseFileName.EndsWith("3(A).ZYB"))
                                {
                                    course.FileName = courseFileName.Remove(courseFileName.Length - 8, 4);
                                    courseUrl = courseUrl.Replace(" 3(A)", "");
                                    course.Url = courseUrl.Replace("3(A)", "");
                                }
                                else if (courseFileName.EndsWith("(A).ZYB"))
                                {
                                    // Length-7 with count 3 removes only (A), e.g. (讲义)X(A).ZYB
                                    // becomes (讲义)X.ZYB; the URL gets the same 1zyb and " .rar"
                                    // rewrites as the 1.ZYB case and loses (A).
                                    course.FileName = courseFileName.Remove(courseFileName.Length - 7, 3);
                                    course.Url = courseUrl.Replace("1zyb", "zyb").Replace(" .rar", ".rar").Replace("(A)","");
                                }
                                // The test uses courseFileName, the untrimmed name, so base names
                                // ending in 2, 3, 4, (B), (C) or (D) produce no handout and
                                // continue moves to the next reader row; 2(A) and 3(A) names do
                                // not end in 2.ZYB or 3.ZYB and are kept.
                                if (courseFileName.EndsWith("2.ZYB") || courseFileName.EndsWith("3.ZYB") || courseFileName.EndsWith("4.ZYB") || courseFileName.EndsWith("(B).ZYB") || courseFileName.EndsWith("(C).ZYB") || courseFileName.EndsWith("(D).ZYB"))
                                {
                                    continue;
                                }
                                else
                                {
                                    // Kept handouts lose the .ZYB ending, e.g. (讲义)X.ZYB becomes
                                    // (讲义)X.
                                    course.FileName = course.FileName.Replace(".ZYB", "");
                                }
                                
                                // Size and extension are fixed values; the remaining fields are
                                // copied from the base course as it stands now, so Content appears
                                // here only if getRemainBBKData filled it beforehand.
                                course.FileSize = "20K";
                                course.ExtName = "rar";
                                course.Grade = commonDown.allBBKFileDic[id].Grade;
                                course.AddTime = commonDown.allBBKFileDic[id].AddTime;
                                course.School = commonDown.allBBKFileDic[id].School;
                                course.TeacherName = commonDown.allBBKFileDic[id].TeacherName;
                                course.Content = commonDown.allBBKFileDic[id].Content;
                                course.OverWrite = commonDown.allBBKFileDic[id].OverWrite;
                                course.Subject = commonDown.allBBKFileDic[id].Subject;
                                course.PublishNo = commonDown.allBBKFileDic[id].PublishNo;
                                // The handout goes into the same dictionary its base course was
                                // read from; Remove then Add replaces a handout from an earlier
                                // run.
                                if (commonDown.allBBKFileDic.ContainsKey(course.Id))
                                {
                                    commonDown.allBBKFileDic.Remove(course.Id);
                                    commonDown.allBBKFileDic.Add(course.Id, course);
                                }
                                else
                                {
                                    commonDown.allBBKFileDic.Add(course.Id, course);
                                }
                            }
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                if (oleDbData != null)
                {
                    oleDbData.closeCon();
                }                
                Util.setProcessWorkingSet(); //释放程序内存
            }
        }

        /// <summary>
        /// 获取版本、专属文件、科目、资料内容相应的key值与value
        /// </summary>
        public void getContentBBKData(string sheetName)
        {
            // Reads the named sheet of APPENDBBK.EDBC; only CONTENT and EDITION are handled, and
            // any other name opens and closes the file without storing anything.
            String excelDir = commonDown.excelDirectory + "APPENDBBK.EDBC";
            String sheet = sheetName;
            OleDbData oleDbData = new ExcelOper().getContent(excelDir, sheet);
            System.Data.Common.DbDataReader dr = oleDbData.OleDbDataReader;
            try
            {
                if (sheetName.Equals("CONTENT"))
                {
                    #region 科目
                    while (dr.Read())
                    {
                        try
                        {
                            string pk_contentkey = dr[0].ToString();
                            string s_contenttext = dr[1].ToString();
                            // Here the first row for a key wins and later duplicates are ignored,
                            // the opposite of allBBKFileDic where later rows replace earlier ones.
                            if (!commonDown.contentDic.ContainsKey(pk_contentkey))
                            {
                                CourseContent courseContent = new CourseContent();
                                courseContent.ContentText = s_contenttext;
                                commonDown.contentDic.Add(pk_contentkey, courseContent);
                            }
                        }
                        catch (Exception)
                        {
                        }
                    }
                    #endregion
                }
                else if (sheetName.Equals("EDITION"))
                {
                    #region 版本
                    while (dr.Read())
                    {
                        try
                        {
                            string pk_eidtionkey = dr[0].ToString();
                            string s_edtiontext = dr[1].ToString();
                            if (!commonDown.editionDic.ContainsKey(pk_eidtionkey))
                            {
                                // Edition text is wrapped in a CourseContent too, which is the
                                // value type getRemainBBKData assigns to Course.Edition.
                                CourseContent courseContent = new CourseContent();
                                courseContent.ContentText = s_edtiontext;
                                commonDown.editionDic.Add(pk_eidtionkey, courseContent);
                            }
                        }
                        catch (Exception)
                        {
                        }
                    }
                    #endregion
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                try
                {
                    if (oleDbData != null)
                    {
                        oleDbData.closeCon();
                    }
                    Util.setProcessWorkingSet(); //释放程序内存
                }
                catch (Exception)
                {
                }
            }
        }
        
    }
}
