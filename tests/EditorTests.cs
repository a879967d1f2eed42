/*
 * Tests the flags editor and the expandable collection converter without a designer. DropDownHost
 * stands in for the property grid: Edit points it at a property of its Settings. When the editor
 * shows its drop-down, the host runs the test's callback on the list, acting as the user, and the
 * editor's result is then compared with the expected value.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using Infragistics.Shared;
using Xunit;

namespace Infragistics.Shared.Tests
{
	public class EditorTests
	{
		public enum Plain { First, Second, Third }

		public class Settings
		{
			public FontStyle Style { get; set; }
			public Plain Choice { get; set; }
		}

		// The property grid's part: shows the drop-down and lets the user check items in it.
		private class DropDownHost : ITypeDescriptorContext, IWindowsFormsEditorService
		{
			public Settings Settings = new Settings();
			public string Property;
			public Action<CheckedListBox> User;

			public IContainer Container { get { return null; } }
			public object Instance { get { return this.Settings; } }
			public PropertyDescriptor PropertyDescriptor { get { return TypeDescriptor.GetProperties(this.Settings)[this.Property]; } }
			public bool OnComponentChanging() { return true; }
			public void OnComponentChanged() { }
			/// <summary>
			/// Returns this object for any service type it implements, so the editor finds the
			/// drop-down service through the context itself.
			/// </summary>
			public object GetService(Type serviceType) { return serviceType.IsInstanceOfType(this) ? this : null; }
			public void CloseDropDown() { }
			/// <summary>
			/// Runs the test's choices synchronously; the cast fails the test if the control is not
			/// a CheckedListBox.
			/// </summary>
			public void DropDownControl(Control control) { this.User((CheckedListBox)control); }
			public DialogResult ShowDialog(Form dialog) { return DialogResult.Cancel; }

			public object Edit(string property, object value, Action<CheckedListBox> user)
			{
				this.Property = property;
				this.User = user;
				return new FlagsEnumUITypeEditor().EditValue(this, this, value);
			}
		}

		private static int IndexOf(CheckedListBox list, string text)
		{
			for (int i = 0; i < list.Items.Count; i++)
				if (list.Items[i].ToString() == text)
					return i;
			return -1;
		}

		[Fact]
		public void FlagsEditorCombinesTheCheckedFlags()
		{
			DropDownHost host = new DropDownHost();
			object result = host.Edit("Style", FontStyle.Bold, list =>
			{
				Assert.True(list.GetItemChecked(IndexOf(list, "Bold")));
				list.SetItemChecked(IndexOf(list, "Italic"), true);
			});
			Assert.Equal(FontStyle.Bold | FontStyle.Italic, result);

			result = host.Edit("Style", FontStyle.Bold | FontStyle.Underline, list =>
			{
				list.SetItemChecked(IndexOf(list, "Bold"), false);
				// Regular is the zero flag; the test expects checking it to clear every other
				// item, Underline included, so only Regular stays checked.
				list.SetItemChecked(IndexOf(list, "Regular"), true);
				Assert.Single(list.CheckedItems);
			});
			Assert.Equal(FontStyle.Regular, result);
		}

		[Fact]
		public void FlagsEditorTreatsAPlainEnumAsASingleChoice()
		{
			DropDownHost host = new DropDownHost();
			object result = host.Edit("Choice", Plain.Second, list =>
			{
				// A non-flags enum allows a single choice, so checking Third clears Second.
				list.SetItemChecked(IndexOf(list, "Third"), true);
				Assert.Single(list.CheckedItems);
			});
			Assert.Equal(Plain.Third, result);

			// With nothing changed, the value comes back as it was given.
			Assert.Equal(Plain.Second, host.Edit("Choice", Plain.Second, list => { }));
		}

		[Fact]
		public void CollectionConverterExpandsOneEntryPerItem()
		{
			Items items = KeyedCollectionTests.Fill("One", "skip");
			PropertyDescriptorCollection props = new ExpandableCollectionConverter().GetProperties(null, items, null);

			Assert.Equal(2, props.Count);
			PropertyDescriptor first = props[0];
			// Entry names start with the item's position.
			Assert.Equal("0 - Item", first.Name);
			Assert.Same(items[0], first.GetValue(null));
			Assert.True(first.IsReadOnly);
			Assert.Equal("Collection Items", first.Category);

			Assert.True(first.CanResetValue(null));
			first.ResetValue(null);
			Assert.Equal(1, items[0].Resets);
			Assert.True(first.ShouldSerializeValue(null));
			// The second item, filled as "skip", is expected not to serialize.
			Assert.False(props[1].ShouldSerializeValue(null));

			// An empty collection yields null rather than an empty set.
			Assert.Null(new ExpandableCollectionConverter().GetProperties(null, new Items(), null));

			// null items get no entry, in a list and in a plain collection
			Item one = new Item("One");
			// Both a list and a collection that is not a list are checked; the null gets no entry
			// but still counts, so the item keeps position 1.
			foreach (ICollection withNull in new ICollection[] { new ArrayList { null, one }, new Queue(new object[] { null, one }) })
			{
				props = new ExpandableCollectionConverter().GetProperties(null, withNull, null);
				Assert.Equal(1, props.Count);
				Assert.Same(one, props.Find("1 - Item", false).GetValue(null));
			}
		}
	}
}
