using System.Collections.Generic;
using System.Linq;
using Android.OS;
using Android.Support.V4.App;

namespace Frontend.Activities
{
	/// <summary>
	/// Base of every screen. It keeps the open screens in order, so the frontend can reach the top
	/// one and go back to the main screen.
	/// </summary>
	public abstract class BaseActivity : FragmentActivity
	{
		public const string IdExtra = "id";

		internal static readonly List<BaseActivity> Opened = new List<BaseActivity>();

		public static BaseActivity Current => Opened.LastOrDefault();

		protected override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);
			Opened.Add(this);
		}

		protected override void OnDestroy()
		{
			Opened.Remove(this);
			base.OnDestroy();
		}

		public virtual void Refresh(bool reloadData)
		{
		}
	}
}
