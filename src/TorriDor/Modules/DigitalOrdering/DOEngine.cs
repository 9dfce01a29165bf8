/*
 * Holds the digital ordering state: the known processes, the user's server orders and the form. It
 * hands out the current order, creating one from the user's choice when none is cached or the
 * cached one is no longer available. DOCache writes that order to a JSON file in the storage
 * folder. On Load it restores the order only if it is still available.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Json;
using BackendLibrary;
using BackendLibrary.Backend.EngineFolder;
using BackendLibrary.Backend.ModelFolder.Forms;

namespace TorriDor.Modules.DigitalOrdering
{
    public class DOEngine
    {
        private DOOrder _currentOrder;

        public List<DOProcess> Processes { get; set; } = new List<DOProcess>();
        public List<DOPaidOrder> Orders { get; set; } = new List<DOPaidOrder>();
        public Form Form { get; set; }

        /// <summary>
        /// The cart: the cached order while it is available, else a new order for the user's
        /// ordering choice. Null while the choice's process is unknown.
        /// </summary>
        public DOOrder CurrentOrder
        {
            get
            {
                // A cached order is reused only while IsAvailable holds; otherwise a new one is
                // built below.
                if (_currentOrder != null && _currentOrder.IsAvailable())
                    return _currentOrder;

                var choice = Engine.Instance.Model.Choice;
                // With no choice, or a choice whose process id is not in Processes, the getter
                // returns null and the stale cached order stays in the field.
                if (choice == null || Processes.All(arg => arg.Id != choice.ProcessId))
                    return null;

                // A choice with an address gets an order for that address and district; without
                // one, the order is for the chosen outlet.
                _currentOrder = choice.Address == null
                    ? new DOOrder(choice.ProcessId, choice.OutletId)
                    : new DOOrder(choice.ProcessId, choice.Address, choice.DistrictId);
                // Each newly built order is given the engine's form.
                _currentOrder.Form = Form;
                return _currentOrder;
            }
            // Internal so that DOCache can restore a loaded order.
            internal set => _currentOrder = value;
        }

        public void DeleteAllCreatedOrders()
        {
            // Removes every order still in Created status.
            Orders.RemoveAll(arg => arg.Status == DOPaidOrder.StatusCreated);
        }
    }

    /// <summary>
    /// Keeps the current order in a file, so that the cart outlives a restart.
    /// </summary>
    public static class DOCache
    {
        private static string CacheFile => Path.Combine(BackendSettings.StorageFolder, "do_order.json");

        /// <summary>
        /// A new serializer is built on each access.
        /// </summary>
        private static DataContractJsonSerializer Serializer => new DataContractJsonSerializer(typeof(DOOrder));

        public static void SaveMenu()
        {
            Directory.CreateDirectory(BackendSettings.StorageFolder);
            // File.Create replaces any earlier cache. Reading CurrentOrder here may build a fresh
            // order from the user's choice.
            using (var stream = File.Create(CacheFile))
                Serializer.WriteObject(stream, LpBackend.Instance.DOEngine.CurrentOrder);
        }

        public static void Load()
        {
            if (!File.Exists(CacheFile))
                return;

            using (var stream = File.OpenRead(CacheFile))
            {
                var order = Serializer.ReadObject(stream) as DOOrder;
                // A result that is not a DOOrder, or an order no longer available, is ignored and
                // the current order is left as it was.
                if (order != null && order.IsAvailable())
                    LpBackend.Instance.DOEngine.CurrentOrder = order;
            }
        }
    }
}
