// Stand-in for the maker's RepTable library: a grid of text cells and nested tables, sized in inches
// and drawn in the page's own unit (1/100 inch), since libgdiplus ignores PageUnit for text.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;

namespace RepTable
{
    public class Cell
    {
        internal string Text;
        internal string Style;
        internal Table Table;
        public int ColSpan = 1;
        public float outerBorderWidth = 0;
        public float bottomBorderWidth = 0;
    }

    public class Column
    {
        internal Table owner_;
        internal int index_;
        public float Width = 0;

        // Widens the column to fit that cell; never narrows it.
        public void AdjustWidthByCell(int row, Graphics g)
        {
            Width = Math.Max(Width, owner_.NeededWidth(owner_.GetCell(index_, row), g));
        }
    }

    public class Row
    {
        internal Table owner_;
        internal int index_;
        public float Height = 0;

        public void AdjustHeightByCell(int col, Graphics g)
        {
            var cell = owner_.GetCell(col, index_);
            if (cell == null)
                return;
            var widths = owner_.Widths(owner_.Width > 0 ? owner_.Width : owner_.Columns.Sum(c => c.Width));
            Height = Math.Max(Height, owner_.CellHeight(cell, Table.SpanWidth(widths, col, cell.ColSpan), g));
        }
    }

    public class Table
    {
        const float unit_ = 100;

        public PointF Location;
        public float Width = 0;
        public float margin = 0.03F;
        public float innerBorderWidth = 0;
        public float outerBorderWidth = 0;
        public List<Row> Rows = new List<Row>();
        public List<Column> Columns = new List<Column>();
        Dictionary<Point, Cell> cells_ = new Dictionary<Point, Cell>();

        public Table()
        {
        }

        Table(int cols, int rows)
        {
            Grow(cols - 1, rows - 1);
        }

        void Grow(int col, int row)
        {
            while (Columns.Count <= col)
                Columns.Add(new Column { owner_ = this, index_ = Columns.Count });
            while (Rows.Count <= row)
                Rows.Add(new Row { owner_ = this, index_ = Rows.Count });
        }

        Cell Put(int col, int row)
        {
            Grow(col, row);
            return cells_[new Point(col, row)] = new Cell();
        }

        public void Add(int col, string text, string style)
        {
            Add(col, Rows.Count, text, style);
        }

        public void Add(int col, int row, string text, string style)
        {
            var cell = Put(col, row);
            cell.Text = text;
            cell.Style = style;
        }

        public void AddRowSpace(float height)
        {
            Grow(-1, Rows.Count);
            Rows[Rows.Count - 1].Height = height;
        }

        public Table AddTable(int col, int cols, int rows)
        {
            return AddTable(col, Rows.Count, cols, rows);
        }

        public Table AddTable(int col, int row, int cols, int rows)
        {
            return Put(col, row).Table = new Table(cols, rows);
        }

        // A nested one-row table with a cell for each (text, style) pair of items.
        public Table AddObjectRow(int col, int row, object[] items, Graphics g, bool fit = false)
        {
            var t = AddTable(col, row, items.Length / 2, 1);
            for (int i = 0; i < items.Length / 2; i++)
                t.Add(i, 0, items[2 * i].ToString(), items[2 * i + 1].ToString());
            if (fit)
                t.AdjustAllColumns(0, g);
            return t;
        }

        public Cell GetCell(int col, int row)
        {
            Cell cell;
            cells_.TryGetValue(new Point(col, row), out cell);
            return cell;
        }

        public void AdjustAllColumns(int row, Graphics g)
        {
            foreach (var c in Columns)
                c.AdjustWidthByCell(row, g);
        }

        public void AdjustWidth()
        {
            Width = Columns.Sum(c => c.Width);
        }

        public void Print(Graphics g)
        {
            Draw(g, Location.X, Location.Y, Width > 0 ? Width : Columns.Sum(c => c.Width));
        }

        static Dictionary<string, string> Parse(string style)
        {
            var d = new Dictionary<string, string>();
            foreach (var p in style.Split(';').Select(s => s.Split(':')).Where(p => p.Length == 2))
                d[p[0].Trim()] = p[1].Trim();
            return d;
        }

        static Font FontOf(Dictionary<string, string> d)
        {
            string v;
            var fs = !d.TryGetValue("fontStyle", out v) ? FontStyle.Regular : v == "bold" ? FontStyle.Bold : v == "italic" ? FontStyle.Italic : FontStyle.Regular;
            return new Font(d.TryGetValue("fontFamily", out v) ? v : "Arial", d.TryGetValue("fontSize", out v) ? float.Parse(v, CultureInfo.InvariantCulture) : 10, fs);
        }

