// Stand-in for the maker's PopUps library: the base of the printed reports and their print preview.
using System.Data;
using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Forms;

namespace PopUps
{
    public abstract class PrintReport
    {
        protected PrintDocument doc_ = new PrintDocument();
        // The page's margin bounds in inches.
        protected RectangleF page;
        protected int currentPage_ = 0;

        public PrintReport(string title)
        {
            doc_.DocumentName = title;
            doc_.DefaultPageSettings.Margins = new Margins(50, 50, 50, 50);
            doc_.BeginPrint += (s, e) => currentPage_ = 0;
            doc_.PrintPage += (s, e) =>
            {
                currentPage_++;
                var m = e.MarginBounds;
                page = new RectangleF(m.Left / 100F, m.Top / 100F, m.Width / 100F, m.Height / 100F);
                PrintPage(e);
            };
        }

        public virtual bool PreloadData(IDbConnection conn)
        {
            return true;
        }

        public abstract void PrintPage(PrintPageEventArgs e);

        // The text's size in inches in that style's font.
        protected SizeF GetSize(PrintPageEventArgs e, string text, string style)
        {
            return RepTable.Table.Measure(e.Graphics, text, style, 0);
        }

        public void Preview(IDbConnection conn)
        {
            if (!PreloadData(conn))
                return;
            using (var dialog = new PrintPreviewDialog { Document = doc_ })
                dialog.ShowDialog();
        }
    }
}
