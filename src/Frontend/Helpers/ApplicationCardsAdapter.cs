/*
 * A subclass supplies the element list, which is loaded lazily and kept until Reload. Each
 * element's type also serves as the row view type, which picks the layout. Binding calls an
 * overridable hook for that type. Helpers fill the shared card layout from a menu category or a
 * menu card.
 */
using System.Collections.Generic;
using System.Linq;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using BackendLibrary.Backend.EngineFolder;
using BackendLibrary.Backend.ModelFolder;
using BackendLibrary.UserInterface;

namespace Frontend.Helpers
{
	/// <summary>
	/// Shows a screen's card list: each element gets the layout of its kind and is bound by the
	/// matching ProceedWith… method.
	/// </summary>
	public abstract class ApplicationCardsAdapter : RecyclerView.Adapter, View.IOnClickListener
	{
		/// <summary>
		/// Null until Items is first read, and again after Reload; while null, the next read calls
		/// GetAdapterItemList.
		/// </summary>
		private IList<AdapterItem> _items;

		protected ApplicationCardsAdapter(object elementsPackId = null)
		{
			ElementsPackId = elementsPackId;
		}

		public object ElementsPackId { get; }

		/// <summary>
		/// Fixed row width; CardImageHeight is half of it, 540.
		/// </summary>
		protected int SectionRowWidth => 1080;

		protected int CardImageHeight => SectionRowWidth / 2;

		private IList<AdapterItem> Items => _items ?? (_items = GetAdapterItemList());

		public override int ItemCount => Items.Count;

		protected abstract IList<AdapterItem> GetAdapterItemList();

		public abstract ApplicationScreenType GetScreenType();

		protected IList<AdapterItem> ConvertToAdapterItems(List<IMainScreenElement> elements)
		{
			return elements.Select(element => new AdapterItem(element)).ToList();
		}

		public void Reload()
		{
			_items = null;
			// The list must be cleared first: NotifyDataSetChanged makes the view read ItemCount
			// again, which rebuilds the items.
			NotifyDataSetChanged();
		}

		public override int GetItemViewType(int position)
		{
			// The element's enum value is the view type, so OnCreateViewHolder gets it back and
			// casts it to choose the layout.
			return (int) Items[position].Element.ElementType;
		}

		public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
		{
			int layout;
			switch ((MainScreenElementType) viewType)
			{
				case MainScreenElementType.SectionHeader:
					layout = Resource.Layout.card_section_header;
					break;
				case MainScreenElementType.DeliveryCardText:
					layout = Resource.Layout.card_delivery_text;
					break;
				case MainScreenElementType.ButtonText:
					layout = Resource.Layout.card_button_text;
					break;
				// SimpleCard, DeliveryCardImage and every other type get the general card layout.
				default:
					layout = Resource.Layout.card;
					break;
			}
			return new AdapterViewHolder(LayoutInflater.From(parent.Context).Inflate(layout, parent, false));
		}

		public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
		{
			var viewHolder = (AdapterViewHolder) holder;
			var element = Items[position].Element;
			// A type with no case here is left unbound.
			switch (element.ElementType)
			{
				case MainScreenElementType.SectionHeader:
					ProceedWithSectionHeaderElement(viewHolder, element);
					break;
				case MainScreenElementType.SimpleCard:
					ProceedWithSimpleCardElement(viewHolder, element);
					break;
				case MainScreenElementType.DeliveryCardImage:
					ProceedWithDeliveryCardImageElement(viewHolder, element);
					break;
				case MainScreenElementType.DeliveryCardText:
					ProceedWithDeliveryCardTextElement(viewHolder, element);
					break;
				case MainScreenElementType.ButtonText:
					ProceedWithButtonTextElement(viewHolder, element);
					break;
			}
		}

		/// <summary>
		/// All hooks are empty by default; a subclass overrides those for the types its screen
		/// shows.
		/// </summary>
		public virtual void ProceedWithSectionHeaderElement(AdapterViewHolder viewHolder, IMainScreenElement element)
		{
		}

		public virtual void ProceedWithSimpleCardElement(AdapterViewHolder viewHolder, IMainScreenElement element)
		{
		}

		public virtual void ProceedWithDeliveryCardImageElement(AdapterViewHolder viewHolder, IMainScreenElement element)
		{
		}

		public virtual void ProceedWithDeliveryCardTextElement(AdapterViewHolder viewHolder, IMainScreenElement element)
		{
		}

		public virtual void ProceedWithButtonTextElement(AdapterViewHolder viewHolder, IMainScreenElement element)
		{
		}

		public virtual void OnClick(View v)
		{
		}

		protected void PopulateCardContent(AdapterViewHolder viewHolder, IMainScreenElement element, int width, int imageHeight)
		{
			// An element that is not a MenuCard is read as a MenuCategory, which then gives the
			// name and description.
			var category = element as MenuCategory;
			var card = element as MenuCard;
			viewHolder.FindViewById<TextView>(Resource.Id.syvetor_module_card_title).Text = card == null ? category.Name : card.Name;
			viewHolder.FindViewById<TextView>(Resource.Id.syvetor_module_card_description).Text = card == null ? category.Description : card.PreviewText;
			var image = viewHolder.FindViewById(Resource.Id.syvetor_module_card_image);
			image.LayoutParameters = new ViewGroup.LayoutParams(width, imageHeight);
			// The image gets the requested size but is hidden for categories and for cards without
			// an image.
			image.Visibility = card?.Image == null ? ViewStates.Gone : ViewStates.Visible;
		}

		protected void PopulateMenuCardContent(AdapterViewHolder viewHolder, MenuCard card, int width, int imageHeight)
		{
			PopulateCardContent(viewHolder, card, width, imageHeight);
			var price = viewHolder.FindViewById<TextView>(Resource.Id.syvetor_module_card_price);
			// The out value is discarded. Invisible, unlike Gone, keeps the price's space in the
			// row.
			price.Text = card.GetPriceTextToShow(out _);
			price.Visibility = card.PriceVisible ? ViewStates.Visible : ViewStates.Invisible;
		}
	}
}
