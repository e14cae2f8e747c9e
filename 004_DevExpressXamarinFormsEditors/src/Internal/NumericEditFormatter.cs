/*
 * Turns a nullable decimal into display text for the current culture. Null gives an empty string.
 * A non-empty display format wins over a digit limit, a digit limit of zero or more builds a
 * pattern, and with neither the value's culture ToString is used.
 */
using System.Globalization;

namespace DevExpress.XamarinForms.Editors.Internal {
    public static class NumericEditFormatter {
        /// <summary>
        /// -1 marks no digit limit, so the overload without a limit builds no pattern.
        /// </summary>
        const int unlimitedDecimalDigitCount = -1;
        public static string GetDisplayText(decimal? editorValue, string editorDisplayFormat) {
            return GetDisplayText(editorValue, unlimitedDecimalDigitCount, editorDisplayFormat);
        }
        public static string GetDisplayText(decimal? editorValue, int maxDecimalDigitCount, string editorDisplayFormat) {
            CultureInfo currentCultureInfo = CultureInfo.CurrentCulture;
            if(editorValue == null) {
                return string.Empty;
            }
            decimal editorValueNoNull = (decimal)editorValue;
            string usedNumberFormat = null;
            if(maxDecimalDigitCount >= 0) {
                // For a limit of 3 the pattern is "0.###"; a limit of 0 gives "0.".
                usedNumberFormat = "0." + new string('#', maxDecimalDigitCount);
            }
            if(!string.IsNullOrEmpty(editorDisplayFormat)) {
                usedNumberFormat = editorDisplayFormat;
            }
            string displayValue;
            if(string.IsNullOrEmpty(usedNumberFormat)) {
                displayValue = editorValueNoNull.ToString(currentCultureInfo);
            } else {
                // The null-conditional call turns a null formatter result into null text rather
                // than throwing.
                displayValue = DevExpress.Core.FormatStringConverter.GetFormattedValue(usedNumberFormat, editorValueNoNull, currentCultureInfo)?.ToString();
            }
            return displayValue;
        }
    }
}
