namespace Infragistics.Win.CalcEngine {
    using System;
    using System.Globalization;

    // One step of a reference: "..", "." or a name with an optional scope in parentheses.
    public class RefTuple {
        public enum RefType {
            Parent,         // ".."
            ExplicitThis,   // "."
            Identifier      // name
        }

        public enum RefScope {
            Any,            // name
            All,            // name(*)
            SummaryValue,   // name()
            Identifier,     // name(text)
            Index,          // name(3)
            RelativeIndex   // name(+1), name(-1)
        }

        private RefType type;
        private string name;
        private RefScope scope;
        private int scopeIndex;
        private string scopeID;
        private bool last;

        public RefTuple(RefType type, string name, RefScope scope, int scopeIndex, string scopeID) {
            this.type = type;
            this.name = name;
            this.scope = scope;
            this.scopeIndex = scopeIndex;
            this.scopeID = scopeID;
        }

        public RefTuple(RefTuple tuple)
            : this(tuple.type, tuple.name, tuple.scope, tuple.scopeIndex, tuple.scopeID) {
            this.last = tuple.last;
        }

        public RefType Type {
            get {
                return type;
            }
        }
        public string Name {
            get {
                return name;
            }
        }
        public RefScope Scope {
            get {
                return scope;
            }
            set {
                scope = value;
            }
        }
        public int ScopeIndex {
            get {
                return scopeIndex;
            }
            set {
                scopeIndex = value;
            }
        }
        public string ScopeID {
            get {
                return scopeID;
            }
            set {
                scopeID = value;
            }
        }
        // whether this is the last step of its reference
        public bool Last {
            get {
                return last;
            }
            internal set {
                last = value;
            }
        }

        private bool IsNumericScope {
            get {
                return scope == RefScope.Index || scope == RefScope.RelativeIndex;
            }
        }

        // same kind of step naming the same element (names compare without regard to case)
        public bool IsSameIdentifier(RefTuple tuple) {
            return tuple != null && type == tuple.type &&
                   string.Compare(name, tuple.name, true, CultureInfo.InvariantCulture) == 0;
        }

        // the same element with the same scope
        public bool IsSameTuple(RefTuple tuple) {
            return IsSameIdentifier(tuple) && scope == tuple.scope &&
                   (!IsNumericScope || scopeIndex == tuple.scopeIndex) &&
                   (scope != RefScope.Identifier || string.Compare(scopeID, tuple.scopeID, true, CultureInfo.InvariantCulture) == 0);
        }

        // both scopes are indices of the same kind, and this one is at most the other's
        public bool IsNumericScopeLTE(RefTuple tuple) {
            return IsNumericScope && scope == tuple.scope && scopeIndex <= tuple.scopeIndex;
        }

        // both scopes are indices of the same kind, and this one is at least the other's
        public bool IsNumericScopeGTE(RefTuple tuple) {
            return IsNumericScope && scope == tuple.scope && scopeIndex >= tuple.scopeIndex;
        }

        // moves an index scope on to the next index; false for any other scope
        public bool IncrementScope() {
            if (!IsNumericScope)
                return false;
            scopeIndex++;
            return true;
        }

        public override string ToString() {
            switch (scope) {
                case RefScope.All:
                    return name + "(*)";
                case RefScope.SummaryValue:
                    return name + "()";
                case RefScope.Identifier:
                    return name + "(" + scopeID + ")";
                case RefScope.Index:
                    return name + "(" + scopeIndex.ToString(CultureInfo.InvariantCulture) + ")";
                case RefScope.RelativeIndex:
                    return name + "(" + scopeIndex.ToString("+0;-0;+0", CultureInfo.InvariantCulture) + ")";
                default:
                    return name;
            }
        }
    }
}
