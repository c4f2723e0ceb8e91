/*
 * Registers an Excel worksheet function that returns the estimated value bought or sold for a
 * ticker across one screen's funds. It gets the calling cell and lets FactUdf end the call early.
 * It then takes the workbook name from the caller's sheet name and submits ticker, screen and
 * quarter to the shared batch runner as Fact_13FScreenEstBuySell. The result goes back through
 * FactUdf.ReturnHelper.
 */
using ExcelDna.Documentation;
using ExcelDna.Integration;

namespace RalvoNor.Addin.Excel.Facts.UDFDefinitions._13FScreen
{
    public static class _13FScreenEstBuySellClass
    {
        [ExcelFunctionDoc(Name = "IS_13FScreenEstBuySell",
            Category = "Verity 13F Screen",
            Description = "The total estimated value of a company bought / sold by all Funds appearing in a specific 13F Screen.",
            Summary = "Full Summary Description",
            Returns = "Double",
            Remarks = "Usage Comments",
            HelpTopic = "https://help.example/download.php?id=1195",
            IsVolatile = false,
            IsMacroType = true)]
        public static object _13FScreenEstBuySell(
            [ExcelArgument(Description =
                "Enter the Ticker of the Stock Symbol - if entering directly in the formula enter with quotes, i.e. \"MFST\"")]
            string ticker,
            [ExcelArgument(Description =
                "Enter the ID of your Screen - see Help Docs for more on where to find this value on Verity")]
            string screenId,
            [ExcelArgument(Description =
                "Enter Quarter of the desired period - must be input as \"QX'YY\"")] [QuarterFactParameter]
            string quarter)
        {
            // The cast yields null when the caller is not a cell reference.
            var myCaller = XlCall.Excel(XlCall.xlfCaller) as ExcelReference;
            var ret = FactUdf.HandleFunctionWizardAndNoAuthentication(myCaller);
            // Any non-null result from the wizard and authentication check is returned as is, so
            // no batch request is made.
            if (ret != null) return ret;

            var sheetName = (string?) XlCall.Excel(XlCall.xlSheetNm, myCaller);
            var workbookName = AddIn.GetRalvoNorApplication().WorkbookNameRegex.Match(sheetName!).Groups[1]
                .Value;

            // The order matches the Fact_13FScreenEstBuySell constructor arguments after
            // requestId.
            var parameters = new object[] {ticker, screenId, quarter};
            var result = FactUdf.BatchRunner.Run(workbookName,
                FactIdentities.FactUdfNameEnum.Fact_13FScreenEstBuySell, parameters);

            // #N/A goes to ReturnHelper without the caller; every other result, including other
            // error codes, goes with it.
            if (result is ExcelError)
                if ((ExcelError) result == ExcelError.ExcelErrorNA)
                    return FactUdf.ReturnHelper(result);

            return FactUdf.ReturnHelper(result, myCaller);
        }
    }
}
