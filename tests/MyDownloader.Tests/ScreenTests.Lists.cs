/*
 * Drives the T900 download screen through reflection. Private fields are read with Member,
 * protected On* handlers are called with Raise, and background work is awaited with Pump and a
 * time limit. Custom lists are checked in SelfDefiRecord, the store the screen writes, and again
 * after Restart over the same user data. The download tests watch this.down.hasDowningMyTreeNode,
 * whose SubNodeList[1] gains a course once its download has run.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using common;
using MyDownloader.App;
using MyDownloader.App.UI;
using Xunit;

namespace MyDownloader.Tests
{
    /// <summary>
    /// The lists of the download screen: custom lists (自定义设置), the status filter (状态筛选),
    /// the table's keys and select-all box, and the commands each list offers.
    /// </summary>
    public partial class ScreenTests
    {
        [Fact]
        public void ACustomListKeepsItsCoursesAfterARestart()
        {
            DownloaderUserControl screen = this.ChooseT900();
            TreeNode root = screen.TreeViewDataList.Nodes["自定义设置"];
            // The context menu is attached after start-up, so using it before it exists would
            // dereference null.
            Pump(() => root.ContextMenu != null, 5000);
            // 添加新型号 → T900 gives the model its first list, 新建列表1.
            root.ContextMenu.MenuItems[0].MenuItems.Cast<MenuItem>().First(m => m.Text == "T900").PerformClick();
            TreeNode list = root.Nodes["自定义设置;T900"].Nodes[0];
            // The key confirms that Nodes[0] is the newly made list under the model node.
            Assert.Equal("自定义设置;T900;新建列表1", list.Name);

            // Course 11 through the table menu 添加到自定义列表 → T900 → 新建列表1, course 12 dropped on the list.
            screen.TreeViewDataList.SelectedNode = Grade(screen);
            Rows(screen).First(r => r.Tag.ToString() == "11").Cells[0].Checked = true;
            ToolStripMenuItem model = (ToolStripMenuItem)Member<ToolStripMenuItem>(screen, "SelfToolStripMenuItem").DropDownItems.Cast<ToolStripItem>().First(i => i.Text == "T900");
            model.DropDownItems.Cast<ToolStripItem>().First(i => i.Text == "新建列表1").PerformClick();
            // Two pixels inside the top-left corner of the list node, turned into screen
            // coordinates because DragEventArgs carries screen coordinates.
            Point drop = screen.TreeViewDataList.PointToScreen(list.Bounds.Location + new Size(2, 2));
            Raise(screen.TreeViewDataList, "OnDragDrop", new DragEventArgs(new DataObject(new List<string> { "12" }), 0, drop.X, drop.Y, DragDropEffects.Move, DragDropEffects.Move));
            // Waits until the saved record holds both courses, so that the restart reads a
            // finished write.
            Pump(() => new SelfDefiRecord().GetSelfDefiRecordDic()["T900"]["新建列表1"].Count == 2, 5000);

            DownloaderUserControl again = this.Restart(screen);
            again.TreeViewDataList.SelectedNode = CustomList(again, "新建列表1");
            // The ids are ordered before comparing because the order in which the two ids are
            // saved is not checked.
            Assert.Equal(new[] { "11", "12" }, Rows(again).Select(r => r.Tag.ToString()).OrderBy(t => t));
        }

        [Fact]
        public void RenamingDeletingAndRemovingFromCustomListsAreKept()
        {
            // Seeds the record directly: model T900 with list 语文 holding courses 11 and 12, and an
            // empty list 备用.
            new SelfDefiRecord().SaveSelfDefiRecord(new Dictionary<string, Dictionary<string, Dictionary<string, string>>>
            {
                { "T900", new Dictionary<string, Dictionary<string, string>> { { "语文", new Dictionary<string, string> { { "11", "11" }, { "12", "12" } } }, { "备用", new Dictionary<string, string>() } } }
            });
            DownloaderUserControl screen = this.ChooseT900();
            TreeNode list = CustomList(screen, "语文");
            screen.TreeViewDataList.SelectedNode = list;

            // 从自定义列表中删除 on course 11, 重命名 to 古诗 through the label editor, 删除 on 备用.
            Rows(screen).First(r => r.Tag.ToString() == "11").Cells[0].Checked = true;
            Member<ToolStripMenuItem>(screen, "deleteSelfToolStripMenuItem").PerformClick();
            // MenuItems[0] on a list node starts the label edit. The new name goes into the
            // TextBox the tree shows, and EndEdit(false) commits it rather than cancelling it.
            list.ContextMenu.MenuItems[0].PerformClick();
            screen.TreeViewDataList.Controls.OfType<TextBox>().Single().Text = "古诗";
            list.EndEdit(false);
            // MenuItems[1] on 备用 deletes that list.
            CustomList(screen, "备用").ContextMenu.MenuItems[1].PerformClick();
            Pump(() => new SelfDefiRecord().GetSelfDefiRecordDic()["T900"].Keys.SequenceEqual(new[] { "古诗" }), 5000);

            DownloaderUserControl again = this.Restart(screen);
            Assert.Equal(new[] { "古诗" }, again.TreeViewDataList.Nodes["自定义设置"].Nodes["自定义设置;T900"].Nodes.Cast<TreeNode>().Select(n => n.Text));
            again.TreeViewDataList.SelectedNode = CustomList(again, "古诗");
            // Course 11 was removed before the rename, so only course 12 moves with the list to
            // its new name.
            Assert.Equal(new[] { "12" }, Rows(again).Select(r => r.Tag.ToString()));
        }

        [Fact]
        public void TheStatusFilterShowsOnlyRowsOfTheChosenState()
        {
            DownloaderUserControl screen = this.ReadyT900();
            screen.TreeViewDataList.SelectedNode = Grade(screen);
            Rows(screen).First(r => r.Tag.ToString() == "11").Cells[0].Checked = true;
            screen.StartSelections(null);
            // One course in SubNodeList[1] shows that the download of course 11 has run; the wait
            // is up to 30000 ms.
            Pump(() => this.down.hasDowningMyTreeNode.SubNodeList[1].SmartDownList.Count == 1, 30000);

            // The 状态筛选 menu: 全部, 未下载, 正下载, 已下载 …, 32 pixels each below a 3-pixel edge.
            Control menu = Member<Control>(screen, "zCMDownload");
            // y = 3 + 32 × 3 + 16 = 115, which is the middle of the fourth item, 已下载, so only the
            // downloaded course 11 is left.
            Raise(menu, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, 10, 3 + 32 * 3 + 16, 0));
            Assert.Equal(new[] { "11" }, Rows(screen).Select(r => r.Tag.ToString()));
            // y = 3 + 32 + 16 = 51 picks the second item, 未下载, so only course 12 is left.
            Raise(menu, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, 10, 3 + 32 * 1 + 16, 0));
            Assert.Equal(new[] { "12" }, Rows(screen).Select(r => r.Tag.ToString()));
        }

        [Fact]
        public void TheSelectAllBoxAndTheTableKeysTickAndStartTheCourses()
        {
            DownloaderUserControl screen = this.ReadyT900();
            screen.TreeViewDataList.SelectedNode = Grade(screen);
            CheckBox all = Member<CheckBox>(screen, "topCheckBox");
            Control batch = Member<Control>(screen, "BathchDownImage");

            // A click on the select-all box ticks every row and brings up the floating batch button.
            Raise(all, "OnClick", EventArgs.Empty);
            // Both the click and the mouse-up are raised, as a real click on the box would send
            // both.
            Raise(all, "OnMouseUp", new MouseEventArgs(MouseButtons.Left, 1, 2, 2, 0));
            Assert.All(Rows(screen), r => Assert.True(r.Cells[0].Checked));
            Assert.True(batch.Visible);
            Assert.Same(screen.imageDictionary["batdown"], batch.BackgroundImage);

            // In the table (a row focused), Ctrl+A clears them, Ctrl+A again ticks them and Ctrl+D downloads them.
            Raise(screen.table, "OnKeyDown", new KeyEventArgs(Keys.Down));
            // Ctrl+A toggles: every row was ticked, so this press clears them all.
            Raise(screen.table, "OnKeyDown", new KeyEventArgs(Keys.Control | Keys.A));
            Assert.All(Rows(screen), r => Assert.False(r.Cells[0].Checked));
            Raise(screen.table, "OnKeyDown", new KeyEventArgs(Keys.Control | Keys.A));
            Raise(screen.table, "OnKeyDown", new KeyEventArgs(Keys.Control | Keys.D));
            Pump(() => this.down.hasDowningMyTreeNode.SubNodeList[1].SmartDownList.Count == 2, 30000);
            // Both ids reach SubNodeList[1], which shows that Ctrl+D started the two ticked
            // courses.
            Assert.Equal(new[] { "11", "12" }, this.down.hasDowningMyTreeNode.SubNodeList[1].SmartDownList.Select(m => m.Course.Id).OrderBy(id => id));
        }

        [Fact]
        public void EachListOffersItsOwnCommands()
        {
            DownloaderUserControl screen = this.ReadyT900();
            Check(screen);
            screen.StartSelections(null);
            // Two courses in SubNodeList[1] means both were downloaded before the menus are
            // checked.
            Pump(() => this.down.hasDowningMyTreeNode.SubNodeList[1].SmartDownList.Count == 2, 30000);
            BtnBackPanel toolbar = Member<BtnBackPanel>(screen, "btnBackPanel");
            ToolStripMenuItem download = Member<ToolStripMenuItem>(screen, "DownLoadToolStripMenuItem");
            ToolStripMenuItem sync = Member<ToolStripMenuItem>(screen, "SynToolStripMenuItem");

            screen.TreeViewDataList.SelectedNode = Grade(screen);
            // A right-click on a row in the grade list enables download in both the toolbar and
            // the table menu.
            RightClickFirstRow(screen);
            Assert.True(toolbar.downEnable);
            Assert.True(download.Available);

            // In 已下载, the same click turns download off and sync on, in both the toolbar and the
            // menu.
            screen.setTabTableCourse("下载DownLoad;已下载");
            RightClickFirstRow(screen);
            Assert.False(toolbar.downEnable);
            Assert.True(toolbar.synEnable);
            Assert.False(download.Available);
            Assert.True(sync.Available);
        }

        /// <summary>
        /// T900 chosen once the screen's start-up tick has built its menus and side controls.
        /// </summary>
        private DownloaderUserControl ReadyT900()
        {
            DownloaderUserControl screen = this.ChooseT900();
            // Member returns null once the screen has cleared tmrInitControl; the check is
            // repeated for up to 5000 ms.
            Pump(() => Member<Timer>(screen, "tmrInitControl") == null, 5000);
            return screen;
        }

        /// <summary>
        /// The program started again with T900 chosen: a new main form and screen over the same user data.
        /// </summary>
        private DownloaderUserControl Restart(DownloaderUserControl screen)
        {
            Detach(screen);
            return this.ChooseT900();
        }

        private static TreeNode CustomList(DownloaderUserControl screen, string name)
        {
            TreeNode list = null;
            // Find searches every level for the key 自定义设置;T900; followed by the list name. The
            // lambda stores the match so that it can be returned after the wait.
            Pump(() => (list = screen.TreeViewDataList.Nodes.Find("自定义设置;T900;" + name, true).FirstOrDefault()) != null, 5000);
            return list;
        }

        private static TreeNode Grade(DownloaderUserControl screen)
        {
            // The first node under 同步课堂 of T900; the other tests list courses 11 and 12 from this
            // grade.
            return screen.TreeViewDataList.Nodes["T900"].Nodes["T900;同步课堂"].Nodes[0];
        }

        private static void RightClickFirstRow(DownloaderUserControl screen)
        {
            // Scans y downward from 0 at x = 40 for the first pixel inside row 0. First throws if
            // no pixel of the table falls in that row.
            int y = Enumerable.Range(0, screen.table.Height).First(i => screen.table.RowIndexAt(40, i) == 0);
            Raise(screen.table, "OnMouseDown", new MouseEventArgs(MouseButtons.Right, 1, 40, y, 0));
        }

        private static void Raise(Control control, string name, EventArgs e)
        {
            // Looks up the protected handler on Control by name and calls it with e, as if the
            // control had raised the event. A misspelt name leaves GetMethod returning null, and
            // the call then fails.
            typeof(Control).GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(control, new object[] { e });
        }

        internal static T Member<T>(DownloaderUserControl screen, string name)
        {
            // Reads a private instance field of DownloaderUserControl and casts it to T. An
            // unknown name gives a null FieldInfo and the call fails, while a field whose value is
            // null comes back as null.
            return (T)typeof(DownloaderUserControl).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(screen);
        }
    }
}
