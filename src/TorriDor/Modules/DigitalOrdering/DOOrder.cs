/*
 * Holds a digital-ordering cart bound to one process (found by ProcessId) and one zone, either an
 * outlet or a delivery district, and works out its money and points totals, tax, delivery fee, tip
 * and discount. Process and CurrentZone are looked up again from LpBackend.Instance.DOEngine on
 * each access, so almost every calculation depends on that lookup. Pay checks points and the
 * minimum sum, calls SetDate and then SetTime, submits an attached form and hands over to
 * PaymentModule.Instance.Pay. ExecuteTasksBeforePayment runs the checkout task and
 * ExecuteTasksAfterPayment confirms the order and deducts points. InitCheckoutStructure builds the
 * checkout fields that OnTipPercentChanged later updates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using BackendLibrary.Backend.EngineFolder;
using BackendLibrary.Backend.ModelFolder.Forms;
using BackendLibrary.Backend.Network;
using BackendLibrary.Backend.Network.Responses;
using BackendLibrary.Backend.TasksFolder;
using BackendLibrary.Backend.ViewFolder;
using BackendLibrary.FormProxy;
using BackendLibrary.LogFolder;
using BackendLibrary.Utils.i18n;
using TorriDor.Modules.DigitalOrdering.Tasks;
using BackendLibrary;
using BackendLibrary.Backend.Blackbox;

namespace TorriDor.Modules.DigitalOrdering
{
    /// <summary>
    /// DataContractSerializer writes only the DataMember properties, so OrderDate, OrderTimeFrom,
    /// OrderTimeTo, Address2, _asapTime and CheckoutStructure are left out when it serializes this
    /// type.
    /// </summary>
    [DataContract]
    [Serializable]
    public class DOOrder : IObjectForPayment
    {
        /// <summary>
        /// These minutes are added to the execution time in every AsapTime comparison, and also to
        /// the open-shop result.
        /// </summary>
        private const int UserInputDelayTimeMinutes = 3;
        /// <summary>
        /// ExecuteTasksAfterPayment matches this against DOEngine.Orders to find the paid order.
        /// </summary>
        [DataMember]public int OrderId { get; set; }
        [DataMember]public long Version { get; set; }
        [DataMember]public List<DOCartPosition> Entities { get; set; }
        /// <summary>
        /// This is the key Process uses to find its DOProcess, and through it the zone.
        /// </summary>
        [DataMember]public int ProcessId { get; set; }

        /// <summary>
        /// Both constructors start this at the zone's DefaultTip. OnTipPercentChanged updates it,
        /// and GetPaymentAmount uses it.
        /// </summary>
        [DataMember] public int SelectedTipPercent { get; set; }
        /// <summary>
        /// CurrentZone reads this for non-delivery processes and SelectedRegionId for delivery
        /// ones.
        /// </summary>
        [DataMember] public int OutletId { get; set; }
        [DataMember] public int SelectedRegionId { get; set; }
        [DataMember] public string Address { get; set; }
        [DataMember] public string StatusString { get; set; }
        /// <summary>
        /// This holds milliseconds. Adding or removing an item refreshes it, and IsAvailable
        /// measures the two-hour window from it.
        /// </summary>
        [DataMember] public long LastChangeTimestamp { get; set; }

        /// <summary>
        /// Starts as Asap. A delivery SetTime switches it to Custom.
        /// </summary>
        [DataMember] public CompleteOrderTypes CompleteOrderType { get; set; }

        /// <summary>
        /// When this is non-null, SendFormIfNeeded fills it from the proxies and submits it, then
        /// stores the returned id in FilledFormToken.
        /// </summary>
        [DataMember] public Form Form { get; set; }
        [DataMember] public long FilledFormToken { get; set; }
        [DataMember] public string DeliveryServicePhoneToCall { get; set; }
        [DataMember] public string DeliveryServicePhoneToShow { get; set; }

        /// <summary>
        /// FirstOrDefault returns null when no district or outlet has the stored id, so callers may
        /// receive null. Only an exception, not a missing id, falls back to the process's first
        /// outlet.
        /// </summary>
        public BaseDOZone CurrentZone
        {
            get
            {
                try
                {
                    if (Process.Type == DOProcess.Types.Delivery)
                    {
                        return Process.Districts.FirstOrDefault(arg => arg.Id == SelectedRegionId);
                    }
                    else
                    {
                        return Process.Outlets.FirstOrDefault(arg => arg.Id == OutletId);
                    }
                }
                catch (Exception)
                {
                    return Process.Outlets[0];
                }
            }
        }

        public enum CompleteOrderTypes
        {
            Asap,
            Custom
        }
        
        /// <summary>
        /// ProcessId and OutletId are assigned first because CurrentZone, read at 78 and 83,
        /// depends on them. If the zone is not a DOOutlet, both ?. operands are null and Address
        /// becomes just "\n".
        /// </summary>
        public DOOrder(int processId, int outletId)
        {
            this.ProcessId = processId;
            this.OutletId = outletId;
			var outlet = (CurrentZone as DOOutlet);
            Address = outlet?.Name+"\n"+ outlet?.Address;
            LastChangeTimestamp = LpDateTime.DateTimeTotalMillis(LpDateTime.Now);
            Entities = new List<DOCartPosition>();
            CompleteOrderType = CompleteOrderTypes.Asap;
            SelectedTipPercent = CurrentZone.DefaultTip;
        }

        /// <summary>
        /// SelectedRegionId is set before DefaultTip is read, because the district is chosen by
        /// that id.
        /// </summary>
        public DOOrder(int processId, string address, int regionId)
        {
            this.ProcessId = processId;
            Address = address;
            SelectedRegionId = regionId;
            LastChangeTimestamp = LpDateTime.DateTimeTotalMillis(LpDateTime.Now);
            Entities = new List<DOCartPosition>();
            CompleteOrderType = CompleteOrderTypes.Asap;
            SelectedTipPercent = CurrentZone.DefaultTip;
        }

        /// <summary>
        /// The process list is searched on every access. The result is null when no process has
        /// ProcessId.
        /// </summary>
        public DOProcess Process => LpBackend.Instance.DOEngine.Processes.FirstOrDefault(process => process.Id == ProcessId);

        /// <summary>
        /// Sorts Entities in place by AddTimestamp and returns the same list, not a copy. List.Sort
        /// is unstable, so items with equal timestamps may swap places.
        /// </summary>
        public List<DOCartPosition> GetCartItemsList()
        {
            Entities.Sort(PriorityComparatorCartItems);
            return Entities;
        }

        /// <summary>
        /// Reading the count also re-sorts Entities.
        /// </summary>
        public int CartCount => GetCartItemsList().Sum(entity => entity.Count);

        /// <summary>
        /// The item added earlier comes first. Equal timestamps compare as 0.
        /// </summary>
        private static int PriorityComparatorCartItems(DOCartPosition first, DOCartPosition second)
        {
            if (first.AddTimestamp != second.AddTimestamp)
            {
                return first.AddTimestamp < second.AddTimestamp ? -1 : 1;
            }

            return 0;
        }

        /// <summary>
        /// needToShowPointsSym should only be used by platforms. Core just doesn't know what to say.
        /// </summary>
        public string GetFormattedSummary(out bool needToShowPointsSym)
        {
            // There are four cases. Menu items only give the formatted money sum. Gift items only
            // give the raw points number and set the flag. Both give "money  +  points" with the
            // flag set. An empty cart gives the formatted money sum, which is 0.
            var moneySum = GetMoneySummary();
            var pointsSum = GetPointsSummary();
            var result = "";
            needToShowPointsSym = false;

            if (Entities.Count(arg => arg.Position is DOMenuPosition) > 0)
            {
                result += PaymentModule.FormatAmount(moneySum);
                if (Entities.Count(arg => arg.Position is DOGiftPosition) > 0)
                    result += "  +  ";
            }

            if (Entities.Count(arg => arg.Position is DOGiftPosition) > 0)
            {
                // The points sum goes in as a plain decimal without FormatAmount, so the platform
                // adds the points symbol when the flag is true.
                result += pointsSum;
                needToShowPointsSym = true;
            }

            if (Entities.Count(arg => arg.Position is DOGiftPosition) <= 0 && Entities.Count(arg => arg.Position is DOMenuPosition) <= 0)
                result = PaymentModule.FormatAmount(moneySum);

            return result;
        }

        /// <summary>
        /// Delegates to the zone. The keys are the picker labels and the values are the matching
        /// dates.
        /// </summary>
        public Dictionary<string, DateTime> GetDateControlValues(out string defaultDate)
        {
            return CurrentZone.GetDateControlValues(out defaultDate);
        }

        public TimeSpan GetDeliveryTimeMin(string datePickerValue)
        {
            return CurrentZone.GetDeliveryTimeMin(datePickerValue);
        }
        
        /// <summary>
        /// Maps the picker label to its date, then returns the closing time (To) of the working-day
        /// entry for that weekday.
        /// </summary>
        public TimeSpan GetDeliveryTimeMax(string datePickerValue)
        {
            string defaultdate;
            var dateInfo = GetDateControlValues(out defaultdate);
            var key = dateInfo.Keys.ToList().FirstOrDefault(arg => arg == datePickerValue);
            var selectedDate = dateInfo[key];
            var selectedDay = CurrentZone.WorkingDays.FirstOrDefault(arg => arg.Day == selectedDate.DayOfWeek);
            return selectedDay.To(CurrentZone);
        }

        /// <summary>
        /// Builds "from - to" labels for each slot of the chosen day. The out value first receives
        /// the default date and is then replaced by the first slot label.
        /// </summary>
        public List<string> GetTimeControlValues(string datePickerValue, out string defaultTime)
        {
            List<string> intervals = new List<string>();

            var dateInfo = GetDateControlValues(out defaultTime);
            var key = dateInfo.Keys.ToList().FirstOrDefault(arg => arg == datePickerValue);
            var selectedDate = dateInfo[key];
            var selectedDay = CurrentZone.WorkingDays.FirstOrDefault(arg => arg.Day == selectedDate.DayOfWeek);

            // Slot starts run from opening while start < closing minus one interval. With From
            // 10:00, To 12:00 and an interval of 30, the starts are 10:00, 10:30 and 11:00, so the
            // last slot is 11:00-11:30.
            List<TimeSpan> intervalStarts = new List<TimeSpan>();
            var t = selectedDay.From(CurrentZone);
            while (t < selectedDay.To(CurrentZone).Subtract(TimeSpan.FromMinutes(CurrentZone.TimePickerInterval)))
            {
                intervalStarts.Add(t);
                t = t.Add(TimeSpan.FromMinutes(CurrentZone.TimePickerInterval));
            }

            var indexAllAvailable = 0;
            //if today we should set list items only for next hour
            if (LpDateTime.PartnerNow.Day == selectedDate.Day)
            {
                var currentTime = LpDateTime.PartnerNow.TimeOfDay;
                foreach (var intervalStart in intervalStarts)
                {
                    // Picks the start that lies after now and less than one interval ahead. At
                    // 10:10 with starts 10:00, 10:30 and 11:00 it picks index 1. If no start
                    // passes both tests, the index stays 0 and every slot is listed.
                    if (intervalStart - currentTime < TimeSpan.FromMinutes(CurrentZone.TimePickerInterval) && intervalStart > currentTime)
                    {
                        indexAllAvailable = intervalStarts.IndexOf(intervalStart);
                    }
                }
            }

            for (int i = indexAllAvailable; i < intervalStarts.Count; i++)
            {
                var fromTS = intervalStarts[i];
                var toTS = intervalStarts[i].Add(TimeSpan.FromMinutes(CurrentZone.TimePickerInterval));
                // Adding the span to DateTime's minimum and taking TimeOfDay turns it into a clock
                // time. A span of 24:30 would print as 00:30.
                var fromString = new DateTime().Add(fromTS).TimeOfDay.TimeToStringCurrentFormat();
                var toString = new DateTime().Add(toTS).TimeOfDay.TimeToStringCurrentFormat();

                intervals.Add(fromString + " - " + toString);
            }

            defaultTime = intervals[0];
            return intervals;
        }

        /// <summary>
        /// Clears the items without touching LastChangeTimestamp or the cache.
        /// </summary>
        internal void SetEmpty()
        {
            Entities.Clear();
        }

        /// <summary>
        /// Refreshes the timestamp but does not save the cache, whereas RemoveCartEntity does.
        /// </summary>
        public void AddCartEntity(DOCartPosition item)
        {
            Entities.Add(item);
            LastChangeTimestamp = LpDateTime.DateTimeTotalMillis(LpDateTime.Now);
        }

        public void RemoveCartEntity(DOCartPosition item)
        {
            Entities.Remove(item);
            LastChangeTimestamp = LpDateTime.DateTimeTotalMillis(LpDateTime.Now);
            DOCache.SaveMenu();
        }

        /// <summary>
        /// Only menu positions count as money. OfType also drops null entries.
        /// </summary>
        public decimal GetMoneySummary()
        {
            return Entities.OfType<DOCartPosition>().Where(arg => arg.Position is DOMenuPosition).Sum(entity => entity.GetTotalPrice());
        }

        /// <summary>
        /// Gift positions are summed with the same GetTotalPrice, and that sum is treated as
        /// points.
        /// </summary>
        public decimal GetPointsSummary()
        {
            return Entities.OfType<DOCartPosition>().Where(arg => arg.Position is DOGiftPosition).Sum(entity => entity.GetTotalPrice());
        }

        /// <summary>
        /// Caches the computed ASAP time. The default DateTime means it has not been computed, and
        /// ResetAsapTime restores that state.
        /// </summary>
        public DateTime _asapTime;
        public void ResetAsapTime()
        {
            _asapTime = new DateTime();
        }
        public DateTime AsapTime
        {
            get
            {
                if (_asapTime != new DateTime())
                    return _asapTime;

                var now = LpDateTime.PartnerNow;
                int executionTime = CurrentZone.DefaultExecutionTime;

                // When today has no working-day entry, now becomes midnight of the next working
                // date, so the checks below run against that day.
                if (CurrentZone.WorkingDays.FirstOrDefault(arg => arg.Day == now.DayOfWeek) is null)
                    now = GetNearestDayFromSelectedDay(now);

                foreach (var day in CurrentZone.WorkingDays)
                    if (day.Day == now.DayOfWeek)
                    {
                        // Uses the execution time of the peak interval that contains now, or the
                        // zone default.
                        executionTime = GetEarlyOrCurrentExecutionTime(day.PeakIntervals, now) ?? executionTime;

                        var today = new DateTime(now.Year, now.Month, now.Day);

                        // If the shop opens later than now plus preparation time plus the 3-minute
                        // input allowance, the order is ready at opening time plus executionTime.
                        // For example, with From at 10:00, executionTime 20 and now 08:00, the
                        // result is 10:20 today.
                        if (day.From(CurrentZone) > now.TimeOfDay + TimeSpan.FromMinutes(executionTime + UserInputDelayTimeMinutes))
                        {
                            _asapTime = today.AddHours(day.From(CurrentZone).Hours).AddMinutes(day.From(CurrentZone).Minutes + executionTime);
                            return _asapTime;
                        }
                        // If closing time comes before now plus preparation plus input delay, the
                        // order moves to the opening time of the next working day.
                        if (day.To(CurrentZone) < TimeSpan.FromMinutes(executionTime + UserInputDelayTimeMinutes) + now.TimeOfDay)
                        {
                            // The search starts from tomorrow. If only today's weekday is a
                            // working day, it lands on the same weekday one week later.
                            var date = GetNearestDayFromSelectedDay(today);
                            var nextDay = CurrentZone.WorkingDays.First(arg => arg.Day == date.DayOfWeek);
                            _asapTime = date.AddHours(nextDay.From(CurrentZone).Hours).AddMinutes(nextDay.From(CurrentZone).Minutes + executionTime);
                            return _asapTime;
                        }

                        // The shop is open and can finish today, so this goes to the default path.
                        // The default path is also reached when no entry matches the weekday.
                        break;
                    }

                // This is the default path, reached while the shop is open: now plus executionTime
                // plus 3 minutes.
                _asapTime = now.AddMinutes(executionTime + UserInputDelayTimeMinutes);
                return _asapTime;
            }
        }

        /// <summary>
        /// Walks forward one weekday at a time, for at most a week, until it finds
        /// a weekday that has a WorkingDay entry. It returns midnight of that date. If no match is
        /// found, the input is returned unchanged, including its time of day.
        /// </summary>
        private DateTime GetNearestDayFromSelectedDay(DateTime selected)
        {
            // DayOfWeek runs from Sunday = 0 to Saturday = 6, and % 7 wraps Saturday to Sunday.
            // daysBetween is i + 1, and AddDays handles month ends. For example, from Saturday
            // with only Monday working, there are two steps and the result is Monday at midnight.
            var selectedDayInt = (int) selected.DayOfWeek;
            var day = selected.Day;
            for (var i = 0; i < 7; i++)
            {
                selectedDayInt = (selectedDayInt + 1) % 7; //getting next day every iteration
                day++;
                var nearest = CurrentZone.WorkingDays.FirstOrDefault(arg => ((int)arg.Day) == selectedDayInt);
                if (nearest != null)
                {
                    var daysBetween = day - selected.Day;
                    selected = selected.AddDays(daysBetween).Date;
                    break;
                }
            }
            return selected;
        }

        /// <summary>
        /// The first interval whose bounds, both inclusive, contain now wins. If none does, the
        /// zone's DefaultExecutionTime is returned, so the result is never null.
        /// </summary>
        private int? GetEarlyOrCurrentExecutionTime(IList<PeakInterval> peakIntervals, DateTime now)
		{
            int? res = null;
            
            //PeakInterval intervals should be disjointed. 
            for (var i = 0; i < peakIntervals.Count; i++)
            {
                var item = peakIntervals[i];
                var timeFrom = item.From;
                var timeTo = item.To;
	            if (now.TimeOfDay >= timeFrom && now.TimeOfDay <= timeTo)
	            {
		            res = item.ExecutionTime;
		            break;
	            }
            }

            return res ?? CurrentZone.DefaultExecutionTime;
        }

        /// <summary>
        /// Processes other than Delivery pay no fee. At or above the district threshold the fee is
        /// zero. Below it, the fee is percent plus fixed: a subtotal of 40 at 10% with a fixed part
        /// of 2 gives 6. The subtotal here is before any discount.
        /// </summary>
        public decimal GetDeliveryFee()
        {
            if (!(Process.Type == DOProcess.Types.Delivery))
                return decimal.Zero;

            var subtotal = GetSubtotal();
            var district = Process.Districts.FirstOrDefault(arg => arg.Id == SelectedRegionId);
            if (subtotal >= district.MinimalOrderSumForZeroFee)
                return decimal.Zero;

            return subtotal * district.FeePercent / 100
                   + district.FeeFix;
       }

        /// <summary>
        /// Returns zero for an empty money subtotal, and also when a taxed discount exceeds the
        /// subtotal. Only menu items are taxed.
        /// </summary>
        public decimal GetTax()
        {
            var subtotal = GetSubtotal();
            if (subtotal == decimal.Zero)
                return decimal.Zero;

            var currentDiscount = GetCurrentDiscount();
            if (currentDiscount != null && currentDiscount.Taxed && subtotal < currentDiscount.Value)
                return decimal.Zero;

            // Items are grouped by effective rate, which is the position's own tax or the zone tax
            // when that is zero. An item taxed at 8 and a zero-tax item in a zone taxed at 8 share
            // a group.
            var menuItems = Entities.OfType<DOCartPosition>().Where(arg => arg.Position is DOMenuPosition);
            var taxedArrayPrices = new List<List<DOCartPosition>>();
            foreach (var item in menuItems)
            {
                var taxRate = item.Position.Tax == decimal.Zero ? CurrentZone.Tax : item.Position.Tax;
                bool foundTax = false;
                
                foreach (var priceArray in taxedArrayPrices)
                {
                    if ((priceArray[0].Position.Tax == decimal.Zero ? CurrentZone.Tax : priceArray[0].Position.Tax) == taxRate)
                    {
                        priceArray.Add(item); 
                        foundTax = true;
                        break;
                    }
                }
                
                if (!foundTax)
                { 
                    List<DOCartPosition> newTaxArray = new List<DOCartPosition>();
                    newTaxArray.Add(item);
                    taxedArrayPrices.Add(newTaxArray);
                }
            }

            var result = decimal.Zero;
            foreach (var taxArray in taxedArrayPrices)
            {
                var partialTax = decimal.Zero;
                var rate = taxArray[0].Position.Tax == decimal.Zero ? CurrentZone.Tax : taxArray[0].Position.Tax;
                decimal sectorSum = decimal.Zero;
                foreach (var item in taxArray)
                    sectorSum += item.GetTotalPrice();

                // With a taxed discount, each group carries its share of the discount's raw Value.
                // For a subtotal of 100, 60 at 10% and 40 at 5% with a discount of 20, the tax is
                // 48 × 10% + 32 × 5% = 6.40.
                if (currentDiscount == null || currentDiscount.Value == decimal.Zero || !currentDiscount.Taxed)
                {
                    partialTax = sectorSum * rate / 100; 
                }
                else
                {
                    decimal stakeOnSector = sectorSum / subtotal;
                    decimal discountedSliceSum = sectorSum - (stakeOnSector * currentDiscount.Value);
                    partialTax += discountedSliceSum * rate / 100;
                }

                // Each group is rounded to cents before summing, so the total can differ from
                // rounding the overall sum: two groups of 0.005 give 0.02, not 0.01.
                partialTax = Math.Round(partialTax, 2, MidpointRounding.AwayFromZero);
                result += partialTax;
            } 

            return result;
        }

        /// <summary>
        /// The subtotal is the money sum of menu items before discount, tax, fee or tip.
        /// </summary>
        public decimal GetSubtotal()
        {
            return GetMoneySummary();
        }

        /// <summary>
        /// This is a percent of the undiscounted subtotal and is not rounded: 15% of 33.33 is
        /// 4.9995.
        /// </summary>
        public decimal GetTip(int percent)
        {
            return GetSubtotal() * percent / 100;
        }

        /// <summary>
        /// The total is tip + fee + tax + max(subtotal − discount, 0). For a subtotal of 50, a
        /// discount of 10, a 10% tip, no fee and tax of 3.20, the total is 5 + 0 + 3.20 + 40 =
        /// 48.20.
        /// </summary>
        public decimal GetTotal(int percent)
        {
            var discount = GetCurrentDiscount();
            var result = GetTip(percent) + GetDeliveryFee() + GetTax(); 

            var subtotal = GetSubtotal();
            if (discount != null)
            {
                subtotal = Math.Max(subtotal - discount.CalculateDiscountForAmount(subtotal), decimal.Zero); 
            }
            
            result += subtotal;
            return result;
        }

        /// <summary>
        /// SetDate and SetTime fill these during Pay. GetFormattedTimeValue reads them.
        /// </summary>
        public DateTime OrderDate { get; set; }
        public DateTime OrderTimeFrom { get; set; }
        public DateTime OrderTimeTo { get; set; }
        /// <summary>
        /// Only Pay sets this.
        /// </summary>
        public string Address2 { get; private set; }

        /// <summary>
        /// The ASAP text is used only when AsapTime falls on today's weekday. Otherwise, Asap
        /// orders also print OrderDate with OrderTimeFrom, plus OrderTimeTo for delivery. "MMM d"
        /// follows the current culture.
        /// </summary>
        public string GetFormattedTimeValue()
        {
            if (CompleteOrderType == CompleteOrderTypes.Asap && AsapTime.DayOfWeek == LpDateTime.PartnerNow.DayOfWeek)
                return I18N.ORDERING_TIME_ASAP(AsapTime);

            var result = OrderDate.ToString("MMM d") + ", ";

            if (Process.Type == DOProcess.Types.Delivery)
                result += OrderTimeFrom.TimeToStringCurrentFormat() + " - " + OrderTimeTo.TimeToStringCurrentFormat();
            else
                result += OrderTimeFrom.TimeToStringCurrentFormat();

            return result; 
        }

        /// <summary>
        /// A null date takes the first value the dictionary enumerates. An unknown label makes the
        /// Dictionary indexer throw KeyNotFoundException.
        /// </summary>
        public void SetDate(string date)
        {
            string defaultdate;
            var timeInfo = CurrentZone.GetDateControlValues(out defaultdate);
            if (date == null)
                OrderDate = timeInfo.Values.ElementAt(0);
            else
                OrderDate = timeInfo[date];
        }

        /// <summary>
        /// A delivery order keeps the chosen slot. Eat-in and take-out orders are validated and
        /// stored. When the chosen day is not a working day, it returns false and no popup is
        /// shown, so Pay stops silently.
        /// </summary>
        public bool SetTime(DateTime selectedTime)
        {
            // Builds the slot from OrderDate, so SetDate has to run first. With OrderDate at
            // midnight, 18:30 and a 30-minute interval, the slot is 18:30-19:00.
            if (Process.Type == DOProcess.Types.Delivery)
            {
                CompleteOrderType = CompleteOrderTypes.Custom;
                OrderTimeFrom = OrderDate.Date.Add(selectedTime.TimeOfDay);
                OrderTimeTo = OrderTimeFrom.AddMinutes(CurrentZone.TimePickerInterval);
                return true;
            }

            var time = selectedTime;
            // A default DateTime counts as "no choice" and falls back to AsapTime.
            if (CompleteOrderType == CompleteOrderTypes.Asap || selectedTime == default(DateTime))
                time = AsapTime;

            if (Process.Type == DOProcess.Types.EatIn || Process.Type == DOProcess.Types.TakeOut)
            {
                var selectedDay = CurrentZone.WorkingDays.FirstOrDefault(arg => arg.Day == OrderDate.DayOfWeek);
                if (selectedDay != null)
                {
                    var dayFrom = selectedDay.From(CurrentZone);
                    var dayTo = selectedDay.To(CurrentZone);
                    // For today, the allowed window starts at the ASAP time, so times earlier than
                    // the shop can deliver are rejected and shown in the popup.
                    if (selectedDay.Day == LpDateTime.PartnerNow.DayOfWeek)
                        dayFrom = AsapTime.TimeOfDay;
                    if (time.TimeOfDay > dayTo || time.TimeOfDay < dayFrom)
                    {
                        LpBackend.Instance.Frontend.ShowPopup(I18N.DO_CANNOT_SELECT_DATE_TIME(dayFrom, dayTo));
                        return false;
                    }

                    OrderTimeFrom = time;
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// The span is added to DateTime's minimum. A zero span therefore equals default(DateTime)
        /// and takes the ASAP path.
        /// </summary>
        public bool SetTime(TimeSpan selectedTime)
        {
            return SetTime(new DateTime().Add(selectedTime));
        }

         public List<PaymentMethod.Types> GetPaymentMethodsTypes()
        {
            return CurrentZone.PaymentTypes;
        }

        /// <summary>
        /// The amount charged uses the currently selected tip percent.
        /// </summary>
        public decimal GetPaymentAmount()
        {
            return GetTotal(SelectedTipPercent);
        }

        /// <summary>
        /// Because this is async void, callers get control back at the first await and cannot await
        /// completion. The checks run in order, and each failure returns early.
        /// </summary>
        public async void Pay(string date, DateTime time, List<IFormProxy> proxies, string address2 = null)
        {
            LpLogger.LOG_I("DOOrder.Pay() fired!");

            //gift compare with present
            {
                if (LpBackend.PresentIdThatWeWantToGetInDigitalOrder > 0)
                {
                    var gift = GetCartItemsList().FirstOrDefault(arg => arg.Id == LpBackend.PresentIdThatWeWantToGetInDigitalOrder);
                    if (gift != null)
                    {
                        LpBackend.Instance.Analytics.CUSTOM_EVENT("[DO] WE_HAVE_GIFT_IN_FINAL_ORDER", new AnalyticsOption(AnalyticsOption.CardId, LpBackend.PresentIdThatWeWantToGetInDigitalOrder));
                    }
                    else
                    {
                        LpBackend.Instance.Analytics.CUSTOM_EVENT("[DO] WE_DO_NOT_HAVE_GIFT_IN_FINAL_ORDER", new AnalyticsOption(AnalyticsOption.CardId, LpBackend.PresentIdThatWeWantToGetInDigitalOrder));
                    }
                }
                // The present id is cleared whether or not the gift was in the cart.
                LpBackend.PresentIdThatWeWantToGetInDigitalOrder = 0;
            }

            // The check is skipped when the stored points amount is negative. The cast truncates
            // the points sum, so 10.9 counts as 10.
            if (Engine.Instance.Model.GetPointsAmount() < (int) GetPointsSummary() && Engine.Instance.Model.GetPointsAmount() >= 0)
            {
                LpBackend.Instance.Frontend.ShowPopup(I18N.ORDERING_NOT_ENOUGH_POINTS);
                return;
            }

            var minimalOrderSum = CurrentZone.MinimalOrderSum;
            // The minimum is compared with the undiscounted money sum.
            if (GetMoneySummary() < minimalOrderSum)
            {
                LpBackend.Instance.Frontend.ShowPopup(I18N.DELIVERY_UNAVAILABLE_MINIMAL_ORDER(PaymentModule.FormatAmount(minimalOrderSum)));
                return;
            }

            LpLogger.LOG_I("Order checks completed");

            SetDate(date);
            // SetTime either shows its own popup or fails silently, so nothing more is shown here.
            if (!SetTime(time))
            {
                return;
            }

            LpLogger.LOG_I("Date and time set");

            Address2 = address2;

            // Saved after date and time are set so that they persist with the cart.
            DOCache.SaveMenu();//save currently selected date and time
            // On success the indicator stays up while payment runs. DoCheckout or
            // ExecuteTasksAfterPayment hides it later.
            LpBackend.Instance.Frontend.ShowLoadingIndicator(I18N.PLEASE_WAIT);

            if (!await SendFormIfNeeded(proxies))
            {
                LpBackend.Instance.Frontend.HideLoadingIndicator();
                return;
            }

            await PaymentModule.Instance.Pay();
        }

        /// <summary>
        /// Hides the loading indicator only on failure. On success it stays up for the payment
        /// flow.
        /// </summary>
        private async Task<bool> DoCheckout()
        {
            var result = await new CheckoutTask().Execute();
            if (!result)
            {
                LpBackend.Instance.Frontend.HideLoadingIndicator();
                return false;
            }

            LpLogger.LOG_I("DO_SUCCESS Checkout sent");
            return true;
        }

        /// <summary>
        /// With no form attached this returns true right away. Every false path hides the loading
        /// indicator and shows a message first.
        /// </summary>
        private async Task<bool> SendFormIfNeeded(List<IFormProxy> proxies)
        {
            if (Form != null)
            {
                IFormProxy firstIncorrectAnswer = null;
                if (LpBackendUtils.CheckAllFormAnswersCorrect(proxies, out firstIncorrectAnswer))
                {
                    foreach (var proxy in proxies)
                    {
                        // Proxies whose field id is not in the form are skipped.
                        var field = Form.Fields.FirstOrDefault(arg => arg.Id == proxy.GetField().Id);
                        if (field != null)
                        {
                            field.EnteredAnswer = proxy.GetAnswer();
                        }
                    }
                    // The local model is saved before the network call, so the entered answers are
                    // kept even if submission fails.
                    Engine.ScheduleSaveModelImmediately();

                    SubmitFormResponse response = await new SubmitFormTask(Form).SubmitForm();
                    if (response == null)
                    {
                        LpBackend.Instance.Frontend.HideLoadingIndicator();
                        MessagesConstructor.CreateOkMessage(I18N.SORRY_FUNCTION_UNAVAILABLE);
                        return false;
                    }

                    if (response != null && !response.Success)
                    {
                        LpBackend.Instance.Frontend.HideLoadingIndicator();
                        MessagesConstructor.CreateOkMessage(response.ResultText);
                        return false;
                    }

                    FilledFormToken = response.FilledFormId;
                }
                else
                {
                    // Moves focus to the first invalid answer, if the check reported one.
                    firstIncorrectAnswer?.SetFocusToAnswer();
                    MessagesConstructor.CreateOkMessage(I18N.PERSONAL_INFO_SCREEN_ENTER_CORRECT_INFO);
                    LpBackend.Instance.Frontend.HideLoadingIndicator();
                    return false;
                }
            }

            LpLogger.LOG_I("Form sent");
            return true;
        }

        /// <summary>
        /// The window is 7,200,000 ms, inclusive. A cart last changed 1 h 59 min ago is still
        /// available.
        /// </summary>
        public bool IsAvailable()
        {
            return (LpDateTime.DateTimeTotalMillis(LpDateTime.Now) - LastChangeTimestamp <= 7200000);//2 hours
        }

        public async Task<bool> ExecuteTasksBeforePayment()
        {
            return await DoCheckout();
        }

        /// <summary>
        /// Returns false when the paid order is not among the engine's orders. Otherwise it
        /// refreshes orders, deducts points and updates the UI.
        /// </summary>
        public async Task<bool> ExecuteTasksAfterPayment()
        {
            //check if everything is correct
            DOPaidOrder paidOrder = Engine.Instance.DOEngine.Orders.FirstOrDefault(arg => arg.OrderId == OrderId);
            if (paidOrder == null)
            {
                LpLogger.LOG_I("DO_FAIL we've successfully created order and paid it, but order was not created on server side (no order)! OrderId = " + OrderId);
                LpBackend.Instance.Frontend.ShowMainScreen();
                MessagesConstructor.CreateOkMessage(I18N.DO_CANNOT_CREATE_ORDER_INTEGRATION_ERROR);
                return false;
            }

            Engine.Instance.DOEngine.DeleteAllCreatedOrders();
            // The order list is refreshed before the second lookup below, so that lookup sees
            // server-side data such as PosId.
            await new UpdateOrdersTask().Execute(2, 5, paidOrder.OrderId);
            //Everything OK. Order was done and paid
            //After payment tasks
            //Set amount of points
            Engine.Instance.Model.SetPointsAmount((int) (Engine.Instance.Model.GetPointsAmount() - GetPointsSummary()));
            Engine.ScheduleSyncImmediately();
            LpBackend.Instance.Frontend.HideLoadingIndicator();
            DOCache.SaveMenu();
            LpBackend.Instance.Frontend.UpdateMainScreen(true);

            //Checking if order is created and everything is good
            var createdOrder = Engine.Instance.DOEngine.Orders.FirstOrDefault(arg => arg.OrderId == paidOrder.OrderId);
            // Success requires a non-blank PosId. Without one, an error is shown, but the method
            // still returns true.
            if (createdOrder != null && !string.IsNullOrWhiteSpace(createdOrder.PosId))
            {
                Engine.Instance.MessageCenter.IsMessageShowing = true;
                LpLogger.LOG_I("DO_SUCCESS we've successfully created order and paid it!");
                LpBackend.Instance.Frontend.ShowDOStatusScreen(createdOrder, createdOrder.SuccessMessage);
                return true;
            }

            LpLogger.LOG_I("DO_FAIL we've successfully created order and paid it, but order was not created on server side (no POS id)!" +
                          "OrderId = " + OrderId);
            LpBackend.Instance.Frontend.ShowMainScreen();
            MessagesConstructor.CreateOkMessage(I18N.DO_CANNOT_CREATE_ORDER_INTEGRATION_ERROR, null, ApplicationScreenType.MainScreen);
            return true;
        }

        public BasePaymentModel GetPaymentModel()
        {
            // The payment model is created with a zero amount. The charged sum comes from
            // GetPaymentAmount.
            return new DOPaymentModel(decimal.Zero);
        }

        public string GetDescription()
        {
            return null;
        }

        public bool IsSumEditable()
        {
            return false;
        }

        /// <summary>
        /// Strips "%" and steps to the previous entry in Tips. With Tips [10, 15, 20], "15%"
        /// becomes "10%". A value not in the list gives IndexOf −1, so nothing changes.
        /// </summary>
        public void TipPercentDecreaseClick(ref string text)
        {
            int value = int.Parse(text.Replace("%", ""));
            var idx = Tips.IndexOf(value);
            if (idx > 0)
            {
                OnTipPercentChanged(Tips[idx - 1]);
                text = Tips[idx - 1] + "%";
            }
        }

        /// <summary>
        /// Steps to the next entry. A value not in the list (IndexOf −1) jumps to Tips[0], so with
        /// [10, 15, 20], "12%" becomes "10%".
        /// </summary>
        public void TipPercentIncreaseClick(ref string text)
        {
            var value = int.Parse(text.Replace("%", ""));
            var idx = Tips.IndexOf(value);
            if (idx < Tips.Count - 1)
            {
                OnTipPercentChanged(Tips[idx + 1]);
                text = Tips[idx + 1] + "%";
            }
        }

        public bool NeedToShowDot()
        {
            return false;
        }

        /// <summary>
        /// Reads CheckoutStructure, so InitCheckoutStructure has to run first. Without a Tip field,
        /// SelectedTipPercent stays unchanged. The Total field is then recomputed for the new
        /// percent.
        /// </summary>
        public void OnTipPercentChanged(int percent)
        {
            var checkoutFieldTip = CheckoutStructure.FirstOrDefault(arg => arg.Type == CheckoutField.CheckoutFieldTypes.Tip);
            if (checkoutFieldTip == null)
                return;

            SelectedTipPercent = percent;
            checkoutFieldTip.SetValue(GetTip(percent));

            var checkoutFieldTotal = CheckoutStructure.FirstOrDefault(arg => arg.Type == CheckoutField.CheckoutFieldTypes.Total);
            if (checkoutFieldTotal == null)
                return;

            checkoutFieldTotal.SetValue(GetTotal(percent));
        }

        public List<CheckoutField> CheckoutStructure { get; set; }

        /// <summary>
        /// Both this and Tips read the current zone each time.
        /// </summary>
        public int DefaultTip => CurrentZone.DefaultTip;

        public List<int> Tips => CurrentZone.Tips;

        /// <summary>
        /// The resulting order is Subtotal, Discount, DeliveryFee, Tax, Tip, Total, each included
        /// only when its condition holds. Subtotal appears only when there is more than just the
        /// Total line.
        /// </summary>
        public void InitCheckoutStructure()
        {
            CheckoutStructure = new List<CheckoutField>();

            if (Process.Type == DOProcess.Types.Delivery)
                CheckoutStructure.Add(new CheckoutField(CheckoutField.CheckoutFieldTypes.DeliveryFee, I18N.DO_DELIVERY_FEE, GetDeliveryFee()));

            if (GetTax() > decimal.Zero)
                CheckoutStructure.Add(new CheckoutField(CheckoutField.CheckoutFieldTypes.Tax, I18N.DO_TAX, GetTax()));

			if (CurrentZone.Tips != null && CurrentZone.Tips.Count > 0)
                CheckoutStructure.Add(new CheckoutField(CheckoutField.CheckoutFieldTypes.Tip, I18N.DO_TIP, GetTip(CurrentZone.DefaultTip)));
            else
            {
                // Without tips, this writes 0 into the zone's own DefaultTip, which affects every
                // later read of that zone's default.
                CurrentZone.DefaultTip = 0;
                SelectedTipPercent = 0;
            }

            var discount = GetCurrentDiscount();
            if (discount != null)
            {
                // The discount is shown as a negative amount, so a discount of 10 appears as −10.
                var value = discount.CalculateDiscountForAmount(GetSubtotal()) * -1;
                CheckoutStructure.Insert(0, new CheckoutField(CheckoutField.CheckoutFieldTypes.Discount, I18N.DISCOUNT, value));
            }

            // The total uses the zone's DefaultTip rather than SelectedTipPercent.
            CheckoutStructure.Add(new CheckoutField(CheckoutField.CheckoutFieldTypes.Total, I18N.DO_TOTAL, GetTotal(CurrentZone.DefaultTip)));

            if (CheckoutStructure.Count > 1)
                CheckoutStructure.Insert(0, new CheckoutField(CheckoutField.CheckoutFieldTypes.Subtotal, I18N.DO_SUBTOTAL, GetSubtotal()));
        }

        /// <summary>
        /// Only the first gift position whose IsDiscount returns true is taken, so a second
        /// discount in the cart is ignored.
        /// </summary>
        private DOCartPosition GetDiscountPosition()
        {
            return Entities.FirstOrDefault(arg => arg.Position is DOGiftPosition && (arg.Position as DOGiftPosition).IsDiscount());
        }

        /// <summary>
        /// Returns null when the cart has no discount gift, and every tax and total path checks for
        /// that null.
        /// </summary>
        private Discount GetCurrentDiscount()
        {
            DOCartPosition discountPosition = GetDiscountPosition();
            if (discountPosition != null)
            {
                var doGiftPosition = discountPosition.Position as DOGiftPosition;
                return doGiftPosition.GetDiscount();
            }
            else
            {
                return null;
            }
        }

        public bool DiscountInCart()
        {
            return GetDiscountPosition() != null;
        }

        public bool NeedToExecuteTasksAfterPayment()
        {
            return true;
        }
    }
}
