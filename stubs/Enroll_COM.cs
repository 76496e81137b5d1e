// Stand-in for the maker's Enroll_COM library: the center's name and address printed on the reports.
namespace Enroll_COM
{
    public class Company
    {
        public string Name { get; set; }
        public string Address { get; set; }
        public string City { get; set; }
        public string State { get; set; }
        public string Zip { get; set; }
    }
}
