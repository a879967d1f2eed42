/*
 * Defines the common behaviour of calc-engine references: subclasses supply navigation through
 * BaseParent, ElementName and the Find* lookups, and this class uses them to turn reference text
 * into reference objects. Text is parsed into a RefParser of tuples. RefLoop then walks those
 * tuples from a start reference, calling one lookup per tuple. CreateReference and
 * ResolveReference wrap the anchored result in RefUnAnchored and attach the parser to it.
 * Identity, containment and subset tests all work on parsed or normalized names rather than on
 * object identity. The parsed form is cached lazily per instance, and recalc flags are kept in a
 * per-instance state object.
 */
namespace Infragistics.Win.CalcEngine {
    using System;
    using System.Collections;
    using Infragistics.Shared;

    /// <summary>
    /// Subclasses must provide BaseParent, ElementName and the five lookups; everything else has a
    /// default that derived reference kinds override as needed.
    /// </summary>
    public abstract class RefBase : IUltraCalcReference {
        /// <summary>
        /// Each reference owns its own state object; RecalcDeferred and RecalcVisible only forward
        /// to it.
        /// </summary>
        private UltraCalcFormulaStates formulaStates = new UltraCalcFormulaStates();

        // members every reference must provide
        public abstract RefBase BaseParent {
            get;
        }
        /// <summary>
        /// RefLoop calls FindItem(name) for an identifier tuple with Any scope, FindAll for All
        /// scope and FindSummaryItem for SummaryValue scope.
        /// </summary>
        public abstract IUltraCalcReference FindItem(string name);
        public abstract IUltraCalcReference FindAll(string name);
        public abstract IUltraCalcReference FindSummaryItem(string name);
        /// <summary>
        /// The string overload serves tuples with Identifier scope. The int overload serves Index
        /// scope (isRelative false) and RelativeIndex scope (isRelative true), and it is also the
        /// forceDataRef fallback at index 0.
        /// </summary>
        public abstract IUltraCalcReference FindItem(string name, string index);
        public abstract IUltraCalcReference FindItem(string name, int index, bool isRelative);
        public abstract string ElementName {
            get;
        }

        // track states

        public virtual bool RecalcDeferred {
            get {
                return formulaStates.RecalcDeferred;
            }
            set {
                formulaStates.RecalcDeferred = value;
            }
        }
        public virtual bool RecalcVisible {
            get {
                return formulaStates.RecalcVisible;
            }
            set {
                formulaStates.RecalcVisible = value;
            }
        }


        // attributes

        // default for References
        public virtual object Context {
            get {
                return null;
            }
        }


        // type checking
        // most objects are anchored
        // pure references are not
        public virtual bool IsAnchored {
            get {
                return true;
            }
        }

        // most objects are not ranges
        // RefRange overrides
        public virtual bool IsRange {
            get {
                return false;
            }
        }

        // collection reference functions 
        // intended for internal use only

        public virtual RefBase WrappedReference {
            get {
                return this;
            }
        }

        /// <summary>
        /// Cache for ParsedReference; it stays null until first read or until a caller assigns a
        /// parser.
        /// </summary>
        private RefParser rp = null;

        // most objects are dynamically parsed
        public virtual RefParser ParsedReference {
            // The first read builds the parser through CreateParsedReference, which by default
            // parses AbsoluteName, and later reads return the same instance until the setter
            // replaces it.
            get {
                if (rp == null) {
                    rp = CreateParsedReference();
                }
                return rp;
            }
            set {
                rp = value;
            }
        }

        // most objects (UnAnchored) are not relative
        public virtual RefParser RelativeReference {
            // For references that don't override this, the relative form is just the parsed
            // absolute form.
            get {
                return ParsedReference;
            }
            set {
                // The base setter always throws, so CreateReference and ResolveReference wrap
                // anchored results in RefUnAnchored before assigning a parser here.
                string str = SR.GetString("Error_AnchoredReference",
                                                this.GetType().ToString() + " " + ElementName);
                throw new UltraCalcException(str);      
            }
        }

        // calls FindRoot on parent
        // intended for internal use only
        protected virtual RefBase FindRoot() {
            // Recurses up BaseParent; the root reference type has to override this, otherwise the
            // walk continues to a null parent.
            return BaseParent.FindRoot();
        }

