/*
 * Defines the Excel worksheet function IS_BuybackLastDate, which returns a buyback date value for
 * a ticker. A call resolves its calling cell and returns early whenever the shared wizard and
 * authentication check yields a non-null value. Otherwise the workbook name is drawn from the
 * caller's sheet name. The ticker is then passed to the shared batch runner as the
 * FactBuybackLastDate fact. ReturnHelper converts the result for the cell.
 */
using ExcelDna.Documentation;
using ExcelDna.Integration;
using ExcelDna.Integration.CustomUI;
using Microsoft.CSharp.RuntimeBinder;
using ExcelDna.Integration.Rtd;
using System.Dynamic;
using Newtonsoft.Json;
using PostSharp.Patterns.Diagnostics;
using System.Web;
using System.ComponentModel;
using System.Timers;

namespace RalvoNor.Addin.Excel.Facts.UDFDefinitions.Buyback {
    public static class BuybackLastDateClass {
        /// <summary>
        /// Buyback defined udf.
        /// </summary>
        /// <param name="ticker">Stock Ticker..</param>
        [Log]
        [ExcelFunctionDoc(Name = "IS_BuybackLastDate",
                  Category = "Verity Buybacks",
                  Description = "Most Recent Buyback Disclosure: The disclosure date of the most recent quarterly buyback.",
                  Summary = "Full Summary Description",
                  Returns = "Date",
                  Remarks = "Usage Comments",
                  HelpTopic = "https://www.docs.example/download.php?id=1195",
                  IsVolatile = false,
                  IsMacroType = true)]
        public static object BuybackLastDate([ExcelArgument(Description = "Enter the Ticker of the Stock Symbol - if entering directly in the formula enter with quotes, i.e. \"MFST\"")] string ticker) {
            var excelRef = XlCall.Excel(XlCall.xlfCaller) as ExcelReference;

            // This check runs before the sheet name is read, so a non-null answer from it skips
            // the sheet lookup and the batch run entirely.
            var wizardResult = FactUdf.HandleFunctionWizardAndNoAuthentication(excelRef);
            if (wizardResult != null) {
                return wizardResult;
            }

            string sheetName = (string)XlCall.Excel(XlCall.xlSheetNm, excelRef);
            string workbookName = AddIn.GetRalvoNorApplication().WorkbookNameRegex.Match(sheetName).Groups[1].Value;
            var args = new object[] { ticker };

            var result = FactUdf.BatchRunner.Run(workbookName, FactIdentities.FactUdfNameEnum.FactBuybackLastDate, args);
            // #N/A is handed to ReturnHelper with a null reference; any other result, including
            // other error values, is handed over with the calling cell.
            if(result is ExcelError && (ExcelError)result == ExcelError.ExcelErrorNA) {
                return FactUdf.ReturnHelper(result, null);
            }

            return FactUdf.ReturnHelper(result, excelRef);
        }
    }
}
