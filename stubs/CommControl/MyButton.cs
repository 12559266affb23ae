// Stand-in for the maker's control library CommControl (MyButton), written from this program's calls.
using System.Windows.Forms;

namespace CommControl
{
    /// <summary>
    /// 按钮；Selectable 为 false 时不取得焦点，也不画焦点框。
    /// </summary>
    public class MyButton : Button
    {
        public bool Selectable
        {
            get { return this.GetStyle(ControlStyles.Selectable); }
            set { this.SetStyle(ControlStyles.Selectable, value); }
        }

        protected override bool ShowFocusCues
        {
            get { return this.Selectable && base.ShowFocusCues; }
        }
    }
}
