// Stand-in for the maker's gallery control (ZGridViewGroup), written from this program's calls.
using System.Collections.Generic;
using System.Windows.Forms;

namespace GARSAVO.LM.Controls.CustomControls.JGridView
{
    /// <summary>
    /// 画廊的一组：标题 Header 与各项 Items，按 ColumnCount 列、每项 ItemWidth×ItemHeight 排列。
    /// </summary>
    public class ZGridViewGroup
    {
        private Label header = new Label();
        private List<ZGridViewItem> items = new List<ZGridViewItem>();

        public Label Header
        {
            get { return this.header; }
        }

        public List<ZGridViewItem> Items
        {
            get { return this.items; }
        }

        internal int ColumnCount { get; set; }

        internal int ItemWidth { get; set; }

        internal int ItemHeight { get; set; }
    }
}
