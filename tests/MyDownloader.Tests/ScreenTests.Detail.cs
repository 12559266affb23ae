using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using CommControl;
using MyDownloader.App.UI;
using MyDownloader.DownService;
using XPTable.Models;
using Xunit;

namespace MyDownloader.Tests
{
    /// <summary>
    /// The course detail panel and what the screen does with a finished course.
    /// </summary>
    public partial class ScreenTests
    {
        [Fact]
        public void ClickingACourseShowsItsPathDescriptionAndPicture()
        {
            DownloaderUserControl screen = this.ChooseT900();
            // The detail label is built by the start timer, two seconds after the screen.
            Pump(() => Member<Label>(screen, "lblDataName") != null, 5000);

            Click(screen.table, Rows(screen).First(r => r.Tag.ToString() == "11"));

            Assert.Equal("同步课堂 ＞ 一年级 ＞ 语文 ＞ 第一课", Member<Label>(screen, "lblDataName").Text);
            Assert.Equal("课文朗读", screen.getTxtDataDescription().Text);
            Assert.EndsWith("Config/VideoData/test.png", Member<PictureBox>(screen, "picBoxData").ImageLocation);
        }

        [Fact]
        public void ClickingACourseWithATeacherShowsTheTeacher()
        {
            File.WriteAllText(this.down.excelDirectory + "TeacherDescribe.EDBC", "<TeacherDescribes><TeacherDescribe><ID>7</ID><NAME>王明</NAME><SCHOOL>黄冈中学</SCHOOL><B/><D/><P/><S/><G/><J/></TeacherDescribe></TeacherDescribes>");
            DatabaseTests.CreateDatabase(this.down.excelDirectory + "资料BBK.EDBC", "update 资料BBK set TEACHERNAME = '7' where FILEID = '11'");
            DownloaderUserControl screen = this.ChooseT900();
            Pump(() => Member<Label>(screen, "lblDataName") != null, 5000);

            Click(screen.table, Rows(screen).First(r => r.Tag.ToString() == "11"));

            Assert.True(screen.getTeacherbPanel().Visible);
            Assert.Equal("王明    黄冈中学", typeof(TeacherbPanel).GetField("title", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(screen.getTeacherbPanel()));
        }

        /// <summary>
        /// Playing and opening the folder end at the shell's open of the file and of its folder
        /// (Process.Start), which Mono cannot do for a document: it is reached when the exception
        /// comes.
        /// </summary>
        [Fact]
        public void PlayAndOpenFolderReachTheShellForAFinishedCourse()
        {
            DownloaderUserControl screen = this.ChooseT900();
            this.Download(screen);
            screen.setTabTableCourse("下载DownLoad;已下载");

            Assert.Null(Record.Exception(() => screen.playVideo()));
            Tick(screen, 2, ActionDownloaderOperator.Play);
            Assert.IsType<Win32Exception>(Record.Exception(() => screen.playVideo()));
            Tick(screen, 1, ActionDownloaderOperator.OpenDirectory);
            Assert.IsType<Win32Exception>(Record.Exception(() => screen.OpenDirectoryToolStripMenuItem_Click(null, EventArgs.Empty)));
        }

        /// <summary>
        /// The list is rebuilt when a finished course is unpacked: the first rows are ticked again
        /// until the action picks them.
        /// </summary>
        private static void Tick(DownloaderUserControl screen, int count, ActionDownloaderOperator action)
        {
            Pump(() =>
            {
                Row[] rows = Rows(screen).ToArray();
                for (int i = 0; i < rows.Length; i++)
                {
                    rows[i].Cells[0].Checked = i < count;
                }
                return screen.getSelectedSmartdownByOperator(action).Count == count;
            }, 5000);
        }

        /// <summary>
        /// A left click on the row's second column, as the mouse gives it.
        /// </summary>
        private static void Click(XPTable.Models.Table table, Row row)
        {
            int y = Enumerable.Range(0, table.Height).First(at => table.RowIndexAt(table.ColumnModel.Columns[0].Width + 5, at) == row.Index);
            MethodInfo mouseDown = typeof(Control).GetMethod("OnMouseDown", BindingFlags.NonPublic | BindingFlags.Instance);
            mouseDown.Invoke(table, new object[] { new MouseEventArgs(MouseButtons.Left, 1, table.ColumnModel.Columns[0].Width + 5, y, 0) });
        }
    }
}
