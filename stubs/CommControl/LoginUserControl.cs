// Stand-in for the maker's control library CommControl (LoginUserControl, the sign-in panel), written from this program's calls.
using System.Drawing;
using System.Windows.Forms;

namespace CommControl
{
    /// <summary>
    /// 登录面板的替身：保存用户信息，并显示用户名（未登录时显示“未登录”）。
    /// </summary>
    public class LoginUserControl : UserControl
    {
        private string userName;

        public string InfoComplete { get; set; }

        public string MsgCount { get; set; }

        public string OnlineFriendCount { get; set; }

        public string UserMoney { get; set; }

        public string UserPassword { get; set; }

        public string UserWealth { get; set; }

        public string UserName
        {
            get { return this.userName; }
            set { this.userName = value; this.Invalidate(); }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            string text = string.IsNullOrEmpty(this.userName) ? "未登录" : this.userName;
            TextRenderer.DrawText(e.Graphics, text, this.Font, this.ClientRectangle, this.ForeColor,
                TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis);
        }
    }
}
