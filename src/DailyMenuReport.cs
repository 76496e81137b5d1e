/*
 * Prints a fixed-layout daily meal service form, one page per date, using the RepTable layout
 * classes. A constructor fixes the mode: a blank form with no dates, a form whose dates are every
 * date found in any participant column's counts, or a form for each day of an inclusive range.
 * PrintPage builds the entire page layout on each call. It places the form headings, then a grid
 * with a row for each of five meals. Each row holds the meal's required components, that date's
 * menu text from menu_, and one count cell per participant column followed by two total columns.
 * Footnotes follow the grid.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Printing;
using RepTable;
using CMN;
using PopUps;
using System.Linq;
using Enroll_COM;

namespace Staff.New
{
    public class DailyMenuReport : PrintReport
    {
        /// <summary>
        /// Dates keyed to themselves, so duplicates collapse and Keys stays in ascending order.
        /// PrintPage indexes Keys by page number.
        /// </summary>
        SortedList<DateTime, DateTime> dates_ = new SortedList<DateTime, DateTime>();

        Provider provider_ = null;
        /// <summary>
        /// Maps a date to menu texts indexed by meal: 0 Breakfast, 1 A.M. snack, 2 Lunch, 3 P.M.
        /// snack, 4 Supper. An array shorter than five leaves the later meals empty.
        /// </summary>
        public Dictionary<DateTime, string[]> menu_ = new Dictionary<DateTime, string[]>();
        List<Column> columns_ = new List<Column>();
        /// <summary>
        /// When true, no date is resolved and every menu and count cell prints empty.
        /// </summary>
        bool blank_ = false;

        string styleRef = "fontFamily:Arial;fontSize:8;fontStyle:bold";
        string style1 = "fontFamily:Arial;fontSize:12;fontStyle:bold";
        string style2 = "fontFamily:Times New Roman;fontSize:12;fontStyle:bold";
        string style3 = "fontFamily:Times New Roman;fontSize:12";
        string style4 = "fontFamily:Arial;fontSize:10;fontStyle:bold";
        string style5 = "fontFamily:Times New Roman;fontSize:8";
        string style6 = "fontFamily:Times New Roman;fontSize:12;fontStyle:italic";
        string style7 = "fontFamily:Times New Roman;fontSize:12";
        string center = ";align:center";

        string styleTitle = "fontFamily:Arial;fontSize:12;fontStyle:bold;align:center";
        string style = "fontFamily:Arial;fontSize:10";
        string styleSmall = "fontFamily:Arial;fontSize:8;align:center";
        string styleBold = "fontFamily:Arial;fontSize:9;fontStyle:bold";
        string styleData = "fontFamily:Arial;fontSize:10;fontStyle:bold";
        string styleCheck = "fontFamily:Arial;fontSize:9;fontStyle:bold;align:right";
        Pen pen = new Pen(System.Drawing.Brushes.Black, 0.01F);
        int currentRecord = 0;

        float rowHeight = 0.2F;
        float sepWidth = 0.3F;

        /// <summary>
        /// Indexed by DayOfWeek, whose values run from 0 for Sunday to 6 for Saturday.
        /// </summary>
        string[] dw = new string[] { "Sunday", "Monday", "Tuesday", "Wednesday", "Thursday", "Friday", "Saturday" };

        /// <summary>
        /// Blank-form constructor. dates_ stays empty, so PrintPage never cancels and never
        /// requests a second page.
        /// </summary>
        public DailyMenuReport(Provider prov, List<Column> columns)
            : base("Daily Menu Report")
        {
            blank_ = true;
            provider_ = prov;
            columns_ = columns;
        }
        public DailyMenuReport(Provider prov, Dictionary<DateTime, string[]> menu, List<Column> columns)
            : base("Daily Menu Report")
        {
            // Collects the union of dates across all columns. A date that appears in several
            // columns is added once.
            foreach (Column c in columns)
                foreach (DateTime d in c.Counts.Keys)
                {
                    if (!dates_.ContainsKey(d))
                        dates_[d] = d;
                }

            provider_ = prov;
            menu_ = menu;
            columns_ = columns;
        }

        /// <summary>
        /// Adds every day from from to to inclusive. For example, the 1st through the 3rd gives
        /// three pages. If from is after to, no dates are added and printing cancels.
        /// </summary>
        public DailyMenuReport(Provider prov, Dictionary<DateTime, string[]> menu, List<Column> columns, DateTime from, DateTime to)
            : base("Daily Menu Report")
        {
            for (DateTime d = from; d <= to; d = d.AddDays(1))
            {
                dates_[d] = d;
            }

            provider_ = prov;
            menu_ = menu;
            columns_ = columns;
        }

        #region print

        public override void PrintPage(PrintPageEventArgs e)
        {
            // Each page prints one date; page N uses the Nth date in ascending order. A blank form
            // prints with no date, menu or counts; a dated form without dates prints no pages.
            if (!blank_ && dates_.Count == 0)
            {
                e.Cancel = true;
                return;
            }
            // Pages are numbered from 1, so page 1 prints dates_.Keys[0]. The blank form leaves
            // date null, and every later use of date is guarded by blank_.
            DTime date = blank_ ? null : new DTime(dates_.Keys[currentPage_ - 1]);

            RepTable.Table table = new RepTable.Table();
            // Offsets the whole table by half the left margin and a third of the top margin.
            table.Location = new PointF(page.Left / 2, page.Top / 3);
            table.Width = page.Width;
            table.margin = 0;

            RectangleF rect = new RectangleF();

            string formTitle = "Daily Menu and Food Service Record";
            string programName = "Bright From The Start";
            string department = "Georgia Department of Early Care and Learning";
            string foodProgram = "Child and Adult Care Food Program";
            string centerName = "Center: \"" + provider_.Company.Name + "\"";
            string serviceDate = "Date of Meal Service: " + (date == null ? "" : dw[(int)date.Date.DayOfWeek]) + "    " + DTime.ToMMddyy(date, "/");
            string siteAddress = "Site Address:  " + provider_.Company.Address + " " + provider_.Company.City + ", " + provider_.Company.State + ", " + provider_.Company.Zip;
            string instructions = "Instructions:  At the service or completion of the meal or snack, enter the actual menu served along with the number of eligible, enrolled participants who were served the applicable meal or snack.  Child care programs must enter the number of meals served in each of the age groups indicated.  Transfer totals at the end of the day to the Monthly Record of Meals and Snacks Served form.  Federal rules require that a center record the number of meals or snacks served to staff that work in food service or eat with children, but staff meals cannot be included on the claim for reimbursement.";

            table.Add(0, formTitle, style1 + center);
            table.Add(0, programName, style2 + center);
            table.Add(0, department, style2 + center);
            table.Add(0, foodProgram, style2 + center);

            table.AddRowSpace(0.02F);

            // The object array alternates text and its style string.
            Table tbl1 = table.AddObjectRow(0, table.Rows.Count, new Object[] {
                centerName, style2
                , " ", "-"
                , serviceDate, style2 }, e.Graphics, true);

            table.Add(0, siteAddress, style3);

            tbl1 = table.AddObjectRow(0, table.Rows.Count, new Object[] { instructions, style4 }, e.Graphics);
            tbl1.Columns[0].Width = table.Width;
            // Lets the instruction row grow tall enough for the wrapped paragraph once the row
            // spans the full table width.
            tbl1.Rows[0].AdjustHeightByCell(0, e.Graphics);
            
            // Nine columns: component labels, components, menu, then one per participant column
            // plus the two total columns. This makes room for four participant columns; more grow
            // the grid.
            Table tbl = table.AddTable(0, 9, 7);
            tbl.Width = table.Width;

            // Spans the six columns from the fourth onward as a header over the count cells.
            tbl.Add(3, 0, "Actual Meals Served at\nTime of Food Service", styleSmall);
            tbl.GetCell(3, 0).ColSpan = 6;
            tbl.GetCell(3, 0).outerBorderWidth = 0.01F;

            tbl.Add(0, 1, "Meal component", styleData + center);
            tbl.GetCell(0, 1).ColSpan = 2;
            tbl.Add(2, 1, "Menu", styleData + center);

            int col = 3;
            Table t = null;

            // Each participant column takes the next grid column, starting at 3. An adult column
            // gets a nested header with the "***" marker that matches the last footnote. Other
            // columns show their Title.
            foreach (Column c in columns_)
            {
                if (c.Adult)
                {
                    t = tbl.AddTable(col, 1, 2, 2);

                    t.Add(0, 0, "***", styleRef + ";align:right");
                    t.Add(1, 0, "Adult", styleSmall);
                    t.Add(0, 1, "Partici-\npants", styleSmall);
                    t.GetCell(0, 1).ColSpan = 2;

                    t.AdjustAllColumns(0, e.Graphics);

                    // Sizes the adult header to the wider of its two lines: the hyphenated
                    // "Partici-" line, or the marker plus "Adult".
                    t.Width = Math.Max(GetSize(e, "Partici-", styleSmall).Width,
                        GetSize(e, "***", styleRef).Width + GetSize(e, "Adult", styleSmall).Width);
                    t.Rows[0].AdjustHeightByCell(1, e.Graphics);
                }                
                else
                {
                    tbl.Add(col, 1, c.Title, styleData + center);                    
                }
                col++;
            }

            // The two total columns follow directly after the last participant column.
            tbl.Add(col++, 1, "Total\nServed\nPer Meal", styleSmall);
            tbl.Add(col++, 1, "Total\nStaff\nServed\nper Meal", styleSmall);

            // Borders every header cell that exists. From the fourth column on, it widens each
            // column to fit its header text, while the first three keep their own sizing.
            for (int i = 0; i < tbl.Columns.Count; i++)
            {
                if (tbl.GetCell(i, 1) != null)
                {
                    tbl.GetCell(i, 1).outerBorderWidth = 0.01F;
                    if (i > 2)
                        tbl.Columns[i].AdjustWidthByCell(1, e.Graphics);
                }
            }

            string juice = "Juice or Fruit or\nVegetable";
            string bread = "Bread/Bread Equivalent";
            string meat = "Meat/Meat Equivalent";
            string veget = "Vegetable and/or Fruit(2\n     or more)";

            // Pairs of meal name and selection note. With j stepping by 2, m = j / 2 gives meal 0
            // to 4 and grid row m + 2, below the two header rows.
            string[] list = new string[] { "Breakfast", "(select all\ncomponents)",
                "A.M.\nSnack", "(select 2)", "Lunch", "(select all\ncomponents)",
                "P.M.\nSnack", "(select 2)", "Supper", "(select all\ncomponents)" };

            for (int j = 0; j < list.Length; j += 2)
            {
                int m = j / 2;

                t = tbl.AddTable(0, m + 2, 2, 2);

                t.Add(1, 0, list[j], styleData);
                t.Add(1, 1, list[j + 1], styleSmall);

                // A narrow first column indents the meal name and note inside the label cell.
                t.Columns[0].Width = 0.03F;
                t.Columns[1].AdjustWidthByCell(0, e.Graphics);
                t.Columns[1].AdjustWidthByCell(1, e.Graphics);
                t.AdjustWidth();
                tbl.Columns[0].AdjustWidthByCell(m + 2, e.Graphics);

                tbl.GetCell(0, m + 2).outerBorderWidth = 0.01F;


                Table t1 = tbl.AddTable(1, m + 2, 1, 1);

                // Every meal lists fluid milk with the "**" marker that refers to the second
                // footnote.
                Table t2 = t1.AddObjectRow(0, 0, new Object[] { "Milk, Fluid", styleData, "**", styleRef, " ", "-" }, e.Graphics);

                t2.AdjustAllColumns(0, e.Graphics);

                // Only the two snacks, m 1 and 3, get a separate "Juice*" line tied to the first
                // footnote.
                if (m == 1 || m == 3)
                {
                    t = t1.AddTable(0, 1, 3, 2);

                    t.Add(0, 0, "Juice", styleData);
                    t.Add(1, 0, "*", styleRef);
                    t.Add(2, 0, " or Fruit or\nVegetable", styleData);

                    t.AdjustAllColumns(0, e.Graphics);
                    t.AdjustWidth();
                }

                // Builds the component list per meal. Breakfast (m 0) gets juice and bread. The
                // snacks get bread and meat. Lunch and supper (m 2, 4) get vegetable/fruit, bread
                // and meat.
                string str = "";
                if (m == 0)
                {
                    str += juice + "\n";
                }
                if (m == 2 || m == 4)
                {
                    str += veget + "\n";
                }
                str += bread + "\n";
                if (m > 0)
                {
                    str += meat + "\n";
                }

                t1.Add(0, 2, str, styleData);
                t1.GetCell(0, 2).ColSpan = t1.Columns.Count;
                t1.AdjustAllColumns(2, e.Graphics);

                t1.AdjustWidth();

                tbl.GetCell(1, m + 2).outerBorderWidth = 0.01F;
                tbl.Columns[1].AdjustWidthByCell(m + 2, e.Graphics);

                // blank_ is checked first because date is null for a blank form. A date missing
                // from menu_, or an array too short for m, prints an empty cell.
                string menuText = blank_ ? "" : (menu_.ContainsKey(date.Date) && menu_[date.Date].Length > m) ? menu_[date.Date][m] : "";
                tbl.Add(2, m + 2, menuText, style3);
                tbl.GetCell(2, m + 2).outerBorderWidth = 0.01F;

                for (int i = 0; i < columns_.Count + 2; i++)
                {
                    // Columns past the last participant column are the two totals and print empty. A
                    // column with no entry for the date prints empty, but a present entry must
                    // have at least five counts or indexing by m throws.
                    uint n = blank_ ? 0 : (i < columns_.Count && columns_[i].Counts.ContainsKey(date.Date) ? columns_[i].Counts[date.Date][m] : 0);
                    // A zero count prints as a space, so both a zero and a missing count leave the
                    // cell visually empty but still bordered.
                    tbl.Add(3 + i, m + 2, n > 0 ? n.ToString() : " ", "fontFamily:Arial;fontSize:14;fontStyle:bold" + center);
                    tbl.GetCell(3 + i, m + 2).outerBorderWidth = 0.01F;
                    tbl.Columns[3 + i].AdjustWidthByCell(m + 2, e.Graphics);
                }
            }

            // The menu column takes whatever width is left after all other columns. For example, a
            // 7.5 width with the other columns summing to 5.0 leaves 2.5 for the menu.
            float menuWidth = tbl.Width;
            for (int i = 0; i < tbl.Columns.Count; i++)
            {
                if (i != 2)
                    menuWidth -= tbl.Columns[i].Width;
            }

            tbl.Columns[2].Width = menuWidth;

            // The footnotes are added as rows after the five meal rows, one for each marker used
            // in the grid.
            Table tbl2 = tbl.AddObjectRow(0, tbl.Rows.Count, new Object[] {
                                                "*", style5
                                                , "Juice CANN'T be served when milk is served as the", styleSmall
                                                , "only other component.", styleSmall }
                                                , e.Graphics);

            tbl2.AdjustAllColumns(0, e.Graphics);
            tbl2.GetCell(2, 0).bottomBorderWidth = 0.01F;
            tbl2.Rows[0].AdjustHeightByCell(2, e.Graphics);

            tbl2 = tbl.AddObjectRow(0, tbl.Rows.Count, new Object[] {
                                                "**", style5
                                                , "For adult programs only – Only one meal or snack each day must contain", styleSmall
                                                , "fluid", styleSmall
                                                , "milk.  All other meals may have a milk alternate.", styleSmall
                                                
                                                }
                                                , e.Graphics);
            tbl2.AdjustAllColumns(0, e.Graphics);
            tbl2.GetCell(2, 0).bottomBorderWidth = 0.01F;
            tbl2.Rows[0].AdjustHeightByCell(2, e.Graphics);

            tbl2 = tbl.AddObjectRow(0, tbl.Rows.Count, new Object[] {
                                                "***", style5
                                                , "For adult program use only.", styleSmall }
                                                , e.Graphics);
            tbl2.AdjustAllColumns(0, e.Graphics);
            tbl2.Rows[0].AdjustHeightByCell(2, e.Graphics);

            tbl.AddRowSpace(0.1F);

            table.Print(e.Graphics);

            // Requests another page while the current page number is below the number of dates.
            // With three dates, pages 1 and 2 request more and page 3 ends the job.
            if (currentPage_ < dates_.Keys.Count)
            {
                e.HasMorePages = true;

            }

        }
        #endregion

        /// <summary>
        /// One participant column. Counts maps a date to per-meal counts indexed like the menu
        /// arrays. Any date present must carry at least five entries.
        /// </summary>
        public class Column
        {
            public bool Adult = false;
            public String Title = "";
            public Dictionary<DateTime, uint[]> Counts = new Dictionary<DateTime, uint[]>();            
        }
    }
}
