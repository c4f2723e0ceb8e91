/*
 * Defines the Excel worksheet function IS_BuybackLastAvgPrice for one ticker. The function
 * resolves the calling cell and gives the shared wizard and authentication check the first chance
 * to answer. It then reads the caller's sheet name to find the workbook. Next it submits the
 * ticker to the shared batch runner as the FactBuybackLastAvgPrice fact. ReturnHelper finally maps
 * the runner's result to the cell, passing the caller reference for every result except #N/A.
 */
using ExcelDna.Documentation;
using ExcelDna.Integration;
using Microsoft.CSharp.RuntimeBinder;
using Newtonsoft.Json;
using PostSharp.Patterns.Diagnostics;
using System;

namespace RalvoNor.Addin.Excel.Facts.UDFDefinitions.Buyback {
    public static class BuybackLastAvgPriceClass {
        /// <summary>
        /// Buyback defined udf.
        /// </summary>
        /// <param name="ticker">Stock Ticker..</param>
        [Log]
        [ExcelFunctionDoc(Name = "IS_BuybackLastAvgPrice",
                  Category = "Verity Buybacks",
                  Description = "The average price the company paid for shares in the most recent quarterly buyback.",
                  Summary = "Full Summary Description",
                  Returns = "Double",
                  Remarks = "Usage Comments",
                  HelpTopic = "https://www.docs.example/download.php?id=1195",
                  IsVolatile = false,
                  IsMacroType = true)]
        public static object BuybackLastAvgPrice([ExcelArgument(Description = "Enter the Ticker of the Stock Symbol - if entering directly in the formula enter with quotes, i.e. \"MFST\"")] string ticker) {
            var excelRef = XlCall.Excel(XlCall.xlfCaller) as ExcelReference;

            var wizardResult = FactUdf.HandleFunctionWizardAndNoAuthentication(excelRef);
            if (wizardResult != null) {
                return wizardResult;
            }

            string sheetName = (string)XlCall.Excel(XlCall.xlSheetNm, excelRef);
            // The workbook name is captured as group 1 of the application's regex over the sheet
            // name; an unmatched sheet name yields an empty group value.
            string workbookName = AddIn.GetRalvoNorApplication().WorkbookNameRegex.Match(sheetName).Groups[1].Value;
            // The ticker is the only argument, so the runner receives a one-element array for this
            // fact.
            var args = new object[] { ticker };

            var result = FactUdf.BatchRunner.Run(workbookName, FactIdentities.FactUdfNameEnum.FactBuybackLastAvgPrice, args);
            if(result is ExcelError && (ExcelError)result == ExcelError.ExcelErrorNA) {
                return FactUdf.ReturnHelper(result, null);
            }

            return FactUdf.ReturnHelper(result, excelRef);
        }
    }
}
