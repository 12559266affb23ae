/*
 * Tests DepressInterface.Depress, which unpacks a downloaded course ZIP for the devices and
 * records the result. Each test gets its own HOME with a copy of depression.EDBC taken from
 * Config/EDBLKData in the test output folder. It subscribes to the static DepressFinished event
 * and keeps the last event args in finished. One test unpacks a valid package and checks where the
 * files land and what ExcelOper reads back for the course id. The other passes a corrupt ZIP and
 * checks the failure report and that nothing was recorded.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.IO;
using System.IO.Compression;
using common;
using GARRANIXDepressLibrary;
using MyDownloader.App.UI;
using Xunit;

namespace MyDownloader.Tests
{
    /// <summary>
    /// A finished course package is unpacked for the devices and recorded in depression.EDBC
    /// (seeded from the program's Config/EDBLKData, as at start).
    /// </summary>
    [Collection("UserData")]
    public class DepressTests : IDisposable
    {
        private readonly string home;
        /// <summary>
        /// Set by the event handler. The asserts read it right after Depress returns, so the event
        /// is expected to have fired before then.
        /// </summary>
        private DepressInterfaceEventArgs finished;

        public DepressTests()
        {
            this.home = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(this.home);
            Environment.SetEnvironmentVariable("HOME", this.home);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(this.home, ".config"));
            // Assembly.CodeBase is a URI; LocalPath turns it into a file path whose directory is
            // the test output folder.
            File.Copy(Path.Combine(Path.GetDirectoryName(new Uri(typeof(DepressTests).Assembly.CodeBase).LocalPath), "Config", "EDBLKData", "depression.EDBC"), EnvironmentDirectory.GetEnvironmentDirectory() + "depression.EDBC");
            // The event is static, so Dispose must remove the handler; otherwise later tests would
            // still call into this disposed instance.
            DepressInterface.DepressFinished += this.DepressFinished;
        }

        public void Dispose()
        {
            DepressInterface.DepressFinished -= this.DepressFinished;
            Directory.Delete(this.home, true);
        }

        private void DepressFinished(object sender, DepressInterfaceEventArgs e)
        {
            this.finished = e;
        }

        /// <summary>
        /// Course id "2001" is the key that getDepressPathReader and getDirAddPathValueReader are
        /// later asked about.
        /// </summary>
        private static SmartDownModel Model()
        {
            SmartDownModel model = new SmartDownModel();
            model.Course = new Course();
            model.Course.Id = "2001";
            model.Course.Url = "http://127.0.0.1/course/lesson1.zip";
            model.Course.FileName = "第一课";
            return model;
        }

        /// <summary>
        /// Collects the second column (index 1) of every row, then closes the connection.
        /// </summary>
        private static List<string> Rows(OleDbData data)
        {
            List<string> rows = new List<string>();
            DbDataReader reader = data.OleDbDataReader;
            while (reader.Read())
            {
                rows.Add(reader[1].ToString());
            }
            data.closeCon();
            return rows;
        }

        [Fact]
        public void ListedFilesGoUnderEveryMachinePathAndAreRecorded()
        {
            string package = Path.Combine(this.home, "学习机", "lesson1.zip");
            Directory.CreateDirectory(Path.GetDirectoryName(package));
            using (ZipArchive archive = ZipFile.Open(package, ZipArchiveMode.Create))
            {
                using (StreamWriter writer = new StreamWriter(archive.CreateEntry("video/lesson1.MP4").Open()))
                {
                    writer.Write("video");
                }
                using (StreamWriter writer = new StreamWriter(archive.CreateEntry("readme.txt").Open()))
                {
                    writer.Write("text");
                }
            }

            // The ".mp4" filter must keep lesson1.MP4 despite the different case and drop
            // readme.txt. The folder argument is split at '|' and '*' into three target folders,
            // with backslashes giving subfolders.
            DepressInterface.Depress(package, new List<string> { ".mp4" }, Model(), "BOOK2|视频学习机H1", @"名校课堂\黄冈中学|视频课堂*视频课堂\备份", "", "");

            Assert.True(this.finished.FileRight);
            // The destination is the package's folder plus the package name without its extension,
            // with a trailing separator.
            string dest = Path.Combine(this.home, "学习机", "lesson1") + Path.DirectorySeparatorChar;
            Assert.Equal(dest, this.finished.DepressionNodes.CurrentHeader.DestDirectory);
            string[] folders = { Path.Combine("名校课堂", "黄冈中学"), "视频课堂", Path.Combine("视频课堂", "备份") };
            foreach (string folder in folders)
            {
                // Every target folder receives the same file, with the entry's inner video/ path
                // kept.
                Assert.Equal("video", File.ReadAllText(Path.Combine(dest, folder, "video", "lesson1.MP4")));
            }
            Assert.Empty(Directory.GetFiles(dest, "readme.txt", SearchOption.AllDirectories));
            Assert.Equal(new List<string> { dest }, Rows(new ExcelOper().getDepressPathReader("2001")));
            // One row per target folder, in the order given, each stored with a trailing
            // separator.
            Assert.Equal(Array.ConvertAll(folders, f => f + Path.DirectorySeparatorChar), Rows(new ExcelOper().getDirAddPathValueReader("2001")).ToArray());
        }

        [Fact]
        public void ADamagedPackageIsReportedForDownloadingAgain()
        {
            string package = Path.Combine(this.home, "lesson1.zip");
            File.WriteAllText(package, "not a zip");

            // Here the extension is given without a dot.
            DepressInterface.Depress(package, new List<string> { "mp4" }, Model(), "BOOK2", @"名校课堂\黄冈中学", "", "");

            Assert.False(this.finished.FileRight);
            // The source directory plus the source name rebuild the package path, which tells the
            // caller what to download again.
            Assert.Equal(package, this.finished.DepressionNodes.CurrentHeader.SourceDirectory + this.finished.DepressionNodes.CurrentHeader.SourceName);
            Assert.Empty(Rows(new ExcelOper().getDepressPathReader("2001")));
        }
    }
}
