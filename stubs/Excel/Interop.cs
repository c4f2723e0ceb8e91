// Stand-in for Excel's object model (Microsoft.Office.Interop.Excel): a small workbook model
// that the add-in and the stand-in's C API calls (ExcelDna.cs) share. The event delegates,
// Hyperlinks and ProtectedViewWindow are the add-in's own declarations, compiled in from src.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using ExcelStandIn;

namespace Microsoft.Office.Interop.Excel
{
    public enum XlCalculation
    {
        xlCalculationAutomatic = -4105,
        xlCalculationManual = -4135,
        xlCalculationSemiautomatic = 2
    }

    public enum XlCalculationState
    {
        xlDone = 0,
        xlCalculating = 1,
        xlPending = 2
    }

    public enum XlCellType
    {
        xlCellTypeLastCell = 11
    }

    public enum XlFindLookIn
    {
        xlFormulas = -4123,
        xlValues = -4163
    }

    public enum XlReferenceStyle
    {
        xlA1 = 1,
        xlR1C1 = -4150
    }

    public sealed class Cell
    {
        public object Value;
        public string Formula;
        public string NumberFormat = "General";
        public string Hyperlink;
        public Range ArrayRange;
    }

    public class Application
    {
        private XlCalculation _calculation = XlCalculation.xlCalculationAutomatic;
        private System.Windows.Forms.Form _window;

        public Application()
        {
            Workbooks = new Workbooks(this);
            Range = new RangeIndexer(this);
        }

        /// <summary>
        /// A fixed version string, whereas Excel reports the version that is actually running.
        /// </summary>
        public string Version => "16.0";
        /// <summary>Excel's main window: a hidden Windows Forms window, so dialogs can take it as their owner.</summary>
        public int Hwnd => (_window ?? (_window = new System.Windows.Forms.Form { ShowInTaskbar = false })).Handle.ToInt32();
        public Workbooks Workbooks { get; }
        public RangeIndexer Range { get; }
        public Workbook ActiveWorkbook { get; internal set; }
        public XlCalculationState CalculationState { get; internal set; }
        public bool ScreenUpdating { get; set; } = true;
        public object StatusBar { get; set; } = false;
        public string ThousandsSeparator => CultureInfo.CurrentCulture.NumberFormat.NumberGroupSeparator;
        public string DecimalSeparator => CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;

        /// <summary>Back to automatic calculates what changed while it was manual, as Excel does.</summary>
        public XlCalculation Calculation
        {
            get => _calculation;
            set
            {
                _calculation = value;
                if (value == XlCalculation.xlCalculationAutomatic)
                {
                    ExcelHost.Current?.CalculateDirty();
                }
            }
        }

        public event AppEvents_WorkbookOpenEventHandler WorkbookOpen;
        public event AppEvents_WorkbookActivateEventHandler WorkbookActivate;
        public event AppEvents_WorkbookBeforeCloseEventHandler WorkbookBeforeClose;
        public event AppEvents_WorkbookBeforeSaveEventHandler WorkbookBeforeSave;
        public event AppEvents_WorkbookAfterSaveEventHandler WorkbookAfterSave;
        public event AppEvents_AfterCalculateEventHandler AfterCalculate;

        internal void RaiseOpen(Workbook wb)
        {
            WorkbookOpen?.Invoke(wb);
            Activate(wb);
        }

        internal void Activate(Workbook wb)
        {
            ActiveWorkbook = wb;
            WorkbookActivate?.Invoke(wb);
        }

        internal bool RaiseBeforeClose(Workbook wb)
        {
            var cancel = false;
            WorkbookBeforeClose?.Invoke(wb, ref cancel);
            return cancel;
        }

        internal bool RaiseBeforeSave(Workbook wb, bool saveAsUi)
        {
            var cancel = false;
            WorkbookBeforeSave?.Invoke(wb, saveAsUi, ref cancel);
            return cancel;
        }

        internal void RaiseAfterSave(Workbook wb) => WorkbookAfterSave?.Invoke(wb, true);

        internal void RaiseAfterCalculate() => AfterCalculate?.Invoke();
    }

    /// <summary>Application.Range[..]: "[Book]Sheet!$A$1", "Sheet!A1:B2" or an address on the active sheet.</summary>
    public sealed class RangeIndexer
    {
        private readonly Application _application;

