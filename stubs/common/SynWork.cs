// Stand-in for the maker's common library (SynWork), written from this program's calls.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Mono.Data.Sqlite;

namespace common
{
    /// <summary>
    /// 把解压好的资料按型号的存放路径复制到学习机。学习机的盘符根（如 "G:\"）在这里是设置的学习机目录
    /// （Config/Syn.ini [Device] Folder，相对程序目录，默认 Devices）下以盘符命名的目录。
    /// 排队的资料依次在一个线程中复制；同步完的资料记入学习机的 synFileInfo。
    /// </summary>
    public class SynWork
    {
        public delegate void SynErrorEventHandler(object sender, SynWorkErrorEventArges e);

        public delegate void SynOverEventHandler(object sender, SynWorkOverEventArges e);

        public delegate void SynShowEventHandler(object sender, SynWorkShowEventArges e);

        public class SynWorkErrorEventArges : EventArgs
        {
            public SynWorkErrorEventArges(string disk, string error)
            {
                this.Disk = disk;
                this.Error = error;
            }

            public string Disk { get; private set; }

            public string Error { get; private set; }
        }

        /// <summary>
        /// 一个盘的资料同步完（Disk 为盘符根），或全部同步完（Disk 为 ""）
        /// </summary>
        public class SynWorkOverEventArges : EventArgs
        {
            public SynWorkOverEventArges(string disk)
            {
                this.Disk = disk;
            }

            public string Disk { get; private set; }
        }

        /// <summary>
        /// 同步进度：Source 正复制的文件名，Destination 它在盘中的路径；FileDegree 该文件、TotalDegree 该资料的百分比
        /// </summary>
        public class SynWorkShowEventArges : EventArgs
        {
            public SynWorkShowEventArges(string source, string disk, string destination, int fileDegree, int totalDegree)
            {
                this.Source = source;
                this.Disk = disk;
                this.Destination = destination;
                this.FileDegree = fileDegree;
                this.TotalDegree = totalDegree;
            }

            public string Source { get; private set; }

            public string Disk { get; private set; }

            public string Destination { get; private set; }

            public int FileDegree { get; private set; }

            public int TotalDegree { get; private set; }
        }

        private class SynItem
        {
            public string Type;
            public string Id;
            public string Disk;
            public string FileName;
            public bool Cover;
            public bool Ended;
        }

        public event SynErrorEventHandler SynError;

        public event SynOverEventHandler SynOver;

        public event SynShowEventHandler SynShow;

        /// <summary>
        /// 正在同步的盘符根 → 还没同步完的资料数
        /// </summary>
        public Dictionary<string, int> synToAllDisk = new Dictionary<string, int>();

        /// <summary>
        /// 排队同步的资料编号
        /// </summary>
        public List<string> diskDpress = new List<string>();

        private readonly object synLock = new object();
        private readonly List<SynItem> synList = new List<SynItem>();
        /// <summary>
        /// 暂停的盘符根（"" 为全部）
        /// </summary>
        private readonly List<string> stopDisks = new List<string>();
        private SynItem current;
        private Thread synThread;

        /// <summary>
        /// 设置的学习机目录，以目录分隔符结尾
        /// </summary>
        internal static string DevicesFolder()
        {
            string folder = new ReadSynIni().ReadIniKeys("Device", "Folder");
            return Path.Combine(Application.StartupPath, folder.Length == 0 ? "Devices" : folder).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
        }

        /// <summary>
        /// 盘符根（如 "G:\"）对应的学习机目录，以目录分隔符结尾
        /// </summary>
        internal static string DiskFolder(string disk)
        {
            return Path.Combine(DevicesFolder(), disk.Substring(0, 1).ToUpper()) + Path.DirectorySeparatorChar;
        }

        /// <summary>
        /// 资料（解压记录中的编号 id）排队同步到 disk 上型号 type 的存放路径；cover 为假时盘上大小相同的文件不再复制
        /// </summary>
        public void AddSynList(string type, string id, string disk, string fileName, bool cover)
        {
            SynItem item = new SynItem();
            item.Type = type;
            item.Id = id;
            item.Disk = disk;
            item.FileName = fileName;
            item.Cover = cover;
            lock (this.synLock)
            {
                this.synList.Add(item);
                this.diskDpress.Add(id);
                int count;
                this.synToAllDisk.TryGetValue(disk, out count);
                this.synToAllDisk[disk] = count + 1;
                if (this.synThread == null)
                {
                    this.synThread = new Thread(this.SynThread);
                    this.synThread.IsBackground = true;
                    this.synThread.Start();
                }
            }
        }

