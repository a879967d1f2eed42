/*
 * Tests a keyed collection of sub-objects and the collection editor the property grid uses for it.
 * Small subclasses expose the collection's protected members, and `Owner` supplies the `Items`
 * property that the editor edits. `Host` acts as the descriptor context and as both UI services.
 * Its `ShowDialog` receives the editor form first and then the key dialog, so `AddThroughEditor`
 * can run the editor's Add path without a user. The key-dialog callback set by each test decides
 * what key is entered and whether the dialog is accepted.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.Reflection;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using Infragistics.Shared;
using Xunit;

namespace Infragistics.Shared.Tests
{
	// The caller's part: a keyed collection and its items.
	public class Item : KeyedSubObjectBase
	{
		public int Resets;
		public Item() { }
		public Item(string key) : base(key) { }
		/// <summary>
		/// Exposes the protected `PrimaryCollection`; the tests show it is set by `Add` or `Insert`
		/// and becomes null again after `Remove` or `Clear`.
		/// </summary>
		public KeyedSubObjectsCollectionBase Primary { get { return this.PrimaryCollection; } }
		/// <summary>
		/// `Reset` only counts its calls in `Resets`, and `ShouldSerialize` returns false only for
		/// the key "skip".
		/// </summary>
		public void Reset() { this.Resets++; }
		public bool ShouldSerialize() { return this.Key != "skip"; }
	}

	/// <summary>
	/// Has no parameterless constructor, yet the editor test shows the editor can still create it
	/// with the entered key.
	/// </summary>
	public class KeyOnlyItem : KeyedSubObjectBase
	{
		public KeyOnlyItem(string key) : base(key) { }
	}

	public class Items : KeyedSubObjectsCollectionBase
	{
		/// <summary>
		/// False by default, which makes `AllowEmptyKeys` true; setting it gives a collection that
		/// refuses empty keys.
		/// </summary>
		public bool NoEmptyKeys;
		public override bool IsReadOnly { get { return false; } }
		protected override int InitialCapacity { get { return 4; } }
		public override bool AllowEmptyKeys { get { return !this.NoEmptyKeys; } }
		/// <summary>
		/// Each public member forwards to its protected `Internal` counterpart, which also checks
		/// keys and links or unlinks the item's primary collection.
		/// </summary>
		public int Add(Item item) { return this.InternalAdd(item); }
		public void Insert(int index, Item item) { this.InternalInsert(index, item); }
		public void Remove(Item item) { this.InternalRemove(item); }
		public void RemoveAt(int index) { this.InternalRemoveAt(index); }
		public void Clear() { this.InternalClear(); }
		public Item this[int index] { get { return (Item)this.GetItem(index); } }
	}

	/// <summary>
	/// Supplies the `Items` property that `Host.PropertyDescriptor` looks up by name.
	/// </summary>
	public class Owner
	{
		private Items items = new Items();
		public Items Items { get { return this.items; } }
	}

	public class KeyedCollectionTests
	{
		/// <summary>
		/// Adds the items in argument order, so the keys passed must be distinct ignoring case, or
		/// `Add` throws.
		/// </summary>
		internal static Items Fill(params string[] keys)
		{
			Items items = new Items();
			foreach (string key in keys)
				items.Add(new Item(key));
			return items;
		}

		[Fact]
		public void CollectionHoldsItemsByKey()
		{
			Items items = Fill("One", "Two");
			Item three = new Item("Three");
			// Inserting at 1 places Three between One and Two, giving the order One, Three, Two.
			items.Insert(1, three);

			// Key lookups ignore case, so "THREE" finds index 1 and "two" exists.
			Assert.Equal(1, items.IndexOf("THREE"));
			Assert.True(items.Exists("two"));
			Assert.False(items.Exists("four"));
			Assert.True(items.Contains(three));
			Assert.Same(items, three.Primary);

			List<string> keys = new List<string>();
			foreach (Item item in items)
				keys.Add(item.Key);
			Assert.Equal(new[] { "One", "Three", "Two" }, keys);

			IKeyedSubObject[] copy = new IKeyedSubObject[3];
			items.CopyTo(copy, 0);
			Assert.Same(three, copy[1]);

			// `All` returns an array whose runtime type is `IKeyedSubObject[]`, taken here before
			// the removals so it can restore them.
			object[] all = items.All;
			Assert.IsType<IKeyedSubObject[]>(all);
			items.Remove(three);
			Assert.Null(three.Primary);
			items.RemoveAt(0);
			Assert.Equal("Two", items[0].Key);

			// Assigning the saved array puts back all three items in their old order, so "two" is
			// again at index 2.
			items.All = all;
			Assert.Equal(3, items.Count);
			Assert.Equal(2, items.IndexOf("two"));

			// Kept so the test can check that `Clear` unlinks each item from the collection.
			Item first = items[0];
			items.Clear();
			Assert.Empty(items);
			Assert.Null(first.Primary);
		}

		[Fact]
		public void DuplicateAndEmptyKeysAreRefused()
		{
			Items items = Fill("One");
			// The duplicate check ignores case, so "ONE" clashes with "One" and the collection
			// keeps its single item.
			ArgumentException duplicate = Assert.Throws<ArgumentException>(() => items.Add(new Item("ONE")));
			Assert.StartsWith("An item with this key already exists", duplicate.Message);
			Assert.Single(items);

			// Empty keys are allowed here and are not checked for duplicates, so two empty keys
			// are both accepted.
			items.Add(new Item(""));
			items.Add(new Item(""));

			Items strict = new Items { NoEmptyKeys = true };
			// The parameterless `Item` has an empty key, which the strict collection refuses; a
			// null item throws `ArgumentNullException` instead.
			ArgumentException empty = Assert.Throws<ArgumentException>(() => strict.Add(new Item()));
			Assert.StartsWith("The key cannot be empty", empty.Message);
			Assert.Throws<ArgumentNullException>(() => strict.Add(null));
		}

		[Fact]
		public void RenamingKeyIsCheckedAgainstItsCollectionAndNotified()
		{
			Items items = Fill("One", "Two");
			Item two = items[1];
			List<SubObjectBase.NotifyId> changes = new List<SubObjectBase.NotifyId>();
			two.SubObjectPropChanged += (sender, id) => changes.Add(id);

			// A rename is checked case-insensitively against the other keys in the item's
			// collection; a rejected rename keeps the old key and raises no notification.
			Assert.Throws<ArgumentException>(() => two.Key = "one");
			Assert.Equal("Two", two.Key);
			Assert.Empty(changes);

			// Changing only the case of its own key is allowed, raises one Key notification and
			// leaves the item at index 1.
			two.Key = "TWO";
			Assert.Equal(SubObjectBase.NotifyId.Key, Assert.Single(changes));
			Assert.Equal(1, items.IndexOf("two"));

			items.Remove(two);
			// Once removed, the item has no collection, so "One" no longer clashes.
			two.Key = "One";
			Assert.Equal("One", two.Key);
		}

		// The host's part: the property grid's services around a collection editor.
		private class TestEditor : KeyedSubObjectsCollectionBase.KeyedSubObjectsCollectionEditor
		{
			public TestEditor() : base(typeof(Items)) { }
			/// <summary>
			/// Exposes the protected `CreateInstance`, the method the editor's Add button calls.
			/// </summary>
			public object Create(Type itemType) { return this.CreateInstance(itemType); }
		}

		/// <summary>
		/// One object serves as the descriptor context and as both services; `GetService` returns
		/// itself for any interface it implements and null otherwise.
		/// </summary>
		private class Host : ITypeDescriptorContext, IWindowsFormsEditorService, IUIService
		{
			public Owner Owner = new Owner();
			public Func<Form, DialogResult> OnKeyDialog;
			public Action OnEditorForm;

			public IContainer Container { get { return null; } }
			public object Instance { get { return this.Owner; } }
			public PropertyDescriptor PropertyDescriptor { get { return TypeDescriptor.GetProperties(this.Owner)["Items"]; } }
			public bool OnComponentChanging() { return true; }
			public void OnComponentChanged() { }
			public object GetService(Type serviceType) { return serviceType.IsInstanceOfType(this) ? this : null; }

			public DialogResult ShowDialog(Form dialog)
			{
				if (this.OnEditorForm != null)
				{
					// Cleared before the call, so the nested `ShowDialog` raised by
					// `CreateInstance` for the key dialog goes to `OnKeyDialog`; the editor form
					// is then cancelled.
					Action onEditorForm = this.OnEditorForm;
					this.OnEditorForm = null;
					onEditorForm();
					return DialogResult.Cancel;
				}
				return this.OnKeyDialog(dialog);
			}
			public void CloseDropDown() { }
			public void DropDownControl(Control control) { }

			public IDictionary Styles { get { return new Hashtable(); } }
			public bool CanShowComponentEditor(object component) { return false; }
			public IWin32Window GetDialogOwnerWindow() { return null; }
			public void SetUIDirty() { }
			public bool ShowComponentEditor(object component, IWin32Window parent) { return false; }
			public void ShowError(string message) { }
			public void ShowError(Exception ex) { }
			public void ShowError(Exception ex, string message) { }
			public void ShowMessage(string message) { }
			public void ShowMessage(string message, string caption) { }
			public DialogResult ShowMessage(string message, string caption, MessageBoxButtons buttons) { return DialogResult.OK; }
			public bool ShowToolWindow(Guid toolWindow) { return false; }
		}

		// Runs the editor as the property grid does and adds an item the way its Add button does.
		private static object AddThroughEditor(Host host, Type itemType)
		{
			// Returns what `CreateInstance` produced inside the editor form, or null if nothing
			// was created.
			TestEditor editor = new TestEditor();
			object created = null;
			host.OnEditorForm = () => created = editor.Create(itemType);
			editor.EditValue(host, host, host.Owner.Items);
			return created;
		}

		private static TextBox KeyBox(Form dialog)
		{
			// Searches nested controls by name and takes the first match; it throws if the key box
			// is absent.
			return (TextBox)dialog.Controls.Find("txtNewKey", true)[0];
		}

		[Fact]
		public void EditorAsksForTheKeyOfANewItem()
		{
			Host host = new Host();
			host.Owner.Items.Add(new Item("One"));
			string title = null;
			host.OnKeyDialog = dialog =>
			{
				title = dialog.Text;
				KeyBox(dialog).Text = "Two";
				return DialogResult.OK;
			};

			Item item = (Item)AddThroughEditor(host, typeof(Item));
			Assert.Equal("New Item", title);
			Assert.Equal("Two", item.Key);

			// The same callback enters "Two" again, and the type without a parameterless
			// constructor still receives that key.
			KeyOnlyItem keyOnly = (KeyOnlyItem)AddThroughEditor(host, typeof(KeyOnlyItem));
			Assert.Equal("Two", keyOnly.Key);

			host.OnKeyDialog = dialog => DialogResult.Cancel;
			// Cancelling the key dialog makes `CreateInstance` return null.
			Assert.Null(AddThroughEditor(host, typeof(Item)));
		}

		[Fact]
		public void KeyDialogShowsTheCollectionsErrorForADuplicateKey()
		{
			Host host = new Host();
			host.Owner.Items.Add(new Item("One"));
			string error = null;
			host.OnKeyDialog = dialog =>
			{
				dialog.Show();
				TextBox box = KeyBox(dialog);
				// "one" clashes with the existing "One" ignoring case, so validation fails.
				box.Text = "one";
				Assert.False(dialog.ValidateChildren());
				// The error provider is read through reflection from a private field, and the
				// error is set on the label, not on the text box.
				ErrorProvider errors = (ErrorProvider)dialog.GetType()
					.GetField("errorProvider", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(dialog);
				error = errors.GetError(dialog.Controls.Find("lblNewKey", true)[0]);
				// A unique key passes validation and ends up as the new item's key.
				box.Text = "Three";
				Assert.True(dialog.ValidateChildren());
				return DialogResult.OK;
			};

			Item item = (Item)AddThroughEditor(host, typeof(Item));
			Assert.StartsWith("An item with this key already exists", error);
			Assert.Equal("Three", item.Key);
		}
	}
}
