/*
 * Command-line entry point. args[0] picks the job: "roster" or "milk", and any other word runs the
 * menu. args[1] is the provider id, and args[2] is a date or the menu's column titles. Main opens
 * the "main" connection and fills the global lists through Global.LoadAll. It then passes that
 * same open connection to the chosen job, which uses it for its queries and for the report
 * preview, all inside the using block.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using CMN;
using MySqlConnector;
using Staff.New;

namespace Staff.New.Example
{
    // Does the calling program's part: loads the providers and groups, then prints a roster with its
    // claim average, or shows the milk chart or the daily menu record in print preview.
    static class Program
    {
        /// <summary>
        /// ParseExact with the invariant culture accepts only the given layout, so a one-digit
        /// month or an added time throws FormatException instead of being read loosely.
        /// </summary>
        static DateTime Date(string text, string format)
        {
            return DateTime.ParseExact(text, format, CultureInfo.InvariantCulture);
        }

        static int Main(string[] args)
        {
            Global.Init();
            using (var conn = new MySqlConnection(ConfigurationManager.ConnectionStrings["main"].ConnectionString))
            {
                conn.Open();
                // A failed load ends the run with exit code 1 before args is read. Too few
                // arguments later throw IndexOutOfRangeException rather than giving an exit code.
                if (!Global.LoadAll(conn))
                {
                    Console.Error.WriteLine("The providers and groups could not be loaded.");
                    return 1;
                }
                // Single throws InvalidOperationException when no loaded provider, or more than
                // one, has that id. uint.Parse throws on a non-numeric or negative id.
                var provider = Provider.Items.Single(p => p.Id == uint.Parse(args[1]));
                // Any first argument other than roster or milk falls through to the menu job, a
                // misspelt one included.
                if (args[0] == "roster")
                    Roster(provider, Date(args[2], "yyyy-MM-dd"), conn);
                else if (args[0] == "milk")
                    Milk(provider, Date(args[2], "yyyy-MM"), args.Skip(3), conn);
                else
                    Menu(provider, args[2].Split(','), args.Skip(3).ToArray(), conn);
            }
            return 0;
        }

        /// <summary>
        /// The visit range runs from day through one month later less a day. The 1st of a month
        /// covers that whole month, and the 15th of a 31-day month runs through the 14th of the
        /// next.
        /// </summary>
        static void Roster(Provider provider, DateTime day, IDbConnection conn)
        {
            var customers = new Customer.List_t();
            var visits = new Dictionary<DateTime, DBItem<CustomerService>.List_t>();
            // Because of ||, visits are not queried when the customer load fails, and both
            // failures raise the same exception. The two nulls mean no group filter and no
            // visit-type filter, as the tests use them.
            if (!Customer.LoadForProvider(provider, customers, conn) ||
                !CustomerService.Load(provider, customers, day, day.AddMonths(1).AddDays(-1), null, visits, null, conn))
                throw new Exception("The customers or their visits could not be loaded.");

            var roster = ChildRosterRecord.From(customers, visits, day);
            foreach (var row in roster.Records)
                Console.WriteLine(string.Join("\t", row));

            // Days counts dates with at least one visited record, and Total counts visited records
            // over all dates. Two dates with 3 of 4 visited and 0 of 2 give Days 1 and Total 3.
            // The tests expect Average to round up (45 over 4 days gives 12) and to be 0 when Days
            // is 0.
            var claim = new OriginalClaimData
            {
                Provider = provider,
                Eligibility = roster.Eligibility,
                Days = visits.Count(d => d.Value.Any(v => v.Visited)),
                Total = visits.Values.Sum(d => d.Count(v => v.Visited)),
            };
            Console.WriteLine("Average: " + claim.Average);
        }

        // Each group is "<name>=<group ids>:<ounces>", e.g. "1-2 yrs=1:4,4,4".
        static void Milk(Provider provider, DateTime month, IEnumerable<string> specs, IDbConnection conn)
        {
            var groups = new List<MilkReport.MilkGroup>();
            foreach (var spec in specs)
            {
                // Splitting at the last '=' lets a name contain '='. A spec with no '=' makes
                // LastIndexOf return -1, and Substring throws.
                var name = spec.Substring(0, spec.LastIndexOf('='));
                // "1-2 yrs=1:4,4,4" gives parts ["1", "4,4,4"], that is group ids {1} and ounces
                // {4,4,4}. A spec without ':' makes parts[1] throw.
                var parts = spec.Substring(name.Length + 1).Split(':');
                var group = new MilkReport.MilkGroup
                {
                    Name = name,
                    Provider = provider,
                    Groups = parts[0].Split(',').Select(uint.Parse).ToArray(),
                    Ounces = parts[1].Split(',').Select(int.Parse).ToArray(),
                };
                // month comes from a yyyy-MM argument, so it is the first day and the range ends
                // on that month's last day.
                if (!group.LoadCount(conn, month, month.AddMonths(1).AddDays(-1), null))
                    throw new Exception("The visits of " + name + " could not be loaded.");
                groups.Add(group);
            }
            // Preview runs only after every group has loaded, since any failed load throws first.
            // All groups share one month and the provider's company header.
            new MilkReport(month, provider.Company, groups).Preview(conn);
        }

        // The file has a line a date: the date, the five menu texts, then each column's counts as b,am,l,pm,s.
        static void Menu(Provider provider, string[] titles, string[] args, IDbConnection conn)
        {
            // A leading '*' marks an adult column and is stripped, so "*A" gives title "A" with
            // Adult true. TrimStart removes every leading star, not just one.
            var columns = titles.Select(t => new DailyMenuReport.Column { Title = t.TrimStart('*'), Adult = t.StartsWith("*") }).ToList();
            // With no file argument, the report gets only its columns, with no menu texts or
            // counts.
            if (args.Length == 0)
            {
                new DailyMenuReport(provider, columns).Preview(conn);
                return;
            }
            var menu = new Dictionary<DateTime, string[]>();
            // Lines that are empty or only whitespace are skipped. File.ReadAllLines throws if the
            // file cannot be read.
            foreach (var line in File.ReadAllLines(args[0]).Where(l => l.Trim() != ""))
            {
                var fields = line.Split('\t');
                var date = Date(fields[0], "yyyy-MM-dd");
                // Fields 1 to 5 are the menu texts, and a line with fewer fields gives a shorter
                // array. A later line with the same date replaces the earlier texts.
                menu[date] = fields.Skip(1).Take(5).ToArray();
                // Field 6+i holds column i's counts, five numbers in the order b,am,l,pm,s. The
                // loop stops at whichever runs out first, columns or fields. An empty field leaves
                // that date without counts for the column.
                for (int i = 0; i < columns.Count && 6 + i < fields.Length; i++)
                    if (fields[6 + i] != "")
                        columns[i].Counts[date] = fields[6 + i].Split(',').Select(uint.Parse).ToArray();
            }
            // Only with both a start and an end date (yyyy-MM-dd) is the ranged constructor used.
            // A single extra date, args.Length 2, is ignored.
            var report = args.Length < 3 ? new DailyMenuReport(provider, menu, columns)
                : new DailyMenuReport(provider, menu, columns, Date(args[1], "yyyy-MM-dd"), Date(args[2], "yyyy-MM-dd"));
            report.Preview(conn);
        }
    }
}
