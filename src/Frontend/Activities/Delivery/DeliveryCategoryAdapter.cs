/*
 * Fills one delivery category screen with menu cards from the backend, for the category id given
 * to the constructor, and lets the user set how many of each item go into the cart. A text card
 * carries a checkbox, minus and plus buttons and a count label. Binding stores the item id and the
 * related views as tags on each control, so the shared handlers find the right views even on a
 * recycled holder. Each handler updates the label, the checkbox and the count layout, then sends
 * the new count to the backend through ApplyItemCountToCart, with zero when the item is unchecked.
 */
using System.Collections.Generic;
using BackendLibrary;
using BackendLibrary.Backend.ModelFolder;
using BackendLibrary.UserInterface;
using Frontend.Helpers;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using TorriDor.Utils.UserInterface;
using System;
using BackendLibrary.Backend.EngineFolder;

namespace Frontend.Activities.Delivery
{
	internal class DeliveryCategoryAdapter : ApplicationCardsAdapter
	{
		/// <summary>
		/// elementsPackId holds the category id. GetAdapterItemList casts it to int, so it must be
		/// a boxed int by the time the list is built.
		/// </summary>
		public DeliveryCategoryAdapter(object elementsPackId = null) : base(elementsPackId)
		{
		}

		protected override IList<AdapterItem> GetAdapterItemList()
		{
			return ConvertToAdapterItems(LpBackend.Instance.GetMenuItemsCards((int) ElementsPackId));
		}

		public override ApplicationScreenType GetScreenType()
		{
			return ApplicationScreenType.DeliveryCategoryScreen;
		}

		public override void ProceedWithSectionHeaderElement(AdapterViewHolder viewHolder, IMainScreenElement element)
		{
			var button = viewHolder.FindViewById<Button>(Resource.Id.menu_category_footer_show_all_button);
			button.Visibility = ViewStates.Gone;
			// Unlike the menu screen, the header text comes from the category element itself, not
			// from the backend menu.
			string header = (element as MenuCategory).HeaderText;
			viewHolder.FindViewById<TextView>(Resource.Id.menu_category_header_header).Text = header;
		}

		public override void ProceedWithSimpleCardElement(AdapterViewHolder viewHolder, IMainScreenElement element)
		{
			var rootView = viewHolder.FindViewById<View>(Resource.Id.syvetor_module_card_root);
			var menuCard = element as MenuCard;
			PopulateCardContent(viewHolder, menuCard, SectionRowWidth, CardImageHeight);
			rootView.SetTag(Resource.Id.tag_key, menuCard.Id);
			rootView.SetOnClickListener(this);
		}

		public override void ProceedWithDeliveryCardImageElement(AdapterViewHolder viewHolder, IMainScreenElement element)
		{
			var rootView = viewHolder.FindViewById<View>(Resource.Id.syvetor_module_card_root);
			var menuCard = element as MenuCard;
			// Image cards are filled by PopulateMenuCardContent instead of PopulateCardContent.
			// The id tag lets OnClick open the item.
			PopulateMenuCardContent(viewHolder, menuCard, SectionRowWidth, CardImageHeight);
			rootView.SetTag(Resource.Id.tag_key, menuCard.Id);
			rootView.SetOnClickListener(this);
		}

		public override void ProceedWithButtonTextElement(AdapterViewHolder viewHolder, IMainScreenElement element)
		{
			var buttonTextElement = element as ButtonTextElement;
			var text = viewHolder.FindViewById<TextView>(Resource.Id.module_button_text_button_text);
			var button = viewHolder.FindViewById(Resource.Id.module_button_text_button_root);
			text.Text = buttonTextElement.Text;
			// The action bound last is kept in the tag and removed first, so a recycled holder
			// runs only the action of the element bound now.
			button.Click -= button.GetTag(Resource.Id.tag_key) as EventHandler;
			button.SetTag(Resource.Id.tag_key, buttonTextElement.Action);
			button.Click += buttonTextElement.Action;
		}

