// Stand-in for the XPTable table control library as extended by the maker, written from this program's calls.
namespace XPTable.Events
{
    using System.Windows.Forms;
    using XPTable.Models;

    public delegate void CellMouseEventHandler(object sender, CellMouseEventArgs e);

    public delegate void CellKeyEventHandler(object sender, CellKeyEventArgs e);

    public delegate void CellCheckBoxEventHandler(object sender, CellCheckBoxEventArgs e);

    public delegate void SelectionEventHandler(object sender, SelectionEventArgs e);

    /// <summary>
    /// The maker's publisher buttons: the handler gets the chosen publisher's name.
    /// </summary>
    public delegate void BtnClickEventHandler(object sender, string nowPublish);

    public delegate void TableHScrollEventHandler(int newValue);

    public delegate void SeeAllClickEventHandler(object sender, bool flag);

    public delegate void ItemChangeEventHandler(MenuItem item, bool visible);

    /// <summary>
    /// Unlike XPTable's, these arguments carry neither the table nor the cell's bounds.
    /// </summary>
    public class CellMouseEventArgs : MouseEventArgs
    {
        public CellMouseEventArgs(Cell cell, int row, int column, MouseEventArgs e)
            : base(e.Button, e.Clicks, e.X, e.Y, e.Delta)
        {
            this.Cell = cell;
            this.Row = row;
            this.Column = column;
        }

        public Cell Cell { get; private set; }

        public int Row { get; private set; }

        public int Column { get; private set; }
    }

    public class CellKeyEventArgs : KeyEventArgs
    {
        public CellKeyEventArgs(Cell cell, int row, int column, KeyEventArgs e)
            : base(e.KeyData)
        {
            this.Cell = cell;
            this.Row = row;
            this.Column = column;
        }

        public Cell Cell { get; private set; }

        public int Row { get; private set; }

        public int Column { get; private set; }
    }

    public class CellCheckBoxEventArgs : System.EventArgs
    {
        public CellCheckBoxEventArgs(Cell cell, int row, int column)
        {
            this.Cell = cell;
            this.Row = row;
            this.Column = column;
        }

        public Cell Cell { get; private set; }

        public int Row { get; private set; }

        public int Column { get; private set; }
    }

    /// <summary>
    /// XPTable's selection arguments also carry the source table model and the old selected
    /// indices; this stub keeps only the new ones.
    /// </summary>
    public class SelectionEventArgs : System.EventArgs
    {
        public SelectionEventArgs(int[] newSelectedIndicies)
        {
            this.NewSelectedIndicies = newSelectedIndicies;
        }

        public int[] NewSelectedIndicies { get; private set; }
    }
}
