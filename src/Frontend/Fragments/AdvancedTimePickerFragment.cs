/*
 * Shows a time picker from a support DialogFragment. NewInstance stores the start hour, minute and
 * clock mode, OnCreateDialog builds the dialog from them, and ShowFragment opens it through the
 * current activity's fragment manager.
 */
using System;
using Android.App;
using Android.OS;
using Android.Support.V4.App;
using Frontend.Activities;

namespace Frontend.Fragments
{
    public class AdvancedTimePickerFragment : DialogFragment
    {
        private int _hour;
        private int _minute;
        private bool _amPm;

        public event EventHandler<TimeSetEventArgs> ValueSet;

        public static AdvancedTimePickerFragment NewInstance(int hour, int minute, bool amPm)
        {
            return new AdvancedTimePickerFragment { _hour = hour, _minute = minute, _amPm = amPm };
        }

        public override Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            // The last argument is the 24-hour flag, so amPm true gives a 12-hour clock. The
            // picked time reaches ValueSet as a TimeSpan with zero seconds, and is dropped if
            // nothing subscribed.
            return new TimePickerDialog(Activity, (sender, args) => ValueSet?.Invoke(this, new TimeSetEventArgs(new TimeSpan(args.HourOfDay, args.Minute, 0))), _hour, _minute, !_amPm);
        }

        public void ShowFragment()
        {
            Show(BaseActivity.Current.SupportFragmentManager, nameof(AdvancedTimePickerFragment));
        }

        public class TimeSetEventArgs : EventArgs
        {
            public TimeSetEventArgs(TimeSpan timeSpanSet)
            {
                TimeSpanSet = timeSpanSet;
            }

            public TimeSpan TimeSpanSet { get; }
        }
    }
}
