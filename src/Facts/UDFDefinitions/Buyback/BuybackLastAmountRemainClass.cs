/*
 * Defines the Excel worksheet function IS_BuybackLastAmountRemain, which takes one ticker and
 * returns a buyback value for it. Each call first finds its calling cell and lets the shared
 * wizard and authentication check answer if it wants to. It then derives the workbook name from
 * the caller's sheet name and hands the ticker to the shared batch runner under the
 * FactBuybackLastAmountRemain identity. ReturnHelper shapes the runner's result for the cell.
 */
using ExcelDna.Documentation;
using ExcelDna.Integration;
using Microsoft.CSharp.RuntimeBinder;
using Newtonsoft.Json;
using PostSharp.Patterns.Diagnostics;
using System;

namespace RalvoNor.Addin.Excel.Facts.UDFDefinitions.Buyback {
    public static class BuybackLastAmountRemainClass {
        /// <summary>
        /// Buyback defined udf.
        /// </summary>
        /// <param name="ticker">Stock Ticker..</param>
        [Log]
        [ExcelFunctionDoc(Name = "IS_BuybackLastAmountRemain",
                  Category = "Verity Buybacks",
                  Description = "The dollar value remaining on all open buyback plans for the company. Variable plans denoted using (–1).",
                  Summary = "Full Summary Description",
                  Returns = "Double",
                  Remarks = "Usage Comments",
                  HelpTopic = "https://www.docs.example/download.php?id=1195",
                  IsVolatile = false,
                  IsMacroType = true)]
        public static object BuybackLastAmountRemain([ExcelArgument(Description = "Enter the Ticker of the Stock Symbol - if entering directly in the formula enter with quotes, i.e. \"MFST\"")] string ticker) {
            // The as-cast leaves excelRef null when the caller is not a cell reference, and that
            // null is passed on unchanged to the later calls.
            var excelRef = XlCall.Excel(XlCall.xlfCaller) as ExcelReference;

            var wizardResult = FactUdf.HandleFunctionWizardAndNoAuthentication(excelRef);
            if (wizardResult != null) {
                return wizardResult;
            }

            string sheetName = (string)XlCall.Excel(XlCall.xlSheetNm, excelRef);
            string workbookName = AddIn.GetRalvoNorApplication().WorkbookNameRegex.Match(sheetName).Groups[1].Value;
            var args = new object[] { ticker };

            var result = FactUdf.BatchRunner.Run(workbookName, FactIdentities.FactUdfNameEnum.FactBuybackLastAmountRemain, args);
            // Only #N/A goes to ReturnHelper without a cell reference; every other result,
            // including other Excel errors, goes with the calling cell.
            if(result is ExcelError && (ExcelError)result == ExcelError.ExcelErrorNA) {
                return FactUdf.ReturnHelper(result, null);
            }

            return FactUdf.ReturnHelper(result, excelRef);
        }
    }
}
