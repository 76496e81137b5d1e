// Stand-in for the maker's Billing library: only the provider types that CustomerService switches on.
namespace Billing
{
    public static class Provider
    {
        public enum ProviderType { ADHC, Childcare, NWA }
    }
}
