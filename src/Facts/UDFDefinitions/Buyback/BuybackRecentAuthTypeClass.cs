/*
 * Implements the Excel worksheet function IS_BuybackRecentAuthType and its JSON request type. For
 * each call, the function gets the caller's workbook from its sheet name and asks the shared batch
 * runner for a FactBuybackRecentAuthType fact with the ticker and day count. The result goes
 * through FactUdf.ReturnHelper, with the caller attached unless it is #N/A. The request type
 * stores those inputs with a request id and a fact id keyed by its class name.
 */
using ExcelDna.Documentation;
using ExcelDna.Integration;
using Newtonsoft.Json;
using PostSharp.Aspects;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace RalvoNor.Addin.Excel.Facts.UDFDefinitions.Buyback
{
    public static class BuybackRecentAuthTypeClass
    {
        /// <summary>
        /// Non-volatile, so a cell using this function is not recalculated unless its inputs
        /// change.
        /// </summary>
        [ExcelFunctionDoc(
            Name = "IS_BuybackRecentAuthType",
            Category = "Verity Buybacks",
            Description = "The type of the most recent buyback authorization where X is the number of calendar days to look back. Can be either Buyback Plan Increase or Initiation.",
            Summary = "Full Summary Description",
            Returns = "Text",
            Remarks = "Usage Comments",
            HelpTopic = "https://help.vendor.example/download.php?id=1195",
            IsVolatile = false,
            IsMacroType = true)]
        [ValidateParameters]
        public static object BuybackRecentAuthType([ExcelArgument(Description = "Enter the Ticker of the Stock Symbol - if entering directly in the formula enter with quotes, i.e. \"MFST\"")] string ticker,
            [ExcelArgument(Description = "Enter the number of Days to look back for activity")][OptionalFactParameter()][DayFactParameter] string days)
        {
            // The caller reference is reused for the sheet-name lookup and for ReturnHelper; it is
            // null for a non-cell caller.
            var caller = XlCall.Excel(XlCall.xlfCaller) as ExcelReference;
            // A non-null value from this check short-circuits the whole call.
            var result = FactUdf.HandleFunctionWizardAndNoAuthentication(caller);
            if (result != null)
            {
                return result;
            }

            // Normal UDF execution
            var sheetName = (string)XlCall.Excel(XlCall.xlSheetNm, caller);
            // Group 1 of the shared workbook pattern picks out the workbook key from the sheet
            // name. A failed match gives an empty string.
            var workbookName = AddIn.GetRalvoNorApplication().WorkbookNameRegex.Match(sheetName).Groups[1].Value;
            // The ticker is passed first and days second, as in the request constructor after
            // requestId.
            var args = new object[] { ticker, days };

            var returnResult = FactUdf.BatchRunner.Run(workbookName, FactIdentities.FactUdfNameEnum.FactBuybackRecentAuthType, args);
            // An #N/A reply alone is returned through ReturnHelper with no caller reference.
            if (returnResult is ExcelError && (ExcelError)returnResult == ExcelError.ExcelErrorNA)
            {
                return FactUdf.ReturnHelper(returnResult, null);
            }

            return FactUdf.ReturnHelper(returnResult, caller);
        }
    }


    public class FactBuybackRecentAuthType : FactRequest
    {
        [JsonProperty("factId", Required = Required.Always)]
        public readonly long FactId;

        /// <summary>
        /// A null RequestId breaks serialization here, because Required.Always also forbids null
        /// values.
        /// </summary>
        [JsonProperty("requestId", Required = Required.Always)]
        public string RequestId { get; private set; }

        [JsonProperty("ticker")]
        public string Ticker { get; set; }

        /// <summary>
        /// The empty-string default matters only when DefaultValueHandling skips or populates
        /// default values during (de)serialization.
        /// </summary>
        [System.ComponentModel.DefaultValue("")]
        [JsonProperty("days")]
        public string Days { get; set; }

        public FactBuybackRecentAuthType(string requestId, string ticker, string days)
        {
            // Because the id is resolved from the class name, a rename alters the fact requested.
            FactId = FactIdentities.GetFactId(GetType().Name);
            RequestId = requestId;
            Ticker = ticker;
            Days = days;
        }
    }
}
