/*
 * Defines the Excel function for the percent of shares outstanding a fund holds in a quarter for
 * one holding type, and the matching JSON request object. The function returns early when the
 * shared handler supplies a response. Otherwise it resolves the calling workbook's name and runs
 * the fact through the batch runner. The request class stores the same values with a request id
 * and a fact id derived from the class name.
 */
using System.ComponentModel;
using ExcelDna.Documentation;
using ExcelDna.Integration;
using Newtonsoft.Json;
using PostSharp.Extensibility;


namespace RalvoNor.Addin.Excel.Facts.UDFDefinitions.Fund
{
    public static class FundOutClass
    {
        /// <summary>
        /// IsVolatile false means Excel recalculates the cell only when its inputs change, not on
        /// every recalculation.
        /// </summary>
        [ExcelFunctionDoc(Name = "IS_FundOut",
        Category = "Verity Fund",
        Description = "The percent shares outstanding a the fund owns in a given quarter for a given type of holding either equity, put or call holding type.",
        Summary = "Full Summary Description",
        Returns = "Double",
        Remarks = "Usage Comments",
        HelpTopic = "https://help.fundfacts.example/download.php?id=1195",
        IsVolatile = false,
        IsMacroType = true)]
        public static object FundOut(
                       [ExcelArgument(Description = "Enter the Ticker of the Stock Symbol - if entering directly in the formula enter with quotes, i.e. \"MFST\"")] string ticker,
                       [ExcelArgument(Description = "Enter the ID of the Insider or Fund - see Help Docs for more on where to find this value on Verity")] string rptcik,
                       [ExcelArgument(Description = "Enter Quarter of the desired period - must be input as \"QX'YY\"")][QuarterFactParameter] string quarter,
                       [ExcelArgument(Description = "The type of holding: enter \"e\" for Equity(default); \"p\" for Put; \"c\" for Call.")][OptionalFactParameter(Default = "E")] string classtype)
        {
            // The caller reference feeds three later steps: the shared handler, the sheet-name
            // lookup and ReturnHelper.
            ExcelReference caller = XlCall.Excel(XlCall.xlfCaller) as ExcelReference;
            object response = FactUdf.HandleFunctionWizardAndNoAuthentication(caller);
            if (response != null) return response;

            string sheetName = (string)XlCall.Excel(XlCall.xlSheetNm, caller);
            string workbookName = AddIn.GetRalvoNorApplication().WorkbookNameRegex.Match(sheetName).Groups[1].Value;

            // The order matches the constructor parameters after requestId.
            object[] args = new object[] { ticker, rptcik, quarter, classtype };
            object result = FactUdf.BatchRunner.Run(workbookName, FactIdentities.FactUdfNameEnum.FactFundOut, args);

            // Only #N/A drops the caller before ReturnHelper; a value or any other ExcelError
            // keeps it.
            if (result is ExcelError error && error == ExcelError.ExcelErrorNA)
            {
                return FactUdf.ReturnHelper(result, null);
            }
            return FactUdf.ReturnHelper(result, caller);
        }
    }

    public class FactFundOut : FactRequest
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

        public FactFundOut(string requestId, string ticker, string rptcik, string quarter, string classtype)
        {
            // The id is looked up by GetType().Name, so for this class the key is "FactFundOut",
            // the same name as the enum member the function runs under.
            FactId = FactIdentities.GetFactId(this.GetType().Name);
            RequestId = requestId;
            Ticker = ticker;
            Rptcik = rptcik;
            Quarter = quarter;
            Classtype = classtype;
        }
    }
}