        internal static SizeF Measure(Graphics g, string text, string style, float width)
        {
            using (var font = FontOf(Parse(style)))
            {
                var s = g.MeasureString(text, font, new SizeF(width > 0 ? width * unit_ : 100000, 100000));
                // A unit more than measured, so that drawing in exactly that width does not wrap.
                return new SizeF((s.Width + 1) / unit_, s.Height / unit_);
            }
        }

        internal float NeededWidth(Cell cell, Graphics g)
        {
            if (cell == null || cell.Style == "-")
                return 0;
            return cell.Table != null ? Math.Max(cell.Table.Width, cell.Table.Columns.Sum(c => c.Width)) : Measure(g, cell.Text, cell.Style, 0).Width + 2 * margin;
        }

        internal float CellHeight(Cell cell, float width, Graphics g)
        {
            if (cell.Table != null)
                return cell.Table.Heights(cell.Table.Widths(cell.Table.Width > 0 ? cell.Table.Width : width), g).Sum();
            return cell.Style == "-" ? 0 : Measure(g, cell.Text, cell.Style, width - 2 * margin).Height + 2 * margin;
        }

        // Columns never widened share what is left of the width.
        internal float[] Widths(float width)
        {
            int free = Columns.Count(c => c.Width <= 0);
            float share = free == 0 ? 0 : Math.Max(0, width - Columns.Where(c => c.Width > 0).Sum(c => c.Width)) / free;
            return Columns.Select(c => c.Width > 0 ? c.Width : share).ToArray();
        }

        float[] Heights(float[] widths, Graphics g)
        {
            var h = Rows.Select(r => r.Height).ToArray();
            foreach (var kv in cells_)
                h[kv.Key.Y] = Math.Max(h[kv.Key.Y], CellHeight(kv.Value, SpanWidth(widths, kv.Key.X, kv.Value.ColSpan), g));
            return h;
        }

        internal static float SpanWidth(float[] widths, int col, int span)
        {
            return widths.Skip(col).Take(span).Sum();
        }

        static void Line(Graphics g, float width, float x1, float y1, float x2, float y2)
        {
            using (var pen = new Pen(Color.Black, width * unit_))
                g.DrawLine(pen, x1 * unit_, y1 * unit_, x2 * unit_, y2 * unit_);
        }

        static void Frame(Graphics g, float width, RectangleF r)
        {
            Line(g, width, r.Left, r.Top, r.Right, r.Top);
            Line(g, width, r.Left, r.Bottom, r.Right, r.Bottom);
            Line(g, width, r.Left, r.Top, r.Left, r.Bottom);
            Line(g, width, r.Right, r.Top, r.Right, r.Bottom);
        }

        void Draw(Graphics g, float x, float y, float width)
        {
            var w = Widths(width);
            var h = Heights(w, g);
            float top = y;
            for (int r = 0; r < Rows.Count; r++)
            {
                float left = x;
                for (int c = 0; c < Columns.Count; )
                {
                    var cell = GetCell(c, r);
                    var rect = new RectangleF(left, top, SpanWidth(w, c, cell == null ? 1 : cell.ColSpan), h[r]);
                    if (innerBorderWidth > 0 && c > 0)
                        Line(g, innerBorderWidth, rect.Left, rect.Top, rect.Left, rect.Bottom);
                    if (innerBorderWidth > 0 && r > 0)
                        Line(g, innerBorderWidth, rect.Left, rect.Top, rect.Right, rect.Top);
                    if (cell != null)
                        DrawCell(g, cell, rect);
                    left = rect.Right;
                    c += cell == null ? 1 : Math.Max(1, cell.ColSpan);
                }
                top += h[r];
            }
            if (outerBorderWidth > 0)
                Frame(g, outerBorderWidth, new RectangleF(x, y, w.Sum(), top - y));
        }

        void DrawCell(Graphics g, Cell cell, RectangleF rect)
        {
            if (cell.Table != null)
                cell.Table.Draw(g, rect.X, rect.Y, cell.Table.Width > 0 ? cell.Table.Width : rect.Width);
            else if (cell.Style != "-")
            {
                var d = Parse(cell.Style);
                string align;
                d.TryGetValue("align", out align);
                var format = new StringFormat { FormatFlags = StringFormatFlags.NoClip, LineAlignment = StringAlignment.Center,
                    Alignment = align == "center" ? StringAlignment.Center : align == "right" ? StringAlignment.Far : StringAlignment.Near };
                using (var font = FontOf(d))
                    g.DrawString(cell.Text, font, Brushes.Black, new RectangleF((rect.X + margin) * unit_, (rect.Y + margin) * unit_,
                        (rect.Width - 2 * margin) * unit_, (rect.Height - 2 * margin) * unit_), format);
            }
            if (cell.outerBorderWidth > 0)
                Frame(g, cell.outerBorderWidth, rect);
            if (cell.bottomBorderWidth > 0)
                Line(g, cell.bottomBorderWidth, rect.Left, rect.Bottom, rect.Right, rect.Bottom);
        }
    }
}
