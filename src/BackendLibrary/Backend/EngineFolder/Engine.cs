/*
 * Holds the process-wide backend state and moves the user's profile between memory, a JSON file
 * and the server. Engine.Instance owns the Model, the DOEngine and the MessageCenter. LoadModel
 * reads model.json from the storage folder when that file exists, and ScheduleSaveModelImmediately
 * writes the current Model back right away, creating the folder first. Model.SetPointsAmount saves
 * after every change, and ScheduleSyncImmediately starts a SyncTask without waiting for it. Both
 * file steps use ServerApi.JsonOptions, so the file has the same JSON shape as the server's
 * replies.
 */
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using BackendLibrary.Backend.Network;
using BackendLibrary.Backend.TasksFolder;
using TorriDor.Modules.DigitalOrdering;

namespace BackendLibrary.Backend.EngineFolder
{
    public class Engine
    {
        /// <summary>
        /// LpBackend.Start replaces this with a fresh Engine before loading, so read Instance each
        /// time instead of holding on to an earlier one.
        /// </summary>
        public static Engine Instance { get; internal set; } = new Engine();

        public Model Model { get; internal set; } = new Model();
        public DOEngine DOEngine { get; } = new DOEngine();
        public MessageCenter MessageCenter { get; } = new MessageCenter();

        private static string ModelFile => Path.Combine(BackendSettings.StorageFolder, "model.json");

        internal void LoadModel()
        {
            // With no file the default Model stays, so Features is null until the first sync
            // arrives.
            if (File.Exists(ModelFile))
                Model = JsonSerializer.Deserialize<Model>(File.ReadAllText(ModelFile), ServerApi.JsonOptions);
        }

        public static void ScheduleSaveModelImmediately()
        {
            Directory.CreateDirectory(BackendSettings.StorageFolder);
            // Serializes Instance.Model rather than a given instance, which lets Model setters
            // call it statically.
            File.WriteAllText(ModelFile, JsonSerializer.Serialize(Instance.Model, ServerApi.JsonOptions));
        }

        /// <summary>
        /// Callers cannot await this async void method: it returns to them at the first await
        /// inside SyncTask.Execute.
        /// </summary>
        public static async void ScheduleSyncImmediately()
        {
            await new SyncTask().Execute();
        }
    }

    /// <summary>
    /// The user's profile as the server sends it.
    /// </summary>
    public class Model
    {
        public int Points { get; set; }
        public List<string> Features { get; set; }
        public int UtcOffsetMinutes { get; set; }
        public OrderingChoice Choice { get; set; }

        public int GetPointsAmount()
        {
            return Points;
        }

        public void SetPointsAmount(int points)
        {
            Points = points;
            // Every points change causes one immediate file write.
            Engine.ScheduleSaveModelImmediately();
        }
    }

    /// <summary>
    /// The process the user orders through: an outlet for pickup, or an address and district for
    /// delivery.
    /// </summary>
    public class OrderingChoice
    {
        public int ProcessId { get; set; }
        public int OutletId { get; set; }
        public string Address { get; set; }
        public int DistrictId { get; set; }
    }

    public class MessageCenter
    {
        public bool IsMessageShowing { get; set; }
    }

    public enum ApplicationScreenType
    {
        MainScreen,
        DeliveryOrMenuScreen,
        DeliveryCategoryScreen,
        DeliveryItemScreen,
        DeliveryCartScreen,
        DigitalOrderCart
    }
}
