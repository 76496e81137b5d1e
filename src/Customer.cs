/*
 * Builds a provider's customers from a join of customers with their enrolment rows, which returns
 * one row per enrolment, and folds those rows back into one Customer each. LoadForProvider fills
 * Enrolls (start to end) and the private terms_ (start to group and eligibility) under the same
 * start keys. ActiveOn, InGroupsOn and EligibilityOn then find the enrolments covering a date and
 * read those maps. LoadNWAVisits reads NWA visit rows for a date range and does not use the
 * customer list.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using CMN;
using KDC.DomainModel.Common;

namespace Staff.New
{
    public class Customer : DBItem<Customer>
    {
        // Group and eligibility of each enrolment period loaded with the customer, by start date.
        Dictionary<DateTime, Tuple<uint, char>> terms_ = new Dictionary<DateTime, Tuple<uint, char>>();

        /// <summary>
        /// Enrolment periods: start date to end date, null for an open end.
        /// </summary>
        public SortedDictionary<DateTime, DTime> Enrolls = new SortedDictionary<DateTime, DTime>();

        public string FirstName
        {
            get { return getString("first_name"); }
        }
        public string LastName
        {
            get { return getString("last_name"); }
        }
        public string FullName
        {
            get { return LastName + ", " + FirstName; }
        }
        public DTime Birthday
        {
            get { return new DTime(getDate("birthday")); }
        }

        /// <summary>
        /// Both bounds are inclusive, and a null end counts as open, so an enrolment with no end
        /// covers every date from its start on.
        /// </summary>
        public bool ActiveOn(DateTime date)
        {
            return Enrolls.Any(e => DTime.HasIntersection(date, date, new DTime(e.Key), e.Value));
        }

        IEnumerable<Tuple<uint, char>> TermsOn(DateTime date)
        {
            // Enrolments without a terms_ entry are skipped. LoadForProvider always writes both
            // maps together, so this matters only for entries put into the public Enrolls
            // elsewhere.
            return Enrolls.Where(e => terms_.ContainsKey(e.Key) && DTime.HasIntersection(date, date, new DTime(e.Key), e.Value))
                .Select(e => terms_[e.Key]);
        }

        public uint[] InGroupsOn(DateTime date)
        {
            // Distinct merges two covering enrolments in the same group into one id. Two different
            // groups stay two ids, which the tests show CustomerService.Load rejects.
            return TermsOn(date).Select(t => t.Item1).Distinct().ToArray();
        }

        public char EligibilityOn(DateTime date)
        {
            // Enrolls is sorted by start, so with overlapping enrolments the earliest start
            // decides. A date with no enrolment gives ' '.
            return TermsOn(date).Select(t => t.Item2).DefaultIfEmpty(' ').First();
        }

        static IDbCommand Command(string sql, IDbConnection conn, params object[] values)
        {
            var cmd = DB.QueryCommand(sql, conn);
            for (int i = 0; i < values.Length; i++)
            {
                var p = cmd.CreateParameter();
                p.ParameterName = "@p" + i;
                p.Value = values[i];
                cmd.Parameters.Add(p);
            }
            return cmd;
        }

        /// <summary>
        /// Adds the provider's customers to list, each with its enrolment periods.
        /// </summary>
        public static bool LoadForProvider(Provider provider, List_t list, IDbConnection conn)
        {
            // The left join repeats a customer once per enrolment. A customer with no enrolment
            // comes back once, with null enrolment columns.
            var rows = new List_t();
            var cmd = Command("select c.*, e.start_date, e.end_date, e.group_id, e.eligibility from customers c " +
                "left join enrolls e on e.client = c.id where c.provider = @p0 order by c.last_name, c.first_name, c.id",
                conn, provider.Id);
            // Rows are gathered in their own list first, so on failure the caller's list is left
            // untouched.
            if (!LoadList(cmd, rows))
                return false;
            var loaded = new Dict_t();
            foreach (var row in rows)
            {
                // The first row of an id becomes the customer, and later rows of that id only add
                // their enrolment to it. The SQL order by last name, first name and id keeps the
                // list in name order.
                if (!loaded.ContainsKey(row.Id))
                {
                    loaded[row.Id] = row;
                    list.Add(row);
                }
                // The customer is kept but gets no enrolment, so ActiveOn is false for every date.
                if (row.get("start_date") == null)
                    continue;
                var start = row.getDate("start_date");
                loaded[row.Id].Enrolls[start] = row.get("end_date") == null ? null : new DTime(row.getDate("end_date"));
                // Only the first character of eligibility is kept. Two rows with the same start
                // date overwrite each other in both maps.
                loaded[row.Id].terms_[start] = Tuple.Create(row.getUInt("group_id"), row.getString("eligibility")[0]);
            }
            return true;
        }

        public static List<Visit> LoadNWAVisits(DateTime from, DateTime to, IDbConnection conn)
        {
            var visits = new List<Visit>();
            // Both bounds are cut to the date and between is inclusive, so both end days are read.
            // Rows of every client in range come back, not only one provider's.
            using (var cmd = Command("select id, client, date, visited from nwa_visits where date between @p0 and @p1", conn, from.Date, to.Date))
            using (var r = cmd.ExecuteReader())
            {
                while (r.Read())
                    visits.Add(new Visit { Id = Convert.ToInt32(r["id"]), CustomerId = Convert.ToInt32(r["client"]),
                        Date = Convert.ToDateTime(r["date"]), Visited = Convert.ToBoolean(r["visited"]) });
            }
            return visits;
        }
    }
}
