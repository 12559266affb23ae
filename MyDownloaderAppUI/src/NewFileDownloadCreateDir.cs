/*
 * Builds the folder path and file name under which one downloaded course file is saved. AddNodeDir
 * maps the course's node texts onto a folder path. For some columns it also records, in the static
 * fields publicNode, aliasNode and equalsNode, a shared folder under 下载数据 and the name that
 * content has under 非点读资料. AddToSaveFolder then picks a device folder and, through
 * DownloadOneAddr, reuses a copy of that shared folder already present in another device folder by
 * writing a .lnk shortcut; NodeDirChange rewrites the node path to fit the chosen device folder
 * and clears the three fields, so these calls must run in that order for one download before the
 * next begins. AddAttrDir adds chapter subfolders, and AddPrefixAndChangeFileName puts chapter
 * numbers in front of the file name and marks it as still downloading, using lists read from the
 * DownloadModel section of an INI file through common.ReadSynIni.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.Text;
using MyDownloader.Core;
using MyDownloader.Extension.Protocols;
using MyDownloader.Core.UI;
using MyDownloader.App.UI;
using BBKEDUSoftApp;
using XPTable.Models;
using XPTable.Models.Design;
using MyDownloader.DownService;
using common;
using MyDownloader.Extension;
using System.Data;
namespace MyDownloader.App.UI
{
    /// <summary>
    /// Instance methods share state only through static fields, so separate instances of this class
    /// still see the same publicNode, aliasNode and equalsNode values.
    /// </summary>
    class NewFileDownloadCreateDir
    {
        #region  设置路径变量
        /// <summary>
        /// Shared folder for the current download, e.g. 下载数据\三步互动; assigned by AddNodeDir, read by
        /// DownloadOneAddr and NodeDirChange, and reset to empty only by NodeDirChange.
        /// </summary>
        public static string publicNode = "";
        /// <summary>
        /// Name of the same content under 非点读资料, used by T-prefixed devices, e.g. 非点读资料\多科辅导(三步互动);
        /// empty when the column has no such second name.
        /// </summary>
        public static string aliasNode = "";
        /// <summary>
        /// Assigned only for the 可视复读 column, whose content lives in the 三步互动 folder; a shortcut
        /// named after equalsNode then leads to the publicNode folder.
        /// </summary>
        private static string equalsNode = "";
        /// <summary>
        /// Backing fields for values read lazily from the INI file: null means not read yet, while
        /// an empty string is cached and re-read by the callers that test for empty.
        /// </summary>
        private static string _MulituePublishNeedRename = null;
        private static string _HGVEDIO = null;
        private static string _Chinese = null;
        private static string _Number = null;
        /// <summary>
        /// Text in which Node2 is searched to decide whether AddPrefixAndChangeFileName adds
        /// chapter numbers; read from key MulituePublishNeedRename on first access.
        /// </summary>
        private static string MulituePublishNeedRename
        {
            get
            {
                if (_MulituePublishNeedRename == null)
                {
                    common.ReadSynIni model = new common.ReadSynIni();
                    _MulituePublishNeedRename = model.ReadIniKeys("DownloadModel", "MulituePublishNeedRename");
                }
                return _MulituePublishNeedRename;
            }
            set
            {
                _MulituePublishNeedRename = value;
            }
        }
        /// <summary>
        /// Text in which Node2 is searched; a match sends the file to the video folder in
        /// AddToSaveFolder and keeps the column out of 下载数据 in AddNodeDir.
        /// </summary>
        private static string HGVEDIO
        {
            get
            {
                if (_HGVEDIO == null)
                {
                    common.ReadSynIni model = new common.ReadSynIni();
                    _HGVEDIO = model.ReadIniKeys("DownloadModel", "HGVEDIO");
                }
                return _HGVEDIO;
            }
            set
            {
                _HGVEDIO = value;
            }
        }
        /// <summary>
        /// Comma-separated Chinese numeral entries; AddPrefixAndChangeFileName splits them and
        /// turns a matched entry into a number with Util.FindChinaToNum.
        /// </summary>
        private static string Chinese
        {
            get
            {
                if (_Chinese == null)
                {
                    common.ReadSynIni model = new common.ReadSynIni();
                    _Chinese = model.ReadIniKeys("DownloadModel", "Chinese");
                }
                return _Chinese;
            }
            set
            {
                _Chinese = value;
            }
        }
        /// <summary>
        /// Comma-separated number entries, used unchanged as chapter numbers when the Chinese
        /// numerals do not match.
        /// </summary>
        private static string Number
        {
            get
            {
                if (_Number == null)
                {
                    common.ReadSynIni model = new common.ReadSynIni();
                    _Number = model.ReadIniKeys("DownloadModel", "Number");
                }
                return _Number;
            }
            set
            {
                _Number = value;
            }
        }
        /// <summary>
        /// 添加目录属性
        /// </summary>
        /// <param name="Node3"></param>
        /// <param name="Node4"></param>
        /// <param name="Chapters_0"></param>
        /// <param name="Chapters_1"></param>
        /// <param name="Chapters_2"></param>
        public string AddAttrDir(string Node3, string Node4, string Chapters_0, string Chapters_1, string Chapters_2)
        {
            // Builds chapter subfolders, each ending in a backslash. With chapters A, B, C a node
            // whose Node3+Node4 contains 语文 gives A\B\C\, while other subjects give A\B\ and drop
            // C; an empty string comes back when no branch fits.
            string attrDir = "";
            if ((Node3 + Node4).Contains("语文"))
            {
                // For 语文 the innermost chapter must be present: without Chapters_2 nothing is
                // added, and an empty Chapters_1 stops Chapters_0 from being added even when it is
                // set.
                if (!Chapters_2.Equals(""))
                {
                    attrDir = Chapters_2 + "\\";
                    if (!Chapters_1.Equals(""))
                    {
                        attrDir = Chapters_1 + "\\" + attrDir;
                        if (!Chapters_0.Equals(""))
                        {
                            attrDir = Chapters_0 + "\\" + attrDir;
                        }
                    }
                }
            }
            else if (!Chapters_1.Equals("") && !Chapters_0.Equals(""))
            {
                // Both outer levels present: Chapters_2 is ignored, e.g. A and B with any C give
                // A\B\.
                attrDir = Chapters_0 + "\\" + Chapters_1 + "\\";
            }
            else if (!Chapters_2.Equals("") && Chapters_1.Equals("") && Chapters_0.Equals(""))
            {
                // Only the innermost level is set, so it becomes the single folder.
                attrDir = Chapters_2 + "\\";
            }
            else if (Chapters_0.Equals("") && !Chapters_1.Equals(""))
            {
                // Chapters_1 alone gives one folder whatever Chapters_2 holds; Chapters_0 set with
                // Chapters_1 empty matches no branch and adds no folder.
                attrDir = Chapters_1 + "\\";
            }
            // The assembled path goes through Util.stripDirectoryHtml, as AddNodeDir does with its
            // own path.
            attrDir = Util.stripDirectoryHtml(attrDir);
            return attrDir;
        }
        /// <summary>
        /// 添加节点目录
        /// </summary>
        /// <param name="SmartDownModelFromDown"></param>
        /// <param name="attrDir"></param>
        public string AddNodeDir(SmartDownModel SmartDownModelFromDown, string attrDir)
        {
            // An empty Node2 returns an empty path and leaves the static fields untouched.
            string node2 = SmartDownModelFromDown.Node2;
            string nodeDir = "";
            if (!node2.Equals(""))//栏目
            {
                string node1 = SmartDownModelFromDown.Node1;
                string node3 = SmartDownModelFromDown.Node3;
                string node4 = SmartDownModelFromDown.Node4;
                string nodeName = SmartDownModelFromDown.Node5;
                // The 推荐课程 source skips all remapping, so the raw node texts form the path.
                if (!node1.Equals("推荐课程"))//课程来源
                {
                    // FileName decides volume (上 or 下), school level and publisher in several
                    // branches below; the local copy may be rewritten without touching the course.
                    string FileName = SmartDownModelFromDown.Course.FileName;
                    // Sources whose Node1 starts with T go to the else branch, which builds the
                    // 非点读资料 and 同步点读 layout; all others pass through the column chain that
                    // follows.
                    if (!node1.StartsWith("T"))
                    {
                        // Membership is tested with Contains on a comma-joined literal, so node2
                        // matches when it equals an entry or is part of the text; the other list
                        // literals in this class work the same way.
                        if ("黄冈课堂,黄冈中学基础课堂,黄冈中学视频（基础课堂）,黄冈中学高中选修视频课程".Contains(node2))
                        {
                            // This topic drops the column and subject levels, leaving node3 as the
                            // only named folder.
                            if (node3.Equals("高考作文专题课"))
                            {
                                node2 = "";
                                node4 = "";
                            }
                            else if (!node2.Equals("高中选修课堂视频"))
                            {
                                // All matched columns except 高中选修课堂视频 merge into one 基础课堂 folder;
                                // grade names are shortened and a volume folder is put before the
                                // subject, e.g. 七年级 with a file name containing 上 gives node3 初一
                                // and node4 上册\ plus the subject.
                                node2 = "基础课堂";
                                if (!node3.Contains("高中必修"))
                                {
                                    if (node3.Equals("七年级"))
                                    {
                                        node3 = "初一";
                                    }
                                    else if (node3.Equals("八年级"))
                                    {
                                        node3 = "初二";
                                    }
                                    else if (node3.Equals("九年级"))
                                    {
                                        node3 = "初三";
                                    }
                                    else if (node3.Equals("高中二级级"))
                                    {
                                        node3 = "高二";
                                    }
                                    else if (node3.Equals("高中三级级"))
                                    {
                                        node3 = "高三";
                                    }
                                    // 上 is tested before 下, so a name holding both counts as 上册; a
                                    // name with neither goes to 全一册.
                                    if (FileName.Contains("上"))
                                    {
                                        node4 = "上册\\" + node4;
                                    }
                                    else if (FileName.Contains("下"))
                                    {
                                        node4 = "下册\\" + node4;
                                    }
                                    else
                                    {
                                        node4 = "全一册\\" + node4;
                                    }
                                }
                            }
                        }
                        else if (node2.Equals("黄冈中学基础课堂-多版本并行"))
                        {
                            // Only node3 values holding both 参考 and 排序(视频) are remapped; node3
                            // becomes the text between its first two characters and 排序, e.g.
                            // 参考ABC排序(视频) gives ABC.
                            if (node3.Contains("参考") && node3.Contains("排序(视频)"))
                            {
                                node2 = "黄冈基础视频(理科)-各地区版";
                                node3 = node3.Substring(2, node3.IndexOf("排序") - 2);
                                // Grade names in node4 get a 初中 parent and a volume suffix joined
                                // without a separator, e.g. 八年级 with a file name lacking 上 becomes
                                // 初中\八年级下册.
                                if ("七年级,八年级,九年级".Contains(node4))
                                {
                                    node4 = "初中\\" + node4;
                                    if (FileName.Contains("上"))
                                    {
                                        node4 += "上册";
                                    }
                                    else
                                    {
                                        node4 += "下册";
                                    }
                                }
                            }
                        }//这样修改目录 使xml、图片的下载保存路径保持一致
                        else if (node2.Equals("黄冈中学提高课堂(2009-2010年课程)"))
                        {
                            node2 = @"提高课堂\09-10学年 提高课堂";
                        }
                        else if (node2.Equals("黄冈中学提高课堂(2010-2011年课程)"))
                        {
                            node2 = @"提高课堂\10-11学年 提高课堂";
                        }
                        else if ("精华中考课堂,精华高考课堂,中考课堂（冲刺课堂）,高考课堂（冲刺课堂）".Contains(node2))
                        {
                            if (node2.StartsWith("精华中考课堂"))
                            {
                                // A course Id containing .0 selects the 配套讲义 folder, any other Id
                                // the plain video folder.
                                if (SmartDownModelFromDown.Course.Id.Contains(".0"))
                                {
                                    node2 = @"精华视频\中考视频配套讲义\";
                                }
                                else
                                {
                                    node2 = @"精华视频\中考视频\";
                                }
                            }
                            else if (SmartDownModelFromDown.Course.Id.Contains(".0"))
                            {
                                node2 = @"精华视频\高考视频配套讲义\";
                            }
                            else
                            {
                                node2 = @"精华视频\高考视频\";
                            }
                        }
                        else if (node2.Equals("黄冈中学内部教辅"))
                        {
                            // Grades get a 初中 or 高中 parent folder; for the internal exam papers
                            // the level depends on whether FileName contains 高.
                            if ("七年级,八年级,九年级,中考总复习".Contains(node3))
                            {
                                node3 = "初中\\" + node3;
                            }
                            else if ("高中一年级,高中二年级,高中三年级,高考模拟试卷(二轮、三轮合订本),高考第一轮单元训练题".Contains(node3))
                            {
                                node3 = "高中\\" + node3;
                            }
                            else if (node3.Equals("黄冈中学内部考卷"))
                            {
                                if (FileName.Contains("高"))
                                {
                                    node3 = "高中\\内部考卷";
                                }
                                else
                                {
                                    node3 = "初中\\内部考卷";
                                }
                            }
                        }
                        else if (node2.Equals("三步互动") || node2.Equals("可视复读"))
                        {
                            // node3 is cut to its first two characters, so it must hold at least
                            // two; the last path level becomes a year from the edition text in
                            // place of Node5.
                            node3 = node3.Substring(0, 2);
                            //判断年级目录下存不存在年份，如果不存在获取组卷信息里面的年份，建立年份目录
                            nodeName = InterceptYearFromEdition(nodeName, SmartDownModelFromDown.Course.Edition.ContentText);
                        }
                        else if ("视频教学,视频教学(非黄冈)".Contains(node2))
                        {
                            // Both video-teaching columns share one folder; node3 becomes its
                            // school level and node4 two characters taken at a fixed index, 5 for
                            // 小学 and 2 otherwise, so node4 must be long enough for that slice.
                            node2 = "特级教师视频";
                            if (FileName.Equals("学习方法指导"))
                            {
                                // 学习方法指导 files drop both lower levels, so the path stops at the
                                // column.
                                node3 = "";
                                node4 = "";
                            }
                            else if (node3.Contains("小学"))
                            {
                                node3 = "小学";
                                node4 = node4.Substring(5, 2);
                            }
                            else if (node3.Contains("初中"))
                            {
                                node3 = "初中";
                                node4 = node4.Substring(2, 2);
                            }
                            else if (node3.Contains("高中"))
                            {
                                node3 = "高中";
                                node4 = node4.Substring(2, 2);
                            }
                        }
                        else if (node2.Equals("小学课堂"))
                        {
                            node2 = "黄冈市重点小学视频";
                        }
                        else if (node2.Equals("奥数精讲"))
                        {
                            node2 = "小学奥数课堂";
                        }
                        else if (node2.Equals("点读学习"))
                        {
                            // Publisher text taken from FileName goes in front of node4, and a
                            // year from the edition text replaces the last level.
                            node3 = "小学英语";
                            node4 = InterceptPublish(node4, FileName, "英语");
                            nodeName = InterceptYearFromEdition(nodeName, SmartDownModelFromDown.Course.Edition.ContentText);
                        }
                        else if (node2.Contains("新东方"))
                        {
                            // Columns whose name contains the matched text get a fixed parent
                            // folder in front.
                            node2 = "新东方课堂//" + node2;
                        }
                        else if (node2.EndsWith("(V2.0)"))
                        {
                            // The trailing (V2.0) marker is cut off so versioned and plain columns
                            // share one folder; a node3 of 数据 counts as no subject level.
                            node2 = node2.Substring(0, node2.LastIndexOf("(V2.0)"));
                            if (node3.Equals("数据"))//容错机制
                            {
                                node3 = "";
                            }
                        }
                        else if (node2.Equals("其它数据"))
                        {
                            // 其它数据 promotes node3 to the column level and clears node3; a node4 of
                            // 数据 is cleared as well.
                            node2 = node3;
                            node3 = "";
                            if (node4.Equals("数据"))
                            {
                                node4 = "";
                            }
                        }
                        else if (node3.Replace(" ", "").Equals("数据"))
                        {
                            // These 数据 checks only run when none of the column branches above
                            // matched.
                            node3 = "";
                        }
                        else if (node4.Equals("数据"))//容错机制
                        {
                            node4 = "";
                        }
                        // After the column remapping, 软件及工具 moves under 系统程序 with Node1 as
                        // subfolder; otherwise columns that are not video columns, not from the
                        // 推荐课程 or 选修课程 sources and not one of the merged basic or advanced
                        // classroom folders go under 下载数据 and record that folder in publicNode.
                        if (node2.Equals("软件及工具"))
                        {
                            node2 = @"系统程序\" + node1;
                        }
                        else if (!node1.StartsWith("T") && !HGVEDIO.Contains(node2)
                            && !"推荐课程,选修课程".Contains(node1)
                            && !"基础课堂,黄冈中学高中选修视频课程,提高课堂\\09-10学年 提高课堂,提高课堂\\10-11学年 提高课堂".Contains(node2) && !node2.StartsWith("黄冈基础视频"))
                        {
                            
                            node2 = "下载数据\\" + node2;
                            // Columns that also appear under 非点读资料 on T devices get aliasNode as
                            // well, so DownloadOneAddr and NodeDirChange can map between the two
                            // layouts.
                            if (node2.StartsWith(@"下载数据\精华视频"))
                            {
                                publicNode = "下载数据\\精华视频";
                            }
                            else if (node2.Equals(@"下载数据\三步互动"))
                            {
                                publicNode = node2;
                                aliasNode = @"非点读资料\多科辅导(三步互动)";
                            }
                            else if (node2.Equals(@"下载数据\可视复读"))
                            {
                                // 可视复读 content is stored in the 三步互动 folder: publicNode points
                                // there and equalsNode keeps the 可视复读 name for a shortcut.
                                publicNode = @"下载数据\三步互动";
                                equalsNode = @"下载数据\可视复读";
                                aliasNode = @"非点读资料\多科辅导(三步互动)";
                            }
                            else if (node2.Equals(@"下载数据\情景会话"))
                            {
                                publicNode = node2;
                                aliasNode = @"非点读资料\多科辅导(情景会话)";
                            }
                            else if (node2.Equals(@"下载数据\特级教师视频"))
                            {
                                publicNode = node2;
                                aliasNode = @"非点读资料\视频辅导";
                            }
                            else
                            {
                                // Other columns only record their own 下载数据 folder; aliasNode and
                                // equalsNode are not assigned here.
                                publicNode = node2;
                            }
                        }
                    }
                    else
                    {
                        // T-prefixed sources: 课外辅导 becomes 非点读资料, and 多科辅导 is split by the grade
                        // words in FileName into the 三步互动 or 情景会话 subfolders.
                        if (node2.Equals("课外辅导"))
                        {
                            node2 = "非点读资料";
                            if (node3.Equals("多科辅导"))
                            {
                                // Files naming 小学 or a primary grade go to 小学\ plus a publisher
                                // folder from the course description, and the year from the
                                // edition text replaces the last level; 初中 and the junior grades
                                // are checked next in the same way.
                                if (FileName.Contains("小学") || FileName.Contains("一年级") || FileName.Contains("二年级") || FileName.Contains("三年级") || FileName.Contains("四年级") || FileName.Contains("五年级") || FileName.Contains("六年级"))
                                {
                                    node3 = "多科辅导(三步互动)";
                                    node4 = "小学\\";
                                    node4 = InterceptPublishFromDescription(node4, SmartDownModelFromDown.Course.Content.ContentText);
                                    //判断年级目录下存不存在年份，如果不存在获取组卷信息里面的年份，建立年份目录
                                    nodeName = InterceptYearFromEdition(nodeName, SmartDownModelFromDown.Course.Edition.ContentText);
                                }
                                else if (FileName.Contains("初中") || FileName.Contains("七年级") || FileName.Contains("八年级") || FileName.Contains("九年级"))
                                {
                                    node3 = "多科辅导(三步互动)";
                                    node4 = "初中\\";
                                    node4 = InterceptPublishFromDescription(node4, SmartDownModelFromDown.Course.Content.ContentText);
                                    //判断年级目录下存不存在年份，如果不存在获取组卷信息里面的年份，建立年份目录
                                    nodeName = InterceptYearFromEdition(nodeName, SmartDownModelFromDown.Course.Edition.ContentText);
                                }
                                else if (FileName.Contains("(更新)"))
                                {
                                    // Files marked (更新) that name no grade go to 情景会话 with node4
                                    // empty, so the path ends at node3.
                                    node3 = "多科辅导(情景会话)";
                                    node4 = "";
                                }
                                else
                                {
                                    // Anything else goes to 其它\ with publisher and year folders.
                                    node3 = "多科辅导(三步互动)";
                                    node4 = "其它\\";
                                    node4 = InterceptPublishFromDescription(node4, SmartDownModelFromDown.Course.Content.ContentText);
                                    //判断年级目录下存不存在年份，如果不存在获取组卷信息里面的年份，建立年份目录
                                    nodeName = InterceptYearFromEdition(nodeName, SmartDownModelFromDown.Course.Edition.ContentText);
                                }
                            }
                            else if (node3.Equals("视频辅导"))
                            {
                                // Video tutoring swaps levels: node4 moves to the last level and
                                // the school level found in nodeName becomes node4; names without
                                // 小学, 小英语 or 初中 keep their levels.
                                if (nodeName.Contains("小学") || nodeName.Contains("小英语"))
                                {
                                    nodeName = node4;
                                    node4 = "小学";
                                }
                                else if (nodeName.Contains("初中"))
                                {
                                    nodeName = node4;
                                    node4 = "初中";
                                }

                            }
                            else if (node3.Equals("动漫学习"))
                            {
                                node3 = "动漫互动";
                                node4 = "英语";
                            }
                            else if (node4.Equals(node3))
                            {
                                // A subject level equal to its parent is dropped.
                                node4 = "";
                            }
                        }
                        else if (node2.Equals("同步点读"))
                        {
                            // Textbook readers: node3 loses its 课本 suffix; when nodeName names a
                            // publisher and the file is English, node4 becomes publisher text from
                            // FileName joined to nodeName, and the edition year then replaces
                            // nodeName.
                            if (node3.Equals("小学英语课本") || node3.Equals("初中英语课本"))
                            {
                                node3 = node3.Replace("课本", "").Trim();

                                if (nodeName.Contains("出版社") && FileName.Contains("英语"))
                                {
                                    if (FileName.Contains("英语初中"))
                                    {
                                        // After the swap to 初中英语 the level word falls inside the
                                        // publisher slice, which InterceptPublish ends right after
                                        // 英语.
                                        FileName = FileName.Replace("英语初中", "初中英语");
                                    }
                                    node4 = InterceptPublish(nodeName, FileName, "英语");
                                }
                                nodeName = InterceptYearFromEdition(nodeName, SmartDownModelFromDown.Course.Edition.ContentText);
                            }
                            else if (node3.Equals("语文教材") || node3.Equals("数学教材"))
                            {
                                // 语文教材 and 数学教材 become 小学语文 and 小学数学; a node4 naming a publisher
                                // is prefixed with publisher text for whichever subject FileName
                                // contains.
                                node3 = "小学" + node3.Replace("教材", "").Trim();
                                if (node4.Contains("出版社"))
                                {
                                    if (FileName.Contains("语文"))
                                    {
                                        node4 = InterceptPublish(node4, FileName, "语文");
                                    }
                                    else if (FileName.Contains("数学"))
                                    {
                                        node4 = InterceptPublish(node4, FileName, "数学");
                                    }
                                }
                                nodeName = InterceptYearFromEdition(nodeName, SmartDownModelFromDown.Course.Edition.ContentText);
                            }
                            else if (node3.Equals("通用培训课本"))
                            {
                                // 通用培训课本 follows the English textbook rules but reads the
                                // publisher from node4 instead of nodeName.
                                node3 = "培训英语";
                                if (node4.Contains("出版社") && FileName.Contains("英语"))
                                {
                                    if (FileName.Contains("英语初中"))
                                    {
                                        FileName = FileName.Replace("英语初中", "初中英语");
                                    }
                                    node4 = InterceptPublish(node4, FileName, "英语");
                                }
                                nodeName = InterceptYearFromEdition(nodeName, SmartDownModelFromDown.Course.Edition.ContentText);
                            }
                        }
                        else if (node2.Equals("系统程序"))
                        {
                            // 系统程序 gets Node1 as its subfolder.
                            node2 = node2 + "\\" + node1;
                        }
                        // Maps the 非点读资料 folders chosen above to their shared 下载数据 folders,
                        // mirroring the non-T branch; other node3 values leave the static fields
                        // unassigned.
                        if (node3.Equals("多科辅导(三步互动)"))
                        {
                            publicNode = @"下载数据\三步互动";
                            aliasNode = "非点读资料\\" + node3;
                        }
                        else if (node3.Equals("多科辅导(情景会话)"))
                        {
                            publicNode = @"下载数据\情景会话";
                            aliasNode = "非点读资料\\" + node3;
                        }
                        else if (node3.Equals("视频辅导"))
                        {
                            publicNode = @"下载数据\特级教师视频";
                            aliasNode = "非点读资料\\" + node3;
                        }
                    }
                }
                // With node4 set the path has four levels plus nodeName, e.g. A, B, C, D, E gives
                // A\B\C\D\E\; with node4 empty both node4 and nodeName are left out, giving A\B\.
                if (!node4.Equals(""))
                {
                    nodeDir = node2 + "\\" + node3 + "\\" + node4 + "\\" + nodeName + "\\";
                }
                else
                {
                    nodeDir = node2 + "\\" + node3 + "\\";
                }
                nodeDir = common.Util.stripDirectoryHtml(nodeDir);
            }
            return nodeDir;
        }
        /// <summary>
        /// 判断节点目录下存不存在年份，如果不存在获取组卷信息里面的年份，建立年份目录
        /// </summary>
        /// <param name="nodeName"></param>
        /// <returns></returns>
        private string InterceptYearFromEdition(string nodeName, string Edition)
        {
            // The incoming nodeName is replaced in every case: edition 09年秋 gives 09年, then 2009年
            // because it starts with 0; 2010年版 gives 2010年; text without 年 gives 其它年份.
            if (!Edition.Equals("") && Edition.Contains("年"))
            {
                nodeName = Edition.Substring(0, Edition.IndexOf("年") + 1);
                if (nodeName.StartsWith("0"))
                {
                    nodeName = "20" + nodeName;
                }
            }
            else
            {
                nodeName = "其它年份";
            }
            return nodeName;
        }
        /// <summary>
        /// 判断节点目录下存不存在出版社，如果不存在获取描述里面的出版社，建立出版社目录
        /// </summary>
        /// <param name="nodeName"></param>
        /// <param name="description"></param>
        /// <returns></returns>
        private string InterceptPublishFromDescription(string nodeName, string description)
        {
            // Appends a publisher folder to the prefix: XYZ出版社2010 adds XYZ出版社, cut after the last
            // 出版社 (three characters); text holding 出版 but not 出版社 is appended whole after
            // trimming; otherwise 不详 is added.
            if (description.Contains("出版"))
            {
                if (description.Contains("出版社"))
                {
                    nodeName += description.Substring(0, description.LastIndexOf("出版社") + 3);
                }
                else
                {
                    nodeName += description.Trim();
                }
            }
            else
            {
                nodeName += "不详";
            }
            return nodeName;
        }
        /// <summary>
        /// 判断节点目录下存不存在出版社，如果不存在获取文件名里面的出版社，建立出版社目录
        /// </summary>
        /// <param name="nodeName"></param>
        /// <param name="FileName"></param>
        /// <returns></returns>
        private string InterceptPublish(string nodeName, string FileName, string subject)
        {
            // Returns publisher slice, then ——, then nodeName, or nodeName unchanged when FileName
            // lacks the subject. Each slice ends two characters after the subject starts, which
            // covers the two-character subjects the callers pass.
            if (FileName.Contains(subject))
            {
                string publish = "";//获取出版社
                // Names longer than seven characters have their first seven searched for a digit
                // run and then for 年, 版, 春 or 秋 in that order; the slice then starts after the
                // first such marker in the whole name, e.g. 2012年XY版英语上 gives XY版英语.
                if (FileName.Length > 7)
                {
                    string year = FileName.Substring(0, 7);
                    string number = InterceptNum(year);
                    if (!number.Equals(""))
                    {
                        if (year.Contains("年"))
                        {
                            publish = InterceptPosition(FileName, subject, "年");
                        }
                        else if (year.Contains("版"))
                        {
                            publish = InterceptPosition(FileName, subject, "版");
                        }
                        else if (year.Contains("春"))
                        {
                            publish = InterceptPosition(FileName, subject, "春");
                        }
                        else if (year.Contains("秋"))
                        {
                            publish = InterceptPosition(FileName, subject, "秋");
                        }
                        else
                        {
                            // Digits without a marker, no digits, or a name of seven characters or
                            // fewer: the slice starts at the beginning of FileName.
                            publish = FileName.Substring(0, FileName.IndexOf(subject) + 2);
                        }
                    }
                    else
                    {
                        publish = FileName.Substring(0, FileName.IndexOf(subject) + 2);
                    }
                }
                else
                {
                    publish = FileName.Substring(0, FileName.IndexOf(subject) + 2);
                }
                nodeName = publish + "——" + nodeName;
            }
            return nodeName;
        }
        /// <summary>
        /// 从指定的关键字截取
        /// </summary>
        /// <param name="FileName"></param>
        /// <param name="subject"></param>
        /// <param name="keyword"></param>
        /// <returns></returns>
        private string InterceptPosition(string FileName, string subject, string keyword)
        {
            // Takes the text from just after the first keyword to the end of the two characters
            // starting at subject; the keyword has to come before the subject for the length to be
            // positive.
            string publish = FileName.Substring(FileName.IndexOf(keyword) + 1, FileName.IndexOf(subject) + 2 - (FileName.IndexOf(keyword) + 1));
            // A slice that starts with ) has every ) removed, e.g. )XY英语 becomes XY英语.
            if (publish.StartsWith(")"))
            {
                publish = publish.Replace(")", "");
            }
            return publish;
        }
        /// <summary>
        /// 截取字符串里的数字
        /// </summary>
        /// <param name="FileName"></param>
        /// <returns></returns>
        private string InterceptNum(string FileName)
        {
            // Returns the first run of ASCII digits: 2012年XY gives 2012, X12Y34 gives 12, and text
            // without digits gives an empty string.
            String normal = "";
            Boolean find = false;
            //循环输出字符串中的每个字符
            foreach (char c in FileName)
            {
                // The ASCII encoding turns non-ASCII characters, such as Chinese ones, into ?, so
                // only codes 48 to 57, the characters 0 to 9, count as digits.
                byte[] byteArray = new byte[1];
                byteArray = System.Text.Encoding.ASCII.GetBytes(c.ToString());
                int i = (int)byteArray[0];

                if (i >= 48 && i <= 57)
                {
                    normal += c;
                    find = true;
                }
                else
                {
                    // The first non-digit after a digit ends the scan, so later digit runs are
                    // ignored.
                    if (find && !normal.Equals(""))
                        break;
                }

            }
            return normal;
        }
        /// <summary>
        /// 根据学习机类型及节点添加保存路径
        /// </summary>
        /// <param name="saveFolder"></param>
        /// <param name="Node1"></param>
        /// <param name="Node2"></param>
        /// <param name="Node3"></param>
        public string AddToSaveFolder(string saveFolder, string Node1, string Node2, string Node3)
        {
            // Appends a device folder to saveFolder chosen from Node1 and Node2; e.g. a Node1
            // starting with B searches 视频外语通, 视频学习机, 学习机 and 点读机 for a shared copy and otherwise
            // uses 学习电脑.
            try
            {
                // An empty cached value is read again from the INI file.
                if (HGVEDIO.Equals(""))
                {
                    common.ReadSynIni model = new common.ReadSynIni();
                    HGVEDIO = model.ReadIniKeys("DownloadModel", "HGVEDIO");
                }
                // Video columns named in HGVEDIO take precedence over every Node1 rule.
                if (!Node2.Equals("") && HGVEDIO.Contains(Node2))
                {
                    saveFolder += @"黄冈视频\";
                }
                else if (Node1.StartsWith("T"))
                {
                    // In each DownloadOneAddr call the first four folders are searched in order
                    // for an existing copy and the last one is the device's own folder, used when
                    // no copy is found.
                    saveFolder = DownloadOneAddr(saveFolder, @"视频外语通\", @"学习电脑\", @"视频学习机\", @"学习机\", @"点读机\");
                }
                else if (Node1.StartsWith("B"))
                {
                    saveFolder = DownloadOneAddr(saveFolder,@"视频外语通\",@"视频学习机\", @"学习机\", @"点读机\", @"学习电脑\");
                }
                else if (Node1.StartsWith("视频学习机"))
                {
                    saveFolder = DownloadOneAddr(saveFolder, @"视频外语通\", @"学习电脑\", @"学习机\", @"点读机\", @"视频学习机\");
                }
                else if (Node1.Equals("推荐课程"))
                {
                    saveFolder += @"推荐课程(视频)\";
                }
                else if ("时尚版S1,9688,9588,9388".Contains(Node1))
                {
                    // Contains on the literal, so a Node1 equal to an entry or to part of the text
                    // matches.
                    saveFolder = DownloadOneAddr(saveFolder, @"视频外语通\", @"学习电脑\", @"视频学习机\", @"点读机\", @"学习机\");
                }
                else if(Node1.Equals("E9000"))
                {
                    // For E9000 the 下载词典 column goes straight into 视频外语通 without any search.
                    if (Node2.Equals("下载词典"))
                    {
                        saveFolder += @"视频外语通\";
                    }
                    else
                    {
                        saveFolder = DownloadOneAddr(saveFolder, @"学习电脑\", @"视频学习机\", @"学习机\", @"点读机\", @"视频外语通\");
                    }
                }
                else
                {
                    // Sources matching no rule use the plain 学习机 folder.
                    saveFolder += @"学习机\";
                }
            }
            catch (Exception)
            {
                // Any exception, e.g. from the folder and shortcut calls in DownloadOneAddr, falls
                // back to a plain device folder; saveFolder still holds the caller's value here
                // because DownloadOneAddr's result is assigned only after it returns.
                if (Node1.StartsWith("T"))
                {
                    saveFolder += @"点读机\";
                }
                else
                {
                    saveFolder += @"学习机\";
                }
            }
            return saveFolder;
        }
        private string DownloadOneAddr(string saveFolder, string downDirE, string downDir, string _downDir, string _downDirT, string linkDir)
        {
            // With an alias, a 点读机 device folder names its shortcut after aliasNode and looks for
            // publicNode under _downDirT, while other device folders name it after publicNode and
            // look for the aliasNode folder there; without an alias only linkPath is set and the
            // fourth candidate is skipped.
            string linkPath = "";//.lnk文件路径
            string _downDirtPath = "";
            if (!aliasNode.Equals(""))
            {
                if (linkDir.Equals(@"点读机\"))
                {
                    linkPath = saveFolder + linkDir + aliasNode;
                    _downDirtPath = saveFolder + _downDirT + publicNode;
                }
                else
                {
                    linkPath = saveFolder + linkDir + publicNode;
                    _downDirtPath = saveFolder + _downDirT + aliasNode;
                }
            }
            else
            {
                linkPath = saveFolder + linkDir + publicNode;
            }
            // Candidates are tried as downDirE, downDir, _downDir, then the _downDirT path; the
            // first that already holds the shared folder receives the file, and a .lnk is written
            // in the device folder unless one already exists. An empty publicNode skips all four.
            if (Directory.Exists(saveFolder + downDirE + publicNode)&&!publicNode.Equals(""))
            {
                // With equalsNode set the shortcut is named after equalsNode instead of linkPath,
                // so 可视复读 shows up as a link to the 三步互动 content.
                if(!equalsNode.Equals(""))
                {
                    if(!Exists(saveFolder + linkDir + equalsNode))
                    {
                        Update(saveFolder + linkDir + equalsNode, saveFolder+downDir+publicNode);
                    }
                }
                else if(!Exists(linkPath))
                {
                    Update(linkPath, saveFolder + downDirE + publicNode);
                }
                saveFolder += downDirE;
            }
            else if (Directory.Exists(saveFolder + downDir + publicNode) && !publicNode.Equals(""))
            {
                if (!equalsNode.Equals(""))
                {
                    if (!Exists(saveFolder + linkDir + equalsNode))
                    {
                        Update(saveFolder + linkDir + equalsNode, saveFolder + downDir + publicNode);
                    }
                }
                else if (!Exists(linkPath))
                {
                    Update(linkPath, saveFolder + downDir + publicNode);
                }
                saveFolder += downDir;
            }
            else if (Directory.Exists(saveFolder + _downDir + publicNode) && !publicNode.Equals(""))
            {
                if (!equalsNode.Equals(""))
                {
                    if (!Exists(saveFolder + linkDir + equalsNode))
                    {
                        Update(saveFolder + linkDir + equalsNode, saveFolder + _downDir + publicNode);
                    }
                }
                else if (!Exists(linkPath))
                {
                    Update(linkPath, saveFolder + _downDir + publicNode);
                }
                saveFolder += _downDir;
            }
            else if (!_downDirtPath.Equals("") && Directory.Exists(_downDirtPath) && !publicNode.Equals(""))
            {
                if (!equalsNode.Equals(""))
                {
                    if (!Exists(saveFolder + linkDir + equalsNode))
                    {
                        Update(saveFolder + linkDir + equalsNode, _downDirtPath);
                    }
                }
                else if (!Exists(linkPath))
                {
                    Update(linkPath, _downDirtPath);
                }
                saveFolder += _downDirT;
            }
            else
            {
                // No copy exists: the device folder itself is used, and in the equalsNode case the
                // publicNode folder is created there with an equalsNode shortcut to it, so both
                // names lead to one folder.
                saveFolder += linkDir;
                if(!equalsNode.Equals(""))
                {
                    if(!Directory.Exists(saveFolder + publicNode))
                    {
                        Directory.CreateDirectory(saveFolder + publicNode);
                    }
                    if(!Exists(saveFolder + equalsNode))
                    {
                        Update(saveFolder + equalsNode, saveFolder + publicNode);
                    }
                }
            }
            return saveFolder;
        }
        public string NodeDirChange(string saveFolder, string nodeDir)
        {   
            // Rewrites the leading folder of nodeDir to fit the device folder: outside 点读机,
            // aliasNode or equalsNode become publicNode; inside 点读机, equalsNode or publicNode
            // become aliasNode. E.g. under 学习机\ the path 非点读资料\多科辅导(三步互动)\小学\ becomes
            // 下载数据\三步互动\小学\.
            if (!saveFolder.EndsWith(@"点读机\"))
	        {
                if (!aliasNode.Equals("")&&nodeDir.StartsWith(aliasNode))
	            {
                    // StartsWith only gates the rewrite; Replace swaps every occurrence of the
                    // text in nodeDir.
                    nodeDir = nodeDir.Replace(aliasNode, publicNode);
	            }
                else if (!equalsNode.Equals("")&&nodeDir.StartsWith(equalsNode))
                {
                    nodeDir = nodeDir.Replace(equalsNode, publicNode);
                }      
	        }
            else
            {
                if (!equalsNode.Equals("") && nodeDir.StartsWith(equalsNode))
                {
                    nodeDir = nodeDir.Replace(equalsNode, aliasNode);
                }
                else if (!publicNode.Equals("") && nodeDir.StartsWith(publicNode))
                {
                    nodeDir = nodeDir.Replace(publicNode, aliasNode);
                }
            }
            // All three static fields are cleared here, so this has to be the last of the three
            // calls for a download, and the next AddNodeDir starts from empty fields.
            if (!publicNode.Equals(""))
            {
                publicNode = "";
            }
            if (!aliasNode.Equals(""))
            {
                aliasNode = "";
            }
            if (!equalsNode.Equals(""))
            {
                equalsNode = "";
            }
            return nodeDir;
        }
        /// <summary>
        /// 处理.lnk文件
        /// </summary>
        /// <param name="linkPath">文件路径</param>
        /// <returns></returns>
        private bool Exists(string linkPath)
        {
            // A shortcut counts as present when a file named path plus .lnk exists.
            string linkPath_new = linkPath + ".lnk";
            FileInfo file = new FileInfo(linkPath_new);
            return file.Exists;
        }
        private static void Update(string DirectoryPath, string TargetPathName)//DirectoryPath带斜杠
        {
            // Creates the folder above the shortcut, e.g. for root\学习机\下载数据\三步互动 it creates
            // root\学习机\下载数据 and saves 三步互动.lnk there.
            string dirPath = DirectoryPath.Substring(0, DirectoryPath.LastIndexOf(@"\"));
            if (!Directory.Exists(dirPath))
            {
                Directory.CreateDirectory(dirPath);
            }
            String Path = DirectoryPath + ".lnk"; //快捷方式保存路径
            // Shortcuts are made through the Windows Script Host COM object from
            // IWshRuntimeLibrary, so this runs only on Windows with that interop present.
            IWshRuntimeLibrary.WshShell shell = new IWshRuntimeLibrary.WshShellClass();
            IWshRuntimeLibrary.IWshShortcut link = (IWshRuntimeLibrary.IWshShortcut)shell.CreateShortcut(Path);//createshortcut(creates an empty shortcut or URL shortcut)
            link.TargetPath = TargetPathName;           /*快捷方式目标路径*/
            link.Description = TargetPathName;              /*快捷方式描述*/
            link.IconLocation = System.Environment.SystemDirectory + "\\shell32.dll, 3";   /* 自定义快捷方式的图标 */
            link.Save();

        }
        #endregion
        /// <summary>
        /// 按章节为文件名添加序号前缀，并加上下载中的标记
        /// </summary>
        /// <param name="urlPath"></param>
        /// <param name="fileId"></param>
        /// <param name="Node2"></param>
        /// <param name="Node4"></param>
        /// <param name="Chapters_0"></param>
        /// <param name="Chapters_1"></param>
        /// <param name="Chapters_2"></param>
        /// <returns></returns>
        public string AddPrefixAndChangeFileName(string urlPath, string fileId, string Node2, string Node4, string Chapters_0, string Chapters_1, string Chapters_2)
        {
            // The base name lies between the last / and the last ., e.g. a/b/lesson.mp4 gives
            // lesson; afterwards the _DOWNLOADING_ marker and the original extension are appended
            // in every case, giving e.g. 1.2.lesson_DOWNLOADING_.mp4.
            string _FileName = urlPath.Substring(urlPath.LastIndexOf("/") + 1, urlPath.LastIndexOf(".") - (urlPath.LastIndexOf("/") + 1));
            // An empty cached value is read again from the INI file.
            if (MulituePublishNeedRename.Equals(""))
            {
                common.ReadSynIni model = new common.ReadSynIni();
                MulituePublishNeedRename = model.ReadIniKeys("DownloadModel", "MulituePublishNeedRename");
            }
            // Chapter numbers are only added for columns found in the MulituePublishNeedRename
            // text; every other file only gets the marker and extension.
            if (MulituePublishNeedRename.Contains(Node2) && !Node2.Equals(""))
            {
                /////////////////////////////章节名开始截取^2^//////////////////////////////
                string chapterOne = "";
                string chapterTwo = "";
                // Three chapter levels: chapterOne comes from Chapters_1 and chapterTwo from
                // Chapters_2, each by subject-specific patterns.
                if (!Chapters_0.Equals("") && !Chapters_1.Equals(""))
                {
                    if ("数学,文数,理数,地理".Contains(Node4))
                    {
                        // A dotted section number in Chapters_2 is copied directly: in 1.2 函数 the
                        // dot is at index 1, so the first 4 characters are kept and trimmed to
                        // 1.2; one column keeps index + 5. The full-width dot is normalised only
                        // to find the index, and chapterOne and chapterTwo stay empty on this
                        // path.
                        if (Chapters_2.Contains(".") || Chapters_2.Contains("．"))
                        {
                            if (Node2.Equals("黄冈中学提高课堂（2009-2010年课程）"))
                            {
                                _FileName = Chapters_2.Substring(0, Chapters_2.Replace("．", ".").IndexOf(".") + 5).Trim() + "." + _FileName;
                            }
                            else
                            {
                                _FileName = Chapters_2.Substring(0, Chapters_2.Replace("．", ".").IndexOf(".") + 3).Trim() + "." + _FileName;
                            }
                        }
                        else
                        {
                            common.ReadSynIni model2;
                            // Both lists are re-read when either is empty; Split with
                            // RemoveEmptyEntries drops blank entries, e.g. 一,,二 gives two entries.
                            if (Chinese.Equals("") || Number.Equals(""))
                            {
                                model2 = new common.ReadSynIni();
                                Chinese = model2.ReadIniKeys("DownloadModel", "Chinese");
                                Number = model2.ReadIniKeys("DownloadModel", "Number");
                            }
                            char[] param1 = { ',' };
                            string[] Chinese_array = Chinese.Split(param1, StringSplitOptions.RemoveEmptyEntries);
                            string[] Number_array = Number.Split(param1, StringSplitOptions.RemoveEmptyEntries);
                            // The first entry in the configured order that matches wins, so when 第
                            // plus one entry also starts a longer numeral, the order of the list
                            // decides the number.
                            foreach (string strParam1 in Chinese_array)
                            {
                                if (Chapters_1.Contains("第" + strParam1))
                                {
                                    chapterOne = Util.FindChinaToNum(strParam1);
                                    break;
                                }
                            }
                            foreach (string strParam1 in Chinese_array)
                            {
                                // Chapters_2 also matches a numeral followed by a space, after
                                // full-width spaces are turned into normal ones.
                                if (Chapters_2.Contains("第" + strParam1) || Chapters_2.Replace("　", " ").Contains(strParam1 + " "))//判断接受
                                {
                                    chapterTwo = Util.FindChinaToNum(strParam1);
                                    break;
                                }
                            }
                        }
                    }
                    else
                    {
                        common.ReadSynIni model2;
                        if (Chinese.Equals("") || Number.Equals(""))
                        {
                            model2 = new common.ReadSynIni();
                            Chinese = model2.ReadIniKeys("DownloadModel", "Chinese");
                            Number = model2.ReadIniKeys("DownloadModel", "Number");
                        }
                        char[] param1 = { ',' };
                        string[] Chinese_array = Chinese.Split(param1, StringSplitOptions.RemoveEmptyEntries);
                        string[] Number_array = Number.Split(param1, StringSplitOptions.RemoveEmptyEntries);
                        // Compulsory biology volumes take chapterOne from the Number list
                        // unchanged, without conversion.
                        if (Node4.Equals("生物") && Chapters_1.Contains("必修"))
                        {
                            foreach (string strNum in Number_array)
                            {
                                if (Chapters_1.Contains("第" + strNum))
                                {
                                    chapterOne = strNum;
                                    break;
                                }
                            }
                        }
                        else
                        {
                            foreach (string strParam1 in Chinese_array)
                            {
                                // Other subjects accept 第 or 题 before the numeral, or a space or 、
                                // after it.
                                if (Chapters_1.Contains("第" + strParam1) || Chapters_1.Contains("题" + strParam1) || Chapters_1.Replace("　", " ").Contains(strParam1 + " ")
                                    || Chapters_1.Contains(strParam1 + "、"))
                                {
                                    chapterOne = Util.FindChinaToNum(strParam1);
                                    break;
                                }
                            }
                        }
                        if ("历史,化学,物理,生物".Contains(Node4))
                        {
                            bool isOK = false;
                            foreach (string ChineseNumber in Chinese_array)
                            {
                                // && binds tighter than ||, so 第 plus numeral counts only when the
                                // numeral is not followed by 定律, while numeral plus 、 or a space
                                // counts regardless.
                                if (Chapters_2.Contains("第" + ChineseNumber) && !Chapters_2.Contains(ChineseNumber + "定律") || (Chapters_2.Contains(ChineseNumber + "、") || Chapters_2.Replace("　", " ").Contains(ChineseNumber + " ")))
                                {
                                    chapterTwo = Util.FindChinaToNum(ChineseNumber);
                                    isOK = true;
                                    break;
                                }
                            }
                            // No Chinese numeral matched, so the Number list is tried with 第 or 题
                            // before or a space after.
                            if (!isOK)
                            {
                                foreach (string strNum in Number_array)
                                {
                                    if (Chapters_2.Contains("第" + strNum) || Chapters_2.Contains("题" + strNum) || Chapters_2.Replace("　", " ").Contains(strNum + " "))
                                    {
                                        chapterTwo = strNum;
                                        break;
                                    }
                                }
                            }
                        }
                        else
                        {
                            foreach (string strParam1 in Chinese_array)
                            {           
                                // Remaining subjects accept only 第 plus a numeral for the second
                                // level.
                                if (Chapters_2.Contains("第" + strParam1))
                                {
                                    chapterTwo = Util.FindChinaToNum(strParam1);
                                    break;
                                }
                            }
                        }
                    }

                    // Both numbers give a c1.c2. prefix, e.g. 3 and 2 give 3.2.lesson; a single
                    // number gives a single prefix; none leaves the name unchanged.
                    if (!chapterOne.Equals("") && !chapterTwo.Equals(""))
                    {
                        _FileName = chapterOne + "." + chapterTwo + "." + _FileName;
                    }
                    else if (chapterOne.Equals("") && !chapterTwo.Equals(""))
                    {
                        _FileName = chapterTwo + "." + _FileName;
                    }
                    else if (!chapterOne.Equals("") && chapterTwo.Equals(""))
                    {
                        _FileName = chapterOne + "." + _FileName;
                    }
                }
                else if (!Chapters_1.Equals("") && Chapters_0.Equals(""))
                {
                    // Two chapter levels with Chapters_0 empty use per-subject rules; an empty
                    // Chapters_1 adds no prefix at all.
                    if (Node4.Equals("英语"))
                    {
                        // English takes up to two characters after Unit: Unit 12 Reading gives 12
                        // and Unit 3 A gives 3 after trimming; Math.Min keeps start and length
                        // inside the string, and when Unit is absent IndexOf is -1 so the slice
                        // starts at index 4.
                        int unitStart = Math.Min(Chapters_2.IndexOf("Unit ") + 5, Chapters_2.Length);
                        string unitNo = Chapters_2.Substring(unitStart, Math.Min(2, Chapters_2.Length - unitStart)).Trim();
                        if (!unitNo.Equals(""))
                        {
                            _FileName = unitNo + "." + _FileName;
                        }
                    }
                    else if ("数学,文数,理数,地理".Contains(Node4))
                    {
                        if (Chapters_2.Contains(".")||Chapters_2.Contains("．"))
                        {
                            // Same direct copy of a dotted number as above, always keeping index +
                            // 3 characters.
                            _FileName = Chapters_2.Substring(0, Chapters_2.Replace("．",".").IndexOf(".") + 3).Trim() + "." + _FileName;
                        }
                        else
                        {
                            common.ReadSynIni model2;
                            if (Chinese.Equals("") || Number.Equals(""))
                            {
                                model2 = new common.ReadSynIni();
                                Chinese = model2.ReadIniKeys("DownloadModel", "Chinese");
                                Number = model2.ReadIniKeys("DownloadModel", "Number");
                            }
                            char[] param1 = { ',' };
                            string[] Chinese_array = Chinese.Split(param1, StringSplitOptions.RemoveEmptyEntries);
                            string[] Number_array = Number.Split(param1, StringSplitOptions.RemoveEmptyEntries);
                            foreach (string strParam1 in Chinese_array)
                            {
                                if (Chapters_1.Contains("第" + strParam1))
                                {
                                    chapterOne = Util.FindChinaToNum(strParam1);
                                    break;
                                }
                            }
                            // Geography falls back to the Number list with 第 when no Chinese
                            // numeral matches; the other math-like subjects have no fallback.
                            if (Node4.Equals("地理"))
                            {
                                bool isOK = false;
                                foreach (string strParam1 in Chinese_array)
                                {
                                    if (Chapters_2.Contains("第" + strParam1) || Chapters_2.Replace("　", " ").Contains(strParam1 + " "))//判断接受
                                    {
                                        chapterTwo = Util.FindChinaToNum(strParam1);
                                        isOK = true;
                                        break;
                                    }
                                }
                                if (!isOK)
                                {
                                    foreach (string strNum in Number_array)
                                    {
                                        if (Chapters_2.Contains("第" + strNum))
                                        {
                                            chapterTwo = strNum;
                                            break;
                                        }
                                    }
                                }
                            }
                            else
                            {
                                foreach (string strParam1 in Chinese_array)
                                {
                                    if (Chapters_2.Contains("第" + strParam1) || Chapters_2.Replace("　", " ").Contains(strParam1 + " "))//判断接受
                                    {
                                        chapterTwo = Util.FindChinaToNum(strParam1);
                                        break;
                                    }
                                }
                            }
                        }
                    }
                    else if ("语文,历史,化学,政治,生物,物理,".Contains(Node4))
                    {
                        // These subjects take chapterOne from 第 or 题 followed by a Chinese numeral
                        // in Chapters_1.
                        common.ReadSynIni model2;
                        if (Chinese.Equals("") || Number.Equals(""))
                        {
                            model2 = new common.ReadSynIni();
                            Chinese = model2.ReadIniKeys("DownloadModel", "Chinese");
                            Number = model2.ReadIniKeys("DownloadModel", "Number");
                        }
                        char[] param1 = { ',' };
                        string[] Chinese_array = Chinese.Split(param1, StringSplitOptions.RemoveEmptyEntries);
                        string[] Number_array = Number.Split(param1, StringSplitOptions.RemoveEmptyEntries);
                        foreach (string strParam1 in Chinese_array)
                        {
                            if (Chapters_1.Contains("第" + strParam1) || Chapters_1.Contains("题" + strParam1))
                            {
                                chapterOne = Util.FindChinaToNum(strParam1);
                                break;
                            }
                        }
                        // History, Chinese and chemistry accept more patterns and a Number-list
                        // fallback, which also matches a number followed by a dot.
                        if ("历史,语文,化学".Contains(Node4))
                        {
                            bool isOK = false;
                            foreach (string strParam1 in Chinese_array)
                            {
                                if (Chapters_2.Contains("第" + strParam1) || Chapters_2.Replace("　", " ").Contains(strParam1 + " ") || Chapters_2.Contains(strParam1 + "、"))
                                {
                                    chapterTwo = Util.FindChinaToNum(strParam1);
                                    isOK = true;
                                    break;
                                }
                            }
                            if (!isOK)
                            {
                                foreach (string strNum in Number_array)
                                {
                                    if (Chapters_2.Contains("第" + strNum) || Chapters_2.Contains("题" + strNum) || Chapters_2.Contains(strNum + ".") || Chapters_2.Replace("　", " ").Contains(strNum + " "))//判断接受
                                    {
                                        chapterTwo = strNum;
                                        break;
                                    }
                                }
                            }
                        }
                        else
                        {
                            foreach (string strParam1 in Chinese_array)
                            {
                                // The remaining subjects in this group accept 第 before or 、 after
                                // the numeral.
                                if (Chapters_2.Contains("第" + strParam1) || Chapters_2.Contains(strParam1 + "、"))//判断接受"十"
                                {
                                    chapterTwo = Util.FindChinaToNum(strParam1);
                                    break;
                                }
                            }
                        }
                    }

                    // Same combination as above: c1.c2., one number alone, or no prefix.
                    if (!chapterOne.Equals("") && !chapterTwo.Equals(""))
                    {
                        _FileName = chapterOne + "." + chapterTwo + "." + _FileName;
                    }
                    else if (chapterOne.Equals("") && !chapterTwo.Equals(""))
                    {
                        _FileName = chapterTwo + "." + _FileName;
                    }
                    else if (!chapterOne.Equals("") && chapterTwo.Equals(""))
                    {
                        _FileName = chapterOne + "." + _FileName;
                    }
                }
            }
            /////////////////////////////章节名开始截取^3^//////////////////////////////
            _FileName = _FileName + "_DOWNLOADING_" + urlPath.Substring(urlPath.LastIndexOf("."));
            return _FileName;
        }
    }
}
