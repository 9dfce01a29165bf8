/*
 * Acts as the backend's entry point and as the single facade the screens call. Start must run
 * first: it installs the frontend, creates a fresh Engine, loads the saved profile and cart cache,
 * and starts a sync without waiting for it. The delivery flow runs from menu to category to item
 * to cart. Card lists are built from Menu, the item screen changes the cart through
 * ApplyItemCountToCart, and the cart's order button hands the current order to PaymentModule
 * before checkout opens. Feature checks read the profile's Features list. BackendSettings reads
 * the server address and storage folder from environment variables and falls back to local
 * defaults.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BackendLibrary.Backend.Blackbox;
using BackendLibrary.Backend.EngineFolder;
using BackendLibrary.Backend.ModelFolder;
using BackendLibrary.Backend.ViewFolder;
using BackendLibrary.FormProxy;
using BackendLibrary.UserInterface;
using BackendLibrary.Utils.i18n;
using TorriDor.Modules.DigitalOrdering;
using TorriDor.Utils.UserInterface;

namespace BackendLibrary
{
    public class LpBackend
    {
        /// <summary>
        /// Start replaces this instance; the initial one has no Frontend.
        /// </summary>
        public static LpBackend Instance { get; private set; } = new LpBackend();

        /// <summary>
        /// Shared static value with no synchronization.
        /// </summary>
        public static int PresentIdThatWeWantToGetInDigitalOrder;

        public IFrontend Frontend { get; set; }
        public Menu Menu { get; internal set; }
        public Analytics Analytics { get; } = new Analytics();
        public DOEngine DOEngine => Engine.Instance.DOEngine;

        public static void Start(IFrontend frontend)
        {
            // Frontend is set before the sync starts, because SyncTask ends by calling
            // Frontend.UpdateMainScreen.
            Instance = new LpBackend { Frontend = frontend };
            Engine.Instance = new Engine();
            // Loading the saved profile means features and points are known before the server
            // answers.
            Engine.Instance.LoadModel();
            DOCache.Load();
            Engine.ScheduleSyncImmediately();
        }

        public bool IsFeatureActive(string feature)
        {
            // Returns false when Features is null (nothing loaded or synced yet) and also when the
            // name is absent. The match is case-sensitive.
            return Engine.Instance.Model.Features?.Contains(feature) == true;
        }

        /// <summary>
        /// With no current order this shows "0.00".
        /// </summary>
        public string DeliveryCartPanelText => DOEngine.CurrentOrder?.GetFormattedSummary(out _) ?? PaymentModule.FormatAmount(decimal.Zero);

        public void ShowDeliveryCartIfNeeded()
        {
            // With a null order the test is null > 0, which is false, so the bar is hidden.
            if (DOEngine.CurrentOrder?.CartCount > 0)
                Frontend.ShowCartBar();
            else
                Frontend.HideCartBar();
        }

        public List<IMainScreenElement> GetMenuCategoriesCards()
        {
            // Before the first sync this returns an empty list, not null.
            var cards = new List<IMainScreenElement>();
            if (Menu == null)
                return cards;

            cards.Add(Menu);
            foreach (var category in Menu.Categories)
            {
                // Categories are shared objects, and whichever list shows them sets their
                // ElementType. Here they become cards, while GetMenuItemsCards turns one into a
                // header.
                category.ElementType = MainScreenElementType.SimpleCard;
                cards.Add(category);
            }
            return cards;
        }

        public List<IMainScreenElement> GetMenuItemsCards(int categoryId)
        {
            // First throws InvalidOperationException when no category has the id, and it needs a
            // synced Menu.
            var category = Menu.Categories.First(arg => arg.Id == categoryId);
            category.ElementType = MainScreenElementType.SectionHeader;
            var cards = new List<IMainScreenElement> { category };
            cards.AddRange(category.Items);
            // The go-to-cart button is added as the last card, and only when delivery is on.
            if (IsFeatureActive("delivery"))
                cards.Add(new ButtonTextElement(I18N.GO_TO_CART, (sender, args) => OnClickedGoToCartScreen()));
            return cards;
        }

        public MenuCard GetMenuItem(int id)
        {
            // Returns null when no item has the id.
            return Menu.Categories.SelectMany(arg => arg.Items).FirstOrDefault(arg => arg.Id == id);
        }

        /// <summary>
        /// Sets the count of the menu item's cart line: adds the line when it is missing and removes
        /// it at 0.
        /// </summary>
        public void ApplyItemCountToCart(int menuItemId, int count)
        {
            // Needs a current order. The first cart line with this id whose position is a
            // DOMenuPosition is the one that gets changed.
            var order = DOEngine.CurrentOrder;
            var position = order.Entities.FirstOrDefault(arg => arg.Id == menuItemId && arg.Position is DOMenuPosition);
            // A count of 0 or less removes the line; for example, the item screen's minus button
            // at count 1 passes 0.
            if (count <= 0)
            {
                if (position != null)
                    order.RemoveCartEntity(position);
            }
            else
            {
                if (position == null)
                    {
                    var item = GetMenuItem(menuItemId);
                    // The new line copies the item's id, name, price and tax as they are now.
                    // Later menu syncs therefore do not change it.
                    order.AddCartEntity(new DOCartPosition(new DOMenuPosition { Id = item.Id, Name = item.Name, Price = item.Price, Tax = item.Tax }, count));
                }
                else
                {
                    position.Count = count;
                    // Stores the change time as milliseconds since the Unix epoch, taken from
                    // DateTime.Now.
                    order.LastChangeTimestamp = LpDateTime.DateTimeTotalMillis(LpDateTime.Now);
                }
                // The cart cache is saved after an add or a count change.
                DOCache.SaveMenu();
            }

            // The cart bar and the item controls are updated on every call, even when nothing
            // changed.
            ShowDeliveryCartIfNeeded();
            if (count > 0)
                Frontend.ShowDeliveryAddRemoveControl();
            else
                Frontend.ShowDeliveryAddToCartControl();
        }

        public void OnClickedCategoryOnDeliveryMenuScreen(int categoryId)
        {
            Frontend.ShowScreen(ApplicationScreenType.DeliveryCategoryScreen, categoryId);
        }

        public void OnClickedMenuItemOnDeliveryCategoryScreen(int menuItemId)
        {
            Frontend.ShowScreen(ApplicationScreenType.DeliveryItemScreen, menuItemId);
        }

        public void OnClickedGoToCartScreen()
        {
            Frontend.ShowScreen(ApplicationScreenType.DeliveryCartScreen, null);
        }

        public void OnClickedOrderButtonOnDeliveryCartScreen()
        {
            var order = DOEngine.CurrentOrder;
            // The ordering time is reset and the checkout rows are built before the order becomes
            // the payment object and the checkout screen opens.
            order.ResetAsapTime();
            order.InitCheckoutStructure();
            PaymentModule.Instance.ObjectForPayment = order;
            Frontend.ShowScreen(ApplicationScreenType.DigitalOrderCart, null);
        }
    }

    public static class LpBackendUtils
    {
        public static bool CheckAllFormAnswersCorrect(List<IFormProxy> proxies, out IFormProxy firstIncorrectAnswer)
        {
            // A field fails only when it is required and its answer is null, empty or whitespace.
            // The first failing field in list order is returned so the screen can focus it.
            firstIncorrectAnswer = proxies.FirstOrDefault(arg => arg.GetField().Required && string.IsNullOrWhiteSpace(arg.GetAnswer()));
            return firstIncorrectAnswer == null;
        }
    }

    public static class BackendSettings
    {
        /// <summary>
        /// The environment variable wins; otherwise the address is a local server on port 5080.
        /// </summary>
        public static string ServerAddress { get; set; } = Environment.GetEnvironmentVariable("ORDERING_SERVER") ?? "http://127.0.0.1:5080";

        /// <summary>
        /// Defaults to a subfolder of the user's local application data folder.
        /// </summary>
        public static string StorageFolder { get; set; } = Environment.GetEnvironmentVariable("ORDERING_STORAGE")
            ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "torridor");
    }
}
