namespace Infragistics.Win.CalcEngine {
    using System;
    using System.Collections;

    // A reference that a formula can name: an element of a control, a range, or an error.
    public interface IUltraCalcReference {
        string AbsoluteName {
            get;
        }
        string NormalizedAbsoluteName {
            get;
        }
        bool IsDataReference {
            get;
        }
        IUltraCalcReference CreateRange(string fromReference, string toReference);
    }

    // References that can be enumerated, such as a range.
    public interface IUltraCalcReferenceCollection : IEnumerable {
    }

    // A formula held by a reference.
    public interface IUltraCalcFormula {
    }

    // How ResolveReference reads a reference; RefBase resolves every kind the same way.
    public enum ResolveReferenceType {
    }

    // Which child references GetChildReferences returns.
    public enum ChildReferenceType {
    }
}
