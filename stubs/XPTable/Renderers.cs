// Stand-in for the XPTable table control library as extended by the maker, written from this program's calls.
namespace XPTable.Renderers
{
    using System;
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System.Windows.Forms;
    using XPTable.Models;

    /// <summary>
    /// Draws one cell of a column type into its bounds.
    /// </summary>
    public abstract class CellRenderer
    {
        public abstract void PaintCell(Graphics g, Rectangle bounds, Cell cell, Column column, Font font, Color foreColor);

        protected static void PaintText(Graphics g, string text, Rectangle bounds, StringAlignment alignment, Font font, Color color, bool wordWrap)
        {
            if (string.IsNullOrEmpty(text) || bounds.Width <= 0)
            {
                return;
            }
            using (StringFormat format = new StringFormat())
            using (SolidBrush brush = new SolidBrush(color))
            {
                format.Alignment = alignment;
                format.LineAlignment = StringAlignment.Center;
                format.Trimming = StringTrimming.EllipsisCharacter;
                if (!wordWrap)
                {
                    format.FormatFlags = StringFormatFlags.NoWrap;
                }
                g.DrawString(text, font, brush, Rectangle.Inflate(bounds, -2, 0), format);
            }
        }

        protected static StringAlignment AlignmentOf(Column column)
        {
            return column.Alignment == ColumnAlignment.Center ? StringAlignment.Center : StringAlignment.Near;
        }
    }

    public class TextCellRenderer : CellRenderer
    {
        public override void PaintCell(Graphics g, Rectangle bounds, Cell cell, Column column, Font font, Color foreColor)
        {
            PaintText(g, cell.Text, bounds, AlignmentOf(column), font, foreColor, cell.WordWrap);
        }
    }

    /// <summary>
    /// Draws the cell's picture, and its text when the column's DrawText is set. StrShowType is the
    /// maker's view switch shared by all image cells: "net" draws pictures as a gallery (picture
    /// centred, name under it), "list" draws them in line with the text.
    /// </summary>
    public class ImageCellRenderer : CellRenderer
    {
        public static string StrShowType = "list";

        public override void PaintCell(Graphics g, Rectangle bounds, Cell cell, Column column, Font font, Color foreColor)
        {
            ImageColumn imageColumn = column as ImageColumn;
            bool drawText = imageColumn == null || imageColumn.DrawText;
            Image image = cell.Image;
            if (StrShowType == "net")
            {
                int textHeight = drawText ? font.Height + 6 : 0;
                Rectangle imageArea = new Rectangle(bounds.X + 4, bounds.Y + 4, bounds.Width - 8, bounds.Height - 8 - textHeight);
                if (image != null)
                {
                    g.DrawImage(image, Fit(image, imageArea, StringAlignment.Center));
                }
                if (drawText)
                {
                    Rectangle textArea = new Rectangle(bounds.X, bounds.Bottom - textHeight - 2, bounds.Width, textHeight);
                    PaintText(g, cell.Text, textArea, StringAlignment.Center, font, foreColor, false);
                }
                return;
            }
            Rectangle drawn = Rectangle.Empty;
            if (image != null)
            {
                StringAlignment alignment = drawText && !string.IsNullOrEmpty(cell.Text) ? StringAlignment.Near : AlignmentOf(column);
                drawn = Fit(image, Rectangle.Inflate(bounds, -2, -2), alignment);
                g.DrawImage(image, drawn);
            }
            if (drawText)
            {
                Rectangle textArea = image == null ? bounds : Rectangle.FromLTRB(drawn.Right + 2, bounds.Top, bounds.Right, bounds.Bottom);
                PaintText(g, cell.Text, textArea, AlignmentOf(column), font, foreColor, cell.WordWrap);
            }
        }

        /// <summary>
        /// The picture's rectangle inside area: shrunk to fit with its proportions kept, never
        /// enlarged, centred vertically and placed across as alignment says.
        /// </summary>
        private static Rectangle Fit(Image image, Rectangle area, StringAlignment alignment)
        {
            if (area.Width <= 0 || area.Height <= 0)
            {
                return Rectangle.Empty;
            }
            float scale = Math.Min(1f, Math.Min((float)area.Width / image.Width, (float)area.Height / image.Height));
            int width = (int)(image.Width * scale);
            int height = (int)(image.Height * scale);
            int x = alignment == StringAlignment.Center ? area.X + (area.Width - width) / 2 : area.X;
            return new Rectangle(x, area.Y + (area.Height - height) / 2, width, height);
        }
    }

    public class CheckBoxCellRenderer : CellRenderer
    {
        private const int BoxSize = 13;

