// The example program: one window that plays the caller's part of the library.
using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;
using Infragistics.Shared;
using Infragistics.Win;
using Infragistics.Win.CalcEngine;

namespace Example
{
	// A keyed item of the sample collection.
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public class Column : KeyedSubObjectBase
	{
		public Column() { }
		public Column(string key) : base(key) { }
	}

	// The sample keyed collection; Mono's CollectionEditor writes items back through IList
	// and finds the item type through the int indexer.
	public class Columns : KeyedSubObjectsCollectionBase, IList
	{
		public override bool IsReadOnly { get { return false; } }
		protected override int InitialCapacity { get { return 4; } }
		/// <summary>
		/// The cast fails with InvalidCastException for any item that is not a Column, such as one
		/// added through IList as another IKeyedSubObject type.
		/// </summary>
		public Column this[int index] { get { return (Column)this.GetItem(index); } }
		public int Add(Column column) { return this.InternalAdd(column); }

		object IList.this[int index]
		{
			get { return this.GetItem(index); }
			// Removing before inserting keeps the new item at index: inserting first would push
			// the old item to index + 1, and the removal at index would then drop the new one.
			set { this.InternalRemoveAt(index); this.InternalInsert(index, (IKeyedSubObject)value); }
		}
		bool IList.IsFixedSize { get { return false; } }
		int IList.Add(object value) { return this.InternalAdd((IKeyedSubObject)value); }
		void IList.Clear() { this.InternalClear(); }
		void IList.Insert(int index, object value) { this.InternalInsert(index, (IKeyedSubObject)value); }
		void IList.Remove(object value) { this.InternalRemove((IKeyedSubObject)value); }
		void IList.RemoveAt(int index) { this.InternalRemoveAt(index); }
	}

	// Mono's CollectionEditor adds whatever CreateInstance returns, even the null that stands for
	// Cancel in the key dialog; an exception is what it skips, showing its message.
	public class ColumnsEditor : KeyedSubObjectsCollectionBase.KeyedSubObjectsCollectionEditor
	{
		public ColumnsEditor(Type type) : base(type) { }

		protected override object CreateInstance(Type itemType)
		{
			object column = base.CreateInstance(itemType);
			if (column == null)
				throw new CheckoutException("No column was added.");
			return column;
		}
	}

	// The object shown in the property grid.
	public class Sample
	{
		/// <summary>
		/// The collection is created with the object, and Columns has no setter, so the grid and
		/// its editor change this one collection instead of replacing it.
		/// </summary>
		private Columns columns = new Columns();

		public Sample()
		{
			// The keys take indices 0, 1 and 2 in this order, and the form copies them into its
			// list box in that order.
			foreach (string key in new string[] { "Amount", "Total", "Price" })
				this.columns.Add(new Column(key));
		}

		/// <summary>
		/// FontStyle is a flags enum, so the grid edits it as a set of styles; the default is Bold
		/// alone.
		/// </summary>
		[Editor(typeof(FlagsEnumUITypeEditor), typeof(UITypeEditor))]
		public FontStyle Style { get; set; } = FontStyle.Bold;

		[Editor(typeof(ColumnsEditor), typeof(UITypeEditor))]
		[TypeConverter(typeof(ExpandableCollectionConverter))]
		public Columns Columns { get { return this.columns; } }
	}

	public class MainForm : Form
	{
		private Sample sample = new Sample();
		private DropDownListBox keys;
		private Label chosen = new Label();
		/// <summary>
		/// This element is built once and is what every reference typed in the box is read relative
		/// to; its AbsoluteName is shown in the prompt.
		/// </summary>
		private RefBase cell = (RefBase)new Sheet().CreateReference("//book/Sales(2)/Total");
		private TextBox formula = new TextBox();
		private Label result = new Label();

		public MainForm()
		{
			this.Text = "Infragistics.Shared example";
			this.ClientSize = new Size(640, 420);

			PropertyGrid grid = new PropertyGrid();
			grid.SelectedObject = this.sample;
			grid.SetBounds(8, 8, 380, 404);

			// The keys are copied once here, so keys added, renamed or removed later in the grid
			// do not reach the list box.
			object[] items = new object[this.sample.Columns.Count];
			for (int i = 0; i < items.Length; i++)
				items[i] = this.sample.Columns[i].Key;

			this.keys = new DropDownListBox(items, "Total");
			this.keys.BorderStyle = BorderStyle.FixedSingle;
			this.keys.SetBounds(400, 8, 232, 80);
			this.keys.Click += new EventHandler(this.OnKeyClick);

			this.chosen.SetBounds(400, 96, 232, 20);
			this.chosen.Text = "Chosen: (none)";

			Label prompt = new Label();
			prompt.SetBounds(400, 136, 232, 20);
			prompt.Text = "Reference from " + this.cell.AbsoluteName + ":";
			this.formula.SetBounds(400, 158, 232, 20);
			this.formula.KeyDown += new KeyEventHandler(this.OnFormulaKeyDown);
			this.result.SetBounds(400, 186, 232, 226);

			this.Controls.AddRange(new Control[] { grid, this.keys, this.chosen, prompt, this.formula, this.result });
		}

		// A reference, or two joined by " : " for a range, read from the cell //book/Sales(2)/Total.
		private void OnFormulaKeyDown(object sender, KeyEventArgs e)
		{
			// Only Enter reads the box; other keys just edit the text.
			if (e.KeyCode != Keys.Enter)
				return;

			string text = this.formula.Text;
			// Only the spaced separator splits: "Amount(0) : Amount(3)" finds it at 9 and reads
			// "Amount(0)" and "Amount(3)", while "Amount(0):Amount(3)" goes whole to
			// CreateReference.
			int colon = text.IndexOf(" : ");
			IUltraCalcReference found = colon < 0 ? this.cell.CreateReference(text)
				: this.cell.CreateRange(text.Substring(0, colon), text.Substring(colon + 3));

			// A reference that cannot be resolved comes back as an UltraCalcReferenceError object
			// rather than an exception, and its message replaces the result.
			if (found is UltraCalcReferenceError)
			{
				this.result.Text = ((UltraCalcReferenceError)found).Message;
				return;
			}

			string lines = "";
			// A range is enumerated for its elements; any single reference is wrapped in a
			// one-item array so the same loop writes its one line.
			foreach (RefBase element in found is RefRange ? (IEnumerable)found : new object[] { found })
				lines += element.AbsoluteName + " = " + element.Value.Value + Environment.NewLine;
			this.result.Text = lines;
		}

		private void OnKeyClick(object sender, EventArgs e)
		{
			// Clicks that the list box does not report as landing on an item leave the last choice
			// shown.
			if (this.keys.WasItemClicked)
				this.chosen.Text = "Chosen: " + this.keys.SelectedItem;
		}
	}

	public static class Program
	{
		[STAThread]
		public static void Main()
		{
			// Visual styles apply only to controls created after this call, so it precedes
			// creating the form.
			Application.EnableVisualStyles();
			Application.Run(new MainForm());
		}
	}
}
