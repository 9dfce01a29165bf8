/*
 * Runs the delivery cart bar shared by the delivery screens. InitCartBar finds the bar. When the
 * "delivery" feature is active, it labels the bar, sets an icon glyph, hooks the bar's click to
 * the backend and leaves the bar disabled. ShowCartBar and HideCartBar first refresh the price
 * text through UpdateCartBar, then enable or disable the bar and its three labels. Each resume
 * asks the backend whether to show the cart.
 */
using System.Timers;
using Android.App;
using Android.Graphics;
using Android.Widget;
using BackendLibrary;
using BackendLibrary.Utils.i18n;
using Android.Support.V4.App;
using Android.Views;
using Frontend.Helpers;

namespace Frontend.Activities.Delivery
{
	public abstract class BaseDelivery : BaseActivity
	{
		/// <summary>
		/// Null until InitCartBar runs. Show, Update and Hide check for null, so calling them
		/// earlier changes nothing.
		/// </summary>
		private ViewGroup _cartBar;

		public void InitCartBar()
		{
			_cartBar = FindViewById<ViewGroup>(Resource.Id.delivery_cart_bar);
			// When the feature is off the bar is hidden but _cartBar is still set, so later Show
			// or Hide calls still change its enabled state.
			if (!LpBackend.Instance.IsFeatureActive("delivery"))
			{
				_cartBar.Visibility = ViewStates.Gone;
				return;
			}
			_cartBar.Visibility = ViewStates.Visible;
			Typeface materialIcons = FontsLoader.LoadTypeface(this, "icon_fonts.ttf");
			FindViewById<TextView>(Resource.Id.delivery_cart_bar_checkout_label).Text = I18N.CHECKOUT.ToUpper();
			FindViewById<TextView>(Resource.Id.delivery_cart_bar_from_excp_icon).SetTypeface(materialIcons, TypefaceStyle.Normal);
			// The glyph comes from the icon font loaded above: "8" when the menu icon type is
			// Instruments, "P" for any other type.
			FindViewById<TextView>(Resource.Id.delivery_cart_bar_from_excp_icon).Text = (LpBackend.Instance.Menu.Icon == BackendLibrary.Backend.ModelFolder.Menu.IconType.Instruments) ? "8" : "P";
			// On the cart screen a tap places the order; on every other delivery screen it opens
			// the cart.
			if (this is CartActivity)
			{
				_cartBar.Click += (sender, args) =>
				{
					LpBackend.Instance.OnClickedOrderButtonOnDeliveryCartScreen();
				};
			}
			else
			{
				_cartBar.Click += (sender, args) =>
				{
					LpBackend.Instance.OnClickedGoToCartScreen();
				};
			}
			// The bar starts disabled and unclickable until ShowCartBar enables it.
			FindViewById<TextView>(Resource.Id.delivery_cart_bar_price).Enabled = false;
			FindViewById<TextView>(Resource.Id.delivery_cart_bar_from_excp_icon).Enabled = false;
			FindViewById<TextView>(Resource.Id.delivery_cart_bar_checkout_label).Enabled = false;
			_cartBar.Clickable = false;
		}

		public void ShowCartBar()
		{
			// The price text is refreshed before the bar is enabled, so it never shows a stale
			// total when it becomes tappable.
			UpdateCartBar();
			if (_cartBar != null)
			{
				_cartBar.Clickable = true;
				FindViewById<TextView>(Resource.Id.delivery_cart_bar_price).Enabled = true;
				FindViewById<TextView>(Resource.Id.delivery_cart_bar_from_excp_icon).Enabled = true;
				FindViewById<TextView>(Resource.Id.delivery_cart_bar_checkout_label).Enabled = true;
			}
		}

		public void UpdateCartBar()
		{
			if (_cartBar != null)
			{
				_cartBar.FindViewById<TextView>(Resource.Id.delivery_cart_bar_price).Text = LpBackend.Instance.DeliveryCartPanelText;
			}
		}

		public void HideCartBar()
		{
			UpdateCartBar();
			if (_cartBar != null)
			{
				_cartBar.Clickable = false;
				FindViewById<TextView>(Resource.Id.delivery_cart_bar_price).Enabled = false;
				FindViewById<TextView>(Resource.Id.delivery_cart_bar_from_excp_icon).Enabled = false;
				FindViewById<TextView>(Resource.Id.delivery_cart_bar_checkout_label).Enabled = false;
			}
		}

		protected override void OnResume()
		{
			base.OnResume();
			// The backend decides, each time the screen comes back to the foreground, whether the
			// cart bar should be shown again.
			LpBackend.Instance.ShowDeliveryCartIfNeeded();
		}

		/// <summary>
		/// Delivery code can call this on any delivery screen; it does nothing unless the screen is
		/// an ItemActivity.
		/// </summary>
		public void ShowDeliveryAddToCartControl()
		{
			if (this is ItemActivity)
			{
				(this as ItemActivity).ShowDeliveryAddToCartControl();
			}
		}

		public void ShowDeliveryAddRemoveControl()
		{
			if (this is ItemActivity)
			{
				(this as ItemActivity).ShowDeliveryAddRemoveControl();
			}
		}
	}
}
