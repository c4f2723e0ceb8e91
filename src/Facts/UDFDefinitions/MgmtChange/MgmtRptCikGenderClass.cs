/*
 * Excel worksheet function that returns an insider's gender. It checks the state of the calling
 * cell first, takes the workbook name from the caller's sheet name, and hands the insider id to
 * the shared batch runner. The result then goes back through the shared return helper.
 */
using ExcelDna.Documentation;
using ExcelDna.Integration;
using RalvoNor.Addin.Excel.Facts;
using System;

namespace RalvoNor.Addin.Excel.Facts.UDFDefinitions.MgmtChange
{
    public static class MgmtRptCikGenderClass
    {
        [ExcelFunctionDoc(
                Name = "IS_MgmtRptCikGender",
                Category = "Verity Mgmt Change",
                Description = "Insider's Gender.",
                Summary = "Full Summary Description",
                Returns = "Text",
                Remarks = "Usage Comments",
                HelpTopic = "https://docs.example/download.php?id=1195",
                IsVolatile = false,
                IsMacroType = true
            )]
        public static object MgmtRptCikGender(
            [ExcelArgument(Description = "Enter the ID of the Insider or Fund - see Help Docs for more on where to find this value on Verity")]
                string rptCik
            )
        {
            // xlfCaller gives the calling cell; the as-cast yields null when the function is not
            // called from a cell, and that null is still passed to the helper.
            var caller = XlCall.Excel(XlCall.xlfCaller) as ExcelReference;
            var authenticationReturn = FactUdf.HandleFunctionWizardAndNoAuthentication(caller);
            if (authenticationReturn != null)
            {
                // A non-null value from the helper ends the call before any sheet lookup or batch
                // run takes place.
                return authenticationReturn;
            }

            // xlSheetNm on a reference needs macro-type registration, which matches IsMacroType =
            // true above.
            string sheetName = (string)XlCall.Excel(XlCall.xlSheetNm, caller);
            var regexCheck = AddIn.GetRalvoNorApplication().WorkbookNameRegex.Match(sheetName);
            // If the regex does not match, Groups[1].Value is an empty string rather than null, so
            // the batch runner still receives a string.
            string workbookName = regexCheck.Groups[1].Value;
            object[] parameters = new object[]
            {
                rptCik
            };

            var run = FactUdf.BatchRunner.Run(
                workbookName,
                FactIdentities.FactUdfNameEnum.FactMgmtRptCikGender,
                parameters);

            // Only #N/A is returned without the caller reference; any other value, including other
            // Excel errors such as #VALUE!, takes the caller-aware path.
            if (run is ExcelError error && error == ExcelError.ExcelErrorNA)
            {
                return FactUdf.ReturnHelper(run);
            }
            return FactUdf.ReturnHelper(run, caller);

        }
    }
}
