// Stand-in for the maker's control library CommControl (ZContentMenu), written from this program's calls.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace CommControl
{
    /// <summary>
    /// 自画的下拉列表。ZList 的各项从上往下排（上下各留 3 像素），高度随项数变（菜单建好后
    /// 才加的项在画时算进去）；只锚定在下边的菜单向上长，显示时不出父控件。
    /// 宿主把 MouseMove / MouseDown 的坐标交给 move / down。
    /// </summary>
    public class ZContentMenu : Control
    {
        private const int Pad = 3;
        private List<ZMenuItem> zList;
        private int hotIndex = -1;

        public ZContentMenu()
        {
            this.SetStyle(ControlStyles.OptimizedDoubleBuffer | ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint | ControlStyles.ResizeRedraw, true);
            this.BackColor = Color.White;
        }

        public List<ZMenuItem> ZList
        {
            get { return this.zList; }
            set
            {
                this.zList = value;
                this.hotIndex = -1;
                this.FitItems();
                this.Invalidate();
            }
        }

        /// <summary>
        /// 鼠标移到 (x, y)：离开的项收到 MouseLeave，进入的项收到 MouseEnter。
        /// </summary>
        public void move(int x, int y)
        {
            int index = this.IndexAt(y);
            if (index == this.hotIndex)
            {
                return;
            }
            int old = this.hotIndex;
            this.hotIndex = index;
            this.Invalidate();
            if (old >= 0 && old < this.zList.Count)
            {
                this.zList[old].RaiseMouseLeave();
            }
            if (index >= 0)
            {
                this.zList[index].RaiseMouseEnter();
            }
        }

        /// <summary>
        /// 在 (x, y) 按下：该项收到 MouseDown。
        /// </summary>
        public void down(int x, int y)
        {
            int index = this.IndexAt(y);
            if (index >= 0)
            {
                this.zList[index].RaiseMouseDown();
            }
        }

        /// <summary>
        /// 把第 index 项（上边在 y）画成高亮。
        /// </summary>
        public void DrawBg(ZMenuItem item, int index, int y)
        {
            this.hotIndex = index;
            using (Graphics g = this.CreateGraphics())
            {
                item.Paint(g, this.Width, y, true, this.ForeColor);
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            this.FitItems();
            e.Graphics.Clear(this.BackColor);
            if (this.zList != null)
            {
                int y = Pad;
                for (int i = 0; i < this.zList.Count; i++)
                {
                    this.zList[i].Paint(e.Graphics, this.Width, y, i == this.hotIndex, this.ForeColor);
                    y += this.zList[i].Height;
                }
            }
            ControlPaint.DrawBorder(e.Graphics, this.ClientRectangle, Color.Silver, ButtonBorderStyle.Solid);
        }

        protected override void OnVisibleChanged(EventArgs e)
        {
            if (this.Visible)
            {
                this.FitItems();
            }
            base.OnVisibleChanged(e);
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            this.hotIndex = -1;
            this.Invalidate();
            base.OnMouseLeave(e);
        }

        private int IndexAt(int y)
        {
            if (this.zList == null)
            {
                return -1;
            }
            int top = Pad;
            for (int i = 0; i < this.zList.Count; i++)
            {
                if (y >= top && y < top + this.zList[i].Height)
                {
                    return i;
                }
                top += this.zList[i].Height;
            }
            return -1;
        }

        private void FitItems()
        {
            int total = 0;
            if (this.zList != null)
            {
                foreach (ZMenuItem item in this.zList)
                {
                    total += item.Height;
                }
            }
            int height = total + 2 * Pad;
            int top = this.Top;
            if ((this.Anchor & AnchorStyles.Bottom) != 0 && (this.Anchor & AnchorStyles.Top) == 0)
            {
                top = this.Bottom - height;
            }
            if (this.Visible && this.Parent != null)
            {
                top = Math.Max(0, Math.Min(top, this.Parent.ClientSize.Height - height));
            }
            this.SetBounds(0, top, 0, height, BoundsSpecified.Y | BoundsSpecified.Height);
            if (this.zList != null)
            {
                int below = total + Pad;
                foreach (ZMenuItem item in this.zList)
                {
                    below -= item.Height;
                    item.MarginBottom = below;
                }
            }
        }
    }
}
