using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json.Serialization;
using BackendLibrary;
using BackendLibrary.Backend.EngineFolder;

namespace TorriDor.Modules.DigitalOrdering
{
    public class DOProcess
    {
        public enum Types
        {
            EatIn,
            TakeOut,
            Delivery
        }

        public int Id { get; set; }
        public Types Type { get; set; }
        public List<DOOutlet> Outlets { get; set; } = new List<DOOutlet>();
        public List<DODistrict> Districts { get; set; } = new List<DODistrict>();
    }

    /// <summary>
    /// Where an order is fulfilled: an outlet, or a delivery district.
    /// </summary>
    public abstract class BaseDOZone
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public List<WorkingDay> WorkingDays { get; set; }
        public List<int> Tips { get; set; }
        public int DefaultTip { get; set; }
        public decimal Tax { get; set; }
        public decimal MinimalOrderSum { get; set; }
        public int TimePickerInterval { get; set; }
        public int DefaultExecutionTime { get; set; }
        public List<PaymentMethod.Types> PaymentTypes { get; set; }

        /// <summary>
        /// The working days of the coming week by label, first the default. Today is left out
        /// once no time slot is left before closing.
        /// </summary>
        public Dictionary<string, DateTime> GetDateControlValues(out string defaultDate)
        {
            var values = new Dictionary<string, DateTime>();
            var now = LpDateTime.PartnerNow;
            for (var i = 0; i < 7; i++)
            {
                var date = now.Date.AddDays(i);
                var day = WorkingDays.FirstOrDefault(arg => arg.Day == date.DayOfWeek);
                if (day != null && (i > 0 || now.TimeOfDay < day.To(this).Subtract(TimeSpan.FromMinutes(TimePickerInterval))))
                    values.Add(date.ToString("ddd, MMM d", CultureInfo.InvariantCulture), date);
            }

            defaultDate = values.Keys.FirstOrDefault();
            return values;
        }

        /// <summary>
        /// The earliest time of the chosen date: opening time, or now if today is already open.
        /// </summary>
        public TimeSpan GetDeliveryTimeMin(string datePickerValue)
        {
            var date = GetDateControlValues(out _)[datePickerValue];
            var from = WorkingDays.First(arg => arg.Day == date.DayOfWeek).From(this);
            var now = LpDateTime.PartnerNow;
            return date == now.Date && now.TimeOfDay > from ? now.TimeOfDay : from;
        }
    }

    public class DOOutlet : BaseDOZone
    {
        public string Address { get; set; }
    }

    public class DODistrict : BaseDOZone
    {
        public decimal MinimalOrderSumForZeroFee { get; set; }
        public decimal FeePercent { get; set; }
        public decimal FeeFix { get; set; }
    }

    public class WorkingDay
    {
        public DayOfWeek Day { get; set; }
        [JsonPropertyName("from")] public TimeSpan Opening { get; set; }
        [JsonPropertyName("to")] public TimeSpan Closing { get; set; }
        public List<PeakInterval> PeakIntervals { get; set; } = new List<PeakInterval>();

        public TimeSpan From(BaseDOZone zone)
        {
            return Opening;
        }

        public TimeSpan To(BaseDOZone zone)
        {
            return Closing;
        }
    }

    /// <summary>
    /// A busy part of the day with its own preparation time in minutes.
    /// </summary>
    public class PeakInterval
    {
        public TimeSpan From { get; set; }
        public TimeSpan To { get; set; }
        public int? ExecutionTime { get; set; }
    }
}
