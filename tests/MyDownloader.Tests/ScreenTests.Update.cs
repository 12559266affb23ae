using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using common;
using MyDownloader.App.UI;
using Xunit;

namespace MyDownloader.Tests
{
    /// <summary>
    /// Catalogue updates from the stand-in server reach the open tree and the downloaded courses.
    /// </summary>
    public partial class ScreenTests
    {
        [Fact]
        public void AnOpenTreeTakesTheCoursesOfAnUpdateWhoseModelFileComesBeforeTheMaterialCatalogue()
        {
            DownloaderUserControl screen = this.ChooseT900();
            // 13 is in the local 资料BBK already, 14 only in the server's newer one.
            this.Publish("T900", "insert into T900 values ('T900','同步课堂','一年级','语文','','13','同步课堂','3','','','','2020-01-02','')",
                "insert into T900 values ('T900','同步课堂','一年级','语文','','14','同步课堂','4','','','','2020-01-02','')");
            DatabaseTests.CreateDatabase(this.down.excelDirectory + "资料BBK.EDBC", "insert into 资料BBK values ('第三课','13','300K','2020-01-02','0','','0','1','1','1','0','','','','','T900')");

            // The update asks the server about 20 s after the start's loaders are done.
            Pump(() => Rows(screen).Count() == 3, 90000);
            Assert.Equal(new[] { "11", "12", "13" }, Rows(screen).Select(r => r.Tag.ToString()));

            this.Publish("资料BBK", "insert into 资料BBK values ('第四课','14','300K','2020-01-02','0','','0','1','1','1','0','','','','','T900')");
            screen.UpdateExcelFile(this.down.excelDirectory + "资料BBK.EDBC");
            Pump(() => Rows(screen).Count() == 4, 60000);

            Assert.Equal(new[] { "11", "12", "13", "14" }, Rows(screen).Select(r => r.Tag.ToString()));
            Assert.Equal("T900（4）", screen.TreeViewDataList.Nodes["T900"].Text);
        }

        [Fact]
        public void AFinishedDownloadWhoseEntryChangedIsRepointedToTheNewFile()
        {
            DownloaderUserControl screen = this.ChooseT900();
            this.Download(screen);
            // 更新资料设置: a downloaded course whose entry changes takes the new version, and the way is not asked.
            OptionDataAutoUpdate option = new OptionDataAutoUpdate();
            option.AutoStartOrNoFlag = "true";
            option.UpdateDataDownSuggest = "true";
            new OptionDataAutoUpdateOpra().SaveOptionRecord(option);
            string url = this.prefix + "c/two-new.zip";
            string saved = new URLDESOperClass().EncryptString(url);
            this.Publish("资料BBK", "update 资料BBK set FILEPATH = '" + saved + "', ISOVERRIDE = '1' where FILEID = '12'");

            // The update asks the server about 20 s after the start's loaders are done.
            string database = EnvironmentDirectory.GetEnvironmentDirectory() + "downloads.EDBC";
            List<string> saves = null;
            Pump(() => (saves = DatabaseTests.Column(database, "select URL from DownloadItem where sourceId = '12'")).Contains(saved), 60000);

            // Every download of the course is re-pointed (an earlier test may have left one).
            Assert.All(this.Downloads().Where(d => d.SourceId == "12"), d => Assert.Equal(url, d.ResourceLocation.URL));
            Assert.Equal(new[] { saved }, saves.Distinct());
        }

        /// <summary>
        /// Puts a newer copy of a catalogue file on the stand-in server: the local one with the statements run on it.
        /// </summary>
        private void Publish(string name, params string[] statements)
        {
            string local = this.down.excelDirectory + name + ".EDBC";
            string copy = Path.Combine(this.server.Root, name + ".EDBC");
            File.Copy(local, copy, true);
            DatabaseTests.CreateDatabase(copy, statements);
            using (ZipArchive zip = ZipFile.Open(Path.Combine(this.server.Root, name + ".ZIP"), ZipArchiveMode.Create))
            {
                zip.CreateEntryFromFile(copy, name + ".EDBC");
            }
            File.SetLastWriteTimeUtc(local, DateTime.UtcNow.AddHours(-1));
        }
    }
}
