/*
 * Tests the device sync. Each test unpacks course packages through DepressInterface.Depress into a
 * temporary home, makes a device folder with a model.txt under the folder Syn.ini names, and
 * queues courses on a SynWork. SynWork reports progress through SynShow and each finished disk
 * through SynOver with the disk name. The end of all work comes as a SynOver with an empty disk,
 * which sets allOver. The constructor points Syn.ini at this test's devices folder, and Dispose
 * restores the old value or deletes the file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using BBKEDUSoftApp;
using common;
using GARRANIXDepressLibrary;
using Xunit;

namespace MyDownloader.Tests
{
    /// <summary>
    /// Finished courses unpacked by the program (depression.EDBC in a temporary HOME) are synced to a
    /// device folder under the folder named in Config/Syn.ini [Device] Folder.
    /// </summary>
    [Collection("UserData")]
    public class SyncTests : IDisposable
    {
        private readonly string home;
        private readonly string devices;
        /// <summary>
        /// This file is in the program folder and shared with ScreenTests; the UserData collection
        /// keeps those tests from running at the same time.
        /// </summary>
        private readonly string synIni = Path.Combine(Application.StartupPath, "Config", "Syn.ini");
        private readonly string oldFolder;
        private readonly bool hadSynIni;
        private readonly List<SynWork.SynWorkShowEventArges> shows = new List<SynWork.SynWorkShowEventArges>();
        private readonly List<string> overs = new List<string>();
        /// <summary>
        /// Set by the SynOver whose Disk is empty, which marks the end of all queued work.
        /// </summary>
        private readonly ManualResetEvent allOver = new ManualResetEvent(false);

        public SyncTests()
        {
            this.home = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(this.home);
            Environment.SetEnvironmentVariable("HOME", this.home);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(this.home, ".config"));
            // Each test starts from the depression.EDBC shipped with the test output, copied into
            // the program's environment folder under the new home.
            File.Copy(Path.Combine(Path.GetDirectoryName(new Uri(typeof(SyncTests).Assembly.CodeBase).LocalPath), "Config", "EDBLKData", "depression.EDBC"), EnvironmentDirectory.GetEnvironmentDirectory() + "depression.EDBC");
            this.devices = Path.Combine(this.home, "devices");
            this.hadSynIni = File.Exists(this.synIni);
            // The old Folder value is kept so Dispose can write it back.
            this.oldFolder = new ReadSynIni().ReadIniKeys("Device", "Folder");
            new ReadSynIni().WriteIniKeys("Device", "Folder", this.devices);
        }

        public void Dispose()
        {
            if (this.hadSynIni)
            {
                new ReadSynIni().WriteIniKeys("Device", "Folder", this.oldFolder);
            }
            else
            {
                File.Delete(this.synIni);
            }
            Directory.Delete(this.home, true);
        }

        /// <summary>
        /// Unpacks a course package with one entry through the program's unpack step.
        /// </summary>
        private void Course(string id, string entry, int size, string machineIds, string machinePath)
        {
            // Packages are written under 下载 in the home, named after the course id.
            string package = Path.Combine(this.home, "下载", id + ".zip");
            Directory.CreateDirectory(Path.GetDirectoryName(package));
            using (ZipArchive archive = ZipFile.Open(package, ZipArchiveMode.Create))
            using (Stream stream = archive.CreateEntry(entry).Open())
            {
                // The entry holds size zero bytes, since only its length is checked on the device.
                stream.Write(new byte[size], 0, size);
            }
            SmartDownModel model = new SmartDownModel();
            model.Course = new Course();
            model.Course.Id = id;
            model.Course.Url = "http://127.0.0.1/course/" + id + ".zip";
            model.Course.FileName = "课程" + id;
            // Only .mp4 is listed for unpacking; machineIds and machinePath are passed through as
            // given.
            DepressInterface.Depress(package, new List<string> { ".mp4" }, model, machineIds, machinePath, "", "");
        }

        private SynWork Device(string letter, string model)
        {
            // A device is a folder named by its drive letter, with a model.txt that holds the
            // model name.
            Directory.CreateDirectory(Path.Combine(this.devices, letter));
            File.WriteAllText(Path.Combine(this.devices, letter, "model.txt"), model);
            SynWork synWork = new SynWork();
            synWork.SynShow += (sender, e) => this.shows.Add(e);
            synWork.SynOver += (sender, e) =>
            {
                this.overs.Add(e.Disk);
                // The empty disk arrives last, after each disk's own SynOver.
                if (e.Disk.Equals(""))
                {
                    this.allOver.Set();
                }
            };
            return synWork;
        }

        private string OnDevice(params string[] path)
        {
            // Builds the path a test expects on device G.
            return Path.Combine(this.devices, "G", Path.Combine(path));
        }

        [Fact]
        public void TwoFinishedCoursesArriveInTheModelsLayout()
        {
            // Course 3001 is for BOOK2 and T900, and its machinePath has one '|' part per model.
            // The T900 part names two folders split by '*'. The asserts expect lesson1 in both
            // 名校课堂\黄冈中学 and 视频课堂\备份, under its own video folder, and not in the BOOK2 part's 视频课堂.
            this.Course("3001", "video/lesson1.MP4", 200000, "BOOK2|T900", @"视频课堂|名校课堂\黄冈中学*视频课堂\备份");
            // The backslashes around 同步课堂 drop out: lesson2 is expected at 同步课堂\lesson2.MP4.
            this.Course("3002", "lesson2.MP4", 10, "T900", @"\同步课堂\");
            SynWork synWork = this.Device("G", "T900");

            synWork.AddSynList("T900", "3001", "G:\\", "课程3001", false);
            synWork.AddSynList("T900", "3002", "G:\\", "课程3002", false);

            Assert.True(this.allOver.WaitOne(10000));
            Assert.Equal(200000, new FileInfo(this.OnDevice("名校课堂", "黄冈中学", "video", "lesson1.MP4")).Length);
            Assert.Equal(200000, new FileInfo(this.OnDevice("视频课堂", "备份", "video", "lesson1.MP4")).Length);
            Assert.Equal(10, new FileInfo(this.OnDevice("同步课堂", "lesson2.MP4")).Length);
            Assert.False(Directory.Exists(this.OnDevice("视频课堂", "video")));
            // At 200000 bytes, lesson1 is reported part way through, with a FileDegree between 0
            // and 100, before its total reaches 100.
            Assert.Contains(this.shows, e => e.Disk == "G:\\" && e.Source == "lesson1.MP4" && e.FileDegree > 0 && e.FileDegree < 100);
            Assert.Equal(100, this.shows.FindLast(e => e.Source == "lesson1.MP4").TotalDegree);
            Assert.Equal(Path.Combine("同步课堂", "lesson2.MP4"), this.shows[this.shows.Count - 1].Destination);
            Assert.Equal(new List<string> { "G:\\", "" }, this.overs);
            // Both queues must be empty once everything has ended.
            Assert.Empty(synWork.synToAllDisk);
            Assert.Empty(synWork.diskDpress);
            XmlDocument record = new XmlDocument();
            record.Load(this.OnDevice("synConfig", "synFinishConfig.xml"));
            // synFinishConfig.xml on the device must mark course 3002 with flag 1.
            Assert.Equal("1", ((XmlElement)record.SelectSingleNode("/depress/file[@id='3002']")).GetAttribute("flag"));
        }

        [Fact]
        public void StopHoldsTheSyncUntilGoOnAndEndDropsWhatIsQueued()
        {
            this.Course("3001", "video/lesson1.MP4", 1000, "T900", "视频课堂");
            this.Course("3002", "lesson2.MP4", 1000, "T900", "同步课堂");
            SynWork synWork = this.Device("G", "T900");

            // Stopped before anything is queued, so the added course has to wait.
            synWork.stopSyn("");
            synWork.AddSynList("T900", "3001", "G:\\", "课程3001", false);
            // Half a second gives the worker time to copy if it were not held; no show and no file
            // prove that it is held.
            Thread.Sleep(500);
            Assert.Empty(this.shows);
            Assert.False(File.Exists(this.OnDevice("视频课堂", "video", "lesson1.MP4")));
            Assert.True(synWork.synToAllDisk.ContainsKey("G:\\"));

            synWork.goonSyn("");
            Assert.True(this.allOver.WaitOne(10000));
            Assert.True(File.Exists(this.OnDevice("视频课堂", "video", "lesson1.MP4")));

            this.allOver.Reset();
            synWork.stopSyn("");
            synWork.AddSynList("T900", "3002", "G:\\", "课程3002", false);
            // endSyn drops the queued 3002, yet the SynOver with an empty disk still arrives.
            synWork.endSyn("");
            Assert.True(this.allOver.WaitOne(10000));
            Assert.False(File.Exists(this.OnDevice("同步课堂", "lesson2.MP4")));
            Assert.Empty(synWork.synToAllDisk);
        }

        [Fact]
        public void ACourseWithNoFilesForTheModelIsReported()
        {
            // Made only for BOOK2, so a T900 device gets no files from it.
            this.Course("3001", "video/lesson1.MP4", 10, "BOOK2", "视频课堂");
            SynWork synWork = this.Device("G", "T900");
            string error = null;
            synWork.SynError += (sender, e) => error = e.Disk + e.Error;

            synWork.AddSynList("T900", "3001", "G:\\", "课程3001", false);

            Assert.True(this.allOver.WaitOne(10000));
            // The error must begin with the disk followed by the course name in quotes.
            Assert.StartsWith("G:\\“课程3001”", error);
            Assert.False(Directory.Exists(this.OnDevice("视频课堂")));
        }

        [Fact]
        public void ADeviceFolderAddedUnderTheSettingsFolderAppearsWithItsModel()
        {
            ScreenTests.ProgramFolder();
            using (SoftMainForm form = new SoftMainForm())
            {
                // Detached at once, so the form's screen takes no engine events during this test.
                ScreenTests.Detach((MyDownloader.App.UI.DownloaderUserControl)form.GetEnforcer());
                // No device folder exists yet, so no disks are known.
                Assert.Equal("", form.usbInfo.AllUSBDisk);

                Directory.CreateDirectory(Path.Combine(this.devices, "H"));
                Directory.CreateDirectory(Path.Combine(this.devices, "G"));
                // model.txt gives the model on its first line and a linked letter on its second.
                // The form should then report G as T900 linked to H, RemoveUSBDisk as H, and
                // AllUSBDisk as GH.
                File.WriteAllText(Path.Combine(this.devices, "G", "model.txt"), "T900\nH\n");
                // Polls up to 200 times at 50 ms, 10 s in all, since the form finds the folders in
                // the background.
                for (int i = 0; i < 200 && !(form.usbInfo.OurUSBDisk.ContainsKey("G") && form.usbInfo.UsbDiskLink.Count == 1); i++)
                {
                    Thread.Sleep(50);
                }
                Assert.Equal("T900", form.usbInfo.OurUSBDisk["G"]);
                Assert.Equal("H", form.usbInfo.UsbDiskLink["G"]);
                Assert.Equal("H", form.usbInfo.RemoveUSBDisk);
                Assert.Equal("GH", form.usbInfo.AllUSBDisk);

                Directory.Delete(Path.Combine(this.devices, "G"), true);
                // Deleting G must empty OurUSBDisk within 5 s.
                for (int i = 0; i < 100 && form.usbInfo.OurUSBDisk.Count > 0; i++)
                {
                    Thread.Sleep(50);
                }
                Assert.Empty(form.usbInfo.OurUSBDisk);
            }
        }
    }
}
