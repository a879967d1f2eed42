/*
 * Tests several shared helpers: a dictionary that combines event handlers per key, an event
 * manager with per-index enable flags and nesting counts, a name-value streamer round-tripped
 * through `BinaryFormatter`, the type check in `ObjectWrapper`, and a drop-down list box that
 * records whether an item was chosen. Private subclasses make the protected members callable from
 * the tests.
 */
using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows.Forms;
using Infragistics.Shared;
using Infragistics.Shared.Serialization;
using Infragistics.Win;
using Xunit;

namespace Infragistics.Shared.Tests
{
	public class SharedTests
	{
		[Fact]
		public void EventHandlerDictionaryCombinesAndRemovesHandlers()
		{
			// Records the order in which the handlers run.
			string calls = "";
			EventHandler a = (s, e) => calls += "a";
			EventHandler b = (s, e) => calls += "b";
			EventHandlerDictionary handlers = new EventHandlerDictionary();
			object key = new object();

			// Both handlers added under one key combine and run in the order added, giving "ab".
			handlers.AddHandler(key, a);
			handlers.AddHandler(key, b);
			((EventHandler)handlers[key])(null, EventArgs.Empty);
			Assert.Equal("ab", calls);

			// Removing a leaves only b, so one more call appends "b" to give "abb".
			handlers.RemoveHandler(key, a);
			((EventHandler)handlers[key])(null, EventArgs.Empty);
			Assert.Equal("abb", calls);

			// Setting through the indexer replaces the combined delegate, and `Dispose` empties
			// the dictionary so the lookup returns null.
			handlers[key] = a;
			Assert.Same(a, handlers[key]);
			handlers.Dispose();
			Assert.Null(handlers[key]);
		}

		private class EventManager : EventManagerBase
		{
			/// <summary>
			/// Three events give valid indexes 0 to 2, so 3 and -1 throw
			/// `ArgumentOutOfRangeException` below.
			/// </summary>
			public EventManager() : base(3) { }
			public bool IsInProgress(int index) { return this.InProgress(index); }
			public void Begin(int index) { this.IncrementInProgress(index); }
			public void End(int index) { this.DecrementInProgress(index); }
			public bool Enabled(params int[] indexes) { return this.IsEnabled(indexes); }
			public void Enable(int index, bool enabled) { this.SetEnabled(index, enabled); }
		}

		[Fact]
		public void EventManagerKeepsEnabledFlagsAndProgress()
		{
			EventManager events = new EventManager();
			Assert.True(events.AllEventsEnabled);

			events.Enable(1, false);
			// `IsEnabled` is true only if every listed index is enabled: (0, 2) passes, but (0, 1)
			// fails because 1 is off.
			Assert.True(events.Enabled(0, 2));
			Assert.False(events.Enabled(0, 1));
			Assert.False(events.AllEventsEnabled);
			// Setting `AllEventsEnabled` to true turns index 1 back on.
			events.AllEventsEnabled = true;
			Assert.True(events.Enabled(1));

			// Progress is a count: two Begin calls and one End still leave it in progress, and the
			// second End clears it.
			events.Begin(2);
			events.Begin(2);
			events.End(2);
			Assert.True(events.IsInProgress(2));
			events.End(2);
			Assert.False(events.IsInProgress(2));
			Assert.False(events.IsInProgress(0));

			Assert.Throws<ArgumentOutOfRangeException>(() => events.IsInProgress(3));
			Assert.Throws<ArgumentOutOfRangeException>(() => events.Begin(-1));
			Assert.Throws<ArgumentOutOfRangeException>(() => events.End(3));
			Assert.Throws<ArgumentOutOfRangeException>(() => events.Enabled(3));
			Assert.Throws<ArgumentOutOfRangeException>(() => events.Enable(3, true));
		}

		[Fact]
		public void ObjectStreamerRoundTripsNameValuePairs()
		{
			// The assembly name comes back through `AssemblyName`, but the last assert shows it is
			// not kept as an entry in `Dictionary`.
			ObjectStreamer streamer = new ObjectStreamer(typeof(ObjectStreamer).Assembly.FullName);
			streamer.Dictionary["Count"] = 42;
			streamer.Dictionary["Name"] = "book";
			streamer.Dictionary["When"] = new DateTime(2026, 12, 11);
			streamer.Dictionary["Size"] = new int[] { 1, 2 };
			// A null value round-trips as null.
			streamer.Dictionary["Nothing"] = null;

			BinaryFormatter formatter = new BinaryFormatter();
			MemoryStream stream = new MemoryStream();
			formatter.Serialize(stream, streamer);
			// The stream must be rewound to the start before it is deserialized.
			stream.Position = 0;
			ObjectStreamer copy = (ObjectStreamer)formatter.Deserialize(stream);

			Assert.Equal(typeof(ObjectStreamer).Assembly.FullName, copy.AssemblyName);
			Assert.Equal(42, copy.GetValue("Count"));
			Assert.Equal("book", copy.GetValue("Name"));
			Assert.Equal(new DateTime(2026, 12, 11), copy.GetValue("When"));
			Assert.Equal(new int[] { 1, 2 }, copy.GetValue("Size"));
			Assert.Null(copy.GetValue("Nothing"));
			Assert.False(copy.Dictionary.Contains("ObjectStreamerAssemblyName"));
		}

		[Fact]
		public void ObjectWrapperTakesOnlySimpleValues()
		{
			Assert.Equal(DayOfWeek.Friday, new ObjectWrapper(DayOfWeek.Friday).Value);
			// An enum value is accepted, but an array is refused with `NotSupportedException`.
			Assert.Throws<NotSupportedException>(() => new ObjectWrapper(new int[0]));
		}

		private class ListBox : DropDownListBox
		{
			public ListBox(object[] items, object defaultItem, bool sorted) : base(items, defaultItem, sorted) { }
			public void ClickItem() { this.OnClick(EventArgs.Empty); }
			public void Press(Keys key) { this.OnKeyDown(new KeyEventArgs(key)); }
		}

		[Fact]
		public void DropDownListBoxTracksWhetherAnItemWasChosen()
		{
			object[] keys = { "Gamma", "Alpha", "Beta" };
			// With sorting on, the items are ordered, and the default item is selected by value.
			ListBox sorted = new ListBox(keys, "Beta", true);
			Assert.Equal(new object[] { "Alpha", "Beta", "Gamma" }, new System.Collections.ArrayList(sorted.Items).ToArray());
			Assert.Equal("Beta", sorted.SelectedItem);
			Assert.False(sorted.WasItemClicked);
			sorted.ClickItem();
			Assert.True(sorted.WasItemClicked);

			// Without sorting, the items keep their given order, so Beta stays at index 2.
			ListBox unsorted = new ListBox(keys, "Beta", false);
			Assert.Equal(keys, new System.Collections.ArrayList(unsorted.Items).ToArray());
			Assert.Equal(2, unsorted.SelectedIndex);
			// Down only moves the selection and does not count as a choice, while Enter, like a
			// click, does.
			unsorted.Press(Keys.Down);
			Assert.False(unsorted.WasItemClicked);
			unsorted.Press(Keys.Enter);
			Assert.True(unsorted.WasItemClicked);
		}
	}
}
