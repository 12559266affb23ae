// Stand-in for the XPTable table control library as extended by the maker, written from this program's calls.
namespace XPTable.Models
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;
    using XPTable.Editors;
    using XPTable.Events;
    using XPTable.Renderers;

    /// <summary>
    /// An owner-drawn table: a header of columns, then (in the maker's modes) a band above the
    /// rows, the rows, and a line with SearchContent under them. The band and the header stay put;
    /// the rows and that line scroll.
    /// </summary>
    public class Table : Control, ISupportInitialize
    {
        private const int FooterHeight = 24;

        private const int BaiduBandHeight = 30;

        private const int LineHeight = 20;

        private readonly VScrollBar vScrollBar = new VScrollBar();

        private readonly HScrollBar hScrollBar = new HScrollBar();

        private ColumnModel columnModel;

        private TableModel tableModel;

        private TableShowType tableShowType = TableShowType.Text;

        private int updateCount;

        private bool vScrollShown;

        private bool hScrollShown;

        private int focusedRow = -1;

        private int focusedColumn = -1;

        private int anchorRow = -1;

        private int anchorColumn = -1;

        private Cell hotCell;

        private int pressedRow = -1;

        private int pressedColumn = -1;

        private MouseEventArgs lastMouseDown;

        private int pressedHeader = -1;

        private int resizeColumn = -1;

        private int resizeStartX;

        private int resizeStartWidth;

        private string pressedBandItem;

        private TextBox textBox;

        private string baiduTextValue = "";

        private string searchContent = "";

        private string searchBaiduContentValue = "";

        private Color selectionBackColor = SystemColors.Highlight;

        private Color selectionForeColor = SystemColors.HighlightText;

        private Color gridColor = SystemColors.Control;

        private GridLines gridLines = GridLines.None;

        private HeaderRenderer headerRenderer = new HeaderRenderer();

        private BorderStyle borderStyle = BorderStyle.Fixed3D;

        public Table()
        {
            this.SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer
                | ControlStyles.ResizeRedraw | ControlStyles.Selectable | ControlStyles.StandardClick | ControlStyles.StandardDoubleClick, true);
            this.BackColor = Color.White;
            this.vScrollBar.Visible = false;
            this.hScrollBar.Visible = false;
            this.vScrollBar.ValueChanged += new EventHandler(this.vScrollBar_ValueChanged);
            this.hScrollBar.ValueChanged += new EventHandler(this.hScrollBar_ValueChanged);
            this.Controls.Add(this.vScrollBar);
            this.Controls.Add(this.hScrollBar);
            this.HeaderContextMenu = new HeaderContextMenu();
            this.HeaderStyle = ColumnHeaderStyle.Clickable;
            this.UnfocusedSelectionBackColor = SystemColors.Control;
            this.UnfocusedSelectionForeColor = SystemColors.ControlText;
            this.SortedColumnBackColor = Color.Transparent;
            this.NoItemsText = "";
            this.Coursefeature = "";
            this.CourseRecommand = "";
            this.CourseTitle = "";
            this.TeachTarget = "";
            this.NowPublish = "";
            this.StrShowType = "list";
            this.baiduShowFlag = true;
        }

        #region Events

        public delegate void NeedColumnAutoWidthEventHandler();

        public event CellMouseEventHandler CellClick;

        public event CellMouseEventHandler CellDoubleClick;

        public event CellMouseEventHandler CellMouseEnter;

        public event CellMouseEventHandler CellMouseLeave;

        public event CellKeyEventHandler CellKeyDown;

        public event CellCheckBoxEventHandler CellCheckChanged;

        public event SelectionEventHandler SelectionChanged;

        /// <summary>
        /// Raised once the control is created, so the program can size its columns and rows.
        /// </summary>
        public event NeedColumnAutoWidthEventHandler NeedAutoColumnWidth;

        public event TableHScrollEventHandler TableHScroll;

        /// <summary>
        /// Raised with true when the "点击查看全部" line under the rows is clicked.
        /// </summary>
        public event SeeAllClickEventHandler SeeAllClick;

        /// <summary>
        /// Raised with NowPublish when the publisher on the course header (LearnTarget) is clicked.
        /// </summary>
        public event BtnClickEventHandler BtnClick;

        public event EventHandler<BaiduButtonClickEvent> ButtonBaiduClick;

        public event EventHandler ButtonBackClick;

        public event EventHandler ButtonUpClick;

        public event EventHandler ButtonDownClick;

        public class BaiduButtonClickEvent : System.EventArgs
        {
            public BaiduButtonClickEvent(string inputStr)
            {
                this.InputStr = inputStr;
            }

            public string InputStr { get; private set; }
        }

        #endregion

        #region Properties

        public ColumnModel ColumnModel
        {
            get
            {
                return this.columnModel;
            }
            set
            {
                if (this.columnModel != null)
                {
                    this.columnModel.Table = null;
                }
                this.columnModel = value;
                if (value != null)
                {
                    value.Table = this;
                }
                this.HeaderContextMenu.Build(value);
                this.ModelChanged();
            }
        }

        public TableModel TableModel
        {
            get
            {
                return this.tableModel;
            }
            set
            {
                if (this.tableModel != null)
                {
                    this.tableModel.Table = null;
                }
                this.tableModel = value;
                if (value != null)
                {
                    value.Table = this;
                }
                this.focusedRow = this.anchorRow = this.pressedRow = -1;
                this.hotCell = null;
                this.ModelChanged();
            }
        }

        public HeaderContextMenu HeaderContextMenu { get; private set; }

        public HeaderRenderer HeaderRenderer
        {
            get
            {
                return this.headerRenderer;
            }
            set
            {
                this.headerRenderer = value ?? new HeaderRenderer();
                this.ModelChanged();
            }
        }

        public ColumnHeaderStyle HeaderStyle { get; set; }

        public BorderStyle BorderStyle
        {
            get
            {
                return this.borderStyle;
            }
            set
            {
                this.borderStyle = value;
                this.ModelChanged();
            }
        }

        public bool FullRowSelect { get; set; }

        public bool MultiSelect { get; set; }

        public bool HideSelection { get; set; }

        public SelectionStyle SelectionStyle { get; set; }

        /// <summary>
        /// EditStartAction is only stored in this stub, and no cell editor is ever started; XPTable
        /// opens a cell's editor on the action it names.
        /// </summary>
        public EditStartAction EditStartAction { get; set; }

        public Color SelectionBackColor
        {
            get
            {
                return this.selectionBackColor;
            }
            set
            {
                this.selectionBackColor = value;
                this.ModelChanged();
            }
        }

        public Color SelectionForeColor
        {
            get
            {
                return this.selectionForeColor;
            }
            set
            {
                this.selectionForeColor = value;
                this.ModelChanged();
            }
        }

        public Color UnfocusedSelectionBackColor { get; set; }

        public Color UnfocusedSelectionForeColor { get; set; }

        /// <summary>
        /// SortedColumnBackColor is only stored here and no painting reads it; XPTable fills the
        /// cells of the sorted column with this colour.
        /// </summary>
        public Color SortedColumnBackColor { get; set; }

        public Color GridColor
        {
            get
            {
                return this.gridColor;
            }
            set
            {
                this.gridColor = value;
                this.ModelChanged();
            }
        }

        public GridLines GridLines
        {
            get
            {
                return this.gridLines;
            }
            set
            {
                this.gridLines = value;
                this.ModelChanged();
            }
        }

        /// <summary>
        /// Drawn in the middle of the table when it has no rows.
        /// </summary>
        public string NoItemsText { get; set; }

        public Cursor NowCursor { get; set; }

        public TableShowType TableShowType
        {
            get
            {
                return this.tableShowType;
            }
            set
            {
                this.tableShowType = value;
                this.ModelChanged();
            }
        }

        /// <summary>
        /// The maker's view name ("list" or "net"), kept beside ImageCellRenderer.StrShowType.
        /// </summary>
        public string StrShowType { get; set; }

        /// <summary>
        /// The line under the rows (counts, "搜索正在进行中"…); one ending in "点击查看全部" is a link
        /// that raises SeeAllClick.
        /// </summary>
        public string SearchContent
        {
            get
            {
                return this.searchContent;
            }
            set
            {
                this.searchContent = value ?? "";
                this.ModelChanged();
            }
        }

        /// <summary>
        /// The line under the rows in the Baidu modes.
        /// </summary>
        public string searchBaiduContent
        {
            get
            {
                return this.searchBaiduContentValue;
            }
            set
            {
                this.searchBaiduContentValue = value ?? "";
                this.ModelChanged();
            }
        }

        public string CourseTitle { get; set; }

        public string Coursefeature { get; set; }

        public string CourseRecommand { get; set; }

        public string TeachTarget { get; set; }

        /// <summary>
        /// The publisher the course lists are shown for.
        /// </summary>
        public string NowPublish { get; set; }

        /// <summary>
        /// The search box of the Baidu bar; made when the bar is shown. Setting it to null drops the
        /// box, so the next bar starts with a new one.
        /// </summary>
        public TextBox headTextBox
        {
            get
            {
                return this.textBox;
            }
            set
            {
                if (this.textBox != null && this.textBox != value)
                {
                    this.Controls.Remove(this.textBox);
                    this.textBox.Dispose();
                }
                this.textBox = value;
                this.LayoutBand();
            }
        }

        /// <summary>
        /// The text of the Baidu bar's search box.
        /// </summary>
        public string baiduText
        {
            get
            {
                return this.baiduTextValue;
            }
            set
            {
                this.baiduTextValue = value ?? "";
                if (this.textBox != null)
                {
                    this.textBox.Text = this.baiduTextValue;
                }
            }
        }

        /// <summary>
        /// The Baidu bar's "自动上传" box: upload the list after files are added.
        /// </summary>
        public bool upSelect { get; set; }

        /// <summary>
        /// The Baidu bar's "自动下载" box: download the list automatically.
        /// </summary>
        public bool downSelect { get; set; }

        /// <summary>
        /// Whether the Baidu modes show the Baidu bar.
        /// </summary>
        public bool baiduShowFlag { get; set; }

        /// <summary>
        /// The maker's flag for a band in the 智能下载 mode; this program never shows one.
        /// </summary>
        public bool recommmandShowFlag { get; set; }

        /// <summary>
        /// The height of the band between the header and the rows in the current mode.
        /// </summary>
        public int countRowHeight
        {
            get
            {
                if (this.IsBaiduBand)
                {
                    return BaiduBandHeight;
                }
                if (this.tableShowType == TableShowType.LearnTarget)
                {
                    return this.LearnTargetLines().Count * LineHeight + 8;
                }
                return 0;
            }
        }

        public int RowCount
        {
            get
            {
                return this.tableModel == null ? 0 : this.tableModel.Rows.Count;
            }
        }

        /// <summary>
        /// How many whole rows fit in the rows area.
        /// </summary>
        public int VisibleRowCount
        {
            get
            {
                return Math.Max(0, (this.RowsArea.Height - this.FooterShownHeight) / this.RowHeight);
            }
        }

        public Row[] SelectedItems
        {
            get
            {
                return this.tableModel == null ? new Row[0] : this.tableModel.Selections.SelectedItems;
            }
        }

        /// <summary>
        /// The selected rows keyed 0, 1, … in the order they were selected.
        /// </summary>
        public Hashtable SelectedItemsList
        {
            get
            {
                Hashtable list = new Hashtable();
                if (this.tableModel != null)
                {
                    foreach (Row row in this.tableModel.Selections.InSelectionOrder)
                    {
                        list.Add(list.Count, row);
                    }
                }
                return list;
            }
        }

        /// <summary>
        /// Whether the horizontal scroll bar is shown.
        /// </summary>
        public bool HScroll
        {
            get
            {
                return this.hScrollShown;
            }
        }

        private int HeaderHeight
        {
            get
            {
                return this.columnModel == null ? 0 : this.columnModel.HeaderHeight;
            }
        }

        private int RowHeight
        {
            get
            {
                return this.tableModel == null ? 20 : this.tableModel.RowHeight;
            }
        }

        private bool IsBaiduBand
        {
            get
            {
                return (this.tableShowType == TableShowType.NotShow || this.tableShowType == TableShowType.百度资料) && this.baiduShowFlag;
            }
        }

        private string FooterText
        {
            get
            {
                bool baidu = this.tableShowType == TableShowType.NotShow || this.tableShowType == TableShowType.百度资料;
                return baidu ? this.searchBaiduContentValue : this.searchContent;
            }
        }

        private int FooterShownHeight
        {
            get
            {
                return this.FooterText.Length == 0 ? 0 : FooterHeight;
            }
        }

        private int VOffset
        {
            get
            {
                return this.vScrollShown ? this.vScrollBar.Value : 0;
            }
        }

        private int HOffset
        {
            get
            {
                return this.hScrollShown ? this.hScrollBar.Value : 0;
            }
        }

        /// <summary>
        /// Where the rows and the line under them are drawn, in client coordinates.
        /// </summary>
        private Rectangle RowsArea
        {
            get
            {
                int top = this.HeaderHeight + this.countRowHeight;
                int right = this.ClientSize.Width - (this.vScrollShown ? this.vScrollBar.Width : 0);
                int bottom = this.ClientSize.Height - (this.hScrollShown ? this.hScrollBar.Height : 0);
                return Rectangle.FromLTRB(0, top, Math.Max(0, right), Math.Max(top, bottom));
            }
        }

        #endregion

        #region Public methods

        public void BeginUpdate()
        {
            this.updateCount++;
        }

        public void EndUpdate()
        {
            if (this.updateCount > 0)
            {
                this.updateCount--;
            }
            this.ModelChanged();
        }

        void ISupportInitialize.BeginInit()
        {
            this.BeginUpdate();
        }

        void ISupportInitialize.EndInit()
        {
            this.EndUpdate();
        }

        /// <summary>
        /// The index of the row at a client point, or -1.
        /// </summary>
        public int RowIndexAt(int x, int y)
        {
            Rectangle area = this.RowsArea;
            if (this.tableModel == null || !area.Contains(x, y))
            {
                return -1;
            }
            int index = (y - area.Top + this.VOffset) / this.RowHeight;
            return index < this.RowCount ? index : -1;
        }

        /// <summary>
        /// The index in ColumnModel.Columns of the column at a client point, or -1.
        /// </summary>
        public int ColumnIndexAt(int x, int y)
        {
            if (this.columnModel == null || y < 0 || y >= this.RowsArea.Bottom || x < 0 || x >= this.RowsArea.Right)
            {
                return -1;
            }
            int left = -this.HOffset;
            for (int i = 0; i < this.columnModel.Columns.Count; i++)
            {
                Column column = this.columnModel.Columns[i];
                if (!column.Visible)
                {
                    continue;
                }
                if (x >= left && x < left + column.Width)
                {
                    return i;
                }
                left += column.Width;
            }
            return -1;
        }

        /// <summary>
        /// Sizes the rows of the image modes: ThreeRow and FourRow fit that many rows in the view,
        /// SmallImage and BigImage make rows as high as the first column is wide.
        /// </summary>
        public void setCountHeight()
        {
            if (this.tableModel == null)
            {
                return;
            }
            int height = this.ClientSize.Height - this.HeaderHeight - this.countRowHeight;
            switch (this.tableShowType)
            {
                case TableShowType.ThreeRow:
                    this.tableModel.RowHeight = height / 3;
                    break;
                case TableShowType.FourRow:
                    this.tableModel.RowHeight = height / 4;
                    break;
                case TableShowType.SmallImage:
                case TableShowType.BigImage:
                    if (this.columnModel != null && this.columnModel.Columns.Count > 0)
                    {
                        this.tableModel.RowHeight = this.columnModel.Columns[0].Width;
                    }
                    break;
            }
        }

        #endregion

        #region Model changes

        /// <summary>
        /// Lays out and repaints after a change of the models or modes, except inside
        /// BeginUpdate/EndUpdate or off the control's thread (the program refreshes afterwards).
        /// </summary>
        internal void ModelChanged()
        {
            if (this.updateCount > 0 || !this.IsHandleCreated || this.InvokeRequired)
            {
                return;
            }
            this.UpdateScrollBars();
            this.Invalidate();
        }

        internal void CellChanged()
        {
            if (this.updateCount == 0 && this.IsHandleCreated && !this.InvokeRequired)
            {
                this.Invalidate();
            }
        }

        internal void OnCellCheckChanged(Cell cell)
        {
            if (this.CellCheckChanged != null)
            {
                this.CellCheckChanged(this, new CellCheckBoxEventArgs(cell, cell.Row.Index, cell.Row.Cells.IndexOf(cell)));
            }
        }

        internal void OnSelectionChanged(SelectionEventArgs e)
        {
            this.CellChanged();
            if (this.SelectionChanged != null)
            {
                this.SelectionChanged(this, e);
            }
        }

        private void UpdateScrollBars()
        {
            int vWidth = SystemInformation.VerticalScrollBarWidth;
            int hHeight = SystemInformation.HorizontalScrollBarHeight;
            int contentHeight = this.RowCount * this.RowHeight + this.FooterShownHeight;
            int contentWidth = this.columnModel == null ? 0 : this.columnModel.VisibleWidth;
            int height = this.ClientSize.Height - this.HeaderHeight - this.countRowHeight;
            int width = this.ClientSize.Width;
            bool needV = contentHeight > height;
            if (needV)
            {
                width -= vWidth;
            }
            bool needH = contentWidth > width;
            if (needH)
            {
                height -= hHeight;
                if (!needV && contentHeight > height)
                {
                    needV = true;
                    width -= vWidth;
                }
            }
            this.vScrollShown = needV;
            this.hScrollShown = needH;
            int top = this.HeaderHeight + this.countRowHeight;
            this.vScrollBar.SetBounds(this.ClientSize.Width - vWidth, top, vWidth, Math.Max(0, height));
            this.hScrollBar.SetBounds(0, this.ClientSize.Height - hHeight, Math.Max(0, width), hHeight);
            SetRange(this.vScrollBar, needV, contentHeight, height, this.RowHeight);
            SetRange(this.hScrollBar, needH, contentWidth, width, 20);
            this.vScrollBar.Visible = needV;
            this.hScrollBar.Visible = needH;
            this.LayoutBand();
        }

        private static void SetRange(ScrollBar bar, bool shown, int content, int view, int step)
        {
            int page = Math.Max(1, view);
            int value = shown ? Math.Min(bar.Value, Math.Max(0, content - page)) : 0;
            bar.Minimum = 0;
            bar.Maximum = Math.Max(0, content - 1);
            bar.LargeChange = page;
            bar.SmallChange = Math.Max(1, step);
            bar.Value = value;
        }

        private void vScrollBar_ValueChanged(object sender, EventArgs e)
        {
            this.Invalidate();
        }

        private void hScrollBar_ValueChanged(object sender, EventArgs e)
        {
            this.Invalidate();
            if (this.TableHScroll != null)
            {
                this.TableHScroll(this.hScrollBar.Value);
            }
        }

        private void EnsureVisible(int row)
        {
            if (!this.vScrollShown)
            {
                return;
            }
            int view = this.RowsArea.Height;
            int top = row * this.RowHeight;
            int value = this.vScrollBar.Value;
            if (top < value)
            {
                value = top;
            }
            else if (top + this.RowHeight > value + view)
            {
                value = top + this.RowHeight - view;
            }
            this.vScrollBar.Value = Math.Max(0, Math.Min(value, this.vScrollBar.Maximum - this.vScrollBar.LargeChange + 1));
        }

        #endregion

        #region Bands

        private List<string> LearnTargetLines()
        {
            List<string> lines = new List<string>();
            foreach (string line in new string[] { this.CourseTitle, this.TeachTarget, this.Coursefeature, this.CourseRecommand })
            {
                if (!string.IsNullOrEmpty(line))
                {
                    lines.Add(line);
                }
            }
            return lines;
        }

        /// <summary>
        /// The clickable parts of the band, by name, in client coordinates.
        /// </summary>
        private Dictionary<string, Rectangle> BandItems()
        {
            Dictionary<string, Rectangle> items = new Dictionary<string, Rectangle>();
            int top = this.HeaderHeight;
            if (this.IsBaiduBand)
            {
                int x = 166;
                foreach (string name in new string[] { "搜索", "返回", "上传", "自动上传", "下载", "自动下载" })
                {
                    int width = name.StartsWith("自动") ? 76 : 50;
                    items.Add(name, new Rectangle(x, top + 4, width, BaiduBandHeight - 8));
                    x += width + 6;
                }
            }
            else if (this.tableShowType == TableShowType.LearnTarget && !string.IsNullOrEmpty(this.NowPublish))
            {
                Size size = TextRenderer.MeasureText(this.NowPublish, this.Font);
                items.Add("NowPublish", new Rectangle(this.RowsArea.Right - size.Width - 10, top + 4, size.Width + 4, LineHeight));
            }
            return items;
        }

        private void LayoutBand()
        {
            if (!this.IsBaiduBand)
            {
                if (this.textBox != null)
                {
                    this.textBox.Visible = false;
                }
                return;
            }
            if (this.textBox == null)
            {
                this.textBox = new TextBox();
                this.textBox.Text = this.baiduTextValue;
                this.Controls.Add(this.textBox);
            }
            this.textBox.SetBounds(6, this.HeaderHeight + (BaiduBandHeight - this.textBox.Height) / 2, 154, this.textBox.Height);
            this.textBox.Visible = true;
        }

        private void PaintBand(Graphics g)
        {
            int height = this.countRowHeight;
            if (height == 0)
            {
                return;
            }
            Rectangle band = new Rectangle(0, this.HeaderHeight, this.ClientSize.Width, height);
            g.FillRectangle(SystemBrushes.Control, band);
            g.DrawLine(SystemPens.ControlDark, band.Left, band.Bottom - 1, band.Right, band.Bottom - 1);
            foreach (KeyValuePair<string, Rectangle> item in this.BandItems())
            {
                if (item.Key == "NowPublish")
                {
                    using (Font link = new Font(this.Font, FontStyle.Underline))
                    {
                        TextRenderer.DrawText(g, this.NowPublish, link, item.Value, Color.Blue, TextFormatFlags.VerticalCenter);
                    }
                }
                else if (item.Key.StartsWith("自动"))
                {
                    bool check = item.Key == "自动上传" ? this.upSelect : this.downSelect;
                    Rectangle box = new Rectangle(item.Value.X, item.Value.Y + (item.Value.Height - 13) / 2, 13, 13);
                    ControlPaint.DrawCheckBox(g, box, (check ? ButtonState.Checked : ButtonState.Normal) | ButtonState.Flat);
                    TextRenderer.DrawText(g, item.Key, this.Font, Rectangle.FromLTRB(box.Right + 2, item.Value.Top, item.Value.Right, item.Value.Bottom), this.ForeColor, TextFormatFlags.VerticalCenter);
                }
                else
                {
                    bool pressed = this.pressedBandItem == item.Key;
                    ControlPaint.DrawButton(g, item.Value, pressed ? ButtonState.Pushed : ButtonState.Normal);
                    TextRenderer.DrawText(g, item.Key, this.Font, item.Value, this.ForeColor, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
                }
            }
            if (this.tableShowType == TableShowType.LearnTarget)
            {
                int y = band.Top + 4;
                foreach (string line in this.LearnTargetLines())
                {
                    using (Font font = new Font(this.Font, line == this.CourseTitle ? FontStyle.Bold : FontStyle.Regular))
                    {
                        TextRenderer.DrawText(g, line, font, new Rectangle(6, y, band.Width - 12, LineHeight), this.ForeColor, TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis);
                    }
                    y += LineHeight;
                }
            }
        }

        private bool IsSeeAllLink
        {
            get
            {
                return !this.IsBaiduBand && this.searchContent.EndsWith("点击查看全部");
            }
        }

        private Rectangle FooterRect()
        {
            Rectangle area = this.RowsArea;
            return new Rectangle(0, area.Top + this.RowCount * this.RowHeight - this.VOffset, area.Width, this.FooterShownHeight);
        }

        private void BandClick(string item)
        {
            switch (item)
            {
                case "搜索":
                    if (this.ButtonBaiduClick != null)
                    {
                        this.ButtonBaiduClick(this, new BaiduButtonClickEvent(this.textBox == null ? this.baiduTextValue : this.textBox.Text));
                    }
                    break;
                case "返回":
                    if (this.ButtonBackClick != null)
                    {
                        this.ButtonBackClick(this, System.EventArgs.Empty);
                    }
                    break;
                case "上传":
                    if (this.ButtonUpClick != null)
                    {
                        this.ButtonUpClick(this, System.EventArgs.Empty);
                    }
                    break;
                case "下载":
                    if (this.ButtonDownClick != null)
                    {
                        this.ButtonDownClick(this, System.EventArgs.Empty);
                    }
                    break;
                case "自动上传":
                    this.upSelect = !this.upSelect;
                    break;
                case "自动下载":
                    this.downSelect = !this.downSelect;
                    break;
                case "NowPublish":
                    if (this.BtnClick != null)
                    {
                        this.BtnClick(this, this.NowPublish);
                    }
                    break;
            }
            this.Invalidate();
        }

        private string BandItemAt(Point p)
        {
            foreach (KeyValuePair<string, Rectangle> item in this.BandItems())
            {
                if (item.Value.Contains(p))
                {
                    return item.Key;
                }
            }
            return null;
        }

        #endregion

        #region Painting

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            Rectangle area = this.RowsArea;
            g.SetClip(area);
            this.PaintRows(g, area);
            string footer = this.FooterText;
            if (footer.Length > 0)
            {
                bool link = this.IsSeeAllLink;
                using (Font font = new Font(this.Font, link ? FontStyle.Underline : FontStyle.Regular))
                {
                    TextRenderer.DrawText(g, footer, font, Rectangle.Inflate(this.FooterRect(), -6, 0), link ? Color.Blue : this.ForeColor, TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis);
                }
            }
            if (this.RowCount == 0 && !string.IsNullOrEmpty(this.NoItemsText))
            {
                TextRenderer.DrawText(g, this.NoItemsText, this.Font, area, SystemColors.GrayText, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
            }
            g.ResetClip();
            this.PaintBand(g);
            this.PaintHeader(g);
            if (this.borderStyle == BorderStyle.FixedSingle)
            {
                ControlPaint.DrawBorder(g, this.ClientRectangle, SystemColors.ControlDark, ButtonBorderStyle.Solid);
            }
            else if (this.borderStyle == BorderStyle.Fixed3D)
            {
                ControlPaint.DrawBorder3D(g, this.ClientRectangle, Border3DStyle.Sunken);
            }
            base.OnPaint(e);
        }

        private void PaintHeader(Graphics g)
        {
            int height = this.HeaderHeight;
            if (this.columnModel == null || height == 0)
            {
                return;
            }
            int left = -this.HOffset;
            for (int i = 0; i < this.columnModel.Columns.Count; i++)
            {
                Column column = this.columnModel.Columns[i];
                if (!column.Visible)
                {
                    continue;
                }
                Rectangle bounds = new Rectangle(left, 0, column.Width, height);
                this.headerRenderer.PaintHeader(g, bounds, column, this.Font, this.ForeColor, i == this.pressedHeader);
                left += column.Width;
            }
            if (left < this.ClientSize.Width)
            {
                this.headerRenderer.PaintHeader(g, new Rectangle(left, 0, this.ClientSize.Width - left, height), null, this.Font, this.ForeColor, false);
            }
        }

        private void PaintRows(Graphics g, Rectangle area)
        {
            if (this.tableModel == null || this.columnModel == null)
            {
                return;
            }
            int rowHeight = this.RowHeight;
            int width = this.columnModel.VisibleWidth;
            bool focused = this.Focused;
            using (Pen gridPen = new Pen(this.gridColor))
            {
                for (int index = this.VOffset / rowHeight; index < this.RowCount; index++)
                {
                    Rectangle rowBounds = new Rectangle(-this.HOffset, area.Top + index * rowHeight - this.VOffset, width, rowHeight);
                    if (rowBounds.Top >= area.Bottom)
                    {
                        break;
                    }
                    Row row = this.tableModel.Rows[index];
                    bool selected = row.AnyCellsSelected && (focused || !this.HideSelection);
                    Color back = focused ? this.selectionBackColor : this.UnfocusedSelectionBackColor;
                    Color fore = focused ? this.selectionForeColor : this.UnfocusedSelectionForeColor;
                    this.PaintRow(g, row, rowBounds, selected, back, fore);
                    // Only GridLines.Rows draws anything in this stub; XPTable also draws column
                    // lines for GridLines.Columns and GridLines.Both.
                    if (this.gridLines == GridLines.Rows)
                    {
                        g.DrawLine(gridPen, rowBounds.Left, rowBounds.Bottom - 1, rowBounds.Right - 1, rowBounds.Bottom - 1);
                    }
                }
            }
        }

        private void PaintRow(Graphics g, Row row, Rectangle rowBounds, bool selected, Color back, Color fore)
        {
            ColumnCollection columns = this.columnModel.Columns;
            int left = rowBounds.Left;
            int covered = 0;
            for (int i = 0; i < columns.Count; i++)
            {
                Column column = columns[i];
                if (!column.Visible)
                {
                    continue;
                }
                Cell cell = row.Cells[i];
                if (covered > 0)
                {
                    covered--;
                    left += column.Width;
                    continue;
                }
                int cellWidth = column.Width;
                if (cell != null && cell.ColSpan > 1)
                {
                    covered = cell.ColSpan - 1;
                    for (int j = i + 1; j < columns.Count && j < i + cell.ColSpan; j++)
                    {
                        if (columns[j].Visible)
                        {
                            cellWidth += columns[j].Width;
                        }
                    }
                }
                Rectangle bounds = new Rectangle(left, rowBounds.Top, cellWidth, rowBounds.Height);
                bool cellSelected = selected && row.IsCellSelected(i);
                if (cellSelected && back.A > 0)
                {
                    using (SolidBrush brush = new SolidBrush(back))
                    {
                        g.FillRectangle(brush, bounds);
                    }
                }
                if (cell != null)
                {
                    Color color = cellSelected ? fore : (!cell.ForeColor.IsEmpty ? cell.ForeColor : (!row.ForeColor.IsEmpty ? row.ForeColor : this.ForeColor));
                    if (!cell.Enabled)
                    {
                        color = SystemColors.GrayText;
                    }
                    column.Renderer.PaintCell(g, bounds, cell, column, this.Font, color);
                }
                left += column.Width;
            }
        }

        #endregion

        #region Mouse and keys

        protected override void OnCreateControl()
        {
            base.OnCreateControl();
            this.UpdateScrollBars();
            if (this.NeedAutoColumnWidth != null)
            {
                this.NeedAutoColumnWidth();
            }
        }

        protected override void OnResize(System.EventArgs e)
        {
            if (this.IsHandleCreated)
            {
                this.UpdateScrollBars();
            }
            base.OnResize(e);
        }

        protected override void OnGotFocus(System.EventArgs e)
        {
            this.Invalidate();
            base.OnGotFocus(e);
        }

        protected override void OnLostFocus(System.EventArgs e)
        {
            this.Invalidate();
            base.OnLostFocus(e);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            this.Focus();
            this.lastMouseDown = e;
            this.pressedRow = this.pressedColumn = -1;
            if (e.Y < this.HeaderHeight)
            {
                this.HeaderMouseDown(e);
            }
            else if (e.Y < this.HeaderHeight + this.countRowHeight)
            {
                this.pressedBandItem = e.Button == MouseButtons.Left ? this.BandItemAt(e.Location) : null;
                this.Invalidate();
            }
            else
            {
                int row = this.RowIndexAt(e.X, e.Y);
                int column = this.ColumnIndexAt(e.X, e.Y);
                if (row >= 0)
                {
                    if (e.Button == MouseButtons.Left)
                    {
                        this.SelectAt(row, column, Control.ModifierKeys);
                    }
                    else if (!this.tableModel.Rows[row].AnyCellsSelected)
                    {
                        this.SelectAt(row, column, Keys.None);
                    }
                    this.pressedRow = row;
                    this.pressedColumn = column;
                }
            }
            base.OnMouseDown(e);
        }

        private void HeaderMouseDown(MouseEventArgs e)
        {
            if (e.Button != MouseButtons.Left || this.HeaderStyle == ColumnHeaderStyle.None)
            {
                return;
            }
            int left = -this.HOffset;
            for (int i = 0; i < this.columnModel.Columns.Count; i++)
            {
                Column column = this.columnModel.Columns[i];
                if (!column.Visible)
                {
                    continue;
                }
                left += column.Width;
                if (Math.Abs(e.X - left) <= 3)
                {
                    this.resizeColumn = i;
                    this.resizeStartX = e.X;
                    this.resizeStartWidth = column.Width;
                    return;
                }
            }
            // A header click here only shows the header as pressed and never sorts; XPTable sorts
            // the table by a sortable column when its header is clicked.
            if (this.HeaderStyle == ColumnHeaderStyle.Clickable)
            {
                this.pressedHeader = this.ColumnIndexAt(e.X, e.Y);
                this.Invalidate();
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            if (this.resizeColumn >= 0)
            {
                Column column = this.columnModel.Columns[this.resizeColumn];
                int width = this.resizeStartWidth + e.X - this.resizeStartX;
                if (column.MyMaximumWidth > 0)
                {
                    width = Math.Min(width, column.MyMaximumWidth);
                }
                column.Width = Math.Max(width, Math.Max(column.MyMinimumWidth, 4));
            }
            else
            {
                int row = this.RowIndexAt(e.X, e.Y);
                int column = this.ColumnIndexAt(e.X, e.Y);
                Cell cell = row >= 0 && column >= 0 ? this.tableModel.Rows[row].Cells[column] : null;
                this.SetHotCell(cell, row, column, e);
            }
            base.OnMouseMove(e);
        }

        private void SetHotCell(Cell cell, int row, int column, MouseEventArgs e)
        {
            if (cell == this.hotCell)
            {
                return;
            }
            Cell old = this.hotCell;
            this.hotCell = cell;
            if (old != null && this.CellMouseLeave != null && old.Row != null)
            {
                this.CellMouseLeave(this, new CellMouseEventArgs(old, old.Row.Index, old.Row.Cells.IndexOf(old), e));
            }
            if (cell != null && this.CellMouseEnter != null)
            {
                this.CellMouseEnter(this, new CellMouseEventArgs(cell, row, column, e));
            }
        }

        protected override void OnMouseLeave(System.EventArgs e)
        {
            this.SetHotCell(null, -1, -1, new MouseEventArgs(MouseButtons.None, 0, -1, -1, 0));
            base.OnMouseLeave(e);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            // The program's MouseUp runs first: it marks a click on the check box column before the
            // check change below is raised.
            base.OnMouseUp(e);
            if (this.resizeColumn >= 0)
            {
                this.resizeColumn = -1;
                return;
            }
            if (this.pressedHeader >= 0 || e.Y < this.HeaderHeight)
            {
                this.pressedHeader = -1;
                this.Invalidate();
                if (e.Button == MouseButtons.Right && e.Y < this.HeaderHeight && this.HeaderStyle == ColumnHeaderStyle.Clickable && this.HeaderContextMenu.MenuItems.Count > 0)
                {
                    this.HeaderContextMenu.Show(this, e.Location);
                }
                return;
            }
            if (this.pressedBandItem != null)
            {
                string item = this.pressedBandItem;
                this.pressedBandItem = null;
                if (this.BandItemAt(e.Location) == item)
                {
                    this.BandClick(item);
                }
                return;
            }
            if (e.Button == MouseButtons.Left && this.IsSeeAllLink && this.FooterRect().Contains(e.Location) && this.RowsArea.Contains(e.Location))
            {
                if (this.SeeAllClick != null)
                {
                    this.SeeAllClick(this, true);
                }
                return;
            }
            int row = this.RowIndexAt(e.X, e.Y);
            int column = this.ColumnIndexAt(e.X, e.Y);
            if (row < 0 || column < 0 || row != this.pressedRow || column != this.pressedColumn)
            {
                return;
            }
            Cell cell = this.tableModel.Rows[row].Cells[column];
            if (cell == null)
            {
                return;
            }
            // In this stub a left click anywhere in an enabled check box cell flips it; XPTable's
            // check box renderer flips the cell only when the click lands inside the check box
            // itself.
            if (e.Button == MouseButtons.Left && cell.Enabled && this.columnModel.Columns[column] is CheckBoxColumn)
            {
                cell.Checked = !cell.Checked;
            }
            if (this.CellClick != null)
            {
                this.CellClick(this, new CellMouseEventArgs(cell, row, column, e));
            }
        }

        protected override void OnDoubleClick(System.EventArgs e)
        {
            base.OnDoubleClick(e);
            if (this.pressedRow < 0 || this.pressedColumn < 0 || this.lastMouseDown == null)
            {
                return;
            }
            Cell cell = this.tableModel.Rows[this.pressedRow].Cells[this.pressedColumn];
            if (cell != null && this.CellDoubleClick != null)
            {
                this.CellDoubleClick(this, new CellMouseEventArgs(cell, this.pressedRow, this.pressedColumn, this.lastMouseDown));
            }
        }

        protected override void OnMouseWheel(MouseEventArgs e)
        {
            if (this.vScrollShown)
            {
                int max = this.vScrollBar.Maximum - this.vScrollBar.LargeChange + 1;
                int value = this.vScrollBar.Value - e.Delta / 120 * 3 * this.RowHeight;
                this.vScrollBar.Value = Math.Max(0, Math.Min(max, value));
            }
            base.OnMouseWheel(e);
        }

        protected override bool IsInputKey(Keys keyData)
        {
            switch (keyData & Keys.KeyCode)
            {
                case Keys.Up:
                case Keys.Down:
                case Keys.PageUp:
                case Keys.PageDown:
                case Keys.Home:
                case Keys.End:
                    return true;
            }
            return base.IsInputKey(keyData);
        }

        /// <summary>
        /// Only the keys that move the focused row are handled here; in XPTable, Space also toggles
        /// a focused check box cell.
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            int count = this.RowCount;
            if (count == 0)
            {
                return;
            }
            int row = -2;
            switch (e.KeyCode)
            {
                case Keys.Up:
                    row = this.focusedRow - 1;
                    break;
                case Keys.Down:
                    row = this.focusedRow + 1;
                    break;
                case Keys.PageUp:
                    row = this.focusedRow - Math.Max(1, this.VisibleRowCount);
                    break;
                case Keys.PageDown:
                    row = this.focusedRow + Math.Max(1, this.VisibleRowCount);
                    break;
                case Keys.Home:
                    row = 0;
                    break;
                case Keys.End:
                    row = count - 1;
                    break;
            }
            if (row != -2)
            {
                row = Math.Max(0, Math.Min(count - 1, row));
                this.SelectAt(row, Math.Max(0, this.focusedColumn), e.Shift ? Keys.Shift : Keys.None);
                this.EnsureVisible(row);
            }
            Row focused = this.tableModel.Rows[this.focusedRow];
            if (focused != null && this.CellKeyDown != null)
            {
                int column = Math.Max(0, this.focusedColumn);
                this.CellKeyDown(this, new CellKeyEventArgs(focused.Cells[column], this.focusedRow, column, e));
            }
        }

        /// <summary>
        /// Selects as a click with the given modifier keys does: Ctrl adds or removes the row,
        /// Shift takes the rows from the last plain click to this one, otherwise this row alone.
        /// </summary>
        private void SelectAt(int row, int column, Keys modifiers)
        {
            Selection selection = this.tableModel.Selections;
            List<Row> rows = new List<Row>();
            Row target = this.tableModel.Rows[row];
            if ((modifiers & Keys.Control) == Keys.Control && this.MultiSelect)
            {
                rows.AddRange(selection.InSelectionOrder);
                if (!rows.Remove(target))
                {
                    rows.Add(target);
                }
                this.anchorRow = row;
                this.anchorColumn = column;
            }
            else if ((modifiers & Keys.Shift) == Keys.Shift && this.MultiSelect && this.anchorRow >= 0 && this.anchorRow < this.RowCount)
            {
                int step = row >= this.anchorRow ? 1 : -1;
                for (int i = this.anchorRow; i != row + step; i += step)
                {
                    rows.Add(this.tableModel.Rows[i]);
                }
            }
            else
            {
                rows.Add(target);
                this.anchorRow = row;
                this.anchorColumn = column;
            }
            this.focusedRow = row;
            this.focusedColumn = column;
            selection.Set(rows, this.anchorColumn, column);
        }

        #endregion
    }
}
