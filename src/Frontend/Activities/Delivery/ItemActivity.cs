/*
 * The buttons only send a new count to LpBackend.ApplyItemCountToCart. The count shown on screen
 * is read from the cart through MenuCard.OrderCount each time the controls update, not kept in
 * this screen.
 */
using System;
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using BackendLibrary;
using BackendLibrary.Backend.ModelFolder;
using BackendLibrary.Utils.i18n;

namespace Frontend.Activities.Delivery
{
	/// <summary>
	/// One menu item, given by the intent's id. It shows the add-to-cart control until the item is
	/// in the cart, then the add/remove control.
	/// </summary>
	[Activity]
	public class ItemActivity : BaseDelivery
	{
		private MenuCard _item;

		protected override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);
			SetContentView(Resource.Layout.delivery_item);
			// The id must belong to an item in the synced menu, because every line below reads
			// _item.
			_item = LpBackend.Instance.GetMenuItem(Intent.GetIntExtra(IdExtra, 0));
			FindViewById<TextView>(Resource.Id.syvetor_module_card_title).Text = _item.Name;
			FindViewById<TextView>(Resource.Id.syvetor_module_card_description).Text = _item.Description;
			var price = FindViewById<TextView>(Resource.Id.syvetor_module_card_price);
			price.Text = _item.GetPriceTextToShow(out _);
			// Invisible keeps the price's space in the layout, unlike Gone.
			price.Visibility = _item.PriceVisible ? ViewStates.Visible : ViewStates.Invisible;
			var addButton = FindViewById<Button>(Resource.Id.delivery_item_add_button);
			addButton.Text = I18N.ADD_TO_CART;
			// The add button always sets the count to 1, which creates the cart line.
			addButton.Click += (sender, args) => LpBackend.Instance.ApplyItemCountToCart(_item.Id, 1);
			// Each click reads the live cart count. At count 1 this passes 0, and the line is
			// removed.
			FindViewById(Resource.Id.delivery_order_item_minus_btn).Click += (sender, args) => LpBackend.Instance.ApplyItemCountToCart(_item.Id, _item.OrderCount - 1);
			// The count is capped at 99, so pressing plus at 99 sets 99 again.
			FindViewById(Resource.Id.delivery_order_item_plus_btn).Click += (sender, args) => LpBackend.Instance.ApplyItemCountToCart(_item.Id, Math.Min(_item.OrderCount + 1, 99));
			InitCartBar();
			Refresh(true);
		}

		public override void Refresh(bool reloadData)
		{
			// Without the delivery feature the screen is browse-only, so the add button is removed
			// from the layout.
			if (!LpBackend.Instance.IsFeatureActive("delivery"))
			{
				FindViewById(Resource.Id.delivery_item_add_button).Visibility = ViewStates.Gone;
			}
			else if (_item.OrderCount > 0)
			{
				ShowDeliveryAddRemoveControl();
			}
			else
			{
				ShowDeliveryAddToCartControl();
			}
		}

		/// <summary>
		/// Because these methods are declared with new, they run for calls made on an ItemActivity
		/// reference, as Refresh makes. A call through a BaseDelivery reference runs the base
		/// class's method instead.
		/// </summary>
		public new void ShowDeliveryAddToCartControl()
		{
			FindViewById(Resource.Id.delivery_item_add_button).Visibility = ViewStates.Visible;
			FindViewById(Resource.Id.delivery_order_item_count_buttons_layout).Visibility = ViewStates.Gone;
		}

		public new void ShowDeliveryAddRemoveControl()
		{
			FindViewById(Resource.Id.delivery_item_add_button).Visibility = ViewStates.Gone;
			FindViewById(Resource.Id.delivery_order_item_count_buttons_layout).Visibility = ViewStates.Visible;
			// The label shows the cart line's current count, for example "2".
			FindViewById<TextView>(Resource.Id.delivery_order_item_count_label).Text = _item.OrderCount.ToString();
		}
	}
}
