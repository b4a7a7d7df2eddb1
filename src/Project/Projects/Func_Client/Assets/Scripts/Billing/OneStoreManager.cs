// Stand-in for ONE store billing: answers as StoreManagerBase does (unpaid).
namespace OneStore
{
	public class OneStoreManager : Billing.StoreManagerBase
	{
	}
}
