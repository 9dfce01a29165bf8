// Stand-in for Android: views, view groups and layout inflation of Android.Views.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Android.Widget;

namespace Android.Views
{
	public enum ViewStates { Visible, Invisible, Gone }
	public enum SoftInput { StateAlwaysHidden = 3 }

	public class View
	{
		readonly Dictionary<int, object> tags = new Dictionary<int, object>();
		EventHandler click;
		IOnClickListener listener;

		public View(Context context) => Context = context;

		public Context Context { get; }
		public int Id { get; set; }
		public ViewStates Visibility { get; set; }
		public bool Enabled { get; set; } = true;
		public bool Clickable { get; set; }
		public bool FocusableInTouchMode { get; set; }
		public ViewGroup Parent { get; internal set; }
		public ViewGroup.LayoutParams LayoutParameters { get; set; }

		public event EventHandler Click
		{
			add { click += value; Clickable = true; }
			remove => click -= value;
		}

		public void SetOnClickListener(IOnClickListener l)
		{
			listener = l;
			Clickable = true;
		}

		public void SetTag(int key, object tag) => tags[key] = tag;
		public object GetTag(int key) => tags.GetValueOrDefault(key);
		public T FindViewById<T>(int id) where T : View => (T) FindViewById(id);
		public View FindViewById(int id) => Tree(false).FirstOrDefault(v => v.Id == id);
		/// <summary>
		/// Always true in this stub; Android returns whether this view or one of its descendants
		/// actually took focus.
		/// </summary>
		public bool RequestFocus() => true;

		/// <summary>
		/// Returns true even when no handler is set; Android returns true only when a click
		/// listener was called.
		/// </summary>
		public virtual bool PerformClick()
		{
			click?.Invoke(this, EventArgs.Empty);
			listener?.OnClick(this);
			return true;
		}

		internal IEnumerable<View> Tree(bool shownOnly) => shownOnly && Visibility != ViewStates.Visible
			? Enumerable.Empty<View>()
			: ((this as ViewGroup)?.Children.SelectMany(c => c.Tree(shownOnly)) ?? Enumerable.Empty<View>()).Prepend(this);

		/// <summary>
		/// A touch goes to the nearest clickable view; a disabled one takes it and does nothing.
		/// </summary>
		internal void Tap()
		{
			var v = this;
			while (v != null && !v.Clickable)
				v = v.Parent;
			if (v?.Enabled == true)
				v.PerformClick();
		}

		internal virtual string Describe() => "";

		public interface IOnClickListener { void OnClick(View v); }
	}

	public class ViewGroup : View
	{
		internal readonly List<View> Children = new List<View>();

		public ViewGroup(Context context) : base(context) { }

		/// <summary>
		/// Doesn't check whether the child already has a parent; Android throws in that case.
		/// </summary>
		public void AddView(View child)
		{
			Children.Add(child);
			child.Parent = this;
		}

		public void RemoveAllViews() => Children.Clear();

		/// <summary>
		/// Width and height are dropped in this stub; Android keeps them in the params.
		/// </summary>
		public class LayoutParams { public LayoutParams(int width, int height) { } }
	}

	public class LayoutInflater
	{
		static readonly XNamespace A = "http://schemas.android.com/apk/res/android";
		readonly Context context;

		LayoutInflater(Context context) => this.context = context;

		public static LayoutInflater From(Context context) => new LayoutInflater(context);

		public View Inflate(int resource, ViewGroup root) => Inflate(resource, root, root != null);

		public View Inflate(int resource, ViewGroup root, bool attachToRoot)
		{
			var view = Build(Load(Device.Name("Layout", resource)));
			if (!attachToRoot)
				return view;
			root.AddView(view);
			return root;
		}

		static XElement Load(string layout) => XElement.Load(Path.Combine(AppContext.BaseDirectory, "Resources", "layout", layout + ".xml"));

		View Build(XElement e)
		{
			string At(XName name) => (string) e.Attribute(name);
			if (e.Name == "include")
				return Build(Load(At("layout").Split('/')[1]));
			var name = e.Name.LocalName.Split('.').Last();
			var view = (View) Activator.CreateInstance(typeof(View).Assembly.GetTypes().First(t => t.Name == name), context);
			if (At(A + "id") is string id)
				view.Id = Device.Value("Id", id.Split('/')[1]);
			if (view is TextView text)
			{
				text.Text = At(A + "text") ?? "";
				text.Hint = At(A + "hint");
			}
			view.Visibility = At(A + "visibility") switch { "gone" => ViewStates.Gone, "invisible" => ViewStates.Invisible, _ => ViewStates.Visible };
			foreach (var child in e.Elements())
				((ViewGroup) view).AddView(Build(child));
			return view;
		}
	}
}
