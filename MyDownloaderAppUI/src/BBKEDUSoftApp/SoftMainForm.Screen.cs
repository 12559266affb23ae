/*
 * Builds the download page inside the main form and wires its events to the form's top and bottom
 * bars. The page control fills the form, two status labels go into the bottom panel, and a
 * settings button in the top panel calls the page's own handler. The page's rate, update-tip and
 * downloading-count events may be raised on worker threads, so they all go through ShowStatus,
 * which moves the work to the UI thread. Data loading is deferred to the form's Load event.
 */
using System;
using System.Windows.Forms;
using MyDownloader.App.UI;
using MyDownloader.DownService;

namespace BBKEDUSoftApp
{
    /// <summary>
    /// 主窗体承载的下载页面
    /// </summary>
    public partial class SoftMainForm
    {
        private DownloaderUserControl downloaderUserControl;
        private Label lblRate;
        private Label lblDataUpdateTip;
        private Button btnOption;

        private void InitDownloaderUserControl()
        {
            this.downloaderUserControl = new DownloaderUserControl();
            this.downloaderUserControl.SoftMainForm = this;
            this.downloaderUserControl.Dock = DockStyle.Fill;
            this.Controls.Add(this.downloaderUserControl);
            // Docking is laid out from the back of the z-order, so bringing the filled control to
            // the front makes it dock last. The docked top and bottom panels keep their space, and
            // the page fills only what remains.
            this.downloaderUserControl.BringToFront();

            this.lblRate = new Label();
            this.lblRate.AutoSize = true;
            this.lblRate.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            // Positions are measured from the panel's width at creation time; the Right anchor
            // keeps that distance from the right edge when the form is resized.
            this.lblRate.Location = new System.Drawing.Point(this.bottomPanel.Width - 560, 7);
            this.lblDataUpdateTip = new Label();
            this.lblDataUpdateTip.AutoSize = true;
            this.lblDataUpdateTip.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.lblDataUpdateTip.Location = new System.Drawing.Point(this.bottomPanel.Width - 200, 7);
            this.bottomPanel.Controls.Add(this.lblRate);
            this.bottomPanel.Controls.Add(this.lblDataUpdateTip);
            this.btnOption = new Button();
            this.btnOption.Name = "btnOption";
            this.btnOption.Text = "设置";
            this.btnOption.Location = new System.Drawing.Point(720, 32);
            this.btnOption.Size = new System.Drawing.Size(75, 23);
            this.btnOption.Click += new EventHandler(this.downloaderUserControl.btnOption_Click);
            this.topPanel.Controls.Add(this.btnOption);

            this.downloaderUserControl.TotalRateChanged += new EventHandler<DownloadTotalRateEventArgs>(this.downloaderUserControl_TotalRateChanged);
            this.downloaderUserControl.DataUpdateTipChanged += new EventHandler<DownloadDataUpdateTipEventArgs>(this.downloaderUserControl_DataUpdateTipChanged);
            this.downloaderUserControl.RefreshDownHelper += new EventHandler<EventArgs>(this.downloaderUserControl_RefreshDownHelper);
            this.ChkBoxAutoClose.CheckedChanged += new EventHandler(this.ChkBoxAutoClose_CheckedChanged);
            this.txtSearch.KeyDown += new KeyEventHandler(this.txtSearch_KeyDown);
            // Loading waits for Load so that the form and its handle exist before the page checks
            // the network and fills its tree.
            this.Load += new EventHandler(this.SoftMainForm_Load);
        }

        /// <summary>
        /// 窗体建好后加载机型、目录和推荐课程
        /// </summary>
        private void SoftMainForm_Load(object sender, EventArgs e)
        {
            this.downloaderUserControl.IsNetConnection = common.CInternet.ConnectedToInternet();
            this.downloaderUserControl.initDownloadValue();
            this.downloaderUserControl.RecommandCourseHelp = new RecommandCourseHelp(this.downloaderUserControl);
            this.downloaderUserControl.LeftTreeViewDataShow();
        }

        private void ChkBoxAutoClose_CheckedChanged(object sender, EventArgs e)
        {
            this.downloaderUserControl.IsFinishedShutDownMachine = this.ChkBoxAutoClose.Checked;
        }

        /// <summary>
        /// 检索文字框中回车：在当前型号的课程中检索
        /// </summary>
        private void txtSearch_KeyDown(object sender, KeyEventArgs e)
        {
            // canSearch stays false until a shown model's tree has finished loading
            // (ThreadAddTreenodeFinished sets it), so pressing Enter before that does nothing.
            if (e.KeyCode == Keys.Enter && this.canSearch)
            {
                this.downloaderUserControl.setTableModel();
            }
        }

        private void downloaderUserControl_TotalRateChanged(object sender, DownloadTotalRateEventArgs e)
        {
            // An empty rate clears the label instead of showing a bare unit; a rate of "35" shows
            // as 下载速度：35 KB/S.
            this.ShowStatus(this.lblRate, e.TotalRate.Equals("") ? "" : "下载速度：" + e.TotalRate + " KB/S");
        }

        private void downloaderUserControl_DataUpdateTipChanged(object sender, DownloadDataUpdateTipEventArgs e)
        {
            this.ShowStatus(this.lblDataUpdateTip, e.DataUpdateTip);
        }

        /// <summary>
        /// 自动开始下载后显示正在下载的个数
        /// </summary>
        private void downloaderUserControl_RefreshDownHelper(object sender, EventArgs e)
        {
            this.ShowStatus(this.lblRate, "正在下载：" + DownloadGlobalStaticClass.commonDown.DownloadingListCount());
        }

        private void ShowStatus(Label label, string text)
        {
            // BeginInvoke queues this same method on the UI thread without blocking the download
            // thread, and that second pass is the one that sets the text.
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new Action<Label, string>(this.ShowStatus), label, text);
                return;
            }
            label.Text = text;
        }
    }
}
