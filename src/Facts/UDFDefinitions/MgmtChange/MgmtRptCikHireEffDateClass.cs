/*
 * Excel worksheet function for the effective date of an insider's most recent hire at a ticker. It
 * follows the same sequence as the disclosure date function: it takes the caller, lets the helper
 * short-circuit, reads the workbook name from the sheet, makes a batch run keyed by the effective
 * date enum value, and wraps the result.
 */
using ExcelDna.Documentation;
using ExcelDna.Integration;
using RalvoNor.Addin.Excel.Facts;
using System;

namespace RalvoNor.Addin.Excel.Facts.UDFDefinitions.MgmtChange
{
    public static class MgmtRptCikHireEffDateClass
    {
        [ExcelFunctionDoc(
                Name = "IS_MgmtRptCikHireEffDate",
                Category = "Verity Mgmt Change",
                Description = "Effective Date of the Most Recent Hire For Specific Insider Hire.",
                Summary = "Full Summary Description",
                Returns = "Double",
                Remarks = "Usage Comments",
                HelpTopic = "https://docs.example/download.php?id=1195",
                IsVolatile = false,
                IsMacroType = true
            )]
        public static object MgmtRptCikHireEffDate(
            [ExcelArgument(Description = "Enter the Ticker of the Stock Symbol - if entering directly in the formula enter with quotes, i.e. \"MFST\"")]
                string ticker,
            [ExcelArgument(Description = "Enter the ID of the Insider or Fund - see Help Docs for more on where to find this value on Verity")]
                string rptCik
            )
        {
            // The calling cell identifies the sheet and is passed to the return helper; a non-cell
            // caller leaves it null.
            var caller = XlCall.Excel(XlCall.xlfCaller) as ExcelReference;
            var authenticationReturn = FactUdf.HandleFunctionWizardAndNoAuthentication(caller);
            if (authenticationReturn != null)
            {
                return authenticationReturn;
            }

            // This call must come after the helper check, because xlSheetNm is given the caller
            // reference, which may be null.
            string sheetName = (string)XlCall.Excel(XlCall.xlSheetNm, caller);
            var regexCheck = AddIn.GetRalvoNorApplication().WorkbookNameRegex.Match(sheetName);
            // When the regex does not match, an unmatched group returns an empty string.
            string workbookName = regexCheck.Groups[1].Value;
            // The ticker and insider id go in the same order as the FactMgmtRptCikHireEffDate
            // constructor takes them after requestId.
            object[] parameters = new object[]
            {
                ticker,
                rptCik
            };

            var run = FactUdf.BatchRunner.Run(
                workbookName,
                FactIdentities.FactUdfNameEnum.FactMgmtRptCikHireEffDate,
                parameters);

            // An #N/A result goes back without the caller; every other result, errors included, is
            // handed to the helper together with the caller reference.
            if (run is ExcelError error && error == ExcelError.ExcelErrorNA)
            {
                return FactUdf.ReturnHelper(run);
            }
            return FactUdf.ReturnHelper(run, caller);

        }
    }
}
