// Stand-in for the maker's web-resource search library WebBrowerForm (SearchNetForm), written from this program's calls.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Net;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Web;
using System.Windows.Forms;
using System.Xml;

namespace WebBrowerForm
{
    /// <summary>
    /// 网上资料搜索界面。向 ReadSynIni [DownloadModel] searchNetURL 给出的地址发 GET 请求
    /// （参数 key 为搜索文字、machine 为机型，UTF-8 编码），应答是
    /// &lt;Files&gt;&lt;File FileId=".." FileName=".." FileUrl=".." FileUpdateTime="yyyy-MM-dd HH:mm:ss" .../&gt;&lt;/Files&gt;，
    /// 属性名即 FileModelEventArgs 的字段名。选定的文件以 urlGetRcordeEvent 交出。
    /// </summary>
    public class SearchNetForm : UserControl
    {
        public event EventHandler<UrlEvent> urlGetRcordeEvent;

        /// <summary>
        /// 结果列表（原来在此处显示网页）。
        /// </summary>
        public ListView webBrowser1;
        public string inputText = "";
        public string xinghao = "";
        private TextBox txtInput;
        private Button btnSearch;
        private Button btnAdd;
        private Label lblState;
        private int searchNo;

        public SearchNetForm()
        {
            this.Size = new Size(600, 400);
            this.BackColor = Color.White;
            this.txtInput = new TextBox();
            this.txtInput.Bounds = new Rectangle(8, 8, 300, 22);
            this.txtInput.KeyDown += new KeyEventHandler(this.txtInput_KeyDown);
            this.btnSearch = new Button();
            this.btnSearch.Text = "搜索";
            this.btnSearch.Bounds = new Rectangle(316, 7, 70, 24);
            this.btnSearch.Click += new EventHandler(this.btnSearch_Click);
            this.lblState = new Label();
            this.lblState.Bounds = new Rectangle(396, 11, 196, 18);
            this.lblState.Anchor = AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top;
            this.webBrowser1 = new ListView();
            this.webBrowser1.Bounds = new Rectangle(8, 38, 584, 318);
            this.webBrowser1.Anchor = AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top | AnchorStyles.Bottom;
            this.webBrowser1.View = View.Details;
            this.webBrowser1.FullRowSelect = true;
            this.webBrowser1.Columns.Add("文件名", 260);
            this.webBrowser1.Columns.Add("大小", 80);
            this.webBrowser1.Columns.Add("更新时间", 120);
            this.webBrowser1.Columns.Add("适用机型", 120);
            this.webBrowser1.DoubleClick += new EventHandler(this.btnAdd_Click);
            this.btnAdd = new Button();
            this.btnAdd.Text = "添加到列表";
            this.btnAdd.Bounds = new Rectangle(492, 364, 100, 26);
            this.btnAdd.Anchor = AnchorStyles.Right | AnchorStyles.Bottom;
            this.btnAdd.Click += new EventHandler(this.btnAdd_Click);
            this.Controls.AddRange(new Control[] { this.txtInput, this.btnSearch, this.lblState, this.webBrowser1, this.btnAdd });
        }

        /// <summary>
        /// 以 text 为搜索文字、model 为机型搜索。
        /// </summary>
        public void SetTextSearch(string text, string model)
        {
            this.txtInput.Text = text;
            this.xinghao = model;
            this.Search();
        }

        /// <summary>
        /// 列表上“网上搜索”按钮的搜索。
        /// </summary>
        public void XptableBaiduClick(string text, string model)
        {
            this.SetTextSearch(text, model);
        }

        private void txtInput_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter)
            {
                this.Search();
            }
        }

        private void btnSearch_Click(object sender, EventArgs e)
        {
            this.Search();
        }

        private void Search()
        {
            this.inputText = this.txtInput.Text.Trim();
            this.webBrowser1.Items.Clear();
            this.lblState.Text = "正在搜索…";
            int no = ++this.searchNo;
            string url = new common.ReadSynIni().ReadIniKeys("DownloadModel", "searchNetURL");
            url += (url.Contains("?") ? "&" : "?") + "key=" + HttpUtility.UrlEncode(this.inputText, Encoding.UTF8)
                + "&machine=" + HttpUtility.UrlEncode(this.xinghao, Encoding.UTF8);
            ThreadPool.QueueUserWorkItem(delegate
            {
                List<FileModelEventArgs> files = null;
                string error = null;
                try
                {
                    files = Fetch(url);
                }
                catch (Exception ex)
                {
                    error = ex.Message;
                }
                if (!this.IsDisposed && this.IsHandleCreated)
                {
                    this.BeginInvoke(new MethodInvoker(delegate { this.ShowResult(no, files, error); }));
                }
            });
        }

        private static List<FileModelEventArgs> Fetch(string url)
        {
            string answer;
            using (WebClient client = new WebClient())
            {
                client.Encoding = Encoding.UTF8;
                answer = client.DownloadString(url);
            }
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.XmlResolver = null;
            xmlDoc.LoadXml(answer);
            List<FileModelEventArgs> files = new List<FileModelEventArgs>();
            foreach (XmlNode node in xmlDoc.SelectNodes("/Files/File"))
            {
                FileModelEventArgs file = new FileModelEventArgs();
                foreach (XmlAttribute attribute in node.Attributes)
                {
                    FieldInfo field = typeof(FileModelEventArgs).GetField(attribute.Name);
                    if (field != null)
                    {
                        field.SetValue(file, field.FieldType == typeof(DateTime)
                            ? (object)DateTime.Parse(attribute.Value, CultureInfo.InvariantCulture) : attribute.Value);
                    }
                }
                files.Add(file);
            }
            return files;
        }

        private void ShowResult(int no, List<FileModelEventArgs> files, string error)
        {
            if (no != this.searchNo)
            {
                return;
            }
            if (error != null)
            {
                this.lblState.Text = "搜索失败：" + error;
                return;
            }
            foreach (FileModelEventArgs file in files)
            {
                ListViewItem item = new ListViewItem(new string[] { file.FileName, file.FileSize, file.FileUpdateTime.ToString("yyyy-MM-dd"), file.MachineIds });
                item.Tag = file;
                this.webBrowser1.Items.Add(item);
            }
            this.lblState.Text = "找到 " + files.Count + " 个文件";
        }

        private void btnAdd_Click(object sender, EventArgs e)
        {
            ListViewItem[] chosen = new ListViewItem[this.webBrowser1.SelectedItems.Count];
            this.webBrowser1.SelectedItems.CopyTo(chosen, 0);
            foreach (ListViewItem item in chosen)
            {
                if (this.urlGetRcordeEvent != null)
                {
                    this.urlGetRcordeEvent(this, new UrlEvent((FileModelEventArgs)item.Tag));
                }
            }
        }
    }
}
