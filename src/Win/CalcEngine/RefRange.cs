/*
 * Represents a range between two references whose paths differ only in their final scope. The
 * constructor validates that the two paths line up tuple by tuple. On first need, each end is
 * normalized by moving a trailing index up one tuple, and the two ends are ordered so
 * normalizedFrom holds the lower scope. Contains compares a target path's scope at one check
 * position against the two normalized ends. The nested enumerator walks from the lower end by
 * incrementing that scope until Contains fails. Navigation lookups are not supported on the range
 * itself, and resolution and parent navigation go through the from end.
 */
namespace Infragistics.Win.CalcEngine {
    using System;
    using System.Collections;
    using Infragistics.Shared;

    /// <summary>
    /// The range is its own reference collection and enumerable, and its data is read through
    /// enumeration.
    /// </summary>
    public class RefRange : RefBase, IUltraCalcReferenceCollection, IEnumerable {
        protected RefBase from;
        protected RefBase to;
        /// <summary>
        /// Normalized and ordered copies of the ends; they are null until VerifyNormalized
        /// succeeds.
        /// </summary>
        protected RefBase normalizedFrom;
        protected RefBase normalizedTo;
        /// <summary>
        /// Set only at the end of a successful Normalize, so a failed attempt is retried on the
        /// next access.
        /// </summary>
        private bool isNormalized = false;

        public RefRange(RefBase from, RefBase to) {
            if (from == null)
                throw new UltraCalcException(SR.GetString("Error_RangeFromNull"));
            if (to == null)
                throw new UltraCalcException(SR.GetString("Error_RangeToNull"));

            this.from = from;
            this.to = to;
            // Validation runs in the constructor, so a range whose ends don't line up can never be
            // built.
            Validate();
        }

        /// <summary>
        /// Exceptions from normalization are swallowed. Callers then see null normalized ends, and
        /// Contains reports false because isNormalized stays false.
        /// </summary>
        private void VerifyNormalized() {
            if (!isNormalized) {
                RefParser fromRP = from.ParsedReference;
                RefParser toRP = to.ParsedReference;

                try {
                    Normalize(fromRP, toRP);
                } catch {}
            }
        }

        public RefBase FromBase {
            get {
                return from;
            }
        }
        public RefBase NormalizedFromBase {
            get {
                VerifyNormalized();
                return normalizedFrom;
            }
        }
        public IUltraCalcReference FromRef {
            get {
                return from;
            }
        }
        public IUltraCalcReference NormalizedFromRef {
            get {
                VerifyNormalized();
                return normalizedFrom;
            }
        }
        public RefBase ToBase {
            get {
                return to;
            }
        }
        public RefBase NormalizedToBase {
            get {
                VerifyNormalized();
                return normalizedTo;
            }
        }
        public IUltraCalcReference ToRef {
            get {
                return to;
            }
        }
        public IUltraCalcReference NormalizedToRef {
            get {
                VerifyNormalized();
                return normalizedTo;
            }
        }

        /// <summary>
        /// Both paths need the same tuple count. Tuples before the second-to-last must match fully,
        /// scope included, and only the identifiers must match from there on. For example, with
        /// three tuples, tuple 0 must be the same tuple while tuples 1 and 2 need only the same
        /// names. A scope-all on either side relaxes every tuple to an identifier match.
        /// </summary>
        protected virtual void Validate() {
            RefParser fromRP = from.ParsedReference;
            RefParser toRP = to.ParsedReference;
            bool hasScopeAll = fromRP.HasScopeAll || toRP.HasScopeAll;
            if (fromRP.TupleCount != toRP.TupleCount)
                throw new UltraCalcException(SR.GetString("Error_RangeValidateCount", fromRP.TupleCount, toRP.TupleCount));
            int i = 0;
            foreach (RefTuple fromTuple in fromRP) {
                RefTuple toTuple = toRP[i];
                if (fromTuple.Last) { // VALIDATE [Last]
                    if (!fromTuple.IsSameIdentifier(toTuple))
                        throw new UltraCalcException(SR.GetString("Error_RangeLast", fromTuple.ToString(), toTuple.ToString()));
                    // Returning at the last tuple ends validation, so the index i+1 lookup is only
                    // made for tuples before the last.
                    return;
                } else if (toRP[i+1].Last || hasScopeAll) { // VALIDATE [scope]:[...]
                    if (!fromTuple.IsSameIdentifier(toTuple))
                        throw new UltraCalcException(SR.GetString("Error_RangeTuple", fromTuple.ToString(), toTuple.ToString()));
                } else { // VALIDATE [scope][index]:[scope][index]...
	                if (!fromTuple.IsSameTuple(toTuple))
	                    throw new UltraCalcException(SR.GetString("Error_RangeTuple", fromTuple.ToString(), toTuple.ToString()));
                }
                i++;
            }
        }

