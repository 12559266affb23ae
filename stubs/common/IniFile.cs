// Stand-in for the maker's common library (INI reading and writing), written from this program's calls.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace common
{
    /// <summary>
    /// 读写 INI 文件（UTF-8）：[节] 下的 键=值
    /// </summary>
    internal static class IniFile
    {
        private static readonly object FileLock = new object();

        /// <summary>
        /// 读取键值；文件、节或键不存在时为空
        /// </summary>
        public static string Read(string file, string section, string key)
        {
            lock (FileLock)
            {
                if (!File.Exists(file))
                {
                    return "";
                }
                string current = null;
                foreach (string line in File.ReadAllLines(file, Encoding.UTF8))
                {
                    string text = line.Trim();
                    if (text.StartsWith("[") && text.EndsWith("]"))
                    {
                        current = text.Substring(1, text.Length - 2).Trim();
                    }
                    else if (section.Equals(current, StringComparison.OrdinalIgnoreCase) && text.IndexOf('=') > 0
                        && text.Substring(0, text.IndexOf('=')).Trim().Equals(key, StringComparison.OrdinalIgnoreCase))
                    {
                        return text.Substring(text.IndexOf('=') + 1).Trim();
                    }
                }
                return "";
            }
        }

        /// <summary>
        /// 写入键值：已有的键改写，没有的键加到节末，没有的节加到文件末
        /// </summary>
        public static void Write(string file, string section, string key, string value)
        {
            lock (FileLock)
            {
                List<string> lines = File.Exists(file) ? new List<string>(File.ReadAllLines(file, Encoding.UTF8)) : new List<string>();
                string current = null;
                int sectionEnd = -1;
                for (int i = 0; i < lines.Count; i++)
                {
                    string text = lines[i].Trim();
                    if (text.StartsWith("[") && text.EndsWith("]"))
                    {
                        current = text.Substring(1, text.Length - 2).Trim();
                        if (section.Equals(current, StringComparison.OrdinalIgnoreCase))
                        {
                            sectionEnd = i + 1;
                        }
                    }
                    else if (section.Equals(current, StringComparison.OrdinalIgnoreCase))
                    {
                        if (text.IndexOf('=') > 0 && text.Substring(0, text.IndexOf('=')).Trim().Equals(key, StringComparison.OrdinalIgnoreCase))
                        {
                            lines[i] = key + "=" + value;
                            File.WriteAllLines(file, lines.ToArray(), Encoding.UTF8);
                            return;
                        }
                        if (text.Length > 0)
                        {
                            sectionEnd = i + 1;
                        }
                    }
                }
                if (sectionEnd < 0)
                {
                    lines.Add("[" + section + "]");
                    sectionEnd = lines.Count;
                }
                lines.Insert(sectionEnd, key + "=" + value);
                Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(file)));
                File.WriteAllLines(file, lines.ToArray(), Encoding.UTF8);
            }
        }
    }
}
