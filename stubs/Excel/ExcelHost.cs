// Stand-in for Excel with Excel-DNA: loads an add-in as Excel-DNA does (AutoOpen, worksheet
// functions, ribbon), calculates one-call formulas on the workbook model, serves the C API calls,
// ExcelAsyncUtil.Observe topics and the macro queue that runs on its main thread.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using System.Xml.Linq;
using ExcelDna.Integration;
using ExcelDna.Integration.CustomUI;
using ExcelDna.Integration.Rtd;
using Microsoft.Office.Interop.Excel;
using PostSharp.Aspects.Advices;

namespace ExcelStandIn
{
    public sealed class ExcelHost : IRibbonUI
    {
        /// <summary>
        /// Matches only a formula that is one call, "=NAME(args)"; group 1 is the name, and group 2
        /// is everything between the first "(" and the last ")".
        /// </summary>
        private static readonly Regex FunctionCall = new Regex(@"^=\s*([A-Za-z_][\w.]*)\s*\((.*)\)\s*$", RegexOptions.Singleline);
        /// <summary>
        /// One A1-style cell with optional $ signs and an optional quoted or plain sheet prefix;
        /// ranges such as A1:B2 do not match.
        /// </summary>
        private static readonly Regex Reference = new Regex(@"^(?:'?([^!']+)'?!)?(\$?[A-Za-z]{1,3}\$?\d+)$");
        /// <summary>
        /// Finds cell addresses inside a formula: a token preceded by a name character, or followed
        /// by a digit or "(", is part of a name or call, not a reference.
        /// </summary>
        private static readonly Regex ReferenceToken = new Regex(@"(?<![A-Za-z0-9_])\$?([A-Za-z]{1,3})\$?(\d+)(?![\d(])");

        /// <summary>
        /// Function names are looked up case-insensitively, as Excel does.
        /// </summary>
        private readonly Dictionary<string, MethodInfo> _functions = new Dictionary<string, MethodInfo>(StringComparer.OrdinalIgnoreCase);
        private readonly List<IExcelAddIn> _addIns = new List<IExcelAddIn>();
        private readonly ConcurrentQueue<ExcelAction> _macros = new ConcurrentQueue<ExcelAction>();
        /// <summary>
        /// Filled by OnNext from whatever thread the source runs on; drained only in RunPending.
        /// </summary>
        private readonly ConcurrentQueue<ObservableTopic> _updated = new ConcurrentQueue<ObservableTopic>();
        /// <summary>
        /// Keyed by function name and typed arguments, and shared with source threads, so every
        /// access takes this lock.
        /// </summary>
        private readonly Dictionary<string, ObservableTopic> _topics = new Dictionary<string, ObservableTopic>();
        private readonly HashSet<(Worksheet Sheet, int Row, int Column)> _dirty = new HashSet<(Worksheet, int, int)>();
        /// <summary>
        /// The top entry is the cell being evaluated; xlfCaller and Observe read it, and an empty
        /// stack means no calculation is running.
        /// </summary>
        private readonly Stack<(ExcelReference Reference, Worksheet Sheet, int Row, int Column)> _callers =
            new Stack<(ExcelReference, Worksheet, int, int)>();
        private ExcelRibbon _ribbon;
        private XElement _customUi;

        public ExcelHost()
        {
            // XlCall and ExcelAsyncUtil route to the latest host, so constructing a second host
            // redirects them.
            Current = this;
            Application = new Application();
            ExcelDnaUtil.Application = Application;
            // The thread that constructs the host counts as Excel's main thread.
            MainThread = Thread.CurrentThread;
        }

        public static ExcelHost Current { get; private set; }
        public Application Application { get; }
        public Thread MainThread { get; }
        public IEnumerable<string> FunctionNames => _functions.Keys;
        public int RibbonInvalidations { get; private set; }

