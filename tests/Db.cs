/*
 * Opens connections from the "main" connection string and gives tests helpers to run parameterized
 * SQL, reset a provider, add customers with enrolment periods, and load rows back through the
 * program's own loaders. A test opens a connection and calls AddProvider before AddCustomer,
 * because AddProvider removes that provider's earlier customers and enrolments. It then reads the
 * rows back through Customers.
 */
using System;
using System.Configuration;
using System.Data;
using System.Linq;
using MySqlConnector;
using Staff.New;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Staff.New.Tests
{
    // Writes each test's rows to the MariaDB that tests/run starts, and reads them back as the program does.
    static class Db
    {
        public static IDbConnection Open()
        {
            var conn = new MySqlConnection(ConfigurationManager.ConnectionStrings["main"].ConnectionString);
            conn.Open();
            return conn;
        }

        public static void Exec(IDbConnection conn, string sql, params object[] values)
        {
            using (var cmd = conn.CreateCommand())
            {
                cmd.CommandText = sql;
                for (int i = 0; i < values.Length; i++)
                {
                    var p = cmd.CreateParameter();
                    p.ParameterName = "@p" + i;
                    p.Value = values[i] ?? DBNull.Value;
                    cmd.Parameters.Add(p);
                }
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Gives a date in one fixed year, so tests pass only the month and day.
        /// </summary>
        public static DateTime Day(int month, int day)
        {
            return new DateTime(2024, month, day);
        }

        // A provider row with none of its customers left, as Global.LoadAll loads it.
        public static Provider AddProvider(IDbConnection conn, uint id, string type)
        {
            // Enrolments go first because this delete finds them through the provider's customer
            // ids, which the next statement removes.
            Exec(conn, "delete from enrolls where client in (select id from customers where provider = @p0)", id);
            Exec(conn, "delete from customers where provider = @p0", id);
            // Replace overwrites any provider row with the same key, so rerunning a test does not
            // fail on a duplicate.
            Exec(conn, "replace into providers values (@p0, @p1, 'adhc', 'Sunny Day Care', '1 Main St', 'Atlanta', 'GA', '30301')", id, type);
            Global.Init();
            Assert.True(Global.LoadAll(conn));
            // Single throws if the loaded providers hold no provider with this id, or more than
            // one.
            return Provider.Items.Single(p => p.Id == id);
        }

        // periods: start, end (null = open), group and eligibility for each enrolment period.
        public static void AddCustomer(IDbConnection conn, Provider provider, uint id, string lastName, params object[] periods)
        {
            Exec(conn, "insert into customers values (@p0, @p1, 'Child', @p2, '2020-05-06')", id, provider.Id, lastName);
            // Periods are read four values at a time, so their count must be a multiple of four or
            // periods[i + 3] throws. For example, Day(1, 1), null, 1, "F" is one open period in
            // group 1.
            for (int i = 0; i < periods.Length; i += 4)
                Exec(conn, "insert into enrolls values (@p0, @p1, @p2, @p3, @p4)", id, periods[i], periods[i + 1], periods[i + 2], periods[i + 3]);
        }

        /// <summary>
        /// Fails the test when LoadForProvider returns false, then returns the customers it filled
        /// in.
        /// </summary>
        public static Customer.List_t Customers(IDbConnection conn, Provider provider)
        {
            var list = new Customer.List_t();
            Assert.True(Customer.LoadForProvider(provider, list, conn));
            return list;
        }
    }
}
