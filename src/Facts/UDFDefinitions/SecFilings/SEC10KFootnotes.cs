/*
 * Exposes a macro-type Excel worksheet function that returns a footnote count for a ticker, count
 * type and year, and defines the request object that carries those values as JSON. The function
 * reads its calling cell, returns early when the authentication helper gives a value, derives the
 * workbook name from the caller's sheet name, and passes the arguments to FactUdf.BatchRunner
 * under the FactSec10KFootnotes enum member. FactSec10KFootnotes holds the same values plus a
 * request id and a fact id looked up from its class name.
 */
using System;
using ExcelDna.Integration;
using RalvoNor.Addin.Excel.Facts.UDFDefinitions.SecFilings;
using Newtonsoft.Json;

namespace RalvoNor.Addin.Excel.Facts.UDFDefinitions.SecFilings
{
    /// <summary>
    /// The function wizard and authentication check is made in the body, by
    /// FactUdf.HandleFunctionWizardAndNoAuthentication, before any request is queued.
    /// </summary>
    public static class Sec10KFootnotesClass
    {
        /// <summary>
        /// IsMacroType = true registers the function as macro-sheet equivalent, which Excel
        /// requires before the xlSheetNm call below can read the caller's sheet name.
        /// </summary>
        [ExcelDna.Documentation.ExcelFunctionDoc(
            Name = "IS_Sec10KFootnotes",
            Category = "Verity SEC Filings",
            Description = "The count of the selected change type of Footnote from a specific 10-K. The result is linked to the Footnote Section of the Filing Navigator on Verity.",
            Summary = "Full Summary Description",
            Returns = "Double",
            Remarks = "Usage Comments",
            HelpTopic = "https://help.example/download.php?id=1195",
            IsVolatile = false,
            IsMacroType = true)]
        public static object Sec10KFootnotes(
            [ExcelArgument(Description = "Enter the Ticker of the Stock Symbol - if entering " +
                "directly in the formula enter with quotes, i.e. \"MFST\"")]
            String ticker,
            [ExcelArgument(Description = "Enter \"U\" for Unusual Risk Factors, \"J\" for " +
                "Jaccard Similarity Risk Factors, \"N\" for New Risk Factors, \"C\" for Significant " +
                "Change Risk Factors, \"NC\" for New + Changed Risk Factors, \"ALL\" for count of " +
                "All Risk Factors in the Filing (this is default)")]
            String countType,
            [ExcelArgument(Description = "Enter as 2017 or reference a cell with a year - the " +
                "formula will reference this year.")]
            String year)
        {
            ExcelReference caller = XlCall.Excel(XlCall.xlfCaller) as ExcelReference;
            dynamic authResult = FactUdf.HandleFunctionWizardAndNoAuthentication(caller);
            if (authResult != null) return authResult;
            string callerName = (string)XlCall.Excel(XlCall.xlSheetNm, caller);
            // Group 1 of the regex is taken as the workbook name; on no match its Value is the
            // empty string, not null.
            string callingWorkbookName = AddIn.GetRalvoNorApplication().WorkbookNameRegex.Match(callerName).Groups[1].Value;
            // Arguments are positional, in the same order the FactSec10KFootnotes constructor
            // takes them after requestId.
            var parameters = new object[] { ticker, countType, year };
            object result = FactUdf.BatchRunner.Run(callingWorkbookName, FactIdentities.FactUdfNameEnum.FactSec10KFootnotes, parameters);
            // Only an #N/A result is handed to ReturnHelper without the caller reference; any
            // other result, other errors included, keeps it.
            if (result is ExcelError && (ExcelError)result == ExcelError.ExcelErrorNA)
            {
                return FactUdf.ReturnHelper(result, null);
            }
            else
            {
                return FactUdf.ReturnHelper(result, caller);
            }
        }
    }
    public class FactSec10KFootnotes : FactRequest
    {
        /// <summary>
        /// Set from the runtime type name, so renaming this class or deriving from it changes the
        /// key passed to FactIdentities.GetFactId.
        /// </summary>
        [JsonProperty("factId", Required = Required.Always)] public readonly long FactId;
        /// <summary>
        /// Required.Always makes Json.NET throw when serializing a null RequestId.
        /// </summary>
        [JsonProperty("requestId", Required = Required.Always)] public string RequestId { get; private set; }

        // Specific Fact Parameters - these should be the names the javascript API talks in.
        [JsonProperty("ticker")] public string Ticker { get; set; }
        /// <summary>
        /// Serialized under the key risktype rather than a count-type name.
        /// </summary>
        [JsonProperty("risktype")] public string CountType { get; set; }
        [JsonProperty("period")] public string Year { get; set; }

        public FactSec10KFootnotes(String requestId, String ticker, String countType, String year)
        {
            this.FactId = FactIdentities.GetFactId(this.GetType().Name);
            this.RequestId = requestId;

            // Specific Fact Parameters
            this.Ticker = ticker;
            this.CountType = countType;
            this.Year = year;
        }

    }
}
