/*
 * Worksheet function that returns, as a string, the latest quarter processed for the fund given by
 * rptcik. It finds the calling cell and lets the shared guard answer first. It then derives the
 * workbook name from the sheet name and hands the single argument to the batch runner under this
 * fact's enum value. The result is shaped for the caller by ReturnHelper.
 */
using ExcelDna.Documentation;
using ExcelDna.Integration;

namespace RalvoNor.Addin.Excel.Facts.UDFDefinitions.Fund;

public static class FundAsOfQuarterClass
{
    [ExcelFunctionDoc(Name = "IS_FundAsOfQuarter", Category = "Verity Fund",
        Description =
            "The most recent quarter we've processed the fund's 13F. Recall that 13Fs are typically filed around 45 days after the quarter end.",
        IsVolatile = false,
        IsMacroType = true,
        Summary = "Full Summary Description",
        Returns = "String",
        Remarks = "Usage Comments",
        HelpTopic = "https://www.help-portal.example/download.php?id=1195"
    )]
    public static object FundAsOfQuarter(
        [ExcelArgument(Description = "Enter the ID of the Insider or Fund - see Help Docs for more on where to find this value on Verity")]
        string rptcik)
    {
        // Any caller that is not a cell reference becomes null here.
        var rng = XlCall.Excel(XlCall.xlfCaller) as ExcelReference;
        var handleFunctionWizardAndNoAuthentication = FactUdf.HandleFunctionWizardAndNoAuthentication(rng);
        // A non-null value from the guard goes straight back to Excel, and no fact is requested.
        if (handleFunctionWizardAndNoAuthentication != null) return handleFunctionWizardAndNoAuthentication;

        var sheetName = XlCall.Excel(XlCall.xlSheetNm, rng) as string;
        // Group 1 of the application's workbook-name regex becomes the workbook key passed to the
        // batch runner.
        var workbookName = AddIn.GetRalvoNorApplication().WorkbookNameRegex.Match(sheetName).Groups[1].Value;

        var args = new object[]
        {
            rptcik,
        };

        var results = FactUdf.BatchRunner.Run(workbookName, FactIdentities.FactUdfNameEnum.FactFundAsOfQuarter, args);

        // An #N/A result is passed on without the caller's range; every other result is handed
        // over with it.
        return results is ExcelError.ExcelErrorNA ? FactUdf.ReturnHelper(results) : FactUdf.ReturnHelper(results, rng);
    }
}
