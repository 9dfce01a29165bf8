/*
 * Unit tests for the digital ordering order, covering cart order and totals, pickup dates and time
 * slots, ASAP times, delivery fees, tax, checkout lines, tip stepping and staleness. Each test
 * builds a zone with Zone and Day, installs it as the only process in the shared LpBackend engine
 * through Pickup or Delivery, and then drives a DOOrder against it. The constructor puts the
 * partner clock at noon, so expected times can be written as literal hours. Every test rewrites
 * singleton state, so the assembly attribute turns off parallel runs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BackendLibrary;
using BackendLibrary.Backend.EngineFolder;
using TorriDor.Modules.DigitalOrdering;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// Zones are built around the partner's clock, which the profile's UTC offset sets to noon.
    /// </summary>
    public class DOOrderTests
    {
        private readonly DateTime _now;

        public DOOrderTests()
        {
            // Each instance points storage at a new GUID-named temp folder, so data stored by one
            // test is not seen by the next.
            BackendSettings.StorageFolder = Path.Combine(Path.GetTempPath(), "torridor-tests-" + Guid.NewGuid());
            Engine.Instance.Model.Choice = null;
            // The offset is the number of minutes from the current UTC time to 12:00, rounded up.
            // At 09:20:30 UTC it is 720 - 560.5 = 159.5, which becomes 160 and puts the partner
            // clock at 12:00:30. After UTC noon the offset is negative.
            Engine.Instance.Model.UtcOffsetMinutes = (int) Math.Ceiling(12 * 60 - DateTime.UtcNow.TimeOfDay.TotalMinutes);
            _now = LpDateTime.PartnerNow;
        }

        private DayOfWeek Today(int days = 0) => _now.AddDays(days).DayOfWeek;

        /// <summary>
        /// Hours are fractional, so 12.4 becomes 12:24 and 10.5 becomes 10:30.
        /// </summary>
        private static WorkingDay Day(DayOfWeek day, double from, double to, params PeakInterval[] peaks) =>
            new WorkingDay { Day = day, Opening = TimeSpan.FromHours(from), Closing = TimeSpan.FromHours(to), PeakIntervals = peaks.ToList() };

        private static T Zone<T>(T zone, params WorkingDay[] days) where T : BaseDOZone
        {
            // Id 10 matches the last argument passed to DOOrder in Pickup and Delivery.
            zone.Id = 10;
            zone.Name = "Central";
            zone.WorkingDays = days.ToList();
            zone.Tips = new List<int> { 0, 5, 10 };
            zone.DefaultTip = 5;
            zone.Tax = 10;
            // The 30-minute interval gives the half-hour slots, and the 15 minutes are what the
            // ASAP tests add to opening times.
            zone.TimePickerInterval = 30;
            zone.DefaultExecutionTime = 15;
            return zone;
        }

        private static DOOrder Pickup(DOOutlet outlet)
        {
            // This replaces the whole process list, so only this one outlet is reachable, and
            // process Id 1 is the one the order is given.
            LpBackend.Instance.DOEngine.Processes = new List<DOProcess> { new DOProcess { Id = 1, Type = DOProcess.Types.TakeOut, Outlets = { outlet } } };
            return new DOOrder(1, 10);
        }

        private static DOOrder Delivery(DODistrict district)
        {
            LpBackend.Instance.DOEngine.Processes = new List<DOProcess> { new DOProcess { Id = 2, Type = DOProcess.Types.Delivery, Districts = { district } } };
            return new DOOrder(2, "5 Oak Road", 10);
        }

        private DOOrder OpenPickup() => Pickup(Zone(new DOOutlet(), Day(Today(), 8, 20)));

        private static DOCartPosition Item(int id, decimal price, int count = 1, decimal tax = 0) =>
            new DOCartPosition(new DOMenuPosition { Id = id, Name = "Item " + id, Price = price, Tax = tax }, count);

        private static DOCartPosition Gift(int id, decimal points, Discount discount = null) =>
            new DOCartPosition(new DOGiftPosition { Id = id, Price = points, Discount = discount }, 1);

        /// <summary>
        /// This allows about a minute either way, because _now is captured before AsapTime is read.
        /// </summary>
        private void AssertAround(DateTime expected, DateTime actual) =>
            Assert.InRange((actual - expected).TotalSeconds, -61, 61);

        [Fact]
        public void CartIsOrderedByAddTimeAndSummarised()
        {
            var order = OpenPickup();
            Assert.Equal("0.00", order.GetFormattedSummary(out var pointsSym));
            var late = Item(1, 2.5m, 3);
            // Moving the timestamp ahead makes this item newer although it is added first, so item
            // 2 is listed before it.
            late.AddTimestamp += 1000;
            order.AddCartEntity(late);
            order.AddCartEntity(Item(2, 5m));
            Assert.Equal(new[] { 2, 1 }, order.GetCartItemsList().Select(arg => arg.Id));
            // CartCount sums quantities, 3 + 1 = 4, and the summary is 3 × 2.50 + 5 = 12.50.
            Assert.Equal(4, order.CartCount);
            Assert.Equal("12.50", order.GetFormattedSummary(out pointsSym));
            Assert.False(pointsSym);

            // A gift's price counts as points, so the money stays at 12.5, 30 points are added,
            // and the points flag is set.
            order.AddCartEntity(Gift(3, 30));
            Assert.Equal(12.5m, order.GetMoneySummary());
            Assert.Equal(30, order.GetPointsSummary());
            Assert.Equal("12.50  +  30", order.GetFormattedSummary(out pointsSym));
            Assert.True(pointsSym);
        }

        [Fact]
        public void DatesSkipClosedDaysAndTodayWithoutSlots()
        {
            var order = Pickup(Zone(new DOOutlet(), Day(Today(), 8, 20), Day(Today(2), 9, 11)));
            var dates = order.GetDateControlValues(out var defaultDate);
            // Tomorrow has no WorkingDay, so it is skipped.
            Assert.Equal(new[] { _now.Date, _now.Date.AddDays(2) }, dates.Values);
            Assert.Equal(dates.Keys.First(), defaultDate);

            // Closing at 12:24 leaves no half-hour slot after the noon clock, so today drops out.
            var closing = Pickup(Zone(new DOOutlet(), Day(Today(), 8, 12.4), Day(Today(2), 9, 11)));
            Assert.Equal(new[] { _now.Date.AddDays(2) }, closing.GetDateControlValues(out _).Values);
        }

        [Fact]
        public void SlotsStartAtTheNextSlotTodayAndEndBeforeClosing()
        {
            var order = Delivery(Zone(new DODistrict(), Day(Today(), 8, 20), Day(Today(1), 9, 11)));
            var keys = order.GetDateControlValues(out _).Keys.ToList();

            var today = order.GetTimeControlValues(keys[0], out var defaultTime);
            // With the clock just past noon, the first slot starts at the next half hour.
            Assert.Equal("12:30 - 13:00", defaultTime);
            // The last slot ends at 19:30 although closing is 20:00.
            Assert.Equal("19:00 - 19:30", today.Last());
            // A 09:00 to 11:00 day likewise stops at 10:30, one interval short of closing.
            Assert.Equal(new[] { "09:00 - 09:30", "09:30 - 10:00", "10:00 - 10:30" }, order.GetTimeControlValues(keys[1], out _));

            order.SetDate(keys[1]);
            // The date comes from SetDate, so only the time of day of this argument matters, and
            // OrderTimeTo is 30 minutes later.
            Assert.True(order.SetTime(new DateTime().AddHours(9.5)));
            Assert.Equal(_now.Date.AddDays(1).AddHours(9.5), order.OrderTimeFrom);
            Assert.Equal(_now.Date.AddDays(1).AddHours(10), order.OrderTimeTo);
            Assert.EndsWith(", 09:30 - 10:00", order.GetFormattedTimeValue());
        }

        [Fact]
        public void AsapTimeFollowsOpeningHoursAndPeaks()
        {
            AssertAround(_now.AddMinutes(18), OpenPickup().AsapTime);

            var peak = new PeakInterval { From = TimeSpan.FromHours(11), To = TimeSpan.FromHours(13), ExecutionTime = 40 };
            // A peak covering noon with ExecutionTime 40 raises the roughly 18 minutes above to
            // about 43.
            AssertAround(_now.AddMinutes(43), Pickup(Zone(new DOOutlet(), Day(Today(), 8, 20, peak))).AsapTime);

            // Before opening, ASAP is the opening time plus 15 minutes, which gives 14:15.
            Assert.Equal(_now.Date.AddHours(14).AddMinutes(15), Pickup(Zone(new DOOutlet(), Day(Today(), 14, 20))).AsapTime);

            var closed = Pickup(Zone(new DOOutlet(), Day(Today(), 8, 12), Day(Today(1), 10.5, 20)));
            // Today closes at 12:00, which the clock has reached, so ASAP is tomorrow at 10:30 +
            // 15 = 10:45.
            Assert.Equal(_now.Date.AddDays(1).AddHours(10.75), closed.AsapTime);

            var dayOff = Pickup(Zone(new DOOutlet(), Day(Today(1), 9, 17)));
            Assert.Equal(_now.Date.AddDays(1).AddHours(9.25), dayOff.AsapTime);

            var twoDays = Pickup(Zone(new DOOutlet(), Day(Today(3), 9, 17), Day(Today(6), 9, 17)));
            // Of the days 3 and 6 ahead, the earlier one is used.
            Assert.Equal(_now.Date.AddDays(3).AddHours(9.25), twoDays.AsapTime);
        }

        [Fact]
        public void DeliveryFeeIsPercentPlusFixedBelowTheThreshold()
        {
            var district = Zone(new DODistrict { MinimalOrderSumForZeroFee = 50, FeePercent = 10, FeeFix = 2 }, Day(Today(), 8, 20));
            var order = Delivery(district);
            order.AddCartEntity(Item(1, 40));
            // 40 is below the 50 threshold, so the fee is 10% of 40 plus 2 = 6.
            Assert.Equal(6m, order.GetDeliveryFee());
            order.AddCartEntity(Item(2, 10));
            // The subtotal of 50 reaches the threshold, so the fee is 0.
            Assert.Equal(0m, order.GetDeliveryFee());

            var pickup = OpenPickup();
            pickup.AddCartEntity(Item(1, 40));
            Assert.Equal(0m, pickup.GetDeliveryFee());
        }

        [Fact]
        public void TaxIsRoundedPerEffectiveRate()
        {
            var order = OpenPickup();
            order.AddCartEntity(Item(1, 0.05m));
            order.AddCartEntity(Item(2, 0.05m, tax: 10));
            order.AddCartEntity(Item(3, 10m, tax: 5));
            // Items 1 and 2 both come out at 10%, item 1 through the zone Tax of 10, so their 0.10
            // gives 0.01. Item 3 adds 5% of 10 = 0.50.
            Assert.Equal(0.51m, order.GetTax());

            var discounted = OpenPickup();
            discounted.AddCartEntity(Item(1, 100));
            discounted.AddCartEntity(Gift(2, 0, new Discount { Value = 10, Taxed = true }));
            // A taxed discount lowers the base, so the tax is 10% of 90 = 9.
            Assert.Equal(9m, discounted.GetTax());
            discounted.Entities[1].Position = new DOGiftPosition { Discount = new Discount { Value = 150, Taxed = true } };
            // A discount of 150, larger than the subtotal, gives 0 rather than a negative tax.
            Assert.Equal(0m, discounted.GetTax());
        }

        [Fact]
        public void CheckoutStructureListsLinesInOrder()
        {
            var district = Zone(new DODistrict { MinimalOrderSumForZeroFee = 500, FeePercent = 10, FeeFix = 2 }, Day(Today(), 8, 20));
            var order = Delivery(district);
            order.AddCartEntity(Item(1, 100));
            order.AddCartEntity(Gift(2, 0, new Discount { Value = 20 }));
            order.InitCheckoutStructure();
            // The fee (10% of 100 + 2) and the tax are both taken on 100, not on the 80 left after
            // the untaxed discount. The tip is 5% of 100, so the total is 100 - 20 + 12 + 10 + 5 =
            // 107.
            Assert.Equal(new[] { "Subtotal 100", "Discount -20", "Delivery fee 12", "Tax 10", "Tip 5", "Total 107" },
                order.CheckoutStructure.Select(arg => arg.Title + " " + arg.Value.ToString("0.##")));
            Assert.Equal(order.GetTotal(5), order.GetPaymentAmount());

            var outlet = Zone(new DOOutlet(), Day(Today(), 8, 20));
            outlet.Tips = new List<int>();
            var noTips = Pickup(outlet);
            noTips.AddCartEntity(Item(1, 10));
            noTips.InitCheckoutStructure();
            Assert.Equal(new[] { CheckoutField.CheckoutFieldTypes.Subtotal, CheckoutField.CheckoutFieldTypes.Tax, CheckoutField.CheckoutFieldTypes.Total },
                noTips.CheckoutStructure.Select(arg => arg.Type));
            Assert.Equal(0, noTips.SelectedTipPercent);
            // Building the order without tips also set the outlet's own DefaultTip from 5 to 0.
            Assert.Equal(0, outlet.DefaultTip);
        }

        [Fact]
        public void TipStepsThroughTipsAndStopsAtBothEnds()
        {
            var order = OpenPickup();
            order.AddCartEntity(Item(1, 100, tax: 1));
            order.InitCheckoutStructure();
            var text = "5%";
            order.TipPercentDecreaseClick(ref text);
            // The second decrease stays at 0%, the lowest entry in Tips.
            order.TipPercentDecreaseClick(ref text);
            Assert.Equal("0%", text);
            Assert.Equal(0, order.SelectedTipPercent);
            order.TipPercentIncreaseClick(ref text);
            order.TipPercentIncreaseClick(ref text);
            // The steps go 0, 5, 10, and the third increase stays at 10%.
            order.TipPercentIncreaseClick(ref text);
            Assert.Equal("10%", text);
            Assert.Equal(10m, order.CheckoutStructure.Single(arg => arg.Type == CheckoutField.CheckoutFieldTypes.Tip).Value);
            // 111 = 100 + 1% item tax + 10% tip.
            Assert.Equal(111m, order.CheckoutStructure.Last().Value);
        }

        [Fact]
        public void OrderIsStaleTwoHoursAfterTheLastChange()
        {
            var order = OpenPickup();
            Assert.True(order.IsAvailable());
            // The timestamp is in milliseconds, so moving it back two hours and one second makes
            // the order unavailable.
            order.LastChangeTimestamp -= 7200 * 1000 + 1000;
            Assert.False(order.IsAvailable());
        }
    }
}
