/*
 * Fills the delivery menu screen with one card per menu category, taken from the backend. A tap on
 * a card is reported to the backend with that category's id. The section header shows the menu's
 * header, and its show-all button is hidden.
 */
using System;
using System.Collections.Generic;
using BackendLibrary;
using BackendLibrary.Backend.ModelFolder;
using BackendLibrary.UserInterface;
using Frontend.Helpers;
using Android.Views;
using Android.Widget;
using BackendLibrary.Backend.EngineFolder;
using Color = Android.Graphics.Color;
using TorriDor.Utils.UserInterface;

namespace Frontend.Activities.Delivery
{
	class DeliveryAdapter : ApplicationCardsAdapter
	{
		protected override IList<AdapterItem> GetAdapterItemList()
		{
			return ConvertToAdapterItems(LpBackend.Instance.GetMenuCategoriesCards());
		}

		public override ApplicationScreenType GetScreenType()
		{
			return ApplicationScreenType.DeliveryOrMenuScreen;
		}

		public override void ProceedWithSectionHeaderElement(AdapterViewHolder viewHolder, IMainScreenElement element)
		{
			var button = viewHolder.FindViewById<Button>(Resource.Id.menu_category_footer_show_all_button);
			button.Visibility = ViewStates.Gone;
			var deliveryMenu = LpBackend.Instance.Menu;
			string header = deliveryMenu.Header;
			viewHolder.FindViewById<TextView>(Resource.Id.menu_category_header_header).Text = header;
		}

		public override void ProceedWithSimpleCardElement(AdapterViewHolder viewHolder, IMainScreenElement element)
		{
			var rootView = viewHolder.FindViewById<View>(Resource.Id.syvetor_module_card_root);
			var menuCategory = element as MenuCategory;
			PopulateCardContent(viewHolder, menuCategory, SectionRowWidth, CardImageHeight);
			// The category id stored under tag_key is read back in OnClick to tell the backend
			// which category was tapped.
			rootView.SetTag(Resource.Id.tag_key, menuCategory.Id);
			rootView.SetOnClickListener(this);
		}

		public override void OnClick(View v)
		{
			if (v.Id == Resource.Id.syvetor_module_card_root)
			{
				// The tag is turned into its string form and then parsed to an int before it is
				// passed on, so the stored id must print as a whole number.
				LpBackend.Instance.OnClickedCategoryOnDeliveryMenuScreen(Convert.ToInt32(v.GetTag(Resource.Id.tag_key).ToString()));
			}
		}
	}
}