        /// <summary>Loads the add-in as Excel-DNA does: AutoOpen, its worksheet functions, its ribbon.</summary>
        public void LoadAddIn(string path)
        {
            var assembly = Assembly.LoadFrom(path);
            Type[] types;
            try
            {
                types = assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                // Keeps the types that did load; the entries of types that failed are null.
                types = e.Types.Where(t => t != null).ToArray();
            }

            // Types that need what this machine lacks (WPF) cannot be inspected; Excel-DNA would
            // not get to them either.
            bool Is(Type type, Func<Type, bool> test)
            {
                try
                {
                    return test(type);
                }
                catch (TypeLoadException)
                {
                    return false;
                }
            }

            foreach (var type in types.Where(t => Is(t, x => typeof(IExcelAddIn).IsAssignableFrom(x) && !x.IsAbstract)))
            {
                // AutoOpen runs before any function or the ribbon is registered, so a formula
                // calculated during it gives #NAME?.
                var addIn = (IExcelAddIn)Activator.CreateInstance(type, true);
                _addIns.Add(addIn);
                addIn.AutoOpen();
            }

            foreach (var method in types.Where(t => Is(t, x => x.IsPublic || x.IsNestedPublic))
                         .SelectMany(t => t.GetMethods(BindingFlags.Public | BindingFlags.Static)))
            {
                var function = method.GetCustomAttribute<ExcelFunctionAttribute>();
                if (function != null)
                {
                    // ExcelFunction.Name wins over the method name; a later method with the same
                    // name replaces an earlier one.
                    _functions[function.Name ?? method.Name] = method;
                }
            }

            // Only the first non-abstract ribbon type is loaded.
            var ribbonType = types.FirstOrDefault(t => Is(t, x => typeof(ExcelRibbon).IsAssignableFrom(x) && !x.IsAbstract));
            if (ribbonType != null)
            {
                _ribbon = (ExcelRibbon)Activator.CreateInstance(ribbonType, true);
                // XDocument.Parse throws when GetCustomUI returns null.
                _customUi = XDocument.Parse(_ribbon.GetCustomUI("Microsoft.Excel.Workbook")).Root;
                var onLoad = (string)_customUi.Attribute("onLoad");
                if (onLoad != null)
                {
                    // The host passes itself as the IRibbonUI, so the add-in's Invalidate calls
                    // are counted in RibbonInvalidations.
                    RibbonCallback(onLoad, this);
                }
            }
        }

        public void UnloadAddIns()
        {
            // Loops over a copy, since closing a workbook can change Workbooks.Items; workbooks
            // close before AutoClose runs.
            foreach (var workbook in Application.Workbooks.Items.ToList())
            {
                workbook.Close();
            }
            foreach (var addIn in _addIns)
            {
                addIn.AutoClose();
            }
            _addIns.Clear();
        }

        #region Ribbon

        public void Invalidate() => RibbonInvalidations++;

        public void InvalidateControl(string controlId) => RibbonInvalidations++;

        private sealed class RibbonControl : IRibbonControl
        {
            public string Id { get; set; }
            public string Tag { get; set; }
        }

