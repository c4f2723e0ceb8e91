/*
 * Exposes an Excel worksheet function, documented as returning the date of the most recent or
 * highest-priority unusual insider event within a look-back period, along with its JSON request
 * type. The function resolves the calling cell and lets the wizard or authentication check return
 * first. It then extracts a group key from the sheet name and sends ticker, evcodes, days and
 * order to the batch runner under the recent-date fact identity. The request class copies those
 * strings into JSON properties alongside a fact id from the class name and a request id. Order is
 * optional, and its documented default is date ordering.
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
    public static class InsiderEventRecentDateClass
    {
        [ExcelFunctionDoc(
            Name = "IS_InsiderEventRecentDate",
            Category = "Verity Insider",
            Description =
                "The date of the most recent Unusual Event (from your pre-defined list) within the past X days based on either the most recent Event or the highest priority Event. You can use this to also screen for Buyback and Management Change Events.",
            Summary = "Full Summary Description",
            Returns = "Date",
            Remarks = "Usage Comments",
            HelpTopic = "https://help.example/download.php?id=1195",
            IsVolatile = false,
            IsMacroType = true)]
        public static object InsiderEventRecentDate(
            [ExcelArgument(Description =
                "Enter the Ticker of the Stock Symbol - if entering directly in the formula enter with quotes, i.e. \"MFST\"")]
            string ticker,
            [ExcelArgument(
                Description =
                    "Enter the number of the EVcode, enter multiple within quotes, i.e. \"104, 204\" - see help docs.")]
            string evcodes,
            [OptionalFactParameter] [DayFactParameter]
            [ExcelArgument(Description = "Enter the number of Days to look back for activity")]
            string days,
            [OptionalFactParameter]
            [ExcelArgument(Description =
                "Enter \"D\" to order by Date (most recent first), \"P\" to order by Priority - default is Date")]
            string order)
        {
            // xlfCaller gives the calling cell; the as-cast yields null for any other kind of
            // caller.
            var callerInfo = XlCall.Excel(XlCall.xlfCaller, Array.Empty<object>()) as ExcelReference;
            dynamic wizardResult = FactUdf.HandleFunctionWizardAndNoAuthentication(callerInfo);

            // A non-null result here ends the call, so no request is batched.
            if (wizardResult != null)
                return wizardResult;
            // The full sheet name is matched against the add-in's workbook regex, and only group
            // 1's value is used as the batch key; an unmatched name gives an empty value.
            var sheetName = (string)XlCall.Excel(XlCall.xlSheetNm, callerInfo);
            var group = AddIn.GetRalvoNorApplication().WorkbookNameRegex.Match(sheetName).Groups[1];
            // Same order as the request constructor after requestId: ticker, evcodes, days, order.
            var args = new object[] { ticker, evcodes, days, order };
            var result = FactUdf.BatchRunner.Run(group.Value, FactIdentities.FactUdfNameEnum.FactInsiderEventRecentDate,
                args);
            // #N/A results skip the caller reference when passed to ReturnHelper; every other
            // result keeps it.
            if (result is ExcelError && (ExcelError)result == ExcelError.ExcelErrorNA)
                return FactUdf.ReturnHelper(result, null);
            return FactUdf.ReturnHelper(result, callerInfo);
        }
    }

    public class FactInsiderEventRecentDate : FactRequest
    {
        [JsonProperty("factId", Required = Required.Always)]
        public readonly long FactId;

        /// <summary>
        /// Every argument is a string stored unchanged, including order, which the documentation
        /// defines as D or P.
        /// </summary>
        public FactInsiderEventRecentDate(string requestId, string ticker, string evcodes, string days, string order)
        {
            // The fact id comes from the runtime type name, so renaming the class changes the
            // lookup.
            FactId = FactIdentities.GetFactId(GetType().Name);
            RequestId = requestId;
            Ticker = ticker;
            EvCodes = evcodes;
            Days = days;
            Order = order;
        }

        /// <summary>
        /// If RequestId is null, serializing throws because of Required.Always.
        /// </summary>
        [JsonProperty("requestId", Required = Required.Always)]
        public string RequestId { get; private set; }

        [JsonProperty("ticker")] public string Ticker { get; set; }

        [JsonProperty("evcodes")] public string EvCodes { get; set; }

        [JsonProperty("days")]
        [DefaultValue("")]
        public string Days { get; set; }

        /// <summary>
        /// DefaultValue affects the JSON only when the serializer is set to ignore or populate
        /// default values.
        /// </summary>
        [JsonProperty("order")]
        [DefaultValue("")]
        public string Order { get; set; }
    }
}