        /// <summary>
        /// Each end is normalized, re-created as a reference from its normalized text, then placed
        /// so normalizedFrom is the lower end.
        /// </summary>
        private void Normalize(RefParser fromRP, RefParser toRP) {
            RefParser normalizedFromRP = null;
            NormalizeOne(fromRP, ref normalizedFromRP);
            RefParser normalizedToRP = null;
            NormalizeOne(toRP, ref normalizedToRP);

            IUltraCalcReference normalizedFromRef = CreateReference(normalizedFromRP.ToString());
            if (!(normalizedFromRef is RefBase))
                throw new UltraCalcException(SR.GetString("Error_RangeFromRefBase", normalizedFromRef.ToString()));
            IUltraCalcReference normalizedToRef = CreateReference(normalizedToRP.ToString());
            if (!(normalizedToRef is RefBase))
                throw new UltraCalcException(SR.GetString("Error_RangeFromRefBase", normalizedToRef.ToString()));

            // With a scope-all on the to side, whether or not the from side has one too, the order
            // is kept. When only the from side has scope-all, the ends are swapped.
            if (fromRP.HasScopeAll || toRP.HasScopeAll) {
                if ((fromRP.HasScopeAll && toRP.HasScopeAll) || toRP.HasScopeAll) {
                    normalizedFrom = (RefBase)normalizedFromRef;
                    normalizedTo = (RefBase)normalizedToRef;
                } else {
                    normalizedFrom = (RefBase)normalizedToRef;
                    normalizedTo = (RefBase)normalizedFromRef;
                }
            } else if (fromRP.TupleCount <= 1) {
                normalizedFrom = (RefBase)normalizedFromRef;
                normalizedTo = (RefBase)normalizedToRef;
            } else {
                // The compared tuple is the last one when the normalized path ends in a relative
                // index, otherwise the one before it. For example, three tuples with an absolute
                // last index compare tuple 1.
                int checkIndex = fromRP.TupleCount-1;
                if (normalizedFromRP.LastTuple.Scope != RefTuple.RefScope.RelativeIndex)
                    checkIndex--;
                if (fromRP[checkIndex].IsNumericScopeLTE(toRP[checkIndex])) {
                    normalizedFrom = (RefBase)normalizedFromRef;
                    normalizedTo = (RefBase)normalizedToRef;
                } else {
                    normalizedFrom = (RefBase)normalizedToRef;
                    normalizedTo = (RefBase)normalizedFromRef;
                }
            }
            isNormalized = true;
        }
        /// <summary>
        /// Moves an absolute index from the last tuple onto the tuple before it and clears the last
        /// tuple's scope to Any. For example, [A Any][B Index 3] becomes [A Index 3][B Any], and [A
        /// Index 1][B Index 3] becomes [A Index 3][B Any]. Single-tuple and scope-all paths are
        /// returned unchanged.
        /// </summary>
        private void NormalizeOne(RefParser inRP, ref RefParser outRP)
        {
            RefParser normalizedRP = new RefParser(inRP);
            if (inRP.TupleCount <= 1 || normalizedRP.HasScopeAll) {
                outRP = normalizedRP;
                return;
            }
            RefTuple scopeTuple = normalizedRP[normalizedRP.TupleCount - 2];
            RefTuple.RefScope scope = scopeTuple.Scope;
            switch (scope) {
                case RefTuple.RefScope.Index:
                    if (normalizedRP.LastTuple.Scope == RefTuple.RefScope.Index) {
                        scopeTuple.ScopeIndex = normalizedRP.LastTuple.ScopeIndex;
                        normalizedRP.LastTuple.Scope = RefTuple.RefScope.Any;
                    }
                    break;
                case RefTuple.RefScope.Any:
                    if (normalizedRP.LastTuple.Scope == RefTuple.RefScope.Index) {
                        scopeTuple.Scope = RefTuple.RefScope.Index;
                        scopeTuple.ScopeIndex = normalizedRP.LastTuple.ScopeIndex;
                        normalizedRP.LastTuple.Scope = RefTuple.RefScope.Any;
                    }
                    break;
                // Only Index or Any is accepted on the second-to-last tuple; other scopes make
                // normalization fail, which VerifyNormalized swallows.
                default:
                    throw new UltraCalcException(SR.GetString("Error_RangeNormalizeScope", scopeTuple.ToString(), normalizedRP.LastTuple.ToString()));
           }
           outRP = normalizedRP;
        }

