// Stand-in for Google Play billing: answers as StoreManagerBase does (unpaid).
public class GoogleBillingManager : Billing.StoreManagerBase
{
}
