/*
 * Drives CommonDownClass, the download controller, against a local HttpListener that serves
 * in-memory course files and honours Range requests. The constructor picks a free loopback port,
 * starts the listener with Answer as its handler, and hooks DownloadManager's added and ended
 * events to the controller. Dispose unhooks them, because DownloadManager.Instance is shared by
 * every test. Course makes a course with random content and a URL on the listener, Find returns
 * its Downloader, and the tests poll with SpinWait for reports raised through UpDownInfo. The
 * tests cover queue length, pause and restart, delete to the rubbish bin, restore, permanent
 * delete, renaming by unit, and the queue size saved by the settings page.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using common;
using MyDownloader.App.UI;
using MyDownloader.Core;
using MyDownloader.Core.Extensions;
using MyDownloader.Core.UI;
using MyDownloader.DownService;
using Xunit;

namespace MyDownloader.Tests
{
    /// <summary>
    /// The download controller, wired to DownloadManager the way the download screen wires it.
    /// </summary>
    [Collection("UserData")]
    public class DownServiceTests : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        private readonly string prefix;
        /// <summary>
        /// HOME, XDG_CONFIG_HOME and XDG_DATA_HOME all point under this directory, and Dispose
        /// deletes it recursively.
        /// </summary>
        private readonly string home = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        /// <summary>
        /// Served content keyed by file name. Course must add a file before it is requested; an
        /// unknown name throws inside Answer, and that response is just closed.
        /// </summary>
        private readonly Dictionary<string, byte[]> files = new Dictionary<string, byte[]>();
        /// <summary>
        /// "METHOD name" lines written from listener threads; every access locks the list.
        /// </summary>
        private readonly List<string> requests = new List<string>();
        private readonly CommonDownClass down;
        private readonly EventHandler<DownloaderEventArgs> added;
        private readonly EventHandler<DownloaderEventArgs> ended;
        /// <summary>
        /// Course ids in the order UpDownInfo reported them.
        /// </summary>
        private readonly List<string> reported = new List<string>();
        /// <summary>
        /// Milliseconds slept after each 4096-byte chunk; zero unless a test slows a transfer so it
        /// can pause it.
        /// </summary>
        private int sendDelay;

        public DownServiceTests()
        {
            Environment.SetEnvironmentVariable("HOME", this.home);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(this.home, ".config"));
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(this.home, ".local"));
            // Binding port 0 lets the system choose a free port; the probe is stopped at once so
            // HttpListener can bind that port.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            this.prefix = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
            probe.Stop();
            this.listener.Prefixes.Add(this.prefix);
            this.listener.Start();
            TestHttp.Serve(this.listener, this.Answer);

            this.down = new CommonDownClass();
            this.down.UpDownInfo += (s, e) => this.reported.Add(e.Smartdown.Course.Id);
            // As the download screen does: every added download is registered, and a finished one
            // ends its turn in the queue.
            this.added = (s, e) => this.down.AddDownload(e.Downloader);
            // The URL is the key here because the controller's lists are keyed by URL.
            this.ended = (s, e) => this.down.PauseRemoveEndTurnOther(e.Downloader.ResourceLocation.URL, PauseRemoveEndOperator.END);
            DownloadManager.Instance.DownloadAdded += this.added;
            DownloadManager.Instance.DownloadEnded += this.ended;
        }

        public void Dispose()
        {
            DownloadManager.Instance.DownloadAdded -= this.added;
            DownloadManager.Instance.DownloadEnded -= this.ended;
            this.listener.Close();
            Directory.Delete(this.home, true);
        }

        [Fact]
        public void QueueOfOneDownloadsTheCoursesOneAfterTheOther()
        {
            // The save folder is set the way the settings page does it: create the view, fill
            // txtFolder, persist.
            string saveFolder = Path.Combine(this.home, "下载");
            SaveFolderExtension savePath = new SaveFolderExtension();
            Control[] page = savePath.CreateSettingsView();
            page[0].Controls.Find("txtFolder", true)[0].Text = saveFolder;
            savePath.PersistSettings(page);
            // A queue length of 1 is written to the ini file, and SetMaxDownloadQuenen then reads
            // it, so only one course runs at a time.
            new DownQueueSynSettingIni().WriteQueueIni("DownloadQueue", "DownQueue", "1");
            this.down.SetMaxDownloadQuenen();
            SmartDownModel first = this.Course("101", "first.mp4", 300000);
            SmartDownModel second = this.Course("102", "second.mp4", 200000);

            this.down.CommonActionDown(new List<SmartDownModel> { first, second });

            // Right after the call the first course is running and the second is waiting, while
            // both sit under the first subnode of the in-progress tree.
            Assert.True(this.down.downloadingList.ContainsKey(first.Course.Url));
            Assert.True(this.down.willDownloadItem.ContainsKey(second.Course.Url));
            Assert.Equal(2, this.down.hasDowningMyTreeNode.SubNodeList[0].SmartDownList.Count);
            // Reports come from download threads, so the test polls for up to 30 seconds.
            Assert.True(SpinWait.SpinUntil(() => this.reported.Count == 2, 30000), "reported " + this.reported.Count);
            Assert.Equal(new[] { "101", "102" }, this.reported);
            lock (this.requests)
            {
                // Every request for first.mp4 comes before the first request for second.mp4, so
                // the two transfers never overlapped.
                Assert.True(this.requests.FindLastIndex(r => r.EndsWith("first.mp4")) < this.requests.FindIndex(r => r.EndsWith("second.mp4")));
            }
            foreach (SmartDownModel course in new[] { first, second })
            {
                Downloader d = this.Find(course);
                // Each file lands under the chosen folder with exactly the bytes that were served.
                Assert.StartsWith(saveFolder + Path.DirectorySeparatorChar, d.LocalFile);
                Assert.Equal(this.files[course.Course.FileName], File.ReadAllBytes(d.LocalFile));
            }
            Assert.Empty(this.down.downloadingList);
            Assert.Empty(this.down.willDownloadItem);
        }

        [Fact]
        public void PauseRestartTrashRestoreAndDeleteWithTheFile()
        {
            new CommonSetSavePath().SetSaveFolder(Path.Combine(this.home, "files"));
            // 20 ms per 4096-byte chunk: 400000 bytes is 98 chunks, about two seconds, long enough
            // to pause part way.
            this.sendDelay = 20;
            SmartDownModel course = this.Course("201", "lesson.mp4", 400000);
            string url = course.Course.Url;
            List<SmartDownModel> list = new List<SmartDownModel> { course };
            List<string> moves = new List<string>();
            List<string> deletedIds = new List<string>();
            EventHandler<CommonDownEventArgs> moved = (s, e) => moves.Add(e.OperName);
            // Records the OperName of each tree move so the order of delete and restore can be
            // checked.
            DownloadManager.Instance.RemoveFromHasDowningMyTreeNode += moved;
            this.down.DelSynFileInfo += (s, e) => deletedIds.AddRange(e.DeleteFileIdList);
            try
            {
                this.down.CommonActionDown(list);
                Downloader d = this.Find(course);
                // Waits until part of the file has arrived, so the pause below hits a running
                // transfer.
                Assert.True(SpinWait.SpinUntil(() => d.Progress > 5, 30000));

                // Pausing moves the URL from downloadingList to willPauseDownLoaderStringList at
                // once, while the Downloader reaches Paused a little later.
                this.down.CommonActionPause(list);
                Assert.False(this.down.downloadingList.ContainsKey(url));
                Assert.True(this.down.willPauseDownLoaderStringList.ContainsKey(url));
                Assert.True(SpinWait.SpinUntil(() => d.State == DownloaderState.Paused, 10000));

                this.down.CommonActionDown(list);
                Assert.True(this.down.downloadingList.ContainsKey(url));
                Assert.False(this.down.willPauseDownLoaderStringList.ContainsKey(url));

                // Del with "delete the file too": into the rubbish bin, file gone, progress back to 0.
                Assert.True(this.down.CommonActionDelete(list, this.down.hasDowningMyTreeNode, false, true, false, true, false));
                Assert.False(this.down.downloadingList.ContainsKey(url));
                Assert.False(File.Exists(d.LocalFile));
                Assert.Equal("0;0", this.down.GetHastTableHasDownLoadForUrl(url));
                Assert.Equal("0", d.Rubbish);
                Assert.Contains(url, this.down.pauseRemoveEndTurnOtherList);
                // DelSynFileInfo reports the course id of the deleted file.
                Assert.Equal(new[] { "201" }, deletedIds);

                // 还原: back in the list, waiting as paused.
                this.down.CommonActionResume(list);
                // After restore the URL's entry changes from "0;0" to "0;1", and Rubbish goes from
                // "0" to "1" with it.
                Assert.Equal("0;1", this.down.GetHastTableHasDownLoadForUrl(url));
                Assert.Equal("1", d.Rubbish);
                Assert.True(this.down.willPauseDownLoaderStringList.ContainsKey(url));
                Assert.Equal(new[] { "RemoveWithFileSelections", "ResumeSelectionData" }, moves);

                // Shift+Del: the download itself goes.
                this.down.CommonActionDelete(list, this.down.hasDowningMyTreeNode, true, false, false, true, false);
                Assert.DoesNotContain(d, DownloadManager.Instance.Downloads);
                Assert.False(this.down.HastTableHasDownLoadForUrlContainKey(url));
                Assert.False(this.down.mapDownloadToItem.ContainsKey(d));
                Assert.False(this.down.willPauseDownLoaderStringList.ContainsKey(url));
                this.down.hasDowningMyTreeNode.SubNodeList.ForEach(node => Assert.False(node.SmartDownDic.ContainsKey(url)));
            }
            finally
            {
                // The manager is shared, so the handler is removed even when an assert fails.
                DownloadManager.Instance.RemoveFromHasDowningMyTreeNode -= moved;
            }
        }

        [Fact]
        public void AnEnglishCourseWhoseChapterEndsAtItsUnitNumberIsNamedAfterTheUnit()
        {
            // As the program's Syn.ini has it: 同步课堂 files are named after their chapters.
            ReadSynIni ini = new ReadSynIni();
            // The ini value is saved first and restored in finally, so later tests see it
            // unchanged.
            string before = ini.ReadIniKeys("DownloadModel", "MulituePublishNeedRename");
            ini.WriteIniKeys("DownloadModel", "MulituePublishNeedRename", "同步课堂");
            SmartDownModel course = this.Course("103", "third.mp4", 1000);
            course.Node4 = "英语";
            course.Chapters_1 = "三年级上册";
            course.Chapters_2 = "Unit 3";
            try
            {
                this.down.CommonActionDown(new List<SmartDownModel> { course });
            }
            finally
            {
                ini.WriteIniKeys("DownloadModel", "MulituePublishNeedRename", before);
            }

            Assert.True(SpinWait.SpinUntil(() => this.reported.Count == 1, 30000));
            // The name may still carry "_DOWNLOADING_", so that is stripped. Chapters_2 "Unit 3"
            // adds the prefix "3.", giving third.mp4 → 3.third.mp4.
            Assert.Equal("3.third.mp4", Path.GetFileName(this.Find(course).LocalFile).Replace("_DOWNLOADING_", ""));
        }

        [Fact]
        public void QueueSizeSavedByTheUpdatePageIsReadBack()
        {
            using (BaseSetUserControl_DataUpdate page = new BaseSetUserControl_DataUpdate())
            {
                ((NumericUpDown)page.Controls.Find("nUDMaxCount", true)[0]).Value = 2;
                // Saves queue size 2 through the update page, the same path a user's change takes.
                page.SetBaseOptionRecord();
            }

            this.down.SetMaxDownloadQuenen();

            this.down.AddDownloadingList(this.prefix + "a");
            // With room for two, one running URL reports false and a second reports true, so the
            // check turns true once the limit is reached.
            Assert.False(this.down.IsThisFileStartNow());
            this.down.AddDownloadingList(this.prefix + "b");
            Assert.True(this.down.IsThisFileStartNow());
        }

        private SmartDownModel Course(string id, string fileName, int size)
        {
            byte[] content = new byte[size];
            // Seeding Random with the size makes the content repeatable for a given size.
            new Random(size).NextBytes(content);
            this.files[fileName] = content;
            SmartDownModel model = new SmartDownModel();
            model.Course = new Course();
            model.Node1 = "推荐课程";
            model.Node2 = "同步课堂";
            model.Course.Id = id;
            model.Course.FileName = fileName;
            model.Course.FileSize = size.ToString();
            model.Course.Url = this.prefix + "courses/" + fileName;
            return model;
        }

        private Downloader Find(SmartDownModel course)
        {
            // Copies Downloads into a list before searching and returns null when no Downloader
            // has the course's URL.
            return new List<Downloader>(DownloadManager.Instance.Downloads).Find(d => d.ResourceLocation.URL == course.Course.Url);
        }

        private void Answer(HttpListenerContext context)
        {
            HttpListenerResponse response = context.Response;
            try
            {
                // Only the last path segment is used, so "courses/first.mp4" looks up "first.mp4".
                string name = Path.GetFileName(context.Request.Url.AbsolutePath);
                lock (this.requests)
                {
                    this.requests.Add(context.Request.HttpMethod + " " + name);
                }
                byte[] content = this.files[name];
                long start = 0;
                long end = content.Length - 1;
                // A missing header becomes "", so Match fails and the whole file goes out with
                // status 200. For example, "bytes=1000-" on 400000 bytes serves bytes 1000 to
                // 399999 with Content-Range "bytes 1000-399999/400000".
                Match range = Regex.Match(context.Request.Headers["Range"] ?? "", @"bytes=(\d+)-(\d*)");
                if (range.Success)
                {
                    start = long.Parse(range.Groups[1].Value);
                    if (range.Groups[2].Value.Length > 0)
                    {
                        // An end beyond the file is clamped to the last byte.
                        end = Math.Min(end, long.Parse(range.Groups[2].Value));
                    }
                    response.StatusCode = 206;
                    response.AddHeader("Content-Range", "bytes " + start + "-" + end + "/" + content.Length);
                }
                response.ContentLength64 = end - start + 1;
                // HEAD gets the status and length but no body.
                if (context.Request.HttpMethod == "HEAD")
                {
                    return;
                }
                // Sends 4096-byte chunks with sendDelay after each; the last chunk is shorter when
                // the range does not divide evenly.
                for (long i = start; i <= end; i += 4096)
                {
                    response.OutputStream.Write(content, (int)i, (int)Math.Min(4096, end - i + 1));
                    Thread.Sleep(this.sendDelay);
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                // Close can throw when the client has already gone; that error is ignored too, so
                // the listener keeps serving other requests.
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
