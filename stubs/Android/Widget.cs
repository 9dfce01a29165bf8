// Stand-in for Android: the widgets of Android.Widget and of the support libraries, and fragments.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Text;
using Android.Views;
using Android.Widget;

namespace Android.Widget
{
	public class LinearLayout : ViewGroup { public LinearLayout(Context c) : base(c) { } }
	public class FrameLayout : ViewGroup { public FrameLayout(Context c) : base(c) { } }
	public class ImageView : View { public ImageView(Context c) : base(c) { } }
	public class EditText : TextView { public EditText(Context c) : base(c) { } }
	public class CheckBox : CompoundButton { public CheckBox(Context c) : base(c) { } }

	public class TextView : View
	{
		public TextView(Context c) : base(c) { }

		public string Text { get; set; } = "";
		public string Hint { get; set; }
		public InputTypes InputType { get; set; }

		/// <summary>
		/// Does nothing in this stub; Android changes the text's typeface and style.
		/// </summary>
		public void SetTypeface(Typeface tf, TypefaceStyle style) { }
		internal override string Describe() => $" \"{Text}\"" + (Hint == null ? "" : $" hint \"{Hint}\"");
	}

	public class Button : TextView
	{
		public Button(Context c) : base(c) => Clickable = true;
	}

	public abstract class CompoundButton : Button
	{
		protected CompoundButton(Context c) : base(c) { }

		public bool Checked { get; set; }

		public override bool PerformClick()
		{
			Checked = !Checked;
			return base.PerformClick();
		}
	}

	public abstract class AdapterView : ViewGroup
	{
		protected AdapterView(Context c) : base(c) { }

		public class ItemSelectedEventArgs : EventArgs
		{
			public ItemSelectedEventArgs(int position) => Position = position;

			public int Position { get; }
		}
	}

	public class Spinner : AdapterView
	{
		BaseAdapter adapter;
		int position;

		public Spinner(Context c) : base(c) { }

		public event EventHandler<ItemSelectedEventArgs> ItemSelected;

		/// <summary>
		/// As on Android's first layout pass, a new adapter selects position 0 and reports it
		/// through the UI queue.
		/// </summary>
		public BaseAdapter Adapter
		{
			get => adapter;
			set
			{
				adapter = value;
				position = 0;
				if (value.Count > 0)
					Device.Ui.Post(_ => Select(0), null);
			}
		}

		public object SelectedItem => adapter.Item(position);

		internal void Select(int p)
		{
			position = p;
			ItemSelected?.Invoke(this, new ItemSelectedEventArgs(p));
		}

		internal override string Describe() => $" \"{SelectedItem}\" {{{string.Join("|", Enumerable.Range(0, adapter.Count).Select(adapter.Item))}}}";
	}

	public abstract class BaseAdapter
	{
		public abstract int Count { get; }
		internal abstract object Item(int position);
	}

	public class ArrayAdapter<T> : BaseAdapter
	{
		readonly IList<T> objects;

		public ArrayAdapter(Context context, int textViewResourceId, IList<T> objects) => this.objects = objects;

		public override int Count => objects.Count;
		public T GetItem(int position) => objects[position];
		/// <summary>
		/// Insert and Remove don't notify anything in this stub; Android's ArrayAdapter calls
		/// NotifyDataSetChanged after them by default.
		/// </summary>
		public void Insert(T obj, int index) => objects.Insert(index, obj);
		public void Remove(T obj) => objects.Remove(obj);
		internal override object Item(int position) => objects[position];
	}
}

namespace Android.Support.V4.App
{
	public class FragmentActivity : Activity
	{
		/// <summary>
		/// Gives a new manager on each read; Android returns the activity's one fragment manager.
		/// </summary>
		public FragmentManager SupportFragmentManager => new FragmentManager(this);
	}

	public class FragmentManager
	{
		internal readonly FragmentActivity Activity;

		internal FragmentManager(FragmentActivity activity) => Activity = activity;

		public FragmentTransaction BeginTransaction() => new FragmentTransaction(Activity);
	}

	public class FragmentTransaction
	{
		readonly FragmentActivity activity;
		Action pending;

		internal FragmentTransaction(FragmentActivity activity) => this.activity = activity;

		public FragmentTransaction Add(int containerViewId, Fragment fragment)
		{
			pending += () =>
			{
				fragment.Activity = activity;
				var container = activity.FindViewById<ViewGroup>(containerViewId);
				container.AddView(fragment.OnCreateView(LayoutInflater.From(activity), container, null));
			};
			return this;
		}

		/// <summary>
		/// Runs the added fragments at once and returns 0; Android schedules the transaction on the
		/// main thread and returns a negative number unless it was added to the back stack.
		/// </summary>
		public int Commit()
		{
			pending?.Invoke();
			return 0;
		}
	}

	public class Fragment
	{
		public FragmentActivity Activity { get; internal set; }

		public virtual View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) => null;
	}

	public class DialogFragment : Fragment
	{
		public virtual Dialog OnCreateDialog(Bundle savedInstanceState) => null;

		public void Show(FragmentManager manager, string tag)
		{
			Activity = manager.Activity;
			OnCreateDialog(null).Show();
		}
	}
}

namespace Android.Support.V7.Widget
{
	public class AppCompatCheckBox : CheckBox { public AppCompatCheckBox(Context c) : base(c) { } }
	public class LinearLayoutManager : RecyclerView.LayoutManager { public LinearLayoutManager(Context c) { } }

	public class RecyclerView : ViewGroup
	{
		Adapter adapter;

		public RecyclerView(Context c) : base(c) { }

		/// <summary>
		/// The layout manager is ignored in this stub; Bind creates and binds every item at once,
		/// with no recycling.
		/// </summary>
		public void SetLayoutManager(LayoutManager layout) { }
		public Adapter GetAdapter() => adapter;

		public void SetAdapter(Adapter adapter)
		{
			this.adapter = adapter;
			adapter.View = this;
			Bind();
		}

		void Bind()
		{
			RemoveAllViews();
			for (int i = 0; i < adapter.ItemCount; i++)
			{
				var holder = adapter.OnCreateViewHolder(this, adapter.GetItemViewType(i));
				adapter.OnBindViewHolder(holder, i);
				AddView(holder.ItemView);
			}
		}

		public abstract class LayoutManager { }

		public abstract class Adapter
		{
			internal RecyclerView View;

			public abstract int ItemCount { get; }
			public virtual int GetItemViewType(int position) => 0;
			public abstract ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType);
			public abstract void OnBindViewHolder(ViewHolder holder, int position);
			public void NotifyDataSetChanged() => View?.Bind();
		}

		public abstract class ViewHolder
		{
			protected ViewHolder(View itemView) => ItemView = itemView;

			public View ItemView { get; }
		}
	}
}

namespace Android.Support.Design.Widget
{
	public class TextInputLayout : LinearLayout { public TextInputLayout(Context c) : base(c) { } }
}
