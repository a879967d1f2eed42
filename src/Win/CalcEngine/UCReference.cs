namespace Infragistics.Win.CalcEngine {
    using System;

    // A reference held by name from outside this control, wrapping the reference it names.
    public class UCReference : IUltraCalcReference {
        private IUltraCalcReference reference;

        public UCReference(IUltraCalcReference reference) {
            this.reference = reference;
        }

        public IUltraCalcReference Reference {
            get {
                return reference;
            }
        }

        // the name of the root element its absolute name starts at
        public string RootName {
            get {
                RefParser rp = new RefParser(AbsoluteName);
                return (rp.IsFullyQualified && rp.TupleCount > 0) ? rp[0].Name : null;
            }
        }

        public string AbsoluteName {
            get {
                return reference.AbsoluteName;
            }
        }
        public string NormalizedAbsoluteName {
            get {
                return reference.NormalizedAbsoluteName;
            }
        }
        public bool IsDataReference {
            get {
                return reference.IsDataReference;
            }
        }
        public IUltraCalcReference CreateRange(string fromReference, string toReference) {
            return reference.CreateRange(fromReference, toReference);
        }
    }
}
