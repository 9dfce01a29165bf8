/*
 * The launch screen, listing the menu's categories. It starts the backend after the base OnCreate
 * has set up the list. The list stays empty until the sync fills Menu; after that, the sync's
 * UpdateMainScreen refreshes this screen if it is on top.
 */
using Android.App;
using Android.OS;
using BackendLibrary;
using Frontend.Helpers;

namespace Frontend.Activities.Delivery
{
	[Activity(MainLauncher = true)]
	public class MenuActivity : DeliveryListActivity
	{
		protected override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);
			LpBackend.Start(new AppFrontend());
		}

		protected override ApplicationCardsAdapter CreateAdapter()
		{
			return new DeliveryAdapter();
		}
	}
}
