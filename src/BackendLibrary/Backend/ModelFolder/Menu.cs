using System.Collections.Generic;
using System.Linq;
using BackendLibrary.Backend.EngineFolder;
using BackendLibrary.UserInterface;
using TorriDor.Modules.DigitalOrdering;

namespace BackendLibrary.Backend.ModelFolder
{
    /// <summary>
    /// The delivery menu. As a card it is the menu screen's section header.
    /// </summary>
    public class Menu : IMainScreenElement
    {
        public enum IconType
        {
            Food,
            Instruments
        }

        public string Header { get; set; }
        public IconType Icon { get; set; }
        public List<MenuCategory> Categories { get; set; }

        public MainScreenElementType ElementType => MainScreenElementType.SectionHeader;
    }

    /// <summary>
    /// A category is a simple card on the menu screen and the section header of its own screen,
    /// so the card list that shows it sets its ElementType.
    /// </summary>
    public class MenuCategory : IMainScreenElement
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public List<MenuCard> Items { get; set; }

        public string HeaderText => Name;

        public MainScreenElementType ElementType { get; set; }
    }

    public class MenuCard : IMainScreenElement
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public decimal Price { get; set; }
        public decimal Tax { get; set; }
        public bool PriceVisible { get; set; }
        public string Image { get; set; }

        public string PreviewText => Description;

        /// <summary>
        /// Without the delivery feature items can only be browsed.
        /// </summary>
        public MainScreenElementType ElementType => !LpBackend.Instance.IsFeatureActive("delivery")
            ? MainScreenElementType.SimpleCard
            : Image != null ? MainScreenElementType.DeliveryCardImage : MainScreenElementType.DeliveryCardText;

        public int OrderCount
        {
            get
            {
                var order = LpBackend.Instance.DOEngine.CurrentOrder;
                return order == null ? 0 : order.Entities.Where(arg => arg.Id == Id && arg.Position is DOMenuPosition).Sum(arg => arg.Count);
            }
        }

        public string GetPriceTextToShow(out bool usePrevText)
        {
            usePrevText = false;
            return PaymentModule.FormatAmount(Price);
        }
    }
}
