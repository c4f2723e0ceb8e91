/*
 * Worksheet function for the female-director fact, following the same steps as the other
 * management facts. It runs a guard check on the caller, takes a file name from the sheet name,
 * does a batch run keyed by the fact enum and ticker, and shapes the reply for the cell. The
 * request class carries the fact id, a request id and the ticker for JSON serialization.
 */
using ExcelDna.Integration;
using System;
using System.Text.RegularExpressions;
using ExcelDna.Documentation;
using Newtonsoft.Json;
using PostSharp.Patterns.Diagnostics;

namespace RalvoNor.Addin.Excel.Facts.UDFDefinitions.MgmtChange
{
    public static class MgmtActiveFemaleDirectorsClass
    {
        [ExcelFunctionDoc(Name = "IS_MgmtActiveFemaleDirectors",
            Category = "Kestrel Mgmt Change",
            Description = "The total number of active directors on the company's Board of Directors who are female.",
            Summary = "Full Summary Description",
            Returns = "Double",
            Remarks = "Usage Comments",
            HelpTopic = "https://help.example/download.php?id=1195",
            IsVolatile = false,
            IsMacroType = true)]
        [Log]
        public static object MgmtActiveFemaleDirectors([ExcelArgument(Description = "Enter the Ticker of the Stock Symbol - if entering directly in the formula enter with quotes, i.e. \"MFST\"")] string ticker)
        {
            var caller = XlCall.Excel(XlCall.xlfCaller) as ExcelReference;
            // When this helper returns anything non-null, that value becomes the cell result at
            // once, and neither the sheet name nor the batch runner is touched.
            dynamic res = FactUdf.HandleFunctionWizardAndNoAuthentication(caller);
            if (res != null)
                return res;

            var worksheetName = (string)XlCall.Excel(XlCall.xlSheetNm, caller);
            // xlSheetNm returns the sheet name of the caller reference; the first capture group of
            // the application's WorkbookNameRegex becomes the file name handed to the runner.
            var fileName = AddIn.GetRalvoNorApplication().WorkbookNameRegex.Match(worksheetName).Groups[1].Value;

            object[] args = { ticker };

            var result = FactUdf.BatchRunner.Run(fileName, FactIdentities.FactUdfNameEnum.FactMgmtActiveFemaleDirectors, args);
            return (result is ExcelError && (ExcelError)result == ExcelError.ExcelErrorNA)
                    ? FactUdf.ReturnHelper(result, null)
                    : FactUdf.ReturnHelper(result, caller);
        }
    }


    public class FactMgmtActiveFemaleDirectors : FactRequest
    {
        [JsonProperty("factId", Required = Required.Always)]
        public readonly long FactId;

        /// <summary>
        /// Required.Always makes Json.NET treat a missing or null requestId as an error, while
        /// ticker has no such requirement.
        /// </summary>
        [JsonProperty("requestId", Required = Required.Always)]
        public string RequestId { get; private set; }

        [JsonProperty("ticker")]
        public string Ticker { get; set; }


        public FactMgmtActiveFemaleDirectors(string requestId, string ticker)
        {
            FactId = FactIdentities.GetFactId(GetType().Name);

            RequestId = requestId;
            Ticker = ticker;
        }
    }
}
