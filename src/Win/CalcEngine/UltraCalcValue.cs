namespace Infragistics.Win.CalcEngine {
    using System;

    // A value a reference holds.
    public class UltraCalcValue {
        private object value;

        public UltraCalcValue(object value) {
            this.value = value;
        }

        public object Value {
            get {
                return value;
            }
        }
    }

    public enum UltraCalcErrorCode {
        Value
    }

    // The value of a reference that holds no value of its own.
    public class UltraCalcErrorValue {
        private UltraCalcErrorCode code;

        public UltraCalcErrorValue(UltraCalcErrorCode code) {
            this.code = code;
        }

        public UltraCalcErrorCode Code {
            get {
                return code;
            }
        }

        public override string ToString() {
            return "#" + code.ToString().ToUpperInvariant() + "!";
        }
    }

    // Recalculation states of a reference.
    public class UltraCalcFormulaStates {
        public bool RecalcDeferred;
        public bool RecalcVisible;
    }
}
