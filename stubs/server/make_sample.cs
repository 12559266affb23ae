// Generator of the stand-in server's sample catalogue and course files (stubs/server/) and of the program's seed catalogue (Config/EDBLKData); see the README, "Sample catalogue".
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using Mono.Data.Sqlite;
using MyDownloader.Core;

namespace SampleCatalogue
{
    /// <summary>
    /// A place of a course in a catalogue tree: the table (model, 推荐课程), NODE1..NODE5 and the path on the device.
    /// </summary>
    internal class Place
    {
        public string Table;
        public string[] Nodes;
        public string MachinePath;
        public string[] Chapters = new string[] { "", "", "" };
        public string Sn;
        public string AddTime;
        public string OrderNum = "";
        public string Title = "";
        public string Info = "";
    }

    /// <summary>
    /// One downloadable file of the sample. Revision 2 files are only in the server's catalogue; a NewFile is the
    /// version the server's catalogue points at (ISOVERRIDE 1).
    /// </summary>
    internal class Sample
    {
        public string Kind = "course";
        public string Id;
        public string Name;
        public string Folder;
        public string File;
        public string Ext = "zip";
        public string AddTime;
        public string Grade = "";
        public string Subject = "";
        public string PublishNo = "";
        public string Teacher = "0";
        public string Edition = "";
        public string Isbn = "";
        public string Machines = "";
        public string Content = "";
        public int Revision = 1;
        public string NewFile;
        public string NewAddTime;
        public List<Place> Places = new List<Place>();

        public string FileOf(int revision)
        {
            return revision == 2 && this.NewFile != null ? this.NewFile : this.File;
        }

        public string AddTimeOf(int revision)
        {
            return revision == 2 && this.NewFile != null ? this.NewAddTime : this.AddTime;
        }
    }

    internal static class Program
    {
        private const string Server = "http://127.0.0.1:8765/";
        private static readonly string[] RevisionTime = { "", "2024-03-01 08:00:00", "2024-03-15 08:00:00" };
        private static readonly string[][] Models =
        {
            new string[] { "1", "点读机", "101", "T800" },
            new string[] { "2", "视频学习机", "102", "视频学习机H2" },
            new string[] { "3", "学习电脑", "103", "BOOK3" },
        };
        private static readonly string[][] Teachers =
        {
            new string[] { "1", "王明", "黄冈中学", "中学数学高级教师，从教二十年。", "学生成绩：\r\n所带班级中考数学平均分年级第一。\r\n教学经验：\r\n擅长把抽象的概念讲得直观易懂。\r\n所获荣誉：\r\n市级优秀教师。", "Config/VideoData/teacher1.png", "男", "7", "2" },
            new string[] { "2", "李芳", "实验中学", "中学英语一级教师。", "学生成绩：\r\n学生多次获得英语竞赛奖项。\r\n教学经验：\r\n注重听说训练和词汇积累。\r\n所获荣誉：\r\n区级教学能手。", "Config/VideoData/teacher2.png", "女", "8", "3" },
        };

        private static List<Sample> samples = new List<Sample>();
        // Config/Syn.ini [DownloadModel] MulituePublish
        private static readonly string[] MultiPublish = { "同步课堂", "名校课堂" };
        private static Dictionary<string, string> sizes = new Dictionary<string, string>();
        private static Dictionary<string, string> md5s = new Dictionary<string, string>();
        private static common.URLDESOperClass des = new common.URLDESOperClass();
        private static string server;

        private static void Main(string[] args)
        {
            string root = Path.GetFullPath(args.Length > 0 ? args[0] : ".");
            string seed = Path.Combine(root, "MyDownloaderAppUI", "Config", "EDBLKData");
            server = Path.Combine(root, "stubs", "server");
            foreach (string folder in new string[] { "catalogue", "courses", "web", "single", "userdata" })
            {
                if (Directory.Exists(Path.Combine(server, folder)))
                {
                    Directory.Delete(Path.Combine(server, folder), true);
                }
            }
            AddSamples();
            AddHeadings();
            WriteCourseFiles();
            Dictionary<string, string> statements = ReadStatements(Path.Combine(seed, "catalogue.sql"));

            string work = Path.Combine(Path.GetTempPath(), "make_sample_" + Guid.NewGuid().ToString("N"));
            for (int revision = 1; revision <= 2; revision++)
            {
                string folder = Path.Combine(work, revision.ToString());
                Directory.CreateDirectory(folder);
                List<string> names = WriteCatalogue(folder, revision, statements);
                SqliteConnection.ClearAllPools();
                foreach (string name in names)
                {
                    if (revision == 1)
                    {
                        System.IO.File.Copy(Path.Combine(folder, name), Path.Combine(seed, name), true);
                    }
                    else
                    {
                        Zip(Path.Combine(server, "catalogue", Path.GetFileNameWithoutExtension(name) + ".ZIP"), revision, folder, name);
                    }
                }
                if (revision == 2)
                {
                    Zip(Path.Combine(server, "catalogue", "BBKDownloadSum.ZIP"), revision, folder,
                        "BBKDownloadSum.EDBC", "MACHINETYPE.EDBC", "Stat.EDBC", "SOFTTOOLS.EDBC", "TeacherDescribe.EDBC");
                }
            }
            Directory.Delete(work, true);

            Directory.CreateDirectory(Path.Combine(server, "single"));
            WriteXml(Path.Combine(server, "single", "SINGLEMACHINETYPE.EDBC"), "MachineTypes", "MachineType",
                new string[] { "ID", "TYPENAME", "TYPECODE", "MACHINENAME" }, new List<string[]> { Models[0] });
            Zip(Path.Combine(server, "userdata", "downloads.zip"), 1, seed, "downloads.EDBC");
            Zip(Path.Combine(server, "userdata", "downloads_tmp.zip"), 1, seed, "downloads_tmp.EDBC");
            WriteWebFiles(server);
        }

