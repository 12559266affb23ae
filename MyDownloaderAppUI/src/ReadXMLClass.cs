/*
 * Reads several XML files into the app's models; each method loads its own file, walks the
 * children of one fixed root element and picks fields by child position, not by element name.
 * Machine-type lookups translate between a name, a code and an address column; the stats lookup
 * returns two values for a code; the software file becomes a MyTreeNode tree whose nodes hold
 * SmartDownModel items with decrypted URLs; the video file becomes a flat list; the teacher file
 * becomes dictionaries keyed by school. Exceptions are swallowed throughout, so a missing file or
 * malformed record yields an empty or partial result instead of an error.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using System.Xml;
using System.IO;
using System.Web;
using common;
using MyDownloader.Core;

using System.Net.NetworkInformation;
using System.Net; using System.Net.Security;


namespace MyDownloader.App.UI
{
    public class ReadXMLClass
    {
        /// <summary>
        /// One shared instance serves every DecryptString call made while reading URL columns.
        /// </summary>
        URLDESOperClass uRLDESOperClass = new URLDESOperClass();
        #region 解密字符串
        /// <summary>
        /// Decrypts the URL columns of the software and video files; the result is used directly as
        /// Course.Url.
        /// </summary>
        private string DecryptString(String willEncryptString)
        {
            return uRLDESOperClass.DecryptString(willEncryptString);
        }
        #endregion

        #region 读取机器类型XML，并获取对应的地址最近更新时间。
        /// <summary>
        /// 读取机器类型IO，并获取对应的地址最近更新时间。
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns>结果<对应的地址,机器类型名></returns>
        public Dictionary<String, String> LoadMachineTypeXML(String fileName)
        {
            //返回的结果
            Dictionary<String, String> machineTypeDictionary = new Dictionary<string, string>();
            // Maps the address column (child 3) to the type name column (child 1) for each
            // MachineTypes record. When an address repeats, Add throws and the inner catch skips
            // that record, so the first one wins; a record with fewer than four children is
            // skipped the same way. A missing file or absent root leaves the map empty.
            try
            {
                XmlDocument xmlDoc = new XmlDocument();
                // String literals are interned, so every lock on this literal in the process
                // shares one monitor and these file loads run one at a time.
                lock ("lockfile")
                    xmlDoc.Load(fileName);
                XmlNodeList nodes = xmlDoc.SelectSingleNode("MachineTypes").ChildNodes;
                try
                {
                    for (int i = 0; i < nodes.Count; i++)
                    {
                        try
                        {
                            machineTypeDictionary.Add(nodes[i].ChildNodes[3].InnerText.ToString(),//对应地址ChildNodes[3]
                            nodes[i].ChildNodes[1].InnerText.ToString());//机器类型ChildNodes[1]
                        }
                        catch (Exception)
                        {

                        }
                    }
                }
                catch (Exception)
                {
                }
            }
            catch (Exception)
            {
            }
            return machineTypeDictionary;
        }
        #endregion

        #region 通过机器类型名称找到对应的编码
        /// <summary>
        ///  通过机器类型名称找到对应的机器类型的编码
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="machineTypeName">机器类型名称</param>
        /// <returns></returns>
        public string GetMachineCodeFromMachineName(String fileName, string machineTypeName)
        {
            // Stays empty when no record matches or reading fails;
            // GetUpdateLastTimeFromMachineName passes it on unchanged as a stats code.
            String machineTypeCode = "";
            try
            {
                XmlDocument xmlDoc = new XmlDocument();
                lock ("lockfile")
                    xmlDoc.Load(fileName);
                XmlNodeList nodes = xmlDoc.SelectSingleNode("MachineTypes").ChildNodes;
                try
                {
                    for (int i = 0; i < nodes.Count; i++)
                    {
                        String tableNameStr = nodes[i].ChildNodes[3].InnerText.ToString();
                        // The address is converted before comparing, so the caller's name must be
                        // in that converted form; GetMachineIdFromMachineName compares the raw
                        // text instead.
                        tableNameStr = Util.FromStringToTableNameString(tableNameStr);
                        if (tableNameStr.Equals(machineTypeName))
                        {
                            machineTypeCode = nodes[i].ChildNodes[2].InnerText.ToString();//机器类型编码ChildNodes[2]
                            break;
                        }
                    }
                }
                catch (Exception)
                {
                }
            }
            catch (Exception)
            {
            }
            return machineTypeCode;
        }
        #endregion
        #region 通过MachineID找到对应的机器类型的编码
        /// <summary>
        /// 通过MachineID找到对应的机器类型的编码
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="machineTypeId">机器类型名称</param>
        /// <returns></returns>
        public string GetMachineTypeNameFromMachineId(String fileName, string machineTypeId)
        {
            // Reverse lookup: the code column (child 2) is matched exactly and the address column
            // (child 3) is returned, so this variable ends up holding address text; it is empty
            // when nothing matches.
            String machineTypeCode = "";
            try
            {
                XmlDocument xmlDoc = new XmlDocument();
                lock ("lockfile")
                    xmlDoc.Load(fileName);
                XmlNodeList nodes = xmlDoc.SelectSingleNode("MachineTypes").ChildNodes;
                try
                {
                    for (int i = 0; i < nodes.Count; i++)
                    {
                        String machineType_Id = nodes[i].ChildNodes[2].InnerText.ToString();//机器类型编码ChildNodes[2]
                        if (machineType_Id.Equals(machineTypeId))
                        {
                            machineTypeCode = nodes[i].ChildNodes[3].InnerText.ToString();//对应地址ChildNodes[3]
                            break;
                        }
                    }
                }
                catch (Exception)
                {
                }
            }
            catch (Exception)
            {
            }
            return machineTypeCode;
        }
        #endregion
        #region 通过机器类型名称找到对应的机器类型的ID
        /// <summary>
        /// 通过机器类型名称找到对应的机器类型的ID
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="machineTypeName">机器类型名称</param>
        /// <returns></returns>
        public string GetMachineIdFromMachineName(String fileName, string machineTypeName)
        {
            String machineTypeCode = "";
            try
            {
                XmlDocument xmlDoc = new XmlDocument();
                lock ("lockfile")
                    xmlDoc.Load(fileName);
                XmlNodeList nodes = xmlDoc.SelectSingleNode("MachineTypes").ChildNodes;
                try
                {
                    for (int i = 0; i < nodes.Count; i++)
                    {
                        String tableNameStr = nodes[i].ChildNodes[3].InnerText.ToString();//对应地址ChildNodes[3]
                        // Raw address text is compared with the name, without the conversion
                        // GetMachineCodeFromMachineName applies, and the first match's code column
                        // is returned.
                        if (tableNameStr.Equals(machineTypeName))
                        {
                            machineTypeCode = nodes[i].ChildNodes[2].InnerText.ToString();//机器类型编码ChildNodes[2]
                            break;
                        }
                    }
                }
                catch (Exception)
                {
                }
            }
            catch (Exception)
            {
            }
            return machineTypeCode;
        }
        #endregion

        //统计XML文件
        public String[] LoadStatsDateTimeByCodeList(String fileName, string machineTypeCode)
        {
            // Both slots stay null when no Stats record has the code in child 0 or the file cannot
            // be read; on a match, slots 0 and 1 take children 1 and 2 of that record.
            String[] DateTimeArray = new String[2];
            try
            {
                XmlDocument xmlDoc = new XmlDocument();
                lock ("lockfile")
                    xmlDoc.Load(fileName);
                XmlNodeList nodes = xmlDoc.SelectSingleNode("Stats").ChildNodes;
                try
                {
                    for (int i = 0; i < nodes.Count; i++)
                    {
                        String code = nodes[i].ChildNodes[0].InnerText.ToString();
                        // Exact, case-sensitive comparison; the first matching record ends the
                        // scan.
                        if (machineTypeCode.Equals(code))
                        {
                            DateTimeArray[0] = nodes[i].ChildNodes[1].InnerText.ToString();
                            DateTimeArray[1] = nodes[i].ChildNodes[2].InnerText.ToString();
                            break;
                        }
                    }
                }
                catch (Exception ex)
                {
                    ex.ToString();
                }
            }
            catch (Exception ex)
            {
                ex.ToString();
            }
            return DateTimeArray;
        }

        //统计XML文件
        public String[] GetUpdateLastTimeFromMachineName(String statfileName, string machineTypeFileName, string machineTypeName)
        {
            String[] DateTimeArray = new String[2];
            // An unmatched name yields an empty code, which then matches only a Stats record whose
            // first child is empty; otherwise both array slots come back null.
            String machineTypeCode = GetMachineCodeFromMachineName(machineTypeFileName, machineTypeName);
            DateTimeArray = LoadStatsDateTimeByCodeList(statfileName, machineTypeCode);
            return DateTimeArray;
        }

        #region 读取系统或软件XML文件
        /// <summary>
        /// 读取系统或软件XML文件
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public MyTreeNode LoadSoftToolsList(String fileName)
        {
            // The root carries a fixed display name and, through SmartDownDic, the dictionary that
            // setSmartDownList consults for ids while the tree is built.
            MyTreeNode myRootNode = new MyTreeNode();
            myRootNode.NodeName = "机器系统或软件";
            try
            {
                XmlDocument xmlDoc = new XmlDocument();
                lock ("lockfile")
                    xmlDoc.Load(fileName);
                XmlNodeList nodes = xmlDoc.SelectSingleNode("SoftToolss").ChildNodes;
                try
                {
                    for (int i = 0; i < nodes.Count; i++)
                    {
                        // Each record starts at column 1 from the root; addToParentNode walks
                        // columns 1 to 5 downward, finding or creating one child per level.
                        addToParentNode(nodes[i], 1, myRootNode, myRootNode);
                    }
                }
                catch (Exception ex)
                {
                    ex.ToString();
                }
            }
            catch (Exception ex)
            {
                ex.ToString();
            }

            return myRootNode;
        }


        /// <summary>
        /// 循环递归存储相关关系
        /// </summary>
        /// <param name="xmlNode"></param>
        /// <param name="columnindex"></param>
        /// <param name="subNodeList"></param>
        /// <param name="parentNode"></param>
        public void addToParentNode(System.Xml.XmlNode xmlNode, int columnIndex, MyTreeNode myNode, MyTreeNode myRootNode)
        {
            // Any failure, such as a record with too few children, is swallowed, so that record is
            // left out or stops at the level already reached.
            try
            {
                // Column text goes through Util.ToDBC before use. An empty column ends the descent
                // and attaches the record to the current node: with columns 1 and 2 filled and 3
                // empty, the item lands on the level-2 node.
                string text = Util.ToDBC(xmlNode.ChildNodes[columnIndex].InnerText.ToString());
                if (text.Equals(""))
                {
                    setSmartDownList(xmlNode, myNode, myRootNode);
                    return;
                }
                MyTreeNode curNode = null;
                foreach (MyTreeNode subNode in myNode.SubNodeList)
                {
                    // Only a child whose Name equals the parent's Name, a semicolon and this text
                    // is reused; otherwise a new child is created.
                    if (subNode.Name.Equals(myNode.Name + ";" + text))
                    {
                        curNode = subNode;
                        break;
                    }
                }
                if (curNode == null)
                {
                    curNode = this.insertIntoParentNode(text, myNode);
                }
                // At the last level the item is attached to the node just found or created.
                if (columnIndex == 5)
                {
                    setSmartDownList(xmlNode, curNode, myRootNode);
                }
                int nextColumnIndex = columnIndex + 1;
                // Column 5 is the last level, so recursion stops there: for a record with all five
                // columns filled, calls run for columns 1 to 5, finding or creating five nested
                // nodes, and the item lands on the fifth.
                if (nextColumnIndex >= 6 || myNode == null)
                {
                    return;
                }
                addToParentNode(xmlNode, nextColumnIndex, curNode, myRootNode);
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Adds a child under myNode with the trimmed text as NodeName and a back link to the
        /// parent; no duplicate check is made here, since addToParentNode searches first.
        /// </summary>
        public MyTreeNode insertIntoParentNode(String text, MyTreeNode myNode)
        {
            MyTreeNode curNode = null;
            text = text.Trim();
            curNode = new MyTreeNode();
            myNode.SubNodeList.Add(curNode);
            curNode.NodeName = text;
            curNode.ParentNode = myNode;
            return curNode;
        }

        public void setSmartDownList(XmlNode xmlNode, MyTreeNode myNode, MyTreeNode myRootNode)
        {
            XmlNodeList nodeList = xmlNode.ChildNodes;

            Dictionary<String, SmartDownModel> SmartDownModelDic = myRootNode.SmartDownDic;
            try
            {
                // Child 8 is the record id; a record whose id is already a key of the root's
                // SmartDownDic is ignored.
                String id = nodeList[8].InnerText.ToString();
                if (SmartDownModelDic.ContainsKey(id))
                {
                    return;
                }
                // Child 19 holds the encrypted URL; an empty decryption makes getSmartdownByRow
                // return null and the record is dropped. An exception inside getSmartdownByRow,
                // such as an unparseable date, is caught below and drops the record too.
                String decryptURL = DecryptString(nodeList[19].InnerText.ToString());
                SmartDownModel curSmartModel = getSmartdownByRow(nodeList, decryptURL);
                if (curSmartModel == null)
                {
                    return;
                }
                myNode.addSmartDownToDic(curSmartModel);
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Maps one software record to a SmartDownModel by fixed child positions: children 0 to 4
        /// become Node1 to Node5 and later positions fill the Course. Returns null only for an
        /// empty decrypted URL; an index past the record's children throws to the caller.
        /// </summary>
        public SmartDownModel getSmartdownByRow(XmlNodeList XmlNodeList, String decryptURL)
        {
            if (decryptURL.Equals(""))
            {
                return null;
            }
            SmartDownModel curSmartModel = new SmartDownModel();
            Course curCourse = new Course();
            curSmartModel.Node1 = XmlNodeList[0].InnerText.ToString();
            curSmartModel.Node2 = XmlNodeList[1].InnerText.ToString();
            curSmartModel.Node3 = XmlNodeList[2].InnerText.ToString();
            curSmartModel.Node4 = XmlNodeList[3].InnerText.ToString();
            curSmartModel.Node5 = XmlNodeList[4].InnerText.ToString();
            // Joins all five node columns with backslashes and a trailing one, e.g. A, B, C, D, E
            // gives A\B\C\D\E\, even when some are empty; it is used only when child 6 is empty.
            String DefaultSaveFolder = curSmartModel.Node1 + "\\" + curSmartModel.Node2 + "\\" + curSmartModel.Node3
                + "\\" + curSmartModel.Node4 + "\\" + curSmartModel.Node5 + "\\";
            String machinePath = XmlNodeList[6].InnerText.ToString();
            curSmartModel.MachinePath = machinePath.Equals("") ? DefaultSaveFolder : machinePath;
            curCourse.FileName = XmlNodeList[7].InnerText.ToString();
            curCourse.Id = XmlNodeList[8].InnerText.ToString();
            curCourse.FileSize = XmlNodeList[9].InnerText.ToString();
            // DateTime.Parse uses the current culture and throws on text it cannot read; the
            // stored value is reformatted as year-month-day with dashes, dropping any time part.
            curCourse.AddTime = DateTime.Parse(XmlNodeList[10].InnerText.ToString()).ToString("yyyy-MM-dd");
            try
            {
                if (decryptURL.Contains("."))
                {
                    // The extension is the text after the last dot of the decrypted URL, e.g. a
                    // URL ending in lesson.mp4 gives mp4; with no dot, ExtName is left unset.
                    curCourse.ExtName = decryptURL.Substring(decryptURL.LastIndexOf(".") + 1, decryptURL.Length - (decryptURL.LastIndexOf(".") + 1));
                }
            }
            catch (Exception ex)
            {
            }

            curCourse.School = XmlNodeList[12].InnerText.ToString();
            curCourse.TeacherName = XmlNodeList[13].InnerText.ToString();
            curCourse.ISBN = XmlNodeList[15].InnerText.ToString();
            curCourse.Edition = new CourseContent();
            curCourse.Edition.ContentText = XmlNodeList[16].InnerText.ToString();
            curCourse.Content.ContentText = XmlNodeList[18].InnerText.ToString();
            curCourse.Url = decryptURL;
            curCourse.OverWrite = XmlNodeList[20].InnerText.ToString();
            curCourse.Grade = XmlNodeList[22].InnerText.ToString();
            curCourse.SN = XmlNodeList[23].InnerText.ToString();
            curCourse.MD5Value = XmlNodeList[29].InnerText.ToString();
            curSmartModel.Course = curCourse;
            return curSmartModel;
        }

        #endregion




        #region 读取视频播放XML文件
        /// <summary>
        /// 读取XML文件
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public List<SmartDownModel> LoadVideoMachineDatasList(String fileName)
        {
            // Builds one SmartDownModel per child of the root, using column positions that differ
            // from getSmartdownByRow: URL is child 20, file name child 8, id child 9, and so on.
            // Each record has its own try, so one malformed record is skipped without stopping the
            // rest.
            List<SmartDownModel> SmartDownModelList = new List<SmartDownModel>();
            try
            {
                XmlDocument xmlDoc = new XmlDocument();
                lock ("lockfile")
                    xmlDoc.Load(fileName);
                XmlNodeList nodes = xmlDoc.SelectSingleNode("视频播放s").ChildNodes;
                try
                {
                    for (int i = 0; i < nodes.Count; i++)
                    {
                        try
                        {
                            // The decrypted URL is taken as it is; unlike getSmartdownByRow, an
                            // empty result does not drop the record.
                            String decryptURL = DecryptString(nodes[i].ChildNodes[20].InnerText.ToString());

                            SmartDownModel curSmartModel = new SmartDownModel();
                            Course curCourse = new Course();
                            curSmartModel.Node1 = nodes[i].ChildNodes[0].InnerText.ToString();
                            curSmartModel.Node2 = nodes[i].ChildNodes[1].InnerText.ToString();
                            curSmartModel.Node3 = nodes[i].ChildNodes[2].InnerText.ToString();
                            curSmartModel.Node4 = nodes[i].ChildNodes[3].InnerText.ToString();
                            curSmartModel.Node5 = nodes[i].ChildNodes[4].InnerText.ToString();
                            String DefaultSaveFolder = "";
                            // Uses children 1 to 4, not Node1, and stops at the first empty one:
                            // B, C, empty, D gives B\C\. It applies only when child 6 is empty.
                            for (int j = 1; j < 5; j++)
                            {
                                if (nodes[i].ChildNodes[j].InnerText.ToString().Equals(""))
                                {
                                    break;
                                }
                                DefaultSaveFolder += nodes[i].ChildNodes[j].InnerText.ToString() + "\\";
                            }
                            String machinePath = nodes[i].ChildNodes[6].InnerText.ToString();
                            curSmartModel.MachinePath = machinePath.Equals("") ? DefaultSaveFolder : nodes[i].ChildNodes[6].InnerText.ToString();
                            curCourse.FileName = nodes[i].ChildNodes[8].InnerText.ToString();
                            curCourse.Id = nodes[i].ChildNodes[9].InnerText.ToString();
                            curCourse.FileSize = nodes[i].ChildNodes[10].InnerText.ToString();
                            // Add time and extension are copied as text here, with no date parsing
                            // and no derivation from the URL.
                            curCourse.AddTime = nodes[i].ChildNodes[11].InnerText.ToString();
                            curCourse.ExtName = nodes[i].ChildNodes[12].InnerText.ToString();

                            curCourse.School = nodes[i].ChildNodes[13].InnerText.ToString();

                            curCourse.TeacherName = nodes[i].ChildNodes[14].InnerText.ToString();
                            curCourse.ISBN = nodes[i].ChildNodes[16].InnerText.ToString();
                            curCourse.Edition = new CourseContent();
                            curCourse.Edition.ContentText = nodes[i].ChildNodes[17].InnerText.ToString();

                            curCourse.Content = new CourseContent();
                            curCourse.Content.ContentText = nodes[i].ChildNodes[19].InnerText.ToString();

                            curCourse.Url = decryptURL;
                            curCourse.OverWrite = nodes[i].ChildNodes[21].InnerText.ToString();
                            curCourse.Grade = nodes[i].ChildNodes[22].InnerText.ToString();
                            curCourse.SN = nodes[i].ChildNodes[23].InnerText.ToString();
                            curCourse.MD5Value = nodes[i].ChildNodes[29].InnerText.ToString();

                            // Every record loaded by this method gets Isplay set to "1".
                            curCourse.Isplay = "1";

                            curSmartModel.Course = curCourse;
                            SmartDownModelList.Add(curSmartModel);
                        }
                        catch (Exception ex)
                        {
                        }
                    }
                }
                catch (Exception ex)
                {
                    ex.ToString();
                }
            }
            catch (Exception ex)
            {
                ex.ToString();
            }

            return SmartDownModelList;
        }

        #endregion
        //读取教师xml文件，如果没有就返回空
        /// <summary>
        /// 读取教师xml文件，如果没有就返回空
        /// </summary> 
        /// <param name="fileName"></param>
        /// <returns></returns>
        public Dictionary<String, Dictionary<String, Teacher>> LoadTeacherDescribesList(String fileName)
        {
            // Keys the result first by trimmed school (child 2), then by trimmed teacher name
            // (child 1). A missing file returns the empty map before any load; a later record with
            // the same school and name is skipped, so the first one's details are kept.
            Dictionary<String, Dictionary<String, Teacher>> nameTeacherDic = new Dictionary<string, Dictionary<string, Teacher>>();
            try
            {
                XmlDocument xmlDoc = new XmlDocument();
                if (!File.Exists(fileName))
                {
                    return nameTeacherDic;
                }
                lock ("lockfile")
                    xmlDoc.Load(fileName);
                XmlNodeList xmlNodes = xmlDoc.SelectSingleNode("TeacherDescribes").ChildNodes;
                try
                {
                    for (int i = 0; i < xmlNodes.Count; i++)
                    {
                        try
                        {
                            String school = xmlNodes[i].ChildNodes[2].InnerText.ToString().Trim();

                            if (!nameTeacherDic.ContainsKey(school))
                            {
                                nameTeacherDic.Add(school, new Dictionary<string, Teacher>());
                            }
                            Dictionary<String, Teacher> curSchoolDic = nameTeacherDic[school];


                            String teacherName = xmlNodes[i].ChildNodes[1].InnerText.ToString().Trim();


                            if (curSchoolDic.ContainsKey(teacherName))
                            {
                                continue;
                            }
                            curSchoolDic.Add(teacherName, new Teacher());
                            Teacher curTeacher = curSchoolDic[teacherName];
                            curTeacher.Name = teacherName;
                            curTeacher.School = school;


                            curTeacher.TeacherId = xmlNodes[i].ChildNodes[0].InnerText.ToString().Trim();
                            // Spaces are removed and two passes collapse doubled line breaks: four
                            // CRLFs become one, but six become two, because each pass replaces
                            // non-overlapping pairs. processTeacherData instead loops until none
                            // remain.
                            curTeacher.BaseIntro = xmlNodes[i].ChildNodes[3].InnerText.ToString().Trim().Replace(" ", "").Replace("\r\n\r\n", "\r\n").Replace("\r\n\r\n", "\r\n");
                            // Child 4 holds the description that processTeacherData splits into
                            // three sections; spaces are removed before the split.
                            processTeacherData(curTeacher, xmlNodes[i].ChildNodes[4].InnerText.ToString().Trim().Replace(" ", ""));
                            curTeacher.PhotoPath = xmlNodes[i].ChildNodes[5].InnerText.ToString().Trim();
                            curTeacher.Grade = xmlNodes[i].ChildNodes[7].InnerText.ToString().Trim();
                            curTeacher.Subject = xmlNodes[i].ChildNodes[8].InnerText.ToString().Trim();

                        }
                        catch (Exception ex)
                        {
                        }
                    }
                }
                catch (Exception ex)
                {
                    ex.ToString();
                }
            }
            catch (Exception ex)
            {
            }
            return nameTeacherDic;
        }
        public Dictionary<String, Dictionary<String, Teacher>> LoadTeacherList(String fileName)
        {
            // Reads the same file with the same school grouping as LoadTeacherDescribesList, but
            // the inner key is the teacher id (child 0), so two teachers with the same name stay
            // separate; only id, school and name are filled.
            Dictionary<String, Dictionary<String, Teacher>> nameTeacherDic = new Dictionary<string, Dictionary<string, Teacher>>();
            try
            {
                XmlDocument xmlDoc = new XmlDocument();
                if (!File.Exists(fileName))
                {
                    return nameTeacherDic;
                }
                lock ("lockfile")
                    xmlDoc.Load(fileName);
                XmlNodeList xmlNodes = xmlDoc.SelectSingleNode("TeacherDescribes").ChildNodes;
                try
                {
                    for (int i = 0; i < xmlNodes.Count; i++)
                    {
                        try
                        {
                            String school = xmlNodes[i].ChildNodes[2].InnerText.ToString().Trim();

                            if (!nameTeacherDic.ContainsKey(school))
                            {
                                nameTeacherDic.Add(school, new Dictionary<string, Teacher>());
                            }
                            Dictionary<String, Teacher> curSchoolDic = nameTeacherDic[school];


                            String teacherId = xmlNodes[i].ChildNodes[0].InnerText.ToString().Trim();


                            if (curSchoolDic.ContainsKey(teacherId))
                            {
                                continue;
                            }
                            curSchoolDic.Add(teacherId, new Teacher());
                            Teacher curTeacher = curSchoolDic[teacherId];
                            curTeacher.TeacherId = teacherId;
                            curTeacher.School = school;
                            curTeacher.Name = xmlNodes[i].ChildNodes[1].InnerText.ToString().Trim();

                        }
                        catch (Exception ex)
                        {
                        }
                    }
                }
                catch (Exception ex)
                {
                    ex.ToString();
                }
            }
            catch (Exception ex)
            {
            }
            return nameTeacherDic;
        }
        /// <summary>
        /// 处理数据中的基本形象
        /// </summary>
        /// <param name="teacher"></param>
        /// <param name="description"></param>
        private void processTeacherData(Teacher teacher, String description)
        {
            // A null or empty description returns at once, leaving StudentGrade, Experience and
            // Honor as they were instead of resetting them to empty.
            if (description == null || description.Equals(""))
            {
                return;
            }

            // Repeats until no doubled CRLF remains, so any run of line breaks becomes one; the
            // heading searches below expect exactly one CRLF after each heading.
            while (description.Contains("\r\n\r\n"))
            {
                description = description.Replace("\r\n\r\n", "\r\n");
            }
            teacher.StudentGrade = "";
            if (description.Contains("学生成绩："))
            {

                // The heading searched for and the one measured have the same length, seven
                // characters with colon and CRLF, so Index1 lands on the first character after the
                // heading line.
                int Index1 = (description.IndexOf("学生成绩：\r\n")) + "所获荣誉：\r\n".Length;
                // getEndIndex returns an offset relative to Index1, which is exactly the length
                // Substring needs; -1 means no later heading, so the section runs to the end.
                int Index2 = getEndIndex(description, Index1);
                if (Index2 != -1)
                {
                    teacher.StudentGrade = description.Substring(Index1, Index2);
                }
                else
                {
                    teacher.StudentGrade = description.Substring(Index1);
                }
            }
            teacher.Experience = "";
            if (description.Contains("教学经验："))
            {
                int Index1 = (description.IndexOf("教学经验：\r\n")) + "教学经验：\r\n".Length;
                int Index2 = getEndIndex(description, Index1);
                if (Index2 != -1)
                {
                    teacher.Experience = description.Substring(Index1, Index2);
                }
                else
                {
                    teacher.Experience = description.Substring(Index1);
                }

            }

            teacher.Honor = "";
            if (description.Contains("所获荣誉："))
            {
                int Index1 = (description.IndexOf("所获荣誉：\r\n")) + "所获荣誉：\r\n".Length;
                int Index2 = getEndIndex(description, Index1);
                if (Index2 != -1)
                {
                    teacher.Honor = description.Substring(Index1, Index2);
                }
                else
                {
                    teacher.Honor = description.Substring(Index1);
                }

            }
        }

        /// <summary>
        /// Searches the text after startIndex for each of the three headings and returns the
        /// nearest offset, relative to startIndex, or -1 when none is found. Example: remaining
        /// text "good" plus CRLF followed by the teaching-experience heading gives offsets -1, 6,
        /// -1, mapped to 10000, 6, 10000, so 6 is returned.
        /// </summary>
        private int getEndIndex(String description, int startIndex)
        {
            int endIndex = -1;
            int[] indexArray = new int[3] { 
            description.Substring(startIndex).IndexOf("所获荣誉："),
            description.Substring(startIndex).IndexOf("教学经验："),
            description.Substring(startIndex).IndexOf("学生成绩："),};
            if (indexArray[0] == -1 && indexArray[1] == -1 && indexArray[2] == -1)
            {
                return endIndex;
            }
            for (int i = 0; i < 3; i++)
            {
                // Only "not found" (-1) becomes 10000, so a heading right at the start ends an
                // empty section.
                indexArray[i] = (indexArray[i] >= 0 ? indexArray[i] : 10000);
            }
            // Two comparisons pick the smallest of the three offsets.
            endIndex = indexArray[0] < indexArray[1] ? indexArray[0] : indexArray[1];
            endIndex = endIndex < indexArray[2] ? endIndex : indexArray[2];
            return endIndex;
        }
        #region 读取统计XML文件
        /// <summary>
        /// 读取XML文件
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public void LoadStatsList(String fileName)
        {
            try
            {
                XmlDocument xmlDoc = new XmlDocument();
                lock ("lockfile")
                    xmlDoc.Load(fileName);
                XmlNodeList nodes = xmlDoc.SelectSingleNode("Stats").ChildNodes;
                try
                {
                    for (int i = 0; i < nodes.Count; i++)
                    {
                        nodes[i].ChildNodes[0].InnerText.ToString();
                        nodes[i].ChildNodes[1].InnerText.ToString();
                        nodes[i].ChildNodes[2].InnerText.ToString();

                    }
                }
                catch (Exception ex)
                {
                    ex.ToString();
                }
            }
            catch (Exception ex)
            {
            }
        }
        #endregion
    }
}
