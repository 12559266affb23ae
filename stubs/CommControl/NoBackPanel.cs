// Stand-in for the maker's control library CommControl (NoBackPanel), written from this program's calls.
using System.Drawing;
using System.Windows.Forms;

namespace CommControl
{
    /// <summary>
    /// 透明背景的面板：只画背景图，其余部分显示父控件的背景。
    /// </summary>
    public class NoBackPanel : Panel
    {
        public NoBackPanel()
        {
            this.SetStyle(ControlStyles.SupportsTransparentBackColor | ControlStyles.OptimizedDoubleBuffer
                | ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint, true);
            this.BackColor = Color.Transparent;
        }
    }
}
