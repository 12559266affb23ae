// Stand-in for the maker's control library CommControl (XpProgressBar), written from this program's calls.
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace CommControl
{
    /// <summary>
    /// 进度条：外框 ColorOutBorder，底色 ColorBackGround，进度块由 ColorBarBorder（上下边）渐变到 ColorBarCenter（中间），
    /// SteepDistance 不为 0 时画成分块，块间隔即此值；RecColorBackGround 是控件四周的底色；Text 用 ColorText 居中画出。
    /// </summary>
    public class XpProgressBar : Control
    {
        private Color colorBackGround = Color.White;
        private Color colorBarBorder = Color.FromArgb(170, 240, 170);
        private Color colorBarCenter = Color.FromArgb(10, 150, 10);
        private Color colorOutBorder = Color.Gray;
        private Color colorText = Color.Black;
        private int position;
        private int positionMin;
        private int positionMax = 100;
        private byte steepDistance = 2;

        public XpProgressBar()
        {
            this.SetStyle(ControlStyles.SupportsTransparentBackColor | ControlStyles.OptimizedDoubleBuffer
                | ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint | ControlStyles.ResizeRedraw, true);
        }

        public Color ColorBackGround
        {
            get { return this.colorBackGround; }
            set { this.colorBackGround = value; this.Invalidate(); }
        }

        public Color ColorBarBorder
        {
            get { return this.colorBarBorder; }
            set { this.colorBarBorder = value; this.Invalidate(); }
        }

        public Color ColorBarCenter
        {
            get { return this.colorBarCenter; }
            set { this.colorBarCenter = value; this.Invalidate(); }
        }

        public Color ColorOutBorder
        {
            get { return this.colorOutBorder; }
            set { this.colorOutBorder = value; this.Invalidate(); }
        }

        public Color ColorText
        {
            get { return this.colorText; }
            set { this.colorText = value; this.Invalidate(); }
        }

        public Color RecColorBackGround
        {
            get { return this.BackColor; }
            set { this.BackColor = value; }
        }

        public int Position
        {
            get { return this.position; }
            set
            {
                this.position = value < this.positionMin ? this.positionMin : (value > this.positionMax ? this.positionMax : value);
                this.Invalidate();
            }
        }

        public int PositionMin
        {
            get { return this.positionMin; }
            set { this.positionMin = value; this.Invalidate(); }
        }

        public int PositionMax
        {
            get { return this.positionMax; }
            set { this.positionMax = value; this.Invalidate(); }
        }

        public byte SteepDistance
        {
            get { return this.steepDistance; }
            set { this.steepDistance = value; this.Invalidate(); }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Rectangle inner = new Rectangle(1, 1, this.Width - 2, this.Height - 2);
            using (SolidBrush back = new SolidBrush(this.colorBackGround))
            {
                e.Graphics.FillRectangle(back, inner);
            }
            int range = this.positionMax - this.positionMin;
            int filled = range <= 0 ? 0 : (int)((long)(this.position - this.positionMin) * inner.Width / range);
            if (filled > 0 && inner.Height > 0)
            {
                using (LinearGradientBrush bar = new LinearGradientBrush(inner, this.colorBarBorder, this.colorBarCenter, LinearGradientMode.Vertical))
                {
                    ColorBlend blend = new ColorBlend();
                    blend.Colors = new Color[] { this.colorBarBorder, this.colorBarCenter, this.colorBarBorder };
                    blend.Positions = new float[] { 0f, 0.5f, 1f };
                    bar.InterpolationColors = blend;
                    if (this.steepDistance == 0)
                    {
                        e.Graphics.FillRectangle(bar, inner.X, inner.Y, filled, inner.Height);
                    }
                    else
                    {
                        int step = inner.Height + this.steepDistance;
                        for (int x = 0; x < filled; x += step)
                        {
                            e.Graphics.FillRectangle(bar, inner.X + x, inner.Y, System.Math.Min(inner.Height, filled - x), inner.Height);
                        }
                    }
                }
            }
            using (Pen border = new Pen(this.colorOutBorder))
            {
                e.Graphics.DrawRectangle(border, 0, 0, this.Width - 1, this.Height - 1);
            }
            if (!string.IsNullOrEmpty(this.Text))
            {
                TextRenderer.DrawText(e.Graphics, this.Text, this.Font, this.ClientRectangle, this.colorText,
                    TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
            }
        }
    }
}
