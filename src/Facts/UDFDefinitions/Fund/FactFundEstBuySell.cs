/*
 * Defines the Excel worksheet function for a fund's estimated buy or sell value, and the JSON
 * request object for the same fact. The function first lets the shared handler answer the call.
 * Otherwise it takes the calling workbook's name from its sheet name and hands the four arguments
 * to the shared batch runner under the FactFundEstBuySell fact name. The request class carries the
 * same four values plus a request id and a fact id looked up by its class name.
 */
using System.ComponentModel;
using ExcelDna.Documentation;
using ExcelDna.Integration;
using Newtonsoft.Json;
using PostSharp.Extensibility;


namespace RalvoNor.Addin.Excel.Facts.UDFDefinitions.Fund
{
    public static class FundEstBuySellClass
    {
        [ExcelFunctionDoc(Name = "IS_FundEstBuySell",
        Category = "Verity Fund",
        Description = "The estimate of the value the Fund invested (when buying) or realized (when selling) during the quarter. Calculated by taking the share change * the average stock price during the quarter. It may be very different than the Fund's actual cost/sell basis.",
        Summary = "Full Summary Description",
        Returns = "Double",
        Remarks = "Usage Comments",
        HelpTopic = "https://help.fundfacts.example/download.php?id=1195",
        IsVolatile = false,
        IsMacroType = true)]
        public static object FundEstBuySell(
                       [ExcelArgument(Description = "Enter the Ticker of the Stock Symbol - if entering directly in the formula enter with quotes, i.e. \"MFST\"")] string ticker,
                       [ExcelArgument(Description = "Enter the ID of the Insider or Fund - see Help Docs for more on where to find this value on Verity")] string rptcik,
                       [ExcelArgument(Description = "Enter Quarter of the desired period - must be input as \"QX'YY\"")][QuarterFactParameter] string quarter,
                       [ExcelArgument(Description = "The type of holding: enter \"e\" for Equity(default); \"p\" for Put; \"c\" for Call.")][OptionalFactParameter(Default = "E")] string classtype)
        {
            // If Excel returns anything other than an ExcelReference, the as-cast leaves caller
            // null, and that null is passed on unchanged.
            ExcelReference caller = XlCall.Excel(XlCall.xlfCaller) as ExcelReference;
            object response = FactUdf.HandleFunctionWizardAndNoAuthentication(caller);
            if (response != null) return response;

            string sheetName = (string)XlCall.Excel(XlCall.xlSheetNm, caller);
            // xlSheetNm gives a name of the form [Book]Sheet, and group 1 of the application's
            // regex is taken as the workbook name. If the regex does not match, Groups[1].Value is
            // an empty string.
            string workbookName = AddIn.GetRalvoNorApplication().WorkbookNameRegex.Match(sheetName).Groups[1].Value;

            // The order matches the constructor parameters after requestId: ticker, rptcik,
            // quarter, classtype.
            object[] args = new object[] { ticker, rptcik, quarter, classtype };
            object result = FactUdf.BatchRunner.Run(workbookName, FactIdentities.FactUdfNameEnum.FactFundEstBuySell, args);

            // Only an #N/A result goes to ReturnHelper without the caller; any other value or
            // error is passed along with it.
            if (result is ExcelError error && error == ExcelError.ExcelErrorNA)
            {
                return FactUdf.ReturnHelper(result, null);
            }
            return FactUdf.ReturnHelper(result, caller);
        }
    }

    public class FactFundEstBuySell : FactRequest
    {
        [JsonProperty("factId", Required = Required.Always)]
        public readonly long FactId;

        [JsonProperty("requestId", Required = Required.Always)]
        public string RequestId { get; private set; }

        [JsonProperty("ticker")]
        public string Ticker { get; set; }

        [JsonProperty("rptcik")]
        public string Rptcik { get; set; }

        [JsonProperty("quarter")]
        public string Quarter { get; set; }

        [DefaultValue("")]
        [JsonProperty("classtype")]
        public string Classtype { get; set; }

        public FactFundEstBuySell(string requestId, string ticker, string rptcik, string quarter, string classtype)
        {
            FactId = FactIdentities.GetFactId(this.GetType().Name);
            RequestId = requestId;
            Ticker = ticker;
            Rptcik = rptcik;
            Quarter = quarter;
            Classtype = classtype;
        }
    }
}
