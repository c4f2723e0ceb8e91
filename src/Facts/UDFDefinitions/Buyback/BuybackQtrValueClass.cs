/*
 * Implements the Excel worksheet function IS_BuybackQtrValue and the JSON request type for the
 * same fact. The static function first finds the calling cell and its workbook. It then passes the
 * ticker and quarter to the shared batch runner under the FactBuybackQtrValue identity, and shapes
 * the reply through FactUdf.ReturnHelper. FactBuybackQtrValue carries the same two inputs, plus a
 * request id and a fact id looked up from its own class name.
 */
using ExcelDna.Documentation;
using ExcelDna.Integration;
using Newtonsoft.Json;
using PostSharp.Aspects;
using System;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace RalvoNor.Addin.Excel.Facts.UDFDefinitions.Buyback
{
    public static class BuybackQtrValueClass
    {
        /// <summary>
        /// IsVolatile = false means Excel recalculates this function only when its inputs or
        /// precedents change, not on every recalculation.
        /// </summary>
        [ExcelFunctionDoc(
            Name = "IS_BuybackQtrValue",
            Category = "Verity Buybacks",
            Description = "The dollar value bought back during the quarter referenced. Will return a 0 value if no buyback activity for the quarter.",
            Summary = "Full Summary Description",
            Returns = "Double",
            Remarks = "Usage Comments",
            HelpTopic = "https://help.vendor.example/download.php?id=1195",
            IsVolatile = false,
            IsMacroType = true)]
        [ValidateParameters]
        public static object BuybackQtrValue([ExcelArgument(Description = "Enter the Ticker of the Stock Symbol - if entering directly in the formula enter with quotes, i.e. \"MFST\"")] string ticker,
            [ExcelArgument(Description = "Enter Quarter of the desired period - must be input as \"QX'YY\"")] [QuarterFactParameter] string quarter)
        {
            // The "as" cast gives null when the caller is not a single cell reference.
            var caller = XlCall.Excel(XlCall.xlfCaller) as ExcelReference;
            // Any non-null value from this shared check is returned unchanged, and the fact lookup
            // below is skipped.
            var result = FactUdf.HandleFunctionWizardAndNoAuthentication(caller);
            if (result != null)
            {
                return result;
            }

            // Normal UDF execution
            var sheetName = (string)XlCall.Excel(XlCall.xlSheetNm, caller);
            // Group 1 of the application-wide pattern, applied to the caller's sheet name, becomes
            // the workbook key for the batch. If the pattern does not match, Regex returns an
            // empty string here.
            var workbookName = AddIn.GetRalvoNorApplication().WorkbookNameRegex.Match(sheetName).Groups[1].Value;
            // The values keep the same order as the request constructor's parameters that follow
            // requestId: ticker, then quarter.
            var args = new object[] { ticker, quarter };

            var returnResult = FactUdf.BatchRunner.Run(workbookName, FactIdentities.FactUdfNameEnum.FactBuybackQtrValue, args);
            // Only an #N/A reply is handed to ReturnHelper without the caller reference; every
            // other reply keeps it.
            if (returnResult is ExcelError && (ExcelError)returnResult == ExcelError.ExcelErrorNA)
            {
                return FactUdf.ReturnHelper(returnResult, null);
            }

            return FactUdf.ReturnHelper(returnResult, caller);
        }
    }


    public class FactBuybackQtrValue : FactRequest
    {
        /// <summary>
        /// Required.Always makes Json.NET fail on any JSON that lacks this member.
        /// </summary>
        [JsonProperty("factId", Required = Required.Always)]
        public readonly long FactId;

        [JsonProperty("requestId", Required = Required.Always)]
        public string RequestId { get; private set; }

        [JsonProperty("ticker")]
        public string Ticker { get; set; }

        [JsonProperty("quarter")]
        public string Quarter { get; set; }

        public FactBuybackQtrValue(string requestId, string ticker, string quarter)
        {
            // The id is looked up by the runtime class name, so renaming the class changes which
            // fact is requested.
            FactId = FactIdentities.GetFactId(GetType().Name);
            RequestId = requestId;
            Ticker = ticker;
            Quarter = quarter;
        }
    }
}
