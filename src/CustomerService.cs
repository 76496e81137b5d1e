/*
 * Loads customer visit records for a date range and files them by day into a caller-supplied
 * dictionary, picking the source by provider type. ADHC and Childcare build SQL and hand it to the
 * private Load, which reads rows, filters them against the customer list and optional group list,
 * and appends them per date. NWA visits come from Customer.LoadNWAVisits, are kept only for listed
 * customers, and are wrapped as CustomerService objects without the group check.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Billing;
using CMN;
using Provider = Billing.Provider;
using static Billing.Provider;
using KDC;
using System.Linq;
using static System.String;
using KDC.DomainModel.Common;

namespace Staff.New
{
    /// <summary>
    /// Visited, CustomerId and Date read and write the row columns visited, client and date; Shift
    /// is a plain property outside those accessors.
    /// </summary>
    public class CustomerService : DBItem<CustomerService>
    {
        public string Shift { get; set; }
        public bool Visited
        {
            get { return getBool("visited"); }
            set { set("visited", value); }
        }
        public uint CustomerId
        {
            get { return getUInt("client"); }
            set { set("client", value); }
        }
        public DateTime Date
        {
            // Drops the time of day, so a stored 14:30 value becomes midnight and all visits of
            // one day share a dictionary key.
            get { return getDate("date").Date; }
            set { set("date", value); }
        }

        private static bool Load(string query, Customer.List_t customers, uint[] groups, Dictionary<DateTime, List_t> visits, IDbConnection conn)
        {
            Customer.Dict_t customersById = new Customer.Dict_t();
            foreach (var d in customers)
                customersById[d.Id] = d;
            var vs = new List_t();
            var read = LoadList(DB.QueryCommand(query, conn), vs);
            foreach (var v in vs)
            {
                var id = v.CustomerId;
                var date = v.Date;
                // Unknown customers are always skipped; an inactive customer is skipped only when
                // the row is visited, so unvisited rows on inactive days are kept.
                if (!customersById.ContainsKey(id) || (false == customersById[id].ActiveOn(date) && v.Visited))
                    continue;
                var customerGroups = customersById[id].InGroupsOn(date);
                // Throwing here aborts the whole load, but rows already added to visits stay
                // there.
                if (customerGroups.Length > 1)
                {
                    string errMsg = "customer {0}, {1} included in several groups  on {2}";
                    errMsg = string.Format(errMsg, customersById[id].LastName, customersById[id].FirstName, date.ToShortDateString());
                    throw new Exception(errMsg);
                }

                // The group filter applies only to a non-empty groups array; a customer in no
                // group on that date is then dropped.
                if ((null != groups) && (0 < groups.Length) && (0 == customerGroups.Intersect(groups).Count()))
                    continue;

                if (!visits.ContainsKey(date))
                    visits[date] = new List_t();
                visits[date].Add(v);
            }
            // Returns the LoadList result, not whether any row was added.
            return read;
        }
        public static bool Load(Provider p,
                Customer.List_t customers,
                DateTime from, DateTime to, uint[] groups,
                Dictionary<DateTime, List_t> visits,
                string[] shifts,
                IDbConnection conn)
        {
            bool read = false;
            switch(p.Type)
            {
                case ProviderType.ADHC:
                    string q = "select client,date,shift, " +
                                "case when status = 1 then 1 else 0 end as visited from {0}.client_visits " +
                                "where shift <> 'V' and date between {1} and {2}";
                    // A null shifts array means no shift filter; each value has single quotes
                    // doubled and null becomes an empty string.
                    if (null != shifts)
                        q += " and shift in (" + Join(",", shifts.Select(s => "'" + (s ?? "").Replace("'", "''") + "'")) + ")";

                    q = Format(q, p.DB, DB.Format.Value(from), DB.Format.Value(to));
                    // ADHC reads from the schema named by p.DB over ConnectConfig.ConnectToCloud,
                    // not the passed connection.
                    read = Load(q, customers, groups, visits, ConnectConfig.ConnectToCloud);
                    break;
                // Childcare uses a fixed schema, ignores shifts and treats every row as visited.
                case ProviderType.Childcare:
                    var query = "select client,date,meals,1 as visited from childcare.client_visits " +
                                "where date between {0} and {1}";
                    query = Format(query, DB.Format.Value(from), DB.Format.Value(to));

                    read = Load(query, customers, groups, visits, conn);
                    break;
                case ProviderType.NWA:
                    var customerIds = customers.Select(x=>x.Id).ToHashSet();
                    var nwaVisits = Customer.LoadNWAVisits(from, to, conn);
                    nwaVisits = nwaVisits.Where(x => customerIds.Contains((uint)x.CustomerId)).ToList();
                    foreach (var curDate in nwaVisits.GroupBy(x => x.Date))
                    {
                        // Replaces any list already stored for that date instead of appending to
                        // it.
                        visits[curDate.Key] = new List_t();

                        foreach (var curVisit in curDate)
                        {
                            var visit = new CustomerService()
                            {
                                Id = (uint)curVisit.Id,
                                CustomerId = (uint)curVisit.CustomerId,
                                Visited = curVisit.Visited,
                                Date = curVisit.Date
                            };
                            visits[curDate.Key].Add(visit);
                        }
                    }

                    foreach (var c in customers)
                    {
                        // Sets the Enrolls entry keyed by the range start to null for every
                        // customer passed in.
                        c.Enrolls[from] = null;
                    }
                    read = true;
                    break;
            }
            // Provider types not handled above return false and leave visits unchanged.
            return read;
        }
    }
}
