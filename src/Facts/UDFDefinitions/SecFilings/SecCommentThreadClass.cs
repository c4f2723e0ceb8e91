/*
 * Excel worksheet function that returns the filing date of a ticker's most recent SEC comment
 * thread. It gets the calling cell and returns early when the wizard and authentication helper
 * yields a value. It extracts a workbook id from the sheet name via the add-in's regex. The ticker
 * is run through FactUdf.BatchRunner as FactSecCommentThread, and FactUdf.ReturnHelper receives
 * the result, with a null caller when it is #N/A.
 */
using System;
using ExcelDna.Integration;
using RalvoNor.Addin.Excel.Facts;
using Newtonsoft.Json;

namespace RalvoNor.Addin.Excel.Facts.UDFDefinitions.SecFilings
{
    public static class SecCommentThreadClass
    {
        [ExcelDna.Documentation.ExcelFunctionDoc(
                 Name = "IS_SecCommentThread",
                 Category = "Verity SEC Filings",
                 Description =
                     "The filing date of the most recent SEC Comment thread; returns a link to the actual disclosure in chronological order.",
                 Summary = "Full Summary Description",
                 Returns = "Double",
                 Remarks = "Usage Comments",
                 HelpTopic = "https://docs.example/download.php?id=1195",
                 IsVolatile = false,
                 IsMacroType = true
             )]
        public static Object SecCommentThread(
            [ExcelArgumentAttribute(
                 Description = "Enter the Ticker of the Stock Symbol - if entering directly in the formula enter with quotes, i.e. \"MFST\""
             )]
            String ticker)
        {
            // Null if xlfCaller does not return a cell reference, since the as-cast does not
            // throw.
            ExcelReference caller = XlCall.Excel(XlCall.xlfCaller) as ExcelReference;

            // First see if this is a Function Wizard Call, only for Excel 2007+
            var funcWizardResult = FactUdf.HandleFunctionWizardAndNoAuthentication(caller);
            if (funcWizardResult != null)
            {
                return funcWizardResult;
            }

            // The workbook id is group 1 of the add-in's regex match on the caller's
            // workbook-qualified sheet name.
            String sheetName = (string) XlCall.Excel(XlCall.xlSheetNm, caller);
            var addin = AddIn.GetRalvoNorApplication();
            System.Text.RegularExpressions.Match m = addin.WorkbookNameRegex.Match(sheetName);
            String workbookId = m.Groups[1].Value;

            // A single positional argument: the ticker.
            var parms = new Object[] { ticker };
            var instanceResult = FactUdf.BatchRunner.Run(workbookId, FactIdentities.FactUdfNameEnum.FactSecCommentThread, parms);

            // For #N/A the caller reference is withheld; all other results keep it.
            if (instanceResult is ExcelError && ((ExcelError)instanceResult) == ExcelError.ExcelErrorNA)
            {
                return FactUdf.ReturnHelper(instanceResult, null);
            }

            return FactUdf.ReturnHelper(instanceResult, caller);
        }

    }
}
