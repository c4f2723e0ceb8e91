/*
 * Excel worksheet function that resolves one board fact for a stock ticker, plus the JSON request
 * object for that fact. The function checks its calling cell and derives a file name from that
 * cell's sheet name. It then passes the file name, a fact enum value and the ticker to the shared
 * batch runner, and ReturnHelper shapes the runner's reply for the cell.
 */
using ExcelDna.Integration;
using System;
using System.Text.RegularExpressions;
using ExcelDna.Documentation;
using Newtonsoft.Json;
using PostSharp.Patterns.Diagnostics;

namespace RalvoNor.Addin.Excel.Facts.UDFDefinitions.MgmtChange
{
    public static class MgmtActiveDirectorsClass
    {
        [ExcelFunctionDoc(Name = "IS_MgmtActiveDirectors",
            Category = "Kestrel Mgmt Change",
            Description = "The number of active Directors on the company's Board of Directors.",
            Summary = "Full Summary Description",
            Returns = "Double",
            Remarks = "Usage Comments",
            HelpTopic = "https://help.example/download.php?id=1195",
            IsVolatile = false,
            IsMacroType = true)]
        [Log]
        public static object MgmtActiveDirectors([ExcelArgument(Description = "Enter the Ticker of the Stock Symbol - if entering directly in the formula enter with quotes, i.e. \"MFST\"")] string ticker)
        {
            // xlfCaller gives an ExcelReference when the formula sits in a cell; any other caller
            // type leaves caller null after the as cast.
            var caller = XlCall.Excel(XlCall.xlfCaller) as ExcelReference;
            dynamic res = FactUdf.HandleFunctionWizardAndNoAuthentication(caller);
            if (res != null)
                return res;

            var worksheetName = (string)XlCall.Excel(XlCall.xlSheetNm, caller);
            var fileName = AddIn.GetRalvoNorApplication().WorkbookNameRegex.Match(worksheetName).Groups[1].Value;

            object[] args = { ticker };

            var result = FactUdf.BatchRunner.Run(fileName, FactIdentities.FactUdfNameEnum.FactMgmtActiveDirectors, args);
            // Only an #N/A result goes to ReturnHelper without the caller reference; every other
            // value, other error codes included, keeps it.
            return (result is ExcelError && (ExcelError)result == ExcelError.ExcelErrorNA)
                    ? FactUdf.ReturnHelper(result, null)
                    : FactUdf.ReturnHelper(result, caller);
        }
    }


    public class FactMgmtActiveDirectors : FactRequest
    {
        [JsonProperty("factId", Required = Required.Always)]
        public readonly long FactId;

        [JsonProperty("requestId", Required = Required.Always)]
        public string RequestId { get; private set; }

        [JsonProperty("ticker")]
        public string Ticker { get; set; }


        public FactMgmtActiveDirectors(string requestId, string ticker)
        {
            // The id comes from the runtime type name, so renaming this class changes which id is
            // looked up.
            FactId = FactIdentities.GetFactId(GetType().Name);

            RequestId = requestId;
            Ticker = ticker;
        }
    }
}
