/*
 * Shows the current cart as one text line per entry, giving the count, the name and the line
 * total. Each Refresh rebuilds the lines from scratch, so refreshing repeatedly never duplicates
 * them.
 */
using Android.App;
using Android.OS;
using Android.Widget;
using BackendLibrary;
using BackendLibrary.Backend.EngineFolder;

namespace Frontend.Activities.Delivery
{
	[Activity]
	public class CartActivity : BaseDelivery
	{
		protected override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);
			SetContentView(Resource.Layout.delivery_cart);
			InitCartBar();
			Refresh(true);
		}

		public override void Refresh(bool reloadData)
		{
			var lines = FindViewById<LinearLayout>(Resource.Id.delivery_cart_lines);
			lines.RemoveAllViews();
			// Needs a current order when the screen opens or refreshes.
			foreach (var line in LpBackend.Instance.DOEngine.CurrentOrder.GetCartItemsList())
			{
				// For example, two soups at 4.50 appear as "2 x Soup  9.00", assuming
				// GetTotalPrice returns count times price.
				lines.AddView(new TextView(this) { Text = line.Count + " x " + line.Position.Name + "  " + PaymentModule.FormatAmount(line.GetTotalPrice()) });
			}
		}
	}
}
