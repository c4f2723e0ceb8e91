// Stand-in for Excel-DNA (ExcelDna.Integration, .CustomUI, .Rtd, ExcelDna.Documentation): the
// members the add-in calls, answered by the stand-in's host (ExcelHost.cs) on its workbook model.
using System;
using System.Collections.Generic;
using ExcelStandIn;

namespace ExcelDna.Integration
{
    public enum ExcelError
    {
        ExcelErrorNull = 0,
        ExcelErrorDiv0 = 7,
        ExcelErrorValue = 15,
        ExcelErrorRef = 23,
        ExcelErrorName = 29,
        ExcelErrorNum = 36,
        ExcelErrorNA = 42,
        ExcelErrorGettingData = 43
    }

    public sealed class ExcelEmpty
    {
        public static readonly ExcelEmpty Value = new ExcelEmpty();

        private ExcelEmpty()
        {
        }
    }

    public sealed class ExcelMissing
    {
        public static readonly ExcelMissing Value = new ExcelMissing();

        private ExcelMissing()
        {
        }
    }

    /// <summary>A rectangle of cells of one sheet, 0-based as the C API counts.</summary>
    public sealed class ExcelReference
    {
        public ExcelReference(int rowFirst, int rowLast, int columnFirst, int columnLast, IntPtr sheetId)
        {
            RowFirst = rowFirst;
            RowLast = rowLast;
            ColumnFirst = columnFirst;
            ColumnLast = columnLast;
            SheetId = sheetId;
        }

        public int RowFirst { get; }
        public int RowLast { get; }
        public int ColumnFirst { get; }
        public int ColumnLast { get; }
        public IntPtr SheetId { get; }
    }

    public delegate void ExcelAction();

    public delegate IExcelObservable ExcelObservableSource();

    public interface IExcelObserver
    {
        void OnCompleted();
        void OnError(Exception exception);
        void OnNext(object value);
    }

    public interface IExcelObservable
    {
        IDisposable Subscribe(IExcelObserver observer);
    }

    public interface IExcelAddIn
    {
        void AutoOpen();
        void AutoClose();
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class ExcelFunctionAttribute : Attribute
    {
        public ExcelFunctionAttribute()
        {
        }

        public ExcelFunctionAttribute(string description)
        {
            Description = description;
        }

        public string Name { get; set; }
        public string Description { get; set; }
        public string Category { get; set; }
        public string HelpTopic { get; set; }
        public bool IsVolatile { get; set; }
        public bool IsMacroType { get; set; }
    }

    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
    public class ExcelArgumentAttribute : Attribute
    {
        public string Name { get; set; }
        public string Description { get; set; }
    }

    /// <summary>The C API calls the add-in makes.</summary>
    public class XlCall
    {
        public const int xlfCaller = 89;
        public const int xlfReftext = 146;
        public const int xlfGetWorkspace = 186;
        public const int xlfGetDocument = 188;
        public const int xlSheetNm = 16389;
        public const int xlcEcho = 32909;
        public const int xlcOptionsCalculation = 33166;

        public static object Excel(int xlFunction, params object[] parameters) => ExcelHost.Current.Call(xlFunction, parameters);
    }

    public static class ExcelAsyncUtil
    {
        /// <summary>Runs the action on the host's main thread between calculations.</summary>
        public static void QueueAsMacro(ExcelAction action) => ExcelHost.Current.QueueMacro(action);

        public static object Observe(string callerFunctionName, object callerParameters, ExcelObservableSource observableSource) =>
            ExcelHost.Current.Observe(callerFunctionName, callerParameters, observableSource);
    }

    public static class ExcelDnaUtil
    {
        public static object Application { get; internal set; }

        /// <summary>The stand-in has no Function Wizard.</summary>
        public static bool IsInFunctionWizard() => false;
    }
}

namespace ExcelDna.Integration.Rtd
{
    /// <summary>One observed call (function name and arguments) and the cells that made it.</summary>
    public sealed class ObservableTopic : IExcelObserver
    {
        private readonly Action<ObservableTopic> _updated;

        internal ObservableTopic(Action<ObservableTopic> updated)
        {
            _updated = updated;
        }

        public object Value { get; private set; } = ExcelError.ExcelErrorNA;
        public bool HasValue { get; private set; }
        public bool Completed { get; private set; }
        internal bool Delivered { get; set; }
        internal IDisposable Subscription { get; set; }
        internal readonly HashSet<(Microsoft.Office.Interop.Excel.Worksheet Sheet, int Row, int Column)> Callers =
            new HashSet<(Microsoft.Office.Interop.Excel.Worksheet, int, int)>();

        public void OnNext(object value)
        {
            Value = value;
            HasValue = true;
            _updated(this);
        }

        public void OnCompleted() => Completed = true;

        public void OnError(Exception exception)
        {
            Console.Error.WriteLine("observed call failed: " + exception);
            Completed = true;
            OnNext(ExcelError.ExcelErrorValue);
        }
    }
}

namespace ExcelDna.Integration.CustomUI
{
    public interface IRibbonUI
    {
        void Invalidate();
        void InvalidateControl(string controlId);
    }

    public interface IRibbonControl
    {
        string Id { get; }
        string Tag { get; }
    }

    public abstract class ExcelRibbon
    {
        /// <summary>
        /// Returns null here, whereas the Excel-DNA base class supplies the ribbon XML from the
        /// add-in's .dna file; the host parses the result unchecked, so a ribbon has to override
        /// this.
        /// </summary>
        public virtual string GetCustomUI(string RibbonID) => null;
    }
}

namespace ExcelDna.Documentation
{
    [AttributeUsage(AttributeTargets.Method)]
    public class ExcelFunctionDocAttribute : ExcelDna.Integration.ExcelFunctionAttribute
    {
        public string Summary { get; set; }
        public string Returns { get; set; }
        public string Remarks { get; set; }
    }
}
