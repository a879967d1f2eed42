/*
 * Checks calculation-engine references against a sample sheet whose Sales rows, as the assertions
 * expect, hold Amount 10, 20, 30 and 40 at rows 0 to 3. Relative text is resolved from one cell,
 * Sales(2)/Total, so relative steps and indices start from row 2. The helpers below check and
 * unwrap the result type each test expects.
 */
using System.Collections.Generic;
using Example;
using Infragistics.Win.CalcEngine;
using Xunit;

namespace Infragistics.Shared.Tests
{
	public class CalcEngineTests
	{
		private static readonly RefBase Book = new Sheet();
		/// <summary>
		/// The cell that relative references below are read from: row 2, column Total.
		/// </summary>
		private static readonly RefBase Cell = (RefBase)Book.CreateReference("//book/Sales(2)/Total");

		private static RefBase Ref(string text)
		{
			// Fails the test when the text yields something other than a RefBase, such as an error
			// reference.
			IUltraCalcReference found = Cell.CreateReference(text);
			Assert.IsAssignableFrom<RefBase>(found);
			return (RefBase)found;
		}

		private static string Error(IUltraCalcReference found)
		{
			return Assert.IsType<UltraCalcReferenceError>(found).Message;
		}

		private static List<object> Values(IUltraCalcReference range)
		{
			List<object> values = new List<object>();
			// Fails unless the range is a RefRange, then collects the element values in
			// enumeration order.
			foreach (RefBase element in Assert.IsType<RefRange>(range))
				values.Add(element.Value.Value);
			return values;
		}

		[Fact]
		public void ReferencesResolveFromACell()
		{
			RefBase amount = Ref("Amount");
			Assert.Equal("//book/Sales(2)/Amount", amount.AbsoluteName);
			Assert.Equal(30.0, amount.Value.Value);
			// Row 2 minus one is row 1, whose Amount is 20.
			Assert.Equal(20.0, Ref("Amount(-1)").Value.Value);
			Assert.Equal(40.0, Ref("//book/Sales(3)/Amount").Value.Value);
			Assert.Equal(10.0, Ref("//book/Sales/Amount(0)").Value.Value);
			Assert.Equal(30.0, Ref("../Amount").Value.Value);
			Assert.Equal(20.0, Ref("/Sales(1)/Amount").Value.Value);
			Assert.Equal(10.0, Ref("amount(0)").Value.Value);
			Assert.Equal("//book/Sales/Amount", Ref("//book/Sales/Amount(*)").AbsoluteName);
			// The expected text is what UltraCalcErrorValue writes for code Value: "#" + "VALUE" +
			// "!".
			Assert.Equal("#VALUE!", Ref("..").Value.Value.ToString());
		}

		[Fact]
		public void ReferencesThatCannotBeMadeGiveErrors()
		{
			Assert.Contains("\"Nothing\" is not found", Error(Cell.CreateReference("Nothing")));
			Assert.Contains("malformed", Error(Cell.CreateReference("")));
			Assert.Contains("(*)", Error(Cell.CreateReference("Amount(*)/Total")));
			Assert.Contains("summaries", Error(Cell.CreateReference("Amount()")));
			Assert.Contains("by number", Error(Cell.CreateReference("Amount(first)")));
			// From row 2, +2 reaches row 4, past the last row, 3.
			Assert.Contains("no row 4", Error(Cell.CreateReference("Amount(+2)")));
			Assert.Contains("cannot be read", Error(Cell.CreateReference("Amount(1")));
			Assert.Contains("parent step cannot have the scope", Error(Cell.CreateReference("..(1)/Amount")));
			Assert.Contains("explicit \".\"", Error(Cell.CreateReference("./Amount")));
			Assert.Contains("\"shop\" is not found", Error(Cell.CreateReference("//shop/Sales")));
		}

		[Fact]
		public void RangesEnumerateTheirCells()
		{
			IUltraCalcReference rows = Cell.CreateRange("//book/Sales(1)/Amount", "//book/Sales(3)/Amount");
			Assert.Equal(new object[] { 20.0, 30.0, 40.0 }, Values(rows));
			// Bounds given high to low still enumerate from the lower row up.
			Assert.Equal(new object[] { 20.0, 30.0, 40.0 }, Values(Cell.CreateRange("//book/Sales/Amount(3)", "//book/Sales/Amount(1)")));
			Assert.Equal(new object[] { 10.0, 20.0 }, Values(Cell.CreateRange("//book/Sales/Amount(0)", "//book/Sales/Amount(1)")));
			// Relative bounds are read from row 2: Amount(-1) is row 1 and Amount is row 2.
			Assert.Equal(new object[] { 20.0, 30.0 }, Values(Cell.CreateRange("Amount(-1)", "Amount")));

			RefBase range = (RefBase)rows;
			Assert.True(range.ContainsReference(Ref("Amount")));
			// Row 0 lies before the range's rows 1 to 3, and Cell is in the Total column.
			Assert.False(range.ContainsReference(Ref("Amount(0)")));
			Assert.False(range.ContainsReference(Cell));
			Assert.True(range.ContainsReference(new UCReference(Ref("Amount"))));

			// Mismatched bounds give an error reference instead of throwing, so the checks read
			// its message.
			Assert.Contains("same number of steps", Error(Cell.CreateRange("//book/Sales(1)/Amount", "//book/Sales(3)")));
			Assert.Contains("same element", Error(Cell.CreateRange("//book/Sales(1)/Amount", "//book/Sales(3)/Total")));
			Assert.IsType<UltraCalcReferenceError>(Cell.CreateRange("Nothing", "Amount"));
		}

