/*
 * Publishes catalogue rows as the server would, lets the screen's catalogue check run, and checks
 * what the open model trees read again. The first test expects the chosen tree to grow while a
 * different list on screen stays as it is. The second opens T900 and T901 together, changes course
 * 12's address, and waits for the new file to be downloaded and unpacked.
 */
using System.IO;
using System.Linq;
using common;
using MyDownloader.App.UI;
using MyDownloader.Core;
using Xunit;

namespace MyDownloader.Tests
{
    /// <summary>
    /// Re-reads of the open model trees after a catalogue check.
    /// </summary>
    public partial class ScreenTests
    {
        [Fact]
        public void ARereadOfTheChosenModelsTreeLeavesAnotherShownListAsItIs()
        {
            // Course 13 is in the material catalogue before the screen opens, but no model lists
            // it yet.
            DatabaseTests.CreateDatabase(this.down.excelDirectory + "资料BBK.EDBC", "insert into 资料BBK values ('第三课','13','300K','2020-01-02','0','','0','1','1','1','0','','','','','T900')");
            DownloaderUserControl screen = this.ChooseT900();
            // Publishing the T900 row is what adds course 13 to the model, so T900 goes from 2
            // courses to 3 once the re-read has run.
            this.Publish("T900", "insert into T900 values ('T900','同步课堂','一年级','语文','','13','同步课堂','3','','','','2020-01-02','')");
            screen.setTabTableCourse("最近更新;今天更新");

            // The update asks the server about 20 s after the start's loaders are done.
            Pump(() => screen.TreeViewDataList.Nodes["T900"].Text == "T900（3）", 60000);

            Assert.Equal("T900（3）", screen.TreeViewDataList.Nodes["T900"].Text);
            Assert.Equal("最近更新;今天更新", screen.listName);
            // The 今天更新 list keeps its rows 11 and 12 and does not take course 13.
            Assert.Equal(new[] { "11", "12" }, Rows(screen).Select(r => r.Tag.ToString()).OrderBy(t => t));
        }

        [Fact]
        public void TwoOpenTreesRereadAfterTheMaterialCatalogueBothTakeAChangedCourseWhoseDownloadEndsUnpackedInDownloaded()
        {
            // T901 holds course 12 too.
            File.WriteAllText(this.down.excelDirectory + "MACHINETYPE.EDBC", "<MachineTypes><MachineType><No>1</No><Type>点读机</Type><Code>1001</Code><Name>T900</Name></MachineType>"
                + "<MachineType><No>2</No><Type>点读机</Type><Code>1002</Code><Name>T901</Name></MachineType></MachineTypes>");
            DatabaseTests.CreateDatabase(this.down.excelDirectory + "T901.EDBC",
                "create table T901 (NODE1 text, NODE2 text, NODE3 text, NODE4 text, NODE5 text, FILEID text, MACHINEPATH text, SN text, chapters_0 text, chapters_1 text, chapters_2 text, ADDTIME text, FILEPATH text)",
                "insert into T901 values ('T901','同步课堂','一年级','语文','','12','同步课堂','2','','','','2020-01-01','')");
            DownloaderUserControl screen = this.ChooseT900();
            // Course 12 is downloaded once under its old address before the change.
            this.Download(screen);
            screen.selectXinghao("T901");
            Pump(() => screen.TreeViewDataList.Nodes.ContainsKey("T901") && Rows(screen).Count() == 1, 15000);
            OptionDataAutoUpdate option = new OptionDataAutoUpdate();
            // Saves automatic start and the suggested data download as turned on.
            option.AutoStartOrNoFlag = "true";
            option.UpdateDataDownSuggest = "true";
            new OptionDataAutoUpdateOpra().SaveOptionRecord(option);
            string url = this.prefix + "c/two-new.zip";
            // The published change gives course 12 a new encrypted address and sets ISOVERRIDE to
            // 1.
            this.Publish("资料BBK", "update 资料BBK set FILEPATH = '" + new URLDESOperClass().EncryptString(url) + "', ISOVERRIDE = '1' where FILEID = '12'");

            // The update asks the server about 20 s after the start's loaders are done.
            string depression = EnvironmentDirectory.GetEnvironmentDirectory() + "depression.EDBC";
            // In SQL, || joins the two columns, so each row gives the full path of an unpacked
            // file to compare with LocalFile.
            string unpacked = "select sourceDirectory || sourceName from headItem where sourceId = '12'";
            Downloader d = this.Downloads().Single(x => x.SourceId == "12");
            // All three conditions must hold at once: the downloader follows the new URL, has
            // finished, and its file is listed as unpacked. The limit is 90000 ms.
            Pump(() => d.ResourceLocation.URL == url && d.FinishedBefore && DatabaseTests.Column(depression, unpacked).Contains(d.LocalFile), 90000);

            // Each open tree must hold course 12 exactly once, with the new URL.
            Assert.All(new[] { "T900", "T901" }, m => Assert.Equal(url, screen.xinghaoMyTreeNode[m].getLeafUrlSmartDownDic().Values.Single(s => s.Course.Id == "12").Course.Url));
            Assert.Contains(d.LocalFile, DatabaseTests.Column(depression, unpacked));
            Assert.Equal(new[] { url }, this.down.hasDowningMyTreeNode.SubNodeList[1].SmartDownList.Where(m => m.Course.Id == "12").Select(m => m.Course.Url));
            // No course is left in SubNodeList[0]; course 12 sits only in SubNodeList[1].
            Assert.Empty(this.down.hasDowningMyTreeNode.SubNodeList[0].SmartDownList);
        }
    }
}
