/*
 * Round-trips the download queue through the per-user downloads.EDBC store. Each test adds
 * downloads to the shared DownloadManager singleton and saves them with PersistedListSaveClass. It
 * then empties the queue and builds a PersistedListExtension, whose load is awaited through
 * DownloadLoadDataFinishedChanged. The constructor points HOME and XDG_CONFIG_HOME at a fresh
 * temporary directory, so the user data directory and the seed copy of downloads.EDBC placed there
 * belong to this test alone. The singleton and the environment variables outlive a test, so the
 * constructor and Dispose both remove whatever is queued.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Xml;
using common;
using MyDownloader.App.UI;
using MyDownloader.Core;
using MyDownloader.Extension.PersistedList;
using Xunit;

namespace MyDownloader.Tests
{
    /// <summary>
    /// The download queue is saved to downloads.EDBC (a copy of the seed in Config/EDBLKData)
    /// through PersistedListSaveClass and reloaded by PersistedListExtension's loading constructor.
    /// </summary>
    [Collection("UserData")]
    public class PersistedListTests : IDisposable
    {
        /// <summary>
        /// Creation time passed to every AddDownload, so the reloaded value can be compared
        /// exactly.
        /// </summary>
        private static readonly DateTime Created = new DateTime(2024, 3, 1, 15, 30, 0);

        private readonly string home;

        public PersistedListTests()
        {
            // A random folder name keeps each test's files apart; Dispose deletes the whole tree.
            this.home = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(this.home);
            // On Mono the application data folder used by EnvironmentDirectory follows
            // XDG_CONFIG_HOME, falling back to HOME/.config, so both are redirected before
            // GetEnvironmentDirectory is first called.
            Environment.SetEnvironmentVariable("HOME", this.home);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(this.home, ".config"));
            // The seed store, taken from Config/EDBLKData beside the test assembly, gives the save
            // and the load an existing downloads.EDBC to work on.
            File.Copy(Path.Combine(Path.GetDirectoryName(new Uri(typeof(PersistedListTests).Assembly.CodeBase).LocalPath), "Config", "EDBLKData", "downloads.EDBC"), EnvironmentDirectory.GetEnvironmentDirectory() + "downloads.EDBC");
            // Another test may have left downloads in the singleton; clearing them keeps counts
            // such as Assert.Single exact.
            ClearQueue();
        }

        public void Dispose()
        {
            ClearQueue();
            Directory.Delete(this.home, true);
        }

        private static void ClearQueue()
        {
            // Walks a copy, since each removal changes the list being walked.
            foreach (Downloader d in new List<Downloader>(DownloadManager.Instance.Downloads))
            {
                DownloadManager.Instance.RemoveDownloadFromRubbish(d, false);
            }
        }

        /// <summary>
        /// Queues one download with fixed metadata and returns the engine's Downloader. The
        /// sourceId, URL and name vary, so tests can tell items apart or make two share an address.
        /// </summary>
        private Downloader AddDownload(string sourceId, string url, string fileName)
        {
            ResourceLocation rl = new ResourceLocation();
            rl.URL = url;
            rl.Login = "";
            rl.Password = "";
            rl.ProtocolProviderType = "MyDownloader.Extension.Protocols.HttpProtocolProvider, MyDownloader.Extension";
            RemoteFileInfo info = new RemoteFileInfo();
            info.AcceptRanges = true;
            info.MimeType = "application/zip";
            info.FileSize = 1000;
            info.LastModified = new DateTime(2024, 2, 1, 8, 0, 0);
            // Two segments with distinct positions, 0/100/500 and 500/700/1000 as initial start,
            // start and end, so a reload that swaps or loses them is caught.
            List<Segment> segments = new List<Segment>
            {
                new Segment { Index = 0, InitialStartPosition = 0, StartPosition = 100, EndPosition = 500 },
                new Segment { Index = 1, InitialStartPosition = 500, StartPosition = 700, EndPosition = 1000 },
            };
            SmartDownModel model = new SmartDownModel();
            model.Node1 = "BOOK2";
            model.Node2 = "同步课堂";
            model.MachinePath = @"名校课堂\黄冈中学";
            model.Course = new Course();
            model.Course.ExtName = "zip";
            model.Course.TeacherName = "王老师";
            model.Course.FileSize = "1KB";
            model.Course.AddTime = "2024-02-01";
            // The local file lies under the temporary home, so Dispose removes it too.
            string localFile = Path.Combine(this.home, "学习机", fileName + ".zip");
            // The first test reads these arguments back: sourceId as SourceId and SourceIds,
            // "md5-" plus it as Attribute4, and "BOOK2|T2000" as MachineIds.
            return DownloadManager.Instance.Add(rl, new ResourceLocation[0], localFile, sourceId, "1", "语文", fileName, "七年级", "0", segments, info, 2, false, Created, "0", model, "BOOK2|T2000", "0", "", "", "", "md5-" + sourceId, sourceId, true);
        }

        private static void ReloadQueue()
        {
            // Clearing first means any download present afterwards came from the store, not from
            // memory.
            ClearQueue();
            using (ManualResetEvent loaded = new ManualResetEvent(false))
            {
                // Attached before the extension is built, so the finish of its load cannot be
                // missed.
                EventHandler handler = (sender, e) => loaded.Set();
                DownloadManager.Instance.DownloadLoadDataFinishedChanged += handler;
                try
                {
                    new PersistedListExtension();
                    // Fails the test if the load has not finished within 30 seconds.
                    Assert.True(loaded.WaitOne(30000));
                }
                finally
                {
                    // Detaching inside the using block keeps the singleton from later signalling a
                    // disposed event.
                    DownloadManager.Instance.DownloadLoadDataFinishedChanged -= handler;
                }
            }
        }

        private static List<string> QueuedIds()
        {
            List<string> ids = new List<string>();
            foreach (Downloader d in DownloadManager.Instance.Downloads)
            {
                ids.Add(d.SourceId);
            }
            // Sorted so the assertions do not depend on the order in which the store returns rows.
            ids.Sort();
            return ids;
        }

        [Fact]
        public void SavedDownloadsComeBackWithTheirFields()
        {
            Downloader saved = this.AddDownload("1001", "http://127.0.0.1/course/a.zip", "Lesson O'Neil");

            new PersistedListSaveClass().persistedListSave();
            ReloadQueue();

            Downloader d = Assert.Single(DownloadManager.Instance.Downloads);
            // A different instance shows the fields came from downloads.EDBC rather than from the
            // object still held.
            Assert.NotSame(saved, d);
            Assert.Equal("http://127.0.0.1/course/a.zip", d.ResourceLocation.URL);
            Assert.Equal(saved.LocalFile, d.LocalFile);
            // The apostrophe checks that a quote in the name survives the save and the load.
            Assert.Equal("Lesson O'Neil", d.FileName);
            Assert.Equal(Created, d.CreatedDateTime);
            Assert.Equal(1000, d.RemoteFileInfo.FileSize);
            // Index and positions of both segments are flattened into one array; segment 1's
            // initial start is not compared.
            Assert.Equal(new long[] { 0, 0, 100, 500, 1, 700, 1000 }, new long[] { d.Segments[0].Index, d.Segments[0].InitialStartPosition, d.Segments[0].StartPosition, d.Segments[0].EndPosition, d.Segments[1].Index, d.Segments[1].StartPosition, d.Segments[1].EndPosition });
            Assert.Equal("BOOK2|T2000", d.MachineIds);
            Assert.Equal(@"名校课堂\黄冈中学", d.MachinePath);
            Assert.Equal("BOOK2", d.NodeMachine);
            Assert.Equal("同步课堂", d.NodeFunction);
            Assert.Equal("王老师", d.Teacher);
            Assert.Equal("md5-1001", d.Attribute4);
            Assert.Equal("1001", d.SourceIds);
        }

        [Fact]
        public void ARemovedDownloadStaysRemoved()
        {
            Downloader removed = this.AddDownload("1001", "http://127.0.0.1/course/a.zip", "a");
            this.AddDownload("1002", "http://127.0.0.1/course/b.zip", "b");
            PersistedListSaveClass pls = new PersistedListSaveClass();
            pls.persistedListSave();

            // The item leaves the engine and, through RemoveDownloadItem keyed by local file, the
            // store before the second save; the reload must not bring it back.
            DownloadManager.Instance.RemoveDownloadFromRubbish(removed, true);
            pls.RemoveDownloadItem(removed.LocalFile);
            pls.persistedListSave();
            ReloadQueue();

            Assert.Equal(new List<string> { "1002" }, QueuedIds());
        }

        [Fact]
        public void ADuplicateAddressDoesNotStopTheSaveOfLaterDownloads()
        {
            // 1001 and 1003 share one address, and only the first is expected back; 1002, queued
            // after the clash, must still be saved.
            this.AddDownload("1001", "http://127.0.0.1/course/a.zip", "a");
            this.AddDownload("1003", "http://127.0.0.1/course/a.zip", "a");
            this.AddDownload("1002", "http://127.0.0.1/course/b.zip", "b");

            new PersistedListSaveClass().persistedListSave();
            ReloadQueue();

            Assert.Equal(new List<string> { "1001", "1002" }, QueuedIds());
        }

        [Fact]
        public void AMovedDownloadWithoutSegmentsKeepsItsWholeFile()
        {
            XmlDocument xml = new XmlDocument();
            // The item has no SegmentItem and isFinished='1'; its URL is stored encrypted with
            // URLDESOperClass, as the load decrypts it.
            xml.LoadXml("<DownloadItem lf='" + Path.Combine(this.home, "d.zip") + "' segCnt='1' dt='2024-03-01 15:30:00' sourceId='1006' rub='1' subject='' fn='d' grade='' downLoeadeOpen='0' extendname='zip' school='' teacher='' isbn='' edtion='' picPath='' fileInformation='' isFinished='1' machinePath='' smartSize='' fileNetUpdateTime='' NodeMachine='BOOK2' NodeFunction='' machineIds='BOOK2' Attribute1='' Attribute2='' Attribute3='' Attribute4=''>"
                + "<rls><rl URL='" + new URLDESOperClass().EncryptString("http://127.0.0.1/course/d.zip") + "' Authenticate='False' Login='' Password='' ProtocolProviderType='MyDownloader.Extension.Protocols.HttpProtocolProvider, MyDownloader.Extension' /></rls><mirrors />"
                + "<remoteInfos><remoteInfo AcceptRanges='True' MimeType='application/zip' FileSize='1000' LastModified='2024-02-01 08:00:00' /></remoteInfos><Segments /></DownloadItem>");

            // Puts the item into the queue directly, with no reload.
            new PersistedListSaveClass().SaveDataFromXMLToAccess(xml.DocumentElement);

            Downloader d = Assert.Single(DownloadManager.Instance.Downloads);
            // With no saved segments, one segment is made whose start equals the remote FileSize
            // of 1000, so the whole file counts as present.
            Assert.Equal(1000, Assert.Single(d.Segments).StartPosition);
        }

        [Fact]
        public void AnOldDownloadsXmlIsImportedAndItsIdsAreAnnounced()
        {
            string xml = EnvironmentDirectory.GetEnvironmentDirectory() + "downloads.xml";
            // An old-format downloads.xml in the data directory, holding one download whose
            // segment starts at sp='10'; the reload imports it into the queue.
            File.WriteAllText(xml, "<DownloadItems><DownloadItem lf='" + Path.Combine(this.home, "c.zip") + "' segCnt='1' dt='2024-03-01 15:30:00' sourceId='1005' rub='1' subject='' fn='c' grade='' downLoeadeOpen='0' extendname='zip' school='' teacher='' isbn='' edtion='' picPath='' fileInformation='' isFinished='0' machinePath='' smartSize='' fileNetUpdateTime='' NodeMachine='BOOK2' NodeFunction=''>"
                + "<rls><rl URL='" + new URLDESOperClass().EncryptString("http://127.0.0.1/course/c.zip") + "' Authenticate='False' Login='' Password='' ProtocolProviderType='MyDownloader.Extension.Protocols.HttpProtocolProvider, MyDownloader.Extension' /></rls><mirrors />"
                + "<remoteInfos><remoteInfo AcceptRanges='True' MimeType='application/zip' FileSize='1000' LastModified='2024-02-01 08:00:00' /></remoteInfos>"
                + "<Segments><SegmentItem i='0' isp='0' sp='10' ep='1000' /></Segments></DownloadItem></DownloadItems>");
            Hashtable announced = null;
            using (ManualResetEvent xmlLoaded = new ManualResetEvent(false))
            {
                // Keeps the table the import reports, keyed by source id, and releases the wait.
                EventHandler<DownloaderEventArgs> handler = (sender, e) => { announced = e.DownloaderHashtable; xmlLoaded.Set(); };
                DownloadManager.Instance.LoadXMLDataFinished += handler;
                try
                {
                    // ReloadQueue waits only for the list load; the XML import's own finish is
                    // awaited next.
                    ReloadQueue();
                    Assert.True(xmlLoaded.WaitOne(30000));
                }
                finally
                {
                    DownloadManager.Instance.LoadXMLDataFinished -= handler;
                }
            }

            Assert.True(announced.ContainsKey("1005"));
            Downloader d = Assert.Single(DownloadManager.Instance.Downloads);
            Assert.Equal("http://127.0.0.1/course/c.zip", d.ResourceLocation.URL);
            Assert.Equal(10, d.Segments[0].StartPosition);
            // After the import the XML file no longer exists.
            Assert.False(File.Exists(xml));
        }
    }
}
