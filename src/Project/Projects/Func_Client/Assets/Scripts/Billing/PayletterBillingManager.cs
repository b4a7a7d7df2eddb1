// Stand-in for Payletter billing: no cash is held (RemainCash 0), lists and balances answer at once, payments answer unpaid.
using System;

public class PayletterBillingManager : Billing.StoreManagerBase
{
	public int RemainCash
	{
		get { return 0; }
	}

	public void RequestRemainCash(Action onDone)
	{
		onDone();
	}

	public void RequestProductList(Action onDone, int category)
	{
		onDone();
	}
}
