/*
 * Defines an Excel worksheet function that sends a ticker, a position filter and a day window to
 * the shared batch runner for the departure-disclosure-date fact, plus the matching JSON request
 * type. The function first gives a shared helper the chance to answer. Otherwise it takes the
 * workbook name from the caller's sheet, submits the three raw string arguments and hands the
 * runner's reply to ReturnHelper.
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
    public static class MgmtCeoCfoDepartDiscDateClass
    {
        [ExcelFunctionDoc(
            Name = "IS_MgmtCeoCfoDepartDiscDate",
            Category = "Northwind Mgmt Change",
            Description = "The disclosure date of the most recent CEO/CFO/Accountant Departure at the company disclosed within the prior X days.",
            Summary = "Full Summary Description",
            Returns = "Double",
            Remarks = "Usage Comments",
            HelpTopic = "https://help.example/download.php?id=1195",
            IsVolatile = false,
            IsMacroType = true)]
        public static object MgmtCeoCfoDepartDiscDate(
            [ExcelArgument(Description = "Enter the Ticker of the Stock Symbol - if entering directly in the formula enter with quotes, i.e. \"MFST\"")]string ticker,
            [OptionalFactParameter][ExcelArgument(Description = "Enter \"CEO\", \"CFO\", \"ACC\" for accountant")]string ceoOrCfo,
            [OptionalFactParameter][DayFactParameter][ExcelArgument(Description = "Enter the number of Days to look back for activity")]string days
            )
        {
            object ret;
            // This holds the calling cell; it is null if Excel's caller is not an ExcelReference,
            // and it is still passed to both helpers.
            var xlRef = XlCall.Excel(XlCall.xlfCaller) as ExcelReference;
            var res = FactUdf.HandleFunctionWizardAndNoAuthentication(xlRef);
            // When the helper returns anything other than null, that value is the function's
            // result and the batch runner is never called.
            if (res != null) ret = res;
            else
            {
                string sheetName = (string)XlCall.Excel(XlCall.xlSheetNm, xlRef);
                // The workbook key is capture group 1 of the application's regex applied to
                // Excel's sheet name. If there is no match, Value is an empty string and the run
                // still proceeds with it.
                var workbookName = AddIn.GetRalvoNorApplication().WorkbookNameRegex.Match(sheetName).Groups[1].Value;
                // Arguments are packed as ticker, position, days, which is also the order the
                // request constructor takes them after requestId.
                object[] funcParam = new object[] { ticker, ceoOrCfo, days };
                // The enum member chooses which fact the runner executes for these arguments.
                var response = FactUdf.BatchRunner.Run(workbookName, FactIdentities.FactUdfNameEnum.FactMgmtCeoCfoDepartDiscDate, funcParam);
                // An ExcelErrorNA reply is handed back without the cell reference, while any other
                // reply is handed back together with xlRef.
                if (response is ExcelError && (ExcelError)response == ExcelError.ExcelErrorNA) ret = FactUdf.ReturnHelper(response);
                else ret = FactUdf.ReturnHelper(response, xlRef);
            }
            return ret;
        }
    }

    public class FactMgmtCeoCfoDepartDiscDate : FactRequest
    {
        /// <summary>
        /// Newtonsoft throws during serialization or deserialization when a Required.Always member
        /// such as factId or requestId is missing or null.
        /// </summary>
        [JsonProperty("factId", Required = Required.Always)]
        public readonly long FactId;
        [JsonProperty("requestId", Required = Required.Always)]
        public string RequestId { get; private set; }
        [JsonProperty("ticker")]
        public string Ticker { get; set; }
        /// <summary>
        /// On the wire this is "positions"; the DefaultValue attribute has effect only under a
        /// DefaultValueHandling setting that uses it.
        /// </summary>
        [JsonProperty("positions"), DefaultValue("")]
        public string CeoOrCfo { get; set; }
        [JsonProperty("days"), DefaultValue("")]
        public string Days { get; set; }
        public FactMgmtCeoCfoDepartDiscDate(string requestId, string ticker, string ceoOrCfo, string days)
        {
            // GetType().Name is the lookup key, so renaming the class alters which id GetFactId is
            // asked for.
            this.FactId = FactIdentities.GetFactId(GetType().Name);
            this.RequestId = requestId;
            this.Ticker = ticker;
            this.CeoOrCfo = ceoOrCfo;
            this.Days = days;
        }
    }
}