        internal RangeIndexer(Application application)
        {
            _application = application;
        }

        public Range this[object reference]
        {
            get
            {
                var text = reference.ToString();
                var book = _application.ActiveWorkbook;
                var sheetPart = (string)null;
                var bang = text.LastIndexOf('!');
                if (bang >= 0)
                {
                    sheetPart = text.Substring(0, bang).Trim('\'');
                    text = text.Substring(bang + 1);
                    if (sheetPart.StartsWith("["))
                    {
                        var close = sheetPart.IndexOf(']');
                        book = _application.Workbooks[sheetPart.Substring(1, close - 1)];
                        sheetPart = sheetPart.Substring(close + 1);
                    }
                }
                // A reference without a sheet part reads from the first worksheet of the active
                // workbook, while Excel uses the active sheet.
                var sheet = sheetPart == null ? book.Worksheets[1] : book.Worksheets[sheetPart];
                return sheet.GetRange(text);
            }
        }
    }

    public sealed class Workbooks : IEnumerable
    {
        private readonly Application _application;
        internal readonly List<Workbook> Items = new List<Workbook>();

        internal Workbooks(Application application)
        {
            _application = application;
        }

        public int Count => Items.Count;

        /// <summary>
        /// A number past the end throws ArgumentOutOfRangeException here, whereas Excel raises a
        /// COMException for a bad index.
        /// </summary>
        public Workbook this[object index] => index is string name
            ? Items.FirstOrDefault(w => string.Equals(w.Name, name, StringComparison.OrdinalIgnoreCase)) ??
              throw new System.Runtime.InteropServices.COMException("No workbook named " + name)
            : Items[Convert.ToInt32(index) - 1];

        public Workbook Open(string fileName)
        {
            var workbook = WorkbookFile.Read(_application, Path.GetFullPath(fileName));
            Items.Add(workbook);
            _application.RaiseOpen(workbook);
            return workbook;
        }

        public IEnumerator GetEnumerator() => Items.ToList().GetEnumerator();
    }

    public sealed class Workbook
    {
        internal Workbook(Application application, string fullName)
        {
            Application = application;
            Worksheets = new Sheets(this);
            SetFullName(fullName);
        }

        public Application Application { get; }
        public string Name { get; private set; }
        public string Path { get; private set; }
        public string FullName => System.IO.Path.Combine(Path, Name);
        public bool Saved { get; set; } = true;
        public Sheets Worksheets { get; }

        private void SetFullName(string fullName)
        {
            Name = System.IO.Path.GetFileName(fullName);
            Path = System.IO.Path.GetDirectoryName(fullName) ?? string.Empty;
        }

        public void Save()
        {
            if (Application.RaiseBeforeSave(this, false))
            {
                return;
            }
            WorkbookFile.Write(this, FullName);
            Saved = true;
            Application.RaiseAfterSave(this);
        }

        public void SaveAs(string fileName)
        {
            if (Application.RaiseBeforeSave(this, true))
            {
                return;
            }
            SetFullName(System.IO.Path.GetFullPath(fileName));
            WorkbookFile.Write(this, FullName);
            Saved = true;
            Application.RaiseAfterSave(this);
        }

        public void SaveCopyAs(object fileName) => WorkbookFile.Write(this, fileName.ToString());

        /// <summary>Refreshes external data; the model holds none.</summary>
        public void RefreshAll()
        {
        }

        public void Activate() => Application.Activate(this);

        /// <summary>
        /// Closes without asking about unsaved changes and takes no SaveChanges argument, while
        /// Excel prompts when Saved is false.
        /// </summary>
        public void Close()
        {
            if (Application.RaiseBeforeClose(this))
            {
                return;
            }
            Application.Workbooks.Items.Remove(this);
            ExcelHost.Current?.ClosedBook(this);
            if (Application.ActiveWorkbook == this)
            {
                Application.ActiveWorkbook = Application.Workbooks.Items.LastOrDefault();
            }
        }
    }

    public sealed class Sheets : IEnumerable
    {
        private readonly Workbook _workbook;
        internal readonly List<Worksheet> Items = new List<Worksheet>();

        internal Sheets(Workbook workbook)
        {
            _workbook = workbook;
        }

        public int Count => Items.Count;

