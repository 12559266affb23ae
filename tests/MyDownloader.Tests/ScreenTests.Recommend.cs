/*
 * Seeds one recommended course, 41, in the 资料课程BBK and 推荐课程 catalogues, marks T900 as a
 * recommended model and opens it. It then checks the 中考课程 branch and its single row.
 */
using System.Linq;
using System.Windows.Forms;
using BBKEDUSoftApp;
using common;
using MyDownloader.App.UI;
using Xunit;

namespace MyDownloader.Tests
{
    /// <summary>
    /// The recommended courses (推荐课程) in the tree of a model on the recommended list.
    /// </summary>
    public partial class ScreenTests
    {
        [Fact]
        public void ARecommendedModelShowsTheRecommendedCoursesOnItsFirstChoice()
        {
            string catalogue = this.down.excelDirectory;
            DatabaseTests.CreateDatabase(catalogue + "资料课程BBK.EDBC",
                "create table 资料课程BBK (FILEID text, FILENAME text, FILESIZE text, ADDTIME text, TEACHERNAME text, FILEPATH text, GRADE text, MACHINES text, SUBJECT text, ISDEL text)",
                "insert into 资料课程BBK values ('41','函数与图像','300K','2020-01-01 00:00:00','0','" + new URLDESOperClass().EncryptString(this.prefix + "c/41.zip") + "','9','T900','2','0')");
            DatabaseTests.CreateDatabase(catalogue + "推荐课程.EDBC",
                "create table 推荐课程 (NODE1 text, NODE2 text, NODE3 text, NODE4 text, NODE5 text, MACHINEPATH text, FILEID text, SN text, ORDERNUM text, courseTitle text, COURSEINFOMATION text, ADDTIME text)",
                "insert into 推荐课程 values ('推荐课程','中考课程','数学','数学','','中考专题','41','1','1','函数与图像','','2020-01-01')");
            // As at a program start: the recommended courses are not read yet.
            Util.isLoadRecormand = false;
            // Unsignals recommandLoadOver together with the flag above, so the recommended courses
            // do not count as loaded yet.
            this.down.recommandLoadOver.Reset();
            SoftMainForm form;
            DownloaderUserControl screen = this.Screen(out form);
            // The commas around T900 delimit it within the list of recommended models.
            screen.recommandXinghaoStr = ",T900,";
            screen.LoadJixingExcel();

            screen.selectXinghao("T900");
            TreeNodeCollection nodes = screen.TreeViewDataList.Nodes;
            // The branch key is NODE1 and NODE2 of the 推荐课程 row, joined by a semicolon.
            Pump(() => nodes.ContainsKey("T900") && nodes["T900"].Nodes.ContainsKey("推荐课程;中考课程"), 15000);

            // 3 is the two courses T900 lists without recommendations, plus course 41.
            Assert.Equal("T900（3）", nodes["T900"].Text);
            Assert.Equal("中考课程（1）", nodes["T900"].Nodes["推荐课程;中考课程"].Text);
            screen.setCourseDetail(nodes["T900"].Nodes["推荐课程;中考课程"]);
            Assert.Equal(new[] { "41" }, Rows(screen).Select(r => r.Tag.ToString()));
        }
    }
}