        #region 样例数据
        private static Sample Add(string kind, string id, string name, string folder, string file, string addTime)
        {
            Sample sample = new Sample();
            sample.Kind = kind;
            sample.Id = id;
            sample.Name = name;
            sample.Folder = folder;
            sample.File = file;
            sample.AddTime = addTime;
            samples.Add(sample);
            return sample;
        }

        private static Place At(Sample sample, string table, string node1, string node2, string node3, string node4, string node5, string machinePath, string sn)
        {
            Place place = new Place();
            place.Table = table;
            place.Nodes = new string[] { node1, node2, node3, node4, node5 };
            place.MachinePath = machinePath;
            place.Sn = sn;
            sample.Places.Add(place);
            return place;
        }

        private static void Describe(Sample sample, string grade, string subject, string publishNo, string teacher, string edition, string isbn, string machines, string content)
        {
            sample.Grade = grade;
            sample.Subject = subject;
            sample.PublishNo = publishNo;
            sample.Teacher = teacher;
            sample.Edition = edition;
            sample.Isbn = isbn;
            sample.Machines = machines;
            sample.Content = content;
        }

        private static void AddSamples()
        {
            Sample s = Add("course", "10001", "三年级英语上册 Unit 1 Hello", "t800", "三年级英语上册Unit1", "2024-01-10 09:00:00");
            Describe(s, "3", "3", "1", "2", "E1", "978-7-107-00001-3", "T800", "用英语打招呼、介绍自己，配有课文朗读。");
            At(s, "T800", "T800", "英语点读", "三年级", "英语", "人教版上册", "英语点读\\三年级\\", "1").Chapters = new string[] { "三年级上册", "Unit 1", "Hello" };

            s = Add("course", "10002", "三年级英语上册 Unit 2 Colours", "t800", "三年级英语上册Unit2", "2024-01-12 09:00:00");
            Describe(s, "3", "3", "1", "2", "E1", "978-7-107-00001-3", "T800", "认识颜色的英文说法，配有课文朗读。");
            s.NewFile = "三年级英语上册Unit2_修订版";
            s.NewAddTime = "2024-03-12 09:00:00";
            At(s, "T800", "T800", "英语点读", "三年级", "英语", "人教版上册", "英语点读\\三年级\\", "2").Chapters = new string[] { "三年级上册", "Unit 2", "Colours" };

            s = Add("course", "10003", "四年级语文上册 第1课 观潮", "t800", "四年级语文上册第1课观潮", "2024-01-15 09:00:00");
            Describe(s, "4", "1", "1", "0", "E1", "978-7-107-00002-0", "T800", "课文点读与生字讲解。");
            At(s, "T800", "T800", "点读资料", "四年级", "语文", "人教版上册", "点读资料\\四年级\\语文\\", "1").Chapters = new string[] { "四年级上册", "第一单元", "第1课 观潮" };

            s = Add("course", "10004", "四年级语文上册 第2课 走月亮", "t800", "四年级语文上册第2课走月亮", "2099-03-10 09:00:00");
            Describe(s, "4", "1", "1", "0", "E1", "978-7-107-00002-0", "T800", "课文点读与生字讲解。");
            s.Revision = 2;
            At(s, "T800", "T800", "点读资料", "四年级", "语文", "人教版上册", "点读资料\\四年级\\语文\\", "2").Chapters = new string[] { "四年级上册", "第一单元", "第2课 走月亮" };

            s = Add("course", "20001", "七年级数学上册 第一章 有理数", "h2", "七年级数学上册第一章有理数", "2024-01-20 10:00:00");
            Describe(s, "7", "2", "1", "1", "E1", "978-7-107-00003-7", "视频学习机H2|BOOK3", "正数和负数、数轴、绝对值，例题精讲。");
            At(s, "视频学习机H2", "视频学习机H2", "同步课堂", "七年级", "数学", "人教版", "同步课堂\\七年级\\数学\\", "1").Chapters = new string[] { "七年级上册", "第一章 有理数", "1.1 正数和负数" };
            At(s, "BOOK3", "BOOK3", "同步课堂", "七年级", "数学", "人教版", "学习\\同步课堂\\七年级数学\\", "1").Chapters = new string[] { "七年级上册", "第一章 有理数", "1.1 正数和负数" };

            s = Add("course", "20002", "七年级数学上册 第二章 整式的加减", "h2", "七年级数学上册第二章整式的加减", "2024-01-22 10:00:00");
            Describe(s, "7", "2", "1", "1", "E1", "978-7-107-00003-7", "视频学习机H2", "单项式、多项式与合并同类项。");
            At(s, "视频学习机H2", "视频学习机H2", "同步课堂", "七年级", "数学", "人教版", "同步课堂\\七年级\\数学\\", "2").Chapters = new string[] { "七年级上册", "第二章 整式的加减", "2.1 整式" };

            s = Add("course", "20003", "八年级英语上册 Module 1 名师讲解", "h2", "八年级英语上册Module1名师讲解", "2024-02-05 10:00:00");
            Describe(s, "8", "3", "4", "2", "E2", "978-7-5135-00001-5", "视频学习机H2", "名师讲解课文重点句型和语法。");
            At(s, "视频学习机H2", "视频学习机H2", "名校课堂", "八年级", "英语", "外研版", "名校课堂\\黄冈中学\\英语\\", "1").Chapters = new string[] { "八年级上册", "Module 1", "How to learn English" };

            s = Add("course", "20004", "七年级数学上册 第三章 一元一次方程", "h2", "七年级数学上册第三章一元一次方程", "2099-03-11 10:00:00");
            Describe(s, "7", "2", "1", "1", "E1", "978-7-107-00003-7", "视频学习机H2", "方程的解法与实际问题。");
            s.Revision = 2;
            At(s, "视频学习机H2", "视频学习机H2", "同步课堂", "七年级", "数学", "人教版", "同步课堂\\七年级\\数学\\", "3").Chapters = new string[] { "七年级上册", "第三章 一元一次方程", "3.1 从算式到方程" };

            s = Add("course", "30001", "高一物理必修1 第一章 运动的描述", "book3", "高一物理必修1第一章运动的描述", "2024-02-10 11:00:00");
            Describe(s, "10", "4", "1", "0", "E1", "978-7-107-00004-4", "BOOK3", "质点、参考系、速度和加速度。");
            At(s, "BOOK3", "BOOK3", "同步课堂", "高一", "物理", "人教版", "学习\\同步课堂\\高一物理\\", "1").Chapters = new string[] { "必修1", "第一章 运动的描述", "1.1 质点 参考系" };

            s = Add("course", "30002", "高一化学必修1 第一章 从实验学化学", "book3", "高一化学必修1第一章从实验学化学", "2024-02-12 11:00:00");
            Describe(s, "10", "5", "1", "0", "E1", "978-7-107-00005-1", "BOOK3", "化学实验基本方法与物质的量。");
            At(s, "BOOK3", "BOOK3", "同步课堂", "高一", "化学", "人教版", "学习\\同步课堂\\高一化学\\", "1").Chapters = new string[] { "必修1", "第一章 从实验学化学", "1.1 化学实验基本方法" };

            s = Add("recommend", "40001", "中考数学专题 函数与图像", "recommend", "中考数学专题函数与图像", "2024-02-15 12:00:00");
            Describe(s, "9", "2", "", "1", "", "", "视频学习机H2|BOOK3", "");
            Place p = At(s, "推荐课程", "推荐课程", "中考课程", "数学", "数学", "", "名校课堂\\中考专题", "1");
            p.OrderNum = "1";
            p.Title = "函数与图像";
            p.Info = "从图像读出函数的性质$中考数学必考内容";

            s = Add("recommend", "40002", "中考英语专题 完形填空", "recommend", "中考英语专题完形填空", "2024-02-16 12:00:00");
            Describe(s, "9", "3", "", "2", "", "", "视频学习机H2|BOOK3", "");
            p = At(s, "推荐课程", "推荐课程", "中考课程", "英语", "英语", "", "名校课堂\\中考专题", "2");
            p.OrderNum = "2";
            p.Title = "完形填空";
            p.Info = "上下文线索与常见考点$中考英语高分技巧";

            s = Add("recommend", "40003", "中考数学专题 几何证明", "recommend", "中考数学专题几何证明", "2024-03-13 12:00:00");
            Describe(s, "9", "2", "", "1", "", "", "视频学习机H2|BOOK3", "");
            s.Revision = 2;
            p = At(s, "推荐课程", "推荐课程", "中考课程", "数学", "数学", "", "名校课堂\\中考专题", "3");
            p.OrderNum = "3";
            p.Title = "几何证明";
            p.Info = "辅助线的添法$中考数学压轴题";

            s = Add("book", "50001", "安徒生童话选", "books", "安徒生童话选", "2024-01-05 08:00:00");
            s.Machines = "BOOK3|视频学习机H2";
            s.Content = "丑小鸭、卖火柴的小女孩等童话的电子书。";

            s = Add("video", "60001", "学习方法讲座 第1讲 如何预习", "video", "学习方法讲座第1讲如何预习", "2024-01-08 08:00:00");
            s.Ext = "wav";
            s.Content = "预习的步骤和方法。";
            At(s, "视频播放", "视频播放", "免费视频电脑播放", "学习方法", "", "", "视频\\学习方法\\", "1");

            s = Add("video", "60002", "学习方法讲座 第2讲 如何复习", "video", "学习方法讲座第2讲如何复习", "2024-01-09 08:00:00");
            s.Ext = "wav";
            s.Content = "复习计划与错题整理。";
            At(s, "视频播放", "视频播放", "免费视频电脑播放", "学习方法", "", "", "视频\\学习方法\\", "2");

            s = Add("soft", "70001", "T800 点读笔驱动程序", "soft", "T800点读笔驱动程序", "2024-01-03 08:00:00");
            s.Content = "连接电脑时使用的驱动程序。";
            At(s, "SOFTTOOLS", "机器系统或软件", "T800", "驱动程序", "", "", "", "1");

            s = Add("soft", "70002", "视频学习机H2 词典更新包", "soft", "视频学习机H2词典更新包", "2024-01-04 08:00:00");
            s.Content = "内置词典的词库更新。";
            At(s, "SOFTTOOLS", "机器系统或软件", "视频学习机H2", "词典", "", "", "系统\\词典\\", "1");
        }
        /// <summary>
        /// A course of a MulituePublish publisher carries no chapters itself: the heading rows of its chapters come right
        /// before it in its node, one per level (that level's column set; the heading is its FILEID's FILENAME in
        /// 资料BBK), added with the course. The node's rows are numbered again in that order (SN).
        /// </summary>
        private static void AddHeadings()
        {
            Dictionary<string, Sample> headings = new Dictionary<string, Sample>();
            Dictionary<string, int> next = new Dictionary<string, int>();
            foreach (Sample s in samples.FindAll(x => x.Kind.Equals("course")))
            {
                foreach (Place p in s.Places)
                {
                    if (Array.IndexOf(MultiPublish, p.Nodes[1]) < 0)
                    {
                        continue;
                    }
                    string node = p.Table + ";" + string.Join(";", p.Nodes);
                    int sn = next.ContainsKey(node) ? next[node] : 1;
                    for (int level = 0; level < 3; level++)
                    {
                        string key = s.Revision + "/" + level + p.Chapters[level];
                        if (!headings.ContainsKey(key))
                        {
                            headings[key] = Add("chapter", (21001 + headings.Count).ToString(), p.Chapters[level], null, null, s.AddTime);
                            headings[key].Revision = s.Revision;
                        }
                        Place heading = At(headings[key], p.Table, p.Nodes[0], p.Nodes[1], p.Nodes[2], p.Nodes[3], p.Nodes[4], p.MachinePath, (sn++).ToString("00"));
                        heading.Chapters[level] = p.Chapters[level];
                        heading.AddTime = s.AddTime;
                    }
                    p.Chapters = new string[] { "", "", "" };
                    p.Sn = (sn++).ToString("00");
                    next[node] = sn;
                }
            }
        }
        #endregion

