/*
 * Prints a single landscape page that charts milk needs for one month. The title holds the company
 * name and month. Below it, each MilkGroup supplies a row with its visit count, serving sizes,
 * meals per day and gallons, and a total row follows when there are several groups. PreloadData
 * loads nothing, because the caller passes in groups whose Count was already filled, for example
 * by LoadCount. LoadCount counts visited service records for the group's provider, group ids and
 * shifts over a date range. Galons turns that count and the serving sizes into gallons.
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
using System.Data;

namespace Staff.New
{
    public class MilkReport : PrintReport
    {
        int month_ = 0, year_ = 0;
        Company company_ = null;
        List<MilkGroup> groups_ = new List<MilkGroup>();

        string styleTitle = "fontFamily:Arial;fontSize:12;fontStyle:bold;align:center";
        string style = "fontFamily:Arial;fontSize:10";
        string styleSmall = "fontFamily:Arial;fontSize:8;align:center";
        string styleBold = "fontFamily:Arial;fontSize:9;fontStyle:bold";
        string styleData = "fontFamily:Arial;fontSize:10;fontStyle:bold";
        string styleCheck = "fontFamily:Arial;fontSize:9;fontStyle:bold;align:right";
        Pen pen = new Pen(System.Drawing.Brushes.Black, 0.01F);

        float rowHeight = 0.2F;
        float sepWidth = 0.3F;

        public MilkReport(DateTime month, Company company, List<MilkGroup> groups)
            : base("Milk Report")
        {
            // The page is set to landscape in the constructor, before any page prints.
            doc_.DefaultPageSettings.Landscape = true;
            month_ = month.Month;
            year_ = month.Year;
            groups_ = groups;
            company_ = company;
        }

        #region print
        public override bool PreloadData(IDbConnection conn)
        {
            return true;
        }

        void PrintGroups(PrintPageEventArgs e)
        {
            RepTable.Table table = new RepTable.Table();
            table.Location = new PointF(page.Left, page.Top);
            table.Width = page.Width;
            table.margin = 0;

            Table tbl = table.AddObjectRow(0, table.Rows.Count, new Object[] {
                                                company_.Name.ToUpper(), "fontFamily:Arial;fontSize:14;fontStyle:bold",
                                                " ", "-",
                                                "MILK FORMULA chart on ", "fontFamily:Arial;fontSize:14;fontStyle:bold",
                                                DTime.Months[month_ - 1] + ", " + year_.ToString(), "fontFamily:Arial;fontSize:14;fontStyle:bold",
                                                " ", "-" }
                                                , e.Graphics);
            
            tbl.AdjustAllColumns(0, e.Graphics);

            // Five columns by three rows: the header row and a row for each of two groups; the
            // total, and any further group, adds a row.
            tbl = table.AddTable(0, 5, 3);
            tbl.Width = table.Width;

            tbl.Add(0, 0, "Age Group", "fontFamily:Arial;fontSize:14;fontStyle:bold");
            tbl.Add(1, 0, "Total Number of\nVisits", "fontFamily:Arial;fontSize:14;fontStyle:bold");
            tbl.Add(2, 0, "Age/Serving\nSizes", "fontFamily:Arial;fontSize:14;fontStyle:bold");
            tbl.Add(3, 0, "Meal Services", "fontFamily:Arial;fontSize:14;fontStyle:bold");
            tbl.Add(4, 0, "Total Gallons\nNeeded", "fontFamily:Arial;fontSize:14;fontStyle:bold");

            // Group rows start at 1 because row 0 holds the headers.
            int i = 1;
            Single total = 0;
            foreach (MilkGroup g in groups_)
            {
                tbl.Add(0, i, g.Name, "fontFamily:Arial;fontSize:14;fontStyle:bold");
                tbl.Add(1, i, g.Count.ToString() + " X", "fontFamily:Arial;fontSize:14;fontStyle:bold");
                tbl.Add(2, i, String.Join(", ", g.Ounces) + " ounces", "fontFamily:Arial;fontSize:14;fontStyle:bold");
                // Each entry in Ounces is one meal's serving, so the array length is the number of
                // meal services.
                tbl.Add(3, i, g.Ounces.Length.ToString() + "\n (Number of meals served)", "fontFamily:Arial;fontSize:14;fontStyle:bold");
                tbl.Add(4, i, Math.Round(g.Galons, 2).ToString(), "fontFamily:Arial;fontSize:14;fontStyle:bold");
                total += g.Galons;
                i++;
            }

            // The total goes in the gallons column of the row after the last group, and only when
            // there are at least two groups.
            if (groups_.Count > 1)
            {
                tbl.Add(4, i, "Total:\n" + Math.Round(total, 2).ToString(), "fontFamily:Arial;fontSize:14;fontStyle:bold");
            }

                tbl.innerBorderWidth = 0.01F;
            tbl.outerBorderWidth = 0.01F;
            // Row 0 is the header at 0.7. All group and total rows use 1.5.
            for (int m = 0; m < tbl.Rows.Count; m++)
            {
                if (m > 0)
                {
                    tbl.Rows[m].Height = 1.5F;
                }
                else
                {
                    tbl.Rows[m].Height = 0.7F;
                }
            }
            table.Print(e.Graphics);
        }

        /// <summary>
        /// Prints one page. HasMorePages is left at its default of false, so the document ends
        /// after it.
        /// </summary>
        public override void PrintPage(PrintPageEventArgs e)
        {
            PrintGroups(e);
        }
        #endregion

        public class MilkGroup
        {
            public String Name = "";
            public int Count = 0;
            /// <summary>
            /// Must be set before Galons is read, because Sum is called on it directly.
            /// </summary>
            public int[] Ounces = null;

            public uint[] Groups = new uint[] {};
            public Provider Provider = null;
            public Single Galons
            {
                // A gallon holds 128 fluid ounces, so this is visits times the ounces per visit
                // divided by 128. For example, 20 visits with servings {4, 4} give 20 * 8 / 128 =
                // 1.25.
                get { return Count * Ounces.Sum()/128F; }
            }

            /// <summary>
            /// Resets Count, loads the provider's customers and then their service records between
            /// from and to for Groups and shifts. It counts every record marked Visited across all
            /// dates. If either load fails, it returns false and Count stays 0.
            /// </summary>
            public Boolean LoadCount(IDbConnection conn, DateTime from, DateTime to, String[] shifts)
            {
                Count = 0;
                CMN.DBItem<Customer>.List_t list = new CMN.DBItem<Customer>.List_t();
                Dictionary<DateTime, CMN.DBItem<CustomerService>.List_t> visits = new Dictionary<DateTime,CMN.DBItem<CustomerService>.List_t>();

                Boolean ok = Customer.LoadForProvider(Provider, list, conn);
                ok = ok ? CustomerService.Load(Provider, list, from, to, Groups, visits, shifts, conn) : ok;
                if (ok)
                {
                    foreach (DateTime d in visits.Keys)
                    {
                        foreach (CustomerService c in visits[d])
                        {
                            if (c.Visited) Count++;
                        }
                    }
                }

                return ok;
            }
        }

    }
}
