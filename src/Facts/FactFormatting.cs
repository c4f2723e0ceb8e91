/*
 * Applies Excel number formats and hyperlinks to the cells that received fact results, unless the
 * configuration turns cell formatting off. FormatCell turns the ExcelReference into a COM Range,
 * clears its hyperlinks, filters by result type, and sends the whole range or each array column to
 * TestAndRunformatting. RunReformatting decides whether the current format may be replaced, and
 * along the way fills the shared static _newFormat through BuildFormatString. TestAndRunformatting
 * then writes that string, so the decision and the write must run in that order for one range at a
 * time.
 */
using System;
using System.Runtime.InteropServices;
using ExcelDna.Integration;
using Microsoft.Office.Interop.Excel;
using Range = Microsoft.Office.Interop.Excel.Range;

namespace RalvoNor.Addin.Excel.Facts
{
    public class FactFormatting
    {
        /// <summary>
        /// Written by BuildFormatString during RunReformatting and read right after by
        /// TestAndRunformatting; null when the enum value has no format string.
        /// </summary>
        private static string _newFormat;

        public static void FormatCell(ExcelReference excref, Type type, dynamic returnValue = null)
        {
            if (AddIn.GetRalvoNorApplication().CurrentApplicationConfig.DisableCellFormatting) return;

            // Passing true to xlfReftext asks for A1-style text, which Range[...] accepts to get
            // the COM range.
            var refText = XlCall.Excel(XlCall.xlfReftext, excref, true);

            var range = AddIn.ExcelApplication.Range[refText];
            // Hyperlinks are cleared before the type filter, so any result type drops earlier
            // links once formatting is enabled.
            if (range.Hyperlinks.Count > 0)
            {
                range.Hyperlinks.Delete();
            }
            if (type != typeof(DateTime) && type != typeof(double) && type != typeof(TextFactResponse) &&
                type != typeof(ArrayFactResponse) && type != typeof(HyperlinkFactResponse)) return;

            // A double is formatted only when the caller passes a returnValue that carries a
            // FormatType.
            if ((type == typeof(double)) && ((returnValue == null) || (returnValue.FormatType == null)))
                return;
            if (type == typeof(ArrayFactResponse))
            {
                var ar = (ArrayFactResponse) returnValue.WrappedData;
                // Formatting runs only when the range matches the array's shape, where range
                // columns must equal ColumnsData.Count minus one; a count of 4 needs a 3-column
                // range. Otherwise nothing is formatted.
                if ((range.Columns.Count == ar.ColumnsData.Count - 1) && (range.Rows.Count == ar.RowsCount))
                {
                    // Columns with a negative ColumnSequence are skipped, and sequence 0 maps to
                    // range column 1 because COM column indexes start at 1.
                    foreach (var column in ar.ColumnsData.Columns)
                        if (column.ColumnSequence >= 0)
                            TestAndRunformatting(range.Columns[column.ColumnSequence + 1], type, column.ColumnType);
                }
                else return;
            }
            else if (type == typeof(HyperlinkFactResponse))
            {
                var hy = (HyperlinkFactResponse) returnValue.WrappedData;

                // The display-type format is applied first, and then the link is added with empty
                // subaddress, screen tip and display text.
                TestAndRunformatting(range, type, hy.DisplayType);

                ((Worksheet)range.Parent).Hyperlinks.Add(range, hy.LinkUri, "", "", "");
            }
            else
            {
                TestAndRunformatting(range, type, returnValue.FormatType);
            }
        }

        private static void TestAndRunformatting(Range range, Type type, FactResponseTypeEnum formatType)
        {
            // Uses the _newFormat value left by BuildFormatString inside RunReformatting.
            if (RunReformatting(range, type, formatType)) range.NumberFormat = _newFormat;
        }


        private static void BuildFormatString(FactResponseTypeEnum formatType)
        {
            // The reset keeps an older value from leaking into cases that set nothing.
            _newFormat = null;
            switch (formatType)
            {
                case FactResponseTypeEnum.Date:
                    _newFormat = AddIn.GetRalvoNorApplication().CurrentCellFormatStrings.DatetimeFormatString;
                    break;
                case FactResponseTypeEnum.Dollarvalue:
                    _newFormat = AddIn.GetRalvoNorApplication().CurrentCellFormatStrings.DollarvalueFormatString;
                    break;
                case FactResponseTypeEnum.Percent:
                    _newFormat = AddIn.GetRalvoNorApplication().CurrentCellFormatStrings.PercentFormatString;
                    break;
                case FactResponseTypeEnum.Score:
                    _newFormat = AddIn.GetRalvoNorApplication().CurrentCellFormatStrings.ScoreFormatString;
                    break;
                case FactResponseTypeEnum.Double:
                    _newFormat = AddIn.GetRalvoNorApplication().CurrentCellFormatStrings.DoubleFormatString;
                    break;
                case FactResponseTypeEnum.Price:
                    _newFormat = AddIn.GetRalvoNorApplication().CurrentCellFormatStrings.PriceFormatString;
                    break;
                case FactResponseTypeEnum.Shares:
                    _newFormat = AddIn.GetRalvoNorApplication().CurrentCellFormatStrings.SharesFormatString;
                    break;
                case FactResponseTypeEnum.String:
                    _newFormat = AddIn.GetRalvoNorApplication().CurrentCellFormatStrings.StringFormatString;
                    break;
                case FactResponseTypeEnum.HyperlinkImage:
                    break;
            }
        }
        
        private static bool RunReformatting(Range range, Type type,
            FactResponseTypeEnum? formatType = null)
        {
            if (type == typeof(HyperlinkedImageFactResponse))
            {
                return true;
            }

            dynamic format;
            try
            {
                // If reading NumberFormat throws a COMException, the range is left unchanged.
                format = range.NumberFormat;
            }
            catch (COMException)
            {
                return false;
            }

            if (formatType != null) BuildFormatString((FactResponseTypeEnum) formatType);
            // An empty, text ("@") or General format counts as unset, so it is replaced.
            if ((format is DBNull || format == null) || (format == "@") || (format == "General"))
                return true;
            // If the format already matches, there is nothing to write.
            if (format == _newFormat)
                return false;
            // Date results replace any current format that the date regex does not recognise.
            if (type == typeof(DateTime) &&
                !AddIn.GetRalvoNorApplication().ExcelDateFormatRegex.IsMatch(format)) return true;
            // Number, text and hyperlink results replace only formats that IsOneOfOurFormats
            // accepts, so any other custom format stays.
            if ((type == typeof(double) || type == typeof(TextFactResponse) || type == typeof(HyperlinkFactResponse)) &&
                AddIn.GetRalvoNorApplication().CurrentCellFormatStrings.IsOneOfOurFormats(format)) return true;
            return false;
        }
    }
}
