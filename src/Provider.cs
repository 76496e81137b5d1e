/*
 * Provider record with typed views of its columns. Type parses the type column into ProviderType
 * and throws ArgumentException on a name that is not a member. Company builds a new Company from
 * the name and address columns on every read.
 */
using System;
using CMN;
using Enroll_COM;
using static Billing.Provider;

namespace Staff.New
{
    public class Provider : DBItem<Provider>
    {
        public ProviderType Type
        {
            get { return (ProviderType)Enum.Parse(typeof(ProviderType), getString("type")); }
        }
        /// <summary>
        /// The database that holds an ADHC provider's client_visits.
        /// </summary>
        public string DB
        {
            get { return getString("db"); }
        }
        public Company Company
        {
            get
            {
                return new Company { Name = getString("name"), Address = getString("address"),
                    City = getString("city"), State = getString("state"), Zip = getString("zip") };
            }
        }
    }
}
