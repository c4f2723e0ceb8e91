/*
 * Defines the Excel worksheet function IS_BuybackLastAmountRemainOut, which looks up one buyback
 * figure for a ticker. The calling cell is resolved first, and a non-null reply from the shared
 * wizard and authentication check ends the call at once. Otherwise the workbook name is taken from
 * the caller's sheet name. The ticker is then run through the shared batch runner as the
 * FactBuybackLastAmountRemainOut fact, and ReturnHelper turns the result into the cell's value.
 */
using ExcelDna.Documentation;
using ExcelDna.Integration;
using Microsoft.CSharp.RuntimeBinder;
using Newtonsoft.Json;
using PostSharp.Patterns.Diagnostics;
using System;

namespace RalvoNor.Addin.Excel.Facts.UDFDefinitions.Buyback {
    public static class BuybackLastAmountRemainOutClass {
        /// <summary>
        /// Buyback defined udf.
        /// </summary>
        /// <param name="ticker">Stock Ticker..</param>
        [Log]
        [ExcelFunctionDoc(Name = "IS_BuybackLastAmountRemainOut",
                  Category = "Verity Buybacks",
                  Description = "The percentage of outstanding shares remaining on all open buyback plans for the company. Variable plans denoted using (–1).",
                  Summary = "Full Summary Description",
                  Returns = "Double",
                  Remarks = "Usage Comments",
                  HelpTopic = "https://www.docs.example/download.php?id=1195",
                  IsVolatile = false,
                  IsMacroType = true)]
        public static object BuybackLastAmountRemainOut([ExcelArgument(Description = "Enter the Ticker of the Stock Symbol - if entering directly in the formula enter with quotes, i.e. \"MFST\"")] string ticker) {
            var excelRef = XlCall.Excel(XlCall.xlfCaller) as ExcelReference;

            var wizardResult = FactUdf.HandleFunctionWizardAndNoAuthentication(excelRef);
            if (wizardResult != null) {
                return wizardResult;
            }

            string sheetName = (string)XlCall.Excel(XlCall.xlSheetNm, excelRef);
            // Group 1 of the application's workbook-name pattern, applied to the sheet name,
            // selects the workbook; if the pattern does not match, Groups[1].Value is empty and is
            // passed on as is.
            string workbookName = AddIn.GetRalvoNorApplication().WorkbookNameRegex.Match(sheetName).Groups[1].Value;
            var args = new object[] { ticker };

            var result = FactUdf.BatchRunner.Run(workbookName, FactIdentities.FactUdfNameEnum.FactBuybackLastAmountRemainOut, args);
            // A #N/A result is returned through ReturnHelper with no caller reference, while any
            // other result carries excelRef.
            if(result is ExcelError && (ExcelError)result == ExcelError.ExcelErrorNA) {
                return FactUdf.ReturnHelper(result, null);
            }

            return FactUdf.ReturnHelper(result, excelRef);
        }
    }
}
