/*
 * Excel worksheet function that returns a count of risk factors of a chosen change type for a
 * ticker. It finds the calling cell, then returns at once if the wizard and authentication check
 * gives a value. Otherwise it pulls the workbook id from the sheet name through the add-in's
 * regex. FactUdf.BatchRunner runs the FactSec10QRiskFactors fact with the ticker and risk type,
 * and FactUdf.ReturnHelper shapes the output, given no caller for #N/A.
 */
using System;
using ExcelDna.Integration;
using RalvoNor.Addin.Excel.Facts;
using Newtonsoft.Json;

namespace RalvoNor.Addin.Excel.Facts.UDFDefinitions.SecFilings
{
    public static class Sec10QRiskFactorsClass
    {
        [ExcelDna.Documentation.ExcelFunctionDoc(
                 Name = "IS_Sec10QRiskFactors",
                 Category = "Verity SEC Filings",
                 Description =
                     "The count of the selected change type of Risk Factors from the most recent 10-Q. The result is linked to the Risk Factor Section of the Filing Navigator on Verity.",
                 Summary = "Full Summary Description",
                 Returns = "Double",
                 Remarks = "Usage Comments",
                 HelpTopic = "https://docs.example/download.php?id=1195",
                 IsVolatile = false,
                 IsMacroType = true
             )]
        public static Object Sec10QRiskFactors(
            [ExcelArgumentAttribute(
                 Description = "Enter the Ticker of the Stock Symbol - if entering directly in the formula enter with quotes, i.e. \"MFST\""
             )]
            String ticker, 
            [ExcelArgumentAttribute(
                 Description = "Enter \"U\" for Unusual Risk Factors, \"J\" for Jaccard Similarity Risk Factors, \"N\" for New Risk Factors, \"C\" for Significant Change Risk Factors, \"NC\" for New + Changed Risk Factors, \"ALL\" for count of All Risk Factors in the Filing (this is default)"
             )]
            String riskType)
        {
            // Null when Excel's caller is not a cell reference, because the as-cast then yields
            // null rather than throwing.
            ExcelReference caller = XlCall.Excel(XlCall.xlfCaller) as ExcelReference;

            // First see if this is a Function Wizard Call, only for Excel 2007+
            var funcWizardResult = FactUdf.HandleFunctionWizardAndNoAuthentication(caller);
            if (funcWizardResult != null)
            {
                return funcWizardResult;
            }

            // The sheet name comes back qualified with its workbook. Group 1 of the add-in's regex
            // extracts the part used as the workbook id.
            String sheetName = (string) XlCall.Excel(XlCall.xlSheetNm, caller);
            var addin = AddIn.GetRalvoNorApplication();
            System.Text.RegularExpressions.Match m = addin.WorkbookNameRegex.Match(sheetName);
            String workbookId = m.Groups[1].Value;

            // Order matters to the runner: ticker first, risk type second, as received.
            var parms = new Object[] { ticker, riskType };
            var instanceResult = FactUdf.BatchRunner.Run(workbookId, FactIdentities.FactUdfNameEnum.FactSec10QRiskFactors, parms);

            // Only #N/A is passed to ReturnHelper with a null caller. Other errors and normal
            // values keep the caller.
            if (instanceResult is ExcelError && ((ExcelError)instanceResult) == ExcelError.ExcelErrorNA)
            {
                return FactUdf.ReturnHelper(instanceResult, null);
            }

            return FactUdf.ReturnHelper(instanceResult, caller);
        }

    }
}
