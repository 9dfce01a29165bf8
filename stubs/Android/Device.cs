// Stand-in for Android: the text-mode device that runs the app (see the README).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Android.Content;
using Android.Views;
using Android.Widget;

namespace Android.App
{
	/// <summary>
	/// Runs the app's launcher activity on the calling thread, the UI thread, and prints the top
	/// screen after each command once the UI queue is idle.
	/// </summary>
	public static class Device
	{
		internal static Looper Ui;
		internal static readonly List<Dialog> Dialogs = new List<Dialog>();
		static Type resource;

		public static void Run(Assembly app, TextReader input, TextWriter output)
		{
			resource = app.GetTypes().First(t => t.Name == "Resource");
			var previous = SynchronizationContext.Current;
			SynchronizationContext.SetSynchronizationContext(Ui = new Looper());
			Dialogs.Clear();
			try
			{
				Activity.Launch(new Intent(null, app.GetTypes().First(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true)));
				for (var line = ""; line != null && Activity.Stack.Count > 0; line = input.ReadLine())
				{
					Execute(line.Trim(), output);
					Ui.Idle();
					if (Activity.Stack.Count > 0)
						Print(output);
				}
			}
			finally
			{
				for (int i = Activity.Stack.Count - 1; i >= 0; i--)
					Activity.Stack[i].Destroy();
				Activity.Stack.Clear();
				SynchronizationContext.SetSynchronizationContext(previous);
			}
		}

		internal static int Value(string kind, string name) => (int) resource.GetNestedType(kind).GetField(name).GetValue(null);

		internal static string Name(string kind, int value) => resource.GetNestedType(kind).GetFields().FirstOrDefault(f => (int) f.GetValue(null) == value)?.Name;

		static void Execute(string line, TextWriter output)
		{
			var p = line.Split(' ', 3);
			var dialog = Dialogs.LastOrDefault();
			switch (p[0])
			{
				case "":
					break;
				case "tap":
					Find(p[1], output)?.Tap();
					break;
				case "select":
					(Find(p[1], output) as Spinner)?.Select(int.Parse(p[2]));
					break;
				case "type":
					if (Find(p[1], output) is TextView text)
						text.Text = p.Length > 2 ? p[2] : "";
					break;
				case "time":
					var time = TimeSpan.Parse(p[1], CultureInfo.InvariantCulture);
					(dialog as TimePickerDialog)?.Set(time.Hours, time.Minutes);
					break;
				case "ok":
					dialog?.Ok();
					break;
				case "back":
					if (dialog == null)
						Activity.Stack.Last().Finish();
					dialog?.Dismiss();
					break;
				case "wait":
					Ui.Pump(TimeSpan.FromSeconds(double.Parse(p[1], CultureInfo.InvariantCulture)));
					break;
				default:
					output.WriteLine("! unknown command: " + line);
					break;
			}
		}

		static View Find(string label, TextWriter output)
		{
			var view = Dialogs.Count > 0 ? null : Screen().FirstOrDefault(s => s.Label == label).View;
			if (view == null)
				output.WriteLine(Dialogs.Count > 0 ? "! a dialog is open" : "! no view " + label);
			return view;
		}

		static List<(View View, string Label)> Screen()
		{
			var views = Activity.Stack.Last().Content.Tree(true).Where(v => v.Id != 0 || v is TextView { Text.Length: > 0 }).ToList();
			var names = views.Select(v => v.Id == 0 ? null : Name("Id", v.Id)).ToList();
			return views.Select((v, i) => (v, names[i] == null || names.Count(n => n == names[i]) == 1
				? names[i] : names[i] + "#" + (names.Take(i).Count(n => n == names[i]) + 1))).ToList();
		}

		static void Print(TextWriter output)
		{
			output.WriteLine("== " + Activity.Stack.Last().GetType().Name);
			foreach (var (v, label) in Screen())
				output.WriteLine((v.GetType().Name + (label == null ? "" : " " + label) + v.Describe()
					+ (v.Enabled ? "" : " [disabled]") + (v is CompoundButton { Checked: true } ? " [checked]" : "")).Replace("\n", "\\n"));
			foreach (var d in Dialogs)
				output.WriteLine(("-- dialog " + d.Describe()).Replace("\n", "\\n"));
		}
	}

	/// <summary>
	/// The main looper. Running async void methods are counted, so that the device waits for the
	/// network work they started.
	/// </summary>
	sealed class Looper : SynchronizationContext
	{
		readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
		int operations;

		public override void Post(SendOrPostCallback d, object state) => queue.Add(() => d(state));
		public override void OperationStarted() => Interlocked.Increment(ref operations);

		public override void OperationCompleted()
		{
			Interlocked.Decrement(ref operations);
			queue.Add(() => { });
		}

		internal void Idle()
		{
			while (queue.TryTake(out var work, Volatile.Read(ref operations) > 0 ? -1 : 0))
				work();
		}

		internal void Pump(TimeSpan time)
		{
			var end = DateTime.UtcNow + time;
			for (TimeSpan left; (left = end - DateTime.UtcNow) > TimeSpan.Zero;)
				if (queue.TryTake(out var work, left))
					work();
			Idle();
		}
	}
}
