/*
 * Shows a small window where the user types feedback and posts it, with the main form's user name,
 * to the suggestURL under DownloadModel in the ini file. Each click reads the address again, sends
 * the two form fields as UTF-8 and reports success or the error text in a message box.
 */
using System;
using System.Collections.Specialized;
using System.Drawing;
using System.Net;
using System.Text;
using System.Windows.Forms;
using BBKEDUSoftApp;
using CommControl;

namespace MyDownloader.App.UI
{
    /// <summary>
    /// 意见反馈：写下意见，提交到 [DownloadModel] suggestURL 的地址（表单字段 user、content）
    /// </summary>
    public class SuggestWebBrowser : Form
    {
        private SoftMainForm softMainForm;
        private TextBox txtContent;
        private Button btnSubmit;

        public SuggestWebBrowser(SoftMainForm softMainForm)
        {
            this.softMainForm = softMainForm;
            this.Text = "SuggestWebBrowser";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.ClientSize = new Size(480, 300);
            this.txtContent = new TextBox();
            this.txtContent.Multiline = true;
            this.txtContent.ScrollBars = ScrollBars.Vertical;
            this.txtContent.Dock = DockStyle.Fill;
            this.btnSubmit = new Button();
            this.btnSubmit.Text = "提交";
            this.btnSubmit.Dock = DockStyle.Bottom;
            this.btnSubmit.Click += new EventHandler(this.btnSubmit_Click);
            // The filling text box is added before the bottom-docked button, so the button claims
            // its strip first and the box takes the remaining space.
            this.Controls.Add(this.txtContent);
            this.Controls.Add(this.btnSubmit);
        }

        private void btnSubmit_Click(object sender, EventArgs e)
        {
            string message;
            try
            {
                string url = new common.ReadSynIni().ReadIniKeys("DownloadModel", "suggestURL");
                NameValueCollection form = new NameValueCollection();
                form.Add("user", this.softMainForm.UserName == null ? "" : this.softMainForm.UserName);
                form.Add("content", this.txtContent.Text);
                using (WebClient client = new WebClient())
                {
                    client.Encoding = Encoding.UTF8;
                    // The post runs on the UI thread, so the window waits until the server answers
                    // or the request fails.
                    client.UploadValues(url, form);
                }
                message = "谢谢您的意见！";
                // The text is cleared only after a successful post; on any failure it stays so the
                // user can send it again.
                this.txtContent.Text = "";
            }
            catch (Exception ex)
            {
                message = "提交失败：" + ex.Message;
            }
            using (MyMessageBox mmb = new MyMessageBox())
            {
                mmb.show(message, this);
            }
        }
    }
}
