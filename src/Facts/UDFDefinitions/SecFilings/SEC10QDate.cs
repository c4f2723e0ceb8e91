/*
 * Exposes a macro-type Excel function that returns the date of a company's most recent 10-Q for a
 * ticker, plus the JSON request object for it. The function checks authentication through its
 * caller, derives the workbook name from the caller's sheet name and sends the single ticker to
 * FactUdf.BatchRunner under FactSec10QDate. FactSec10QDate holds the ticker with a request id and
 * a fact id looked up from its class name.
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
    public static class Sec10QDateClass
    {
        /// <summary>
        /// Macro-type registration lets the body read the caller's sheet name with xlSheetNm.
        /// </summary>
        [ExcelDna.Documentation.ExcelFunctionDoc(
            Name = "IS_Sec10QDate",
            Category = "Verity SEC Filings",
            Description = "The date of the most recent 10-Q filing for the company. The result is linked to the filing on Verity.",
            Summary = "Full Summary Description",
            Returns = "Double",
            Remarks = "Usage Comments",
            HelpTopic = "https://help.example/download.php?id=1195",
            IsVolatile = false,
            IsMacroType = true)]
        public static object Sec10QDate(
            [ExcelArgument(Description = "Enter the Ticker of the Stock Symbol - if entering " +
                "directly in the formula enter with quotes, i.e. \"MFST\"")]
            String ticker)
        {
            ExcelReference caller = XlCall.Excel(XlCall.xlfCaller) as ExcelReference;
            dynamic authResult = FactUdf.HandleFunctionWizardAndNoAuthentication(caller);
            if (authResult != null) return authResult;
            string callerName = (string)XlCall.Excel(XlCall.xlSheetNm, caller);
            // If the regex does not match, group 1's Value is the empty string and that becomes
            // the workbook name.
            string callingWorkbookName = AddIn.GetRalvoNorApplication().WorkbookNameRegex.Match(callerName).Groups[1].Value;
            // A one-element array, matching the FactSec10QDate constructor's single argument after
            // requestId.
            var parameters = new object[] { ticker };
            object result = FactUdf.BatchRunner.Run(callingWorkbookName, FactIdentities.FactUdfNameEnum.FactSec10QDate, parameters);
            // #N/A is returned through ReturnHelper without the caller; any other result keeps it.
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
    public class FactSec10QDate : FactRequest
    {
        [JsonProperty("factId", Required = Required.Always)] public readonly long FactId;
        /// <summary>
        /// Required.Always makes Json.NET throw on a null RequestId when serializing.
        /// </summary>
        [JsonProperty("requestId", Required = Required.Always)] public string RequestId { get; private set; }

        // Specific Fact Parameters - these should be the names the javascript API talks in.
        [JsonProperty("ticker")] public string Ticker { get; set; }

        public FactSec10QDate(String requestId, String ticker)
        {
            // Keyed on the runtime type name, so a rename changes which fact id is found.
            this.FactId = FactIdentities.GetFactId(this.GetType().Name);
            this.RequestId = requestId;

            // Specific Fact Parameters
            this.Ticker = ticker;
        }

    }
}
