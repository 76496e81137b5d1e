// Stand-in for the maker's PopUps library: the base of the printed reports and their print preview.
using System.Data;
using System.Linq;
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
            // US Letter, as Mono's settings fall back to A4 after the first document.
            doc_.DefaultPageSettings.PaperSize = doc_.PrinterSettings.PaperSizes.Cast<PaperSize>()
                .FirstOrDefault(p => p.Kind == PaperKind.Letter) ?? new PaperSize("Letter", 850, 1100);
            // Mono's preview draws every page upright, so a landscape page gets a paper turned on its side.
            doc_.QueryPageSettings += (s, e) =>
            {
                var paper = e.PageSettings.PaperSize;
                if (e.PageSettings.Landscape)
                {
                    e.PageSettings.PaperSize = new PaperSize(paper.PaperName, paper.Height, paper.Width);
                    e.PageSettings.Landscape = false;
                }
            };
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