        /// <summary>
        /// A missing name throws InvalidOperationException from First, and a bad number throws
        /// ArgumentOutOfRangeException, where Excel raises a COMException for both.
        /// </summary>
        public Worksheet this[object index] => index is string name
            ? Items.First(s => string.Equals(s.Name, name, StringComparison.OrdinalIgnoreCase))
            : Items[Convert.ToInt32(index) - 1];

        /// <summary>
        /// Takes the new sheet's name, unlike Excel's Sheets.Add, which takes Before, After, Count
        /// and Type and names the sheet itself.
        /// </summary>
        public Worksheet Add(string name)
        {
            var sheet = new Worksheet(_workbook, name);
            Items.Add(sheet);
            return sheet;
        }

        public IEnumerator GetEnumerator() => Items.ToList().GetEnumerator();
    }

    public sealed class Worksheet
    {
        private static int _nextId;
        internal readonly Dictionary<(int Row, int Column), Cell> Cells = new Dictionary<(int, int), Cell>();
        internal (string What, XlFindLookIn LookIn) LastFind;

        internal Worksheet(Workbook parent, string name)
        {
            Parent = parent;
            Name = name;
            Id = new IntPtr(++_nextId);
        }

        public Workbook Parent { get; }
        public string Name { get; }
        internal IntPtr Id { get; }

        public Range UsedRange
        {
            get
            {
                // Only values, formulas and hyperlinks count here, while Excel's used range also
                // takes in cells that carry only formatting, such as a number format.
                var used = Cells.Where(c => c.Value.Value != null || c.Value.Formula != null || c.Value.Hyperlink != null).Select(c => c.Key).ToList();
                return used.Count == 0
                    ? new Range(this, 1, 1, 1, 1)
                    : new Range(this, used.Min(k => k.Row), used.Min(k => k.Column), used.Max(k => k.Row), used.Max(k => k.Column));
            }
        }

        public Range Columns => UsedRange.Columns;

        public Hyperlinks Hyperlinks => new RangeHyperlinks(UsedRange);

        public void Calculate() => UsedRange.Calculate();

        internal Cell GetCell(int row, int column, bool create = false)
        {
            if (!Cells.TryGetValue((row, column), out var cell) && create)
            {
                cell = new Cell();
                Cells[(row, column)] = cell;
            }
            return cell;
        }

        public Range GetRange(string address)
        {
            var parts = address.Replace("$", "").Split(':');
            var first = CellAddress.Parse(parts[0]);
            var last = parts.Length > 1 ? CellAddress.Parse(parts[1]) : first;
            return new Range(this, first.Row, first.Column, last.Row, last.Column);
        }
    }

    public sealed class AddressIndexer
    {
        private readonly Range _range;

        internal AddressIndexer(Range range)
        {
            _range = range;
        }

        /// <summary>The A1 address; a row or column given as false is relative.</summary>
        public string this[object rowAbsolute = null, object columnAbsolute = null, XlReferenceStyle referenceStyle = XlReferenceStyle.xlA1]
        {
            get
            {
                string Cell(int row, int column) =>
                    (IsFalse(columnAbsolute) ? "" : "$") + CellAddress.ColumnName(column) + (IsFalse(rowAbsolute) ? "" : "$") + row;
                var first = Cell(_range.Row, _range.Column);
                // The reference style is ignored, so an R1C1 request still gets A1 text, and a
                // single cell seen as Columns or Rows gives $A$1:$A$1 where Excel gives $A$1.
                return _range.Count == 1 && _range.Kind == RangeKind.Cells
                    ? first
                    : first + ":" + Cell(_range.LastRow, _range.LastColumn);
            }
        }

        private static bool IsFalse(object flag) => flag is bool b ? !b : flag is int i && i == 0;
    }

    public enum RangeKind
    {
        Cells,
        Columns,
        Rows
    }

    public sealed class Range : IEnumerable
    {
        internal Range(Worksheet sheet, int row, int column, int lastRow, int lastColumn, RangeKind kind = RangeKind.Cells)
        {
            Worksheet = sheet;
            Row = row;
            Column = column;
            LastRow = lastRow;
            LastColumn = lastColumn;
            Kind = kind;
        }

        internal Worksheet Worksheet { get; }
        public int Row { get; }
        public int Column { get; }
        internal int LastRow { get; }
        internal int LastColumn { get; }
        internal RangeKind Kind { get; }

