/*
 * Drives the real download screen of the main form in-process, with each test's user folders
 * redirected to a fresh temp home. The device folder setting in Config/Syn.ini is pointed at a
 * temp devices folder and restored afterwards. A WinForms timer clicks yes or no on every visible
 * MyMessageBox and records its text in asked, so modal questions neither block a test nor go
 * unchecked. Screen builds a SoftMainForm, shows it and pumps messages until initialisation ends.
 * Tests then invoke private handlers by reflection and use ScreenTests.Pump to wait for screen
 * fields, the shared CommonDownClass lists or the files StandInServer writes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using BBKEDUSoftApp;
using common;
using CommControl;
using MyDownloader.App.UI;
using MyDownloader.Core.UI;
using MyDownloader.DownService;
using Xunit;

namespace MyDownloader.Tests
{
    /// <summary>
    /// Jobs run from the download screen as the main form holds it: the device disk picker and
    /// chart, the options dialog, feedback, the download log and the shutdown question. Courses come
    /// from stubs/server.py; devices are folders under the folder named in Config/Syn.ini.
    /// </summary>
    [Collection("UserData")]
    public class JobTests : IClassFixture<StandInServer>, IDisposable
    {
        private readonly StandInServer server;
        private readonly string home = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        private readonly string devices;
        private readonly string synIni = Path.Combine(Application.StartupPath, "Config", "Syn.ini");
        private readonly string oldFolder;
        private readonly bool hadSynIni;
        /// <summary>
        /// This is the static instance shared by the whole program, so its state carries over
        /// between tests. The constructor clears its lists.
        /// </summary>
        private readonly CommonDownClass down = DownloadGlobalStaticClass.commonDown;
        /// <summary>
        /// Every screen built is kept so that Dispose can detach each one.
        /// </summary>
        private readonly List<DownloaderUserControl> screens = new List<DownloaderUserControl>();
        /// <summary>
        /// This timer's Tick runs on the UI thread, and only while messages are pumped: inside a
        /// modal dialog loop or a ScreenTests.Pump wait.
        /// </summary>
        private readonly System.Windows.Forms.Timer answer = new System.Windows.Forms.Timer();
        private readonly List<string> asked = new List<string>();
        /// <summary>
        /// This decides whether the timer presses the box's AcceptButton or its CancelButton.
        /// </summary>
        private bool answerYes = true;

        public JobTests(StandInServer server)
        {
            this.server = server;
            // HOME and the XDG variables are set first, so the per-user folders resolve under the
            // temp home before anything reads them.
            Environment.SetEnvironmentVariable("HOME", this.home);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(this.home, ".config"));
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(this.home, ".local"));
            ScreenTests.ProgramFolder();
            new CommonSetSavePath().SetSaveFolder(Path.Combine(this.home, "files"));
            this.devices = Path.Combine(this.home, "devices");
            // Existence is recorded before WriteIniKeys can create the file, so Dispose knows
            // whether to restore the old value or delete the file.
            this.hadSynIni = File.Exists(this.synIni);
            this.oldFolder = new ReadSynIni().ReadIniKeys("Device", "Folder");
            new ReadSynIni().WriteIniKeys("Device", "Folder", this.devices);

            string catalogue = Path.Combine(this.home, "catalogue") + Path.DirectorySeparatorChar;
            Directory.CreateDirectory(catalogue);
            // The catalogue defines one machine type, T900, with code 1001. The log test relies on
            // this when it expects prodid 1001.
            File.WriteAllText(catalogue + "MACHINETYPE.EDBC", "<MachineTypes><MachineType><No>1</No><Type>点读机</Type><Code>1001</Code><Name>T900</Name></MachineType></MachineTypes>");
            this.down.excelDirectory = catalogue;
            this.down.excelPath = catalogue + "BBKDownloadSum.EDBC";
            // Downloaded-course lists left by earlier tests in the same process are emptied,
            // because down is static.
            foreach (MyTreeNode list in this.down.hasDowningMyTreeNode.SubNodeList)
            {
                list.SmartDownList.Clear();
                list.SmartDownDic.Clear();
            }

            this.answer.Interval = 100;
            this.answer.Tick += (s, e) =>
            {
                // The forms are copied to an array because clicking a button closes the box and
                // changes OpenForms during the loop.
                foreach (Form form in Application.OpenForms.Cast<Form>().ToArray())
                {
                    if (form is MyMessageBox && form.Visible)
                    {
                        // The text of the box's first control is recorded, and tests look for
                        // exact question strings in asked.
                        this.asked.Add(form.Controls[0].Text);
                        ((Button)(this.answerYes ? form.AcceptButton : form.CancelButton)).PerformClick();
                    }
                }
            };
            this.answer.Start();
        }

        public void Dispose()
        {
            // The timer is disposed first so that no box is clicked while the screens are being
            // detached.
            this.answer.Dispose();
            foreach (DownloaderUserControl screen in this.screens)
            {
                ScreenTests.Detach(screen);
            }
            if (this.hadSynIni)
            {
                new ReadSynIni().WriteIniKeys("Device", "Folder", this.oldFolder);
            }
            else
            {
                File.Delete(this.synIni);
            }
            // An IOException while deleting the temp home is ignored so that cleanup cannot fail
            // the test.
            try
            {
                Directory.Delete(this.home, true);
            }
            catch (IOException)
            {
            }
        }

        [Fact]
        public void TheDiskPickerAndChartShowTheDeviceFolders()
        {
            // Each device is a folder named by a drive letter holding model.txt. For example,
            // folder G with T900 is expected as picker key "T900(G)" with tag "G:\".
            Device("G", "T900");
            Device("H", "T800");
            DownloaderUserControl screen = this.Screen(out _);

            // zCMDiskShow is private, so it is invoked by reflection with fixed arguments before
            // showDiskShow.
            typeof(DownloaderUserControl).GetMethod("zCMDiskShow", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(screen, new object[] { 200, 300, 230, 8, 304, 0 });
            screen.showDiskShow();

            Dictionary<string, List<diskShowForSyn>> picker = ScreenTests.Member<Dictionary<string, List<diskShowForSyn>>>(screen, "listDiskSyn");
            Assert.NotNull(picker);
            Assert.Equal(new[] { "T800(H)", "T900(G)" }, picker.Keys.OrderBy(k => k));
            Assert.Equal("G:\\", picker["T900(G)"].Single().Tag);
            Disk_pieChart chart = ScreenTests.Member<Disk_pieChart>(screen, "disk_pieChart");
            // The chart total must be positive and no larger than the drive that holds the devices
            // folder.
            Assert.InRange(chart.AllDisk, 1, new DriveInfo(this.devices).TotalSize);
        }

        [Fact]
        public void OkInTheOptionsDialogAppliesTheQueueSize()
        {
            SoftMainForm form;
            this.Screen(out form);
            // An address is queued so that something is waiting. Once OK applies a maximum of 1,
            // IsThisFileStartNow is expected to be true.
            this.down.AddDownloadingList("http://127.0.0.1/queued");
            // The timer starts before the button click, so its Tick can find the visible
            // OptionsForm while the click is still inside the dialog.
            System.Windows.Forms.Timer ok = new System.Windows.Forms.Timer();
            ok.Interval = 200;
            ok.Tick += (s, e) =>
            {
                OptionsForm options = Application.OpenForms.OfType<OptionsForm>().FirstOrDefault(f => f.Visible);
                if (options != null)
                {
                    // Stopping first ensures the dialog is answered only once.
                    ok.Stop();
                    ((NumericUpDown)options.Controls.Find("nUDMaxCount", true)[0]).Value = 1;
                    typeof(OptionsForm).GetMethod("btnOK_Click", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(options, new object[] { null, null });
                }
            };
            ok.Start();

            ((Button)form.Controls.Find("btnOption", true)[0]).PerformClick();

            ok.Dispose();
            Assert.True(this.down.IsThisFileStartNow());
            // The queued address is removed so it does not stay in the static down for later
            // tests.
            this.down.PauseRemoveEndTurnOther("http://127.0.0.1/queued", PauseRemoveEndOperator.REMOVEOPERATOR);
        }

        [Fact]
        public void FeedbackFromTheButtonPanelReachesTheServer()
        {
            DownloaderUserControl screen = this.Screen(out _);
            string oldUrl = new ReadSynIni().ReadIniKeys("DownloadModel", "suggestURL");
            new ReadSynIni().WriteIniKeys("DownloadModel", "suggestURL", "http://127.0.0.1:" + this.server.Port + "/suggest");
            try
            {
                // The panel handler is invoked with the feedback button's text as its event
                // argument.
                typeof(DownloaderUserControl).GetMethod("btnBackPanel_BtnClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(screen, new object[] { null, new MyDownloader.App.BtnClickEventArgs("意见反馈") });
                // Single throws unless exactly one form has that title.
                Form feedback = Application.OpenForms.Cast<Form>().Single(f => f.Text == "SuggestWebBrowser");
                feedback.Controls.OfType<TextBox>().Single().Text = "同步太慢";
                feedback.Controls.OfType<Button>().Single().PerformClick();
                feedback.Close();
            }
            finally
            {
                new ReadSynIni().WriteIniKeys("DownloadModel", "suggestURL", oldUrl);
            }

            // The thank-you box is answered by the timer, which records its text.
            Assert.Contains("谢谢您的意见！", this.asked);
            string log = Path.Combine(this.DataFolder(), "suggest.jsonl");
            // The server writes each submission as a JSON line in suggest.jsonl.
            Assert.Contains("\"content\": \"同步太慢\"", File.ReadAllText(log));
        }

        [Fact]
        public void TheNewsPanelIsHandedTheNewsPageWhenOnline()
        {
            // The page is written into the server root so the configured news URL resolves.
            File.WriteAllText(Path.Combine(this.server.Root, "news.html"), "<title>新闻</title>");
            string url = "http://127.0.0.1:" + this.server.Port + "/news.html";
            string oldUrl = new ReadSynIni().ReadIniKeys("DownloadModel", "wwwNewsURL");
            new ReadSynIni().WriteIniKeys("DownloadModel", "wwwNewsURL", url);
            try
            {
                DownloaderUserControl screen = this.Screen(out _);

                // oldNewWebURL becomes the configured URL once the screen hands the news page to
                // its panel.
                ScreenTests.Pump(() => ScreenTests.Member<string>(screen, "oldNewWebURL") == url, 5000);
                Assert.Equal(url, ScreenTests.Member<string>(screen, "oldNewWebURL"));
            }
            finally
            {
                new ReadSynIni().WriteIniKeys("DownloadModel", "wwwNewsURL", oldUrl);
            }
        }

        [Fact]
        public void AFinishedDownloadIsLoggedOnTheServer()
        {
            DownloaderUserControl screen = this.Screen(out _);
            // Loading the machine types from the catalogue and selecting T900 is what makes the
            // logged prodid 1001.
            screen.LoadJixingExcel();
            screen.selectXinghao("T900");

            this.DownloadOne("31");

            string log = Path.Combine(this.DataFolder(), "downlog.jsonl");
            ScreenTests.Pump(() => File.Exists(log) && File.ReadAllText(log).Contains("\"downid\": \"31\""), 10000);
            // Last picks the newest entry, because the server's data folder is shared by the whole
            // test class.
            string entry = File.ReadAllLines(log).Last(l => l.Contains("\"downid\": \"31\""));
            Assert.Contains("\"prodid\": \"1001\"", entry);
            Assert.Contains("\"downcount\": \"1\"", entry);
        }

        [Fact]
        public void ShutdownIsAskedWhenTheLastDownloadEndsAndNoClearsTheBox()
        {
            SoftMainForm form;
            this.Screen(out form);
            // With auto close checked, answerYes set to false makes the timer press the cancel
            // button on the shutdown question.
            form.ChkBoxAutoClose.Checked = true;
            this.answerYes = false;
            // The question text is read from Syn.ini so it matches what the timer records.
            string question = new ReadSynIni().ReadIniKeys("DownloadModel", "ShutMachineContent");

            this.DownloadOne("32");

            // The question comes 5 s after the download ends.
            ScreenTests.Pump(() => !form.ChkBoxAutoClose.Checked, 15000);
            Assert.False(form.ChkBoxAutoClose.Checked);
            Assert.Contains(question, this.asked);
        }

        /// <summary>
        /// Queues one course package served by the stand-in server and waits until it is in 已下载.
        /// </summary>
        private void DownloadOne(string id)
        {
            string name = "c" + id + ".zip";
            // A real zip holding 100000 zero bytes is created in the server root for the download.
            using (ZipArchive zip = ZipFile.Open(Path.Combine(this.server.Root, name), ZipArchiveMode.Create))
            using (Stream entry = zip.CreateEntry("lesson/lesson.txt").Open())
            {
                entry.Write(new byte[100000], 0, 100000);
            }
            SmartDownModel model = new SmartDownModel();
            model.Course = new Course();
            model.Node1 = "T900";
            model.Node2 = "同步课堂";
            model.Course.Id = id;
            model.Course.FileName = "课程" + id;
            model.Course.FileSize = "100000";
            model.Course.Url = "http://127.0.0.1:" + this.server.Port + "/" + name;

            // CommonActionDown queues the model on the shared down.
            this.down.CommonActionDown(new List<SmartDownModel> { model });

            // SubNodeList[1] is the list checked for the finished course, with a wait of up to 30
            // s.
            ScreenTests.Pump(() => this.down.hasDowningMyTreeNode.SubNodeList[1].SmartDownList.Any(m => m.Course.Id == id), 30000);
            Assert.Contains(id, this.down.hasDowningMyTreeNode.SubNodeList[1].SmartDownList.Select(m => m.Course.Id));
        }

        /// <summary>
        /// Where the stand-in server keeps what the program sends.
        /// </summary>
        private string DataFolder()
        {
            // dataFolder is private in StandInServer, so it is read by reflection.
            return (string)typeof(StandInServer).GetField("dataFolder", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(this.server);
        }

        private void Device(string letter, string model)
        {
            Directory.CreateDirectory(Path.Combine(this.devices, letter));
            File.WriteAllText(Path.Combine(this.devices, letter, "model.txt"), model);
        }

        private DownloaderUserControl Screen(out SoftMainForm form)
        {
            form = new SoftMainForm();

            // GetEnforcer's result is cast to DownloaderUserControl, and the cast throws if it is
            // anything else.
            DownloaderUserControl screen = (DownloaderUserControl)form.GetEnforcer();
            form.Show();
            this.screens.Add(screen);
            // A null tmrInitControl field is taken as the end of the screen's initialisation.
            ScreenTests.Pump(() => ScreenTests.Member<object>(screen, "tmrInitControl") == null, 10000);
            return screen;
        }
    }
}
