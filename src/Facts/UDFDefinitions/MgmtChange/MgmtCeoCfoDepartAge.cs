/*
 * Registers an Excel worksheet function that forwards a ticker, a position filter and a look-back
 * day count to the shared fact batch runner, and defines the JSON request class for the same fact.
 * A helper may answer the call first; otherwise the function derives a workbook name from the
 * calling sheet and runs the batch under this fact's enum value. It then passes the runner's reply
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
    public static class MgmtCeoCfoDepartAgeClass
    {
        [ExcelFunctionDoc(
            Name = "IS_MgmtCeoCfoDepartAge",
            Category = "Northwind Mgmt Change",
            Description = "The Age of the Recently Departed CEO / CFO.",
            Summary = "Full Summary Description",
            Returns = "Double",
            Remarks = "Usage Comments",
            HelpTopic = "https://help.example/download.php?id=1195",
            IsVolatile = false,
            IsMacroType = true)]
        public static object MgmtCeoCfoDepartAge(
            [ExcelArgument(Description = "Enter the Ticker of the Stock Symbol - if entering directly in the formula enter with quotes, i.e. \"MFST\"")]string ticker,
            [OptionalFactParameter][ExcelArgument(Description = "Enter \"CEO\", \"CFO\", \"ACC\" for accountant")]string ceoOrCfo,
            [OptionalFactParameter][DayFactParameter][ExcelArgument(Description = "Enter the number of Days to look back for activity")]string days
            )
        {
            object ret;
            // The as-cast yields null when Excel's caller is not a cell reference, and that null
            // is passed on unchanged to the helpers below.
            var xlRef = XlCall.Excel(XlCall.xlfCaller) as ExcelReference;
            var res = FactUdf.HandleFunctionWizardAndNoAuthentication(xlRef);
            // Any non-null result from the helper is returned directly and no batch request is
            // made; only null lets the fact run.
            if (res != null) ret = res;
            else
            {
                string sheetName = (string)XlCall.Excel(XlCall.xlSheetNm, xlRef);
                // The caller's sheet name is matched against the application's workbook regex, and
                // capture group 1 becomes the workbook key; a failed match gives an empty string
                // here rather than throwing.
                var workbookName = AddIn.GetRalvoNorApplication().WorkbookNameRegex.Match(sheetName).Groups[1].Value;
                object[] funcParam = new object[] { ticker, ceoOrCfo, days };
                var response = FactUdf.BatchRunner.Run(workbookName, FactIdentities.FactUdfNameEnum.FactMgmtCeoCfoDepartAge, funcParam);
                // Only ExcelErrorNA is returned without the caller reference; every other
                // response, other error codes included, goes to ReturnHelper with xlRef.
                if (response is ExcelError && (ExcelError)response == ExcelError.ExcelErrorNA) ret = FactUdf.ReturnHelper(response);
                else ret = FactUdf.ReturnHelper(response, xlRef);
            }
            return ret;
        }
    }

    public class FactMgmtCeoCfoDepartAge : FactRequest
    {
        /// <summary>
        /// Required.Always makes Newtonsoft reject the object, on write or read, if factId or
        /// requestId is absent or null.
        /// </summary>
        [JsonProperty("factId", Required = Required.Always)]
        public readonly long FactId;
        [JsonProperty("requestId", Required = Required.Always)]
        public string RequestId { get; private set; }
        [JsonProperty("ticker")]
        public string Ticker { get; set; }
        /// <summary>
        /// This value is written as "positions". The empty-string default matters only if the
        /// serializer's DefaultValueHandling is set to act on defaults.
        /// </summary>
        [JsonProperty("positions"), DefaultValue("")]
        public string CeoOrCfo { get; set; }
        [JsonProperty("days"), DefaultValue("")]
        public string Days { get; set; }
        public FactMgmtCeoCfoDepartAge(string requestId, string ticker, string ceoOrCfo, string days)
        {
            // The id is looked up by the runtime type name, so renaming this class changes the key
            // passed to GetFactId.
            this.FactId = FactIdentities.GetFactId(GetType().Name);
            this.RequestId = requestId;
            this.Ticker = ticker;
            this.CeoOrCfo = ceoOrCfo;
            this.Days = days;
        }
    }
}
