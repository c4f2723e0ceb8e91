/*
 * Provides the Excel worksheet function IS_BuybackQtrOverallAvgPrice and its JSON request object,
 * FactBuybackQtrOverallAvgPrice. The function finds its calling cell and passes it to a shared
 * guard that can end the call early. It builds a workbook key from the sheet name and hands the
 * ticker and quarter to the batch runner under FactBuybackQtrOverallAvgPrice. The request class
 * holds the same two identifiers alongside a fact id and a request id, all as JSON properties.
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
	public static class BuybackQtrOverallAvgPriceClass
	{
		[ExcelFunctionDoc
		(
			Name = "IS_BuybackQtrOverallAvgPrice",
			Category = "Verity Buybacks",
			Description =
				"The overall average price the company paid for shares up until (and including) the quarter referenced.",
			Summary = "Full Summary Description",
			Returns = "Double", Remarks = "Usage Comments",
			HelpTopic = "https://www.ralvonor.example/download.php?id=1195",
			IsVolatile = false,
			IsMacroType = true
		)]
		public static object BuybackQtrOverallAvgPrice(
			[ExcelArgument(Description =
				                "Enter the Ticker of the Stock Symbol - if entering directly in the formula enter with quotes, i.e. \"MFST\"")]
			string ticker,
			[ExcelArgument(Description = "Enter Quarter of the desired period - must be input as \"QX'YY\"")]
			[QuarterFactParameter]
			string quarter)
		{
			// The caller reference is null when Excel's caller is not a cell reference, because of
			// the as-cast. The guard, the sheet lookup and ReturnHelper all receive it.
			var caller = XlCall.Excel(XlCall.xlfCaller) as ExcelReference;

			var hwReturn = FactUdf.HandleFunctionWizardAndNoAuthentication(caller);
			if (hwReturn != null)
				return hwReturn;

			var sheetName = (string)XlCall.Excel(XlCall.xlSheetNm, caller);
			// Capture group 1 of the workbook-name pattern, matched against the bracketed sheet
			// name, becomes the workbook key for the batch runner.
			var workbookNameMatch = AddIn.GetRalvoNorApplication().WorkbookNameRegex.Match(sheetName);
			var workbookKey = workbookNameMatch.Groups[1].Value;

			// The order is ticker, then quarter, mirroring the constructor parameters after
			// requestId.
			var identifiers = new object[] {ticker, quarter};

			var exResult = FactUdf.BatchRunner.Run(workbookKey,
				FactIdentities.FactUdfNameEnum.FactBuybackQtrOverallAvgPrice,
				identifiers);

			// #N/A is sent to ReturnHelper with a null caller. All other results, including other
			// errors, are sent with the caller.
			return exResult is ExcelError &&
			       (ExcelError) exResult == ExcelError.ExcelErrorNA
				? FactUdf.ReturnHelper(exResult, null)
				: FactUdf.ReturnHelper(exResult, caller);
		}
	}

	public class FactBuybackQtrOverallAvgPrice : FactRequest
	{
		[JsonProperty("factId", Required = Required.Always)]
		public readonly long FactId;

		/// <summary>
		/// Json.NET enforces Required.Always on both reading and writing: requestId must be present
		/// and RequestId must not be null.
		/// </summary>
		[JsonProperty("requestId", Required = Required.Always)]
		public string RequestId { get; private set; }

		[JsonProperty("ticker")]
		public string Ticker { get; set; }

		[JsonProperty("quarter")]
		public string Quarter { get; set; }

		public FactBuybackQtrOverallAvgPrice(string requestId,
			string ticker, string quarter)
		{
			// The fact id is keyed by the runtime type name, so the class name must stay in step
			// with the lookup.
			FactId = FactIdentities.GetFactId(GetType().Name);
			RequestId = requestId;
			Ticker = ticker;
			Quarter = quarter;
		}
	}
}