		public override void ProceedWithDeliveryCardTextElement(AdapterViewHolder viewHolder, IMainScreenElement element)
		{
			var rootView = viewHolder.FindViewById<View>(Resource.Id.syvetor_module_card_root);
			var menuItem = element as MenuCard;
			var checkBox = viewHolder.FindViewById<AppCompatCheckBox>(Resource.Id.delivery_order_item_checkbox);
			var description = viewHolder.FindViewById<TextView>(Resource.Id.syvetor_module_card_description);
			var price = viewHolder.FindViewById<TextView>(Resource.Id.syvetor_module_card_price);
			var addedButtonsLayout = viewHolder.FindViewById<LinearLayout>(Resource.Id.delivery_order_item_count_buttons_layout);
			var minusBtn = viewHolder.FindViewById<TextView>(Resource.Id.delivery_order_item_minus_btn);
			var countLabel = viewHolder.FindViewById<TextView>(Resource.Id.delivery_order_item_count_label);
			var plusBtn = viewHolder.FindViewById<TextView>(Resource.Id.delivery_order_item_plus_btn);

			description.Text = menuItem.PreviewText;
			bool usePrevText;
			string priceText = menuItem.GetPriceTextToShow(out usePrevText);
			if (menuItem.PriceVisible)
			{
				price.Text = priceText;
				price.Visibility = ViewStates.Visible;
			}
			else
			{
				price.Visibility = ViewStates.Invisible;
			}
			// A count above zero shows the minus/plus layout and checks the box. Zero hides the
			// layout with Invisible, so the row keeps its size.
			var menuItemCount = menuItem.OrderCount;
			if (menuItemCount > 0)
			{
				addedButtonsLayout.Visibility = ViewStates.Visible;
			}
			else
			{
				addedButtonsLayout.Visibility = ViewStates.Invisible;
			}
			countLabel.Text = menuItemCount.ToString();
			checkBox.Checked = menuItemCount > 0;

			//for checkbox
			checkBox.SetTag(Resource.Id.tag_key, menuItem.Id);
			checkBox.SetTag(Resource.Id.tag_layout, addedButtonsLayout);
			checkBox.SetTag(Resource.Id.tag_label, countLabel);
			// Removing before adding leaves one subscription per handler when the holder is bound
			// again. The handlers are methods of this adapter, so the removed delegate matches the
			// one added before.
			checkBox.Click -= CheckboxOnClick;
			checkBox.Click += CheckboxOnClick;
			
			//for minusBtn
			minusBtn.SetTag(Resource.Id.tag_key, menuItem.Id);
			minusBtn.SetTag(Resource.Id.tag_label, countLabel);
			minusBtn.SetTag(Resource.Id.tag_layout, addedButtonsLayout);
			minusBtn.SetTag(Resource.Id.tag_checkbox, checkBox);
			minusBtn.Click -= MinusButtonOnClick;
			minusBtn.Click += MinusButtonOnClick;

			//for plusBtn
			plusBtn.SetTag(Resource.Id.tag_key, menuItem.Id);
			plusBtn.SetTag(Resource.Id.tag_label, countLabel);
			plusBtn.Click -= PlusButtonOnClick;
			plusBtn.Click += PlusButtonOnClick;

			// A tap on the card toggles the item the same way the checkbox does, using the views
			// stored in these tags.
			rootView.SetTag(Resource.Id.tag_key, menuItem.Id);
			rootView.SetTag(Resource.Id.tag_checkbox, checkBox);
			rootView.SetTag(Resource.Id.tag_label, countLabel);
			rootView.SetTag(Resource.Id.tag_layout, addedButtonsLayout);
			rootView.Click -= CardViewOnClick;
			rootView.Click += CardViewOnClick;
		}

		private void CardViewOnClick(object sender, EventArgs eventArgs)
		{
			// The id and views come from the tags set at binding. The backend's OrderCount, not
			// the view, decides whether there is anything to change.
			int menuItemId = (int)(sender as View).GetTag(Resource.Id.tag_key);
			var menuItem = LpBackend.Instance.GetMenuItem(menuItemId);
			var label = (sender as View).GetTag(Resource.Id.tag_label) as TextView;
			var layout = (sender as View).GetTag(Resource.Id.tag_layout) as LinearLayout;
			var checkBox = (sender as View).GetTag(Resource.Id.tag_checkbox) as AppCompatCheckBox;

			// Example: box unchecked and count 0 gives label 1, cart count 1, layout shown and box
			// checked. Box unchecked but a count already above 0 returns with no change.
			if (!checkBox.Checked)
			{
				if (menuItem.OrderCount > 0)
				{
					return;
				}
				label.Text = 1.ToString();
				LpBackend.Instance.ApplyItemCountToCart(menuItem.Id, 1);
				layout.Visibility = ViewStates.Visible;
				checkBox.Checked = true;
			}
			else
			{
				// Box checked but count 0 returns. Otherwise the layout is hidden, the cart count
				// is set to 0 and the box is unchecked.
				if (menuItem.OrderCount <= 0)
				{
					return;
				}
				layout.Visibility = ViewStates.Invisible;
				LpBackend.Instance.ApplyItemCountToCart(menuItem.Id, 0);
				checkBox.Checked = false;
			}
		}

