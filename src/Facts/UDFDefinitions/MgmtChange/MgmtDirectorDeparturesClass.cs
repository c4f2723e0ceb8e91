/*
 * Exposes a worksheet function that requests the director-departures fact for a ticker and an
 * optional lookback in days, running it through the batch runner for the calling workbook. It
 * follows the same sequence as the other management-change functions. It resolves the calling cell
 * and lets help text short-circuit the call. The workbook name comes from group 1 of the
 * application's regex applied to the sheet name, and the result goes back through ReturnHelper.
 * The request class serializes the ticker and days as strings next to a fact id and a request id.
 */
using ExcelDna.Documentation;
using ExcelDna.Integration;
using Newtonsoft.Json;
using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace RalvoNor.Addin.Excel.Facts.UDFDefinitions.MgmtChange
{
    public static class MgmtDirectorDeparturesClass
    {
		[ExcelFunctionDoc(Name = "IS_MgmtDirectorDepartures", Category = "Verity Mgmt Change", Description = "The number of Director departures with Disclosure Dates within the Days lookback.", Summary = "Full Summary Description", Returns = "Double", Remarks = "Usage Comments", HelpTopic = "https://help.example/download.php?id=1195", IsVolatile = false, IsMacroType = true)]
		public static object MgmtDirectorDepartures([ExcelArgument(Description = "Enter the Ticker of the Stock Symbol - if entering directly in the formula enter with quotes, i.e. \"MFST\"")] string ticker, [ExcelArgument(Description = "Enter the number of Days to look back for activity")][OptionalFactParameter][DayFactParameter] string days)
		{

			var caller = XlCall.Excel(XlCall.xlfCaller) as ExcelReference;



			// This function was called as a wizard function. If that's the case we return directly our helper text.
			var helpString = FactUdf.HandleFunctionWizardAndNoAuthentication(caller);
			if (helpString != null)
			{
				return helpString;
			}





			var sheetName = (string)XlCall.Excel(XlCall.xlSheetNm, caller);
			var workbookName = AddIn.GetRalvoNorApplication().WorkbookNameRegex.Match(sheetName).Groups[1].Value;

			// Days stays a string here, with no numeric parsing in this method. The array order,
			// ticker then days, matches the function's argument order.
			var parameterObjects = new object[] { ticker, days };
			var result = FactUdf.BatchRunner.Run(workbookName, FactIdentities.FactUdfNameEnum.FactMgmtDirectorDepartures, parameterObjects);
			// A #N/A result is handed to ReturnHelper with a null caller, while any other value
			// keeps the cell reference.
			if (result is ExcelError && ((ExcelError)result) == ExcelError.ExcelErrorNA)
			{
				return FactUdf.ReturnHelper(result, null);
			}
			return FactUdf.ReturnHelper(result, caller);
		}
    }
	public class FactMgmtDirectorDepartures : FactRequest
	{
		[JsonProperty("factId", Required = Required.Always)]
		public readonly long FactId;

		[JsonProperty("requestId", Required = Required.Always)]
		public string RequestId { get; private set; }

		[JsonProperty("ticker")]
		public string Ticker { get; set; }

		/// <summary>
		/// Days is serialized as text, not as a number, under the key "days".
		/// </summary>
		[JsonProperty("days"), DefaultValue("")]
		public string Days { get; set; }

		public FactMgmtDirectorDepartures(string requestId, string ticker, string days)
		{
			FactId = FactIdentities.GetFactId(this.GetType().Name);
			RequestId = requestId;
			Ticker = ticker;
			Days = days;
		}
	}
}