        /// <summary>
        /// The box here is always 13 pixels square, drawn flat, with the cell's text beside it
        /// whenever the text is not empty; XPTable's CheckBoxColumn sets the check size, check
        /// style and whether text is drawn, and this renderer reads none of them.
        /// </summary>
        public override void PaintCell(Graphics g, Rectangle bounds, Cell cell, Column column, Font font, Color foreColor)
        {
            bool textShown = !string.IsNullOrEmpty(cell.Text);
            int x = column.Alignment == ColumnAlignment.Center && !textShown ? bounds.X + (bounds.Width - BoxSize) / 2 : bounds.X + 3;
            Rectangle box = new Rectangle(x, bounds.Y + (bounds.Height - BoxSize) / 2, BoxSize, BoxSize);
            ButtonState state = (cell.Checked ? ButtonState.Checked : ButtonState.Normal) | (cell.Enabled ? ButtonState.Normal : ButtonState.Inactive);
            ControlPaint.DrawCheckBox(g, box, state | ButtonState.Flat);
            if (textShown)
            {
                PaintText(g, cell.Text, Rectangle.FromLTRB(box.Right + 2, bounds.Top, bounds.Right, bounds.Bottom), StringAlignment.Near, font, foreColor, false);
            }
        }
    }

    /// <summary>
    /// Draws Data (a percentage) as a bar with its value; a cell without Data draws nothing.
    /// </summary>
    public class ProgressBarCellRenderer : CellRenderer
    {
        public override void PaintCell(Graphics g, Rectangle bounds, Cell cell, Column column, Font font, Color foreColor)
        {
            if (cell.Data == null)
            {
                return;
            }
            double value;
            if (!double.TryParse(Convert.ToString(cell.Data), out value))
            {
                return;
            }
            value = Math.Max(0, Math.Min(100, value));
            Rectangle bar = Rectangle.Inflate(bounds, -4, -5);
            if (bar.Width <= 2 || bar.Height <= 2)
            {
                return;
            }
            g.FillRectangle(Brushes.White, bar);
            int filled = (int)((bar.Width - 1) * value / 100);
            if (filled > 0)
            {
                using (LinearGradientBrush brush = new LinearGradientBrush(bar, Color.FromArgb(140, 220, 120), Color.FromArgb(60, 170, 50), LinearGradientMode.Vertical))
                {
                    g.FillRectangle(brush, bar.X, bar.Y, filled, bar.Height);
                }
            }
            g.DrawRectangle(Pens.DarkGray, bar.X, bar.Y, bar.Width - 1, bar.Height - 1);
            PaintText(g, (int)value + "%", bar, StringAlignment.Center, font, foreColor, false);
        }
    }

    /// <summary>
    /// Draws the column headers: background, caption and a dividing line.
    /// </summary>
    public class HeaderRenderer
    {
        public void PaintHeader(Graphics g, Rectangle bounds, Column column, Font font, Color foreColor, bool pressed)
        {
            this.PaintBackground(g, bounds, pressed);
            g.DrawLine(SystemPens.ControlDark, bounds.Left, bounds.Bottom - 1, bounds.Right - 1, bounds.Bottom - 1);
            if (column == null)
            {
                return;
            }
            g.DrawLine(SystemPens.ControlDark, bounds.Right - 1, bounds.Top + 3, bounds.Right - 1, bounds.Bottom - 4);
            using (StringFormat format = new StringFormat())
            using (SolidBrush brush = new SolidBrush(foreColor))
            {
                format.Alignment = column.Alignment == ColumnAlignment.Center ? StringAlignment.Center : StringAlignment.Near;
                format.LineAlignment = StringAlignment.Center;
                format.Trimming = StringTrimming.EllipsisCharacter;
                format.FormatFlags = StringFormatFlags.NoWrap;
                Rectangle text = Rectangle.Inflate(bounds, -3, 0);
                if (pressed)
                {
                    text.Offset(1, 1);
                }
                g.DrawString(column.Text, font, brush, text, format);
            }
        }

        protected virtual void PaintBackground(Graphics g, Rectangle bounds, bool pressed)
        {
            g.FillRectangle(pressed ? SystemBrushes.ControlDark : SystemBrushes.Control, bounds);
        }
    }

    public class GradientHeaderRenderer : HeaderRenderer
    {
        protected override void PaintBackground(Graphics g, Rectangle bounds, bool pressed)
        {
            if (bounds.Width <= 0 || bounds.Height <= 0)
            {
                return;
            }
            Color top = Color.White;
            Color bottom = Color.FromArgb(222, 226, 232);
            using (LinearGradientBrush brush = new LinearGradientBrush(bounds, pressed ? bottom : top, pressed ? top : bottom, LinearGradientMode.Vertical))
            {
                g.FillRectangle(brush, bounds);
            }
        }
    }
}
