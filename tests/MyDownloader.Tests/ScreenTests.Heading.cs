/*
 * Seeds a teacher, a chapter row 21 named 第一单元 and a T900 row for it, then opens T900. It clicks
 * the chapter row and then course 11, and checks which click fills the description box.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using common;
using MyDownloader.App.UI;
using XPTable.Models;
using Xunit;

namespace MyDownloader.Tests
{
    /// <summary>
    /// The detail panel on a list grouped by chapter.
    /// </summary>
    public partial class ScreenTests
    {
        [Fact]
        public void AChapterHeadingLeavesTheDescriptionOfTheCourseBelowIt()
        {
            WithMultiPublisher(() =>
            {
                File.WriteAllText(this.down.excelDirectory + "TeacherDescribe.EDBC", "<TeacherDescribes><TeacherDescribe><ID>7</ID><NAME>王明</NAME><SCHOOL>黄冈中学</SCHOOL><B/><D/><P/><S/><G/><J/></TeacherDescribe></TeacherDescribes>");
                // Gives course 11 teacher 7, the 王明 entry written just above, and adds 21 as a
                // catalogue row with no teacher.
                DatabaseTests.CreateDatabase(this.down.excelDirectory + "资料BBK.EDBC", "update 资料BBK set TEACHERNAME = '7' where FILEID = '11'",
                    "insert into 资料BBK (FILENAME, FILEID, ISDEL) values ('第一单元', '21', '0')");
                // chapters_0 is 1 on the T900 row for 21, and the test treats that row as the
                // chapter heading.
                DatabaseTests.CreateDatabase(this.down.excelDirectory + "T900.EDBC",
                    "insert into T900 (NODE1, NODE2, NODE3, NODE4, NODE5, FILEID, SN, chapters_0) values ('T900','同步课堂','一年级','语文','','21','0','1')");
                DownloaderUserControl screen = this.ChooseT900();
                Pump(() => Member<Label>(screen, "lblDataName") != null, 5000);
                screen.setCourseDetail(screen.TreeViewDataList.Nodes["T900"].Nodes["T900;同步课堂"].Nodes[0].Nodes[0]);

                Click(screen.table, screen.table.TableModel.Rows.Cast<Row>().First(r => r.Cells[1].Text == "第一单元"));
                // The heading click must not leave course 11's text in the box, so the later check
                // shows that it was the second click that wrote the text.
                Assert.DoesNotContain("课文朗读", Member<RichTextBox>(screen, "richTextBox1").Text);
                Click(screen.table, Rows(screen).First(r => r.Tag.ToString() == "11"));

                Assert.EndsWith("课文朗读", Member<RichTextBox>(screen, "richTextBox1").Text);
            });
        }
    }
}
