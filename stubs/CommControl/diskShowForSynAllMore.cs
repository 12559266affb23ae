// Stand-in for the maker's control library CommControl (diskShowForSynAllMore), written from this program's calls.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using MyDownloader.App.UI;

namespace CommControl
{
    /// <summary>
    /// 同步选盘的弹出面板，竖排显示 diskShows 各行。鼠标移到行上不算离开面板；
    /// 从面板或行移出面板范围时才发出 MouseLeave。
    /// </summary>
    public class diskShowForSynAllMore : Panel
    {
        public DownloaderUserControl downUserControl;
        public List<diskShowForSyn> diskShows;

        public diskShowForSynAllMore()
        {
            this.BackColor = Color.White;
            this.BorderStyle = BorderStyle.FixedSingle;
            this.Width = 262;
        }

        /// <summary>
        /// 把 diskShows 各行排进面板，高度随行数。
        /// </summary>
        public void setDisk()
        {
            this.Controls.Clear();
            int y = 0;
            if (this.diskShows != null)
            {
                foreach (diskShowForSyn row in this.diskShows)
                {
                    row.Bounds = new Rectangle(0, y, this.ClientSize.Width, row.Height);
                    row.MouseLeave += new EventHandler(this.row_MouseLeave);
                    this.Controls.Add(row);
                    y += row.Height;
                }
            }
            this.Height = y + this.Height - this.ClientSize.Height;
        }

        /// <summary>
        /// 交还各行（它们属于调用方的列表，下次还要用）并释放面板本身。
        /// </summary>
        public void disposeChild()
        {
            if (this.diskShows != null)
            {
                foreach (diskShowForSyn row in this.diskShows)
                {
                    row.MouseLeave -= new EventHandler(this.row_MouseLeave);
                }
            }
            this.Controls.Clear();
            this.Dispose();
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            if (!this.CursorInside())
            {
                base.OnMouseLeave(e);
            }
        }

        private void row_MouseLeave(object sender, EventArgs e)
        {
            if (!this.IsDisposed && !this.CursorInside())
            {
                base.OnMouseLeave(e);
            }
        }

        private bool CursorInside()
        {
            return this.RectangleToScreen(this.ClientRectangle).Contains(Cursor.Position);
        }
    }
}
