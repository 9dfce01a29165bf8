/*
 * Holds one inflated card row and finds its child views by resource id through the row's root
 * view.
 */
using Android.Support.V7.Widget;
using Android.Views;

namespace Frontend.Helpers
{
	public class AdapterViewHolder : RecyclerView.ViewHolder
	{
		public AdapterViewHolder(View itemView) : base(itemView)
		{
		}

		public T FindViewById<T>(int id) where T : View
		{
			return ItemView.FindViewById<T>(id);
		}

		public View FindViewById(int id)
		{
			return ItemView.FindViewById(id);
		}
	}
}
