/*
 * Implements the Excel worksheet function IS_BuybackRecentAuthDetails and the JSON request type it
 * maps to. The function finds the workbook of the calling cell and queues the ticker and a day
 * count with the shared batch runner as a FactBuybackRecentAuthDetails fact. The outcome goes back
 * through FactUdf.ReturnHelper; the caller reference is dropped only for #N/A. The request type
 * pairs those inputs with a request id and a fact id resolved from its class name.
 */
using ExcelDna.Documentation;
using ExcelDna.Integration;
using Newtonsoft.Json;
using PostSharp.Aspects;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace RalvoNor.Addin.Excel.Facts.UDFDefinitions.Buyback
{
    public static class BuybackRecentAuthDetailsClass
    {
        /// <summary>
        /// Being non-volatile, the function is recalculated only when an argument changes.
        /// </summary>
        [ExcelFunctionDoc(
            Name = "IS_BuybackRecentAuthDetails",
            Category = "Verity Buybacks",
            Description = "The details of the most recent buyback authorization where X is the number of calendar days to look back; used to provide context regarding the company’s buyback history and tendencies.",
            Summary = "Full Summary Description",
            Returns = "Text",
            Remarks = "Usage Comments",
            HelpTopic = "https://help.vendor.example/download.php?id=1195",
            IsVolatile = false,
            IsMacroType = true)]
        [ValidateParameters]
        public static object BuybackRecentAuthDetails([ExcelArgument(Description = "Enter the Ticker of the Stock Symbol - if entering directly in the formula enter with quotes, i.e. \"MFST\"")] string ticker,
            [ExcelArgument(Description = "Enter the number of Days to look back for activity")][OptionalFactParameter()][DayFactParameter] string days)
        {
            // This is the cell holding the formula; it stays null if the function was not called
            // from a cell reference.
            var caller = XlCall.Excel(XlCall.xlfCaller) as ExcelReference;
            // When the shared check yields a value, that value is the cell's result and no request
            // is queued.
            var result = FactUdf.HandleFunctionWizardAndNoAuthentication(caller);
            if (result != null)
            {
                return result;
            }

            // Normal UDF execution
            var sheetName = (string)XlCall.Excel(XlCall.xlSheetNm, caller);
            // The sheet name is matched with the application's workbook pattern, and group 1 is
            // used as the batch key. With no match, that key is an empty string.
            var workbookName = AddIn.GetRalvoNorApplication().WorkbookNameRegex.Match(sheetName).Groups[1].Value;
            // The argument order, ticker then days, mirrors the request constructor after its
            // requestId parameter.
            var args = new object[] { ticker, days };

            var returnResult = FactUdf.BatchRunner.Run(workbookName, FactIdentities.FactUdfNameEnum.FactBuybackRecentAuthDetails, args);
            // Only #N/A skips passing the caller into ReturnHelper.
            if (returnResult is ExcelError && (ExcelError)returnResult == ExcelError.ExcelErrorNA)
            {
                return FactUdf.ReturnHelper(returnResult, null);
            }

            return FactUdf.ReturnHelper(returnResult, caller);
        }
    }


    public class FactBuybackRecentAuthDetails : FactRequest
    {
        /// <summary>
        /// Required.Always makes deserialization fail when factId is absent from the JSON.
        /// </summary>
        [JsonProperty("factId", Required = Required.Always)]
        public readonly long FactId;

        [JsonProperty("requestId", Required = Required.Always)]
        public string RequestId { get; private set; }

        [JsonProperty("ticker")]
        public string Ticker { get; set; }

        /// <summary>
        /// Json.NET uses this default only under a DefaultValueHandling setting that ignores or
        /// populates defaults; with such a setting, an empty string is treated as the default for
        /// days.
        /// </summary>
        [System.ComponentModel.DefaultValue("")]
        [JsonProperty("days")]
        public string Days { get; set; }

        public FactBuybackRecentAuthDetails(string requestId, string ticker, string days)
        {
            // GetType().Name gives the concrete class name, so the id lookup is bound to the
            // type's name.
            FactId = FactIdentities.GetFactId(GetType().Name);
            RequestId = requestId;
            Ticker = ticker;
            Days = days;
        }
    }
}
