/*
 * Tests the download screen inside a fresh main form against a small catalogue and an HttpListener
 * that serves one zip package for every course URL. The constructor points HOME and the XDG
 * folders at a temporary home, writes the catalogue files, clears the shared commonDown lists,
 * starts the listener and starts a timer that accepts message boxes. Each test gets a screen from
 * ChooseT900 or Screen and pumps the message loop with Pump until the screen or the engine reaches
 * a state. Dispose detaches every screen, removes this test's downloads and deletes the server's
 * ZIP files and the temporary home. The failures and delay fields let a test make Answer refuse or
 * slow its replies.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using BBKEDUSoftApp;
using common;
using MyDownloader.App.SingleInstancing;
using MyDownloader.App.UI;
using MyDownloader.Core;
using MyDownloader.Core.UI;
using MyDownloader.DownService;
using XPTable.Models;
using Xunit;

namespace MyDownloader.Tests
{
    /// <summary>
    /// The download screen as the main form holds it, over a small catalogue (model T900, courses
    /// 11 and 12 under 同步课堂;一年级;语文) whose course packages an HttpListener serves.
    /// </summary>
    [Collection("UserData")]
    public partial class ScreenTests : IClassFixture<StandInServer>, IDisposable
    {
        /// <summary>
        /// Dispose deletes the ZIP files a test put in this server's Root folder.
        /// </summary>
        private readonly StandInServer server;
        /// <summary>
        /// A fresh random folder for each test instance; it receives HOME, the XDG folders, the
        /// save folder and the catalogue, and Dispose deletes it.
        /// </summary>
        private readonly string home = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        private readonly HttpListener listener = new HttpListener();
        /// <summary>
        /// Base URL on a free loopback port; the course URLs in the catalogue start with it, and
        /// Downloads() filters the engine's shared queue by it.
        /// </summary>
        private readonly string prefix;
        /// <summary>
        /// Bytes of the zip that every request is answered with; the seeded Random makes them the
        /// same on every run, so a downloaded file can be compared with them.
        /// </summary>
        private readonly byte[] package;
        /// <summary>
        /// The shared static download state, which outlives each test; the constructor empties its
        /// lists.
        /// </summary>
        private readonly CommonDownClass down = DownloadGlobalStaticClass.commonDown;
        /// <summary>
        /// Every screen made by Screen, so Dispose can detach it and dispose its form.
        /// </summary>
        private readonly List<DownloaderUserControl> screens = new List<DownloaderUserControl>();
        /// <summary>
        /// A WinForms timer ticks on this thread only while messages are pumped, which Pump does
        /// with DoEvents.
        /// </summary>
        private readonly System.Windows.Forms.Timer answer = new System.Windows.Forms.Timer();
        /// <summary>
        /// Number of coming requests that get a 500. Answer decrements it per request: with 2, the
        /// first two requests fail and the third is served; int.MaxValue makes every request fail.
        /// </summary>
        private int failures;
        /// <summary>
        /// Milliseconds Answer sleeps after each 8192-byte chunk. A package of about 300000 bytes
        /// takes 37 chunks, so 50 gives roughly 1.9 s per download and 1000 roughly 37 s.
        /// </summary>
        private int delay;

        /// <summary>
        /// The environment variables are set before anything else, so code that reads them
        /// afterwards in this process finds the temporary home.
        /// </summary>
        public ScreenTests(StandInServer server)
        {
            this.server = server;
            Environment.SetEnvironmentVariable("HOME", this.home);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(this.home, ".config"));
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(this.home, ".local"));
            ProgramFolder();
            new CommonSetSavePath().SetSaveFolder(Path.Combine(this.home, "files"));

            // Binding port 0 lets the system pick a free port; the probe is stopped so the
            // HttpListener can take that port.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            this.prefix = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
            probe.Stop();
            this.listener.Prefixes.Add(this.prefix);
            this.listener.Start();
            // Requests on the listener are handed to Answer.
            TestHttp.Serve(this.listener, this.Answer);
            using (MemoryStream stream = new MemoryStream())
            {
                // The stream is left open by the archive, and the archive is disposed before
                // ToArray, so the bytes taken hold a complete zip.
                using (ZipArchive zip = new ZipArchive(stream, ZipArchiveMode.Create, true))
                using (Stream entry = zip.CreateEntry("lesson/lesson.txt").Open())
                {
                    byte[] text = new byte[300000];
                    new Random(3).NextBytes(text);
                    entry.Write(text, 0, text.Length);
                }
                this.package = stream.ToArray();
            }

            // The trailing separator is needed because the screen's paths are built by appending
            // file names to excelDirectory.
            string catalogue = Path.Combine(this.home, "catalogue") + Path.DirectorySeparatorChar;
            Directory.CreateDirectory(catalogue);
            // One model, T900, with code 1001; the browser-request test names the model by that
            // code.
            File.WriteAllText(catalogue + "MACHINETYPE.EDBC", "<MachineTypes><MachineType><No>1</No><Type>点读机</Type><Code>1001</Code><Name>T900</Name></MachineType></MachineTypes>");
            URLDESOperClass des = new URLDESOperClass();
            string added = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            // Courses 11 and 12 with encrypted package URLs; course 11's CONTENT value c11 refers
            // to the CONTENT row written into APPENDBBK next.
            DatabaseTests.CreateDatabase(catalogue + "资料BBK.EDBC",
                "create table 资料BBK (FILENAME text, FILEID text, FILESIZE text, ADDTIME text, TEACHERNAME text, FILEPATH text, ISOVERRIDE text, GRADE text, PUBLISHNO text, SUBJECT text, ISDEL text, INNERFILENAME text, ISBN text, EDITION text, CONTENT text, MACHINES text)",
                "insert into 资料BBK values ('第一课','11','300K','" + added + "','0','" + des.EncryptString(this.prefix + "c/one.zip") + "','0','1','1','1','0','','','','c11','T900')",
                "insert into 资料BBK values ('第二课','12','300K','" + added + "','0','" + des.EncryptString(this.prefix + "c/two.zip") + "','0','1','1','1','0','','','','','T900')",
                "create table LectureUrl (FILEID text, LectureUrl text)");
            DatabaseTests.CreateDatabase(catalogue + "APPENDBBK.EDBC", "create table CONTENT (ID text, CONTENT text)", "insert into CONTENT values ('c11', '课文朗读')", "create table EDITION (ID text, EDITION text)");
            // Places both courses under T900, 同步课堂, 一年级, 语文, ordered by SN 1 and 2.
            DatabaseTests.CreateDatabase(catalogue + "T900.EDBC",
                "create table T900 (NODE1 text, NODE2 text, NODE3 text, NODE4 text, NODE5 text, FILEID text, MACHINEPATH text, SN text, chapters_0 text, chapters_1 text, chapters_2 text, ADDTIME text, FILEPATH text)",
                "insert into T900 values ('T900','同步课堂','一年级','语文','','11','同步课堂','1','','','','2020-01-01','" + des.EncryptString(this.prefix + "c/one.zip") + "')",
                "insert into T900 values ('T900','同步课堂','一年级','语文','','12','同步课堂','2','','','','2020-01-01','" + des.EncryptString(this.prefix + "c/two.zip") + "')");
            // commonDown is static, so lists filled by an earlier test would otherwise show up in
            // this one.
            this.down.allBBKFileDic.Clear();
            foreach (MyTreeNode list in this.down.hasDowningMyTreeNode.SubNodeList)
            {
                list.SmartDownList.Clear();
                list.SmartDownDic.Clear();
            }
            // From here the screen reads its catalogue from the temporary folder.
            this.down.excelDirectory = catalogue;
            this.down.excelPath = catalogue + "BBKDownloadSum.EDBC";

            // Questions the screen asks (MyMessageBox) are answered yes.
            this.answer.Interval = 100;
            // OpenForms is copied first because clicking a box's button can close it while the
            // collection is being walked.
            this.answer.Tick += (s, e) =>
            {
                foreach (Form form in Application.OpenForms.Cast<Form>().ToArray())
                {
                    // Only visible message boxes are answered, through their AcceptButton.
                    if (form is CommControl.MyMessageBox && form.Visible)
                    {
                        ((Button)form.AcceptButton).PerformClick();
                    }
                }
            };
            this.answer.Start();
        }

        /// <summary>
        /// The timer stops first so it clicks nothing while forms are disposed; each screen is
        /// detached before its form is disposed, so engine events no longer reach disposed
        /// controls.
        /// </summary>
        public void Dispose()
        {
            this.answer.Dispose();
            foreach (DownloaderUserControl screen in this.screens)
            {
                Detach(screen);
                screen.ParentForm.Dispose();
            }
            // This test's downloads leave the queue, so a later test does not see them restart.
            foreach (Downloader d in this.Downloads().ToArray())
            {
                // Each download of this test, picked by URL prefix, is taken out of the queue and
                // of the engine.
                this.down.PauseRemoveEndTurnOther(d.ResourceLocation.URL, PauseRemoveEndOperator.REMOVEOPERATOR);
                DownloadManager.Instance.RemoveDownloadFromRubbish(d, false);
            }
            // Closing the listener frees the port; requests after this get no answer.
            this.listener.Close();
            // A newer catalogue a test put on the server is not fetched by the next test.
            foreach (string zip in Directory.GetFiles(this.server.Root, "*.ZIP"))
            {
                File.Delete(zip);
            }
            // An IOException while deleting the temporary home is ignored, so the test's result
            // stands; the folder then stays in the temp directory.
            try
            {
                Directory.Delete(this.home, true);
            }
            catch (IOException)
            {
            }
        }

        /// <summary>
        /// The model node's text carries its course count in full-width parentheses, and child keys
        /// join the path with a semicolon.
        /// </summary>
        [Fact]
        public void ChoosingAModelFillsItsTreeFromTheCatalogue()
        {
            DownloaderUserControl screen = this.ChooseT900();

            TreeNode model = screen.TreeViewDataList.Nodes["T900"];
            Assert.Equal("T900（2）", model.Text);
            Assert.Equal("同步课堂（2）", model.Nodes["T900;同步课堂"].Text);
            Assert.Equal(new[] { "一年级" }, model.Nodes["T900;同步课堂"].Nodes.Cast<TreeNode>().Select(n => screen.getNodeTextByNodeText(n.Text)));
        }

        /// <summary>
        /// Each course row's Tag holds its course id, so the rows read as the ids in catalogue
        /// order.
        /// </summary>
        [Fact]
        public void SelectingANodeListsItsCourses()
        {
            DownloaderUserControl screen = this.ChooseT900();
            TreeNode grade = screen.TreeViewDataList.Nodes["T900"].Nodes["T900;同步课堂"].Nodes[0];

            screen.setCourseDetail(grade);

            Assert.Equal(new[] { "11", "12" }, Rows(screen).Select(r => r.Tag.ToString()));
        }

        /// <summary>
        /// Heading rows have no Tag, so their title is read from the second cell and course rows by
        /// Tag.
        /// </summary>
        [Fact]
        public void AMultiPublisherNodeListsItsCoursesUnderTheirChapters()
        {
            // A chapter heading row comes before each course.
            WithMultiPublisher(() =>
            {
                // The chapter entries 21 and 22 are added to 资料BBK with only a name, an id and
                // ISDEL.
                DatabaseTests.CreateDatabase(this.down.excelDirectory + "资料BBK.EDBC",
                    "insert into 资料BBK (FILENAME, FILEID, ISDEL) values ('第一单元', '21', '0'), ('第二单元', '22', '0')");
                // With SN 21=0, 11=1, 22=3 and 12 moved to 4, sorting by SN gives 21, 11, 22, 12,
                // which is the expected order of headings and courses.
                DatabaseTests.CreateDatabase(this.down.excelDirectory + "T900.EDBC", "update T900 set SN = '4' where FILEID = '12'",
                    "insert into T900 (NODE1, NODE2, NODE3, NODE4, NODE5, FILEID, SN, chapters_0) values ('T900','同步课堂','一年级','语文','','21','0','1'), ('T900','同步课堂','一年级','语文','','22','3','1')");
                DownloaderUserControl screen = this.ChooseT900();

                // The node passed is one level below the grade node used in
                // SelectingANodeListsItsCourses.
                screen.setCourseDetail(screen.TreeViewDataList.Nodes["T900"].Nodes["T900;同步课堂"].Nodes[0].Nodes[0]);

                Assert.Equal(new[] { "第一单元", "11", "第二单元", "12" }, screen.table.TableModel.Rows.Cast<Row>().Select(r => r.Tag == null ? r.Cells[1].Text : r.Tag.ToString()));
            });
        }

        /// <summary>
        /// Runs the action with 同步课堂 publishing several editions (Syn.ini MulituePublish), as
        /// a list grouped by chapter needs; Syn.ini is put back after.
        /// </summary>
        private static void WithMultiPublisher(System.Action action)
        {
            // The earlier text of Syn.ini, or null when it does not exist, is kept so the finally
            // block can restore the file or delete it.
            string synIni = Path.Combine(Application.StartupPath, "Config", "Syn.ini");
            string before = File.Exists(synIni) ? File.ReadAllText(synIni) : null;
            new ReadSynIni().WriteIniKeys("DownloadModel", "MulituePublish", "同步课堂");
            try
            {
                action();
            }
            finally
            {
                if (before == null)
                {
                    File.Delete(synIni);
                }
                else
                {
                    File.WriteAllText(synIni, before);
                }
            }
        }

        /// <summary>
        /// The ids are sorted because the two downloads finish in no fixed order.
        /// </summary>
        [Fact]
        public void TwoDownloadsBothEndInDownloaded()
        {
            DownloaderUserControl screen = this.ChooseT900();
            this.Download(screen);

            screen.setTabTableCourse("下载DownLoad;已下载");

            Assert.Equal(new[] { "11", "12" }, Rows(screen).Select(r => r.Tag.ToString()).OrderBy(t => t));
            foreach (Downloader d in this.Downloads())
            {
                // Each finished file must equal the served package byte for byte.
                Assert.Equal(this.package, File.ReadAllBytes(d.LocalFile));
            }
        }

        /// <summary>
        /// The first download's file is overwritten with zeros of the same length, so only its
        /// content is wrong.
        /// </summary>
        [Fact]
        public void APackageThatFailsItsCheckIsFetchedAgainWhole()
        {
            DownloaderUserControl screen = this.ChooseT900();
            this.Download(screen);
            string file = this.Downloads().First().LocalFile;
            File.WriteAllBytes(file, new byte[this.package.Length]);

            // What the unpacking does with a package whose content check fails.
            screen.ErrorFileReLoadAgain(new List<string> { file });

            // The read can throw while the file is held open for the refetch; that counts as not
            // yet done.
            Func<bool> whole = () =>
            {
                try
                {
                    return File.ReadAllBytes(file).SequenceEqual(this.package);
                }
                catch (IOException)
                {
                    return false;
                }
            };
            Pump(whole, 15000);
            // Pump returns quietly on timeout, so the condition is asserted once more.
            Assert.True(whole());
        }

        /// <summary>
        /// The course picture is given with a folder in its name.
        /// </summary>
        [Fact]
        public void ACoursePictureNamedWithAFolderIsFetchedToWhereItIsLookedFor()
        {
            SoftMainForm form;
            DownloaderUserControl screen = this.Screen(out form);
            SmartDownModel model = new SmartDownModel();
            model.Course = new Course();
            model.Course.Pic = "pics\\p11.png";
            model.Course.Url = this.prefix + "c/one.zip";

            string picture = screen.getImgSrc(model);
            try
            {
                Assert.True(File.Exists(picture));
            }
            finally
            {
                // The fetched picture and a p11.jpg beside it are deleted even when the assert
                // fails.
                File.Delete(picture);
                File.Delete(Path.Combine(Path.GetDirectoryName(picture), "p11.jpg"));
            }
        }

        [Fact]
        public void DownloadsTheServerRefusedEndWhenStartedAgain()
        {
            DownloaderUserControl screen = this.ChooseT900();
            // Every request now gets a 500, so both downloads should end in Error.
            this.failures = int.MaxValue;
            Check(screen);
            screen.StartSelections(null);
            Pump(() => this.Downloads().Count(d => d.State == DownloaderState.Error) == 2, 15000);
            Assert.Equal(2, this.Downloads().Count(d => d.State == DownloaderState.Error));

            // With failures at 0 the next request's decrement gives -1, so requests are served
            // again.
            this.failures = 0;
            // Started again once the rows show the error (the table is refreshed on its own timer).
            Pump(() =>
            {
                // Rows are ticked and started again on each pass, because the table only shows the
                // error after its own timer refreshes it.
                Check(screen);
                screen.StartSelections(null);
                return this.Downloads().All(d => d.State != DownloaderState.Error);
            }, 10000);
            this.Download(screen);
        }

        [Fact]
        public void FinishedDownloadsAreSavedToTheUsersDownloadDatabase()
        {
            // The user's download database lies under the environment directory that HOME now
            // points into.
            DownloaderUserControl screen = this.ChooseT900();
            this.Download(screen);

            string database = EnvironmentDirectory.GetEnvironmentDirectory() + "downloads.EDBC";
            List<string> saved = null;
            // Rows whose lf contains _DOWNLOADING_ are left out; the wait lasts until exactly two
            // rows remain.
            Pump(() => (saved = DatabaseTests.Column(database, "select sourceId from DownloadItem where lf not like '%_DOWNLOADING_%'")).Count == 2, 10000);

            Assert.Equal(new[] { "11", "12" }, saved.OrderBy(id => id));
        }

        [Fact]
        public void FinishedCoursesAreTheOnesPickedForSync()
        {
            DownloaderUserControl screen = this.ChooseT900();
            this.Download(screen);
            screen.setTabTableCourse("下载DownLoad;已下载");

            // The list is rebuilt when a finished course is unpacked: the rows are ticked again
            // until the picking sees them.
            List<SmartDownModel> picked = null;
            // Rows are ticked again on each pass because unpacking rebuilds the list and drops the
            // ticks.
            Pump(() =>
            {
                Check(screen);
                picked = screen.getSelectedSmartdownByOperator(ActionDownloaderOperator.Syn);
                return picked.Count == 2;
            }, 5000);

            Assert.Equal(new[] { "11", "12" }, picked.Select(m => m.Course.Id).OrderBy(id => id));
        }

        [Fact]
        public void DeleteAndRestoreMoveTheCourses()
        {
            DownloaderUserControl screen = this.ChooseT900();
            this.Download(screen);
            screen.setTabTableCourse("下载DownLoad;已下载");
            Check(screen);

            // Removing from 已下载 moves both courses to the third list, the one shown under 垃圾箱.
            screen.RemoveWithFileSelections(false);
            Pump(() => this.down.hasDowningMyTreeNode.SubNodeList[2].SmartDownList.Count == 2, 10000);
            Assert.Empty(this.down.hasDowningMyTreeNode.SubNodeList[1].SmartDownList);

            screen.setTabTableCourse("下载DownLoad;垃圾箱");
            Check(screen);
            // Restoring from 垃圾箱 moves them back to the second list.
            screen.ResumeSelectionData();
            Pump(() => this.down.hasDowningMyTreeNode.SubNodeList[1].SmartDownList.Count == 2, 10000);
            Assert.Empty(this.down.hasDowningMyTreeNode.SubNodeList[2].SmartDownList);
        }

        [Fact]
        public void ABrowserRequestReachesTheRunningScreenAndQueuesTheCourse()
        {
            DownloaderUserControl screen = this.ChooseT900();
            // The screen's autoStartMessage event is set before the request is sent.
            DownloaderUserControl.autoStartMessage.Set();

            ISingleInstanceEnforcer enforcer = ((SoftMainForm)screen.ParentForm).GetEnforcer();
            // machineId 1001 is T900's code in MACHINETYPE.EDBC, and fileIds names course 12 only.
            enforcer.OnMessageReceived(new MessageEventArgs(new[] { "course://download/?machineId=1001&fileIds=12" }));

            // The course may sit in either of the first two lists, so both are searched.
            Pump(() => this.down.hasDowningMyTreeNode.SubNodeList.Take(2).Any(n => n.SmartDownList.Count > 0), 15000);
            // The enforcer that received the message is the screen itself.
            Assert.Same(screen, enforcer);
            Assert.Equal(new[] { "12" }, this.down.hasDowningMyTreeNode.SubNodeList.Take(2).SelectMany(n => n.SmartDownList.ToArray()).Select(m => m.Course.Id));
        }

        [Fact]
        public void ADownloadPausedWhileTheScreenRefreshesEndsPausedAndStartsAgain()
        {
            DownloaderUserControl screen = this.ChooseT900();
            // Slow enough that neither ends before the pause.
            this.delay = 1000;
            Check(screen);
            screen.StartSelections(null);
            // Both downloads must be receiving data before the pause.
            Pump(() => this.Downloads().Count(d => d.Rate > 0) == 2, 15000);
            screen.setTabTableCourse("下载DownLoad;正下载");
            Check(screen);

            // 暂停 refreshes the rows at once; the timer's refreshes follow.
            screen.Pause();
            Pump(() =>
            {
                // Each pass calls the refresh the timer would make, so a refresh runs while the
                // downloads stop; done means every download is Paused and its main thread has
                // ended.
                screen.UpdateListThread(null);
                return this.Downloads().All(d => d.State == DownloaderState.Paused && d.GetMainThread() != null && !d.GetMainThread().IsAlive);
            }, 10000);
            Assert.All(this.Downloads(), d => Assert.Equal(DownloaderState.Paused, d.State));

            // With no delay, Download can start both again and wait for them to finish.
            this.delay = 0;
            this.Download(screen);
        }

        [Fact]
        public void TheRubbishBinIsKeptWhenTheMainFormClosesAndTheProgramStartsAgain()
        {
            // The close saves every download in the engine: as in the program, only this one's.
            foreach (Downloader d in DownloadManager.Instance.Downloads.ToArray())
            {
                // Every download in the engine is removed, not only this test's, because the close
                // saves all of them.
                DownloadManager.Instance.RemoveDownloadFromRubbish(d, false);
            }
            DownloaderUserControl screen = this.ChooseT900();
            // Slow enough that the courses end after their models are added, as they do from a real server.
            this.delay = 50;
            this.Download(screen);
            // The finish handler is done with both (they are saved as finished).
            Pump(() => this.Downloads().All(d => d.FinishedBefore), 10000);
            screen.setTabTableCourse("下载DownLoad;已下载");
            Check(screen);
            screen.RemoveWithFileSelections(false);
            Pump(() => this.down.hasDowningMyTreeNode.SubNodeList[2].SmartDownList.Count == 2, 10000);
            screen.setTabTableCourse("下载DownLoad;垃圾箱");
            // Only course 12 is ticked, so 11 stays in 垃圾箱 and 12 returns to 已下载.
            Rows(screen).First(r => r.Tag.ToString() == "12").Cells[0].Checked = true;
            screen.ResumeSelectionData();
            Pump(() => this.down.hasDowningMyTreeNode.SubNodeList[1].SmartDownList.Count == 1, 10000);

            // Closing the form saves the list; the screen leaves screens so Dispose does not
            // detach or dispose it again.
            screen.ParentForm.Close();
            this.screens.Remove(screen);
            Detach(screen);
            // A new start: an empty queue, then the list saved in downloads.EDBC.
            foreach (Downloader d in this.Downloads().ToArray())
            {
                DownloadManager.Instance.RemoveDownloadFromRubbish(d, false);
            }
            foreach (MyTreeNode list in this.down.hasDowningMyTreeNode.SubNodeList)
            {
                list.SmartDownList.Clear();
                list.SmartDownDic.Clear();
            }
            this.ChooseT900();
            // This is expected to bring back the list saved in downloads.EDBC, 11 in the third
            // list and 12 in the second.
            new MyDownloader.Extension.PersistedList.PersistedListExtension();

            Pump(() => this.down.hasDowningMyTreeNode.SubNodeList.Sum(n => n.SmartDownList.Count) == 2, 15000);
            Assert.Equal(new[] { "11" }, this.down.hasDowningMyTreeNode.SubNodeList[2].SmartDownList.Select(m => m.Course.Id));
            Assert.Equal(new[] { "12" }, this.down.hasDowningMyTreeNode.SubNodeList[1].SmartDownList.Select(m => m.Course.Id));
        }

        /// <summary>
        /// Loads the model list, selects T900 and waits until its node has children and the table
        /// shows two course rows; on timeout it returns without failing.
        /// </summary>
        private DownloaderUserControl ChooseT900()
        {
            SoftMainForm form;
            DownloaderUserControl screen = this.Screen(out form);
            screen.LoadJixingExcel();
            screen.selectXinghao("T900");
            Pump(() => screen.TreeViewDataList.Nodes.ContainsKey("T900") && screen.TreeViewDataList.Nodes["T900"].Nodes.Count > 0 && Rows(screen).Count() == 2, 15000);
            return screen;
        }

        /// <summary>
        /// Checks both courses in the catalogue view and starts them; returns when both are in 已下载.
        /// </summary>
        private void Download(DownloaderUserControl screen)
        {
            // Every tagged row of the current table is ticked before the start.
            Check(screen);
            screen.StartSelections(null);
            // Done when both are in 已下载 and known to suit T900 (their MachineIds).
            Pump(() => this.down.hasDowningMyTreeNode.SubNodeList[1].SmartDownList.Count == 2
                && this.Downloads().Count(d => ("|" + d.MachineIds + "|").Contains("|T900|")) == 2, 30000);
            Assert.Equal(2, this.down.hasDowningMyTreeNode.SubNodeList[1].SmartDownList.Count);
            // The first list must be empty once both have moved to 已下载.
            Assert.Empty(this.down.hasDowningMyTreeNode.SubNodeList[0].SmartDownList);
        }

        /// <summary>
        /// GetEnforcer hands back the form's screen; the form is shown and its messages are pumped
        /// for 300 ms so its load work runs before the test goes on.
        /// </summary>
        private DownloaderUserControl Screen(out SoftMainForm form)
        {
            // As at a program start: the screen before this one's software loader reset it.
            SoftMainForm.eventAddSoftNode.Set();
            form = new SoftMainForm();
            DownloaderUserControl screen = (DownloaderUserControl)form.GetEnforcer();
            form.Show();
            this.screens.Add(screen);
            Pump(() => false, 300);
            return screen;
        }

        /// <summary>
        /// Only downloads whose URL starts with this instance's prefix count, so downloads left by
        /// other tests on other ports are ignored.
        /// </summary>
        private IEnumerable<Downloader> Downloads()
        {
            return DownloadManager.Instance.Downloads.Where(d => d.ResourceLocation.URL.StartsWith(this.prefix));
        }

        private static IEnumerable<Row> Rows(DownloaderUserControl screen)
        {
            // Rows without a Tag are chapter headings and are left out.
            return screen.table.TableModel.Rows.Cast<Row>().Where(r => r.Tag != null);
        }

        private static void Check(DownloaderUserControl screen)
        {
            foreach (Row row in Rows(screen))
            {
                // The first cell is the row's check box.
                row.Cells[0].Checked = true;
            }
        }

        /// <summary>
        /// DoEvents runs WinForms timers and posted work on the test thread between checks. done is
        /// tested before each 20 ms wait, so a true condition returns at once, and a timeout
        /// returns without failing, leaving the assert to the caller.
        /// </summary>
        internal static void Pump(Func<bool> done, int milliseconds)
        {
            DateTime end = DateTime.Now.AddMilliseconds(milliseconds);
            while (DateTime.Now < end && !done())
            {
                Application.DoEvents();
                Thread.Sleep(20);
            }
        }

        /// <summary>
        /// A screen left behind by a test no longer answers the download engine's events or ticks.
        /// </summary>
        internal static void Detach(DownloaderUserControl screen)
        {
            // null stands for the static events of DepressInterface; the other two sources give
            // their instance events.
            foreach (object source in new object[] { DownloadManager.Instance, DownloadGlobalStaticClass.commonDown, null })
            {
                Type type = source == null ? typeof(GARRANIXDepressLibrary.DepressInterface) : source.GetType();
                foreach (EventInfo info in type.GetEvents(BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static))
                {
                    // A field-like event keeps its delegate in a private field named like the
                    // event; an event with no such field or no handlers is skipped.
                    FieldInfo field = type.GetField(info.Name, BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static);
                    Delegate handlers = field == null ? null : (Delegate)field.GetValue(source);
                    if (handlers == null)
                    {
                        continue;
                    }
                    // Only handlers whose Target is this screen are removed, so other screens'
                    // handlers stay attached.
                    foreach (Delegate handler in handlers.GetInvocationList().Where(h => h.Target == screen))
                    {
                        info.RemoveEventHandler(source, handler);
                    }
                }
            }
            ((System.Threading.Timer)typeof(DownloaderUserControl).GetField("tmrRefreshU", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(screen)).Dispose();
        }

        /// <summary>
        /// The main form and the screen load their art, gallery and catalogue from the program
        /// folder: here the test host's. Every test that creates them calls this first.
        /// </summary>
        internal static void ProgramFolder()
        {
            // Files come from the folder of the test assembly and are copied under
            // Application.StartupPath, where the forms look for them.
            string bin = Path.GetDirectoryName(new Uri(typeof(ScreenTests).Assembly.CodeBase).LocalPath);
            CopyFolder(Path.Combine(bin, "Skins"), Path.Combine(Application.StartupPath, "Skins"));
            Directory.CreateDirectory(Path.Combine(Application.StartupPath, "Config"));
            File.Copy(Path.Combine(bin, "Config", "MainFormPic.xml"), Path.Combine(Application.StartupPath, "Config", "MainFormPic.xml"), true);
            CopyFolder(Path.Combine(bin, "Config", "VideoData"), Path.Combine(Application.StartupPath, "Config", "VideoData"));
            CopyFolder(Path.Combine(bin, "Config", "EDBLKData"), Path.Combine(Application.StartupPath, "Config", "EDBLKData"));
        }

        /// <summary>
        /// Copies the tree recursively but keeps files that already exist at the target, so a
        /// second call changes nothing that is there.
        /// </summary>
        internal static void CopyFolder(string from, string to)
        {
            Directory.CreateDirectory(to);
            foreach (string file in Directory.GetFiles(from))
            {
                string target = Path.Combine(to, Path.GetFileName(file));
                if (!File.Exists(target))
                {
                    File.Copy(file, target);
                }
            }
            foreach (string folder in Directory.GetDirectories(from))
            {
                CopyFolder(folder, Path.Combine(to, Path.GetFileName(folder)));
            }
        }

        /// <summary>
        /// Serves the package for any path, honouring a Range header, and sleeps delay ms after
        /// each 8192-byte chunk.
        /// </summary>
        private void Answer(HttpListenerContext context)
        {
            HttpListenerResponse response = context.Response;
            try
            {
                // Decrement returns the new value, so a result of 0 or more means one of the
                // refusals was still owed.
                if (Interlocked.Decrement(ref this.failures) >= 0)
                {
                    response.StatusCode = 500;
                    return;
                }
                long start = 0;
                long end = this.package.Length - 1;
                // For bytes=0-8191 start is 0 and end min(L-1, 8191) = 8191, giving 8192 bytes;
                // for bytes=100000- end stays L-1, where L is the package length.
                Match range = Regex.Match(context.Request.Headers["Range"] ?? "", @"bytes=(\d+)-(\d*)");
                if (range.Success)
                {
                    start = long.Parse(range.Groups[1].Value);
                    if (range.Groups[2].Value.Length > 0)
                    {
                        end = Math.Min(end, long.Parse(range.Groups[2].Value));
                    }
                    // A ranged reply is 206 with Content-Range; without a Range header the status
                    // stays at its default and the whole package is sent.
                    response.StatusCode = 206;
                    response.AddHeader("Content-Range", "bytes " + start + "-" + end + "/" + this.package.Length);
                }
                response.ContentLength64 = end - start + 1;
                // A HEAD request gets the length only, with no body.
                if (context.Request.HttpMethod != "HEAD")
                {
                    for (long at = start; at <= end; at += 8192)
                    {
                        response.OutputStream.Write(this.package, (int)at, (int)Math.Min(8192, end - at + 1));
                        Thread.Sleep(this.delay);
                    }
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                // Close is wrapped too, because it can throw after the client has gone; errors
                // while writing are ignored for the same reason.
                try
                {
                    response.Close();
                }
                catch (Exception)
                {
                }
            }
        }
    }
}
