/*
 * Lists one category's items. The category id comes from the intent and is 0 when the intent has
 * none.
 */
using Android.App;
using Frontend.Helpers;

namespace Frontend.Activities.Delivery
{
	[Activity]
	public class CategoryActivity : DeliveryListActivity
	{
		protected override ApplicationCardsAdapter CreateAdapter()
		{
			return new DeliveryCategoryAdapter(Intent.GetIntExtra(IdExtra, 0));
		}
	}
}
