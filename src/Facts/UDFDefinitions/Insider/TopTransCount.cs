/*
 * Exposes IS_TopTransCount and its request type. Like the other fact functions, it returns
 * FactUdf's early value when there is one. Otherwise it sends the ticker, screen id and day count,
 * all as strings, to the batch runner under FactTopTransCount, keyed by the caller's sheet name.
 * An #N/A result is handed back without the caller reference.
 */
using System;
using System.ComponentModel;
using ExcelDna.Documentation;
using ExcelDna.Integration;
using Newtonsoft.Json;

namespace RalvoNor.Addin.Excel.Facts.UDFDefinitions.Insider
{
	public static class TopTransCountClass
	{
		[ExcelFunctionDoc(Name = "IS_TopTransCount", Category = "Verity Mgmt Change", Description = "The count of times a Company appears in a Top Transactions Screen. Create a Top Transaction screen to isolate specific insider behaviors and use this Formula to identify companies in your models.", Summary = "Full Summary Description", Returns = "Double", Remarks = "Usage Comments", HelpTopic = "https://help.example/download.php?id=1195", IsVolatile = false, IsMacroType = true)]
		public static object TopTransCount([ExcelArgument(Description = "Enter the Ticker of the Stock Symbol - if entering directly in the formula enter with quotes, i.e. \"MFST\"")] string ticker,
			[ExcelArgument(Description = "Enter the ID of your Screen - see Help Docs for more on where to find this value on Verity")] string screenId,
			[ExcelArgument(Description = "Enter the number of Days to look back for activity")] [OptionalFactParameter] [DayFactParameter] string days)
		{
			var caller = XlCall.Excel(XlCall.xlfCaller) as ExcelReference;
			var wizardReturn = FactUdf.HandleFunctionWizardAndNoAuthentication(caller);
			if (wizardReturn != null)
			{
				return wizardReturn;
			}

			var wsName = (string)XlCall.Excel(XlCall.xlSheetNm, caller);

			var workbookNameMatch = AddIn.GetRalvoNorApplication().WorkbookNameRegex.Match(wsName);

			// The three slots follow the constructor's order after requestId: ticker, screen id,
			// then days.
			var parameterValues = new object[3];
			parameterValues[0] = ticker;
			parameterValues[1] = screenId;
			parameterValues[2] = days;

			var result = FactUdf.BatchRunner.Run(workbookNameMatch.Groups[1].Value, FactIdentities.FactUdfNameEnum.FactTopTransCount, parameterValues);
			if (result is ExcelError && (ExcelError)result == ExcelError.ExcelErrorNA)
			{
				return FactUdf.ReturnHelper(result, null);
			}
			else
			{
				return FactUdf.ReturnHelper(result, caller);
			}
		}
	}

	public class FactTopTransCount : FactRequest
	{
		[JsonProperty("requestId", Required = Required.Always)]
		public string RequestId { get; private set; }

		[JsonProperty("factId", Required = Required.Always)]
		public readonly long FactId;

		[JsonProperty("ticker")]
		public string Ticker { get; set; }

		[JsonProperty("screenId")]
		public string ScreenId { get; set; }

		[JsonProperty("days")]
		[DefaultValue("")]
		public string Days { get; set; }

		public FactTopTransCount(string requestId, string ticker, string screenId, string days)
		{
			// GetFactId receives the runtime type name "FactTopTransCount", the same spelling as
			// the FactUdfNameEnum member the function passes to the batch runner.
			this.FactId = FactIdentities.GetFactId(this.GetType().Name);
			this.RequestId = requestId;
			this.Ticker = ticker;
			this.ScreenId = screenId;
			this.Days = days;
		}
	}
}
