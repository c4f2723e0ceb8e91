/*
 * Implements the Excel worksheet function IS_BuybackRecentAuth and its JSON request type. The
 * function resolves the calling cell's workbook and sends the ticker and a day count to the shared
 * batch runner under the FactBuybackRecentAuth identity. The reply goes through
 * FactUdf.ReturnHelper, together with the caller reference unless the reply is #N/A.
 * FactBuybackRecentAuth holds the ticker and days, plus a request id and a fact id derived from
 * the class name.
 */
using ExcelDna.Documentation;
using ExcelDna.Integration;
using Newtonsoft.Json;
using PostSharp.Aspects;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace RalvoNor.Addin.Excel.Facts.UDFDefinitions.Buyback
{
    public static class BuybackRecentAuthClass
    {
        /// <summary>
        /// Non-volatile: Excel recalculates the cell only when the ticker or days inputs change.
        /// </summary>
        [ExcelFunctionDoc(
            Name = "IS_BuybackRecentAuth",
            Category = "Verity Buybacks",
            Description = "The date of the most recent buyback plan authorization (either Initiation or Plan Increase) where the Days is the number of calendar days to look back. If no date is returned, there was no authorization within time period.",
            Summary = "Full Summary Description",
            Returns = "Date",
            Remarks = "Usage Comments",
            HelpTopic = "https://help.vendor.example/download.php?id=1195",
            IsVolatile = false,
            IsMacroType = true)]
        [ValidateParameters]
        public static object BuybackRecentAuth([ExcelArgument(Description = "Enter the Ticker of the Stock Symbol - if entering directly in the formula enter with quotes, i.e. \"MFST\"")] string ticker,
            [ExcelArgument(Description = "Enter the number of Days to look back for activity")][OptionalFactParameter()][DayFactParameter] string days)
        {
            // The caller cell is needed later, both for its sheet name and for ReturnHelper; the
            // cast yields null for a non-cell caller.
            var caller = XlCall.Excel(XlCall.xlfCaller) as ExcelReference;
            // A non-null result ends the call at once, before any workbook lookup or batching.
            var result = FactUdf.HandleFunctionWizardAndNoAuthentication(caller);
            if (result != null)
            {
                return result;
            }

            // Normal UDF execution
            var sheetName = (string)XlCall.Excel(XlCall.xlSheetNm, caller);
            // The workbook key comes from capture group 1 of the shared pattern. An unmatched
            // sheet name yields an empty string instead of an exception.
            var workbookName = AddIn.GetRalvoNorApplication().WorkbookNameRegex.Match(sheetName).Groups[1].Value;
            // Days is passed as the raw string from the worksheet; the order ticker, days matches
            // the request constructor after requestId.
            var args = new object[] { ticker, days };

            var returnResult = FactUdf.BatchRunner.Run(workbookName, FactIdentities.FactUdfNameEnum.FactBuybackRecentAuth, args);
            // The #N/A case is routed separately so that ReturnHelper receives null in place of
            // the caller.
            if (returnResult is ExcelError && (ExcelError)returnResult == ExcelError.ExcelErrorNA)
            {
                return FactUdf.ReturnHelper(returnResult, null);
            }

            return FactUdf.ReturnHelper(returnResult, caller);
        }
    }


    public class FactBuybackRecentAuth : FactRequest
    {
        [JsonProperty("factId", Required = Required.Always)]
        public readonly long FactId;

        /// <summary>
        /// With Required.Always, serializing a request whose RequestId is null makes Json.NET
        /// throw.
        /// </summary>
        [JsonProperty("requestId", Required = Required.Always)]
        public string RequestId { get; private set; }

        [JsonProperty("ticker")]
        public string Ticker { get; set; }

        /// <summary>
        /// This default only has an effect if the serializer's DefaultValueHandling is set to
        /// ignore or populate defaults. In that case an empty Days is left out of the JSON, or
        /// filled in when the JSON lacks it.
        /// </summary>
        [System.ComponentModel.DefaultValue("")]
        [JsonProperty("days")]
        public string Days { get; set; }

        public FactBuybackRecentAuth(string requestId, string ticker, string days)
        {
            // The fact id depends on the type name, so the class name must stay in step with the
            // fact-id lookup.
            FactId = FactIdentities.GetFactId(GetType().Name);
            RequestId = requestId;
            Ticker = ticker;
            Days = days;
        }
    }
}
