namespace Infragistics.Win.CalcEngine {
    using System;
    using System.Collections;
    using System.Globalization;
    using System.Text;
    using Infragistics.Shared;

    // Reads reference text into RefTuples and writes it back.
    //   "//book/Sales(3)/Amount"  fully qualified, from the root element called book
    //   "/Sales(3)/Amount"        from the root of the element that reads it
    //   "../Amount", "Amount(-1)" relative to the element that reads it
    public class RefParser : IEnumerable {
        private ArrayList tuples = new ArrayList();
        private bool isFullyQualified;
        private bool isRoot;

        public RefParser() {
        }

        public RefParser(string reference) {
            string text = reference == null ? "" : reference.Trim();
            if (text.StartsWith("//")) {
                isFullyQualified = true;
                text = text.Substring(2);
            } else if (text.StartsWith("/")) {
                isRoot = true;
                text = text.Substring(1);
            }
            if (text.Length > 0) {
                foreach (string step in text.Split('/'))
                    tuples.Add(ParseTuple(step.Trim(), reference));
                LastTuple.Last = true;
            }
        }

        // a deep copy: changing its tuples leaves the original as it was
        public RefParser(RefParser parser) {
            CopyFrom(parser);
        }

        private void CopyFrom(RefParser parser) {
            isFullyQualified = parser.isFullyQualified;
            isRoot = parser.isRoot;
            tuples.Clear();
            foreach (RefTuple tuple in parser.tuples)
                tuples.Add(new RefTuple(tuple));
        }

        // a step is "..", "." or a name, each with an optional scope in parentheses
        private static RefTuple ParseTuple(string step, string reference) {
            int open = step.IndexOf('(');
            string name = open < 0 ? step : step.Substring(0, open).Trim();
            if (name.Length == 0 || name.IndexOf(')') >= 0 || (open >= 0 && !step.EndsWith(")")))
                throw new UltraCalcException(SR.GetString("Error_RefParse", reference, step));
            RefTuple.RefType type = name == ".." ? RefTuple.RefType.Parent :
                (name == "." ? RefTuple.RefType.ExplicitThis : RefTuple.RefType.Identifier);
            if (open < 0)
                return new RefTuple(type, name, RefTuple.RefScope.Any, 0, null);

            string scope = step.Substring(open + 1, step.Length - open - 2).Trim();
            int index;
            if (scope == "*")
                return new RefTuple(type, name, RefTuple.RefScope.All, 0, null);
            if (scope.Length == 0)
                return new RefTuple(type, name, RefTuple.RefScope.SummaryValue, 0, null);
            if (int.TryParse(scope, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out index)) {
                RefTuple.RefScope indexScope = (scope[0] == '+' || scope[0] == '-') ?
                    RefTuple.RefScope.RelativeIndex : RefTuple.RefScope.Index;
                return new RefTuple(type, name, indexScope, index, null);
            }
            return new RefTuple(type, name, RefTuple.RefScope.Identifier, 0, scope);
        }

        public int TupleCount {
            get {
                return tuples.Count;
            }
        }
        public RefTuple this[int index] {
            get {
                return (RefTuple)tuples[index];
            }
        }
        public RefTuple LastTuple {
            get {
                return tuples.Count == 0 ? null : (RefTuple)tuples[tuples.Count - 1];
            }
        }
        public IEnumerator GetEnumerator() {
            return tuples.GetEnumerator();
        }

        public bool IsFullyQualified {
            get {
                return isFullyQualified;
            }
        }
        public bool IsRoot {
            get {
                return isRoot;
            }
        }
        public bool HasScopeAll {
            get {
                return HasScope(RefTuple.RefScope.All);
            }
        }
        public bool HasSummaryScope {
            get {
                return HasScope(RefTuple.RefScope.SummaryValue);
            }
        }
        private bool HasScope(RefTuple.RefScope scope) {
            foreach (RefTuple tuple in tuples)
                if (tuple.Scope == scope)
                    return true;
            return false;
        }

        /// <summary>
        /// Makes this parser otherRP read in the context of baseRP. When inheritScopes is true and both
        /// are fully qualified, each step of otherRP without a scope that names the same element as
        /// baseRP's step at the same place takes that step's scope, up to the first step where the two
        /// part; when it is false, or either is not fully qualified, this becomes a copy of otherRP.
        /// </summary>
        public void Merge(RefParser baseRP, RefParser otherRP, bool inheritScopes) {
            CopyFrom(otherRP);
            if (!inheritScopes || !baseRP.IsFullyQualified || !IsFullyQualified)
                return;
            for (int i = 0; i < TupleCount && i < baseRP.TupleCount; i++) {
                RefTuple tuple = this[i];
                RefTuple baseTuple = baseRP[i];
                if (!tuple.IsSameIdentifier(baseTuple))
                    return;
                if (tuple.Scope == RefTuple.RefScope.Any) {
                    tuple.Scope = baseTuple.Scope;
                    tuple.ScopeIndex = baseTuple.ScopeIndex;
                    tuple.ScopeID = baseTuple.ScopeID;
                } else if (!tuple.IsSameTuple(baseTuple)) {
                    return;
                }
            }
        }

        /// <summary>
        /// Turns the absolute indices of this reference into indices relative to inRP's: where a step
        /// names the same element at the same place as inRP's and both give an index, it becomes a
        /// relative index holding the difference, up to the first step where the two part. With
        /// allIndices false only the steps at inRP's own index are marked (as "(+0)"); with true, every such step is.
        /// </summary>
        public void MarkRelativeIndices(RefParser inRP, bool allIndices) {
            for (int i = 0; i < TupleCount && i < inRP.TupleCount; i++) {
                RefTuple tuple = this[i];
                RefTuple inTuple = inRP[i];
                if (!tuple.IsSameIdentifier(inTuple))
                    return;
                if (tuple.Scope == RefTuple.RefScope.Index && inTuple.Scope == RefTuple.RefScope.Index &&
                    (allIndices || tuple.ScopeIndex == inTuple.ScopeIndex)) {
                    tuple.Scope = RefTuple.RefScope.RelativeIndex;
                    tuple.ScopeIndex -= inTuple.ScopeIndex;
                }
            }
        }

        // the other reference is this one or lies under it
        public bool Contains(RefParser other) {
            return other.TupleCount >= TupleCount && Covers(other);
        }

        // the other reference has the same depth and names, each scope within this one's
        public bool IsSubset(RefParser other) {
            return other.TupleCount == TupleCount && Covers(other);
        }

        // each step of this one names the same element as the other's, with a scope that covers
        // the other's: Any and All cover every scope, any other scope only the same one
        private bool Covers(RefParser other) {
            if (isFullyQualified != other.isFullyQualified || isRoot != other.isRoot)
                return false;
            for (int i = 0; i < TupleCount; i++) {
                RefTuple tuple = this[i];
                if (!tuple.IsSameIdentifier(other[i]))
                    return false;
                if (tuple.Scope != RefTuple.RefScope.Any && tuple.Scope != RefTuple.RefScope.All &&
                    !tuple.IsSameTuple(other[i]))
                    return false;
            }
            return true;
        }

        public override string ToString() {
            StringBuilder text = new StringBuilder(isFullyQualified ? "//" : (isRoot ? "/" : ""));
            for (int i = 0; i < tuples.Count; i++) {
                if (i > 0)
                    text.Append('/');
                text.Append(tuples[i]);
            }
            return text.ToString();
        }
    }
}
