/*
 * Tests that .EDBC files, which are SQLite databases, work through the program's data layer.
 * CreateDatabase writes a file with Mono.Data.Sqlite, and Column reads the first column of a query
 * back through OleDBProviderHelper, so each test writes one way and checks the other. The tests
 * cover the SmartdownModel download list with its encrypted URLs, the Access functions UCASE and
 * TOP, a statement list that fails as a whole, ordered and date-filtered catalogue reads through
 * ExcelOper, and the removal of a corrupt catalogue. HOME is process-wide, so the UserData
 * collection keeps these tests from running alongside the others that change it.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.IO;
using common;
using Mono.Data.Sqlite;
using MyDownloader.App.UI;
using Xunit;

namespace MyDownloader.Tests
{
    /// <summary>
    /// The .EDBC databases are SQLite files opened through common.OleDBProviderHelper; the
    /// program's own Access SQL runs on them unchanged.
    /// </summary>
    [Collection("UserData")]
    public class DatabaseTests : IDisposable
    {
        /// <summary>
        /// Column list of the download-list table, created by the tests at the path
        /// OperatorNewFileDownload uses.
        /// </summary>
        private const string SmartdownModelTable = "create table SmartdownModel (autoStart text, rubbish text, dataAddTime text, NODE1 text, NODE2 text, NODE3 text, NODE4 text, NODE5 text, NODE6 text, MACHINEPATH text, PCPATH text, FILENAME text, FILEID text, FILESIZE text, ADDTIME text, EXTNAME text, SCHOOL text, TEACHERNAME text, TEACHERDESCRIPTION text, EDITION text, PICPATH text, CONTENT text, FILEPATH text, ISOVERRIDE text, ISBN text, ISDEL text, GRADE text, ATTRIBUTE1 text, ATTRIBUTE2 text, ATTRIBUTE3 text, ATTRIBUTE4 text, ATTRIBUTE5 text)";

        /// <summary>
        /// Temp directory set as HOME for one test and deleted with everything in it by Dispose.
        /// </summary>
        private readonly string home;

        public DatabaseTests()
        {
            this.home = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(this.home);
            // Environment variables are process-wide, which is why tests that set them share the
            // UserData collection and run one after another.
            Environment.SetEnvironmentVariable("HOME", this.home);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(this.home, ".config"));
        }

        public void Dispose()
        {
            Directory.Delete(this.home, true);
        }

        /// <summary>
        /// Opens the SQLite file, creating it when absent, and runs the statements in order on one
        /// connection with no transaction, so a failing statement leaves the earlier ones applied.
        /// Returning the path lets a call be passed straight on as an argument.
        /// </summary>
        internal static string CreateDatabase(string file, params string[] statements)
        {
            using (SqliteConnection connection = new SqliteConnection("Data Source=" + file))
            {
                connection.Open();
                foreach (string sql in statements)
                {
                    using (SqliteCommand command = new SqliteCommand(sql, connection))
                    {
                        command.ExecuteNonQuery();
                    }
                }
            }
            return file;
        }

        /// <summary>
        /// Collects column 0 of every row as a string and closes the connection before returning; a
        /// query with no rows gives an empty list.
        /// </summary>
        internal static List<string> Column(string file, string sql)
        {
            List<string> values = new List<string>();
            OleDbData data = new OleDBProviderHelper(file).ExecuteQueryReturnReader(sql);
            DbDataReader reader = data.OleDbDataReader;
            while (reader.Read())
            {
                values.Add(reader[0].ToString());
            }
            data.closeCon();
            return values;
        }

        /// <summary>
        /// Builds a minimal download entry whose course id and URL are set by the caller. The file
        /// name carries an apostrophe, so reading it back unchanged shows the quote survives the
        /// program's SQL.
        /// </summary>
        private static NewFileDownloadClass NewFile(string url, string id)
        {
            NewFileDownloadClass newFile = new NewFileDownloadClass();
            newFile.NewDownLoadUrl = url;
            newFile.Rubbish = "0";
            newFile.NewDownLoadSmartDownModel = new SmartDownModel();
            newFile.NewDownLoadSmartDownModel.Node1 = "BOOK2";
            newFile.NewDownLoadSmartDownModel.Course = new Course();
            newFile.NewDownLoadSmartDownModel.Course.Id = id;
            newFile.NewDownLoadSmartDownModel.Course.Url = url;
            newFile.NewDownLoadSmartDownModel.Course.FileName = "Lesson 1 O'Neil";
            return newFile;
        }

        [Fact]
        public void NewFileIsStoredEncryptedAndFoundAgainByItsUrl()
        {
            string file = CreateDatabase(EnvironmentDirectory.GetEnvironmentDirectory() + "downloads_tmp.EDBC", SmartdownModelTable);
            string url = "http://127.0.0.1/course/语文/lesson1.mp4";

            new OperatorNewFileDownload().AddNewFileDownloadClassList(new List<NewFileDownloadClass> { NewFile(url, "123") });
            // FILEPATH holds URLDESOperClass's encryption of the URL, not the URL itself.
            Assert.Equal(new List<string> { new URLDESOperClass().EncryptString(url) }, Column(file, "select FILEPATH from SmartdownModel"));

            // Lookup with the plain URL still finds the row. ExtName comes from the URL, because
            // the file name has no extension: ".../lesson1.mp4" gives "mp4".
            NewFileDownloadClass found = new OperatorNewFileDownload().GetNewFileDownloadClass(url);
            Assert.Equal(url, found.NewDownLoadUrl);
            Assert.Equal("123", found.NewDownLoadSmartDownModel.Course.Id);
            Assert.Equal("Lesson 1 O'Neil", found.NewDownLoadSmartDownModel.Course.FileName);
            Assert.Equal("mp4", found.NewDownLoadSmartDownModel.Course.ExtName);
        }

        [Fact]
        public void ListingDeletesRowsWhoseAddressCannotBeReadByIsNumeric()
        {
            // A row whose FILEPATH is not an encrypted address is in the table before a valid
            // entry, FILEID 456, is added through the program.
            string file = CreateDatabase(EnvironmentDirectory.GetEnvironmentDirectory() + "downloads_tmp.EDBC", SmartdownModelTable,
                "insert into SmartdownModel (FILEID, FILEPATH, NODE1) values ('abc', 'not-an-address', 'BOOK2')");
            new OperatorNewFileDownload().AddNewFileDownloadClassList(new List<NewFileDownloadClass> { NewFile("http://127.0.0.1/a.mp4", "456") });

            List<NewFileDownloadClass> list = new OperatorNewFileDownload().GetNewFileDownloadClassList();

            Assert.Single(list);
            Assert.Equal("http://127.0.0.1/a.mp4", list[0].NewDownLoadUrl);
            // The bad row is gone from the file itself, not only from the returned list.
            Assert.Equal(new List<string> { "456" }, Column(file, "select FILEID from SmartdownModel"));
        }

        [Fact]
        public void AccessTopAndUcaseRunOnSqlite()
        {
            // Row 1 mixes Latin letters and Chinese text, so UCASE must change only the letters:
            // 'book2|...h1' becomes 'BOOK2|...H1'.
            string file = CreateDatabase(Path.Combine(this.home, "downloads.EDBC"),
                "create table DownloadItem (sourceId text, machineIds text)",
                "insert into DownloadItem values ('1', 'book2|视频学习机h1')",
                "insert into DownloadItem values ('2', 't2000')");
            OleDBProviderHelper helper = new OleDBProviderHelper(file);

            helper.ExecuteNonListQuery(new List<string> { "Update DownloadItem SET machineIds=UCASE(machineIds)" });

            // The helper reports a failed statement in ErrorInfo rather than by throwing, so an
            // empty string means success.
            Assert.Equal("", helper.ErrorInfo);
            Assert.Equal(new List<string> { "BOOK2|视频学习机H1", "T2000" }, Column(file, "select machineIds from DownloadItem order by sourceId"));
            // TOP 1 is Access syntax; getting exactly one row back shows it works on SQLite.
            Assert.Single(Column(file, "select top 1 sourceid from DownloadItem"));
        }

        [Fact]
        public void AStatementListRunsAsOneTransaction()
        {
            string file = CreateDatabase(Path.Combine(this.home, "downloads.EDBC"), "create table SegmentItem (sourceId text, i text)");
            OleDBProviderHelper helper = new OleDBProviderHelper(file);

            // The second statement names a missing table, so the list fails part way through.
            helper.ExecuteNonListQueryForDepress(new List<string>
            {
                "insert into SegmentItem(sourceId ,i) values('1','0')",
                "insert into NoSuchTable(sourceId) values('1')"
            });

            Assert.NotEqual("", helper.ErrorInfo);
            // The first insert is undone with the failure and leaves the table empty.
            Assert.Empty(Column(file, "select sourceId from SegmentItem"));
        }

        [Fact]
        public void ExcelOperReadsAModelCatalogueInTreeOrder()
        {
            // Rows are inserted in reverse: SN 10, then 2, then 1.
            string file = CreateDatabase(Path.Combine(this.home, "BOOK2.EDBC"),
                "create table BOOK2 (NODE1 text, NODE2 text, NODE3 text, NODE4 text, NODE5 text, FILEID text, FILEPATH text, MACHINEPATH text, SN integer, chapters_0 text, chapters_1 text, chapters_2 text, ADDTIME text, isdel text)",
                "insert into BOOK2 values ('BOOK2', '同步', '三年级', '数学', '', '12', 'x', 'sx', 10, '', '', '', '2012-06-02 08:00:00', '0')",
                "insert into BOOK2 values ('BOOK2', '同步', '三年级', '数学', '', '11', 'x', 'sx', 2, '', '', '', '2012-05-01 08:00:00', '0')",
                "insert into BOOK2 values ('BOOK2', '同步', '一年级', '语文', '', '10', 'x', 'yw', 1, '', '', '', '2012-05-01 08:00:00', '0')");

            OleDbData all = new ExcelOper().getMachineReader(file, "BOOK2", "");
            List<string> ids = new List<string>();
            while (all.OleDbDataReader.Read())
            {
                ids.Add(all.OleDbDataReader["FILEID"].ToString());
            }
            all.closeCon();
            // With a cutoff, only rows whose ADDTIME is later than it are counted; of the three
            // rows, only FILEID 12 is.
            OleDbData newer = new ExcelOper().getMachineReader(file, "BOOK2", "2012-06-01 00:00:00");
            newer.closeCon();

            // Count is checked after closeCon, so it must stay valid once the reader is closed.
            Assert.Equal(3, all.Count);
            // The expected order follows ascending SN (1, 2, 10); because SN is an integer column,
            // 2 sorts before 10.
            Assert.Equal(new List<string> { "10", "11", "12" }, ids);
            Assert.Equal(1, newer.Count);
        }

        [Fact]
        public void ADamagedCatalogueIsReportedLikeJetAndDeleted()
        {
            string file = Path.Combine(this.home, "BOOK2.EDBC");
            // A text file under the catalogue's name, like one left by a cut-off download.
            File.WriteAllText(file, "this is not a database file, it was cut off while downloading");
            ExcelOper excelOper = new ExcelOper();

            OleDBProviderHelper helper = new OleDBProviderHelper(file);
            // Both the helper and getMachineReader meet the corrupt file. The helper must record
            // the expected error prefix, and the file must be deleted.
            helper.ExecuteQueryReturnReader("select FILEID from [BOOK2]");
            excelOper.getMachineReader(file, "BOOK2", "");

            Assert.StartsWith("不可识别的数据库格式 ", helper.ErrorInfo);
            Assert.False(File.Exists(file));
        }
    }
}
