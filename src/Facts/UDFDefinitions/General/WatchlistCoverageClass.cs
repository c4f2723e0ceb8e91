/*
 * Defines the worksheet function IS_WatchlistCoverage and FactWatchlistCoverage, the JSON request
 * carrying its ticker. Unlike IS_Sector, this function also carries [ValidateParameters].
 * Otherwise it takes the same path: caller lookup, early return, workbook-name derivation, a
 * BatchRunner run and ReturnHelper.
 */
using Microsoft.CSharp.RuntimeBinder;
using Common.Logging;
using ExcelDna.Integration;
using ExcelDna.Documentation;
using Newtonsoft.Json;
using System.ComponentModel;

namespace RalvoNor.Addin.Excel.Facts.UDFDefinitions.General
{
	public static class WatchlistCoverageClass
	{
		/// <summary>
		/// IsMacroType=true matters because the body queries xlSheetNm on the caller reference,
		/// which Excel permits only for macro-type functions.
		/// </summary>
		[ExcelFunctionDoc(
			Name="IS_WatchlistCoverage", 
			Category="Verity Insider", 
			Description="Returns \"WL\" if the company is on your Watchlist; \"Cov\" if the company is within your coverage universe.",
			Summary="Full Summary Description",
			Returns="Text",
			Remarks="Usage Comments",
			HelpTopic="https://help.example/download.php?id=1195",
			IsVolatile=false,
			IsMacroType=true
		)]
		[ValidateParameters]
		public static object WatchlistCoverage(
			[ExcelArgument(Description = "Enter the Ticker of the Stock Symbol - if entering directly in the formula enter with quotes, i.e. \"MFST\"")]
			string ticker
		)
		{
			var _caller = XlCall.Excel(XlCall.xlfCaller) as ExcelReference;
			dynamic wizardResult = FactUdf.HandleFunctionWizardAndNoAuthentication(_caller);
			if (wizardResult!=null)
				return wizardResult;

			var workbook = (string)XlCall.Excel(XlCall.xlSheetNm, _caller);
			var workbookName = AddIn.GetRalvoNorApplication().WorkbookNameRegex.Match(workbook).Groups[1].Value;

			var result = FactUdf.BatchRunner.Run(workbookName, FactIdentities.FactUdfNameEnum.FactWatchlistCoverage,ticker);
			if (result is ExcelError && ((ExcelError)result)==ExcelError.ExcelErrorNA)
				return FactUdf.ReturnHelper(result, null);
			return FactUdf.ReturnHelper(result, _caller);
		}
	}
	public class FactWatchlistCoverage : FactRequest {
		[JsonProperty("factId",Required=Required.Always)]
		public readonly long FactId;
		/// <summary>
		/// Required.Always makes Json.NET throw during serialisation if RequestId is null, so every
		/// request needs a request id.
		/// </summary>
		[JsonProperty("requestId",Required=Required.Always)]
		public string RequestId {get;private set;}

		[JsonProperty("ticker")]
		public string Ticker{get;set;}
		public FactWatchlistCoverage(string requestId, string ticker){
			FactId = FactIdentities.GetFactId(GetType().Name);
			RequestId = requestId;
			Ticker = ticker;
		}
	}
}