        // implicit parent navigation
        // intended for internal use only
        public virtual RefBase FindParent() {
            return BaseParent;
        }

        // ScopedReferences returns items in a collctions that 
        // can be intersected with this (ie. RefRange). 
        public virtual IUltraCalcReferenceCollection ScopedReferences(RefParser scopeRP) {
            // Only enumerable kinds such as RefRange override this; every other reference rejects
            // scoped enumeration with an exception.
            string str = SR.GetString("Error_ReferenceNotEumerable", 
                                                    this.GetType().ToString() + " " + ElementName );
            throw new UltraCalcException(str);
        }

        // rebuild reference
        protected virtual IUltraCalcReference BuildReference(RefParser buildRP, bool forceDataRef) {
            // Navigation starts at this reference, so a relative parser is resolved against it;
            // ResolveReference passes FindRoot() instead when the parser is fully qualified or
            // rooted.
            System.Collections.IEnumerator enumerator = buildRP.GetEnumerator();
            return RefLoop(this, enumerator, forceDataRef);
        }
        /// <summary>
        /// Each tuple moves one step from the current result: Parent goes up, Identifier goes down
        /// through the lookup matching its scope. The first error result, or any unsupported tuple
        /// type or scope, ends the walk with an UltraCalcReferenceError instead of an exception.
        /// </summary>
        protected IUltraCalcReference RefLoop(RefBase start, IEnumerator tupleEnum, 
                                               bool forceDataRef) {
            // these calls migth return a derived type from IUltraCalcReference
            RefTuple tuple = null;
            IUltraCalcReference result = start;

            while (tupleEnum.MoveNext()) {
                RefBase tempBaseRef = result as RefBase;
                tuple = (RefTuple)tupleEnum.Current;

                switch (tuple.Type) {
                    // Parent
                    case (RefTuple.RefType.Parent):
                        // A parent step carries no scope; any scope other than Any is reported as
                        // an error.
                        if (tuple.Scope != RefTuple.RefScope.Any) {
                            string str = SR.GetString("Error_UnexpectedScope", 
                                                               this.GetType().ToString() + " " + ElementName,
                                                               tuple.Scope);
                            return new UltraCalcReferenceError
                                (null, str);
                        }
                        result = tempBaseRef.FindParent();
                        break;

                    // this should never be used, but just in case
                    case (RefTuple.RefType.ExplicitThis):
                        string explicitThisMessage = SR.GetString("Error_ExplicitThis",
                                                        this.GetType().ToString() + " " + ElementName);

                        return new UltraCalcReferenceError
                               (null, explicitThisMessage );
                        
                    // named reference
                    case (RefTuple.RefType.Identifier):
                        switch (tuple.Scope) {
                            case (RefTuple.RefScope.Any) :
                                result = tempBaseRef.FindItem(tuple.Name);
                                break;
                            case (RefTuple.RefScope.All):
                                // Scope All is allowed only on the final tuple, because FindAll
                                // yields a set from which no further navigation is done.
                                if (tuple.Last) {
                                    result = tempBaseRef.FindAll(tuple.Name);
                                } else {
                                    string scopeAllMessage = SR.GetString("Error_ScopeAllNotLast", 
                                                                this.GetType().ToString() + " " + ElementName,
                                                                tuple.Name);
                                    return new UltraCalcReferenceError
                                        (null, scopeAllMessage);
                                }
                                break;
                            case (RefTuple.RefScope.SummaryValue) :
                                result = tempBaseRef.FindSummaryItem(tuple.Name);
                                break;
                            case (RefTuple.RefScope.Identifier) :
                                result = tempBaseRef.FindItem(tuple.Name, tuple.ScopeID);
                                break;
                            case (RefTuple.RefScope.Index) :
                                result = tempBaseRef.FindItem(tuple.Name, 
                                                               tuple.ScopeIndex, false);
                                break;
                            case (RefTuple.RefScope.RelativeIndex):
                                result = tempBaseRef.FindItem(tuple.Name, 
                                                               tuple.ScopeIndex, true);
                                break;
                            default:
                                string unknownScopeMessage = SR.GetString("Error_UnknownScope", 
                                                                this.GetType().ToString() + " " + ElementName,
                                                                tuple.Scope);
                                return new UltraCalcReferenceError
                                    (null, unknownScopeMessage );
                        }
                        break;
                    default:
                        string unknownTypeMessage = SR.GetString("Error_UnknownRefType",
                                                        this.GetType().ToString() + " " + ElementName,
                                                        tuple.Type);
                        return new UltraCalcReferenceError
                               ( null, unknownTypeMessage );
                }
                // When forceDataRef is set and the step produced something that is not a data
                // reference, the same name is looked up again on the previous reference at
                // absolute index 0. This turns a non-data result into its first item.
                if (forceDataRef && !result.IsDataReference &&
                    ! (result is UltraCalcReferenceError) ) {
                    result = tempBaseRef.FindItem(tuple.Name, 0, false);
                }
                // Errors from any lookup stop the walk at once so later tuples are never applied
                // to an error object.
                if (result is UltraCalcReferenceError) {
                    return result;
                }
            }
            // With no tuples the loop body never runs and the start reference itself is returned.
            return result;
        }

