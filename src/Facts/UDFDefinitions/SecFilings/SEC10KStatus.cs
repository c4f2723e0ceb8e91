/*
 * Exposes a macro-type Excel function that returns the processing status text of a filing for a
 * ticker and year, plus its JSON request object. The body follows the same path as the other
 * filing functions: caller lookup, early return on a non-null authentication result, workbook name
 * from the sheet name, then FactUdf.BatchRunner under FactSec10KStatus. FactSec10KStatus carries
 * ticker and year with a request id and a fact id keyed on its class name.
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
    public static class Sec10KStatusClass
    {
        /// <summary>
        /// IsMacroType = true is needed for the xlSheetNm call on the caller below.
        /// </summary>
        [ExcelDna.Documentation.ExcelFunctionDoc(
            Name = "IS_Sec10KStatus",
            Category = "Verity SEC Filings",
            Description = "The filing processing status of a 10-K - will be one of the following Spot Approved (fully reviewed by our Analysts); Parse Approved or Unapproved. We generally review filings within minutes to hours of when they are filed with the SEC.",
            Summary = "Full Summary Description",
            Returns = "Text",
            Remarks = "Usage Comments",
            HelpTopic = "https://help.example/download.php?id=1195",
            IsVolatile = false,
            IsMacroType = true)]
        public static object Sec10KStatus(
            [ExcelArgument(Description = "Enter the Ticker of the Stock Symbol - if entering " +
                "directly in the formula enter with quotes, i.e. \"MFST\"")]
            String ticker,
            [ExcelArgument(Description = "Enter as 2017 or reference a cell with a year - the " +
                "formula will reference this year.")]
            String year)
        {
            ExcelReference caller = XlCall.Excel(XlCall.xlfCaller) as ExcelReference;
            dynamic authResult = FactUdf.HandleFunctionWizardAndNoAuthentication(caller);
            if (authResult != null) return authResult;
            string callerName = (string)XlCall.Excel(XlCall.xlSheetNm, caller);
            // Group 1 of the regex is the workbook name; a failed match yields the empty string.
            string callingWorkbookName = AddIn.GetRalvoNorApplication().WorkbookNameRegex.Match(callerName).Groups[1].Value;
            // Only two arguments here, in the order the FactSec10KStatus constructor takes them
            // after requestId.
            var parameters = new object[] { ticker, year };
            object result = FactUdf.BatchRunner.Run(callingWorkbookName, FactIdentities.FactUdfNameEnum.FactSec10KStatus, parameters);
            // Only #N/A drops the caller reference when handed to ReturnHelper.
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
    public class FactSec10KStatus : FactRequest
    {
        [JsonProperty("factId", Required = Required.Always)] public readonly long FactId;
        /// <summary>
        /// Required.Always means a null RequestId fails Json.NET serialization.
        /// </summary>
        [JsonProperty("requestId", Required = Required.Always)] public string RequestId { get; private set; }

        // Specific Fact Parameters - these should be the names the javascript API talks in.
        [JsonProperty("ticker")] public string Ticker { get; set; }
        /// <summary>
        /// Year travels under the JSON key period.
        /// </summary>
        [JsonProperty("period")] public string Year { get; set; }

        public FactSec10KStatus(String requestId, String ticker, String year)
        {
            // The fact id depends on the type name string, so renaming the class changes the
            // lookup.
            this.FactId = FactIdentities.GetFactId(this.GetType().Name);
            this.RequestId = requestId;

            // Specific Fact Parameters
            this.Ticker = ticker;
            this.Year = year;
        }

    }
}