		[Fact]
		public void AColumnIsResolvedInTheContextOfACell()
		{
			RefBase column = Ref("//book/Sales/Amount");
			// The column has no row scope, so resolving it from Sales(3)/Total takes row 3, whose
			// Amount is 40.
			IUltraCalcReference resolved = Ref("//book/Sales(3)/Total").ResolveReference(column, default(ResolveReferenceType));
			Assert.Equal("//book/Sales(3)/Amount", resolved.AbsoluteName);
			Assert.Equal(40.0, ((RefBase)resolved).Value.Value);

			Assert.Equal("//book/Sales(2)/Amount", Cell.ResolveReference(Ref("//book/Sales(2)/Amount"), default(ResolveReferenceType)).AbsoluteName);
			Assert.Equal("//book/Sales(1)/Total", Cell.ResolveReference(Ref("Total(-1)"), default(ResolveReferenceType)).AbsoluteName);
		}

		[Fact]
		public void ReferencesContainAndEqualTheirElements()
		{
			RefBase column = Ref("//book/Sales/Amount");
			RefBase amount = Ref("//book/Sales(1)/Amount");
			Assert.True(column.ContainsReference(amount));
			Assert.False(column.ContainsReference(Cell));
			// A shorter reference contains the references beneath it but, with a different depth,
			// is not their subset.
			Assert.True(Ref("/Sales(1)").ContainsReference(amount));
			Assert.False(amount.ContainsReference(column));

			Assert.True(column.IsSubsetReference(amount));
			Assert.False(amount.IsSubsetReference(column));
			Assert.False(Ref("/Sales(1)").IsSubsetReference(amount));

			Assert.Equal(amount.WrappedReference, amount);
			Assert.NotEqual(Ref("Amount"), amount);
			Assert.True(column.ContainsReference(new UCReference(new UCReference(amount))));
		}

		[Fact]
		public void ParserWritesBackWhatItReads()
		{
			// Covers each step kind and each scope, with book as the unscoped Any form; relative
			// indices keep their sign when written back.
			const string text = "//book/Sales(+1)/../.(-2)/Amount(*)/Total()/Price(id)/Tax(3)";
			RefParser parser = new RefParser(text);
			Assert.Equal(text, parser.ToString());
			Assert.Equal(text, new RefParser(parser.ToString()).ToString());
			Assert.True(parser.HasScopeAll);
			Assert.True(parser.HasSummaryScope);
			Assert.True(parser.LastTuple.Last);

			RefParser copy = new RefParser(parser);
			// The copy is deep: raising its +1 to +2 leaves the original's step untouched.
			copy[1].IncrementScope();
			Assert.Equal("Sales(+2)", copy[1].ToString());
			Assert.Equal("Sales(+1)", parser[1].ToString());
			Assert.Equal("/Sales/Amount", new RefParser(" /Sales / Amount ").ToString());
		}

		[Fact]
		public void RelativeIndicesAreMarkedAgainstAnotherReference()
		{
			RefBase amount = Ref("//book/Sales(2)/Amount");
			amount.MarkRelativeIndices(Cell);
			// Same row as Cell, so 2 − 2 is written as +0; the row 1 reference below stays
			// absolute, as RefParser.MarkRelativeIndices leaves it with allIndices false.
			Assert.Equal("//book/Sales(+0)/Amount", amount.NormalizedAbsoluteName);

			RefBase other = Ref("//book/Sales(1)/Amount");
			other.MarkRelativeIndices(Cell);
			Assert.Equal("//book/Sales(1)/Amount", other.NormalizedAbsoluteName);

			RefBase range = (RefBase)Cell.CreateRange("//book/Sales(3)/Amount", "//book/Sales(0)/Amount");
			range.MarkRelativeIndices(Cell);
			// The range's parsed reference holds its first bound, Sales(3), and is marked even
			// though its row differs from Cell's: 3 − 2 gives +1.
			Assert.Equal("//book/Sales(+1)/Amount", range.ParsedReference.ToString());
		}
	}
}
