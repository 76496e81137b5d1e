/*
 * Checks paged output of the daily menu and milk chart reports by printing them to an in-memory
 * preview instead of a printer. The tests then compare page counts, page shapes and PNG bytes. The
 * nested Menu and Milk subclasses hand the base report's doc_ to Pages. Db first writes the
 * provider, customer and visit rows the reports read. The assembly disables parallel test runs, so
 * tests sharing these rows run one at a time.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using Staff.New;
using Xunit;
using static Staff.New.Tests.Db;

namespace Staff.New.Tests
{
    public class PrintTests
    {
        // Prints the document through a PreviewPrintController and gives its pages.
        static PreviewPageInfo[] Pages(PrintDocument doc)
        {
            // The preview controller renders each page to an image, so GetPreviewPageInfo returns
            // one entry per printed page.
            var controller = new PreviewPrintController();
            doc.PrintController = controller;
            doc.Print();
            return controller.GetPreviewPageInfo();
        }

        /// <summary>
        /// Encodes the page image as PNG bytes so that Assert.Equal can compare two pages byte for
        /// byte.
        /// </summary>
        static byte[] Png(PreviewPageInfo page)
        {
            using (var stream = new MemoryStream())
            {
                page.Image.Save(stream, ImageFormat.Png);
                return stream.ToArray();
            }
        }

        class Menu : DailyMenuReport
        {
            public Menu(Provider p, List<Column> columns) : base(p, columns) { }
            public Menu(Provider p, Dictionary<DateTime, string[]> menu, List<Column> columns) : base(p, menu, columns) { }
            public Menu(Provider p, Dictionary<DateTime, string[]> menu, List<Column> columns, DateTime from, DateTime to)
                : base(p, menu, columns, from, to) { }
            public PreviewPageInfo[] Pages() { return PrintTests.Pages(doc_); }
        }

        class Milk : MilkReport
        {
            /// <summary>
            /// Every chart uses the same fixed date and takes the company from the provider.
            /// </summary>
            public Milk(Provider p, List<MilkGroup> groups) : base(Day(3, 1), p.Company, groups) { }
            public PreviewPageInfo[] Pages() { return PrintTests.Pages(doc_); }
        }

        /// <summary>
        /// Builds new columns on every call, so each report gets its own Counts, and only the Adult
        /// column has Adult set. Counts are filled for two different dates.
        /// </summary>
        static List<DailyMenuReport.Column> Columns()
        {
            var columns = new[] { "Infants", "1-2 yrs", "3-5 yrs", "Adult" }
                .Select(t => new DailyMenuReport.Column { Title = t, Adult = t == "Adult" }).ToList();
            columns[1].Counts[Day(3, 5)] = new uint[] { 5, 4, 5, 3, 0 };
            columns[2].Counts[Day(3, 4)] = new uint[] { 12, 11, 12, 10, 0 };
            columns[3].Counts[Day(3, 5)] = new uint[] { 2, 0, 2, 0, 0 };
            return columns;
        }

        [Fact]
        public void DailyMenuPrintsAPageADate()
        {
            using (var conn = Open())
            {
                var p = AddProvider(conn, 910, "Childcare");
                var menu = new Dictionary<DateTime, string[]>
                {
                    [Day(3, 4)] = new[] { "Oatmeal, banana", "Crackers", "Chicken, rice, peas", "Apple slices", "" },
                };

                // With no menu the report is expected to print exactly one page.
                Assert.Single(new Menu(p, Columns()).Pages());

                // The menu has an entry for one date and the columns have counts for another, and
                // the test expects one page for each. pages[0] must match a print limited to
                // Day(3, 4), and pages[1] a print limited to Day(3, 5).
                var pages = new Menu(p, menu, Columns()).Pages().Select(Png).ToArray();
                Assert.Equal(2, pages.Length);
                Assert.Equal(Png(new Menu(p, menu, Columns(), Day(3, 4), Day(3, 4)).Pages().Single()), pages[0]);
                Assert.Equal(Png(new Menu(p, menu, Columns(), Day(3, 5), Day(3, 5)).Pages().Single()), pages[1]);
                Assert.NotEqual(pages[0], pages[1]);

                // A range from day 1 to day 7 gives seven pages, including days with no menu entry
                // or counts.
                Assert.Equal(7, new Menu(p, menu, Columns(), Day(3, 1), Day(3, 7)).Pages().Length);
                // A range with from after to cancels the print instead of throwing.
                Assert.Null(Record.Exception(() => new Menu(p, menu, Columns(), Day(3, 7), Day(3, 1)).Pages()));
            }
        }

        [Fact]
        public void MilkChartPrintsOneLandscapePage()
        {
            using (var conn = Open())
            {
                var p = AddProvider(conn, 911, "ADHC");
                // Each customer gets one open enrolment in its own group, 1 or 2, matching the
                // groups chosen below.
                AddCustomer(conn, p, 9111, "Alpha", Day(1, 1), null, 1, "F");
                AddCustomer(conn, p, 9112, "Beta", Day(1, 1), null, 2, "F");
                // Deleting first lets the test rerun without inserting the same visits twice.
                Exec(conn, "delete from adhc.client_visits where client in (9111, 9112)");
                Exec(conn, "insert into adhc.client_visits values (9111, '2024-03-04', 'A', 1), (9112, '2024-03-04', 'A', 1)");
                // Group i selects enrolment group i + 1: "1-2 yrs" takes group 1 (Alpha) and "3-5
                // yrs" takes group 2 (Beta).
                var groups = new[] { "1-2 yrs", "3-5 yrs" }.Select((name, i) => new MilkReport.MilkGroup
                    { Name = name, Provider = p, Groups = new[] { (uint)i + 1 }, Ounces = new[] { 4, 6, 6 } }).ToList();
                foreach (var g in groups)
                    Assert.True(g.LoadCount(conn, Day(3, 1), Day(3, 31), null));

                // Prints once with one group and once with both. Each must fit on a single page
                // that is wider than it is tall.
                foreach (var list in new[] { groups.Take(1).ToList(), groups })
                {
                    var page = new Milk(p, list).Pages().Single();
                    Assert.True(page.Image.Width > page.Image.Height);
                }
            }
        }
    }
}
