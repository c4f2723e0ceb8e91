/*
 * Exposes a worksheet function that reports the change in shares held for a ticker, fund id,
 * quarter and holding class. It also defines the JSON request object that carries those same four
 * values plus a fact id and a request id. The function finds its calling cell and lets a shared
 * helper answer first. It then derives a workbook id from the sheet name and passes the arguments
 * to the shared batch runner under the matching fact name.
 */
#pragma warning disable CS1591

using System;
using ExcelDna.Integration;
using ExcelDna.Documentation;
using Newtonsoft.Json;
using System.ComponentModel;

namespace RalvoNor.Addin.Excel.Facts.UDFDefinitions.SuperFund
{
	public static class SuperFundSharesChgClass
	{
		[ExcelFunctionDoc(
			Name = @"IS_SuperFundSharesChg",
			Category = "Verity SuperFund",
			Description = @"The change in shares of a company owned by a SuperFund for a respective quarter. New holdings denoted by ""New"".",
			Summary = @"Full Summary Description",
			Returns = "Double",
			Remarks = @"Usage Comments",
			HelpTopic = "https://docs.example/download.php?id=1195",
			IsVolatile = false,
			IsMacroType = true)]
		public static object SuperFundSharesChg(
			[ExcelArgument(Description = "Enter the Ticker of the Stock Symbol - if entering directly in the formula enter with quotes, i.e. \"MFST\"")]
			string ticker,
			[ExcelArgument(Description = "Enter the ID of your SuperFund - see Help Docs for more on where to find this value")]
				string sfid,
			[ExcelArgument(Description = @"Enter Quarter of the desired period - must be input as ""QX'YY""")] [QuarterFactParameter]
				string quarter,
			[ExcelArgument(Description = @"The type of holding: enter ""e"" for Equity(default); ""p"" for Put; ""c"" for Call.")] [OptionalFactParameter(Default = "E")]
				string classtype)
		{
			ExcelReference callerReference = XlCall.Excel(XlCall.xlfCaller) as ExcelReference;
			// A non-null result from the helper ends the call before any sheet lookup, so nothing
			// is queued for the batch runner.
			dynamic functionWizardAndNoAuthResult = FactUdf.HandleFunctionWizardAndNoAuthentication(callerReference);

			if (functionWizardAndNoAuthResult != null)
				return functionWizardAndNoAuthResult;

			string sheetName = (string)XlCall.Excel(XlCall.xlSheetNm, callerReference);
			// The workbook id is group 1 of the application's regex applied to the sheet name; if
			// the name does not match, Groups[1].Value is an empty string and that is passed on.
			var match = Excel.AddIn.GetRalvoNorApplication().WorkbookNameRegex.Match(sheetName);
			var workbookId = match.Groups[1].Value;

			// These follow the same order as the FactSuperFundSharesChg constructor parameters
			// after requestId; reordering one list without the other would shift values between
			// fields.
			var factParams = new object[] { ticker,
				sfid,
				quarter,
				classtype
            };

			var result = FactUdf.BatchRunner.Run(workbookId, FactIdentities.FactUdfNameEnum.FactSuperFundSharesChg, factParams);
			// Only #N/A goes to ReturnHelper without the caller reference; every other result,
			// including other Excel errors, goes with it.
			if (result is ExcelError && (ExcelError)result == ExcelError.ExcelErrorNA)
				return FactUdf.ReturnHelper(result, null);
			return FactUdf.ReturnHelper(result, callerReference);
		}
	}

	public class FactSuperFundSharesChg: FactRequest
	{
		/// <summary>
		/// With Required.Always, Json.NET rejects a missing or null factId or requestId.
		/// </summary>
		[JsonProperty("factId", Required=Required.Always)]
		public readonly long FactId;

		[JsonProperty("requestId", Required=Required.Always)]
		public string RequestId { get; private set; }

		[JsonProperty("ticker")]
		public string Ticker { get; set; }

		[JsonProperty("sfid")]
		public string Sfid { get; set; }

		[JsonProperty("quarter")]
		public string Quarter { get; set; }

		/// <summary>
		/// DefaultValue only affects Json.NET when the serializer's DefaultValueHandling makes use
		/// of defaults.
		/// </summary>
		[DefaultValue("")]
		[JsonProperty("classtype")]
		public string Classtype { get; set; }

		public FactSuperFundSharesChg(string requestId,
			string ticker,
		string sfid,
		string quarter,
		string classtype)
		{
			// The id is looked up by the runtime class name, so renaming this class changes which
			// id it gets.
			FactId = FactIdentities.GetFactId(GetType().Name);
			RequestId = requestId;
			Ticker = ticker;
			Sfid = sfid;
			Quarter = quarter;
			Classtype = classtype;
		}
	}
}
