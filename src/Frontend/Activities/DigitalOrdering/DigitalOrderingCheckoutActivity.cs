/*
 * Checkout screen for the backend's current digital order. Before payment it shows the address, an
 * extra address-details field for delivery, a date spinner and a time control. For delivery, a
 * slot is picked from a spinner that is rebuilt when the date changes. For other process types,
 * the user chooses ASAP or a later time set through a time picker, and a one-minute timer keeps
 * the ASAP time current while ASAP is selected. Pay gathers the date, the time, the answers of the
 * native form fragment and the address details, and passes them to the order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Timers;
using Android.App;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Support.Design.Widget;
using Android.Support.V4.App;
using Android.Support.V4.Content;
using Android.Text;
using Android.Views;
using Android.Widget;
using BackendLibrary;
using BackendLibrary.Backend.EngineFolder;
using BackendLibrary.Backend.ModelFolder.Forms;
using BackendLibrary.Utils.i18n;
using Frontend.Fragments;
using Frontend.Helpers;
using TorriDor.Modules.DigitalOrdering;

namespace Frontend.Activities.DigitalOrdering
{
    [Activity(
		Theme = "@style/SyveTorTheme.BaseNoActionBar.CheckoutScreen",
		ScreenOrientation = ScreenOrientation.Portrait,
		WindowSoftInputMode = SoftInput.StateAlwaysHidden)]
    public class DigitalOrderingCheckoutActivity : Modules.PaymentProcessing.BaseCheckoutActivity
    {
        /// <summary>
        /// Current order from the backend, set in InitiateParams. SetupPrePaymentViews, the pickers
        /// and Pay dereference it without a null check.
        /// </summary>
        private DOOrder _order;
        /// <summary>
        /// System.Timers.Timer raises Elapsed on a thread-pool thread, so TimerOnElapsed posts its
        /// view work to the UI thread.
        /// </summary>
        private Timer _timer;
        private NativeFormFragment _formFragment;
        private Spinner _dateSpinner;
        private Spinner _timeSpinner;
        private Spinner _intervalChooser;
        private TextView _address2;
        private View _pickersContainer;
        private LeftPaddingSpinnerAdapter _intervalAdapter;
        private EditText _timeInput;

        public override ApplicationScreenType ScreenType => ApplicationScreenType.DigitalOrderCart;

        protected override void InitiateParams()
        {
            _order = LpBackend.Instance.DOEngine.CurrentOrder;
        }

        public override void SetupPrePaymentViews(ViewGroup container)
        {
            View root = LayoutInflater.From(this).Inflate(Resource.Layout.digital_ordering_checkout_pre_payment_content, container, false);
            var address = root.FindViewById<TextView>(Resource.Id.digital_ordering_checkout_address);
            address.Text = _order.Address;
            var address2Layout = root.FindViewById<TextInputLayout>(Resource.Id.digital_ordering_checkout_address2_layout);
            _address2 = root.FindViewById<TextView>(Resource.Id.digital_ordering_checkout_address2);
            if (_order.Process.Type == DOProcess.Types.Delivery)
            {
                _address2.Hint = I18N.DO_ADDRESS_DETAILS;
            }
            else
            {
                address2Layout.Visibility = ViewStates.Gone;
            }
            var timeHeader = root.FindViewById<TextView>(Resource.Id.digital_ordering_checkout_time_header);
            timeHeader.Text = _order.Process.Type == DOProcess.Types.Delivery ? I18N.CHECKOUT_DELIVERY_TIME : I18N.CHECKOUT_PICKUP_TIME;
            // The interval is in milliseconds: 60 × 1000 = 60000, one minute. The timer is started
            // only in InitIntervalChooser, so it never runs for delivery.
            _timer = new Timer(60 * 1000.0);
            _intervalChooser = root.FindViewById<Spinner>(Resource.Id.digital_ordering_checkout_interval_chooser);
            _timeSpinner = root.FindViewById<Spinner>(Resource.Id.digital_ordering_checkout_time_spinner);
            _timeInput = root.FindViewById<EditText>(Resource.Id.digital_ordering_checkout_time_spinner_input);
            _dateSpinner = root.FindViewById<Spinner>(Resource.Id.digital_ordering_checkout_date_spinner);
            _pickersContainer = root.FindViewById(Resource.Id.digital_ordering_checkout_pickers_container);
            // The date picker must be set up first, because the delivery branch of InitTimePicker
            // reads the date spinner's selected item.
            InitDatePicker();
            InitTimePicker();
            container.AddView(root);
        }

        private void InitDatePicker()
        {
            string preSelectedDate;
            // The spinner shows the keys of the returned date values, in the order they are
            // returned.
            var dates = _order.GetDateControlValues(out preSelectedDate).Select(dictItem => dictItem.Key).ToList();
            var dateAdapter = new LeftPaddingSpinnerAdapter(this, dates)
            {
                DefaultTextColor = new Color(ContextCompat.GetColor(this, Resource.Color.dark_gray))
            };
            _dateSpinner.Adapter = dateAdapter;
        }

        /// <summary>
        /// Time of day passed to Pay. It starts at zero and is later set from the ASAP time, from
        /// the picker or from the delivery slot.
        /// </summary>
        private TimeSpan _currentSelectedOrderTime = TimeSpan.Zero;

        private void InitTimePicker()
        {
            // The handler is attached for every process type, even though the timer only starts in
            // the non-delivery branch.
            _timer.Elapsed += TimerOnElapsed;
            if (_order.Process.Type == DOProcess.Types.Delivery)
            {
                string preSelectedTime;
                var timings = _order.GetTimeControlValues(_dateSpinner.SelectedItem.ToString(), out preSelectedTime);
                _intervalChooser.Visibility = ViewStates.Gone;
                _timeInput.Visibility = ViewStates.Gone;
                _timeSpinner.Visibility = ViewStates.Visible;
                var timesAdapter = new LeftPaddingSpinnerAdapter(this, timings)
                {
                    DefaultTextColor = new Color(ContextCompat.GetColor(this, Resource.Color.dark_gray))
                };
                _timeSpinner.Adapter = timesAdapter;
                // Changing the date builds a new slot adapter for that date with the same text
                // color, replacing the previous slot list.
                _dateSpinner.ItemSelected += (sender, args) =>
                {
                    _timeSpinner.Adapter = new LeftPaddingSpinnerAdapter(this, _order.GetTimeControlValues(_dateSpinner.SelectedItem.ToString(), out _))
                    {
                        DefaultTextColor = timesAdapter.DefaultTextColor
                    };
                };
            }
            else
            {
                _intervalChooser.Visibility = ViewStates.Visible;
                _timeInput.Visibility = ViewStates.Visible;
                // With InputTypes.Null the keyboard cannot edit the field, so the time is set only
                // through the picker.
                _timeInput.InputType = InputTypes.Null;
                _timeSpinner.Visibility = ViewStates.Gone;
                InitIntervalChooser();
                InitInputTime();
            }
        }

        private void InitIntervalChooser()
        {
            // Position 0 is ASAP with its time and position 1 is a later time. The ItemSelected
            // handler and TimerOnElapsed rely on this order.
            var timings = new List<string>
            {
                I18N.ORDERING_TIME_ASAP((_order == null) ? LpDateTime.Now : _order.AsapTime),
                I18N.ORDERING_TIME_LATER
            };
            _intervalAdapter = new LeftPaddingSpinnerAdapter(this, timings)
            {
                DefaultTextColor = new Color(ContextCompat.GetColor(this, Resource.Color.dark_gray))
            };
            _intervalChooser.Adapter = _intervalAdapter;
            _intervalChooser.ItemSelected += (sender, args) =>
            {
                // ASAP hides the date and time pickers; Later shows them. The adapter has only
                // these two positions.
                if (args.Position == 0)
                {
                    _order.CompleteOrderType = DOOrder.CompleteOrderTypes.Asap;
                    _pickersContainer.Visibility = ViewStates.Gone;
                }
                if (args.Position == 1)
                {
                    _order.CompleteOrderType = DOOrder.CompleteOrderTypes.Custom;
                    _pickersContainer.Visibility = ViewStates.Visible;
                }
            };

            _timer.Start();
        }

        private void TimerOnElapsed(object sender, ElapsedEventArgs elapsedEventArgs)
        {
            // Runs on the UI thread because it changes the text field and the spinner adapter.
            RunOnUiThread(() =>
            {
                if (_order == null)
                {
                    return;
                }
                // Only in ASAP mode is the time refreshed. The kept time, the text field and the
                // first spinner entry are all replaced: entry 0 is removed and the new ASAP text
                // inserted at 0, so Later stays at position 1.
                if (_order.CompleteOrderType == DOOrder.CompleteOrderTypes.Asap)
                {
                    _order.ResetAsapTime();
                    _currentSelectedOrderTime = _order.AsapTime.TimeOfDay;
                    _timeInput.Text = LpDateTime.TimeToStringCurrentFormat(_currentSelectedOrderTime);
                    _intervalAdapter.Remove(_intervalAdapter.GetItem(0));
                    _intervalAdapter.Insert(I18N.ORDERING_TIME_ASAP((_order == null) ? LpDateTime.Now : _order.AsapTime), 0);
                }
            });
        }

        private void InitInputTime()
        {
            // The kept time starts as the ASAP time, so Pay uses it if the picker is never used.
            _currentSelectedOrderTime = _order.AsapTime.TimeOfDay;
            _timeInput.Text = LpDateTime.TimeToStringCurrentFormat(_currentSelectedOrderTime);
            // Not focusable by touch, so a tap raises Click and opens the picker instead of
            // starting to edit the field.
            _timeInput.FocusableInTouchMode = false;
            _timeInput.Click += (object sender, EventArgs args) =>
            {
                if (_order == null)
                {
                    return;
                }
                var currentTime = _order.AsapTime.TimeOfDay;
                // The picker opens at the order's current ASAP time, not at the last chosen time.
                var timePicker = AdvancedTimePickerFragment.NewInstance(currentTime.Hours,
                    currentTime.Minutes, LpDateTime.IsAmPm);
                timePicker.ValueSet += (o, eventArgs) =>
                {
                    // The date now selected in the spinner is set on the order before SetTime
                    // checks the picked time.
                    string date = _dateSpinner.SelectedItem.ToString();
                    _order.SetDate(date);
                    // A time that SetTime rejects is neither shown nor kept for Pay.
                    if (_order.SetTime(eventArgs.TimeSpanSet))
                    {
                        _currentSelectedOrderTime = eventArgs.TimeSpanSet;
                        _timeInput.Text = LpDateTime.TimeToStringCurrentFormat(eventArgs.TimeSpanSet);
                    }
                };
                timePicker.ShowFragment();
            };
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // Unhooking and stopping prevent a later tick from updating views of a destroyed
            // activity.
            _timer.Elapsed -= TimerOnElapsed;
            _timer.Stop();
        }

        public override void SetupPostPaymentViews(ViewGroup container)
        {
            _formFragment = NativeFormFragment.NewInstance(NativeFormFragment.Type.DigitalOrdering, WhenShow.Default);
            SupportFragmentManager.BeginTransaction().Add(container.Id, _formFragment).Commit();
        }

        public override void Pay()
        {
            // Stopping first prevents an ASAP refresh from changing the kept time while payment is
            // being prepared.
            _timer.Stop();
            var date = _dateSpinner.SelectedItem.ToString();
            object time = null;
            if (_order.Process.Type == DOProcess.Types.Delivery)
            {
                 time = _timeSpinner.SelectedItem;
                 // For delivery, the kept time is the start of the chosen slot. Example: "12:30 -
                 // 13:00" splits at " - " to "12:30", which is parsed with the invariant culture
                 // to 12:30 as time of day.
                 _currentSelectedOrderTime = DateTime.Parse(time.ToString().Split(" - ")[0], System.Globalization.CultureInfo.InvariantCulture).TimeOfDay;
            }
            // default(DateTime) plus the kept time carries only a time of day; the date goes
            // separately as the spinner text. Empty address details are sent as null.
            _order.Pay(date, default(DateTime).Add(_currentSelectedOrderTime), _formFragment.GetAnswers(), string.IsNullOrEmpty(_address2.Text.ToString()) ? null : _address2.Text.ToString());
        }
    }
}
