/*
 * Defines the worksheet function IS_Sector and FactSector, the JSON request holding its single
 * ticker input plus request and fact ids. Sector resolves its caller and returns early on any
 * non-null result of FactUdf.HandleFunctionWizardAndNoAuthentication. It then derives a workbook
 * name, runs the fact through FactUdf.BatchRunner and shapes the result with ReturnHelper.
 */
using Microsoft.CSharp.RuntimeBinder;
using Common.Logging;
using ExcelDna.Integration;
using ExcelDna.Documentation;
using Newtonsoft.Json;
using System.ComponentModel;

namespace RalvoNor.Addin.Excel.Facts.UDFDefinitions.General
{
	public static class SectorClass
	{
		[ExcelFunctionDoc(
			Name="IS_Sector", 
			Category="Verity General", 
			Description="The sector for the company. We manually add sectors / industries to companies and generally follow the GICS structure.",
			Summary="Full Summary Description",
			Returns="Text",
			Remarks="Usage Comments",
			HelpTopic="https://help.example/download.php?id=1195",
			IsVolatile=false,
			IsMacroType=true
		)]
		public static object Sector([ExcelArgument(Description = "Enter the Ticker of the Stock Symbol - if entering directly in the formula enter with quotes, i.e. \"MFST\"")]
			string ticker
		)
		{
			// The as-cast leaves _caller null when the call does not come from a cell reference;
			// that value is later passed to ReturnHelper and to xlSheetNm.
			var _caller = XlCall.Excel(XlCall.xlfCaller) as ExcelReference;
			dynamic wizardResult = FactUdf.HandleFunctionWizardAndNoAuthentication(_caller);
			if (wizardResult!=null)
				return wizardResult;

			// xlSheetNm returns the calling sheet's name in the form "[Book]Sheet"; the first
			// capture group of WorkbookNameRegex becomes the workbook name BatchRunner receives.
			var workbook = (string)XlCall.Excel(XlCall.xlSheetNm, _caller);
			var workbookName = AddIn.GetRalvoNorApplication().WorkbookNameRegex.Match(workbook).Groups[1].Value;

			var result = FactUdf.BatchRunner.Run(workbookName, FactIdentities.FactUdfNameEnum.FactSector,ticker);
			if (result is ExcelError && ((ExcelError)result)==ExcelError.ExcelErrorNA)
				return FactUdf.ReturnHelper(result, null);
			return FactUdf.ReturnHelper(result, _caller);
		}
	}
	public class FactSector : FactRequest {
		[JsonProperty("factId",Required=Required.Always)]
		public readonly long FactId;
		[JsonProperty("requestId",Required=Required.Always)]
		public string RequestId {get;private set;}

		[JsonProperty("ticker")]
		public string Ticker{get;set;}
		public FactSector(string requestId, string ticker){
			FactId = FactIdentities.GetFactId(GetType().Name);
			RequestId = requestId;
			Ticker = ticker;
		}
	}
}
