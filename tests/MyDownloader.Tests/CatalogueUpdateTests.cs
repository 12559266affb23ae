/*
 * Tests that local .EDBC catalogue files are refreshed from ZIP archives in the shared
 * StandInServer root. Each test builds a catalogue on the server side and zips it with
 * PutOnServer. It then prepares a local copy in a private temp folder and calls the program's
 * update or read entry point. The asserts check three things: a local file is replaced only when
 * it is older than the server's ZIP, a corrupt local catalogue and a corrupt local ZIP are
 * replaced by the server copy, and the fetched ZIP is not left in the local folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using common;
using ExcelFileUpdateLibrary;
using Mono.Data.Sqlite;
using MyDownloader.App.UI;
using Xunit;

namespace MyDownloader.Tests
{
    /// <summary>
    /// Catalogue files (.EDBC) kept up to date from the server's ZIPs (ServersDirectory + name.ZIP).
    /// </summary>
    public class CatalogueUpdateTests : IClassFixture<StandInServer>, IDisposable
    {
        /// <summary>
        /// Shared by every test in the class through IClassFixture, so a ZIP name written to its
        /// Root overwrites the one from an earlier test.
        /// </summary>
        private readonly StandInServer server;
        /// <summary>
        /// A fresh random directory for each instance; xUnit builds one instance per test, so local
        /// files of different tests never meet.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

        public CatalogueUpdateTests(StandInServer server)
        {
            this.server = server;
            Directory.CreateDirectory(this.folder);
        }

        public void Dispose()
        {
            Directory.Delete(this.folder, true);
        }

        /// <summary>
        /// Zips the single file, under its own name, into zipName in the server root, then
        /// backdates the ZIP by one hour. A local file written just now is therefore newer than the
        /// ZIP, and one backdated by two hours is older.
        /// </summary>
        private void PutOnServer(string zipName, string file)
        {
            string zip = Path.Combine(this.server.Root, zipName);
            // ZipFile.Open in Create mode refuses an existing file, so a ZIP left by an earlier
            // test is removed first; File.Delete does nothing when the file is absent.
            File.Delete(zip);
            using (ZipArchive archive = ZipFile.Open(zip, ZipArchiveMode.Create))
            {
                archive.CreateEntryFromFile(file, Path.GetFileName(file));
            }
            File.SetLastWriteTimeUtc(zip, DateTime.UtcNow.AddHours(-1));
        }

        [Fact]
        public void FromDateDataToExcelReplacesOnlyAnOlderCatalogueFile()
        {
            string serverCopy = Path.Combine(this.server.Root, "Stat.EDBC");
            File.WriteAllText(serverCopy, "<Stats><Stat>server</Stat></Stats>");
            this.PutOnServer("Stat.ZIP", serverCopy);
            string local = Path.Combine(this.folder, "Stat.EDBC");
            File.WriteAllText(local, "<Stats><Stat>local</Stat></Stats>");

            // The local file was just written, so it is newer than the one-hour-old ZIP and must
            // be left as it is.
            new OperatorDataExcelClass().FromDateDataToExcel(local);
            Assert.Contains("local", File.ReadAllText(local));

            // Backdating by two hours makes the local copy older than the ZIP, so the second call
            // must overwrite it with the server content.
            File.SetLastWriteTimeUtc(local, DateTime.UtcNow.AddHours(-2));
            new OperatorDataExcelClass().FromDateDataToExcel(local);
            Assert.Contains("server", File.ReadAllText(local));
            // The ZIP is downloaded into the local folder only to be extracted; its absence shows
            // it was removed afterwards.
            Assert.False(File.Exists(Path.Combine(this.folder, "Stat.ZIP")));
        }

        [Fact]
        public void ADamagedCatalogueZipIsFetchedAgainFromTheServer()
        {
            // A real SQLite catalogue with one row, FILEID 12, in a table named after the file as
            // getMachineReader expects.
            string serverCopy = Path.Combine(this.server.Root, "BOOK2.EDBC");
            using (SqliteConnection connection = new SqliteConnection("Data Source=" + serverCopy))
            {
                connection.Open();
                foreach (string sql in new[]
                {
                    "create table BOOK2 (NODE1 text, NODE2 text, NODE3 text, NODE4 text, NODE5 text, FILEID text, FILEPATH text, MACHINEPATH text, SN integer, chapters_0 text, chapters_1 text, chapters_2 text, ADDTIME text, isdel text)",
                    "insert into BOOK2 values ('BOOK2', '同步', '三年级', '数学', '', '12', 'x', 'sx', 1, '', '', '', '2012-06-02 08:00:00', '0')"
                })
                {
                    using (SqliteCommand command = new SqliteCommand(sql, connection))
                    {
                        command.ExecuteNonQuery();
                    }
                }
            }
            this.PutOnServer("BOOK2.ZIP", serverCopy);
            string local = Path.Combine(this.folder, "BOOK2.EDBC");
            // Both the catalogue and its ZIP in the local folder are unreadable, so the read can
            // only succeed by fetching the server copy again.
            File.WriteAllText(local, "this is not a database file, it was cut off while downloading");
            File.WriteAllText(Path.Combine(this.folder, "BOOK2.ZIP"), "this is not a zip file either");

            // An empty third argument reads every row, so "12" can only appear if the re-fetched
            // copy was opened.
            OleDbData data = new ExcelOper().getMachineReader(local, "BOOK2", "");
            List<string> ids = new List<string>();
            while (data.OleDbDataReader.Read())
            {
                ids.Add(data.OleDbDataReader["FILEID"].ToString());
            }
            data.closeCon();

            Assert.Equal(new List<string> { "12" }, ids);
            Assert.False(File.Exists(Path.Combine(this.folder, "BOOK2.ZIP")));
        }
    }
}
