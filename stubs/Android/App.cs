// Stand-in for Android: activities, dialogs, contexts, intents and the small types around them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;
using Android.Views;

namespace Android.App
{
	[AttributeUsage(AttributeTargets.Class, Inherited = false)]
	public sealed class ActivityAttribute : Attribute
	{
		public bool MainLauncher { get; set; }
		public string Theme { get; set; }
		public ScreenOrientation ScreenOrientation { get; set; }
		public SoftInput WindowSoftInputMode { get; set; }
	}

	public class Activity : Context
	{
		internal static readonly List<Activity> Stack = new List<Activity>();
		internal View Content;

		public Intent Intent { get; private set; }

		protected virtual void OnCreate(Bundle savedInstanceState) { }
		protected virtual void OnResume() { }
		protected virtual void OnPause() { }
		protected virtual void OnDestroy() { }

		public void SetContentView(int layoutResId) => Content = LayoutInflater.From(this).Inflate(layoutResId, null);
		public T FindViewById<T>(int id) where T : View => Content.FindViewById<T>(id);
		public View FindViewById(int id) => Content.FindViewById(id);
		/// <summary>
		/// Always posts the action to the UI queue, whereas Android runs it at once when called on
		/// the UI thread.
		/// </summary>
		public void RunOnUiThread(Action action) => Device.Ui.Post(_ => action(), null);
		public void StartActivity(Intent intent) => Launch(intent);

		/// <summary>
		/// Pauses the top activity and runs the new one's OnCreate, with a null bundle, and
		/// OnResume before returning; Android starts activities asynchronously.
		/// </summary>
		internal static void Launch(Intent intent)
		{
			Stack.LastOrDefault()?.OnPause();
			var activity = (Activity) Activator.CreateInstance(intent.Component);
			activity.Intent = intent;
			Stack.Add(activity);
			activity.OnCreate(null);
			activity.OnResume();
		}

		public void Finish()
		{
			var top = Stack.LastOrDefault() == this;
			if (!Stack.Remove(this))
				return;
			Destroy();
			if (top && Stack.Count > 0)
				Stack.Last().OnResume();
		}

		internal void Destroy()
		{
			Device.Dialogs.RemoveAll(d => d.Owner == this);
			OnDestroy();
		}
	}

	public class Dialog
	{
		internal readonly Context Owner;

		public Dialog(Context context) => Owner = context;

		public void Show() => Device.Dialogs.Add(this);
		public void Dismiss() => Device.Dialogs.Remove(this);
		internal virtual void Ok() { }
		internal virtual string Describe() => "";
	}

	public class AlertDialog : Dialog
	{
		string message, button;
		EventHandler<DialogClickEventArgs> click;

		protected AlertDialog(Context context) : base(context) { }

		internal override void Ok()
		{
			if (button == null)
				return;
			Dismiss();
			click?.Invoke(this, new DialogClickEventArgs());
		}

		internal override string Describe() => $"\"{message}\"" + (button == null ? "" : $" button \"{button}\"");

		public class Builder
		{
			readonly AlertDialog dialog;

			public Builder(Context context) => dialog = new AlertDialog(context);

			public Builder SetMessage(string message)
			{
				dialog.message = message;
				return this;
			}

			public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler)
			{
				dialog.button = text;
				dialog.click = handler;
				return this;
			}

			public AlertDialog Show()
			{
				dialog.Show();
				return dialog;
			}
		}
	}

	public class TimePickerDialog : AlertDialog
	{
		readonly EventHandler<TimeSetEventArgs> callBack;
		readonly int hour, minute;

		/// <summary>
		/// is24HourView is ignored here, while Android uses it to choose the clock format.
		/// </summary>
		public TimePickerDialog(Context context, EventHandler<TimeSetEventArgs> callBack, int hourOfDay, int minute, bool is24HourView) : base(context)
		{
			this.callBack = callBack;
			hour = hourOfDay;
			this.minute = minute;
		}

		internal void Set(int hourOfDay, int minute)
		{
			Dismiss();
			callBack(this, new TimeSetEventArgs(hourOfDay, minute));
		}

		internal override void Ok() => Set(hour, minute);
		internal override string Describe() => $"time picker {hour:00}:{minute:00}";

		public class TimeSetEventArgs : EventArgs
		{
			public TimeSetEventArgs(int hourOfDay, int minute) => (HourOfDay, Minute) = (hourOfDay, minute);

			public int HourOfDay { get; }
			public int Minute { get; }
		}
	}
}

namespace Android.Content
{
	public abstract class Context
	{
		public AssetManager Assets { get; } = new AssetManager();
	}

	public class Intent
	{
		readonly Dictionary<string, int> extras = new Dictionary<string, int>();

		public Intent(Context packageContext, Type type) => Component = type;

		internal Type Component { get; }

		public Intent PutExtra(string name, int value)
		{
			extras[name] = value;
			return this;
		}

		public int GetIntExtra(string name, int defaultValue) => extras.TryGetValue(name, out var value) ? value : defaultValue;
	}

	public class DialogClickEventArgs : EventArgs { }
}

namespace Android.Content.Res
{
	public class AssetManager { }
}

namespace Android.Content.PM
{
	public enum ScreenOrientation { Portrait = 1 }
}

namespace Android.OS
{
	public class Bundle { }
}

namespace Android.Text
{
	public enum InputTypes { Null }
}

namespace Android.Graphics
{
	/// <summary>
	/// The ARGB value is dropped here, unlike Android's Color, which keeps it.
	/// </summary>
	public struct Color { public Color(int argb) { } }

	public enum TypefaceStyle { Normal }

	public class Typeface
	{
		/// <summary>
		/// Ignores the asset manager and checks a file on disk under an Assets folder; Android
		/// reads from the app package's assets.
		/// </summary>
		public static Typeface CreateFromAsset(AssetManager mgr, string path) =>
			File.Exists(Path.Combine(AppContext.BaseDirectory, "Assets", path)) ? new Typeface() : throw new FileNotFoundException("native typeface cannot be made", path);
	}
}

namespace Android.Support.V4.Content
{
	public static class ContextCompat
	{
		public static int GetColor(Android.Content.Context context, int id)
		{
			var name = Device.Name("Color", id);
			var value = XElement.Load(Path.Combine(AppContext.BaseDirectory, "Resources", "values", "colors.xml"))
				.Elements("color").First(e => (string) e.Attribute("name") == name).Value.Trim().Substring(1);
			return (int) Convert.ToUInt32((value.Length == 6 ? "FF" : "") + value, 16);
		}
	}
}

namespace Android
{
	public static class Resource
	{
		public static class Layout { public const int SimpleSpinnerItem = 17367048; }
	}
}
