/*
 * Wraps a RefBase element so that a reference can be held unanchored. Naming, value and lookup
 * calls pass straight to the wrapped element, and IsAnchored is always false. The parsed text that
 * named the element stays on the wrapper as RelativeReference, while ParsedReference reads and
 * writes the wrapped element's own property.
 */
namespace Infragistics.Win.CalcEngine {
    using System;

    // A reference as a formula wrote it: not anchored, it keeps the parsed text that named
    // its element (RelativeReference) and passes everything else to that element.
    public class RefUnAnchored : RefBase {
        /// <summary>
        /// This is set only by the constructor, and every forwarding member reads it.
        /// </summary>
        private RefBase reference;
        /// <summary>
        /// This stays null until set, and each wrapper keeps its own, even when several wrap one
        /// element.
        /// </summary>
        private RefParser relativeReference;

        public RefUnAnchored(RefBase reference) {
            this.reference = reference;
        }

        public override RefBase WrappedReference {
            get {
                return reference;
            }
        }
        public override bool IsAnchored {
            get {
                return false;
            }
        }
        public override RefParser RelativeReference {
            get {
                return relativeReference;
            }
            set {
                relativeReference = value;
            }
        }
        public override RefParser ParsedReference {
            get {
                return reference.ParsedReference;
            }
            // The setter writes into the wrapped element, not into this wrapper.
            set {
                reference.ParsedReference = value;
            }
        }

        public override RefBase BaseParent {
            get {
                return reference.BaseParent;
            }
        }
        public override string ElementName {
            get {
                return reference.ElementName;
            }
        }
        public override string AbsoluteName {
            get {
                return reference.AbsoluteName;
            }
        }
        public override bool IsDataReference {
            get {
                return reference.IsDataReference;
            }
        }
        public override UltraCalcValue Value {
            get {
                return reference.Value;
            }
            set {
                reference.Value = value;
            }
        }

        /// <summary>
        /// Results come back as the wrapped element gives them, not wrapped in a RefUnAnchored.
        /// </summary>
        public override IUltraCalcReference FindItem(string name) {
            return reference.FindItem(name);
        }
        public override IUltraCalcReference FindAll(string name) {
            return reference.FindAll(name);
        }
        public override IUltraCalcReference FindSummaryItem(string name) {
            return reference.FindSummaryItem(name);
        }
        public override IUltraCalcReference FindItem(string name, string index) {
            return reference.FindItem(name, index);
        }
        public override IUltraCalcReference FindItem(string name, int index, bool isRelative) {
            return reference.FindItem(name, index, isRelative);
        }
    }
}
