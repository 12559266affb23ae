// Stand-in for the maker's control library CommControl (diskShowForSyn), written from this program's calls.
using System;
using System.Drawing;
using System.Windows.Forms;
using MyDownloader.App.UI;

namespace CommControl
{
    /// <summary>
    /// 同步选盘的一行：图标、说明、已用空间条和空间信息。单击后显示选中标记 pictureBoxForSelect，
    /// 并把 Tag 里的盘符路径经 showDiskName 交回下载界面。kind：1 为机器存储，2 为外接卡。
    /// </summary>
    public class diskShowForSyn : Control
    {
        public DownloaderUserControl.SendDiskName showDiskName;
        public DownloaderUserControl userControl;
        public PictureBox pictureBoxForSelect;
        private int kind;
        private string caption = "";
        private string info = "";
        private Image icon;
        private int usedPercent;
        private bool hot;

        public diskShowForSyn(int kind)
        {
            this.kind = kind;
            this.SetStyle(ControlStyles.OptimizedDoubleBuffer | ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint | ControlStyles.ResizeRedraw, true);
            this.Size = new Size(260, 56);
            this.BackColor = Color.White;
            this.Cursor = Cursors.Hand;
            Bitmap tick = new Bitmap(16, 16);
            using (Graphics g = Graphics.FromImage(tick))
            using (Pen pen = new Pen(Color.Green, 3))
            {
                g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
                g.DrawLines(pen, new Point[] { new Point(2, 8), new Point(6, 13), new Point(14, 3) });
            }
            this.pictureBoxForSelect = new PictureBox();
            this.pictureBoxForSelect.Image = tick;
            this.pictureBoxForSelect.Bounds = new Rectangle(this.Width - 24, 20, 16, 16);
            this.pictureBoxForSelect.Anchor = AnchorStyles.Right | AnchorStyles.Top;
            this.pictureBoxForSelect.Visible = false;
            this.pictureBoxForSelect.Click += new EventHandler(this.pictureBoxForSelect_Click);
            this.Controls.Add(this.pictureBoxForSelect);
        }

        /// <summary>
        /// caption 说明，info 空间信息，iconFile 皮肤图片名（经 userControl 载入），usedPercent 已用百分比。
        /// </summary>
        public void setAllOther(string caption, string info, string iconFile, int usedPercent)
        {
            this.caption = caption;
            this.info = info;
            this.icon = this.userControl != null ? this.userControl.GetBackgroundImage(iconFile) : null;
            this.usedPercent = Math.Max(0, Math.Min(100, usedPercent));
            this.Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            g.Clear(this.hot ? Color.FromArgb(225, 238, 252) : this.BackColor);
            if (this.icon != null)
            {
                g.DrawImage(this.icon, 6, 12, 32, 32);
            }
            int barWidth = this.Width - 46 - 30;
            TextRenderer.DrawText(g, this.caption, this.Font, new Rectangle(46, 2, this.Width - 46, 18), this.ForeColor, TextFormatFlags.EndEllipsis);
            g.FillRectangle(Brushes.Gainsboro, 46, 22, barWidth, 10);
            g.FillRectangle(this.kind == 2 ? Brushes.SeaGreen : Brushes.SteelBlue, 46, 22, barWidth * this.usedPercent / 100, 10);
            g.DrawRectangle(Pens.Gray, 46, 22, barWidth, 10);
            TextRenderer.DrawText(g, this.info, this.Font, new Rectangle(46, 35, this.Width - 46, 18), Color.DimGray, TextFormatFlags.EndEllipsis);
        }

        protected override void OnMouseEnter(EventArgs e)
        {
            this.hot = true;
            this.Invalidate();
            base.OnMouseEnter(e);
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            this.hot = false;
            this.Invalidate();
            base.OnMouseLeave(e);
        }

        protected override void OnClick(EventArgs e)
        {
            base.OnClick(e);
            this.SelectDisk();
        }

        private void pictureBoxForSelect_Click(object sender, EventArgs e)
        {
            this.SelectDisk();
        }

        private void SelectDisk()
        {
            this.pictureBoxForSelect.Visible = true;
            if (this.showDiskName != null)
            {
                this.showDiskName(Convert.ToString(this.Tag));
            }
        }
    }
}
