/*
 * Builds and remembers the Excel number format strings the add-in applies to fact cells, using
 * Excel's current thousands and decimal separators and the user's short date pattern. Each
 * property is computed on first read and then reused. ResetFormatStrings clears them all, so the
 * next read picks up changed separators or culture. IsOneOfOurFormats compares a cell's format
 * against the same strings, through a set that is also built on first use and cleared by the
 * reset.
 */
using System.Collections.Generic;

namespace RalvoNor.Addin.Excel.Facts
{
    internal class CellFormatStrings
    {
        /// <summary>
        /// Filled lazily by IsOneOfOurFormats from the properties below. It must be cleared along
        /// with them, or it would keep matching the old strings.
        /// </summary>
        private HashSet<string> _ourFormats;
        private string _datetimeFormatString;
        private string _dollarvalueFormatString;
        private string _scoreFormatString;
        private string _percentFormatString;
        private string _doubleFormatString;
        private string _priceFormatString;
        private string _sharesFormatString;
        private string _stringFormatString;

        internal string DatetimeFormatString
        {
            // Example: a short date pattern "M/d/yyyy" gives "m/d/yyyy;@", where the ";@" section
            // shows text entries as entered.
            get => _datetimeFormatString ?? (_datetimeFormatString =
                                                 AddIn.GetRalvoNorApplication().GetCurrentUserCultureInfo()
                                                     .DateTimeFormat.ShortDatePattern.ToLower() + ";@");
            private set => _datetimeFormatString = value;
        }

        internal string DollarvalueFormatString
        {
            // [$$-409] shows a dollar sign with the en-US locale id. With "," as the thousands
            // separator this gives "[$$-409]#,##0", whole dollars.
            get => _dollarvalueFormatString ?? (_dollarvalueFormatString =
                                                    "[$$-409]#" + AddIn.ExcelApplication.ThousandsSeparator +
                                                    "##0");
            private set => _dollarvalueFormatString = value;
        }

        internal string ScoreFormatString
        {
            // With "," and "." as separators this gives "#,##0.0", one decimal place.
            get => _scoreFormatString ?? (_scoreFormatString =
                                              "#" + AddIn.ExcelApplication.ThousandsSeparator + "##0" +
                                              AddIn.ExcelApplication.DecimalSeparator + "0");
            private set => _scoreFormatString = value;
        }

        internal string PercentFormatString
        {
            // Conditional format: values of zero or more show as "0.00%" with Excel's decimal
            // separator, others as "-0.00%".
            get =>
                _percentFormatString ?? (_percentFormatString = "[>=0]0" + AddIn.ExcelApplication.DecimalSeparator +
                                                                "00%;-0.00%");
            private set => _percentFormatString = value;
        }

        internal string DoubleFormatString
        {
            get => _doubleFormatString ?? (_doubleFormatString = "#" + AddIn.ExcelApplication.ThousandsSeparator +
                                                                 "##0" + AddIn.ExcelApplication.DecimalSeparator +
                                                                 "00");
            private set => _doubleFormatString = value;
        }

        internal string PriceFormatString
        {
            // A dollar amount with two decimals, e.g. "[$$-409]#,##0.00".
            get => _priceFormatString ?? (_priceFormatString = "[$$-409]#" + AddIn.ExcelApplication.ThousandsSeparator +
                                                               "##0" + AddIn.ExcelApplication.DecimalSeparator +
                                                               "00");
            private set => _priceFormatString = value;
        }

        internal string SharesFormatString
        {
            get => _sharesFormatString ?? (_sharesFormatString =
                                               "#" + AddIn.ExcelApplication.ThousandsSeparator + "##0");
            private set => _sharesFormatString = value;
        }

        internal string StringFormatString
        {
            // A fixed value that does not depend on separators, but it is reset with the rest.
            get => _stringFormatString ?? (_stringFormatString = "General");
            private set => _stringFormatString = value;
        }

        /// <summary>
        /// The private setters exist so this method can null each backing field. Nothing is
        /// recomputed until a getter or IsOneOfOurFormats runs again.
        /// </summary>
        internal void ResetFormatStrings()
        {
            DatetimeFormatString = null;
            DollarvalueFormatString = null;
            ScoreFormatString = null;
            PercentFormatString = null;
            DoubleFormatString = null;
            PriceFormatString = null;
            SharesFormatString = null;
            StringFormatString = null;
            _ourFormats = null;
        }

        /// <summary>
        /// Uses an exact, case-sensitive string match, so a format built with different separators
        /// is not recognised.
        /// </summary>
        internal bool IsOneOfOurFormats(string formatString)
        {
            if (_ourFormats == null)
            {
                _ourFormats = new HashSet<string>
                {
                    DatetimeFormatString,
                    DollarvalueFormatString,
                    ScoreFormatString,
                    PercentFormatString,
                    DoubleFormatString,
                    PriceFormatString,
                    SharesFormatString,
                    StringFormatString
                };
            }

            return _ourFormats.Contains(formatString);
        }
    }
}
