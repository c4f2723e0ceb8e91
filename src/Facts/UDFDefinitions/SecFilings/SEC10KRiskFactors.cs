/*
 * Exposes a macro-type Excel worksheet function that returns a risk factor count for a ticker,
 * count type and year, and defines the JSON request object for it. The function takes its calling
 * cell, returns whatever the authentication helper gives when that is non-null, pulls the workbook
 * name from the caller's sheet name, and hands the three arguments to FactUdf.BatchRunner under
 * FactSec10KRiskFactors. FactSec10KRiskFactors carries those arguments with a request id and a
 * fact id found from its own class name.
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
    public static class Sec10KRiskFactorsClass
    {
        /// <summary>
        /// Macro-type registration is what lets the body call xlSheetNm on the caller reference.
        /// </summary>
        [ExcelDna.Documentation.ExcelFunctionDoc(
            Name = "IS_Sec10KRiskFactors",
            Category = "Verity SEC Filings",
            Description = "The count of the selected change type of Risk Factors from a specific 10-K. The result is linked to the Risk Factor Section of the Filing Navigator on Verity.",
            Summary = "Full Summary Description",
            Returns = "Double",
            Remarks = "Usage Comments",
            HelpTopic = "https://help.example/download.php?id=1195",
            IsVolatile = false,
            IsMacroType = true)]
        public static object Sec10KRiskFactors(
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
            // The as cast leaves caller null when Excel's caller is not a cell reference.
            ExcelReference caller = XlCall.Excel(XlCall.xlfCaller) as ExcelReference;
            dynamic authResult = FactUdf.HandleFunctionWizardAndNoAuthentication(caller);
            if (authResult != null) return authResult;
            string callerName = (string)XlCall.Excel(XlCall.xlSheetNm, caller);
            // An unmatched regex gives an empty workbook name here, since a failed group's Value
            // is the empty string.
            string callingWorkbookName = AddIn.GetRalvoNorApplication().WorkbookNameRegex.Match(callerName).Groups[1].Value;
            // Order matters: ticker, countType, year, matching the FactSec10KRiskFactors
            // constructor after requestId.
            var parameters = new object[] { ticker, countType, year };
            object result = FactUdf.BatchRunner.Run(callingWorkbookName, FactIdentities.FactUdfNameEnum.FactSec10KRiskFactors, parameters);
            // #N/A goes to ReturnHelper with a null caller; every other result is passed with the
            // caller.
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
    public class FactSec10KRiskFactors : FactRequest
    {
        [JsonProperty("factId", Required = Required.Always)] public readonly long FactId;
        /// <summary>
        /// With Required.Always, Json.NET rejects a null RequestId on serialization and missing
        /// requestId on deserialization.
        /// </summary>
        [JsonProperty("requestId", Required = Required.Always)] public string RequestId { get; private set; }

        // Specific Fact Parameters - these should be the names the javascript API talks in.
        [JsonProperty("ticker")] public string Ticker { get; set; }
        /// <summary>
        /// The JSON key is risktype, so the remote side must read the count type from that name.
        /// </summary>
        [JsonProperty("risktype")] public string CountType { get; set; }
        [JsonProperty("period")] public string Year { get; set; }

        public FactSec10KRiskFactors(String requestId, String ticker, String countType, String year)
        {
            // GetFactId is keyed by the runtime type name, so a rename or subclass changes the id
            // looked up.
            this.FactId = FactIdentities.GetFactId(this.GetType().Name);
            this.RequestId = requestId;

            // Specific Fact Parameters
            this.Ticker = ticker;
            this.CountType = countType;
            this.Year = year;
        }

    }
}
