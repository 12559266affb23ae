/*
 * Builds the main window: a top bar with the model label, model list, search box and picture, a
 * bottom status bar, and a tray icon. The constructor then hands off to the partial files for
 * device tracking and the download page, in that order. Public setters let the download page
 * update the model label and list. Closing the window either hides it to the tray, when the saved
 * option asks for that, or saves the download list before the process ends.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Net.NetworkInformation;
using System.Threading;
using System.Windows.Forms;
using common;
using MyDownloader.App.SingleInstancing;

namespace BBKEDUSoftApp
{
    /// <summary>
    /// 主窗体
    /// </summary>
    public partial class SoftMainForm : Form
    {
        /// <summary>
        /// 置位时下载页面可以把机器软件节点加入目录树
        /// </summary>
        public static ManualResetEvent eventAddSoftNode = new ManualResetEvent(true);

        #region 检索条件
        public string labelModel = "";
        public string labelGrade = "";
        public string labelSubject = "";
        public string labelPublisher = "";
        public SelectHelp SelectHelp = new SelectHelp();
        public bool canSearch;
        public bool isGuide;
        #endregion

        /// <summary>
        /// 窗口已收到系统托盘区
        /// </summary>
        public bool isTray;

        /// <summary>
        /// 下载完成后关机
        /// </summary>
        public CheckBox ChkBoxAutoClose;

        private Panel topPanel;
        private Label lblXinghao;
        private FlowLayoutPanel xinghaoPanel;
        private TextBox txtSearch;
        private PictureBox katongPic;
        private Panel bottomPanel;
        private NotifyIcon notifyIcon;
        private bool isExit;

        public SoftMainForm()
        {
            this.Text = "课程资源下载";
            this.ClientSize = new Size(1000, 680);
            this.StartPosition = FormStartPosition.CenterScreen;
            // Order matters: InitUsbInfo writes to lblSynInfo, and InitDownloaderUserControl
            // places labels using bottomPanel's width. InitializeComponent creates both first.
            this.InitializeComponent();
            this.InitUsbInfo();
            this.InitDownloaderUserControl();
        }

        private void InitializeComponent()
        {
            this.topPanel = new Panel();
            this.lblXinghao = new Label();
            this.xinghaoPanel = new FlowLayoutPanel();
            this.txtSearch = new TextBox();
            this.katongPic = new PictureBox();
            this.bottomPanel = new Panel();
            this.ChkBoxAutoClose = new CheckBox();
            this.lblSynInfo = new Label();
            this.notifyIcon = new NotifyIcon();

            this.lblXinghao.AutoSize = true;
            this.lblXinghao.Location = new Point(8, 10);
            this.xinghaoPanel.Location = new Point(8, 32);
            this.xinghaoPanel.Size = new Size(700, 24);
            this.txtSearch.Location = new Point(720, 8);
            this.txtSearch.Size = new Size(200, 21);
            this.katongPic.Location = new Point(930, 4);
            this.katongPic.Size = new Size(56, 52);
            this.topPanel.Dock = DockStyle.Top;
            this.topPanel.Height = 60;
            this.topPanel.Controls.AddRange(new Control[] { this.lblXinghao, this.xinghaoPanel, this.txtSearch, this.katongPic });

            this.ChkBoxAutoClose.AutoSize = true;
            this.ChkBoxAutoClose.Location = new Point(8, 4);
            this.ChkBoxAutoClose.Text = "下载完成后关机";
            this.lblSynInfo.AutoSize = true;
            this.lblSynInfo.Location = new Point(160, 7);
            this.bottomPanel.Dock = DockStyle.Bottom;
            this.bottomPanel.Height = 26;
            this.bottomPanel.Controls.AddRange(new Control[] { this.ChkBoxAutoClose, this.lblSynInfo });

            this.notifyIcon.Icon = this.Icon;
            this.notifyIcon.Text = this.Text;
            this.notifyIcon.ContextMenuStrip = new ContextMenuStrip();
            this.notifyIcon.ContextMenuStrip.Items.Add("显示主界面", null, this.miShow_Click);
            this.notifyIcon.ContextMenuStrip.Items.Add("退出", null, this.miExit_Click);
            this.notifyIcon.DoubleClick += new EventHandler(this.miShow_Click);

            this.Controls.Add(this.topPanel);
            this.Controls.Add(this.bottomPanel);
            this.FormClosing += new FormClosingEventHandler(this.SoftMainForm_FormClosing);
        }

        /// <summary>
        /// 承载的下载页面（单实例的 enforcer）；还没有时为 null
        /// </summary>
        public ISingleInstanceEnforcer GetEnforcer()
        {
            // Returns the first control that implements the interface. InitDownloaderUserControl
            // adds the download page in the constructor, so after construction this finds that
            // page.
            foreach (Control control in this.Controls)
            {
                if (control is ISingleInstanceEnforcer)
                {
                    return (ISingleInstanceEnforcer)control;
                }
            }
            return null;
        }

        #region 检索条件
        /// <summary>
        /// 显示当前的型号和机型；检索框停用（回到型号图时显示“请先选择型号”提示）的话，启用并清去提示
        /// </summary>
        public void setXinghao(string xinghao, string jixing)
        {
            // With xinghao A and jixing B the label reads A（B）; the colour is reset in case
            // SetSingleSelect greyed it.
            this.lblXinghao.Text = xinghao + "（" + jixing + "）";
            this.lblXinghao.ForeColor = this.ForeColor;
            // Re-enabling only a disabled box keeps any text the user typed while it was already
            // active.
            if (!this.txtSearch.Enabled)
            {
                this.txtSearch.Enabled = true;
                this.txtSearch.ForeColor = SystemColors.WindowText;
                this.txtSearch.Text = "";
            }
        }

        /// <summary>
        /// 单机型时显示该型号；select 为 "noselect" 时显示为未选中
        /// </summary>
        public void SetSingleSelect(string xinghao, string select)
        {
            this.lblXinghao.Text = xinghao;
            // Any other select value keeps the form's normal text colour.
            this.lblXinghao.ForeColor = select.Equals("noselect") ? Color.Gray : this.ForeColor;
        }

        /// <summary>
        /// 列出各机型的型号
        /// </summary>
        public void addXinghaoPanel(Dictionary<string, List<string>> jixingXinghaoDic)
        {
            // Clearing first makes each call replace the list instead of appending to it.
            this.xinghaoPanel.Controls.Clear();
            foreach (KeyValuePair<string, List<string>> jixing in jixingXinghaoDic)
            {
                Label label = new Label();
                label.AutoSize = true;
                // One label per machine type; key T with models a and b shows T：a、b.
                label.Text = jixing.Key + "：" + string.Join("、", jixing.Value.ToArray());
                this.xinghaoPanel.Controls.Add(label);
            }
        }

        /// <summary>
        /// 检索文字框
        /// </summary>
        public TextBox NowTextBox()
        {
            return this.txtSearch;
        }

        public void setkatongPicVisbible(bool visible)
        {
            this.katongPic.Visible = visible;
        }
        #endregion

        #region 窗口和托盘
        /// <summary>
        /// 基本设置选了“最小化到系统托盘区”时，关闭窗口收到托盘区
        /// </summary>
        private void SoftMainForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Options are read on every close, so a changed setting takes effect immediately.
            OptionRecord record = new OptionRecordOpra().GetOptionRecord();
            // The window goes to the tray only when the user closed it, the close did not come
            // from the tray menu's exit, and MiniTray is set to something other than false
            // (case-insensitive). A null MiniTray means a real close.
            if (!this.isExit && e.CloseReason == CloseReason.UserClosing && record.MiniTray != null && !record.MiniTray.ToLower().Equals("false"))
            {
                e.Cancel = true;
                this.Hide();
                this.notifyIcon.Visible = true;
                this.isTray = true;
            }
            else
            {
                // 退出程序：保存下载列表并备份数据库
                new MyDownloader.App.UI.PersistedListSaveClass().PersistListSavesForCloseSoft();
            }
        }

        /// <summary>
        /// 托盘菜单“显示主界面”
        /// </summary>
        public void miShow_Click(object sender, EventArgs e)
        {
            this.notifyIcon.Visible = false;
            this.isTray = false;
            this.Show();
            // Show alone does not restore a minimised window, so the state is reset before
            // Activate brings it forward.
            if (this.WindowState == FormWindowState.Minimized)
            {
                this.WindowState = FormWindowState.Normal;
            }
            this.Activate();
        }

        private void miExit_Click(object sender, EventArgs e)
        {
            // The flag makes FormClosing skip the tray check, so this close really ends the
            // program.
            this.isExit = true;
            this.Close();
        }

        /// <summary>
        /// 主菜单“下载”：显示下载页面
        /// </summary>
        public void z3_MouseDown(object sender, EventArgs e)
        {
            ClickOperatorCommandGlobal.judgeClickMenu = ClickOperatorCommand.Download;
            this.miShow_Click(sender, e);
        }
        #endregion

        #region 用户
        public string UserName
        {
            get { return Environment.UserName; }
        }

        /// <summary>
        /// 第一个非回环网卡的物理地址；没有时为空
        /// </summary>
        public string MacAddress
        {
            get
            {
                foreach (NetworkInterface adapter in NetworkInterface.GetAllNetworkInterfaces())
                {
                    // Skips loopback adapters and adapters with no hardware address; the first
                    // match is taken in the order GetAllNetworkInterfaces returns.
                    if (adapter.NetworkInterfaceType != NetworkInterfaceType.Loopback && adapter.GetPhysicalAddress().GetAddressBytes().Length > 0)
                    {
                        // PhysicalAddress.ToString gives hex digits without separators, such as
                        // 001122334455.
                        return adapter.GetPhysicalAddress().ToString();
                    }
                }
                return "";
            }
        }

        public string Ip
        {
            get { return new ComputerInfoMgr().GetIpAddress(); }
        }
        #endregion

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.usbWatcher.Dispose();
                this.notifyIcon.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
