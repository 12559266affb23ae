// Stand-in for the maker's common library (Util), written from this program's calls.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;

namespace common
{
    /// <summary>
    /// 文字处理、年级/科目/出版社编码、分隔符和内存整理
    /// </summary>
    public class Util
    {
        private const string ChineseDigits = "零一二三四五六七八九";

        /// <summary>
        /// 推荐课程数据是否已读入内存
        /// </summary>
        public static bool isLoadRecormand;

        /// <summary>
        /// 年级名 → 年级编码
        /// </summary>
        public static Dictionary<string, string> GradeDictionary = new Dictionary<string, string>
        {
            { "一年级", "1" }, { "二年级", "2" }, { "三年级", "3" }, { "四年级", "4" }, { "五年级", "5" }, { "六年级", "6" },
            { "七年级", "7" }, { "八年级", "8" }, { "九年级", "9" }, { "高一", "10" }, { "高二", "11" }, { "高三", "12" },
            { "学龄前班", "17" }
        };

        /// <summary>
        /// 科目名 → 科目编码
        /// </summary>
        public static Dictionary<string, string> SubjectDictionary = new Dictionary<string, string>
        {
            { "语文", "1" }, { "数学", "2" }, { "英语", "3" }, { "物理", "4" }, { "化学", "5" },
            { "生物", "6" }, { "历史", "7" }, { "地理", "8" }, { "政治", "9" }
        };

        /// <summary>
        /// 出版社名 → 出版社编码
        /// </summary>
        public static Dictionary<string, string> PublishDictionary = new Dictionary<string, string>
        {
            { "人民教育出版社", "1" }, { "北京师范大学出版社", "2" }, { "江苏教育出版社", "3" }, { "外语教学与研究出版社", "4" },
            { "上海教育出版社 牛津大学出版社", "5" }, { "北京出版社 北京教育出版社", "6" }, { "湖南教育出版社/山东教育出版社", "7" },
            { "湖南少年儿童出版社", "8" }, { "西安交通大学音像出版社 西安交通大学出版社", "9" }, { "升级版步步高入学准备", "10" }
        };

        /// <summary>
        /// 多值字段（机型、机器路径、编号）的分隔符
        /// </summary>
        public static string MachineIdsPathSourceIds()
        {
            return "|";
        }

        public static string[] MachineIdsPathSourceIdsSplit()
        {
            return new string[] { MachineIdsPathSourceIds() };
        }

        /// <summary>
        /// 一个机型的两个存放路径之间的分隔符
        /// </summary>
        public static string DoubleMachinePath()
        {
            return "*";
        }

        /// <summary>
        /// 同步完成信息（路径与文件编号）的分隔符
        /// </summary>
        public static string[] DownloadFinishSynSplit()
        {
            return new string[] { "|" };
        }

        /// <summary>
        /// 全角转半角
        /// </summary>
        public static string ToDBC(string input)
        {
            char[] c = input.ToCharArray();
            for (int i = 0; i < c.Length; i++)
            {
                if (c[i] == 12288)
                {
                    c[i] = (char)32;
                }
                else if (c[i] > 65280 && c[i] < 65375)
                {
                    c[i] = (char)(c[i] - 65248);
                }
            }
            return new string(c);
        }

        /// <summary>
        /// 去掉名称中的 HTML 标记并还原字符实体
        /// </summary>
        public static string stripNameHtml(string name)
        {
            return HttpUtility.HtmlDecode(Regex.Replace(name, "<[^>]*>", ""));
        }

        /// <summary>
        /// 同 stripNameHtml，并去掉目录名中不允许的字符（保留路径分隔符）
        /// </summary>
        public static string stripDirectoryHtml(string directory)
        {
            return Regex.Replace(stripNameHtml(directory), "[:*?\"<>|]", "");
        }

        /// <summary>
        /// 型号名转为目录表名（也是目录数据文件名）：去掉空白和表名、文件名中不允许的字符
        /// </summary>
        public static string FromStringToTableNameString(string name)
        {
            return Regex.Replace(name, "[\\s.!`\\[\\]\\\\/:*?\"<>|]", "");
        }

        /// <summary>
        /// 章节标题：半角、去掉首尾空白
        /// </summary>
        public static string ChapterStringOperator(string fileName)
        {
            return ToDBC(fileName).Trim();
        }