        /// <summary>
        /// Callbacks resolve by name, public or not; a missing name gives a NullReferenceException.
        /// </summary>
        private object RibbonCallback(string name, params object[] arguments) =>
            _ribbon.GetType().GetMethod(name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(_ribbon, arguments);

        private object Query(XElement button, string attribute, object fallback)
        {
            // A callback such as getLabel wins over a plain label attribute on the same button.
            var callback = (string)button.Attribute("get" + char.ToUpper(attribute[0]) + attribute.Substring(1));
            if (callback != null)
            {
                return RibbonCallback(callback, new RibbonControl { Id = (string)button.Attribute("id"), Tag = (string)button.Attribute("tag") });
            }
            var value = (string)button.Attribute(attribute);
            // The fallback's type decides the parsing: a bool fallback parses the attribute with
            // bool.Parse, which throws on text other than true or false.
            return value == null ? fallback : fallback is bool ? (object)bool.Parse(value) : value;
        }

        /// <summary>Each button as Excel draws it: id, label, enabled, visible, has an image.</summary>
        public IList<(string Id, string Label, bool Enabled, bool Visible, bool Image)> RibbonButtons() =>
            _customUi?.Descendants().Where(e => e.Name.LocalName == "button")
                .Select(b => ((string)b.Attribute("id"), (string)Query(b, "label", ""), (bool)Query(b, "enabled", true),
                    (bool)Query(b, "visible", true), Query(b, "image", null) != null))
                .ToList() ?? new List<(string, string, bool, bool, bool)>();

        /// <summary>Presses a button: false when it is missing, hidden or disabled.</summary>
        public bool Press(string id)
        {
            var button = _customUi?.Descendants().FirstOrDefault(e => e.Name.LocalName == "button" && (string)e.Attribute("id") == id);
            if (button == null || !(bool)Query(button, "visible", true) || !(bool)Query(button, "enabled", true))
            {
                return false;
            }
            RibbonCallback((string)button.Attribute("onAction"), new RibbonControl { Id = id, Tag = (string)button.Attribute("tag") });
            return true;
        }

        #endregion

        #region C API

        public object Call(int function, object[] parameters)
        {
            switch (function)
            {
                case XlCall.xlfCaller:
                    // Outside a cell's evaluation there is no caller, and the answer is #REF!.
                    return _callers.Count > 0 ? (object)_callers.Peek().Reference : ExcelError.ExcelErrorRef;
                case XlCall.xlSheetNm:
                {
                    var sheet = Sheet((ExcelReference)parameters[0]);
                    return "[" + sheet.Parent.Name + "]" + sheet.Name;
                }
                case XlCall.xlfReftext:
                {
                    var reference = (ExcelReference)parameters[0];
                    var sheet = Sheet(reference);
                    // ExcelReference counts from 0 and Range from 1: RowFirst 0, ColumnFirst 0
                    // gives "[Book]Sheet!$A$1".
                    var range = new Range(sheet, reference.RowFirst + 1, reference.ColumnFirst + 1, reference.RowLast + 1, reference.ColumnLast + 1);
                    return "[" + sheet.Parent.Name + "]" + sheet.Name + "!" + range.Address[true, true];
                }
                case XlCall.xlfGetDocument:
                    // The code maps automatic to 1, semiautomatic to 2 and anything else to 3;
                    // xlcOptionsCalculation reads back the same codes.
                    return Application.Calculation == XlCalculation.xlCalculationAutomatic ? 1.0
                        : Application.Calculation == XlCalculation.xlCalculationSemiautomatic ? 2.0 : 3.0;
                case XlCall.xlcOptionsCalculation:
                    // Any code other than 1 or 2 sets manual calculation.
                    var mode = Convert.ToInt32(parameters[0]);
                    Application.Calculation = mode == 1 ? XlCalculation.xlCalculationAutomatic
                        : mode == 2 ? XlCalculation.xlCalculationSemiautomatic : XlCalculation.xlCalculationManual;
                    return true;
                case XlCall.xlfGetWorkspace:
                    // Every GET.WORKSPACE query answers with ScreenUpdating; the requested item is
                    // not read.
                    return Application.ScreenUpdating;
                case XlCall.xlcEcho:
                    Application.ScreenUpdating = Convert.ToBoolean(parameters[0]);
                    return true;
                default:
                    throw new NotSupportedException("XlCall " + function);
            }
        }

        private Worksheet Sheet(ExcelReference reference) =>
            Application.Workbooks.Items.SelectMany(w => w.Worksheets.Items).First(s => s.Id == reference.SheetId);

        #endregion

        #region Main thread: macros and observed topics

        public void QueueMacro(ExcelAction action) => _macros.Enqueue(action);

        public object Observe(string functionName, object parameters, ExcelObservableSource source)
        {
            // The key holds each argument's type and invariant text, e.g. "F|String:x|Double:2",
            // so int 2 and double 2 are separate topics; a null argument adds "|:".
            var key = functionName + "|" + string.Join("|", ((parameters as object[]) ?? new[] { parameters })
                .Select(p => p?.GetType().Name + ":" + Convert.ToString(p, CultureInfo.InvariantCulture)));
            // Peek throws InvalidOperationException when Observe is called outside a cell's
            // evaluation.
            var caller = _callers.Peek();
            ObservableTopic topic;
            bool isNew;
            lock (_topics)
            {
                isNew = !_topics.TryGetValue(key, out topic);
                if (isNew)
                {
                    topic = new ObservableTopic(t => _updated.Enqueue(t));
                    _topics[key] = topic;
                }
                // Every calling cell is recorded, so a new value recalculates all of them.
                topic.Callers.Add((caller.Sheet, caller.Row, caller.Column));
            }
            if (isNew)
            {
                // Subscribing outside the lock keeps a slow or synchronous source from holding
                // _topics.
                topic.Subscription = source().Subscribe(topic);
            }
            if (!topic.HasValue)
            {
                return ExcelError.ExcelErrorNA;
            }
            // A completed topic counts as delivered once its value has been returned; the
            // outermost Calculate then disposes it, and the next identical call subscribes again.
            topic.Delivered = topic.Completed;
            return topic.Value;
        }

        /// <summary>Runs queued macros and calculates the cells of topics that got a value; true if anything ran.</summary>
        public bool RunPending()
        {
            var ran = false;
            // Macros run before topic cells are recalculated; a failing macro is logged and the
            // rest still run.
            while (_macros.TryDequeue(out var macro))
            {
                ran = true;
                try
                {
                    macro();
                }
                catch (Exception e)
                {
                    Console.Error.WriteLine("macro failed: " + e);
                }
            }

            // The callers of all updated topics are merged, so a cell used by several topics
            // calculates once.
            var callers = new HashSet<(Worksheet Sheet, int Row, int Column)>();
            while (_updated.TryDequeue(out var topic))
            {
                lock (_topics)
                {
                    callers.UnionWith(topic.Callers);
                }
            }
            if (callers.Count > 0)
            {
                ran = true;
                foreach (var group in callers.GroupBy(c => c.Sheet))
                {
                    Calculate(group.Key, group.Select(c => (c.Row, c.Column)).ToList());
                }
            }
            return ran;
        }

        /// <summary>True while an observed call waits for its value.</summary>
        public bool HasPendingTopics
        {
            get
            {
                lock (_topics)
                {
                    // A topic that never gets a value keeps WaitUntilIdle busy until its timeout.
                    return _topics.Values.Any(t => !t.HasValue);
                }
            }
        }

        /// <summary>Works the main thread until nothing has happened for the quiet time, or the timeout.</summary>
        public void WaitUntilIdle(TimeSpan timeout, TimeSpan quiet)
        {
            // E.g. with a timeout of 10 s and quiet of 0.5 s, this returns after 0.5 s without
            // activity, or at 10 s at the latest.
            var end = DateTime.UtcNow + timeout;
            var lastActivity = DateTime.UtcNow;
            while (DateTime.UtcNow < end)
            {
                // Excel's main thread pumps window messages, so dialogs of other threads show.
                System.Windows.Forms.Application.DoEvents();
                if (RunPending() || HasPendingTopics)
                {
                    lastActivity = DateTime.UtcNow;
                }
                else if (DateTime.UtcNow - lastActivity > quiet)
                {
                    return;
                }
                Thread.Sleep(20);
            }
        }

        private void DisposeDeliveredTopics(Func<ObservableTopic, bool> done)
        {
            List<ObservableTopic> finished;
            lock (_topics)
            {
                // Keys are collected first because removing from a Dictionary while enumerating it
                // throws; subscriptions are disposed after the lock is released.
                var keys = _topics.Where(t => done(t.Value)).Select(t => t.Key).ToList();
                finished = keys.Select(k => _topics[k]).ToList();
                keys.ForEach(k => _topics.Remove(k));
            }
            foreach (var topic in finished)
            {
                topic.Subscription?.Dispose();
            }
        }

        internal void ClosedBook(Workbook workbook) =>
            DisposeDeliveredTopics(t => t.Callers.All(c => c.Sheet.Parent == workbook));

        #endregion

        #region Calculation

        public void CalculateAll()
        {
            foreach (var workbook in Application.Workbooks.Items.ToList())
            foreach (var sheet in workbook.Worksheets.Items)
            {
                // Cell keys are copied because calculating creates cells in sheet.Cells.
                Calculate(sheet, sheet.Cells.Keys.ToList());
            }
        }

        internal void CalculateDirty()
        {
            // Copied and cleared before calculating, since Calculate removes entries and
            // evaluation can add new ones.
            var dirty = _dirty.ToList();
            _dirty.Clear();
            foreach (var group in dirty.GroupBy(d => d.Sheet))
            {
                Calculate(group.Key, group.Select(d => (d.Row, d.Column)).ToList());
            }
        }

        internal void FormulaChanged(Range range)
        {
            _dirty.UnionWith(range.Positions().Select(p => (range.Worksheet, p.Row, p.Column)));
            // While a cell is being evaluated, changed formulas stay dirty instead of calculating
            // within that evaluation.
            if (Application.Calculation == XlCalculation.xlCalculationAutomatic && _callers.Count == 0)
            {
                CalculateDirty();
            }
        }

        internal void Calculate(Worksheet sheet, IEnumerable<(int Row, int Column)> positions)
        {
            var changed = new List<(int Row, int Column)>();
            // Nested calls for dependents restore this state; only the outermost call, which
            // started from xlDone, disposes topics and raises AfterCalculate.
            var outer = Application.CalculationState;
            Application.CalculationState = XlCalculationState.xlCalculating;
            foreach (var (row, column) in positions.OrderBy(p => p.Row).ThenBy(p => p.Column).ToList())
            {
                var cell = sheet.GetCell(row, column);
                // Cells without a formula are skipped, and so are array-formula cells other than
                // the top-left one, which calculates the whole area.
                if (cell?.Formula == null || (cell.ArrayRange != null && (cell.ArrayRange.Row != row || cell.ArrayRange.Column != column)))
                {
                    continue;
                }
                _dirty.Remove((sheet, row, column));
                changed.AddRange(CalculateCell(sheet, row, column, cell));
            }

            // Formulas that refer to a cell whose value changed are calculated again.
            var changedSet = new HashSet<(int, int)>(changed);
            // String literals are removed first so text like "A1" is not taken for a reference;
            // only cells of this sheet are scanned, and cells changed in this pass are excluded.
            var dependents = sheet.Cells.Where(c => c.Value.Formula != null && !changedSet.Contains(c.Key) &&
                    ReferenceToken.Matches(Regex.Replace(c.Value.Formula, "\"[^\"]*\"", ""))
                        .Cast<Match>().Any(m => changedSet.Contains(CellAddress.Parse(m.Value))))
                .Select(c => c.Key).ToList();
            if (dependents.Count > 0)
            {
                Calculate(sheet, dependents);
            }

            Application.CalculationState = outer;
            if (outer == XlCalculationState.xlDone)
            {
                DisposeDeliveredTopics(t => t.Delivered);
                Application.RaiseAfterCalculate();
            }
        }

        private IEnumerable<(int Row, int Column)> CalculateCell(Worksheet sheet, int row, int column, Cell cell)
        {
            var area = cell.ArrayRange ?? new Range(sheet, row, column, row, column);
            // The 1-based area becomes a 0-based reference: B3 gives row 2, column 1.
            var reference = new ExcelReference(area.Row - 1, area.LastRow - 1, area.Column - 1, area.LastColumn - 1, sheet.Id);
            object result;
            _callers.Push((reference, sheet, row, column));
            try
            {
                result = Evaluate(sheet, cell.Formula);
            }
            finally
            {
                // Popped in finally, so a throwing function still leaves the caller stack
                // balanced.
                _callers.Pop();
            }

            var changed = new List<(int, int)>();
            foreach (var (r, c) in area.Positions())
            {
                // An array spreads over the area, with #N/A past its bounds (a 2x1 array in a 3x1
                // area leaves the third cell #N/A); a single value fills every cell.
                var value = result is object[,] array
                    ? (r - area.Row < array.GetLength(0) && c - area.Column < array.GetLength(1) ? array[r - area.Row, c - area.Column] : ExcelError.ExcelErrorNA)
                    : result;
                var target = sheet.GetCell(r, c, true);
                value = ToCellValue(value);
                // Only cells whose value actually changed are reported, so an unchanged result
                // does not recalculate dependents.
                if (!Equals(target.Value, value))
                {
                    target.Value = value;
                    changed.Add((r, c));
                }
            }
            return changed;
        }

        private static object ToCellValue(object value)
        {
            switch (value)
            {
                case null:
                case ExcelEmpty _:
                case ExcelMissing _:
                    return null;
                case object[,] array:
                    // An array in a single cell shows its top-left element; an empty array leaves
                    // the cell empty.
                    return array.Length > 0 ? ToCellValue(array[0, 0]) : null;
                case DateTime date:
                    // Dates are stored as OLE Automation serial numbers, as Excel keeps them.
                    return date.ToOADate();
                case string _:
                case bool _:
                case double _:
                case ExcelError _:
                    return value;
                case int _:
                case long _:
                case float _:
                case decimal _:
                    return Convert.ToDouble(value, CultureInfo.InvariantCulture);
                default:
                    // Any other result type becomes #VALUE!.
                    return ExcelError.ExcelErrorValue;
            }
        }

        private object Evaluate(Worksheet sheet, string formula)
        {
            var call = FunctionCall.Match(formula);
            if (!call.Success)
            {
                var single = formula.TrimStart('=').Trim();
                // A formula that is not a single call must be one cell reference: "=A1" gives A1's
                // value, while "=1+2" or "=5" gives #NAME?.
                return Reference.IsMatch(single) ? ReferenceValue(sheet, single) ?? ExcelEmpty.Value : ExcelError.ExcelErrorName;
            }
            if (!_functions.TryGetValue(call.Groups[1].Value, out var method))
            {
                return ExcelError.ExcelErrorName;
            }

            var texts = SplitArguments(call.Groups[2].Value);
            var parameters = method.GetParameters();
            var arguments = new object[parameters.Length];
            for (var i = 0; i < parameters.Length; i++)
            {
                // Parameters beyond the written arguments get ExcelMissing; extra written
                // arguments are ignored.
                var value = i < texts.Count ? Argument(sheet, texts[i]) : ExcelMissing.Value;
                // An error reaching a parameter that is not object makes the whole call #VALUE!
                // without invoking the function.
                if (value is ExcelError && parameters[i].ParameterType != typeof(object))
                {
                    return ExcelError.ExcelErrorValue;
                }
                arguments[i] = ToParameter(value, parameters[i].ParameterType);
            }

            try
            {
                return AspectRunner.Invoke(method, arguments);
            }
            catch (Exception e)
            {
                // TargetInvocationException is unwrapped so the log shows the function's own
                // exception.
                Console.Error.WriteLine(call.Groups[1].Value + " failed: " + (e is TargetInvocationException ? e.InnerException : e));
                return ExcelError.ExcelErrorValue;
            }
        }

        /// <summary>An argument as Excel passes it: a literal, a cell's value (ExcelEmpty when empty), or ExcelMissing.</summary>
        private object Argument(Worksheet sheet, string text)
        {
            text = text.Trim();
            if (text.Length == 0)
            {
                return ExcelMissing.Value;
            }
            // Length over 1 keeps a lone quote from counting as a literal; doubled quotes become
            // one, so "a""b" gives a"b.
            if (text.StartsWith("\"") && text.EndsWith("\"") && text.Length > 1)
            {
                return text.Substring(1, text.Length - 2).Replace("\"\"", "\"");
            }
            // bool.TryParse ignores case, so TRUE and false both become booleans.
            if (bool.TryParse(text, out var flag))
            {
                return flag;
            }
            // Numbers are parsed with the invariant culture, so the decimal separator is always
            // ".".
            if (double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out var number))
            {
                return number;
            }
            return Reference.IsMatch(text) ? ReferenceValue(sheet, text) ?? ExcelEmpty.Value : ExcelError.ExcelErrorName;
        }

