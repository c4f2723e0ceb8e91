/*
 * Defines the worksheet function IS_52WeekLow and Fact_52WeekLow, the JSON request carrying its
 * ticker. It mirrors IS_52WeekHigh step for step and differs only in the enum value given to
 * FactUdf.BatchRunner and in the request class it names.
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
	public static class _52WeekLowClass
	{
		[ExcelFunctionDoc(
			Name="IS_52WeekLow", 
			Category="Verity General", 
			Description="The 52-week low price for the company using intra-day activity.",
			Summary="Full Summary Description",
			Returns="Double",
			Remarks="Usage Comments",
			HelpTopic="https://help.example/download.php?id=1195",
			IsVolatile=false,
			IsMacroType=true
		)]
		public static object _52WeekLow(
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

			var result = FactUdf.BatchRunner.Run(workbookName, FactIdentities.FactUdfNameEnum.Fact_52WeekLow,ticker);
			if (result is ExcelError && ((ExcelError)result)==ExcelError.ExcelErrorNA)
				return FactUdf.ReturnHelper(result, null);
			return FactUdf.ReturnHelper(result, _caller);
		}
	}
	/// <summary>
	/// Each public member is written to JSON under its JsonProperty name: factId, requestId and
	/// ticker. FactId is readonly, so only the constructor can set it.
	/// </summary>
	public class Fact_52WeekLow : FactRequest {
		[JsonProperty("factId",Required=Required.Always)]
		public readonly long FactId;
		[JsonProperty("requestId",Required=Required.Always)]
		public string RequestId {get;private set;}

		[JsonProperty("ticker")]
		public string Ticker{get;set;}
		public Fact_52WeekLow(string requestId, string ticker){
			// GetType().Name yields "Fact_52WeekLow" here, and that string is the key
			// FactIdentities.GetFactId resolves.
			FactId = FactIdentities.GetFactId(GetType().Name);
			RequestId = requestId;
			Ticker = ticker;
		}
	}
}
