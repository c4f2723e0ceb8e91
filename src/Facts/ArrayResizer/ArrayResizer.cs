using ExcelDna.Integration;

namespace RalvoNor.Addin.Excel.Facts.ArrayResizer
{
    /// <summary>
    /// Makes the calling array formula as large as the array that a worksheet function returns.
    /// </summary>
    public static class ArrayResizer
    {
        /// <summary>
        /// Returns the result as it is. When it is an array of another size than the calling range,
        /// a macro then enters the caller's formula as an array formula over a range of the array's
        /// size, which Excel calculates again.
        /// </summary>
        public static object Resize(object result)
        {
            var caller = XlCall.Excel(XlCall.xlfCaller) as ExcelReference;
            if (!(result is object[,] array) || caller == null)
            {
                return result;
            }

            var rows = array.GetLength(0);
            var columns = array.GetLength(1);
            if (caller.RowLast - caller.RowFirst + 1 == rows && caller.ColumnLast - caller.ColumnFirst + 1 == columns)
            {
                return result;
            }

            var target = new ExcelReference(caller.RowFirst, caller.RowFirst + rows - 1,
                caller.ColumnFirst, caller.ColumnFirst + columns - 1, caller.SheetId);
            ExcelAsyncUtil.QueueAsMacro(() => EnterArrayFormula(caller, target));
            return result;
        }

        private static void EnterArrayFormula(ExcelReference caller, ExcelReference target)
        {
            using (new ExcelEchoOffHelper())
            using (new ExcelCalculationManualHelper())
            {
                var callerRange = AddIn.ExcelApplication.Range[XlCall.Excel(XlCall.xlfReftext, caller, true)];
                var formula = callerRange.HasArray ? callerRange.FormulaArray : callerRange.Formula;
                if (callerRange.HasArray)
                {
                    callerRange.FormulaArray = null;
                }
                AddIn.ExcelApplication.Range[XlCall.Excel(XlCall.xlfReftext, target, true)].FormulaArray = formula;
            }
        }
    }
}