		private void MinusButtonOnClick(object sender, EventArgs eventArgs)
		{
			int menuItemId = (int)(sender as View).GetTag(Resource.Id.tag_key);
			var menuItem = LpBackend.Instance.GetMenuItem(menuItemId);
			var label = (sender as View).GetTag(Resource.Id.tag_label) as TextView;
			var layout = (sender as View).GetTag(Resource.Id.tag_layout) as LinearLayout;
			var checkBox = (sender as View).GetTag(Resource.Id.tag_checkbox) as AppCompatCheckBox;

			// The current count is read from the label, not from the backend. Example: label 1
			// hides the layout, unchecks the box and sends 0; label 3 becomes 2 and 2 is sent; 0
			// or less changes nothing.
			if (Convert.ToInt32(label.Text) == 1)
			{
				layout.Visibility = ViewStates.Invisible;
				checkBox.Checked = false;
				LpBackend.Instance.ApplyItemCountToCart(menuItem.Id, 0);
			}
			else if (Convert.ToInt32(label.Text) > 1)
			{
				label.Text = (Convert.ToInt32(label.Text) - 1).ToString();
				LpBackend.Instance.ApplyItemCountToCart(menuItem.Id, Convert.ToInt32(label.Text));	
			}
		}

		private void PlusButtonOnClick(object sender, EventArgs eventArgs)
		{
			int menuItemId = (int)(sender as View).GetTag(Resource.Id.tag_key);
			var menuItem = LpBackend.Instance.GetMenuItem(menuItemId);
			var label = (sender as View).GetTag(Resource.Id.tag_label) as TextView;
			// Counts stop at 99: label 98 becomes 99 and is sent, while label 99 stays unchanged.
			if (Convert.ToInt32(label.Text) < 99)
			{
				label.Text = (Convert.ToInt32(label.Text) + 1).ToString();
				LpBackend.Instance.ApplyItemCountToCart(menuItem.Id, Convert.ToInt32(label.Text));
			}
		}

		private void CheckboxOnClick(object sender, EventArgs eventArgs)
		{
			int menuItemId = (int) (sender as View).GetTag(Resource.Id.tag_key);
			var menuItem = LpBackend.Instance.GetMenuItem(menuItemId);
			var menuItemOrderCount = menuItem.OrderCount;
			var layout = (sender as View).GetTag(Resource.Id.tag_layout) as LinearLayout;
			var label = (sender as View).GetTag(Resource.Id.tag_label) as TextView;

			// The checkbox has already toggled when Click fires, so Checked is the state the user
			// just chose. This handler therefore never sets Checked itself.
			if ((sender as CheckBox).Checked)
			{
				if (menuItemOrderCount > 0)
				{
					return;
				}
				// Checking an item with no count starts it at 1. If the backend already has a
				// count, the handler returns before this point.
				label.Text = 1.ToString();
				LpBackend.Instance.ApplyItemCountToCart(menuItem.Id, 1);
				layout.Visibility = ViewStates.Visible;
			}
			else
			{
				if (menuItemOrderCount <= 0)
				{
					return;
				}
				layout.Visibility = ViewStates.Invisible;
				LpBackend.Instance.ApplyItemCountToCart(menuItem.Id, 0);
			}
		}

		public override void OnClick(View v)
		{
			if (v.Id == Resource.Id.syvetor_module_card_root)
			{
				// Simple and image cards register this adapter as their click listener; the tagged
				// item id goes to the backend to open that item.
				LpBackend.Instance.OnClickedMenuItemOnDeliveryCategoryScreen(Convert.ToInt32(v.GetTag(Resource.Id.tag_key).ToString()));
			}
		}
	}
}