        /// <summary>
        /// 中文数字转为阿拉伯数字，如 "十一" 为 "11"
        /// </summary>
        public static string FindChinaToNum(string chineseNumber)
        {
            string digits = chineseNumber.Replace("两", "二");
            if (digits.IndexOf('十') < 0 && digits.IndexOf('百') < 0)
            {
                StringBuilder sb = new StringBuilder();
                foreach (char ch in digits)
                {
                    sb.Append(ChineseDigits.IndexOf(ch));
                }
                return sb.ToString();
            }
            int total = 0;
            int current = 0;
            foreach (char ch in digits)
            {
                if (ch == '十')
                {
                    total += (current == 0 ? 1 : current) * 10;
                    current = 0;
                }
                else if (ch == '百')
                {
                    total += (current == 0 ? 1 : current) * 100;
                    current = 0;
                }
                else
                {
                    current = ChineseDigits.IndexOf(ch);
                }
            }
            return (total + current).ToString();
        }

        /// <summary>
        /// 文字中的中文数字都换成阿拉伯数字，如 "三年级" 为 "3年级"
        /// </summary>
        public static string chineserToNumbe(string text)
        {
            return Regex.Replace(text, "[零一二两三四五六七八九十百]+", m => FindChinaToNum(m.Value));
        }

        /// <summary>
        /// 文字中的阿拉伯数字都换成中文数字，如 "3年级" 为 "三年级"
        /// </summary>
        public static string NumberToChinese(string text)
        {
            return Regex.Replace(text, "[0-9]+", m => ToChinese(m.Value));
        }

        /// <summary>
        /// 年级数字的中文写法，如 8 为 "八"
        /// </summary>
        public static string FindGradeToString(int grade)
        {
            return ToChinese(grade.ToString());
        }

        /// <summary>
        /// 年级编码 → 年级名；不是已知编码时原样返回
        /// </summary>
        public static string GradeIntToString(string grade)
        {
            return FindNameByCode(GradeDictionary, grade);
        }

        /// <summary>
        /// 科目编码 → 科目名；不是已知编码时原样返回
        /// </summary>
        public static string FindIntToSubject(string subject)
        {
            return FindNameByCode(SubjectDictionary, subject);
        }

        /// <summary>
        /// 出版社编码 → 出版社名；不是已知编码时原样返回
        /// </summary>
        public static string FindPublishByNumber(string publishNo)
        {
            return FindNameByCode(PublishDictionary, publishNo);
        }

        /// <summary>
        /// 从节点名和文件名中找出科目，返回科目编码；找不到时为空
        /// </summary>
        public static string FindSubjectTostring(string node3, string node4, string node5, string fileName)
        {
            foreach (string text in new string[] { node3, node4, node5, fileName })
            {
                foreach (KeyValuePair<string, string> subject in SubjectDictionary)
                {
                    if (text != null && text.Contains(subject.Key))
                    {
                        return subject.Value;
                    }
                }
            }
            return "";
        }

        /// <summary>
        /// 能否读作数字（与 Access 的 IsNumeric 相同）
        /// </summary>
        public static bool IsNumeric(string text)
        {
            double value;
            return text != null && double.TryParse(text.Trim(), NumberStyles.Any, CultureInfo.InvariantCulture, out value);
        }

        /// <summary>
        /// 回收内存
        /// </summary>
        public static void setProcessWorkingSet()
        {
            GC.Collect();
        }

        /// <summary>
        /// 回收内存并等待终结器执行完
        /// </summary>
        public static void GCCollectionForProcess()
        {
            GC.Collect();
            GC.WaitForPendingFinalizers();
            GC.Collect();
        }

        private static string FindNameByCode(Dictionary<string, string> dictionary, string code)
        {
            foreach (KeyValuePair<string, string> item in dictionary)
            {
                if (item.Value.Equals(code))
                {
                    return item.Key;
                }
            }
            return code;
        }

        /// <summary>
        /// 0–99 写作 "零"…"九十九"，更大的数逐位写出
        /// </summary>
        private static string ToChinese(string number)
        {
            int n = int.Parse(number);
            if (n >= 100 || number.Length > 2)
            {
                StringBuilder sb = new StringBuilder();
                foreach (char ch in number)
                {
                    sb.Append(ChineseDigits[ch - '0']);
                }
                return sb.ToString();
            }
            if (n < 10)
            {
                return ChineseDigits[n].ToString();
            }
            return (n >= 20 ? ChineseDigits[n / 10].ToString() : "") + "十" + (n % 10 == 0 ? "" : ChineseDigits[n % 10].ToString());
        }
    }
}
