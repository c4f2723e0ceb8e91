/*
 * Defines the worksheet function IS_52WeekHigh and Fact_52WeekHigh, the JSON request carrying its
 * ticker. The function resolves its caller, honours any early result from FactUdf, derives the
 * workbook name from the sheet name and submits the ticker to FactUdf.BatchRunner. #N/A results
 * are returned apart from all others.
 */
using System;
using Microsoft.CSharp.RuntimeBinder;
using Common.Logging;
using ExcelDna.Integration;
using ExcelDna.Documentation;
using Newtonsoft.Json;
using System.ComponentModel;

namespace RalvoNor.Addin.Excel.Facts.UDFDefinitions.General
{
	public static class _52WeekHighClass
	{
		[ExcelFunctionDoc(
			Name="IS_52WeekHigh", 
			Category="Verity General", 
			Description="The 52-week high price for the company using intra-day activity.",
			Summary="Full Summary Description",
			Returns="Double",
			Remarks="Usage Comments",
			HelpTopic="https://help.example/download.php?id=1195",
			IsVolatile=false,
			IsMacroType=true
		)]
		public static object _52WeekHigh(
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

			// The trailing arguments line up, in order, with the Fact_52WeekHigh constructor
			// parameters that follow requestId.
			var result = FactUdf.BatchRunner.Run(workbookName, FactIdentities.FactUdfNameEnum.Fact_52WeekHigh,ticker);
			// The type test runs before the cast, so non-error results such as a double price
			// never reach the ExcelError conversion.
			if (result is ExcelError && ((ExcelError)result)==ExcelError.ExcelErrorNA)
				return FactUdf.ReturnHelper(result, null);
			return FactUdf.ReturnHelper(result, _caller);
		}
	}
	public class Fact_52WeekHigh : FactRequest {
		[JsonProperty("factId",Required=Required.Always)]
		public readonly long FactId;
		[JsonProperty("requestId",Required=Required.Always)]
		public string RequestId {get;private set;}

		[JsonProperty("ticker")]
		public string Ticker{get;set;}
		public Fact_52WeekHigh(string requestId, string ticker){
			FactId = FactIdentities.GetFactId(GetType().Name);
			RequestId = requestId;
			Ticker = ticker;
		}
	}
}
