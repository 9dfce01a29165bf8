/*
 * Implements the backend's UI calls on whichever activity is last in BaseActivity's open list.
 * Popups and the loading dialog attach to that activity, and screen requests become intents that
 * may carry an int id. Cart-bar and control calls reach the top screen only when it is a delivery
 * screen and do nothing otherwise.
 */
using System;
using System.Linq;
using Android.App;
using Android.Content;
using BackendLibrary.Backend.EngineFolder;
using BackendLibrary.Backend.ViewFolder;
using BackendLibrary.Utils.i18n;
using Frontend.Activities;
using Frontend.Activities.Delivery;
using Frontend.Activities.DigitalOrdering;
using TorriDor.Modules.DigitalOrdering;

namespace Frontend
{
	public class AppFrontend : IFrontend
	{
		private AlertDialog _loading;

		private static BaseActivity Top => BaseActivity.Current;

		public void ShowPopup(string text)
		{
			new AlertDialog.Builder(Top).SetMessage(text).SetPositiveButton(I18N.OK, (sender, args) => { }).Show();
		}

		public void ShowLoadingIndicator(string text)
		{
			// Only one loading dialog exists at a time: showing a new one first dismisses the old
			// one.
			HideLoadingIndicator();
			_loading = new AlertDialog.Builder(Top).SetMessage(text).Show();
		}

		public void HideLoadingIndicator()
		{
			_loading?.Dismiss();
			_loading = null;
		}

		public void ShowMainScreen()
		{
			// Finishes every screen above the first opened one, newest first, working from a
			// copied list.
			foreach (var activity in BaseActivity.Opened.Skip(1).Reverse().ToList())
			{
				activity.Finish();
			}
		}

		public void UpdateMainScreen(bool reloadData)
		{
			Top.Refresh(reloadData);
		}

		public void ShowDOStatusScreen(DOPaidOrder order, string message)
		{
			ShowMainScreen();
			// Returns to the first screen before the status popup is shown, so the popup attaches
			// to whatever Top is at that moment.
			ShowPopup(I18N.ORDER_STATUS(order.PosId, order.Status) + "\n" + message);
		}

		public void ShowScreen(ApplicationScreenType screen, object param)
		{
			// MainScreen, DeliveryOrMenuScreen and any other unmapped value throw
			// ArgumentOutOfRangeException.
			var intent = new Intent(Top, screen switch
			{
				ApplicationScreenType.DeliveryCategoryScreen => typeof(CategoryActivity),
				ApplicationScreenType.DeliveryItemScreen => typeof(ItemActivity),
				ApplicationScreenType.DeliveryCartScreen => typeof(CartActivity),
				ApplicationScreenType.DigitalOrderCart => typeof(DigitalOrderingCheckoutActivity),
				_ => throw new ArgumentOutOfRangeException(nameof(screen))
			});
			// Only an int param becomes the id extra. A null or any other type starts the screen
			// without one, and the screen then reads the id as 0.
			if (param is int id)
			{
				intent.PutExtra(BaseActivity.IdExtra, id);
			}
			Top.StartActivity(intent);
		}

		/// <summary>
		/// The as-cast together with ?. makes these four calls do nothing when the top screen is
		/// not a BaseDelivery.
		/// </summary>
		public void ShowCartBar() => (Top as BaseDelivery)?.ShowCartBar();

		public void HideCartBar() => (Top as BaseDelivery)?.HideCartBar();

		public void ShowDeliveryAddToCartControl() => (Top as BaseDelivery)?.ShowDeliveryAddToCartControl();

		public void ShowDeliveryAddRemoveControl() => (Top as BaseDelivery)?.ShowDeliveryAddRemoveControl();
	}
}
