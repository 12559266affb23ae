// Stand-in for the maker's gallery control (ZGridView), written from this program's calls.
using System.Windows.Forms;

namespace GARSAVO.LM.Controls.CustomControls.JGridView
{
    /// <summary>
    /// 图片画廊的滚动外框，内容在 ZGridViewPanel 中；可取得焦点，以便滚轮滚动。
    /// </summary>
    public class ZGridView : Panel
    {
        private ZGridViewPanel zGridViewPanel;

        public ZGridView()
        {
            this.SetStyle(ControlStyles.Selectable, true);
            this.AutoScroll = true;
            this.zGridViewPanel = new ZGridViewPanel();
            this.zGridViewPanel.Location = new System.Drawing.Point(0, 0);
            this.Controls.Add(this.zGridViewPanel);
        }

        public ZGridViewPanel ZGridViewPanel
        {
            get { return this.zGridViewPanel; }
        }

        // Mono 只在有句柄且可见时的布局中算出滚动范围：取得句柄或重新显示时再布局一次。
        // 隐藏时 Mono 把滚动条归零而内容留在原来的偏移上，重新显示时范围就短了这一段：隐藏前先回到顶部。
        protected override void OnHandleCreated(System.EventArgs e)
        {
            base.OnHandleCreated(e);
            this.PerformLayout();
        }

        protected override void OnVisibleChanged(System.EventArgs e)
        {
            if (!this.Visible)
            {
                this.AutoScrollPosition = System.Drawing.Point.Empty;
            }
            base.OnVisibleChanged(e);
            if (this.Visible)
            {
                this.PerformLayout();
            }
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            this.Focus();
            base.OnMouseDown(e);
        }
    }
}