        // support for IUltraCalcReference Interface
        public virtual string AbsoluteName { 
            get { 
                // Built recursively from the root down: a parent named "P" and an element named
                // "E" give "P/E".
                return BaseParent.AbsoluteName + '/' + ElementName;
            }
        }
        public virtual string NormalizedAbsoluteName {
            get {
                // The parser's text form is the canonical name that GetHashCode and Equals rely
                // on.
                return ParsedReference.ToString();
            }
        }
        public virtual UltraCalcValue Value {
           get {
                // Reading a plain reference yields a Value error value rather than throwing;
                // writing always throws.
                return new UltraCalcValue(new UltraCalcErrorValue
                                                                  (UltraCalcErrorCode.Value));
            }
            set {
                string str = SR.GetString("Error_ReadOnlyReference",
                                                   this.GetType().ToString() + " " + ElementName);
                throw new UltraCalcException(str);
            }
        }
        // most referneces don't have formulae
        public virtual IUltraCalcFormula Formula {
            get {
                return null;
            }
        }

        public virtual bool HasRelativeIndex {
            get {
                return false;
            }
        }
        public virtual bool HasAbsoluteIndex {
            get {
                return false;
            }
        }
        public virtual bool HasScopeAll {
            get {
                return false;
            }
        }

        /// <summary>
        /// Only RefBase inputs are handled; the false flag distinguishes this from RefRange, which
        /// passes true.
        /// </summary>
        public virtual void MarkRelativeIndices(IUltraCalcReference inReference) {
            if (!( inReference is RefBase ))
                return;

            ParsedReference.MarkRelativeIndices(
                                        ((RefBase)inReference).ParsedReference, false);
        }

        /// <summary>
        /// Builds a reference from text relative to this one. The text is parsed, redirected to the
        /// root when it is fully qualified or rooted, walked with RefLoop, wrapped if anchored, and
        /// given the parser as its RelativeReference. Every failure, including exceptions, comes
        /// back as an UltraCalcReferenceError carrying the input text.
        /// </summary>
        public virtual IUltraCalcReference CreateReference(string inReference) {
            try {
                RefParser relativeRP;
                relativeRP = new RefParser(inReference);
                // Text that parses to no tuples is rejected here, so RefLoop never receives an
                // empty path from this method.
                if (relativeRP.TupleCount == 0) {
                    string str = SR.GetString("Error_RefMalformed",
                                                this.GetType().ToString() + " " + ElementName,
                                                inReference);
                    throw new UltraCalcException(str);
                }
                
                // only do FullyQualified/Root logic at top level
                RefBase root; 
                // The root check prevents endless recursion: the root calls itself only once, then
                // finds root == this and builds directly.
                if (relativeRP.IsFullyQualified || relativeRP.IsRoot) {
                    root = FindRoot();
                    if (root != this)
                        return root.CreateReference(inReference);
                }

                IUltraCalcReference rebuildRef = BuildReference(relativeRP, false);
                // The error is rebuilt so it carries the caller's original text alongside
                // RefLoop's message.
                if (rebuildRef is UltraCalcReferenceError) {
                    return new UltraCalcReferenceError
                        (inReference, ((UltraCalcReferenceError)rebuildRef).Message );
                }

                if (rebuildRef == null) {
                    return new UltraCalcReferenceError( inReference );
                }

                RefBase newRef = rebuildRef as RefBase;
                // Anchored results are wrapped so that the RelativeReference assignment below
                // reaches a setter that accepts it.
                if (newRef.IsAnchored)
                    newRef = new RefUnAnchored(newRef);
                
                // transfer RP to new object
                newRef.RelativeReference = relativeRP;
                return newRef;
           }catch(Exception ex) {
                return new UltraCalcReferenceError
                    (inReference, ex.Message );
           }
        }

