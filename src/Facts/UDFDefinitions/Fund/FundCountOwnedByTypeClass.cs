/*
 * Worksheet function that counts funds of the given types holding a ticker in a quarter,
 * optionally above a minimum portfolio percentage. It follows the shared flow: identify the
 * calling cell, let the guard return early, and take the workbook name from the sheet name. It
 * then passes five string arguments to the batch runner.
 */
using ExcelDna.Documentation;
using ExcelDna.Integration;
using PostSharp.Aspects;

namespace RalvoNor.Addin.Excel.Facts.UDFDefinitions.Fund;

public static class FundCountOwnedByTypeClass
{
    [ExcelFunctionDoc(Name = "IS_FundCountOwnedByType", Category = "Verity Fund",
        Description =
            "The count of the respective type of fund where the company is a minimum percent of the fund's portfolio. You can use to show me the count of hedge funds that have 5%+ of their portfolio in NFLX.",
        IsVolatile = false,
        IsMacroType = true,
        Summary = "Full Summary Description",
        Returns = "Double",
        Remarks = "Usage Comments",
        HelpTopic = "https://www.help-portal.example/download.php?id=1195"
    )]
    [DefaultParameters]
    public static object FundCountOwnedByType(
        [ExcelArgument(Description =
            "Enter the Ticker of the Stock Symbol - if entering directly in the formula enter with quotes, i.e. \"MFST\"")]
        string ticker,
        [ExcelArgument(Description = "Enter Quarter of the desired period - must be input as \"QX'YY\""),
         QuarterFactParameter]
        string quarter,
        [ExcelArgument(
            Description =
                "Enter \"H\" for Hedge Fund, \"M\" for Mutual Fund, \"A\" for Advisor, \"ALL\" for All 13F Filers; Fund types can be combined, i.e. HA would be Hedge + Advisors")]
        string fundtype,
        [ExcelArgument(
                Description =
                    "The type of holding: enter \"e\" for Equity(default); \"p\" for Put; \"c\" for Call.")]
        [OptionalFactParameter(Default = "E")]
        string classtype,
        [ExcelArgument(Description =
            "The minimum amount of the fund must own to be included in the count - express as an integer.")]
        [OptionalFactParameter]
        string minpctport)
    {
        // A caller that is not a cell reference leaves rng null.
        var rng = XlCall.Excel(XlCall.xlfCaller) as ExcelReference;
        var handleFunctionWizardAndNoAuthentication = FactUdf.HandleFunctionWizardAndNoAuthentication(rng);
        // The guard result, when present, is returned as the cell value, and no request is made.
        if (handleFunctionWizardAndNoAuthentication != null) return handleFunctionWizardAndNoAuthentication;

        var sheetName = XlCall.Excel(XlCall.xlSheetNm, rng) as string;
        // The regex's first group supplies the workbook name passed to the batch runner.
        var workbookName = AddIn.GetRalvoNorApplication().WorkbookNameRegex.Match(sheetName).Groups[1].Value;

        // The five values are positional: ticker "NFLX", a quarter in QX'YY form Q, fundtype "H",
        // classtype "E" and minpctport "5" become { "NFLX", Q, "H", "E", "5" }.
        var args = new object[]
        {
            ticker,
            quarter,
            fundtype,
            classtype,
            minpctport,
        };

        var results = FactUdf.BatchRunner.Run(workbookName, FactIdentities.FactUdfNameEnum.FactFundCountOwnedByType, args);

        // #N/A goes back through the overload that gets no range; any other result also receives
        // the calling range.
        return results is ExcelError.ExcelErrorNA ? FactUdf.ReturnHelper(results) : FactUdf.ReturnHelper(results, rng);
    }
}
