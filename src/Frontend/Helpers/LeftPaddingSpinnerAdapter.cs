/*
 * Lists strings in a spinner with the platform's simple spinner item row and holds a default text
 * color for callers.
 */
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.Widget;

namespace Frontend.Helpers
{
    public class LeftPaddingSpinnerAdapter : ArrayAdapter<string>
    {
        public LeftPaddingSpinnerAdapter(Context context, IList<string> items) : base(context, Android.Resource.Layout.SimpleSpinnerItem, items)
        {
        }

        public Color DefaultTextColor { get; set; }
    }
}