        public object Parent => Worksheet;
        public AddressIndexer Address => new AddressIndexer(this);
        public Range Columns => new Range(Worksheet, Row, Column, LastRow, LastColumn, RangeKind.Columns);
        public Range Rows => new Range(Worksheet, Row, Column, LastRow, LastColumn, RangeKind.Rows);
        public Hyperlinks Hyperlinks => new RangeHyperlinks(this);

        public int Count => Kind == RangeKind.Columns ? LastColumn - Column + 1
            : Kind == RangeKind.Rows ? LastRow - Row + 1
            : (LastRow - Row + 1) * (LastColumn - Column + 1);

        /// <summary>The n-th column, row or cell (1-based), as Excel indexes Columns, Rows and cells.</summary>
        public Range this[object index]
        {
            get
            {
                var n = Convert.ToInt32(index) - 1;
                switch (Kind)
                {
                    case RangeKind.Columns:
                        return new Range(Worksheet, Row, Column + n, LastRow, Column + n);
                    case RangeKind.Rows:
                        return new Range(Worksheet, Row + n, Column, Row + n, LastColumn);
                    default:
                        var width = LastColumn - Column + 1;
                        return new Range(Worksheet, Row + n / width, Column + n % width, Row + n / width, Column + n % width);
                }
            }
        }

        internal IEnumerable<(int Row, int Column)> Positions()
        {
            for (var r = Row; r <= LastRow; r++)
            for (var c = Column; c <= LastColumn; c++)
                yield return (r, c);
        }

        private Cell First => Worksheet.GetCell(Row, Column);

        /// <summary>What the given function reads from each cell of the range, by row and column.</summary>
        private object[,] PerCell(Func<Cell, object> read)
        {
            var values = new object[LastRow - Row + 1, LastColumn - Column + 1];
            foreach (var (r, c) in Positions())
            {
                values[r - Row, c - Column] = read(Worksheet.GetCell(r, c));
            }
            return values;
        }

        public bool HasArray => First?.ArrayRange != null;

        public object Value
        {
            // Several cells give a zero-based array, unlike Excel's one-based arrays, and a
            // Columns or Rows range gives only its first cell's value.
            get => Count == 1 || Kind != RangeKind.Cells ? First?.Value : PerCell(cell => cell?.Value);
            set
            {
                // Unlike Formula, this does not report the change to ExcelHost, so dependents are
                // not recalculated as Excel would in automatic mode.
                foreach (var (r, c) in Positions())
                {
                    var cell = Worksheet.GetCell(r, c, true);
                    cell.Formula = null;
                    cell.Value = value is object[,] values ? values[r - Row, c - Column] : value;
                }
                Worksheet.Parent.Saved = false;
            }
        }

        /// <summary>A cell's formula (or value) as text; the cells' formulas for more than one cell.</summary>
        public object Formula
        {
            // Several cells give a zero-based array here, while Excel returns a one-based one.
            get => Row == LastRow && Column == LastColumn ? FormulaText(First) : PerCell(FormulaText);
            set
            {
                var text = value?.ToString() ?? string.Empty;
                foreach (var (r, c) in Positions())
                {
                    var cell = Worksheet.GetCell(r, c, true);
                    cell.ArrayRange = null;
                    SetContent(cell, text);
                }
                Changed();
            }
        }

        public object FormulaArray
        {
            get => HasArray ? First.Formula : FormulaText(First);
            set
            {
                EnterArray(value);
                Changed();
            }
        }

        /// <summary>Enters (or, for null, removes) an array formula over the range, without calculating it.</summary>
        internal void EnterArray(object value)
        {
            foreach (var (r, c) in Positions())
            {
                var area = Worksheet.GetCell(r, c)?.ArrayRange;
                foreach (var (ar, ac) in area?.Positions() ?? Enumerable.Empty<(int, int)>())
                {
                    var member = Worksheet.GetCell(ar, ac);
                    member.ArrayRange = null;
                    member.Formula = null;
                    member.Value = null;
                }
            }
            if (value != null)
            {
                var area = new Range(Worksheet, Row, Column, LastRow, LastColumn);
                foreach (var (r, c) in Positions())
                {
                    var cell = Worksheet.GetCell(r, c, true);
                    cell.Formula = value.ToString();
                    cell.Value = null;
                    cell.ArrayRange = area;
                }
            }
        }

