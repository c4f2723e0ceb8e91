/*
 * Provides an Excel function for the estimated value a SuperFund bought or sold of one ticker in a
 * given quarter. It follows the same path as the other SuperFund functions: caller lookup, early
 * return from the shared helper, workbook name from the sheet name, then a batch request keyed by
 * FactSuperFundEstBuySell. Unlike the price functions, it takes a quarter and a holding class, and
 * the method also carries DefaultParameters.
 */
using ExcelDna.Documentation;
using ExcelDna.Integration;
using RalvoNor.Addin.Excel.Facts.UDFDefinitions.SuperFund;
using System;

namespace RalvoNor.Addin.Excel.Facts.UDFDefinitions.SuperFund
{
    public static class SuperFundEstBuySellClass
    {
        /// <summary>
        /// The declared default for classtype is upper-case "E", while the help text offers
        /// lower-case "e", "p" and "c"; this method passes whatever value arrives without changing
        /// its case.
        /// </summary>
        [ExcelFunctionDoc(
            Name = @"IS_SuperFundEstBuySell",
            Category = @"Verity SuperFund",
            Description = "The estimate of the value the SuperFund invested (when buying) or realized (when selling) during the quarter. Calculated by taking the share change * the average stock price during the quarter. It may be very different than the SuperFund's actual basis.",
            Summary = @"Full Summary Description",
            Returns = "Double",
            Remarks = @"Usage Comments",
            HelpTopic = @"https://docs.vendor.example/download.php?id=1195",
            IsVolatile = false, IsMacroType = true)]
        [ValidateParameters]
        [DefaultParameters]
        public static object SuperFundEstBuySell([ExcelArgument(Description = @"Enter the Ticker of the Stock Symbol - if entering directly in the formula enter with quotes, i.e. ""MFST""")]
        String ticker,
        [ExcelArgument(Description = @"Enter the ID of your SuperFund - see Help Docs for more on where to find this value")]
        String sfid,
        [ExcelArgument(Description = @"Enter Quarter of the desired period - must be input as ""QX'YY""")]
        [QuarterFactParameter]
        String quarter,
        [ExcelArgument(Description = @"The type of holding: enter ""e"" for Equity(default); ""p"" for Put; ""c"" for Call.")]
        [OptionalFactParameter(Default = "E")]
        String classtype)
        {
            ExcelReference caller = XlCall.Excel(XlCall.xlfCaller) as ExcelReference;

            // A non-null result here ends the call before the sheet name is read or a request is
            // queued.
            var HandleFWResults = FactUdf.HandleFunctionWizardAndNoAuthentication(caller);
            if (HandleFWResults != null)
                return HandleFWResults;

            string fullXlSheetName = (string)XlCall.Excel(XlCall.xlSheetNm, caller);
            string workbookName = RalvoNor.Addin.Excel.AddIn.GetRalvoNorApplication().WorkbookNameRegex.Match(fullXlSheetName).Groups[1].Value;

            // Four positional arguments in this order; the quarter is the text typed, such as
            // Q1'24 in the requested QX'YY form.
            var argumentsCollection = new object[]
            {
                ticker, sfid, quarter, classtype
            };

            object retVal = FactUdf.BatchRunner.Run(workbookName, FactIdentities.FactUdfNameEnum.FactSuperFundEstBuySell, argumentsCollection);

            // Only #N/A is returned without the caller reference; any other result keeps it.
            if (retVal is ExcelError && ((ExcelError)retVal) == ExcelError.ExcelErrorNA)
                return FactUdf.ReturnHelper(retVal, null);

            return FactUdf.ReturnHelper(retVal, caller);

        }

    }
}
