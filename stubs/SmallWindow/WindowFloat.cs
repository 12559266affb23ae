// Stand-in for the maker's floating window library SmallWindow (WindowFloat), written from this program's calls.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace SmallWindow
{
    /// <summary>
    /// 浮动的下载速度小窗：speed 为总速度（KB/s 的数字文字，null 表示没有下载），Draw() 重画，可从任意线程调用。
    /// </summary>
    public class WindowFloat : Form
    {
        public string speed;

        public WindowFloat()
        {
            this.FormBorderStyle = FormBorderStyle.None;
            this.ShowInTaskbar = false;
            this.TopMost = true;
            this.StartPosition = FormStartPosition.Manual;
            this.ClientSize = new Size(120, 28);
            this.BackColor = Color.White;
            this.DoubleBuffered = true;
        }

        public void Draw()
        {
            if (!this.IsHandleCreated)
            {
                return;
            }
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new MethodInvoker(this.Draw));
                return;
            }
            this.Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            string text = this.speed == null ? "" : "↓ " + this.speed + " KB/s";
            TextRenderer.DrawText(e.Graphics, text, this.Font, this.ClientRectangle, Color.SteelBlue,
                TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
            ControlPaint.DrawBorder(e.Graphics, this.ClientRectangle, Color.Silver, ButtonBorderStyle.Solid);
        }
    }
}
