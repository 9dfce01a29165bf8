using System.Linq;
using BackendLibrary.LogFolder;

namespace BackendLibrary.Backend.Blackbox
{
    /// <summary>
    /// Events go to the log: the analytics service is not part of this program.
    /// </summary>
    public class Analytics
    {
        public void CUSTOM_EVENT(string name, params AnalyticsOption[] options)
        {
            LpLogger.LOG_I("EVENT " + name + " " + string.Join(", ", options.Select(arg => arg.Key + "=" + arg.Value)));
        }
    }

    public class AnalyticsOption
    {
        public const string CardId = "card_id";

        public AnalyticsOption(string key, object value)
        {
            Key = key;
            Value = value;
        }

        public string Key { get; }
        public object Value { get; }
    }
}
