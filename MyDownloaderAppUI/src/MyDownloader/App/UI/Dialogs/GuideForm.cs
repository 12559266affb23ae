/*
 * A fixed-size help dialog, owned by the main window, that shows one of three sets of instructions
 * in a single label filling the window. The constructor builds the window and the label without
 * any text. Before showing the form, a caller picks one of the Show methods to fill in the title
 * and the text; calling another one later replaces both.
 */
using System.Drawing;
using System.Windows.Forms;
using BBKEDUSoftApp;

namespace MyDownloader.App.UI.Dialogs
{
    /// <summary>
    /// 帮助向导：同步、查找文件、下载三种说明
    /// </summary>
    public class GuideForm : Form
    {
        private Label lblGuide;

        public GuideForm(SoftMainForm softMainForm)
        {
            // Setting Owner lets CenterParent place the dialog over the main window and keeps the
            // dialog above that window.
            this.Owner = softMainForm;
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.ClientSize = new Size(420, 220);
            this.lblGuide = new Label();
            this.lblGuide.Dock = DockStyle.Fill;
            this.lblGuide.Padding = new Padding(16);
            this.Controls.Add(this.lblGuide);
        }

        public void ShowSynForm()
        {
            this.Text = "同步帮助";
            this.lblGuide.Text = "1. 用数据线把学习机接到电脑上。\n2. 在“已下载”列表中勾选要同步的资料。\n"
                + "3. 点击“同步”，选择要同步到的磁盘。\n4. 同步进度显示在列表下方，可以暂停、继续或终止。";
        }

        public void ShowFileFindForm()
        {
            this.Text = "查找文件帮助";
            this.lblGuide.Text = "1. 先选择机型。\n2. 在上方的搜索框输入文件名、年级、科目或拼音。\n"
                + "3. 找到的资料列在表格中，勾选后点击“下载”。";
        }

        public void ShowDownHelpForm()
        {
            this.Text = "下载帮助";
            this.lblGuide.Text = "1. 选择机型，在左边的目录中选择课程。\n2. 勾选资料后点击“下载”，或双击资料。\n"
                + "3. 下载进度在“正下载”中，下载完成的资料在“已下载”中。";
        }
    }
}
