/*
 * Worksheet function that returns the estimated average buy price of a ticker for one fund over a
 * lookback period. The caller's cell is checked by the shared guard, which may return early. The
 * workbook name is then cut from the sheet name and passed with three string arguments to the
 * batch runner. The period is not parsed here.
 */
using ExcelDna.Documentation;
using ExcelDna.Integration;

namespace RalvoNor.Addin.Excel.Facts.UDFDefinitions.Fund;

public static class FundAvgBuyPriceClass
{
    [ExcelFunctionDoc(Name = "IS_FundAvgBuyPrice", Category = "Verity Fund",
        Description =
            "The estimated buy price for the Fund for buy activity over the last X quarters. This is an estimate and in some cases may be very different than a fund's actual cost / sell basis.",
        IsVolatile = false,
        IsMacroType = true,
        Summary = "Full Summary Description",
        Returns = "Double",
        Remarks = "Usage Comments",
        HelpTopic = "https://www.help-portal.example/download.php?id=1195"
    )]
    public static object FundAvgBuyPrice(
        [ExcelArgument(Description =
            "Enter the Ticker of the Stock Symbol - if entering directly in the formula enter with quotes, i.e. \"MFST\"")]
        string ticker,
        [ExcelArgument(Description =
            "Enter the ID of the Insider or Fund - see Help Docs for more on where to find this value on Verity")]
        string rptcik,
        [ExcelArgument(
            Description = "Enter as either 4, 8, 20 - it only looks back from the current quarter")]
        string period)
    {
        // The `as` cast leaves rng null when Excel reports a caller that is not a cell reference.
        var rng = XlCall.Excel(XlCall.xlfCaller) as ExcelReference;
        var handleFunctionWizardAndNoAuthentication = FactUdf.HandleFunctionWizardAndNoAuthentication(rng);
        if (handleFunctionWizardAndNoAuthentication != null) return handleFunctionWizardAndNoAuthentication;

        // xlSheetNm gives the sheet name with its workbook in square brackets, which the regex
        // below takes apart.
        var sheetName = XlCall.Excel(XlCall.xlSheetNm, rng) as string;
        var workbookName = AddIn.GetRalvoNorApplication().WorkbookNameRegex.Match(sheetName).Groups[1].Value;

        // Positional arguments whose order must match the fact: for example, ticker "NFLX", rptcik
        // R and period "8" become { "NFLX", R, "8" }.
        var args = new object[]
        {
            ticker,
            rptcik,
            period,
        };

        var results = FactUdf.BatchRunner.Run(workbookName, FactIdentities.FactUdfNameEnum.FactFundAvgBuyPrice, args);

        // An #N/A result takes the ReturnHelper overload that gets no range; any other result also
        // gets the calling range.
        return results is ExcelError.ExcelErrorNA ? FactUdf.ReturnHelper(results) : FactUdf.ReturnHelper(results, rng);
    }
}
