// Stand-in for the maker's CMN library: data items read by column name, SQL helpers and dates.
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Globalization;

namespace CMN
{
    public class DBItem<T> where T : DBItem<T>, new()
    {
        public class List_t : List<T> { }
        public class Dict_t : Dictionary<uint, T> { }

        public static string DBTable = typeof(T).Name.ToLower() + "s";
        public static List_t Items = new List_t();

        Dictionary<string, object> values_ = new Dictionary<string, object>();

        public uint Id
        {
            get { return getUInt("id"); }
            set { set("id", value); }
        }

        protected object get(string name)
        {
            object v;
            return values_.TryGetValue(name, out v) && !(v is DBNull) ? v : null;
        }
        protected void set(string name, object value) { values_[name] = value; }
        protected string getString(string name) { return Convert.ToString(get(name)); }
        protected uint getUInt(string name) { return Convert.ToUInt32(get(name)); }
        protected bool getBool(string name) { return Convert.ToBoolean(get(name)); }
        protected DateTime getDate(string name) { return Convert.ToDateTime(get(name)); }

        public static bool Load(IDbConnection conn)
        {
            var list = new List_t();
            if (!LoadList(DB.QueryCommand("select * from `" + DBTable + "`", conn), list))
                return false;
            Items = list;
            return true;
        }

        public static bool LoadList(IDbCommand cmd, List_t list)
        {
            try
            {
                using (cmd)
                using (var r = cmd.ExecuteReader())
                {
                    while (r.Read())
                    {
                        var item = new T();
                        for (int i = 0; i < r.FieldCount; i++)
                            item.set(r.GetName(i), r.GetValue(i));
                        list.Add(item);
                    }
                }
                return true;
            }
            catch (DbException)
            {
                return false;
            }
        }
    }

    public static class DB
    {
        public static IDbCommand QueryCommand(string sql, IDbConnection conn)
        {
            var cmd = conn.CreateCommand();
            cmd.CommandText = sql;
            return cmd;
        }

        public static class Format
        {
            public static string Value(DateTime d)
            {
                return "'" + d.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) + "'";
            }
        }
    }

    public class DTime
    {
        public static readonly string[] Months = CultureInfo.InvariantCulture.DateTimeFormat.MonthNames;

        public DateTime Date { get; }

        public DTime(DateTime date) { Date = date; }

        // Does the period start..end (end null = open) meet from..to?
        public static bool HasIntersection(DateTime from, DateTime to, DTime start, DTime end)
        {
            return start.Date <= to && (end == null || end.Date >= from);
        }

        public static string ToMMddyyyy(DTime d, string sep)
        {
            return d == null ? "" : d.Date.ToString("MM'" + sep + "'dd'" + sep + "'yyyy", CultureInfo.InvariantCulture);
        }

        public static string ToMMddyy(DTime d, string sep)
        {
            return d == null ? "" : d.Date.ToString("MM'" + sep + "'dd'" + sep + "'yy", CultureInfo.InvariantCulture);
        }
    }
}
