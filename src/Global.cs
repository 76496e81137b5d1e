/*
 * Sets the database table name for provider records and loads providers and then groups, reporting
 * success.
 */
using System;
using System.Data;
using CMN;

namespace Staff.New
{
    public class Global
    {
        public static void Init()
        {
            CMN.DBItem<Provider>.DBTable = "providers";
        }

        public static Boolean LoadAll(IDbConnection conn)
        {
            Boolean ok = Provider.Load(conn);
            // Groups are loaded only if providers loaded. Any failure returns false.
            ok = ok ? Group.Load(conn) : ok;

            return ok;
        }
    }
}