        /// <summary>
        /// True when the target has the same tuple count and identifiers, and its scope at the
        /// check position lies between the two normalized ends. For example, with ends at index 2
        /// and 5 a target at index 4 passes, since 4 ≥ 2 and 4 ≤ 5.
        /// </summary>
        public bool Contains(RefParser targetRP) {
            VerifyNormalized();
            if (!isNormalized)
                return false;

            RefParser fromRP = normalizedFrom.ParsedReference;
            RefParser toRP = normalizedTo.ParsedReference;

            if (fromRP.TupleCount != targetRP.TupleCount)
                return false;

            int i = 0;
            int checkIndex = fromRP.TupleCount - 1;
            // The checkIndex > 0 guard keeps a one-tuple path on tuple 0 instead of stepping to
            // -1.
            if ( fromRP.LastTuple.Scope != RefTuple.RefScope.RelativeIndex && checkIndex > 0 )
                checkIndex--;
            foreach(RefTuple fromTuple in fromRP) {
                RefTuple targetTuple = targetRP[i];
                if (!fromTuple.IsSameIdentifier(targetTuple))
                    return false;
                if (i == checkIndex) {
                    // When the check position is not the target's last tuple, the trailing tuples
                    // are not visited by the loop, so the last identifiers are compared
                    // explicitly.
                    if (!targetTuple.Last && !fromRP.LastTuple.IsSameIdentifier(targetRP.LastTuple))
                        return false;
                    // A scope-all on the upper end removes the upper bound, leaving only the
                    // lower-bound test.
                    return (targetTuple.IsNumericScopeGTE(fromTuple) &&
                            (toRP.HasScopeAll || targetTuple.IsNumericScopeLTE(toRP[i])));
                }
                i++;
            }
            // Reached only if the loop ends before checkIndex, which happens when both paths have
            // no tuples.
            throw new UltraCalcException(SR.GetString("Error_RangeFromLast"));
        }

        public override bool IsRange {
            get {
                return true;
            }
        }

        public override string ElementName {
            get {
                // "???" stands in for a missing end so the name can still be built.
                string fromName = (from != null ? from.ElementName : "???");
                string toName = (to != null ? to.ElementName : "???");
                return fromName + " : " + toName;
            }
        }
        public override RefBase BaseParent {
            get {
                // The from end acts as parent, so FindRoot, FindParent and Parent all navigate
                // through it.
                return from;
            }
        }
        public override bool IsDataReference {
            get {
                return true;
            }
        }

        protected override RefParser CreateParsedReference() {
            // The range's parsed form is the from end's parser, so inherited parser-based members
            // such as IsSubsetReference see only the start of the range.
            return from.ParsedReference;
        }

        // Not supported, only supports FindAllReferences, ResolveReference, 
        // GetChildReferences and Set/Get RecalcVisible
        // Should never be called by the framework (all framework calls go against a RefParser)
        public override IUltraCalcReference FindItem(string name) {
            // Each lookup returns an error instead of throwing, so a RefLoop walk that starts at a
            // range stops at its first identifier tuple.
            string str = SR.GetString("Error_MethodNotSupported",
                                                    this.GetType().ToString(),
                                                    "FindItem( " + name + " )" );
            return new UltraCalcReferenceError(null, str);
        }
        public override IUltraCalcReference FindAll(string name) {
            string str = SR.GetString("Error_MethodNotSupported", 
                                                        this.GetType().ToString(),
                                                        "FindAll( " + name + " )" );
            return new UltraCalcReferenceError(null, str);
        }
        public override IUltraCalcReference FindSummaryItem(string name) {
            string str = SR.GetString("Error_MethodNotSupported", 
                                                    this.GetType().ToString(),
                                                    "FindSummaryItem( " + name + " )" );
            return new UltraCalcReferenceError(null, str);
        }
        public override IUltraCalcReference FindItem(string name, string index) {
            string str = SR.GetString("Error_MethodNotSupported",
                                                    this.GetType().ToString(),
                                                    "FindItem( " + name + "," + index + " )" );
            return new UltraCalcReferenceError(null, str);
        }
        public override IUltraCalcReference FindItem(string name, int index, bool isRelative) {
            // For relative lookups the message shows a sign chosen from the index: "-" when
            // negative, otherwise "+".
            string relativeIndex = "";
            if (isRelative)
                if (index < 0)
                    relativeIndex = "-";
                else
                    relativeIndex = "+";
            string str = SR.GetString("Error_MethodNotSupported", 
                                                    this.GetType().ToString(),
                                                    "FindItem( " + name + "," + relativeIndex + index + " )" );
            return new UltraCalcReferenceError(null, str);                       
        }
        public override IUltraCalcReferenceCollection ScopedReferences(RefParser scopeRP) {
            // Any scope yields the whole range, since the range itself is the collection.
            return this;
        }

