// Stand-in for Excel: the workbook file, a plain text format of its own.
//   [Sheet1]                      starts a sheet
//   A1<TAB>content[<TAB>key=value]...
// content: =FORMULA, {=FORMULA} over an address such as A1:C3 (array formula), a number, a date
// (yyyy-MM-dd, kept as its serial number), 'text or text; empty for a cell with only fields.
// fields: value=<n:|s:|b:|e:>... (a formula's last value), format=<number format>, link=<url>.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using ExcelDna.Integration;
using Microsoft.Office.Interop.Excel;

namespace ExcelStandIn
{
    internal static class CellAddress
    {
        /// <summary>
        /// Accepts one to three letters and any digits, so A0 and ZZZ5000000 parse here, although
        /// Excel rows start at 1 and its sheets end at column XFD and row 1048576.
        /// </summary>
        private static readonly Regex A1 = new Regex(@"^\$?([A-Za-z]{1,3})\$?(\d+)$");

        internal static (int Row, int Column) Parse(string address)
        {
            var match = A1.Match(address.Trim());
            if (!match.Success)
            {
                throw new FormatException("Not a cell address: " + address);
            }
            var column = match.Groups[1].Value.ToUpperInvariant().Aggregate(0, (n, ch) => n * 26 + ch - 'A' + 1);
            return (int.Parse(match.Groups[2].Value), column);
        }

        internal static bool TryParse(string address, out (int Row, int Column) cell)
        {
            cell = default;
            if (!A1.IsMatch(address.Trim()))
            {
                return false;
            }
            cell = Parse(address);
            return true;
        }

        internal static string ColumnName(int column)
        {
            var name = string.Empty;
            for (; column > 0; column = (column - 1) / 26)
            {
                name = (char)('A' + (column - 1) % 26) + name;
            }
            return name;
        }
    }

    internal static class WorkbookFile
    {
        /// <summary>
        /// Opens only the plain text format described above, whatever the file name, whereas Excel
        /// opens its own binary and Open XML workbook files.
        /// </summary>
        internal static Workbook Read(Application application, string fileName)
        {
            var workbook = new Workbook(application, fileName);
            Worksheet sheet = null;
            foreach (var line in File.ReadAllLines(fileName))
            {
                if (line.Trim().Length == 0 || line.StartsWith("#"))
                {
                    continue;
                }
                if (line.StartsWith("[") && line.TrimEnd().EndsWith("]"))
                {
                    sheet = workbook.Worksheets.Add(line.Trim().Trim('[', ']'));
                    continue;
                }
                sheet = sheet ?? workbook.Worksheets.Add("Sheet1");
                var fields = line.Split('\t');
                var range = sheet.GetRange(fields[0]);
                var content = Unescape(fields.Length > 1 ? fields[1] : string.Empty);
                if (content.StartsWith("{=") && content.EndsWith("}"))
                {
                    range.EnterArray(content.Substring(1, content.Length - 2));
                }
                else if (content.Length > 0)
                {
                    var cell = sheet.GetCell(range.Row, range.Column, true);
                    if (DateTime.TryParseExact(content, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out var date))
                    {
                        // ToOADate gives Excel's serial numbers from 1900-03-01 on; for earlier
                        // dates it gives one more than Excel, which counts a 29 February 1900.
                        cell.Value = date.ToOADate();
                        cell.NumberFormat = "yyyy-mm-dd";
                    }
                    else
                    {
                        Range.SetContent(cell, content);
                    }
                }
                foreach (var field in fields.Skip(2))
                {
                    var cell = sheet.GetCell(range.Row, range.Column, true);
                    var value = Unescape(field.Substring(field.IndexOf('=') + 1));
                    switch (field.Substring(0, field.IndexOf('=')))
                    {
                        case "value":
                            cell.Value = DecodeValue(value);
                            break;
                        case "format":
                            cell.NumberFormat = value;
                            break;
                        case "link":
                            cell.Hyperlink = value;
                            break;
                    }
                }
            }
            if (workbook.Worksheets.Count == 0)
            {
                workbook.Worksheets.Add("Sheet1");
            }
            workbook.Saved = true;
            return workbook;
        }

        internal static void Write(Workbook workbook, string fileName)
        {
            var lines = new List<string>();
            foreach (Worksheet sheet in workbook.Worksheets)
            {
                lines.Add("[" + sheet.Name + "]");
                foreach (var entry in sheet.Cells.OrderBy(c => c.Key.Row).ThenBy(c => c.Key.Column))
                {
                    var cell = entry.Value;
                    var address = CellAddress.ColumnName(entry.Key.Column) + entry.Key.Row;
                    string content;
                    if (cell.ArrayRange != null)
                    {
                        var topLeft = cell.ArrayRange.Row == entry.Key.Row && cell.ArrayRange.Column == entry.Key.Column;
                        address = topLeft ? cell.ArrayRange.Address[false, false] : address;
                        content = topLeft ? "{" + cell.Formula + "}" : string.Empty;
                    }
                    else
                    {
                        content = cell.Formula ?? (cell.Value is string s ? "'" + s : Range.Format(cell.Value) ?? string.Empty);
                    }
                    var fields = string.Empty;
                    if (cell.Formula != null && cell.Value != null)
                    {
                        fields += "\tvalue=" + Escape(EncodeValue(cell.Value));
                    }
                    if (cell.NumberFormat != "General" && cell.NumberFormat != null)
                    {
                        fields += "\tformat=" + Escape(cell.NumberFormat);
                    }
                    if (cell.Hyperlink != null)
                    {
                        fields += "\tlink=" + Escape(cell.Hyperlink);
                    }
                    if (content.Length > 0 || fields.Length > 0)
                    {
                        lines.Add(address + "\t" + Escape(content) + fields);
                    }
                }
            }
            File.WriteAllLines(fileName, lines);
        }

        internal static string EncodeValue(object value) =>
            value is double d ? "n:" + d.ToString("R", CultureInfo.InvariantCulture)
            : value is bool b ? "b:" + b
            : value is ExcelError e ? "e:" + e
            : "s:" + value;

        private static object DecodeValue(string text)
        {
            var body = text.Substring(2);
            switch (text.Substring(0, 2))
            {
                case "n:":
                    return double.Parse(body, CultureInfo.InvariantCulture);
                case "b:":
                    return bool.Parse(body);
                case "e:":
                    return Enum.Parse(typeof(ExcelError), body);
                default:
                    return body;
            }
        }

        private static string Escape(string text) => text.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n");

        private static string Unescape(string text) =>
            Regex.Replace(text, @"\\(.)", m => m.Groups[1].Value == "t" ? "\t" : m.Groups[1].Value == "n" ? "\n" : m.Groups[1].Value);
    }
}
