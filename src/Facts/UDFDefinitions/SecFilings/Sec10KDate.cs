/*
 * Exposes an Excel worksheet function that forwards a ticker and a year to the shared batch runner
 * as a 10-K date fact request, and defines the JSON request type for that fact. The function takes
 * the calling cell and returns early if the shared wizard and authentication check yields a value.
 * Otherwise it reads the workbook name from the caller's sheet name and runs the request under the
 * FactSec10KDate identity. The request type carries the same ticker and year, with the year
 * written under the "period" key.
 */
namespace RalvoNor.Addin.Excel.Facts.UDFDefinitions.SecFilings
{
    using System;
    using ExcelDna.Documentation;
    using ExcelDna.Integration;
    using Newtonsoft.Json;
    public static class Sec10KDateClass
    {
        [ExcelFunctionDoc(
            Name = "IS_Sec10KDate",
            Category = "Verity SEC Filings",
            Description = "The date of the most recent 10-K filing for the company. The result is linked to the filing on Verity.",
            Summary = "Full Summary Description",
            Returns = "Double",
            Remarks = "Usage Comments",
            HelpTopic = "https://www.vendor.example/download.php?id=1195",
            IsVolatile = false,
            IsMacroType = true)]
        public static object Sec10KDate(
            [ExcelArgument(Description = "Enter the Ticker of the Stock Symbol - if entering directly in the formula enter with quotes, i.e. \"MFST\"")] string ticker,
            [ExcelArgument(Description = "Enter as 2017 or reference a cell with a year - the formula will reference this year.")] string year)
        {
            // xlfCaller gives the reference of the cell holding the formula; the as-cast leaves
            // caller null when Excel reports something other than a cell reference.
            var caller = XlCall.Excel(XlCall.xlfCaller) as ExcelReference;
            
            var wizardResult = FactUdf.HandleFunctionWizardAndNoAuthentication(caller);
            
            // A non-null value from the check becomes the cell's result at once, so the batch
            // runner is never called in that case.
            if (wizardResult != null)
            {
                return wizardResult;
            }
            
            var sheetName = ((string) XlCall.Excel(XlCall.xlSheetNm, caller));
            
            // Groups[1].Value is the first capture group of the application's regex over the sheet
            // name, and is an empty string when the regex does not match.
            var workbookName = AddIn.GetRalvoNorApplication().WorkbookNameRegex.Match(sheetName).Groups[1].Value;
            
            // The order ticker, year matches the request constructor's parameters after requestId.
            var arguments = new object[] { ticker, year};

            var result = FactUdf.BatchRunner.Run(workbookName, FactIdentities.FactUdfNameEnum.FactSec10KDate, arguments);
            
            // Only an #N/A result is handed to ReturnHelper with a null caller; every other result
            // keeps the caller.
            if (result is ExcelError value && value == ExcelError.ExcelErrorNA)
            {
                return FactUdf.ReturnHelper(result, null);
            }

            return FactUdf.ReturnHelper(result, caller);
        }
    }

    public class FactSec10KDate : FactRequest
    {
        [JsonProperty("factId", Required = Required.Always)]
        public readonly long FactId;
        [JsonProperty("requestId", Required = Required.Always)]
        public string RequestId { get; private set; }
       
        [JsonProperty("ticker")]
        public string Ticker { get; set; }
       
        [JsonProperty("period")]
        public string Year { get; set; }
        
        public FactSec10KDate(string requestId, string ticker, string year)
        {
            // The id is looked up by the runtime class name, so renaming this class changes which
            // fact id it receives.
            this.FactId = FactIdentities.GetFactId(GetType().Name);
            this.RequestId = requestId;
            this.Ticker = ticker;
            this.Year = year;
        }
    }
}
