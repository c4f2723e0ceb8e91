/*
 * Excel worksheet function for the stock change over an insider's prior role, with an optional
 * lookback in days. It uses the same caller check, workbook-name extraction and batch run as the
 * other management change functions. The insider id and day count are passed in the order of the
 * matching request's constructor.
 */
using ExcelDna.Documentation;
using ExcelDna.Integration;
using RalvoNor.Addin.Excel.Facts;
using System;

namespace RalvoNor.Addin.Excel.Facts.UDFDefinitions.MgmtChange
{
    public static class MgmtRptCikHirePerformClass
    {
        [ExcelFunctionDoc(
                Name = "IS_MgmtRptCikHirePerform",
                Category = "Verity Mgmt Change",
                Description = "The Stock Change of the Insider's Prior Role.",
                Summary = "Full Summary Description",
                Returns = "Double",
                Remarks = "Usage Comments",
                HelpTopic = "https://docs.example/download.php?id=1195",
                IsVolatile = false,
                IsMacroType = true
            )]
        public static object MgmtRptCikHirePerform(
            [ExcelArgument(Description = "Enter the ID of the Insider or Fund - see Help Docs for more on where to find this value on Verity")]
                string rptCik,
            [ExcelArgument(Description = "Enter the number of Days to look back for activity")]
            [OptionalFactParameter]
            [DayFactParameter]
                string days
            )
        {
            var caller = XlCall.Excel(XlCall.xlfCaller) as ExcelReference;
            var authenticationReturn = FactUdf.HandleFunctionWizardAndNoAuthentication(caller);
            // The helper may return a value before any workbook or batch work is done; if it does,
            // that value is the cell's result.
            if (authenticationReturn != null)
            {
                return authenticationReturn;
            }

            string sheetName = (string)XlCall.Excel(XlCall.xlSheetNm, caller);
            var regexCheck = AddIn.GetRalvoNorApplication().WorkbookNameRegex.Match(sheetName);
            // Groups[1] is the regex's first capture group taken from the bracketed sheet name,
            // and it is empty when nothing matches.
            string workbookName = regexCheck.Groups[1].Value;
            // rptCik must come before days so that the positions line up with the
            // FactMgmtRptCikHirePerform constructor.
            object[] parameters = new object[]
            {
                rptCik,
                days
            };

            var run = FactUdf.BatchRunner.Run(
                workbookName,
                FactIdentities.FactUdfNameEnum.FactMgmtRptCikHirePerform,
                parameters);

            // Only the #N/A error skips passing the caller; a numeric result, or for example
            // #VALUE!, goes to the two-argument overload.
            if (run is ExcelError error && error == ExcelError.ExcelErrorNA)
            {
                return FactUdf.ReturnHelper(run);
            }
            return FactUdf.ReturnHelper(run, caller);
        }
    }
}