        public object NumberFormat
        {
            get
            {
                var formats = Positions().Select(p => Worksheet.GetCell(p.Row, p.Column)?.NumberFormat ?? "General").Distinct().ToList();
                return formats.Count == 1 ? formats[0] : (object)DBNull.Value;
            }
            set
            {
                foreach (var (r, c) in Positions())
                {
                    Worksheet.GetCell(r, c, true).NumberFormat = value?.ToString();
                }
            }
        }

        /// <summary>
        /// The type is ignored: every call gives the bottom-right cell of the used range, which
        /// Excel returns only for xlCellTypeLastCell.
        /// </summary>
        public Range SpecialCells(XlCellType type)
        {
            var used = Worksheet.UsedRange;
            return new Range(Worksheet, used.LastRow, used.LastColumn, used.LastRow, used.LastColumn);
        }

        /// <summary>Looks for the text in each cell's formula (or value), by rows, after the given cell, wrapping.</summary>
        public Range Find(object What, object After = null, object LookIn = null)
        {
            // Match case, whole-cell matching and search order are not taken, so every search is a
            // case-insensitive partial match by rows.
            Worksheet.LastFind = (What.ToString(), LookIn is XlFindLookIn l ? l : XlFindLookIn.xlFormulas);
            return FindNext(After);
        }

        public Range FindNext(object After = null)
        {
            var (what, lookIn) = Worksheet.LastFind;
            var all = Positions().ToList();
            // With no After cell the search checks the first cell first, whereas Excel starts
            // after the top-left cell and reaches it last.
            var start = After is Range after ? all.IndexOf((after.Row, after.Column)) + 1 : 0;
            for (var i = 0; i < all.Count; i++)
            {
                var (r, c) = all[(start + i) % all.Count];
                var cell = Worksheet.GetCell(r, c);
                var text = cell == null ? null : lookIn == XlFindLookIn.xlFormulas ? cell.Formula ?? Format(cell.Value) : Format(cell.Value);
                if (text != null && text.IndexOf(what, StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    return new Range(Worksheet, r, c, r, c);
                }
            }
            return null;
        }

        public void Calculate() => ExcelHost.Current.Calculate(Worksheet, Positions());

        public IEnumerator GetEnumerator() => Positions().Select(p => new Range(Worksheet, p.Row, p.Column, p.Row, p.Column)).GetEnumerator();

        internal static void SetContent(Cell cell, string text)
        {
            cell.Formula = text.StartsWith("=") ? text : null;
            cell.Value = text.StartsWith("=") || text.Length == 0 ? null
                : double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out var number) ? number
                : (object)text.TrimStart('\'');
        }

        private static string FormulaText(Cell cell) => cell?.Formula ?? Format(cell?.Value);

        internal static string Format(object value) => value is double d ? d.ToString(CultureInfo.InvariantCulture) : value?.ToString();

        private void Changed()
        {
            Worksheet.Parent.Saved = false;
            ExcelHost.Current?.FormulaChanged(this);
        }
    }

    /// <summary>The hyperlinks of the cells of a range.</summary>
    internal sealed class RangeHyperlinks : Hyperlinks
    {
        private readonly Range _range;

        internal RangeHyperlinks(Range range)
        {
            _range = range;
        }

        private IEnumerable<Cell> Linked => _range.Positions().Select(p => _range.Worksheet.GetCell(p.Row, p.Column)).Where(c => c?.Hyperlink != null);

        /// <summary>
        /// SubAddress, ScreenTip and TextToDisplay are ignored and the address string is returned,
        /// while Excel returns a Hyperlink object.
        /// </summary>
        public object Add(object Anchor, string Address, object SubAddress, object ScreenTip, object TextToDisplay)
        {
            var anchor = (Range)Anchor;
            foreach (var (r, c) in anchor.Positions())
            {
                anchor.Worksheet.GetCell(r, c, true).Hyperlink = Address;
            }
            return Address;
        }

        public int Count => Linked.Count();

        public void Delete()
        {
            foreach (var cell in Linked.ToList())
            {
                cell.Hyperlink = null;
            }
        }

        /// <summary>
        /// Yields address strings, where Excel's collection yields Hyperlink objects.
        /// </summary>
        public IEnumerator GetEnumerator() => Linked.Select(c => c.Hyperlink).GetEnumerator();
    }
}
