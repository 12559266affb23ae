/*
 * Options page with a text box for the save folder and a browse button, laid out in code.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace MyDownloader.Core.UI
{
    public class SaveFolderUserControl : UserControl
    {
        private TextBox txtFolder = new TextBox();

        public SaveFolderUserControl()
        {
            this.Text = "默认路径";
            Label lblTitle = new Label();
            lblTitle.Text = "常用 -- 默认路径";
            lblTitle.Location = new Point(11, 6);
            lblTitle.AutoSize = true;
            Label lblFolder = new Label();
            lblFolder.Text = "下载文件保存到：";
            lblFolder.Location = new Point(11, 40);
            lblFolder.AutoSize = true;
            this.txtFolder.Name = "txtFolder";
            this.txtFolder.Location = new Point(13, 60);
            this.txtFolder.Width = 240;
            // Starts from the current setting as GetSaveFolder returns it, so the text ends with a
            // separator.
            this.txtFolder.Text = new CommonSetSavePath().GetSaveFolder();
            Button btnBrowse = new Button();
            btnBrowse.Text = "浏览...";
            btnBrowse.Location = new Point(260, 58);
            btnBrowse.Click += new EventHandler(this.btnBrowse_Click);
            this.Controls.AddRange(new Control[] { lblTitle, lblFolder, this.txtFolder, btnBrowse });
        }

        public string Folder
        {
            // Returns the text as typed, without checking it; PersistSettings saves it unchanged.
            get { return this.txtFolder.Text; }
        }

        private void btnBrowse_Click(object sender, EventArgs e)
        {
            using (FolderBrowserDialog dialog = new FolderBrowserDialog())
            {
                dialog.SelectedPath = this.txtFolder.Text;
                // Only OK replaces the text; cancelling keeps the old value, and the using block
                // disposes the dialog either way.
                if (dialog.ShowDialog(this) == DialogResult.OK)
                {
                    this.txtFolder.Text = dialog.SelectedPath;
                }
            }
        }
    }
}
