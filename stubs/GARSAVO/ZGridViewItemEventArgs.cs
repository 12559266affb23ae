// Stand-in for the maker's gallery control (ZGridViewItemEventArgs), written from this program's calls.
using System;

namespace GARSAVO.LM.Controls.CustomControls.JGridView
{
    /// <summary>
    /// 画廊某项被单击。
    /// </summary>
    public class ZGridViewItemEventArgs : EventArgs
    {
        private ZGridViewItem zGridViewItem;

        public ZGridViewItemEventArgs(ZGridViewItem zGridViewItem)
        {
            this.zGridViewItem = zGridViewItem;
        }

        public ZGridViewItem ZGridViewItem
        {
            get { return this.zGridViewItem; }
        }
    }
}