        #region 课件文件
        private static string Url(Sample sample, int revision)
        {
            return Server + "courses/" + sample.Folder + "/" + Uri.EscapeDataString(sample.FileOf(revision) + "." + sample.Ext);
        }

        private static string PathOf(Sample sample, int revision)
        {
            return Path.Combine(server, "courses", sample.Folder, sample.FileOf(revision) + "." + sample.Ext);
        }

        private static void WriteCourseFiles()
        {
            foreach (Sample sample in samples.FindAll(x => !x.Kind.Equals("chapter")))
            {
                for (int revision = sample.Revision; revision <= 2; revision++)
                {
                    string file = PathOf(sample, revision);
                    Directory.CreateDirectory(Path.GetDirectoryName(file));
                    string text = sample.Name + (revision == 2 && sample.NewFile != null ? "（修订版）" : "") + "\r\n" + sample.Content + "\r\n";
                    if (sample.Ext.Equals("wav"))
                    {
                        System.IO.File.WriteAllBytes(file, Wav(int.Parse(sample.Id)));
                    }
                    else
                    {
                        string time = sample.AddTimeOf(revision);
                        string name = sample.FileOf(revision);
                        List<KeyValuePair<string, byte[]>> entries = new List<KeyValuePair<string, byte[]>>();
                        entries.Add(new KeyValuePair<string, byte[]>(name + ".txt", Encoding.UTF8.GetBytes(text)));
                        if (sample.Kind.Equals("course") || sample.Kind.Equals("recommend"))
                        {
                            entries.Add(new KeyValuePair<string, byte[]>(name + ".htm", Encoding.UTF8.GetBytes(
                                "<html><head><meta charset=\"utf-8\"><title>" + sample.Name + "</title></head><body><h1>" + sample.Name + "</h1><p>" + sample.Content + "</p></body></html>\r\n")));
                            entries.Add(new KeyValuePair<string, byte[]>(name + ".wav", Wav(int.Parse(sample.Id))));
                        }
                        ZipEntries(file, DateTime.Parse(time), entries);
                    }
                    byte[] data = System.IO.File.ReadAllBytes(file);
                    sizes[file] = ByteFormatter.convertFileSize(data.Length);
                    using (MD5 md5 = MD5.Create())
                    {
                        md5s[file] = BitConverter.ToString(md5.ComputeHash(data)).Replace("-", "").ToLowerInvariant();
                    }
                }
                if (!sample.Kind.Equals("soft"))
                {
                    System.IO.File.WriteAllBytes(Path.Combine(server, "courses", sample.Folder, sample.Id + ".png"), Png(160, 120, int.Parse(sample.Id)));
                }
            }
        }

