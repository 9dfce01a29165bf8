/*
 * Defines the calls the backend makes into the UI; AppFrontend implements them against the top
 * activity. MessagesConstructor builds a popup that has only an OK button.
 */
using BackendLibrary.Backend.EngineFolder;
using TorriDor.Modules.DigitalOrdering;

namespace BackendLibrary.Backend.ViewFolder
{
    /// <summary>
    /// What the backend asks of the app's screens.
    /// </summary>
    public interface IFrontend
    {
        void ShowPopup(string text);
        void ShowLoadingIndicator(string text);
        void HideLoadingIndicator();
        void ShowMainScreen();
        void UpdateMainScreen(bool reloadData);
        void ShowDOStatusScreen(DOPaidOrder order, string message);
        void ShowScreen(ApplicationScreenType screen, object param);
        void ShowCartBar();
        void HideCartBar();
        void ShowDeliveryAddToCartControl();
        void ShowDeliveryAddRemoveControl();
    }

    public static class MessagesConstructor
    {
        /// <summary>
        /// The title goes on its own line: title "Error" with message "Try again" shows "Error\nTry
        /// again", and a null title shows the message alone.
        /// </summary>
        public static void CreateOkMessage(string message, string title = null, ApplicationScreenType screenType = ApplicationScreenType.MainScreen)
        {
            LpBackend.Instance.Frontend.ShowPopup(title == null ? message : title + "\n" + message);
        }
    }
}
