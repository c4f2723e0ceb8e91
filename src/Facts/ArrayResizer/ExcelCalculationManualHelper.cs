/*
 * Saves the calculation setting that GET.DOCUMENT type 14 returns, sets OPTIONS.CALCULATION to 3,
 * and restores the saved value on Dispose, so a using block scopes the change.
 */
using System;
using ExcelDna.Integration;

namespace RalvoNor.Addin.Excel.Facts.ArrayResizer
{
    public class ExcelCalculationManualHelper : XlCall, IDisposable
    {
        private object oldCalculationMode;
        public ExcelCalculationManualHelper()
        {
            oldCalculationMode = XlCall.Excel(XlCall.xlfGetDocument, 14);
            XlCall.Excel(XlCall.xlcOptionsCalculation, 3);
        }

        public void Dispose()
        {
            XlCall.Excel(XlCall.xlcOptionsCalculation, oldCalculationMode);
        }
    }
}
