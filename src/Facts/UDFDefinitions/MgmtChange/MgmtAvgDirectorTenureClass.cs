/*
 * Average director tenure fact exposed as an Excel worksheet function, with the class that
 * serializes its request. Each call checks the caller through a shared helper and maps the
 * caller's sheet name to a file name. It then asks the batch runner for the
 * FactMgmtAvgDirectorTenure fact with the ticker and passes the result through ReturnHelper.
 */
using ExcelDna.Integration;
using System;
using System.Text.RegularExpressions;
using ExcelDna.Documentation;

using Newtonsoft.Json;
using PostSharp.Patterns.Diagnostics;

namespace RalvoNor.Addin.Excel.Facts.UDFDefinitions.MgmtChange
{
    public static class MgmtAvgDirectorTenureClass
    {
        [ExcelFunctionDoc(Name = "IS_MgmtAvgDirectorTenure",
            Category = "Kestrel Mgmt Change",
            Description = "The average tenure (in days) of the active directors on the company's board of directors.",
            Summary = "Full Summary Description",
            Returns = "Double",
            Remarks = "Usage Comments",
            HelpTopic = "https://help.example/download.php?id=1195",
            IsVolatile = false,
            IsMacroType = true)]
        [Log]
        public static object MgmtAvgDirectorTenure([ExcelArgument(Description = "Enter the Ticker of the Stock Symbol - if entering directly in the formula enter with quotes, i.e. \"MFST\"")] string ticker)
        {
            // Fetched before anything else, since the guard helper and xlSheetNm both take this
            // reference; a non-cell caller leaves it null.
            var caller = XlCall.Excel(XlCall.xlfCaller) as ExcelReference;
            dynamic res = FactUdf.HandleFunctionWizardAndNoAuthentication(caller);
            if (res != null)
                return res;

            var worksheetName = (string)XlCall.Excel(XlCall.xlSheetNm, caller);
            // The application object holds the regex; its first group, matched against the sheet
            // name, is the file name the runner is told to use.
            var fileName = AddIn.GetRalvoNorApplication().WorkbookNameRegex.Match(worksheetName).Groups[1].Value;

            object[] args = { ticker };

            var result = FactUdf.BatchRunner.Run(fileName, FactIdentities.FactUdfNameEnum.FactMgmtAvgDirectorTenure, args);
            // The ternary sends #N/A without the caller and everything else with it, so the two
            // branches differ only in the second argument.
            return (result is ExcelError && (ExcelError)result == ExcelError.ExcelErrorNA)
                    ? FactUdf.ReturnHelper(result, null)
                    : FactUdf.ReturnHelper(result, caller);
        }
    }


    public class FactMgmtAvgDirectorTenure : FactRequest
    {
        [JsonProperty("factId", Required = Required.Always)]
        public readonly long FactId;

        [JsonProperty("requestId", Required = Required.Always)]
        public string RequestId { get; private set; }

        [JsonProperty("ticker")]
        public string Ticker { get; set; }


        public FactMgmtAvgDirectorTenure(string requestId, string ticker)
        {
            // The fact id is not passed in but resolved from GetType().Name, so each request class
            // maps to its id by name alone.
            FactId = FactIdentities.GetFactId(GetType().Name);

            RequestId = requestId;
            Ticker = ticker;
        }
    }
}
