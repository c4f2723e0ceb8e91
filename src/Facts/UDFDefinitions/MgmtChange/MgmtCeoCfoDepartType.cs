/*
 * Registers an Excel worksheet function for the departure-type fact, which returns text according
 * to its documentation attribute, and defines the JSON request class for that fact. The function
 * lets a shared helper answer first. Otherwise it reads the workbook name from the calling sheet,
 * forwards ticker, position filter and day window to the batch runner and returns the reply
 * through ReturnHelper.
 */
using ExcelDna.Documentation;
using ExcelDna.Integration;
using RalvoNor.Addin.Excel;
using RalvoNor.Addin.Excel.Facts;
using RalvoNor.Addin.Excel.Facts.UDFDefinitions;
using RalvoNor.Addin.Excel.Facts.UDFDefinitions.MgmtChange;
using Newtonsoft.Json;
using System.ComponentModel;

namespace RalvoNor.Addin.Excel.Facts.UDFDefinitions.MgmtChange
{
    public static class MgmtCeoCfoDepartTypeClass
    {
        [ExcelFunctionDoc(
            Name = "IS_MgmtCeoCfoDepartType",
            Category = "Northwind Mgmt Change",
            Description = "The type of Departure of the most recent CEO/CFO/Accountant at the company disclosed within the prior X days. See Help Docs for the specific departure types. If multiple Depatures were disclosed within X Days, it returns the most recent Departure type.",
            Summary = "Full Summary Description",
            Returns = "Text",
            Remarks = "Usage Comments",
            HelpTopic = "https://help.example/download.php?id=1195",
            IsVolatile = false,
            IsMacroType = true)]
        public static object MgmtCeoCfoDepartType(
            [ExcelArgument(Description = "Enter the Ticker of the Stock Symbol - if entering directly in the formula enter with quotes, i.e. \"MFST\"")]string ticker,
            [OptionalFactParameter][ExcelArgument(Description = "Enter \"CEO\", \"CFO\", \"ACC\" for accountant")]string ceoOrCfo,
            [OptionalFactParameter][DayFactParameter][ExcelArgument(Description = "Enter the number of Days to look back for activity")]string days
            )
        {
            object ret;
            // The caller is cast with as, so a non-reference caller gives null here, and that null
            // is still passed to the helpers that follow.
            var xlRef = XlCall.Excel(XlCall.xlfCaller) as ExcelReference;
            var res = FactUdf.HandleFunctionWizardAndNoAuthentication(xlRef);
            // Only a null from the helper lets execution continue; any other value is returned as
            // the cell result without contacting the batch runner.
            if (res != null) ret = res;
            else
            {
                string sheetName = (string)XlCall.Excel(XlCall.xlSheetNm, xlRef);
                // The workbook key is group 1 of the application's regex match on Excel's sheet
                // name for the caller; when the pattern does not match, the key is an empty
                // string.
                var workbookName = AddIn.GetRalvoNorApplication().WorkbookNameRegex.Match(sheetName).Groups[1].Value;
                // Ticker, position and days go in that order, the same sequence the request
                // constructor uses after requestId.
                object[] funcParam = new object[] { ticker, ceoOrCfo, days };
                // This fact's enum value identifies the request to the shared runner.
                var response = FactUdf.BatchRunner.Run(workbookName, FactIdentities.FactUdfNameEnum.FactMgmtCeoCfoDepartType, funcParam);
                // The NA error is special-cased to skip the cell reference; any other response,
                // whether data or another error, is passed with xlRef.
                if (response is ExcelError && (ExcelError)response == ExcelError.ExcelErrorNA) ret = FactUdf.ReturnHelper(response);
                else ret = FactUdf.ReturnHelper(response, xlRef);
            }
            return ret;
        }
    }

    public class FactMgmtCeoCfoDepartType : FactRequest
    {
        /// <summary>
        /// factId and requestId are marked Required.Always, so Newtonsoft throws if either is
        /// missing or null when the object is written or read.
        /// </summary>
        [JsonProperty("factId", Required = Required.Always)]
        public readonly long FactId;
        [JsonProperty("requestId", Required = Required.Always)]
        public string RequestId { get; private set; }
        [JsonProperty("ticker")]
        public string Ticker { get; set; }
        /// <summary>
        /// Serialized under the name "positions"; its empty-string default counts only if
        /// DefaultValueHandling is configured to use it.
        /// </summary>
        [JsonProperty("positions"), DefaultValue("")]
        public string CeoOrCfo { get; set; }
        [JsonProperty("days"), DefaultValue("")]
        public string Days { get; set; }
        public FactMgmtCeoCfoDepartType(string requestId, string ticker, string ceoOrCfo, string days)
        {
            // The fact id is fetched by the runtime class name, tying GetFactId's lookup to this
            // type's name.
            this.FactId = FactIdentities.GetFactId(GetType().Name);
            this.RequestId = requestId;
            this.Ticker = ticker;
            this.CeoOrCfo = ceoOrCfo;
            this.Days = days;
        }
    }
}