        /// <summary>
        /// Both ends are created relative to this reference; a from-reference that is not a RefBase
        /// gets the whole request delegated to it. The RefRange constructor validates the pair and
        /// may throw, and that exception becomes an error named "from:to".
        /// </summary>
        public virtual IUltraCalcReference CreateRange(string fromReference, 
                                                        string toReference) {
            try {
                IUltraCalcReference fromRef = CreateReference(fromReference);
                if (fromRef is UltraCalcReferenceError)
                    return fromRef;

                if (! (fromRef is RefBase))
                    return fromRef.CreateRange(fromReference, toReference);

                IUltraCalcReference toRef = CreateReference(toReference);
                if (toRef is UltraCalcReferenceError)
                    return toRef;

                if (! (toRef is RefBase)) {
                    return new UltraCalcReferenceError(toReference,
                                                      SR.GetString("Error_ExternalRange"));
                }

                return new RefRange((RefBase)fromRef, (RefBase)toRef);
            }catch(Exception ex) {
                return new UltraCalcReferenceError(fromReference + ":" + toReference, 
                                                    ex.Message);
            }

        }

        /// <summary>
        /// Non-RefBase inputs pass through unchanged. Ranges are resolved end by end and rebuilt as
        /// a new RefRange. Any other reference has its parser merged with this one's and is rebuilt
        /// by the RefLoop walk, with exceptions turned into errors.
        /// </summary>
        public virtual IUltraCalcReference ResolveReference(IUltraCalcReference inReference, 
                                                             ResolveReferenceType referenceType) {
            try {
                if (! (inReference is RefBase) )
                    return inReference;
                if (((RefBase)inReference).IsRange) {
                    if (inReference is RefRange) {
                        IUltraCalcReference fromRef = 
                            ResolveReference(((RefRange)inReference).FromRef, referenceType);
                        IUltraCalcReference toRef = 
                            ResolveReference(((RefRange)inReference).ToRef, referenceType);
                        if (!(fromRef is RefBase)) {
                            return new UltraCalcReferenceError(inReference.ToString(),
                                                                SR.GetString("Error_RangeFromRefBase", 
                                                                              fromRef.ToString()) );
                        }
                        if (!(toRef is RefBase)) {
                            return new UltraCalcReferenceError(inReference.ToString(),
                                                                SR.GetString("Error_RangeFromRefBase", 
                                                                                toRef.ToString()) );
                        }
                        return new RefRange((RefBase)fromRef, (RefBase)toRef);
                    } else {
                        return new UltraCalcReferenceError(inReference.ToString(), 
                                                            SR.GetString("Error_UnknownRange"));
                    }
                }

                // merge the Parsers
                RefParser mergedParser = new RefParser();
                mergedParser.Merge(ParsedReference, ((RefBase)inReference).ParsedReference, true);

                // rebuild reference (only the new part has to be rebind)
                bool forceDataRef = IsDataReference && mergedParser.HasSummaryScope;
                IUltraCalcReference rebuildRef = null;
                // Fully qualified or rooted merged paths are walked from the root, and all others
                // from this reference.
                if (mergedParser.IsFullyQualified || mergedParser.IsRoot) {
                    rebuildRef = FindRoot().BuildReference(mergedParser, forceDataRef);
                } else {
                    rebuildRef = BuildReference(mergedParser, forceDataRef);
                }
                if (rebuildRef is UltraCalcReferenceError) {
                    return new UltraCalcReferenceError(inReference.ToString(), 
                                                        ((UltraCalcReferenceError)rebuildRef).Message );
                }
                if( rebuildRef == null) {
                    return new UltraCalcReferenceError(inReference.ToString() );
                }

                RefBase newRef = rebuildRef as RefBase;
                if (newRef.IsAnchored)
                    newRef = new RefUnAnchored(newRef);

                // transfer ParsedReference to new object
                newRef.RelativeReference = mergedParser;
                return newRef;
            } catch(Exception ex) {
                return new UltraCalcReferenceError(inReference.ToString(), 
                                                    ex.Message);
            }
        }