        private static void WriteWebFiles(string server)
        {
            string[][] files =
            {
                new string[] { "9001", "七年级数学期中测试卷", "试卷", "七年级", "数学", "人民教育出版社", "人教版", "7", "视频学习机H2|BOOK3", "期中复习用的测试卷和答案。" },
                new string[] { "9002", "八年级英语单词表", "学习资料", "八年级", "英语", "外语教学与研究出版社", "外研版", "8", "视频学习机H2|BOOK3", "按单元整理的单词和例句。" },
                new string[] { "9003", "三年级英语儿歌", "学习资料", "三年级", "英语", "人民教育出版社", "人教版", "3", "T800", "配合课文的英语儿歌歌词。" },
            };
            string folder = Path.Combine(server, "web");
            Directory.CreateDirectory(folder);
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Indent = true;
            using (XmlWriter writer = XmlWriter.Create(Path.Combine(folder, "index.xml"), settings))
            {
                writer.WriteStartElement("Files");
                foreach (string[] f in files)
                {
                    string file = Path.Combine(folder, f[1] + ".zip");
                    ZipEntries(file, DateTime.Parse(RevisionTime[1]), new List<KeyValuePair<string, byte[]>>
                    {
                        new KeyValuePair<string, byte[]>(f[1] + ".txt", Encoding.UTF8.GetBytes(f[1] + "\r\n" + f[9] + "\r\n"))
                    });
                    writer.WriteStartElement("File");
                    writer.WriteAttributeString("FileId", f[0]);
                    writer.WriteAttributeString("FileName", f[1]);
                    writer.WriteAttributeString("FileUrl", "web/" + f[1] + ".zip");
                    writer.WriteAttributeString("FileSize", ByteFormatter.convertFileSize(new FileInfo(file).Length));
                    writer.WriteAttributeString("FileUpdateTime", RevisionTime[1]);
                    writer.WriteAttributeString("MachineIds", f[8]);
                    writer.WriteAttributeString("Node2", f[2]);
                    writer.WriteAttributeString("Node3", f[3]);
                    writer.WriteAttributeString("Node4", f[4]);
                    writer.WriteAttributeString("FilePublish", f[5]);
                    writer.WriteAttributeString("FileVersion", f[6]);
                    writer.WriteAttributeString("FileGrade", f[7]);
                    writer.WriteAttributeString("FileContext", f[9]);
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();
            }
        }
        #endregion

        #region 目录文件
        private static Dictionary<string, string> ReadStatements(string file)
        {
            Dictionary<string, string> statements = new Dictionary<string, string>();
            foreach (Match m in Regex.Matches(System.IO.File.ReadAllText(file, Encoding.UTF8), @"-- file: (\S+)\n(.*?)(?=-- file:|\z)", RegexOptions.Singleline))
            {
                statements[m.Groups[1].Value] = m.Groups[2].Value;
            }
            return statements;
        }

        /// <summary>
        /// Writes the catalogue of one revision into folder and returns the file names.
        /// </summary>
        private static List<string> WriteCatalogue(string folder, int revision, Dictionary<string, string> statements)
        {
            // The program reads 资料课程BBK once and checks no update of it: every revision's recommended material is
            // in the seed, and a newer 推荐课程 lists it.
            List<Sample> current = samples.FindAll(x => x.Revision <= revision || x.Kind.Equals("recommend"));
            Dictionary<string, List<object[]>> rows = new Dictionary<string, List<object[]>>();
            foreach (string table in new string[] { "资料BBK", "CONTENT", "EDITION", "SearchFileLib", "资料课程BBK", "资料BOOKSBBK", "推荐课程", "T800", "视频学习机H2", "BOOK3", "LectureUrl", "BBKDownloadSum" })
            {
                rows[table] = new List<object[]>();
            }
            foreach (Sample s in current)
            {
                if (s.Kind.Equals("chapter"))
                {
                    rows["资料BBK"].Add(new object[] { s.Id, s.Name, "", s.AddTime, "0", "", "0", "", "", "", "0", "", "", "", "", "", "", "" });
                    foreach (Place p in s.Places)
                    {
                        rows[p.Table].Add(new object[] { p.Nodes[0], p.Nodes[1], p.Nodes[2], p.Nodes[3], p.Nodes[4], s.Id, "", p.MachinePath, p.Sn, p.Chapters[0], p.Chapters[1], p.Chapters[2], p.AddTime, "0" });
                    }
                    continue;
                }
                string url = des.EncryptString(Url(s, revision));
                string file = s.FileOf(revision) + "." + s.Ext;
                string size = sizes[PathOf(s, revision)];
                string md5 = md5s[PathOf(s, revision)];
                string addTime = s.AddTimeOf(revision);
                string overwrite = revision == 2 && s.NewFile != null ? "1" : "0";
                if (s.Kind.Equals("course"))
                {
                    rows["资料BBK"].Add(new object[] { s.Id, s.Name, size, addTime, s.Teacher, url, overwrite, s.Grade, s.PublishNo, s.Subject, "0", s.FileOf(revision), s.Isbn, s.Edition, "C" + s.Id, s.Machines, md5, s.Id + ".png" });
                    rows["CONTENT"].Add(new object[] { "C" + s.Id, s.Content });
                    rows["SearchFileLib"].Add(new object[] { s.Id, s.Name, file, url, s.Machines, "1" });
                }
                else if (s.Kind.Equals("recommend"))
                {
                    rows["资料课程BBK"].Add(new object[] { s.Id, s.Name, size, addTime, s.Teacher, url, s.Grade, s.Machines, s.Subject, "0", md5, s.Id + ".png" });
                }
                else if (s.Kind.Equals("book"))
                {
                    rows["资料BOOKSBBK"].Add(new object[] { s.Id, s.Name, size, addTime, url, s.Machines, "0", md5 });
                }
                foreach (Place p in s.Places)
                {
                    if (s.Kind.Equals("course"))
                    {
                        rows[p.Table].Add(new object[] { p.Nodes[0], p.Nodes[1], p.Nodes[2], p.Nodes[3], p.Nodes[4], s.Id, url, p.MachinePath, p.Sn, p.Chapters[0], p.Chapters[1], p.Chapters[2], addTime, "0" });
                    }
                    else if (s.Kind.Equals("recommend") && s.Revision <= revision)
                    {
                        rows["推荐课程"].Add(new object[] { p.Nodes[0], p.Nodes[1], p.Nodes[2], p.Nodes[3], p.Nodes[4], p.MachinePath, s.Id, url, p.Sn, p.OrderNum, p.Title, p.Info, addTime, "0" });
                    }
                }
            }
            rows["EDITION"].Add(new object[] { "E1", "人教版" });
            rows["EDITION"].Add(new object[] { "E2", "外研版" });

            List<string> names = new List<string>();
            foreach (KeyValuePair<string, string> statement in statements)
            {
                if (statement.Key.Equals("BBKDownloadSum.EDBC"))
                {
                    continue;
                }
                WriteDatabase(Path.Combine(folder, statement.Key), statement.Value, rows);
                names.Add(statement.Key);
            }

            List<string[]> stats = new List<string[]>();
            foreach (string code in new string[] { "101", "102", "103", "4", "5", "17951" })
            {
                stats.Add(new string[] { code, RevisionTime[revision], revision == 1 ? "2024-02-01 08:00:00" : RevisionTime[1] });
            }
            WriteXml(Path.Combine(folder, "MACHINETYPE.EDBC"), "MachineTypes", "MachineType", new string[] { "ID", "TYPENAME", "TYPECODE", "MACHINENAME" }, new List<string[]>(Models));
            WriteXml(Path.Combine(folder, "Stat.EDBC"), "Stats", "Stat", new string[] { "CODE", "LASTUPDATETIME", "PREVIOUSUPDATETIME" }, stats);
            WriteXml(Path.Combine(folder, "TeacherDescribe.EDBC"), "TeacherDescribes", "TeacherDescribe", new string[] { "ID", "NAME", "SCHOOL", "BASEINTRO", "DESCRIBE", "PHOTOPATH", "SEX", "GRADE", "SUBJECT" }, new List<string[]>(Teachers));
            WriteXml(Path.Combine(folder, "SOFTTOOLS.EDBC"), "SoftToolss", "SoftTools", SoftColumns, ItemRows(current, "soft", revision, SoftColumns));
            WriteXml(Path.Combine(folder, "视频播放.EDBC"), "视频播放s", "视频播放", VideoColumns, ItemRows(current, "video", revision, VideoColumns));
            names.AddRange(new string[] { "MACHINETYPE.EDBC", "Stat.EDBC", "TeacherDescribe.EDBC", "SOFTTOOLS.EDBC", "视频播放.EDBC" });

            foreach (string name in names)
            {
                rows["BBKDownloadSum"].Add(new object[] { name, RevisionTime[revision] });
            }
            WriteDatabase(Path.Combine(folder, "BBKDownloadSum.EDBC"), statements["BBKDownloadSum.EDBC"], rows);
            names.Insert(0, "BBKDownloadSum.EDBC");
            return names;
        }

        private static readonly string[] SoftColumns = { "NODE1", "NODE2", "NODE3", "NODE4", "NODE5", "NODE6", "MACHINEPATH", "FILENAME", "FILEID", "FILESIZE", "ADDTIME", "EXTNAME", "SCHOOL", "TEACHERNAME", "TEACHERDESCRIPTION", "ISBN", "EDITION", "PICPATH", "CONTENT", "FILEPATH", "ISOVERRIDE", "ISDEL", "GRADE", "SN", "SUBJECT", "PUBLISHNO", "CHAPTERS_0", "CHAPTERS_1", "CHAPTERS_2", "MD5CRYPT" };
        private static readonly string[] VideoColumns = { "NODE1", "NODE2", "NODE3", "NODE4", "NODE5", "NODE6", "MACHINEPATH", "PCPATH", "FILENAME", "FILEID", "FILESIZE", "ADDTIME", "EXTNAME", "SCHOOL", "TEACHERNAME", "TEACHERDESCRIPTION", "ISBN", "EDITION", "PICPATH", "CONTENT", "FILEPATH", "ISOVERRIDE", "GRADE", "SN", "SUBJECT", "ISDEL", "CHAPTERS_0", "CHAPTERS_1", "CHAPTERS_2", "MD5CRYPT" };

        private static List<string[]> ItemRows(List<Sample> current, string kind, int revision, string[] columns)
        {
            List<string[]> result = new List<string[]>();
            foreach (Sample s in current.FindAll(x => x.Kind.Equals(kind)))
            {
                Place p = s.Places[0];
                Dictionary<string, string> v = new Dictionary<string, string>();
                for (int i = 0; i < 5; i++)
                {
                    v["NODE" + (i + 1)] = p.Nodes[i];
                }
                v["MACHINEPATH"] = p.MachinePath;
                v["FILENAME"] = s.Name;
                v["FILEID"] = s.Id;
                v["FILESIZE"] = sizes[PathOf(s, revision)];
                v["ADDTIME"] = s.AddTimeOf(revision);
                v["EXTNAME"] = s.Ext;
                v["PICPATH"] = kind.Equals("video") ? s.Id + ".png" : "";
                v["CONTENT"] = s.Content;
                v["FILEPATH"] = des.EncryptString(Url(s, revision));
                v["ISOVERRIDE"] = "0";
                v["ISDEL"] = "0";
                v["SN"] = p.Sn;
                v["MD5CRYPT"] = md5s[PathOf(s, revision)];
                string[] row = new string[columns.Length];
                for (int i = 0; i < columns.Length; i++)
                {
                    row[i] = v.ContainsKey(columns[i]) ? v[columns[i]] : "";
                }
                result.Add(row);
            }
            return result;
        }

        private static void WriteDatabase(string file, string statements, Dictionary<string, List<object[]>> rows)
        {
            using (SqliteConnection connection = new SqliteConnection("Data Source=" + file))
            {
                connection.Open();
                string sql = Regex.Replace(statements, "^--.*$", "", RegexOptions.Multiline);
                using (SqliteTransaction transaction = connection.BeginTransaction())
                {
                    foreach (string create in sql.Split(';'))
                    {
                        if (create.Trim().Length == 0)
                        {
                            continue;
                        }
                        using (SqliteCommand command = new SqliteCommand(create, connection, transaction))
                        {
                            command.ExecuteNonQuery();
                        }
                        string table = Regex.Match(create, @"create table (\S+)").Groups[1].Value;
                        foreach (object[] row in rows[table])
                        {
                            Insert(connection, transaction, table, row);
                        }
                    }
                    transaction.Commit();
                }
            }
        }

        private static void Insert(SqliteConnection connection, SqliteTransaction transaction, string table, object[] row)
        {
            StringBuilder text = new StringBuilder("insert into [" + table + "] values (");
            for (int i = 0; i < row.Length; i++)
            {
                text.Append(i == 0 ? "@p0" : ", @p" + i);
            }
            using (SqliteCommand command = new SqliteCommand(text.Append(")").ToString(), connection, transaction))
            {
                for (int i = 0; i < row.Length; i++)
                {
                    command.Parameters.AddWithValue("@p" + i, row[i]);
                }
                command.ExecuteNonQuery();
            }
        }

        private static void WriteXml(string file, string rootName, string rowName, string[] columns, List<string[]> rows)
        {
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Indent = true;
            settings.NewLineHandling = NewLineHandling.Entitize;
            using (XmlWriter writer = XmlWriter.Create(file, settings))
            {
                writer.WriteStartElement(rootName);
                foreach (string[] row in rows)
                {
                    writer.WriteStartElement(rowName);
                    for (int i = 0; i < columns.Length; i++)
                    {
                        writer.WriteElementString(columns[i], row[i]);
                    }
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();
            }
        }
        #endregion

        #region ZIP、WAV、PNG
        private static void Zip(string zipFile, int revision, string folder, params string[] names)
        {
            List<KeyValuePair<string, byte[]>> entries = new List<KeyValuePair<string, byte[]>>();
            foreach (string name in names)
            {
                entries.Add(new KeyValuePair<string, byte[]>(name, System.IO.File.ReadAllBytes(Path.Combine(folder, name))));
            }
            ZipEntries(zipFile, DateTime.Parse(RevisionTime[revision]), entries);
        }

        private static void ZipEntries(string zipFile, DateTime time, List<KeyValuePair<string, byte[]>> entries)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(zipFile));
            using (FileStream stream = new FileStream(zipFile, FileMode.Create))
            using (ZipArchive archive = new ZipArchive(stream, ZipArchiveMode.Create))
            {
                foreach (KeyValuePair<string, byte[]> entry in entries)
                {
                    ZipArchiveEntry zipEntry = archive.CreateEntry(entry.Key, CompressionLevel.Optimal);
                    zipEntry.LastWriteTime = time;
                    using (Stream output = zipEntry.Open())
                    {
                        output.Write(entry.Value, 0, entry.Value.Length);
                    }
                }
            }
        }

