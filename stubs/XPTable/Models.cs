// Stand-in for the XPTable table control library as extended by the maker, written from this program's calls.
namespace XPTable.Models
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Windows.Forms;
    using XPTable.Events;
    using XPTable.Renderers;

    /// <summary>
    /// The maker's display modes. The Baidu modes (NotShow, 百度资料) show the search bar above the
    /// rows, LearnTarget shows the course header; the image modes size their rows in setCountHeight.
    /// </summary>
    public enum TableShowType
    {
        Text,
        List,
        Net,
        Icon,
        Common,
        BlockShow,
        LearnTarget,
        NotShow,
        DefaultShowEditContent,
        OnlyCellText,
        SmallImage,
        BigImage,
        ThreeRow,
        FourRow,
        百度资料,
        智能下载
    }

    /// <summary>
    /// XPTable also defines ListView here; this stub defines only Grid.
    /// </summary>
    public enum SelectionStyle
    {
        Grid
    }

    /// <summary>
    /// XPTable also defines Columns and Both here; this stub has only None and Rows.
    /// </summary>
    public enum GridLines
    {
        None,
        Rows
    }

    /// <summary>
    /// XPTable also defines Right; this stub has only Left and Center.
    /// </summary>
    public enum ColumnAlignment
    {
        Left,
        Center
    }

    #region TableModel

    public class TableModel
    {
        private int rowHeight = 20;

        public TableModel()
        {
            this.Rows = new RowCollection(this);
            this.Selections = new Selection(this);
        }

        public event SelectionEventHandler SelectionChanged;

        public RowCollection Rows { get; private set; }

        public Selection Selections { get; private set; }

        public int RowHeight
        {
            get
            {
                return this.rowHeight;
            }
            set
            {
                this.rowHeight = Math.Max(1, value);
                this.Changed();
            }
        }

        internal Table Table { get; set; }

        internal void Changed()
        {
            if (this.Table != null)
            {
                this.Table.ModelChanged();
            }
        }

        internal void OnSelectionChanged(SelectionEventArgs e)
        {
            if (this.SelectionChanged != null)
            {
                this.SelectionChanged(this, e);
            }
            if (this.Table != null)
            {
                this.Table.OnSelectionChanged(e);
            }
        }

        /// <summary>
        /// Puts a row and, after it, its sub rows (depth first) into the shown rows from index on;
        /// returns the index after the last one.
        /// </summary>
        internal int InsertTree(int index, Row row)
        {
            this.Rows.InsertAt(index++, row);
            foreach (Row sub in row.SubRows)
            {
                index = this.InsertTree(index, sub);
            }
            return index;
        }

        /// <summary>
        /// A sub row added to a shown row goes after that row's last shown descendant.
        /// </summary>
        internal void InsertSubRow(Row parent, Row sub)
        {
            int index = parent.Index + 1;
            while (index < this.Rows.Count && this.Rows[index].IsDescendantOf(parent))
            {
                index++;
            }
            this.InsertTree(index, sub);
            this.Changed();
        }
    }

    public class RowCollection : CollectionBase
    {
        private readonly TableModel owner;

        private readonly Row parent;

        internal RowCollection(TableModel owner)
        {
            this.owner = owner;
        }

        internal RowCollection(Row parent)
        {
            this.parent = parent;
        }

        public Row this[int index]
        {
            get
            {
                return index >= 0 && index < this.Count ? (Row)this.InnerList[index] : null;
            }
        }

        public int Add(Row row)
        {
            if (this.owner != null)
            {
                this.owner.InsertTree(this.Count, row);
                this.owner.Changed();
                return row.Index;
            }
            this.InnerList.Add(row);
            row.ParentRow = this.parent;
            if (this.parent.TableModel != null)
            {
                this.parent.TableModel.InsertSubRow(this.parent, row);
            }
            return this.Count - 1;
        }

        /// <summary>
        /// Takes a shown row, with the sub rows shown under it, out of the table.
        /// </summary>
        public void Remove(Row row)
        {
            int index = this.InnerList.IndexOf(row);
            if (index < 0)
            {
                return;
            }
            if (this.owner == null)
            {
                this.InnerList.RemoveAt(index);
                row.ParentRow = null;
                return;
            }
            int end = index + 1;
            while (end < this.Count && this[end].IsDescendantOf(row))
            {
                end++;
            }
            List<Row> removed = new List<Row>();
            for (int i = index; i < end; i++)
            {
                removed.Add(this[i]);
                this[i].TableModel = null;
                this[i].Index = -1;
            }
            this.InnerList.RemoveRange(index, end - index);
            this.Renumber(index);
            this.owner.Selections.Remove(removed);
            this.owner.Changed();
        }

        protected override void OnClear()
        {
            foreach (Row row in this.InnerList)
            {
                if (this.owner != null)
                {
                    row.TableModel = null;
                    row.Index = -1;
                }
                else
                {
                    row.ParentRow = null;
                }
            }
        }

        protected override void OnClearComplete()
        {
            if (this.owner != null)
            {
                this.owner.Selections.Clear();
                this.owner.Changed();
            }
        }

        internal void InsertAt(int index, Row row)
        {
            this.InnerList.Insert(index, row);
            row.TableModel = this.owner;
            this.Renumber(index);
        }

        private void Renumber(int from)
        {
            for (int i = from; i < this.Count; i++)
            {
                this[i].Index = i;
            }
        }
    }

    #endregion

    #region Row and Cell

    public class Row
    {
        private Color foreColor = Color.Empty;

        public Row()
        {
            this.Index = -1;
            this.Cells = new CellCollection(this);
            this.SubRows = new RowCollection(this);
        }

        public Row(Cell[] cells) : this()
        {
            foreach (Cell cell in cells)
            {
                this.Cells.Add(cell);
            }
        }

        public CellCollection Cells { get; private set; }

        /// <summary>
        /// Rows grouped under this one (chapter grouping); they are shown right after it.
        /// </summary>
        public RowCollection SubRows { get; private set; }

        public object Tag { get; set; }

        public int Index { get; internal set; }

        public TableModel TableModel { get; internal set; }

        public Color ForeColor
        {
            get
            {
                return this.foreColor;
            }
            set
            {
                this.foreColor = value;
                this.Changed();
            }
        }

        public bool AnyCellsSelected
        {
            get
            {
                return this.TableModel != null && this.TableModel.Selections.Contains(this);
            }
        }

        internal Row ParentRow { get; set; }

        public bool IsCellSelected(int column)
        {
            return this.AnyCellsSelected && this.TableModel.Selections.IsColumnSelected(column);
        }

        internal bool IsDescendantOf(Row row)
        {
            for (Row p = this.ParentRow; p != null; p = p.ParentRow)
            {
                if (p == row)
                {
                    return true;
                }
            }
            return false;
        }

        internal void Changed()
        {
            if (this.TableModel != null && this.TableModel.Table != null)
            {
                this.TableModel.Table.CellChanged();
            }
        }
    }

    public class CellCollection : IEnumerable
    {
        private readonly List<Cell> cells = new List<Cell>();

        private readonly Row owner;

        internal CellCollection(Row owner)
        {
            this.owner = owner;
        }

        public int Count
        {
            get
            {
                return this.cells.Count;
            }
        }

        public Cell this[int index]
        {
            get
            {
                return index >= 0 && index < this.cells.Count ? this.cells[index] : null;
            }
        }

        public int Add(Cell cell)
        {
            cell.Row = this.owner;
            this.cells.Add(cell);
            this.owner.Changed();
            return this.cells.Count - 1;
        }

        public IEnumerator GetEnumerator()
        {
            return this.cells.GetEnumerator();
        }

        internal int IndexOf(Cell cell)
        {
            return this.cells.IndexOf(cell);
        }
    }

    public class Cell
    {
        private string text;

        private object data;

        private Image image;

        private bool check;

        private bool enabled = true;

        private Color foreColor = Color.Empty;

        public Cell()
        {
            this.ColSpan = 1;
        }

        public Cell(string text) : this()
        {
            this.text = text;
        }

        public Cell(string text, bool check) : this(text)
        {
            this.check = check;
        }

        public string Text
        {
            get
            {
                return this.text;
            }
            set
            {
                this.text = value;
                this.Changed();
            }
        }

        public object Data
        {
            get
            {
                return this.data;
            }
            set
            {
                this.data = value;
                this.Changed();
            }
        }

        public Image Image
        {
            get
            {
                return this.image;
            }
            set
            {
                this.image = value;
                this.Changed();
            }
        }

        public object Tag { get; set; }

        /// <summary>
        /// Setting it to a new value raises the table's CellCheckChanged, as a click does.
        /// </summary>
        public bool Checked
        {
            get
            {
                return this.check;
            }
            set
            {
                if (this.check == value)
                {
                    return;
                }
                this.check = value;
                this.Changed();
                if (this.Row != null && this.Row.TableModel != null && this.Row.TableModel.Table != null)
                {
                    this.Row.TableModel.Table.OnCellCheckChanged(this);
                }
            }
        }

        public bool Enabled
        {
            get
            {
                return this.enabled;
            }
            set
            {
                this.enabled = value;
                this.Changed();
            }
        }

        public Color ForeColor
        {
            get
            {
                return this.foreColor;
            }
            set
            {
                this.foreColor = value;
                this.Changed();
            }
        }

        /// <summary>
        /// How many columns the cell covers, from its own on.
        /// </summary>
        public int ColSpan { get; set; }

        public bool WordWrap { get; set; }

        /// <summary>
        /// The device model a picture cell stands for (the maker's model gallery).
        /// </summary>
        public string Xinghao { get; set; }

        public Row Row { get; internal set; }

        private void Changed()
        {
            if (this.Row != null)
            {
                this.Row.Changed();
            }
        }
    }

    #endregion

    #region ColumnModel and columns

    public class ColumnModel
    {
        private int headerHeight = 20;

        public ColumnModel(Column[] columns)
        {
            this.Columns = new ColumnCollection(this);
            foreach (Column column in columns)
            {
                this.Columns.Add(column);
            }
        }

        public ColumnCollection Columns { get; private set; }

        public int HeaderHeight
        {
            get
            {
                return this.headerHeight;
            }
            set
            {
                this.headerHeight = Math.Max(0, value);
                this.Changed();
            }
        }

        internal Table Table { get; set; }

        internal int VisibleWidth
        {
            get
            {
                int width = 0;
                foreach (Column column in this.Columns)
                {
                    if (column.Visible)
                    {
                        width += column.Width;
                    }
                }
                return width;
            }
        }

        internal void Changed()
        {
            if (this.Table != null)
            {
                this.Table.ModelChanged();
            }
        }
    }

    public class ColumnCollection : IEnumerable
    {
        private readonly List<Column> columns = new List<Column>();

        private readonly ColumnModel owner;

        internal ColumnCollection(ColumnModel owner)
        {
            this.owner = owner;
        }

        public int Count
        {
            get
            {
                return this.columns.Count;
            }
        }

        public Column this[int index]
        {
            get
            {
                return index >= 0 && index < this.columns.Count ? this.columns[index] : null;
            }
        }

        public IEnumerator GetEnumerator()
        {
            return this.columns.GetEnumerator();
        }

        internal void Add(Column column)
        {
            column.ColumnModel = this.owner;
            this.columns.Add(column);
        }
    }

    public abstract class Column
    {
        private int width;

        private bool visible = true;

        protected Column(string text, int width)
        {
            this.Text = text;
            this.width = width;
            this.Sortable = true;
            this.Editable = true;
        }

        public string Text { get; set; }

        public int Width
        {
            get
            {
                return this.width;
            }
            set
            {
                this.width = Math.Max(0, value);
                this.Changed();
            }
        }

        public bool Visible
        {
            get
            {
                return this.visible;
            }
            set
            {
                this.visible = value;
                this.Changed();
            }
        }

        public ColumnAlignment Alignment { get; set; }

        public bool Sortable { get; set; }

        public bool Editable { get; set; }

        /// <summary>
        /// The maker's bounds for resizing the column by dragging its header border; 0 is no bound.
        /// </summary>
        public int MyMinimumWidth { get; set; }

        public int MyMaximumWidth { get; set; }

        /// <summary>
        /// The maker's lower width the program keeps when it stretches or shrinks the column.
        /// </summary>
        public int StretchMininumWidth { get; set; }

        internal ColumnModel ColumnModel { get; set; }

        internal abstract CellRenderer Renderer { get; }

        private void Changed()
        {
            if (this.ColumnModel != null)
            {
                this.ColumnModel.Changed();
            }
        }
    }

    public class TextColumn : Column
    {
        private static readonly CellRenderer renderer = new TextCellRenderer();

        public TextColumn(string text, int width) : base(text, width)
        {
        }

        internal override CellRenderer Renderer
        {
            get
            {
                return renderer;
            }
        }
    }

    public class ImageColumn : Column
    {
        private static readonly CellRenderer renderer = new ImageCellRenderer();

        public ImageColumn(string text, int width) : base(text, width)
        {
            this.DrawText = true;
        }

        public bool DrawText { get; set; }

        internal override CellRenderer Renderer
        {
            get
            {
                return renderer;
            }
        }
    }

    public class CheckBoxColumn : Column
    {
        private static readonly CellRenderer renderer = new CheckBoxCellRenderer();

        public CheckBoxColumn(string text, int width) : base(text, width)
        {
        }

        internal override CellRenderer Renderer
        {
            get
            {
                return renderer;
            }
        }
    }

    public class ProgressBarColumn : Column
    {
        private static readonly CellRenderer renderer = new ProgressBarCellRenderer();

        public ProgressBarColumn(string text, int width) : base(text, width)
        {
        }

        internal override CellRenderer Renderer
        {
            get
            {
                return renderer;
            }
        }
    }

    #endregion

    #region Selection and header menu

    /// <summary>
    /// The selected rows, kept in the order they were selected. Without FullRowSelect only the
    /// columns between firstColumn and lastColumn of those rows are selected.
    /// </summary>
    public class Selection
    {
        private readonly TableModel owner;

        private readonly List<Row> rows = new List<Row>();

        private readonly HashSet<Row> rowSet = new HashSet<Row>();

        private int firstColumn;

        private int lastColumn;

        internal Selection(TableModel owner)
        {
            this.owner = owner;
        }

        public Row[] SelectedItems
        {
            get
            {
                Row[] items = this.rows.ToArray();
                Array.Sort(items, (a, b) => a.Index.CompareTo(b.Index));
                return items;
            }
        }

        internal List<Row> InSelectionOrder
        {
            get
            {
                return this.rows;
            }
        }

        public void Clear()
        {
            if (this.rows.Count == 0)
            {
                return;
            }
            this.rows.Clear();
            this.rowSet.Clear();
            this.owner.OnSelectionChanged(new SelectionEventArgs(new int[0]));
        }

        internal bool Contains(Row row)
        {
            return this.rowSet.Contains(row);
        }

        internal void Remove(List<Row> removed)
        {
            List<Row> kept = new List<Row>(this.rows);
            kept.RemoveAll(row => removed.Contains(row));
            if (kept.Count != this.rows.Count)
            {
                this.Set(kept, this.firstColumn, this.lastColumn);
            }
        }

        internal bool IsColumnSelected(int column)
        {
            Table table = this.owner.Table;
            return (table != null && table.FullRowSelect) || (column >= this.firstColumn && column <= this.lastColumn);
        }

        /// <summary>
        /// Replaces the selection; raises SelectionChanged when it differs from the old one.
        /// </summary>
        internal void Set(List<Row> newRows, int column1, int column2)
        {
            int first = Math.Min(column1, column2);
            int last = Math.Max(column1, column2);
            bool rowsOnly = this.owner.Table != null && this.owner.Table.FullRowSelect;
            bool same = newRows.Count == this.rows.Count && (rowsOnly || (first == this.firstColumn && last == this.lastColumn));
            for (int i = 0; same && i < newRows.Count; i++)
            {
                same = newRows[i] == this.rows[i];
            }
            if (same)
            {
                return;
            }
            this.rows.Clear();
            this.rowSet.Clear();
            foreach (Row row in newRows)
            {
                if (this.rowSet.Add(row))
                {
                    this.rows.Add(row);
                }
            }
            this.firstColumn = first;
            this.lastColumn = last;
            Row[] items = this.SelectedItems;
            int[] indices = new int[items.Length];
            for (int i = 0; i < items.Length; i++)
            {
                indices[i] = items[i].Index;
            }
            this.owner.OnSelectionChanged(new SelectionEventArgs(indices));
        }
    }

    /// <summary>
    /// The menu on the header: one checked item per column; choosing one shows or hides that
    /// column and raises the maker's ItemChange.
    /// </summary>
    public class HeaderContextMenu : ContextMenu
    {
        public event ItemChangeEventHandler ItemChange;

        public void removeItem(string text)
        {
            foreach (MenuItem item in this.MenuItems)
            {
                if (item.Text == text)
                {
                    this.MenuItems.Remove(item);
                    return;
                }
            }
        }

        internal void Build(ColumnModel model)
        {
            this.MenuItems.Clear();
            if (model == null)
            {
                return;
            }
            foreach (Column column in model.Columns)
            {
                MenuItem item = new MenuItem(column.Text, new EventHandler(this.item_Click));
                item.Tag = column;
                this.MenuItems.Add(item);
            }
        }

        protected override void OnPopup(EventArgs e)
        {
            foreach (MenuItem item in this.MenuItems)
            {
                item.Checked = ((Column)item.Tag).Visible;
            }
            base.OnPopup(e);
        }

        private void item_Click(object sender, EventArgs e)
        {
            MenuItem item = (MenuItem)sender;
            Column column = (Column)item.Tag;
            column.Visible = !column.Visible;
            item.Checked = column.Visible;
            if (this.ItemChange != null)
            {
                this.ItemChange(item, column.Visible);
            }
        }
    }

    #endregion
}