        public virtual IUltraCalcReferenceCollection References { 
            get {
                return null;
            }
        }

        public virtual bool ContainsReference(IUltraCalcReference inReference) {
            // Only RefBase and UCReference inputs can be contained; anything else is false.
            if (! (inReference is RefBase) && ! (inReference is UCReference))
                return false;

            RefParser checkRP = null;
            if (inReference is UCReference) {
                // A UCReference counts only when its RootName equals this tree's root ElementName,
                // compared case-insensitively. Its target's parser is used, or its AbsoluteName is
                // parsed when the target is another UCReference.
                if (string.Compare(FindRoot().ElementName, ((UCReference)inReference).RootName, true) == 0) {
                    IUltraCalcReference targetRef = ((UCReference)inReference).Reference;
                    if (targetRef is RefBase)
                        checkRP = ((RefBase)targetRef).ParsedReference;
                    else if (targetRef is UCReference)
                        checkRP = new RefParser(targetRef.AbsoluteName);
                }
            } else {
                checkRP = ((RefBase)inReference).ParsedReference;
            }
           
            if (checkRP != null) {
                // The actual containment rule is RefParser.Contains on this reference's parsed
                // form.
                return this.ParsedReference.Contains(checkRP);
            }
            return false;
        }
        /// <summary>
        /// Same input handling as ContainsReference, but the final test is RefParser.IsSubset.
        /// </summary>
        public virtual bool IsSubsetReference(IUltraCalcReference inReference) {
            if (! (inReference is RefBase) && ! (inReference is UCReference))
                return false;

            RefParser checkRP = null;
            if (inReference is UCReference) {
                if (string.Compare(FindRoot().ElementName, ((UCReference)inReference).RootName, true) == 0) {
                    IUltraCalcReference targetRef = ((UCReference)inReference).Reference;
                    if (targetRef is RefBase)
                        checkRP = ((RefBase)targetRef).ParsedReference;
                    else if (targetRef is UCReference)
                        checkRP = new RefParser(targetRef.AbsoluteName);
                }
            } else {
                checkRP = ((RefBase)inReference).ParsedReference;
            }

            if (checkRP != null) {
                return this.ParsedReference.IsSubset(checkRP);
            }
            return false;
        }

        public virtual bool IsEnumerable {
            get {
                return false;
            }
        }

        public virtual IUltraCalcReference Parent {
            get {
                return BaseParent;
            }
        }
        public virtual bool IsDataReference {
            get {
                return false;
            }
        }
        public virtual bool IsSiblingReference(IUltraCalcReference reference) {
            return false;
        }

        public virtual bool IsDisposedReference {
            get {
                return false;
            }
        }
        public override string ToString() {
            // Type name plus absolute name, so two instances with the same path still show their
            // kind.
            return this.GetType().ToString() + "-" + this.AbsoluteName;
        }

        // used for clearing cache of child reference back pointers
        public virtual IUltraCalcReference[] GetChildReferences(ChildReferenceType referenceType) {
            return null;
        }
        
        /// <summary>
        /// Default parse source is the absolute name; RefRange overrides this to reuse its start
        /// reference's parser.
        /// </summary>
        protected virtual RefParser CreateParsedReference() {
            return new RefParser(AbsoluteName);
        }

        // These are here so that Equals will be consistent
        public override int GetHashCode() {
            // Hashing uses the same normalized name that Equals compares, so equal references hash
            // alike.
            return NormalizedAbsoluteName.GetHashCode();
        }
        public override bool Equals(Object obj) {
            IUltraCalcReference otherReference = obj as IUltraCalcReference;
            // Any IUltraCalcReference with the same normalized name is equal, whatever its
            // concrete type.
            return (otherReference != null && otherReference.NormalizedAbsoluteName.Equals(NormalizedAbsoluteName));
        }
    }
}
