using Android.OS;
using Android.Support.V7.Widget;
using BackendLibrary;
using Frontend.Helpers;

namespace Frontend.Activities.Delivery
{
	/// <summary>
	/// A delivery screen made of a card list and the cart bar.
	/// </summary>
	public abstract class DeliveryListActivity : BaseDelivery
	{
		private RecyclerView _list;

		protected abstract ApplicationCardsAdapter CreateAdapter();

		protected override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);
			SetContentView(Resource.Layout.delivery_list);
			_list = FindViewById<RecyclerView>(Resource.Id.delivery_list);
			_list.SetLayoutManager(new LinearLayoutManager(this));
		}

		protected override void OnResume()
		{
			base.OnResume();
			Refresh(true);
		}

		/// <summary>
		/// The list and the cart bar need the menu, so they are set up once it has been synced.
		/// </summary>
		public override void Refresh(bool reloadData)
		{
			if (LpBackend.Instance.Menu == null)
			{
				return;
			}
			var adapter = _list.GetAdapter() as ApplicationCardsAdapter;
			if (adapter == null)
			{
				_list.SetAdapter(CreateAdapter());
				InitCartBar();
			}
			else if (reloadData)
			{
				adapter.Reload();
			}
			LpBackend.Instance.ShowDeliveryCartIfNeeded();
		}
	}
}
