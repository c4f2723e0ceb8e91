/*
 * Excel worksheet function that returns the disclosure date of an insider's most recent hire for a
 * ticker. Each call reads the calling cell and returns early if the wizard or authentication
 * helper answers. Otherwise it finds the workbook name from the sheet name, queues the ticker and
 * insider id with the batch runner, and returns the outcome through the shared return helper.
 */
using ExcelDna.Documentation;
using ExcelDna.Integration;
using RalvoNor.Addin.Excel.Facts;
using System;

namespace RalvoNor.Addin.Excel.Facts.UDFDefinitions.MgmtChange
{
    public static class MgmtRptCikHireDiscDateClass
    {
        [ExcelFunctionDoc(
                Name = "IS_MgmtRptCikHireDiscDate",
                Category = "Verity Mgmt Change",
                Description = "Disclosure Date of the Most Recent For Specific Insider Hire.",
                Summary = "Full Summary Description",
                Returns = "Double",
                Remarks = "Usage Comments",
                HelpTopic = "https://docs.example/download.php?id=1195",
                IsVolatile = false,
                IsMacroType = true
            )]
        public static object MgmtRptCikHireDiscDate(
            [ExcelArgument(Description = "Enter the Ticker of the Stock Symbol - if entering directly in the formula enter with quotes, i.e. \"MFST\"")]
                string ticker,
            [ExcelArgument(Description = "Enter the ID of the Insider or Fund - see Help Docs for more on where to find this value on Verity")]
                string rptCik
            )
        {
            // Without a calling cell the cast gives null; the helper below receives that null, and
            // so does the later sheet-name lookup if the helper returns null.
            var caller = XlCall.Excel(XlCall.xlfCaller) as ExcelReference;
            var authenticationReturn = FactUdf.HandleFunctionWizardAndNoAuthentication(caller);
            if (authenticationReturn != null)
            {
                // An early answer from the helper skips the workbook lookup and the batch run.
                return authenticationReturn;
            }

            // The sheet name from xlSheetNm has the workbook in square brackets, and the
            // application's regex takes its first capture group as the workbook name.
            string sheetName = (string)XlCall.Excel(XlCall.xlSheetNm, caller);
            var regexCheck = AddIn.GetRalvoNorApplication().WorkbookNameRegex.Match(sheetName);
            string workbookName = regexCheck.Groups[1].Value;
            // Ticker comes before rptCik here, the same order as the matching request
            // constructor's arguments after requestId.
            object[] parameters = new object[]
            {
                ticker,
                rptCik
            };

            var run = FactUdf.BatchRunner.Run(
                workbookName,
                FactIdentities.FactUdfNameEnum.FactMgmtRptCikHireDiscDate,
                parameters);

            // The pattern match fails for any non-ExcelError result, so a date value goes to the
            // caller-aware return below.
            if (run is ExcelError error && error == ExcelError.ExcelErrorNA)
            {
                return FactUdf.ReturnHelper(run);
            }
            return FactUdf.ReturnHelper(run, caller);

        }
    }
}
