/*
 * Saves one web-resource model with PersistedSaveData into a per-test copy of xue999.EDBC, then
 * reads it back with BaiduFilesAddToNode into a screen that is never built. The constructor points
 * HOME and XDG_CONFIG_HOME at a new temporary folder before it copies the seed, and Dispose
 * deletes that folder. The save runs on its own thread, so the read only starts after
 * writeOverEvent has fired.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Threading;
using common;
using MyDownloader.App.UI;
using MyDownloader.DownService;
using MyDownloader.Extension.PersistedList;
using Xunit;

namespace MyDownloader.Tests
{
    /// <summary>
    /// Web resources (百度资料) found by the search are stored in xue999.EDBC (a copy of the seed in
    /// Config/EDBLKData) and read back into the model's web-resource tree.
    /// </summary>
    [Collection("UserData")]
    public class PersistedSaveDataTests : IDisposable
    {
        private readonly string home;

        public PersistedSaveDataTests()
        {
            this.home = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(this.home);
            Environment.SetEnvironmentVariable("HOME", this.home);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(this.home, ".config"));
            // The target is GetEnvironmentDirectory() with the file name appended directly, so
            // that call's result must already end in a separator.
            File.Copy(Path.Combine(Path.GetDirectoryName(new Uri(typeof(PersistedSaveDataTests).Assembly.CodeBase).LocalPath), "Config", "EDBLKData", "xue999.EDBC"), EnvironmentDirectory.GetEnvironmentDirectory() + "xue999.EDBC");
        }

        public void Dispose()
        {
            // The recursive delete also removes the copied store and anything the save wrote
            // beside it.
            Directory.Delete(this.home, true);
        }

        [Fact]
        public void SavedWebResourcesAreReadBackIntoTheModelsTree()
        {
            SmartDownModel model = new SmartDownModel();
            model.Node2 = "百度资料";
            model.Node3 = "语文";
            model.Node4 = "七年级";
            model.MachinePath = @"学习资料\语文";
            model.Course = new Course();
            model.Course.Id = "9001";
            model.Course.Url = "http://127.0.0.1/web/notes.doc";
            model.Course.FileName = "Reader's notes";
            model.Course.MachineIds = "BOOK2";
            using (ManualResetEvent written = new ManualResetEvent(false))
            {
                PersistedSaveData saveData = new PersistedSaveData();
                saveData.writeOverEvent += (sender, e) => written.Set();
                saveData.SaveDataThread(new List<SmartDownModel> { model });
                // WaitOne returns false after 30000 ms without the event, and the test then fails
                // instead of reading a store that is only partly written.
                Assert.True(written.WaitOne(30000));
            }

            // Only the fields BaiduFilesAddToNode reads are set; the screen itself is not built.
            DownloaderUserControl screen = (DownloaderUserControl)FormatterServices.GetUninitializedObject(typeof(DownloaderUserControl));
            screen.commonDown = DownloadGlobalStaticClass.commonDown;
            screen.baiduNode = new MyTreeNode();
            screen.baiduSearStr = "百度资料";
            // The constructor alone fills screen.baiduNode from the store; "BOOK2" is the
            // MachineIds value saved above.
            new BaiduFilesAddToNode(screen, "BOOK2", "machineCourseRecommand");

            // Assert.Single fails on zero leaves or on several, so a duplicated saved row also
            // fails here.
            SmartDownModel read = Assert.Single(screen.baiduNode.getLeafSmartDownList());
            Assert.Equal("http://127.0.0.1/web/notes.doc", read.Course.Url);
            Assert.Equal("Reader's notes", read.Course.FileName);
            Assert.Equal(@"学习资料\语文", read.MachinePath);
        }
    }
}
