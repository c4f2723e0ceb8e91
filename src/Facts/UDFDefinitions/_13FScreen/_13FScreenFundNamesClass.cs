/*
 * Registers the worksheet function that returns the names of the funds tied to a ticker in one
 * screen. Each call resolves the calling cell and its workbook and hands ticker, screen and
 * quarter to FactUdf.BatchRunner as Fact_13FScreenFundNames. It then converts what comes back with
 * FactUdf.ReturnHelper.
 */
using ExcelDna.Documentation;
using ExcelDna.Integration;

namespace RalvoNor.Addin.Excel.Facts.UDFDefinitions._13FScreen
{
    public static class _13FScreenFundNamesClass
    {
        [ExcelFunctionDoc(Name = "IS_13FScreenFundNames",
            Category = "Verity 13F Screen",
            Description =
                "The names of the funds associated with a company in a specific 13F Screen. Funds are limited to the first fifteen in the screen and appear in the order of they 13F screen; funds are separated by commas.",
            Summary = "Full Summary Description",
            Returns = "Text",
            Remarks = "Usage Comments",
            HelpTopic = "https://help.example/download.php?id=1195",
            IsVolatile = false,
            IsMacroType = true)]
        public static object _13FScreenFundNames(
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
            var myCaller = XlCall.Excel(XlCall.xlfCaller) as ExcelReference;
            // A non-null value here ends the call early and becomes the cell's result.
            var ret = FactUdf.HandleFunctionWizardAndNoAuthentication(myCaller);
            if (ret != null) return ret;

            var sheetName = (string?) XlCall.Excel(XlCall.xlSheetNm, myCaller);
            // xlSheetNm gives the sheet name with its workbook in brackets, e.g.
            // "[Book1.xlsx]Sheet1"; capture group 1 of the add-in's regex becomes workbookName,
            // and a failed match gives an empty string rather than an exception.
            var workbookName = AddIn.GetRalvoNorApplication().WorkbookNameRegex.Match(sheetName!).Groups[1]
                .Value;

            var parameters = new object[] {ticker, screenId, quarter};
            // Parameters are positional and follow the Fact_13FScreenFundNames constructor order
            // after requestId.
            var result = FactUdf.BatchRunner.Run(workbookName, FactIdentities.FactUdfNameEnum.Fact_13FScreenFundNames,
                parameters);

            // Only #N/A skips passing myCaller to ReturnHelper; other errors fall through the
            // nested if.
            if (result is ExcelError)
                if ((ExcelError) result == ExcelError.ExcelErrorNA)
                    return FactUdf.ReturnHelper(result);

            return FactUdf.ReturnHelper(result, myCaller);
        }
    }
}
