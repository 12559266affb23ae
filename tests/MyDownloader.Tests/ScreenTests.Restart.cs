using System.Linq;
using common;
using MyDownloader.App.UI;
using MyDownloader.Core;
using MyDownloader.DownService;
using MyDownloader.Extension.PersistedList;
using Xunit;

namespace MyDownloader.Tests
{
    /// <summary>
    /// What a close of the main form and a new start keep of the download list.
    /// </summary>
    public partial class ScreenTests
    {
        [Fact]
        public void ADownloadRemovedForGoodIsNotInTheListLoadedAtTheNextStart()
        {
            DownloaderUserControl screen = this.ChooseT900();
            this.delay = 50;
            this.Download(screen);
            Pump(() => this.Downloads().All(d => d.FinishedBefore), 10000);
            screen.setTabTableCourse("下载DownLoad;已下载");
            Rows(screen).First(r => r.Tag.ToString() == "11").Cells[0].Checked = true;

            // Shift+Del (彻底删除), the question answered yes.
            screen.RemoveWithFileSelectionsNoForm();
            Pump(() => this.down.hasDowningMyTreeNode.SubNodeList[1].SmartDownList.Count == 1, 10000);
            this.CloseAndStartAgain(screen);

            Pump(() => this.Downloads().Any(d => d.SourceId == "12"), 15000);
            Assert.Equal(new[] { "12" }, this.Downloads().Select(d => d.SourceId));
        }

        [Theory]
        [InlineData("True", true)]
        [InlineData("False", false)]
        public void UnfinishedSavedDownloadsStartAfterTheLoadOnlyWithAutoStartTickedAndUpToTheSavedQueueSize(string autoDownload, bool starts)
        {
            OptionRecord record = new OptionRecordOpra().GetOptionRecord();
            record.AutoDownload = autoDownload;
            new OptionRecordOpra().SaveOptionRecord(record);
            new DownQueueSynSettingIni().WriteQueueIni("DownloadQueue", "DownQueue", "3");
            this.down.SetMaxDownloadQuenen();
            DownloaderUserControl screen = this.ChooseT900();
            this.delay = 1000;
            Check(screen);
            screen.StartSelections(null);
            Pump(() => this.Downloads().Count(d => d.Rate > 0) == 2, 15000);
            // Saved before the close; the new start's queue size is still its default, 3.
            new DownQueueSynSettingIni().WriteQueueIni("DownloadQueue", "DownQueue", "1");
            this.CloseAndStartAgain(screen);

            Pump(() => this.Downloads().Count() == 2 && this.Downloads().Any(d => d.State == DownloaderState.Working), starts ? 15000 : 5000);
            Pump(() => false, 500);
            Assert.Equal(new[] { "11", "12" }, this.down.hasDowningMyTreeNode.SubNodeList[0].SmartDownList.Select(m => m.Course.Id).OrderBy(id => id));
            Assert.Equal(starts ? 1 : 0, this.Downloads().Count(d => d.State == DownloaderState.Working));
            Assert.Equal(starts ? 1 : 0, this.Downloads().Count(d => this.down.willDownloadItem.ContainsKey(d.ResourceLocation.URL)));
        }

        /// <summary>
        /// The main form's close (it saves the list), then a new start: an empty queue, the screen
        /// with T900 chosen, then the list saved in downloads.EDBC.
        /// </summary>
        private void CloseAndStartAgain(DownloaderUserControl screen)
        {
            // The close saves every download in the engine: as in the program, only this test's.
            foreach (Downloader d in DownloadManager.Instance.Downloads.Except(this.Downloads()).ToArray())
            {
                DownloadManager.Instance.RemoveDownloadFromRubbish(d, false);
            }
            screen.ParentForm.Close();
            this.screens.Remove(screen);
            Detach(screen);
            foreach (Downloader d in this.Downloads().ToArray())
            {
                this.down.PauseRemoveEndTurnOther(d.ResourceLocation.URL, PauseRemoveEndOperator.REMOVEOPERATOR);
                DownloadManager.Instance.RemoveDownloadFromRubbish(d, false);
            }
            foreach (MyTreeNode list in this.down.hasDowningMyTreeNode.SubNodeList)
            {
                list.SmartDownList.Clear();
                list.SmartDownDic.Clear();
            }
            this.ChooseT900();
            new PersistedListExtension();
        }
    }
}
