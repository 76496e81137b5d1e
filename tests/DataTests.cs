/*
 * Tests against a live database. Each case writes its own provider and customers through the Db
 * helpers, clears and inserts its visit rows by plain SQL, and then checks what the loaders build.
 * Ids start at 900, so cases do not see each other's rows. The childcare, ADHC and NWA cases show
 * how CustomerService.Load keys visits by date and which rows it drops or filters. The roster,
 * milk and claim cases check the derived counts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CMN;
using Staff.New;
using Xunit;
using static Staff.New.Tests.Db;

namespace Staff.New.Tests
{
    public class DataTests
    {
        [Fact]
        public void LoadAllLoadsProvidersThenGroups()
        {
            using (var conn = Open())
            {
                // MySQL's replace into lets the test rerun when group 900 already exists.
                Exec(conn, "replace into `groups` values (900, 900, 'Toddlers')");
                var provider = AddProvider(conn, 900, "Childcare");
                Assert.Equal(Billing.Provider.ProviderType.Childcare, provider.Type);
                Assert.Equal("Sunny Day Care", provider.Company.Name);
                Assert.Contains(Group.Items, g => g.Id == 900);

                // Pointing the provider table at a missing table makes LoadAll fail. Load replaces
                // Items only on success, so the still-empty Group.Items shows groups are not
                // loaded once providers fail.
                DBItem<Provider>.DBTable = "no_such_table";
                Group.Items.Clear();
                Assert.False(Global.LoadAll(conn));
                Assert.Empty(Group.Items);
                // Called to put the provider table back for the tests that follow.
                Global.Init();
            }
        }

        [Fact]
        public void ChildcareVisitsAreKeyedByDateAndFiltered()
        {
            using (var conn = Open())
            {
                var p = AddProvider(conn, 901, "Childcare");
                AddCustomer(conn, p, 9011, "Alpha", Day(3, 1), null, 1, "F");
                AddCustomer(conn, p, 9012, "Beta", Day(3, 5), null, 2, "F");
                // Client 9019 is not one of the provider's customers, so its visit must not show
                // up.
                Exec(conn, "delete from childcare.client_visits where client between 9011 and 9019");
                Exec(conn, "insert into childcare.client_visits values (9011, '2024-03-04', 3), (9011, '2024-03-05', 3), " +
                    "(9012, '2024-03-04', 3), (9012, '2024-03-05', 3), (9019, '2024-03-04', 3)");
                var customers = Customers(conn, p);

                var visits = new Dictionary<DateTime, DBItem<CustomerService>.List_t>();
                Assert.True(CustomerService.Load(p, customers, Day(3, 1), Day(3, 31), null, visits, null, conn));
                // Only dates with kept visits become keys. On the 4th only 9011 counts, because
                // 9012's enrolment starts on the 5th.
                Assert.Equal(new[] { Day(3, 4), Day(3, 5) }, visits.Keys.OrderBy(d => d));
                Assert.Equal(new uint[] { 9011 }, visits[Day(3, 4)].Select(v => v.CustomerId));
                Assert.Equal(new uint[] { 9011, 9012 }, visits[Day(3, 5)].Select(v => v.CustomerId).OrderBy(id => id));

                visits.Clear();
                // The group filter {2} keeps only 9012, the customer enrolled in group 2.
                Assert.True(CustomerService.Load(p, customers, Day(3, 1), Day(3, 31), new uint[] { 2 }, visits, null, conn));
                Assert.Equal(new[] { Day(3, 5) }, visits.Keys);
                Assert.Equal(9012u, visits[Day(3, 5)].Single().CustomerId);
            }
        }

        [Fact]
        public void AdhcVisitsComeFromTheProvidersDatabaseThroughTheCloud()
        {
            using (var conn = Open())
            {
                var p = AddProvider(conn, 902, "ADHC");
                AddCustomer(conn, p, 9021, "Alpha", Day(1, 1), null, 1, "F");
                Exec(conn, "delete from adhc.client_visits where client = 9021");
                Exec(conn, "insert into adhc.client_visits values (9021, '2024-03-04', 'A', 1), (9021, '2024-03-05', 'A', 2), " +
                    "(9021, '2024-03-06', 'V', 1), (9021, '2024-03-07', 'B', 1)");
                var customers = Customers(conn, p);

                var visits = new Dictionary<DateTime, DBItem<CustomerService>.List_t>();
                Assert.True(CustomerService.Load(p, customers, Day(3, 1), Day(3, 31), null, visits, null, conn));
                // The 'V' row is left out even with no type filter, and the 'B' row is kept. The
                // last column sets Visited: 1 gives true, 2 gives false.
                Assert.Equal(new[] { Day(3, 4), Day(3, 5), Day(3, 7) }, visits.Keys.OrderBy(d => d));
                Assert.True(visits[Day(3, 4)].Single().Visited);
                Assert.False(visits[Day(3, 5)].Single().Visited);

                visits.Clear();
                // The type filter "A" keeps only the two 'A' rows.
                Assert.True(CustomerService.Load(p, customers, Day(3, 1), Day(3, 31), null, visits, new[] { "A" }, conn));
                Assert.Equal(new[] { Day(3, 4), Day(3, 5) }, visits.Keys.OrderBy(d => d));
            }
        }

        [Fact]
        public void NwaVisitsOfListedCustomersOnly()
        {
            using (var conn = Open())
            {
                var p = AddProvider(conn, 903, "NWA");
                AddCustomer(conn, p, 9031, "Alpha");
                Exec(conn, "delete from nwa_visits where id between 9031 and 9039");
                Exec(conn, "insert into nwa_visits values (9031, 9031, '2024-03-04', 1), (9032, 9039, '2024-03-04', 1), " +
                    "(9033, 9031, '2024-03-05', 0), (9034, 9031, '2024-04-01', 1)");
                var customers = Customers(conn, p);

                var visits = new Dictionary<DateTime, DBItem<CustomerService>.List_t>();
                Assert.True(CustomerService.Load(p, customers, Day(3, 1), Day(3, 31), null, visits, null, conn));
                // Client 9039 is not listed and the April row lies outside the range, so only the
                // 4th and 5th stay. A visited flag of 0 still gives a record, with Visited false.
                Assert.Equal(new[] { Day(3, 4), Day(3, 5) }, visits.Keys.OrderBy(d => d));
                var visit = visits[Day(3, 4)].Single();
                Assert.Equal(new object[] { 9031u, 9031u, true }, new object[] { visit.Id, visit.CustomerId, visit.Visited });
                Assert.False(visits[Day(3, 5)].Single().Visited);
                // Indexing Enrolls throws on a missing key. This therefore shows that a customer
                // added without enrolment arguments has an open-ended enrolment starting on the
                // 1st.
                Assert.Null(customers.Single().Enrolls[Day(3, 1)]);
            }
        }

        [Fact]
        public void CustomerInTwoGroupsOnADateThrows()
        {
            using (var conn = Open())
            {
                var p = AddProvider(conn, 904, "Childcare");
                // The group 1 enrolment from the 1st and the group 2 enrolment from the 4th to the
                // 8th overlap on the 4th, the one visit date, so Load throws. The double space in
                // the expected message is part of the text.
                AddCustomer(conn, p, 9041, "Alpha", Day(3, 1), null, 1, "F", Day(3, 4), Day(3, 8), 2, "F");
                Exec(conn, "delete from childcare.client_visits where client = 9041");
                Exec(conn, "insert into childcare.client_visits values (9041, '2024-03-04', 3)");

                var visits = new Dictionary<DateTime, DBItem<CustomerService>.List_t>();
                var e = Assert.Throws<Exception>(() => CustomerService.Load(p, Customers(conn, p), Day(3, 1), Day(3, 31), null, visits, null, conn));
                Assert.Equal("customer Alpha, Child included in several groups  on " + Day(3, 4).ToShortDateString(), e.Message);
            }
        }

        [Fact]
        public void MilkGroupCountsVisitedRecords()
        {
            using (var conn = Open())
            {
                var p = AddProvider(conn, 905, "ADHC");
                AddCustomer(conn, p, 9051, "Alpha", Day(1, 1), null, 1, "F");
                Exec(conn, "delete from adhc.client_visits where client = 9051");
                Exec(conn, "insert into adhc.client_visits values (9051, '2024-03-04', 'A', 1), (9051, '2024-03-05', 'A', 0), " +
                    "(9051, '2024-03-06', 'B', 1), (9051, '2024-03-07', 'B', 1)");

                var group = new MilkReport.MilkGroup { Provider = p, Ounces = new[] { 4, 4, 8 } };
                Assert.True(group.LoadCount(conn, Day(3, 1), Day(3, 31), null));
                // Three rows have a non-zero last column, of either type, so Count is 3. Galons is
                // expected as 3 visits × 16 ounces (4+4+8) / 128 = 0.375.
                Assert.Equal(3, group.Count);
                Assert.Equal(3 * 16 / 128F, group.Galons);
            }
        }

        [Fact]
        public void RosterRowsAndCounts()
        {
            using (var conn = Open())
            {
                var p = AddProvider(conn, 906, "Childcare");
                AddCustomer(conn, p, 9061, "Alpha", new DateTime(2023, 11, 1), Day(3, 10), 1, "F", Day(3, 20), null, 1, "F");
                AddCustomer(conn, p, 9062, "Beta", Day(1, 1), null, 1, "R");
                AddCustomer(conn, p, 9063, "Gamma", Day(3, 1), Day(4, 30), 1, "P");

                var roster = ChildRosterRecord.From(Customers(conn, p), new Dictionary<DateTime, DBItem<CustomerService>.List_t>(), Day(3, 1));
                var rows = roster.Records;
                // The three customers have four enrolments between them: Alpha has two, and the
                // second is shown with a blank name. The fifth, shorter row ends in three 1s, one
                // customer each of eligibility F, R and P.
                Assert.Equal(5, rows.Count);
                Assert.Equal(new[] { "Alpha, Child", "05/06/2020", " ", " ", "11/01/2023", "03/10/2024", "V", " ", " ",
                    " ", " ", " ", " ", " ", " ", "X", "X", "X", "X", "X", "X" }, rows[0]);
                Assert.Equal(new[] { " ", "03/20/2024", "" }, new[] { rows[1][0], rows[1][4], rows[1][5] });
                Assert.DoesNotContain("X", rows[1]);
                Assert.Equal(new[] { "", " ", "V" }, new[] { rows[3][5], rows[3][7], rows[3][8] });
                Assert.Equal(new[] { " ", " ", " ", " ", " ", " ", "1", "1", "1" }, rows[4]);
                Assert.Equal(new[] { 1, 1, 1 }, new[] { roster.Eligibility['F'], roster.Eligibility['R'], roster.Eligibility['P'] });
            }
        }

        [Fact]
        public void AverageRoundsUp()
        {
            // 45/4 = 11.25 rounds up to 12, 44/4 = 11 stays 11, and zero Days gives 0 instead of a
            // division error.
            Assert.Equal(12, new OriginalClaimData { Total = 45, Days = 4 }.Average);
            Assert.Equal(11, new OriginalClaimData { Total = 44, Days = 4 }.Average);
            Assert.Equal(0, new OriginalClaimData { Total = 45 }.Average);
        }
    }
}
