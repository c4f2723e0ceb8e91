/*
 * Defines an Excel worksheet function that sends a ticker, position code and lookback days to the
 * shared batch runner under the FactMgmtCeoCfoHireAge identity, along with the JSON request type
 * for those values. The function gets its calling cell, and a non-null result from the wizard and
 * authentication check ends the call early. It then pulls the workbook name from the sheet name
 * and runs the batch with the three arguments. The request class adds a request id and a fact id
 * found by its class name.
 */
using ExcelDna.Documentation;
using ExcelDna.Integration;
using RalvoNor.Addin.Excel.Facts;
using Newtonsoft.Json;
using System;

namespace RalvoNor.Addin.Excel.Facts.UDFDefinitions.MgmtChange
{
	public static class MgmtCeoCfoHireAgeClass
	{
        [ExcelFunctionDoc(Name = "IS_MgmtCeoCfoHireAge",
                       Category = "Kestrel Mgmt Change",
                       Description = "The Age of the Most Recent CEO / CFO Hire.",
                       Summary = "Full Summary Description",
                       Returns = "Double",
                       Remarks = "Usage Comments",
                       HelpTopic = "https://docs.example/download.php?id=1195",
                       IsVolatile = false,
                       IsMacroType = true)]
    
        public static object MgmtCeoCfoHireAge(
            [ExcelArgument(Description =
              "Enter the Ticker of the Stock Symbol - if entering directly in the formula enter with quotes, i.e. \"MFST\""
            )]
            string ticker,

            [OptionalFactParameter]
            [ExcelArgument(Description = "Enter \"CEO\", \"CFO\", \"ACC\" for accountant")]
            string ceoOrCfo,
            
            [OptionalFactParameter][DayFactParameter]
            [ExcelArgument(Description = "Enter the number of Days to look back for activity")]
            string days
        )
        {
            // caller is null when the calling context is not a cell reference, because of the as
            // cast.
            var caller = XlCall.Excel(XlCall.xlfCaller) as ExcelReference;
            var wizardResult = FactUdf.HandleFunctionWizardAndNoAuthentication(caller);
            if (wizardResult != null) return wizardResult;

            var workbookNameExcel = (string)XlCall.Excel(XlCall.xlSheetNm, caller);//Creates "WorkbookName.XLSX]SheetName"
            // A failed regex match leaves workbookName as an empty string, and that value still
            // goes to BatchRunner.Run.
            var workbookName = AddIn.GetRalvoNorApplication().WorkbookNameRegex.Match(workbookNameExcel).Groups[1].Value;

            // The three values follow the order of ticker, ceoOrCfo and days in the request
            // constructor.
            var values = new object[] { ticker, ceoOrCfo, days };
            var result = FactUdf.BatchRunner.Run(workbookName, FactIdentities.FactUdfNameEnum.FactMgmtCeoCfoHireAge, values);

            // #N/A is returned through ReturnHelper without the calling cell; any other value or
            // error keeps the caller.
            if (result is ExcelError && (ExcelError)result == ExcelError.ExcelErrorNA) return FactUdf.ReturnHelper(result, null);
            return FactUdf.ReturnHelper(result, caller);
        }
    }


    public class FactMgmtCeoCfoHireAge : FactRequest
    {
        [JsonProperty("factId", Required = Required.Always)]
        public readonly long FactId;

        [JsonProperty("requestId", Required = Required.Always)]
        public string RequestId { get; private set; }

        [JsonProperty("ticker")]
        public string Ticker { get; set; }

        /// <summary>
        /// The property name differs from its JSON key "positions"; the empty-string DefaultValue
        /// only takes effect under a DefaultValueHandling setting other than Include.
        /// </summary>
        [JsonProperty("positions"), System.ComponentModel.DefaultValue("")]
        public string CeoOrCfo { get; set; }

        [JsonProperty("days"), System.ComponentModel.DefaultValue("")]
        public string Days { get; set; }

        public FactMgmtCeoCfoHireAge(string requestId, string ticker, string ceoOrCfo, string days)
        {
            // The fact id comes from the class name at run time, so this class name and the lookup
            // key must stay the same.
            FactId = FactIdentities.GetFactId(this.GetType().Name);

            RequestId = requestId;

            Ticker = ticker;
            CeoOrCfo = ceoOrCfo;
            Days = days;
        }
    }
}
