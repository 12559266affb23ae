// Stand-in for the maker's control library CommControl (ZMenuItem), written from this program's calls.
using System;
using System.Drawing;

namespace CommControl
{
    /// <summary>
    /// ZContentMenu 的一项：左图标、文字、右侧小图；backColor 是鼠标停留时的高亮色。
    /// hoverIcon 为停留时替换的图标（可为 null），separator 为 true 时在下面画分隔线。
    /// </summary>
    public class ZMenuItem
    {
        private Image icon;
        private Image hoverIcon;
        private Font font;
        private string text;
        private Color backColor;
        private int height;
        private bool separator;
        private Image rightImage;
        private int marginBottom;
        private object tag;

        public event EventHandler MouseDown;
        public event EventHandler MouseEnter;
        public event EventHandler MouseLeave;

        public ZMenuItem(Image icon, Font font, string text, Image hoverIcon, Color backColor, int height, bool separator, Image rightImage)
        {
            this.icon = icon;
            this.font = font;
            this.text = text;
            this.hoverIcon = hoverIcon;
            this.backColor = backColor;
            this.height = height;
            this.separator = separator;
            this.rightImage = rightImage;
        }

        public Image Icon
        {
            get { return this.icon; }
            set { this.icon = value; }
        }

        public string Text
        {
            get { return this.text; }
            set { this.text = value; }
        }

        public object Tag
        {
            get { return this.tag; }
            set { this.tag = value; }
        }

        public int Height
        {
            get { return this.height; }
        }

        /// <summary>
        /// 本项下边到菜单下边的距离，由菜单排列时算出。
        /// </summary>
        public int MarginBottom
        {
            get { return this.marginBottom; }
            internal set { this.marginBottom = value; }
        }

        internal void Paint(Graphics g, int width, int y, bool hot, Color foreColor)
        {
            if (hot)
            {
                using (SolidBrush brush = new SolidBrush(Color.FromArgb(40, this.backColor)))
                {
                    g.FillRectangle(brush, 1, y, width - 2, this.height);
                }
            }
            Image img = (hot && this.hoverIcon != null) ? this.hoverIcon : this.icon;
            if (img != null)
            {
                int h = Math.Min(img.Height, this.height);
                g.DrawImage(img, 8, y + (this.height - h) / 2, img.Width * h / img.Height, h);
            }
            int right = width - 4;
            if (this.rightImage != null)
            {
                right -= this.rightImage.Width;
                g.DrawImage(this.rightImage, right, y + (this.height - this.rightImage.Height) / 2, this.rightImage.Width, this.rightImage.Height);
            }
            System.Windows.Forms.TextRenderer.DrawText(g, this.text, this.font, new Rectangle(30, y, right - 30, this.height), foreColor,
                System.Windows.Forms.TextFormatFlags.Left | System.Windows.Forms.TextFormatFlags.VerticalCenter | System.Windows.Forms.TextFormatFlags.EndEllipsis);
            if (this.separator)
            {
                g.DrawLine(Pens.Silver, 4, y + this.height - 1, width - 4, y + this.height - 1);
            }
        }

        internal void RaiseMouseDown()
        {
            if (this.MouseDown != null)
            {
                this.MouseDown(this, EventArgs.Empty);
            }
        }

        internal void RaiseMouseEnter()
        {
            if (this.MouseEnter != null)
            {
                this.MouseEnter(this, EventArgs.Empty);
            }
        }

        internal void RaiseMouseLeave()
        {
            if (this.MouseLeave != null)
            {
                this.MouseLeave(this, EventArgs.Empty);
            }
        }
    }
}
