/*
 * Provides the Excel worksheet function IS_BuybackQtrOut and its JSON request object,
 * FactBuybackQtrOut. The function gets its calling cell, returns early whenever the shared guard
 * yields a value, and derives a workbook key from the caller's sheet name. It then submits ticker
 * and quarter to the batch runner under FactBuybackQtrOut and shapes the result through
 * ReturnHelper. The request class serializes the same ticker and quarter with a fact id and a
 * request id.
 */
using System;
using ExcelDna.Documentation;
using ExcelDna.Integration;
using Newtonsoft.Json;
using ExcelReference = ExcelDna.Integration.ExcelReference;
using ExcelError = ExcelDna.Integration.ExcelError;
using ExcelMissing = ExcelDna.Integration.ExcelMissing;

namespace RalvoNor.Addin.Excel.Facts.UDFDefinitions.Buyback
{
	public static class BuybackQtrOutClass
	{
		[ExcelFunctionDoc
		(
			Name = "IS_BuybackQtrOut",
			Category = "Verity General",
			Description =
				"The percentage of outstanding shares bought in the quarter referenced. Will return a 0 value if no buyback activity for the quarter.",
			Summary = "Full Summary Description",
			Returns = "Double", Remarks = "Usage Comments",
			HelpTopic = "https://www.ralvonor.example/download.php?id=1195",
			IsVolatile = false,
			IsMacroType = true
		)]
		public static object BuybackQtrOut(
			[ExcelArgument(Description =
				                "Enter the Ticker of the Stock Symbol - if entering directly in the formula enter with quotes, i.e. \"MFST\"")]
			string ticker,
			[ExcelArgument(Description = "Enter Quarter of the desired period - must be input as \"QX'YY\"")]
			[QuarterFactParameter]
			string quarter)
		{
			var caller = XlCall.Excel(XlCall.xlfCaller) as ExcelReference;

			// A non-null value from the guard replaces the whole lookup, so the sheet name is
			// never read on that path.
			var hwReturn = FactUdf.HandleFunctionWizardAndNoAuthentication(caller);
			if (hwReturn != null)
				return hwReturn;

			// The caller's sheet name includes its bracketed workbook. Group 1 of the
			// workbook-name pattern supplies the batch key.
			var sheetName = (string)XlCall.Excel(XlCall.xlSheetNm, caller);
			var workbookNameMatch = AddIn.GetRalvoNorApplication().WorkbookNameRegex.Match(sheetName);
			var workbookKey = workbookNameMatch.Groups[1].Value;

			var identifiers = new object[] {ticker, quarter};

			var exResult = FactUdf.BatchRunner.Run(workbookKey,
				FactIdentities.FactUdfNameEnum.FactBuybackQtrOut,
				identifiers);

			// Only the #N/A error drops the caller reference when passed to ReturnHelper. Any
			// other value keeps it.
			return exResult is ExcelError &&
			       (ExcelError) exResult == ExcelError.ExcelErrorNA
				? FactUdf.ReturnHelper(exResult, null)
				: FactUdf.ReturnHelper(exResult, caller);
		}
	}

	public class FactBuybackQtrOut : FactRequest
	{
		[JsonProperty("factId", Required = Required.Always)]
		public readonly long FactId;

		/// <summary>
		/// Required.Always makes Json.NET reject JSON without requestId, and reject serializing a
		/// null RequestId. Ticker and Quarter have no such rule and may be null.
		/// </summary>
		[JsonProperty("requestId", Required = Required.Always)]
		public string RequestId { get; private set; }

		[JsonProperty("ticker")]
		public string Ticker { get; set; }

		[JsonProperty("quarter")]
		public string Quarter { get; set; }

		public FactBuybackQtrOut(string requestId,
			string ticker, string quarter)
		{
			// The fact id comes from the runtime type name, which matches the FactUdfNameEnum
			// member named in the function above.
			FactId = FactIdentities.GetFactId(GetType().Name);
			RequestId = requestId;
			Ticker = ticker;
			Quarter = quarter;
		}
	}
}
