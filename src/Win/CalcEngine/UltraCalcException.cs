/*
 * Represents calc-engine failures: an exception type, and an object that stands in for a reference
 * that could not be resolved, holding its text and a reason. Both name properties return the raw
 * reference text, and the object never reports itself as data.
 */
namespace Infragistics.Win.CalcEngine {
    using System;
    using Infragistics.Shared;

    public class UltraCalcException : Exception {
        public UltraCalcException(string message) : base(message) {
        }
    }

    // Stands in place of a reference that could not be made, and tells why.
    public class UltraCalcReferenceError : IUltraCalcReference {
        private string reference;
        private string message;

        public UltraCalcReferenceError(string reference)
            : this(reference, SR.GetString("Error_ReferenceNotFound", reference)) {
        }

        public UltraCalcReferenceError(string reference, string message) {
            this.reference = reference;
            this.message = message;
        }

        public string Message {
            get {
                return message;
            }
        }

        public string AbsoluteName {
            get {
                return reference;
            }
        }
        public string NormalizedAbsoluteName {
            get {
                return reference;
            }
        }
        public bool IsDataReference {
            get {
                return false;
            }
        }
        /// <summary>
        /// Ignores both endpoints and returns this same object, so a range built from a failed
        /// reference is still this error.
        /// </summary>
        public IUltraCalcReference CreateRange(string fromReference, string toReference) {
            return this;
        }

        /// <summary>
        /// For example, reference "A1" with message "not found" gives "A1: not found".
        /// </summary>
        public override string ToString() {
            return reference + ": " + message;
        }
    }
}
