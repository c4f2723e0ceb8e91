/*
 * Exposes a worksheet function returning the value of a holding for a ticker, fund id, quarter and
 * holding class, and defines the JSON request object carrying those values. The call path matches
 * the share-change function. Caller lookup and the helper's early return come first, then the
 * workbook id taken from the sheet name, then a batch-runner call keyed by FactSuperFundValue,
 * whose result goes through ReturnHelper.
 */
#pragma warning disable CS1591

using System;
using ExcelDna.Integration;
using ExcelDna.Documentation;
using Newtonsoft.Json;
using System.ComponentModel;

namespace RalvoNor.Addin.Excel.Facts.UDFDefinitions.SuperFund
{
	public static class SuperFundValueClass
	{
		/// <summary>
		/// IsMacroType marks the function as macro-type, which Excel requires before the C API
		/// sheet-name call below can be used from a worksheet function.
		/// </summary>
		[ExcelFunctionDoc(
			Name = @"IS_SuperFundValue",
			Category = "Verity SuperFund",
			Description = @"The total value of a company owned by a SuperFund for a respective quarter. Caculated by taking the shares owned * the close price on the quarter-end date.",
			Summary = @"Full Summary Description",
			Returns = "Double",
			Remarks = @"Usage Comments",
			HelpTopic = "https://docs.example/download.php?id=1195",
			IsVolatile = false,
			IsMacroType = true)]
		public static object SuperFundValue(
			[ExcelArgument(Description = "Enter the Ticker of the Stock Symbol - if entering directly in the formula enter with quotes, i.e. \"MFST\"")]
			string ticker,
			[ExcelArgument(Description = "Enter the ID of your SuperFund - see Help Docs for more on where to find this value")]
				string sfid,
			[ExcelArgument(Description = @"Enter Quarter of the desired period - must be input as ""QX'YY""")] [QuarterFactParameter]
				string quarter,
			[ExcelArgument(Description = @"The type of holding: enter ""e"" for Equity(default); ""p"" for Put; ""c"" for Call.")] [OptionalFactParameter(Default = "E")]
				string classtype)
		{
			// The as cast yields null when the caller is not a cell reference, and that null is
			// what the helper and later calls receive.
			ExcelReference callerReference = XlCall.Excel(XlCall.xlfCaller) as ExcelReference;
			dynamic functionWizardAndNoAuthResult = FactUdf.HandleFunctionWizardAndNoAuthentication(callerReference);

			if (functionWizardAndNoAuthResult != null)
				return functionWizardAndNoAuthResult;

			string sheetName = (string)XlCall.Excel(XlCall.xlSheetNm, callerReference);
			var match = Excel.AddIn.GetRalvoNorApplication().WorkbookNameRegex.Match(sheetName);
			var workbookId = match.Groups[1].Value;

			// Order matters: ticker, sfid, quarter, classtype, matching the constructor after
			// requestId.
			var factParams = new object[] { ticker,
				sfid,
				quarter,
				classtype
            };

			// The enum member names this class, tying the runner call to the request type defined
			// below.
			var result = FactUdf.BatchRunner.Run(workbookId, FactIdentities.FactUdfNameEnum.FactSuperFundValue, factParams);
			if (result is ExcelError && (ExcelError)result == ExcelError.ExcelErrorNA)
				return FactUdf.ReturnHelper(result, null);
			return FactUdf.ReturnHelper(result, callerReference);
		}
	}

	public class FactSuperFundValue: FactRequest
	{
		/// <summary>
		/// FactId is readonly, so the constructor is the only place it can be set.
		/// </summary>
		[JsonProperty("factId", Required=Required.Always)]
		public readonly long FactId;

		/// <summary>
		/// The private setter leaves the constructor as the only code here that assigns RequestId.
		/// </summary>
		[JsonProperty("requestId", Required=Required.Always)]
		public string RequestId { get; private set; }

		[JsonProperty("ticker")]
		public string Ticker { get; set; }

		[JsonProperty("sfid")]
		public string Sfid { get; set; }

		[JsonProperty("quarter")]
		public string Quarter { get; set; }

		[DefaultValue("")]
		[JsonProperty("classtype")]
		public string Classtype { get; set; }

		public FactSuperFundValue(string requestId,
			string ticker,
		string sfid,
		string quarter,
		string classtype)
		{
			// Renaming this class changes the name passed to GetFactId and therefore the id it
			// gets.
			FactId = FactIdentities.GetFactId(GetType().Name);
			RequestId = requestId;
			Ticker = ticker;
			Sfid = sfid;
			Quarter = quarter;
			Classtype = classtype;
		}
	}
}
