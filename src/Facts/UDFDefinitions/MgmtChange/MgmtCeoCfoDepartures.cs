/*
 * Defines an Excel worksheet function that forwards a ticker, position code, interim flag and
 * lookback days to a shared batch runner, and the JSON request type that carries the same values.
 * The function finds its calling cell and returns early when the wizard and authentication check
 * gives a value. It then takes the workbook name from the calling sheet's name and runs the batch
 * under the FactMgmtCeoCfoDepartures identity. The request class holds those four values plus a
 * request id and a fact id looked up from its own class name.
 */
using ExcelDna.Documentation;
using ExcelDna.Integration;
using RalvoNor.Addin.Excel.Facts;
using Newtonsoft.Json;
using System;

namespace RalvoNor.Addin.Excel.Facts.UDFDefinitions.MgmtChange
{
	public static class MgmtCeoCfoDeparturesClass
	{
        [ExcelFunctionDoc(Name = "IS_MgmtCeoCfoDepartures",
                       Category = "Kestrel Mgmt Change",
                       Description = "The number of departures of the selected type (CEO, CFO, Accountant) within the past X days.",
                       Summary = "Full Summary Description",
                       Returns = "Double",
                       Remarks = "Usage Comments",
                       HelpTopic = "https://docs.example/download.php?id=1195",
                       IsVolatile = false,
                       IsMacroType = true)]
    
        public static object MgmtCeoCfoDepartures(
            [ExcelArgument(Description =
              "Enter the Ticker of the Stock Symbol - if entering directly in the formula enter with quotes, i.e. \"MFST\""
            )]
            string ticker,

            [OptionalFactParameter]
            [ExcelArgument(Description = "Enter \"CEO\", \"CFO\", \"ACC\" for accountant")]
            string ceoOrCfo,

			[OptionalFactParameter]
			[ExcelArgument(Description = "Enter \"I\" to include Interim Hire Types, \"E\" to exclude Interim Hire Types")]
			string interim,
            
            [OptionalFactParameter][DayFactParameter]
            [ExcelArgument(Description = "Enter the number of Days to look back for activity")]
            string days
        )
        {
            // The cast uses as, so caller is null when xlfCaller returns something other than a
            // cell reference, and that null goes on to the check below.
            var caller = XlCall.Excel(XlCall.xlfCaller) as ExcelReference;
            var wizardResult = FactUdf.HandleFunctionWizardAndNoAuthentication(caller);
            if (wizardResult != null) return wizardResult;

            var workbookNameExcel = (string)XlCall.Excel(XlCall.xlSheetNm, caller);//Creates "WorkbookName.XLSX]SheetName"
            // Capture group 1 of the regex becomes the workbook name; when the pattern does not
            // match, Value is an empty string rather than null.
            var workbookName = AddIn.GetRalvoNorApplication().WorkbookNameRegex.Match(workbookNameExcel).Groups[1].Value;

            // The order of this array matches the request constructor's parameters after
            // requestId.
            var values = new object[] { ticker, ceoOrCfo, interim, days };
            var result = FactUdf.BatchRunner.Run(workbookName, FactIdentities.FactUdfNameEnum.FactMgmtCeoCfoDepartures, values);

            // Only #N/A goes to ReturnHelper with a null caller; every other result, including
            // other Excel errors, goes with the calling cell.
            if (result is ExcelError && (ExcelError)result == ExcelError.ExcelErrorNA) return FactUdf.ReturnHelper(result, null);
            return FactUdf.ReturnHelper(result, caller);
        }
    }


    public class FactMgmtCeoCfoDepartures : FactRequest
    {
        [JsonProperty("factId", Required = Required.Always)]
        public readonly long FactId;

        /// <summary>
        /// Required.Always makes Newtonsoft.Json throw when writing a null requestId, so the
        /// constructor must get a non-null id.
        /// </summary>
        [JsonProperty("requestId", Required = Required.Always)]
        public string RequestId { get; private set; }

        [JsonProperty("ticker")]
        public string Ticker { get; set; }

        /// <summary>
        /// The CeoOrCfo value is written under the JSON name "positions".
        /// </summary>
        [JsonProperty("positions"), System.ComponentModel.DefaultValue("")]
        public string CeoOrCfo { get; set; }

		[JsonProperty("interim"), System.ComponentModel.DefaultValue("")]
		public string Interim { get; set; }

		[JsonProperty("days"), System.ComponentModel.DefaultValue("")]
        public string Days { get; set; }

        public FactMgmtCeoCfoDepartures(string requestId, string ticker, string ceoOrCfo, string interim, string days)
        {
            // GetFactId is keyed by the runtime class name, so renaming this class changes the id
            // it returns.
            FactId = FactIdentities.GetFactId(this.GetType().Name);

            RequestId = requestId;

            Ticker = ticker;
            CeoOrCfo = ceoOrCfo;
			Interim = interim;
			Days = days;
		}
    }
}
