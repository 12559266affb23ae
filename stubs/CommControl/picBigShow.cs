// Stand-in for the maker's control library CommControl (picBigShow), written from this program's calls.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace CommControl
{
    /// <summary>
    /// 机型大图：按比例画出图片，setPicName 时在下面写上名称。
    /// </summary>
    public class picBigShow : Control
    {
        private Image picture;
        private string picName = "";

        public picBigShow()
        {
            this.SetStyle(ControlStyles.OptimizedDoubleBuffer | ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint | ControlStyles.ResizeRedraw, true);
            this.Size = new Size(240, 210);
            this.BackColor = Color.White;
        }

        public void setPicFilePath(Image picture)
        {
            this.picture = picture;
            this.picName = "";
            this.Invalidate();
        }

        public void setPicName(string name, Image picture)
        {
            this.picture = picture;
            this.picName = name;
            this.Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            e.Graphics.Clear(this.BackColor);
            int textHeight = this.picName.Length == 0 ? 0 : 22;
            Rectangle area = new Rectangle(6, 6, this.Width - 12, this.Height - 12 - textHeight);
            if (this.picture != null && area.Width > 0 && area.Height > 0)
            {
                float scale = Math.Min((float)area.Width / this.picture.Width, (float)area.Height / this.picture.Height);
                int w = (int)(this.picture.Width * scale);
                int h = (int)(this.picture.Height * scale);
                e.Graphics.DrawImage(this.picture, area.X + (area.Width - w) / 2, area.Y + (area.Height - h) / 2, w, h);
            }
            if (textHeight > 0)
            {
                TextRenderer.DrawText(e.Graphics, this.picName, this.Font, new Rectangle(0, this.Height - 6 - textHeight, this.Width, textHeight),
                    this.ForeColor, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
            }
            ControlPaint.DrawBorder(e.Graphics, this.ClientRectangle, Color.Silver, ButtonBorderStyle.Solid);
        }
    }
}