        /// <summary>
        /// 暂停 disk（"" 为全部）的同步
        /// </summary>
        public void stopSyn(string disk)
        {
            lock (this.synLock)
            {
                if (!this.stopDisks.Contains(disk))
                {
                    this.stopDisks.Add(disk);
                }
            }
        }

        /// <summary>
        /// 继续 disk（"" 为全部）的同步
        /// </summary>
        public void goonSyn(string disk)
        {
            lock (this.synLock)
            {
                if (disk.Equals(""))
                {
                    this.stopDisks.Clear();
                }
                else
                {
                    this.stopDisks.Remove(disk);
                }
                Monitor.PulseAll(this.synLock);
            }
        }

        /// <summary>
        /// 终止 disk（"" 为全部）的同步：排队的资料不再同步，正复制的文件删去
        /// </summary>
        public void endSyn(string disk)
        {
            List<string> overDisks = new List<string>();
            lock (this.synLock)
            {
                foreach (SynItem item in this.synList.ToArray())
                {
                    if (disk.Equals("") || item.Disk.Equals(disk))
                    {
                        this.synList.Remove(item);
                        if (this.Finish(item))
                        {
                            overDisks.Add(item.Disk);
                        }
                    }
                }
                if (this.current != null && (disk.Equals("") || this.current.Disk.Equals(disk)))
                {
                    this.current.Ended = true;
                }
                this.goonSyn(disk);
            }
            foreach (string overDisk in overDisks)
            {
                this.OnSynOver(overDisk);
            }
        }

        private void SynThread()
        {
            while (true)
            {
                SynItem item;
                lock (this.synLock)
                {
                    if (this.synList.Count == 0)
                    {
                        this.synThread = null;
                        break;
                    }
                    item = this.synList[0];
                    this.synList.RemoveAt(0);
                    this.current = item;
                }
                bool done = false;
                try
                {
                    done = this.SynOne(item);
                }
                catch (Exception ex)
                {
                    this.OnSynError(item.Disk, "同步“" + item.FileName + "”出错：" + ex.Message);
                }
                if (done)
                {
                    new synFileInfo().setFinishSynFileInfo(item.FileName, item.Disk, item.Id, true);
                }
                bool over;
                lock (this.synLock)
                {
                    this.current = null;
                    over = this.Finish(item);
                }
                if (over)
                {
                    this.OnSynOver(item.Disk);
                }
            }
            this.OnSynOver("");
        }

        /// <summary>
        /// 资料出队；它的盘没有别的资料时为真
        /// </summary>
        private bool Finish(SynItem item)
        {
            this.diskDpress.Remove(item.Id);
            this.synToAllDisk[item.Disk]--;
            if (this.synToAllDisk[item.Disk] == 0)
            {
                this.synToAllDisk.Remove(item.Disk);
                return true;
            }
            return false;
        }

