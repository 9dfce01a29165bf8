/*
 * Every request builds its URL from the current BackendSettings.ServerAddress and goes through
 * Send. Send turns any failure, including non-success status codes and unreadable JSON, into a
 * logged default(T).
 */
using System;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Threading.Tasks;
using BackendLibrary.LogFolder;

namespace BackendLibrary.Backend.Network
{
    /// <summary>
    /// JSON requests to the ordering server at BackendSettings.ServerAddress. A failed request
    /// gives null.
    /// </summary>
    public static class ServerApi
    {
        /// <summary>
        /// Web defaults mean camelCase names and case-insensitive reading. The converter writes
        /// enums by name, so PaymentMethod.Types.Card is sent as "Card" rather than 1. Engine uses
        /// these same options for model.json.
        /// </summary>
        public static readonly JsonSerializerOptions JsonOptions = new JsonSerializerOptions(JsonSerializerDefaults.Web)
        {
            Converters = { new JsonStringEnumConverter() }
        };

        /// <summary>
        /// One client is shared by all requests.
        /// </summary>
        private static readonly HttpClient Client = new HttpClient();

        public static Task<T> Get<T>(string path)
        {
            return Send<T>(() => Client.GetAsync(Url(path)));
        }

        public static Task<T> Post<T>(string path, object body)
        {
            return Send<T>(() => Client.PostAsJsonAsync(Url(path), body, JsonOptions));
        }

        private static string Url(string path)
        {
            return BackendSettings.ServerAddress.TrimEnd('/') + "/" + path;
        }

        private static async Task<T> Send<T>(Func<Task<HttpResponseMessage>> request)
        {
            try
            {
                var response = await request();
                // A non-success status throws here and ends up in the catch, like a network error.
                response.EnsureSuccessStatusCode();
                return await response.Content.ReadFromJsonAsync<T>(JsonOptions);
            }
            catch (Exception e)
            {
                LpLogger.LOG_I("Request failed: " + e.Message);
                return default(T);
            }
        }
    }
}