        private object ReferenceValue(Worksheet sheet, string text)
        {
            var match = Reference.Match(text);
            // A sheet prefix is looked up within the calling sheet's own workbook.
            var target = match.Groups[1].Success ? sheet.Parent.Worksheets[match.Groups[1].Value] : sheet;
            var (row, column) = CellAddress.Parse(match.Groups[2].Value);
            // An empty cell gives null, which callers turn into ExcelEmpty.
            return target.GetCell(row, column)?.Value;
        }

        private static object ToParameter(object value, Type type)
        {
            if (type == typeof(object))
            {
                return value;
            }
            var blank = value is ExcelMissing || value is ExcelEmpty;
            if (type == typeof(string))
            {
                // A blank argument becomes "", and a bool becomes TRUE or FALSE as Excel shows it;
                // other values use the current culture.
                return blank ? string.Empty
                    : value is bool b ? (b ? "TRUE" : "FALSE")
                    : Convert.ToString(value, CultureInfo.CurrentCulture);
            }
            if (blank)
            {
                // A blank argument becomes the type's default, e.g. 0 for double or false for
                // bool, and null for reference types.
                return type.IsValueType ? Activator.CreateInstance(type) : null;
            }
            return Convert.ChangeType(value, type, CultureInfo.CurrentCulture);
        }

        private static List<string> SplitArguments(string text)
        {
            var arguments = new List<string>();
            // "F()" has no arguments, so every parameter gets ExcelMissing; "F(,)" has two empty
            // ones.
            if (text.Trim().Length == 0)
            {
                return arguments;
            }
            var current = new System.Text.StringBuilder();
            var quoted = false;
            foreach (var ch in text)
            {
                // Commas inside a quoted string do not split an argument; an escaped "" toggles
                // twice and leaves the state unchanged.
                if (ch == '"')
                {
                    quoted = !quoted;
                }
                if (ch == ',' && !quoted)
                {
                    arguments.Add(current.ToString());
                    current.Clear();
                    continue;
                }
                current.Append(ch);
            }
            arguments.Add(current.ToString());
            return arguments;
        }

        #endregion
    }
}
