/*
 * Provides an Excel worksheet function for the departure-effective-date fact, along with the JSON
 * request class it corresponds to. Each call passes a ticker, a position filter and a look-back
 * day count to the shared batch runner, unless a helper answers first. The workbook name comes
 * from the calling sheet, and whatever the runner returns is routed through ReturnHelper.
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
    public static class MgmtCeoCfoDepartEffDateClass
    {
        [ExcelFunctionDoc(
            Name = "IS_MgmtCeoCfoDepartEffDate",
            Category = "Northwind Mgmt Change",
            Description = "The effective date of the most recent CEO/CFO/Accountant Departure at the company disclosed within the prior X days.",
            Summary = "Full Summary Description",
            Returns = "Double",
            Remarks = "Usage Comments",
            HelpTopic = "https://help.example/download.php?id=1195",
            IsVolatile = false,
            IsMacroType = true)]
        public static object MgmtCeoCfoDepartEffDate(
            [ExcelArgument(Description = "Enter the Ticker of the Stock Symbol - if entering directly in the formula enter with quotes, i.e. \"MFST\"")]string ticker,
            [OptionalFactParameter][ExcelArgument(Description = "Enter \"CEO\", \"CFO\", \"ACC\" for accountant")]string ceoOrCfo,
            [OptionalFactParameter][DayFactParameter][ExcelArgument(Description = "Enter the number of Days to look back for activity")]string days
            )
        {
            object ret;
            // The calling cell is obtained from xlfCaller; if the caller is not a reference, the
            // as-cast leaves null, which then reaches both helpers.
            var xlRef = XlCall.Excel(XlCall.xlfCaller) as ExcelReference;
            var res = FactUdf.HandleFunctionWizardAndNoAuthentication(xlRef);
            // A non-null return from the helper short-circuits the call, so no workbook lookup or
            // batch run happens.
            if (res != null) ret = res;
            else
            {
                string sheetName = (string)XlCall.Excel(XlCall.xlSheetNm, xlRef);
                // Capture group 1 of the workbook regex, applied to the sheet name Excel reports,
                // is the workbook key; a non-matching name yields an empty string instead of an
                // exception.
                var workbookName = AddIn.GetRalvoNorApplication().WorkbookNameRegex.Match(sheetName).Groups[1].Value;
                // The array keeps ticker, position, days in that order, matching the order of the
                // request constructor's arguments after requestId.
                object[] funcParam = new object[] { ticker, ceoOrCfo, days };
                // The runner receives this fact's enum member alongside the workbook key and the
                // raw string arguments.
                var response = FactUdf.BatchRunner.Run(workbookName, FactIdentities.FactUdfNameEnum.FactMgmtCeoCfoDepartEffDate, funcParam);
                // ExcelErrorNA is returned through ReturnHelper without xlRef; all other replies,
                // including different error values, are returned with the caller reference.
                if (response is ExcelError && (ExcelError)response == ExcelError.ExcelErrorNA) ret = FactUdf.ReturnHelper(response);
                else ret = FactUdf.ReturnHelper(response, xlRef);
            }
            return ret;
        }
    }

    public class FactMgmtCeoCfoDepartEffDate : FactRequest
    {
        /// <summary>
        /// With Required.Always on factId and requestId, Newtonsoft fails rather than write or read
        /// the object without both values.
        /// </summary>
        [JsonProperty("factId", Required = Required.Always)]
        public readonly long FactId;
        [JsonProperty("requestId", Required = Required.Always)]
        public string RequestId { get; private set; }
        [JsonProperty("ticker")]
        public string Ticker { get; set; }
        /// <summary>
        /// The JSON name is "positions"; the empty-string DefaultValue is used only when serializer
        /// settings ask for default-value handling.
        /// </summary>
        [JsonProperty("positions"), DefaultValue("")]
        public string CeoOrCfo { get; set; }
        [JsonProperty("days"), DefaultValue("")]
        public string Days { get; set; }
        public FactMgmtCeoCfoDepartEffDate(string requestId, string ticker, string ceoOrCfo, string days)
        {
            // Because the key is the runtime type name, a renamed or derived class passes a
            // different name to GetFactId.
            this.FactId = FactIdentities.GetFactId(GetType().Name);
            this.RequestId = requestId;
            this.Ticker = ticker;
            this.CeoOrCfo = ceoOrCfo;
            this.Days = days;
        }
    }
}
