/*
 * Loads a typeface from the app's assets by file name, through the given context.
 */
using Android.Content;
using Android.Graphics;

namespace Frontend.Helpers
{
	public static class FontsLoader
	{
		public static Typeface LoadTypeface(Context context, string assetName)
		{
			return Typeface.CreateFromAsset(context.Assets, assetName);
		}
	}
}
