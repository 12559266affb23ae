// Stand-in for the maker's unpack library GARRANIXDepressLibrary (DepressInterface), written from this program's calls.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using common;

namespace GARRANIXDepressLibrary
{
    /// <summary>
    /// 把下载完成的资料包（ZIP）按型号机器中的存放路径解压
    /// </summary>
    public static class DepressInterface
    {
        public static event EventHandler<DepressInterfaceEventArgs> DepressFinished;

        /// <summary>
        /// 包中扩展名在 extensions 中的文件解压到资料包旁与它同名的目录下，machinePath 中的每个存放路径
        /// （型号之间以 Util.MachineIdsPathSourceIds() 分隔，一个型号的两个路径以 Util.DoubleMachinePath() 分隔）
        /// 各一份，与机器中的目录相同；flag 为 "Y"（讲义）时资料包本身即是文件，不解压。
        /// 结果记入 depression.EDBC 后发出 DepressFinished；包不能读出时 FileRight 为假，不作记录。
        /// </summary>
        public static void Depress(string file, List<string> extensions, SmartDownModel smartDownModel, string machineIds, string machinePath, string attribute1, string flag)
        {
            DepressionNode node = new DepressionNode();
            HeadItem header = node.CurrentHeader;
            Course course = smartDownModel.Course;
            header.SourceName = Path.GetFileName(file);
            header.SourceDirectory = Path.GetDirectoryName(file) + Path.DirectorySeparatorChar;
            header.DestName = course.FileName;
            header.SourceId = course.Id;
            header.ExtendName = course.ExtName;
            header.School = course.School;
            header.Teacher = course.TeacherName;
            header.ISBN = course.ISBN;
            header.Edition = course.Edition.ContentText;
            header.PicPath = course.Pic;
            header.FileInformation = course.Content.ContentText;
            header.MachinePath = machinePath;
            header.MachineIds = machineIds;
            header.Attribute1 = new URLDESOperClass().EncryptString(course.Url);
            header.NetFileName = course.Url.Substring(course.Url.LastIndexOf("/") + 1);

            bool fileRight = true;
            try
            {
                header.Size = new FileInfo(file).Length.ToString();
                if (flag.Equals("Y"))
                {
                    header.DestDirectory = header.SourceDirectory;
                    node.FileItemPaths.Add("", new List<string> { header.SourceName });
                }
                else
                {
                    header.DestDirectory = Path.Combine(header.SourceDirectory, Path.GetFileNameWithoutExtension(file)) + Path.DirectorySeparatorChar;
                    Unpack(file, extensions, header.DestDirectory, machinePath, node.FileItemPaths);
                }
            }
            catch (Exception)
            {
                fileRight = false;
            }

            if (fileRight)
            {
                new DepressionConfigue().AppendScanFile(new List<DepressionNode> { node });
            }

            EventHandler<DepressInterfaceEventArgs> handler = DepressFinished;
            if (handler != null)
            {
                handler(null, new DepressInterfaceEventArgs(fileRight, node));
            }
        }

        private static void Unpack(string file, List<string> extensions, string destDirectory, string machinePath, Dictionary<string, List<string>> fileItemPaths)
        {
            using (ZipArchive archive = ZipFile.OpenRead(file))
            {
                foreach (string path in machinePath.Split(Util.MachineIdsPathSourceIdsSplit(), StringSplitOptions.None))
                {
                    foreach (string onePath in path.Split(new string[] { Util.DoubleMachinePath() }, StringSplitOptions.None))
                    {
                        string folder = onePath.Trim('\\', '/').Replace('\\', Path.DirectorySeparatorChar);
                        folder = folder.Length == 0 ? "" : folder + Path.DirectorySeparatorChar;
                        if (fileItemPaths.ContainsKey(folder))
                        {
                            continue;
                        }
                        List<string> names = new List<string>();
                        foreach (ZipArchiveEntry entry in archive.Entries)
                        {
                            string extension = Path.GetExtension(entry.Name).TrimStart('.');
                            if (entry.Name.Length == 0 || !extensions.Exists(e => e.TrimStart('.').Equals(extension, StringComparison.OrdinalIgnoreCase)))
                            {
                                continue;
                            }
                            string name = entry.FullName.Replace('\\', '/').Replace('/', Path.DirectorySeparatorChar);
                            string target = Path.Combine(destDirectory + folder, name);
                            Directory.CreateDirectory(Path.GetDirectoryName(target));
                            entry.ExtractToFile(target, true);
                            names.Add(name);
                        }
                        fileItemPaths.Add(folder, names);
                    }
                }
            }
        }
    }
}