        /// <summary>
        /// A quarter second of a tone (8 kHz, 8 bit, mono), its pitch taken from the id.
        /// </summary>
        private static byte[] Wav(int id)
        {
            int count = 2000;
            double frequency = 400 + (id % 7) * 60;
            using (MemoryStream stream = new MemoryStream())
            using (BinaryWriter writer = new BinaryWriter(stream))
            {
                writer.Write(Encoding.ASCII.GetBytes("RIFF"));
                writer.Write(36 + count);
                writer.Write(Encoding.ASCII.GetBytes("WAVEfmt "));
                writer.Write(16);
                writer.Write((short)1);
                writer.Write((short)1);
                writer.Write(8000);
                writer.Write(8000);
                writer.Write((short)1);
                writer.Write((short)8);
                writer.Write(Encoding.ASCII.GetBytes("data"));
                writer.Write(count);
                for (int i = 0; i < count; i++)
                {
                    writer.Write((byte)(128 + (int)(60 * Math.Sin(2 * Math.PI * frequency * i / 8000))));
                }
                writer.Flush();
                return stream.ToArray();
            }
        }

        /// <summary>
        /// A flat preview picture with a border; its colour taken from the id.
        /// </summary>
        private static byte[] Png(int width, int height, int id)
        {
            byte[] fill = { (byte)(150 + id % 7 * 15), (byte)(170 + id % 5 * 15), (byte)(200 + id % 3 * 20) };
            byte[] raw = new byte[(width * 3 + 1) * height];
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    bool border = x == 0 || y == 0 || x == width - 1 || y == height - 1;
                    for (int c = 0; c < 3; c++)
                    {
                        raw[y * (width * 3 + 1) + 1 + x * 3 + c] = border ? (byte)100 : fill[c];
                    }
                }
            }
            using (MemoryStream png = new MemoryStream())
            {
                png.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A }, 0, 8);
                byte[] header = new byte[13];
                BigEndian(header, 0, (uint)width);
                BigEndian(header, 4, (uint)height);
                header[8] = 8;
                header[9] = 2;
                Chunk(png, "IHDR", header);
                Chunk(png, "IDAT", ZlibCompress(raw));
                Chunk(png, "IEND", new byte[0]);
                return png.ToArray();
            }
        }

        private static byte[] ZlibCompress(byte[] data)
        {
            using (MemoryStream output = new MemoryStream())
            {
                output.WriteByte(0x78);
                output.WriteByte(0x9C);
                using (DeflateStream deflate = new DeflateStream(output, CompressionLevel.Optimal, true))
                {
                    deflate.Write(data, 0, data.Length);
                }
                uint a = 1, b = 0;
                foreach (byte d in data)
                {
                    a = (a + d) % 65521;
                    b = (b + a) % 65521;
                }
                byte[] adler = new byte[4];
                BigEndian(adler, 0, (b << 16) | a);
                output.Write(adler, 0, 4);
                return output.ToArray();
            }
        }

        private static void Chunk(Stream png, string type, byte[] data)
        {
            byte[] length = new byte[4];
            BigEndian(length, 0, (uint)data.Length);
            png.Write(length, 0, 4);
            byte[] body = new byte[4 + data.Length];
            Encoding.ASCII.GetBytes(type).CopyTo(body, 0);
            data.CopyTo(body, 4);
            png.Write(body, 0, body.Length);
            uint crc = 0xFFFFFFFF;
            foreach (byte d in body)
            {
                crc ^= d;
                for (int k = 0; k < 8; k++)
                {
                    crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
                }
            }
            byte[] check = new byte[4];
            BigEndian(check, 0, crc ^ 0xFFFFFFFF);
            png.Write(check, 0, 4);
        }

        private static void BigEndian(byte[] target, int offset, uint value)
        {
            target[offset] = (byte)(value >> 24);
            target[offset + 1] = (byte)(value >> 16);
            target[offset + 2] = (byte)(value >> 8);
            target[offset + 3] = (byte)value;
        }
        #endregion
    }
}