        /// <summary>
        /// 复制一个资料的文件；全部复制完为真
        /// </summary>
        private bool SynOne(SynItem item)
        {
            string root = DiskFolder(item.Disk);
            List<string[]> files = this.SynFiles(item);
            if (files.Count == 0)
            {
                this.OnSynError(item.Disk, "“" + item.FileName + "”没有可同步到 " + item.Type + " 的文件");
                return false;
            }
            long total = 0;
            foreach (string[] file in files)
            {
                total += new FileInfo(file[0]).Length;
            }
            long done = 0;
            byte[] buffer = new byte[64 * 1024];
            foreach (string[] file in files)
            {
                string target = root + file[1];
                long length = new FileInfo(file[0]).Length;
                if (!item.Cover && File.Exists(target) && new FileInfo(target).Length == length)
                {
                    done += length;
                    this.OnSynShow(item.Disk, file, 100, Degree(done, total));
                    continue;
                }
                if (!this.WaitGoon(item))
                {
                    return false;
                }
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                bool ended = false;
                using (FileStream input = File.OpenRead(file[0]))
                using (FileStream output = File.Create(target))
                {
                    long fileDone = 0;
                    int read;
                    while (!ended && (read = input.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        output.Write(buffer, 0, read);
                        fileDone += read;
                        done += read;
                        this.OnSynShow(item.Disk, file, Degree(fileDone, length), Degree(done, total));
                        ended = !this.WaitGoon(item);
                    }
                    if (length == 0)
                    {
                        this.OnSynShow(item.Disk, file, 100, Degree(done, total));
                    }
                }
                if (ended)
                {
                    File.Delete(target);
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// 暂停时等到继续；终止时为假
        /// </summary>
        private bool WaitGoon(SynItem item)
        {
            lock (this.synLock)
            {
                while (!item.Ended && (this.stopDisks.Contains("") || this.stopDisks.Contains(item.Disk)))
                {
                    Monitor.Wait(this.synLock);
                }
                return !item.Ended;
            }
        }

        private static int Degree(long done, long total)
        {
            return total == 0 ? 100 : (int)(done * 100 / total);
        }

        /// <summary>
        /// 资料的解压记录（depression.EDBC）中适用于型号的文件：{ 电脑上的路径, 盘中的路径 }。
        /// 型号在 machineIds 中的序号对应 machinePath 中的存放路径（一个型号的两个路径以 Util.DoubleMachinePath() 分隔）；
        /// 解压在该路径下的文件，和直接在解压目录下的文件（讲义），复制到盘中该路径下。
        /// </summary>
        private List<string[]> SynFiles(SynItem item)
        {
            List<string[]> files = new List<string[]>();
            using (SqliteConnection connection = new OleDBProviderHelper(EnvironmentDirectory.GetEnvironmentDirectory() + "depression.EDBC").Open())
            {
                string destDirectory;
                string[] folders;
                using (SqliteCommand command = new SqliteCommand("select destDirectory, machineIds, machinePath from headItem where sourceId=@p0", connection))
                {
                    command.Parameters.AddWithValue("@p0", item.Id);
                    using (SqliteDataReader reader = command.ExecuteReader())
                    {
                        if (!reader.Read())
                        {
                            return files;
                        }
                        destDirectory = reader[0].ToString();
                        int index = Array.IndexOf(reader[1].ToString().Split(Util.MachineIdsPathSourceIdsSplit(), StringSplitOptions.None), item.Type);
                        string[] paths = reader[2].ToString().Split(Util.MachineIdsPathSourceIdsSplit(), StringSplitOptions.None);
                        if (index < 0 || index >= paths.Length)
                        {
                            return files;
                        }
                        folders = paths[index].Split(new string[] { Util.DoubleMachinePath() }, StringSplitOptions.None);
                    }
                }
                for (int i = 0; i < folders.Length; i++)
                {
                    string folder = folders[i].Trim('\\', '/').Replace('\\', Path.DirectorySeparatorChar);
                    folders[i] = folder.Length == 0 ? "" : folder + Path.DirectorySeparatorChar;
                }
                using (SqliteCommand command = new SqliteCommand("select dirAddPathValue, fileName from fileItem where sourceId=@p0", connection))
                {
                    command.Parameters.AddWithValue("@p0", item.Id);
                    using (SqliteDataReader reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            string directory = reader[0].ToString();
                            foreach (string folder in folders)
                            {
                                if (directory.Equals(folder) || directory.Equals(""))
                                {
                                    files.Add(new string[] { destDirectory + directory + reader[1], folder + reader[1] });
                                }
                            }
                        }
                    }
                }
            }
            return files;
        }

        private void OnSynShow(string disk, string[] file, int fileDegree, int totalDegree)
        {
            if (this.SynShow != null)
            {
                this.SynShow(this, new SynWorkShowEventArges(Path.GetFileName(file[0]), disk, file[1], fileDegree, totalDegree));
            }
        }

        private void OnSynOver(string disk)
        {
            if (this.SynOver != null)
            {
                this.SynOver(this, new SynWorkOverEventArges(disk));
            }
        }

        private void OnSynError(string disk, string error)
        {
            if (this.SynError != null)
            {
                this.SynError(this, new SynWorkErrorEventArges(disk, error));
            }
        }
    }
}
