/*
 * Handles sync and form submission with the server. SyncTask.Execute fetches everything in one
 * sync request and installs it in Engine, LpBackend and DOEngine. It then saves the profile to
 * disk and refreshes the top screen. When the request fails it returns false and changes nothing.
 * SubmitFormTask posts each field's id and entered answer and returns the server's reply, which is
 * null on failure.
 */
using System.Linq;
using System.Threading.Tasks;
using BackendLibrary.Backend.EngineFolder;
using BackendLibrary.Backend.ModelFolder.Forms;
using BackendLibrary.Backend.Network;
using BackendLibrary.Backend.Network.Responses;
using TorriDor.Modules.DigitalOrdering;

namespace BackendLibrary.Backend.TasksFolder
{
    /// <summary>
    /// Takes the profile, menu, processes, form and orders from the server. A cart whose order
    /// has been paid is emptied.
    /// </summary>
    public class SyncTask
    {
        public async Task<bool> Execute()
        {
            var response = await ServerApi.Get<SyncResponse>("sync");
            if (response == null)
                return false;

            var engine = Engine.Instance;
            // The profile replaces the whole Model and is saved before anything else is set.
            engine.Model = response.Profile;
            Engine.ScheduleSaveModelImmediately();
            LpBackend.Instance.Menu = response.Menu;
            engine.DOEngine.Processes = response.Processes;
            engine.DOEngine.Form = response.Form;
            engine.DOEngine.Orders = response.Orders;

            var order = engine.DOEngine.CurrentOrder;
            // An order counts as paid once the server lists it with a non-empty PosId. For
            // example, a cart with OrderId 42 is cleared when Orders holds order 42 with PosId
            // "A7".
            if (order != null && response.Orders.Any(arg => arg.OrderId == order.OrderId && !string.IsNullOrEmpty(arg.PosId)))
            {
                order.SetEmpty();
                // Zeroing OrderId separates the emptied cart from the paid order before the cache
                // is saved.
                order.OrderId = 0;
                DOCache.SaveMenu();
            }

            // Passing true asks the top screen to reload its data so it picks up the new menu.
            LpBackend.Instance.Frontend.UpdateMainScreen(true);
            return true;
        }
    }

    public class SubmitFormTask
    {
        private readonly Form _form;

        public SubmitFormTask(Form form)
        {
            _form = form;
        }

        public Task<SubmitFormResponse> SubmitForm()
        {
            return ServerApi.Post<SubmitFormResponse>("form", new { Fields = _form.Fields.Select(arg => new { arg.Id, Answer = arg.EnteredAnswer }) });
        }
    }
}