        // support for IUltraCalcReference interface
        public override string AbsoluteName {
            get { 
                // Display form "fromName : toName"; NormalizedAbsoluteName follows the same
                // pattern, so Equals and GetHashCode depend on both ends.
                return from.AbsoluteName + " : " + to.AbsoluteName;
            }
        }
        public override string NormalizedAbsoluteName {
            get {
                return from.NormalizedAbsoluteName + " : " + to.NormalizedAbsoluteName;
            }
        }
        public override bool HasRelativeIndex {
            get {
                return true;
            }
        }
        public override void MarkRelativeIndices(IUltraCalcReference inReference) {
            if (!( inReference is RefBase ))
                return;

            // Unlike the base class, this passes true to the parser's MarkRelativeIndices.
            ParsedReference.MarkRelativeIndices(
                                        ((RefBase)inReference).ParsedReference, true);
        }

        public override IUltraCalcReference ResolveReference(IUltraCalcReference inReference, 
                                                             ResolveReferenceType referenceType) {
            // Resolution is done relative to the from end.
            return from.ResolveReference(inReference, referenceType);
        }


        public override IUltraCalcReferenceCollection References {
            get {
                return this;
            }
        }

        /// <summary>
        /// Like the base version, but a UCReference counts only when its target is a RefBase, and
        /// the test is this range's Contains on the target's parser.
        /// </summary>
        public override bool ContainsReference(IUltraCalcReference inReference) {
            if (! (inReference is RefBase) && ! (inReference is UCReference))
                return false;

            RefBase checkRef = null;
            if (inReference is UCReference) {
                if (string.Compare(FindRoot().ElementName, ((UCReference)inReference).RootName, true) == 0) {
                    IUltraCalcReference targetRef = ((UCReference)inReference).Reference;
                    if (targetRef is RefBase)
                        checkRef = (RefBase)targetRef;
                }
            } else {
                checkRef = (RefBase)inReference;
            }

            if (checkRef == null)
                return false;
            return this.Contains(checkRef.ParsedReference);
        }
        public override bool IsEnumerable {
            get {
                return true;
            }
        }

        public override string ToString() {
            // Multi-line form showing both ends through their own ToString.
            return string.Format(
                        "{0}-\n" +
                        "  from = {1}\n" +
                        "  to ={2}",
                        this.GetType(), from, to);
        }

        // implicit UltraCalcReferenceEnumerable support
        public IEnumerator GetEnumerator() {
            // Each call returns a new enumerator starting before the first element.
            return new RefRangeEnumerator(this);
        }

        /// <summary>
        /// Produces the range's members one at a time by re-creating references from an incremented
        /// path.
        /// </summary>
        protected class RefRangeEnumerator : IEnumerator {
            private RefBase current;
            private RefRange range;

            public RefRangeEnumerator(RefRange range) {
                this.range = range;
            }

            public object Current { 
                get {
                    // Current throws before the first MoveNext and after enumeration ends, since
                    // current is null in both states.
                    if (current == null)
                        throw new UltraCalcException(SR.GetString("Error_NoCurrentRangeElement"));
                    return current;
                }

            }

            /// <summary>
            /// The first call yields the normalized from end. Each later call increments the scope
            /// at the same check position that Contains uses, tests the result against the range,
            /// and builds the next reference from its text. For example, ends at index 2 and 4
            /// yield 2, 3 and 4, and the step to 5 fails Contains.
            /// </summary>
            public bool MoveNext() {

                if (current == null) {
                    current = range.NormalizedFromBase;
                    return (current != null);
                }

                // Works on a new RefParser built from the current parser, so the increment is
                // applied to that new parser.
                RefParser analyzed = new RefParser(current.ParsedReference);
                int analyzeIndex = analyzed.TupleCount-1;
                if ( analyzed.LastTuple.Scope != RefTuple.RefScope.RelativeIndex && analyzeIndex > 0 )
                    analyzeIndex--;
                // Enumeration stops when the scope can't be incremented, the incremented path
                // falls outside the range, or CreateReference returns something other than a
                // RefBase.
                if (analyzed[analyzeIndex].IncrementScope() && range.Contains(analyzed)) {
                    IUltraCalcReference newCurrent = current.CreateReference(analyzed.ToString());
                    if (newCurrent is RefBase) {
                        current = (RefBase)newCurrent;
                        return true;
                    }
                }
                // Clearing current puts the enumerator back in its start state, so a further
                // MoveNext begins again at the from end.
                current = null;
                return false;            
            }

            public void Reset() {
                // Reset returns the enumerator to its start state; the next MoveNext yields the
                // normalized from end again.
                current = null;
            }
        }
    }
}
