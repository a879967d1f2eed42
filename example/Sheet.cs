// The example's sample sheet (the caller's part): a small grid exposed to formulas as RefBase elements.
// Root "book"; band "Sales" with rows 0 to 3; columns "Amount" (10, 20, 30, 40) and "Total".
using System;
using System.Collections;
using Infragistics.Win.CalcEngine;

namespace Example
{
	/// <summary>
	/// One class stands for every element: kind, row and column pick which one. Each lookup returns
	/// a new instance, so two references to one cell are different objects.
	/// </summary>
	public class Sheet : RefBase
	{
		private enum Kind { Book, Band, Row, Column, Cell }

		private static readonly string[] Columns = { "Amount", "Total" };
		private static readonly double[] Amounts = { 10, 20, 30, 40 };

		private readonly Kind kind;
		/// <summary>
		/// Row is -1 for the book, the band and columns, and column is null for the book, the band
		/// and rows; rows are only created inside 0 to 3.
		/// </summary>
		private readonly int row;
		private readonly string column;

		private Sheet(Kind kind, int row, string column)
		{
			this.kind = kind;
			this.row = row;
			this.column = column;
		}

		// The root element, "//book".
		public Sheet() : this(Kind.Book, -1, null) { }

		/// <summary>
		/// Each parent is a fresh element one level up: Cell(2, Amount) gives row Sales(2), which
		/// gives the book, whose parent is null.
		/// </summary>
		public override RefBase BaseParent
		{
			get
			{
				switch (this.kind)
				{
					case Kind.Book: return null;
					case Kind.Column: return new Sheet(Kind.Band, -1, null);
					case Kind.Cell: return new Sheet(Kind.Row, this.row, null);
					default: return new Sheet();
				}
			}
		}

		/// <summary>
		/// Rows carry their index in the name, as in "Sales(2)"; columns and cells both return the
		/// column name alone.
		/// </summary>
		public override string ElementName
		{
			get
			{
				switch (this.kind)
				{
					case Kind.Book: return "book";
					case Kind.Band: return "Sales";
					case Kind.Row: return "Sales(" + this.row + ")";
					default: return this.column;
				}
			}
		}

		public override string AbsoluteName
		{
			get { return this.kind == Kind.Book ? "//book" : base.AbsoluteName; }
		}

		public override bool IsDataReference
		{
			get { return this.kind == Kind.Cell; }
		}

		public override UltraCalcValue Value
		{
			// Only Amount cells hold numbers, read by row: Cell(2, Amount) gives 30. Total cells
			// and other elements fall back to RefBase's value.
			get { return this.kind == Kind.Cell && this.column == "Amount" ? new UltraCalcValue(Amounts[this.row]) : base.Value; }
		}

		protected override RefBase FindRoot()
		{
			return this.kind == Kind.Book ? this : base.FindRoot();
		}

		// A fully qualified reference names the book first: the book is where it starts.
		protected override IUltraCalcReference BuildReference(RefParser buildRP, bool forceDataRef)
		{
			// Relative and root-relative texts, and any text read from an element below the book,
			// take the RefBase path.
			if (this.kind != Kind.Book || !buildRP.IsFullyQualified)
				return base.BuildReference(buildRP, forceDataRef);

			// The first step must name the book, in any case, or the error names that step:
			// "//Sheet/Sales" fails on "Sheet".
			if (!Is(buildRP[0].Name, "book"))
				return this.Missing(buildRP[0].Name);
			// The enumerator is moved onto the book step checked above and handed, with this root,
			// to RefLoop.
			IEnumerator tuples = buildRP.GetEnumerator();
			tuples.MoveNext();
			return this.RefLoop(this, tuples, forceDataRef);
		}

		public override IUltraCalcReference FindItem(string name)
		{
			// From the book only Sales resolves. A column name gives the whole column from the
			// band and, from a row or cell, the cell in that row, so Amount read from Cell(2,
			// Total) is Cell(2, Amount).
			if (this.kind == Kind.Book && Is(name, "Sales"))
				return new Sheet(Kind.Band, -1, null);
			string found = ColumnNamed(name);
			if (found != null && this.kind == Kind.Band)
				return new Sheet(Kind.Column, -1, found);
			if (found != null && this.row >= 0)
				return new Sheet(Kind.Cell, this.row, found);
			return this.Missing(name);
		}

		public override IUltraCalcReference FindAll(string name)
		{
			if (this.kind == Kind.Book && Is(name, "Sales"))
				return new Sheet(Kind.Band, -1, null);
			string found = ColumnNamed(name);
			// Amount(*) read from any element but the book gives the whole column.
			return found != null && this.kind != Kind.Book ? new Sheet(Kind.Column, -1, found) : this.Missing(name + "(*)");
		}

		public override IUltraCalcReference FindSummaryItem(string name)
		{
			return new UltraCalcReferenceError(name + "()", "The sheet has no summaries.");
		}

		public override IUltraCalcReference FindItem(string name, string index)
		{
			return new UltraCalcReferenceError(name + "(" + index + ")", "Rows are named by number, not by text.");
		}

		public override IUltraCalcReference FindItem(string name, int index, bool isRelative)
		{
			if (isRelative && this.row < 0)
				return new UltraCalcReferenceError(name, "A relative index needs a row to count from.");
			// Bounds are checked before the name: from row 2, Amount(-1) gives row 1, while
			// Amount(+2) gives 4 and the error "Sales has no row 4."
			int at = isRelative ? this.row + index : index;
			if (at < 0 || at >= Amounts.Length)
				return new UltraCalcReferenceError(name, "Sales has no row " + at + ".");

			if (this.kind == Kind.Book && Is(name, "Sales"))
				return new Sheet(Kind.Row, at, null);
			string found = ColumnNamed(name);
			if (found != null && this.kind != Kind.Book)
				return new Sheet(Kind.Cell, at, found);
			return this.Missing(name);
		}

		private IUltraCalcReference Missing(string name)
		{
			return new UltraCalcReferenceError(name, "\"" + name + "\" is not found from " + this.AbsoluteName + ".");
		}

		private static string ColumnNamed(string name)
		{
			// Returns the stored spelling, so amount becomes Amount, which the exact comparison in
			// Value needs.
			foreach (string column in Columns)
				if (Is(name, column))
					return column;
			return null;
		}

		private static bool Is(string name, string other)
		{
			return string.Equals(name, other, StringComparison.OrdinalIgnoreCase);
		}
	}
}
