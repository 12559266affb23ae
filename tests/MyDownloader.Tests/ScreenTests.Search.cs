/*
 * Types into the main form's search box through its protected key handler and reads the rows the
 * table lists. It adds web files by filling the search form's list and pressing its add button.
 * Web files are stored in xue999.EDBC under X plus the file id, and are shown under the node keyed
 * by baiduSearStr, grouped by Node2. One test sends the web list up, deletes the local store and
 * pulls the list back down.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using BBKEDUSoftApp;
using common;
using MyDownloader.App.UI;
using WebBrowerForm;
using Xunit;

namespace MyDownloader.Tests
{
    /// <summary>
    /// Searching the model's courses from the main form's search box, and web resources (百度资料)
    /// added from the search form.
    /// </summary>
    public partial class ScreenTests
    {
        [Fact]
        public void TheSearchBoxFindsACourseByItsNameOrItsPinyin()
        {
            DownloaderUserControl screen = this.ChooseT900();

            Assert.Equal(new[] { "12" }, Search(screen, "第二课"));
            // A pinyin spelling with no Chinese characters still finds course 11.
            Assert.Equal(new[] { "11" }, Search(screen, "diyike"));
        }

        [Fact]
        public void TheSearchBoxWorksAfterAReturnToTheGalleryAndANewChoice()
        {
            DownloaderUserControl screen = this.ChooseT900();
            // Returns to the model gallery and chooses T900 again; afterwards the box must be
            // enabled and search must still work.
            screen.returnJixingPic_Click(null, EventArgs.Empty);
            screen.selectXinghao("T900");
            Pump(() => Rows(screen).Count() == 2, 15000);

            Assert.True(((SoftMainForm)screen.ParentForm).NowTextBox().Enabled);
            Assert.Equal(new[] { "12" }, Search(screen, "第二课"));
        }

        [Fact]
        public void AFileAddedFromTheWebSearchIsStoredAndShownUnderTheWebNode()
        {
            DownloaderUserControl screen = this.ChooseT900();

            AddWebFile(screen, "31", "第三课");

            Pump(() => screen.TreeViewDataList.Nodes.ContainsKey(screen.baiduSearStr), 15000);
            TreeNode web = screen.TreeViewDataList.Nodes[screen.baiduSearStr];
            // One file under one Node2 branch gives the count 1 at both levels.
            Assert.Equal("百度搜索资料（1）", web.Text);
            Assert.Equal("同步课堂（1）", Assert.Single(web.Nodes.Cast<TreeNode>()).Text);
            SmartDownModel file = Assert.Single(screen.baiduNode.getLeafSmartDownList());
            // The stored id is the file id 31 with X in front.
            Assert.Equal("X31", file.Course.Id);
            Assert.Equal(this.prefix + "w/31.zip", file.Course.Url);
        }

        [Fact]
        public void TheWebListGoesUpToTheServiceAndComesBackDown()
        {
            DownloaderUserControl screen = this.ChooseT900();
            AddWebFile(screen, "32", "第四课");
            Pump(() => screen.TreeViewDataList.Nodes.ContainsKey(screen.baiduSearStr), 15000);

            screen.table_ButtonUpClick(null, null);
            // Another computer's list: here the local one, emptied.
            File.Delete(EnvironmentDirectory.GetEnvironmentDirectory() + "xue999.EDBC");
            // Each pass asks for the list again and then waits out the 1000 ms limit, because the
            // inner condition is never true. The whole retry gives up after 20000 ms.
            Pump(() =>
            {
                screen.table_ButtonDownClick(null, null);
                Pump(() => false, 1000);
                return StoredWebIds().Contains("X32");
            }, 20000);

            Assert.Equal(new[] { "X32" }, StoredWebIds());
        }

        /// <summary>
        /// The ids in the web-resource store xue999.EDBC.
        /// </summary>
        private static List<string> StoredWebIds()
        {
            string file = EnvironmentDirectory.GetEnvironmentDirectory() + "xue999.EDBC";
            // A missing file counts as an empty store, and the upload test creates that state by
            // deleting the file.
            return File.Exists(file) ? DatabaseTests.Column(file, "select Id from TB_Resources") : new List<string>();
        }

        /// <summary>
        /// Types text in the main form's search box and presses Enter; returns the ids listed.
        /// </summary>
        private static string[] Search(DownloaderUserControl screen, string text)
        {
            TextBox box = ((SoftMainForm)screen.ParentForm).NowTextBox();
            box.Text = text;
            // Enter is raised through the protected OnKeyDown, as a key press would raise it.
            typeof(Control).GetMethod("OnKeyDown", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(box, new object[] { new KeyEventArgs(Keys.Enter) });
            // The search is done when SearchContent ends with the typed text followed by a double
            // quote; ?? "" keeps a null value from throwing.
            Pump(() => (screen.table.SearchContent ?? "").EndsWith(text + "\""), 15000);
            return Rows(screen).Select(r => r.Tag.ToString()).ToArray();
        }

        /// <summary>
        /// Opens the web search form as the screen does and adds one found file for T900 from its list.
        /// </summary>
        private void AddWebFile(DownloaderUserControl screen, string id, string name)
        {
            screen.SetTableModelBaidu(name, false);
            // Find with searchAllChildren true looks through nested controls, and Single requires
            // exactly one such form.
            SearchNetForm search = (SearchNetForm)screen.Controls.Find("SearchNetForm", true).Single();
            FileModelEventArgs file = new FileModelEventArgs();
            file.FileId = id;
            file.FileName = name;
            file.FileUrl = this.prefix + "w/" + id + ".zip";
            file.FileSize = "300K";
            file.FileUpdateTime = DateTime.Now;
            file.MachineIds = "T900";
            file.Node2 = "同步课堂";
            // The item's Tag carries the file's details, while its text is only the name.
            ListViewItem item = search.webBrowser1.Items.Add(name);
            item.Tag = file;
            item.Selected = true;
            search.Controls.OfType<Button>().Single(b => b.Text == "添加到列表").PerformClick();
        }
    }
}
