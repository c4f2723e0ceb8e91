/*
 * Provides the Excel worksheet function IS_BuybackQtrAvgPrice and its JSON request object,
 * FactBuybackQtrAvgPrice. The function finds its calling cell and lets a shared guard end the call
 * early. Otherwise it takes a workbook key from the caller's sheet name and passes the ticker and
 * quarter to the shared batch runner under the FactBuybackQtrAvgPrice enum member. The request
 * class carries the same ticker and quarter next to a fact id and a request id.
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
	public static class BuybackQtrAvgPriceClass
	{
		[ExcelFunctionDoc
		(
			Name = "IS_BuybackQtrAvgPrice",
			Category = "Verity Buybacks",
			Description =
				"The average price the company paid for shares during the quarter referenced. Will return a 0 value if no buyback activity for the quarter.",
			Summary = "Full Summary Description",
			Returns = "Double", Remarks = "Usage Comments",
			HelpTopic = "https://www.ralvonor.example/download.php?id=1195",
			IsVolatile = false,
			IsMacroType = true
		)]
		public static object BuybackQtrAvgPrice(
			[ExcelArgument(Description =
				                "Enter the Ticker of the Stock Symbol - if entering directly in the formula enter with quotes, i.e. \"MFST\"")]
			string ticker,
			[ExcelArgument(Description = "Enter Quarter of the desired period - must be input as \"QX'YY\"")]
			[QuarterFactParameter]
			string quarter)
		{
			// The caller reference is used three times: by the guard, by the sheet-name lookup and
			// by the final return. The as-cast leaves it null when the caller is not a cell
			// reference.
			var caller = XlCall.Excel(XlCall.xlfCaller) as ExcelReference;

			// If this guard returns anything other than null, that value goes straight back to the
			// cell, and no key is computed and no batch run starts.
			var hwReturn = FactUdf.HandleFunctionWizardAndNoAuthentication(caller);
			if (hwReturn != null)
				return hwReturn;

			// Excel returns the sheet name with its workbook in brackets. Capture group 1 of the
			// add-in's workbook-name pattern becomes the key that is handed to the batch runner.
			var sheetName = (string)XlCall.Excel(XlCall.xlSheetNm, caller);
			var workbookNameMatch = AddIn.GetRalvoNorApplication().WorkbookNameRegex.Match(sheetName);
			var workbookKey = workbookNameMatch.Groups[1].Value;

			// The identifiers are ordered ticker then quarter, the same order as the request
			// constructor's parameters after requestId.
			var identifiers = new object[] {ticker, quarter};

			var exResult = FactUdf.BatchRunner.Run(workbookKey,
				FactIdentities.FactUdfNameEnum.FactBuybackQtrAvgPrice,
				identifiers);

			// An #N/A result goes to ReturnHelper without the caller. Every other result,
			// including other Excel errors, goes with the caller reference.
			return exResult is ExcelError &&
			       (ExcelError) exResult == ExcelError.ExcelErrorNA
				? FactUdf.ReturnHelper(exResult, null)
				: FactUdf.ReturnHelper(exResult, caller);
		}
	}

	public class FactBuybackQtrAvgPrice : FactRequest
	{
		[JsonProperty("factId", Required = Required.Always)]
		public readonly long FactId;

		[JsonProperty("requestId", Required = Required.Always)]
		public string RequestId { get; private set; }

		[JsonProperty("ticker")]
		public string Ticker { get; set; }

		[JsonProperty("quarter")]
		public string Quarter { get; set; }

		public FactBuybackQtrAvgPrice(string requestId,
			string ticker, string quarter)
		{
			// The fact id is looked up by the runtime type name, so renaming this class changes
			// the lookup key. That name currently matches the FactUdfNameEnum member the function
			// passes.
			FactId = FactIdentities.GetFactId(GetType().Name);
			RequestId = requestId;
			Ticker = ticker;
			Quarter = quarter;
		}
	}
}
