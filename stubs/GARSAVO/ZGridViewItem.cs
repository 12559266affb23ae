// Stand-in for the maker's gallery control (ZGridViewItem), written from this program's calls.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace GARSAVO.LM.Controls.CustomControls.JGridView
{
    /// <summary>
    /// 画廊的一项：按 DisplayStyle 画图片（按比例）和/或文字，鼠标停留时画高亮框。
    /// </summary>
    public class ZGridViewItem : Control
    {
        private Image image;
        private bool hot;

        public ZGridViewItem()
        {
            this.SetStyle(ControlStyles.OptimizedDoubleBuffer | ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint | ControlStyles.ResizeRedraw, true);
            this.Cursor = Cursors.Hand;
        }

        public Image Image
        {
            get { return this.image; }
            set { this.image = value; this.Invalidate(); }
        }

        public string ImagePath { get; set; }

        public ZGridViewGroup Group { get; internal set; }

        internal ToolStripItemDisplayStyle DisplayStyle { get; set; }

        protected override void OnTextChanged(EventArgs e)
        {
            this.Invalidate();
            base.OnTextChanged(e);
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

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            g.Clear(this.BackColor);
            bool showText = this.DisplayStyle != ToolStripItemDisplayStyle.Image;
            bool showImage = this.DisplayStyle != ToolStripItemDisplayStyle.Text;
            int textHeight = showText ? this.Font.Height + 8 : 0;
            Rectangle area = new Rectangle(4, 4, this.Width - 8, this.Height - 8 - textHeight);
            if (showImage && this.image != null && area.Width > 0 && area.Height > 0)
            {
                float scale = Math.Min((float)area.Width / this.image.Width, (float)area.Height / this.image.Height);
                int w = (int)(this.image.Width * scale);
                int h = (int)(this.image.Height * scale);
                g.DrawImage(this.image, area.X + (area.Width - w) / 2, area.Y + (area.Height - h) / 2, w, h);
            }
            if (showText)
            {
                Rectangle textArea = showImage ? new Rectangle(0, this.Height - textHeight, this.Width, textHeight) : this.ClientRectangle;
                TextRenderer.DrawText(g, this.Text, this.Font, textArea, this.ForeColor,
                    TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis);
            }
            if (this.hot)
            {
                ControlPaint.DrawBorder(g, this.ClientRectangle, Color.SteelBlue, ButtonBorderStyle.Solid);
            }
        }
    }
}
