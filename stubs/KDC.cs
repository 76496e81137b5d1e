// Stand-in for the maker's KDC library: the NWA visit record that Customer.LoadNWAVisits returns.
using System;

namespace KDC.DomainModel.Common
{
    public class Visit
    {
        public int Id { get; set; }
        public int CustomerId { get; set; }
        public bool Visited { get; set; }
        public DateTime Date { get; set; }
    }
}
