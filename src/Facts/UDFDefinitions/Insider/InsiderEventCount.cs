/*
 * Exposes an Excel worksheet function, documented as counting selected unusual insider events over
 * a look-back period, along with its JSON request type. The function follows the same path as the
 * other insider functions. It resolves the calling cell, returns early on a wizard or
 * authentication result, takes a group key from the sheet name, and sends ticker, evcodes and days
 * to the batch runner under the event-count fact identity. The request class stores the same three
 * values as JSON properties next to a fact id and a request id.
 */
using System;
using System.ComponentModel;
using ExcelDna.Documentation;
using ExcelDna.Integration;
using Newtonsoft.Json;
using PostSharp.Patterns.Diagnostics;

namespace RalvoNor.Addin.Excel.Facts.UDFDefinitions.Insider
{
    [Log(AttributeExclude = true)]
    public static class InsiderEventCountClass
    {
        [ExcelFunctionDoc(
            Name = "IS_InsiderEventCount",
            Category = "Verity Insider",
            Description =
                "The total count of your selected Unsual Events (like Cluster Buy, 10b5-1 Trigger, etc.) within the past X days.",
            Summary = "Full Summary Description",
            Returns = "Double",
            Remarks = "Usage Comments",
            HelpTopic = "https://help.example/download.php?id=1195",
            IsVolatile = false,
            IsMacroType = true)]
        public static object InsiderEventCount(
            [ExcelArgument(Description =
                "Enter the Ticker of the Stock Symbol - if entering directly in the formula enter with quotes, i.e. \"MFST\"")]
            string ticker,
            [ExcelArgument(
                Description = "Enter the number of the EVcode, enter multiple within quotes, i.e. \"104, 204\" - see help docs.")]
            string evcodes,
            [OptionalFactParameter] [DayFactParameter]
            [ExcelArgument(Description = "Enter the number of Days to look back for activity")]
            string days)
        {
            // callerInfo is null when xlfCaller does not return an ExcelReference; it is used both
            // for the sheet name and for formatting the result.
            var callerInfo = XlCall.Excel(XlCall.xlfCaller, Array.Empty<object>()) as ExcelReference;
            dynamic wizardResult = FactUdf.HandleFunctionWizardAndNoAuthentication(callerInfo);

            // A non-null wizard or authentication result is returned as is, skipping the batch
            // run.
            if (wizardResult != null)
                return wizardResult;
            var sheetName = (string)XlCall.Excel(XlCall.xlSheetNm, callerInfo);
            var group = AddIn.GetRalvoNorApplication().WorkbookNameRegex.Match(sheetName).Groups[1];
            // Arguments go in the order ticker, evcodes, days, the same order as the request
            // constructor after requestId.
            var args = new object[] { ticker, evcodes, days };
            var result = FactUdf.BatchRunner.Run(group.Value, FactIdentities.FactUdfNameEnum.FactInsiderEventCount,
                args);
            // #N/A is returned through ReturnHelper without the caller reference; all other
            // results keep it.
            if (result is ExcelError && (ExcelError)result == ExcelError.ExcelErrorNA)
                return FactUdf.ReturnHelper(result, null);
            return FactUdf.ReturnHelper(result, callerInfo);
        }
    }

    public class FactInsiderEventCount : FactRequest
    {
        [JsonProperty("factId", Required = Required.Always)]
        public readonly long FactId;

        /// <summary>
        /// Unlike the custom-value request, every argument here is a string and is stored
        /// unchanged, so days stays text.
        /// </summary>
        public FactInsiderEventCount(string requestId, string ticker, string evcodes, string days)
        {
            // GetFactId is keyed by the runtime class name, so the name must stay in step with
            // that lookup.
            FactId = FactIdentities.GetFactId(GetType().Name);
            RequestId = requestId;
            Ticker = ticker;
            EvCodes = evcodes;
            Days = days;
        }

        /// <summary>
        /// Json.NET throws on serialization if this Required.Always property is null.
        /// </summary>
        [JsonProperty("requestId", Required = Required.Always)]
        public string RequestId { get; private set; }

        [JsonProperty("ticker")] public string Ticker { get; set; }

        [JsonProperty("evcodes")] public string EvCodes { get; set; }

        [JsonProperty("days")]
        [DefaultValue("")]
        public string Days { get; set; }
    }
}
