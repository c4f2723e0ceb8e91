/*
 * Defines the worksheet function IS_ResearchBriefId and FactResearchBriefId, the JSON request that
 * carries its inputs. The function finds its calling cell and stops early on any non-null result
 * from FactUdf.HandleFunctionWizardAndNoAuthentication. Otherwise it derives a workbook name and
 * passes ticker, briefType and date to FactUdf.BatchRunner under the FactResearchBriefId enum
 * value.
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
	public static class ResearchBriefIdClass
	{
		[ExcelFunctionDoc(
			Name="IS_ResearchBriefId", 
			Category="Verity General", 
			Description="The Verity ID of the Research Brief.",
			Summary="Full Summary Description",
			Returns="Double",
			Remarks="Usage Comments",
			HelpTopic="https://help.example/download.php?id=1195",
			IsVolatile=false,
			IsMacroType=true
		)]
		[ValidateParameters]
		[UpdateExcelDateParameters]
		public static object ResearchBriefId(
			[ExcelArgument(Description = "Enter the Ticker of the Stock Symbol - if entering directly in the formula enter with quotes, i.e. \"MFST\"")]
			string ticker, 
			[ExcelArgument(Description = "Enter \"AS\" - Actionable Sell, \"IS\" - Info Sell, \"AB\" - Actionable Buy, \"IB\" - Info Buy. To enter multiple add as \"AS, IS\"")]
			string briefType, 
			[ExcelArgument(Description = "Enter \"YYYY-MM-DD\" or reference a cell with a date - the formula will reference this date.")][OptionalFactParameter][DateFactParameter]
			object date
		)
		{
			var _caller = XlCall.Excel(XlCall.xlfCaller) as ExcelReference;
			dynamic wizardResult = FactUdf.HandleFunctionWizardAndNoAuthentication(_caller);
			if (wizardResult!=null)
				return wizardResult;

			var workbook = (string)XlCall.Excel(XlCall.xlSheetNm, _caller);
			var workbookName = AddIn.GetRalvoNorApplication().WorkbookNameRegex.Match(workbook).Groups[1].Value;

			var result = FactUdf.BatchRunner.Run(workbookName, FactIdentities.FactUdfNameEnum.FactResearchBriefId,ticker, briefType, date);
			// An #N/A result goes to ReturnHelper without the caller reference; every other value,
			// other errors included, goes with it.
			if (result is ExcelError && ((ExcelError)result)==ExcelError.ExcelErrorNA)
				return FactUdf.ReturnHelper(result, null);
			return FactUdf.ReturnHelper(result, _caller);
		}
	}
	public class FactResearchBriefId : FactRequest {
		[JsonProperty("factId",Required=Required.Always)]
		public readonly long FactId;
		[JsonProperty("requestId",Required=Required.Always)]
		public string RequestId {get;private set;}

		[JsonProperty("ticker")]
		public string Ticker{get;set;}
		[JsonProperty("briefType")]
		public string BriefType{get;set;}
		[DefaultValue(null)]
		[JsonProperty("date")]
		public DateTime? Date{get;set;}
		public FactResearchBriefId(string requestId, string ticker, string briefType, object date){
			// The fact id is looked up by the runtime class name, so renaming the class changes
			// the key passed to FactIdentities.GetFactId.
			FactId = FactIdentities.GetFactId(GetType().Name);
			RequestId = requestId;
			Ticker = ticker;
		BriefType = briefType;
		// Blank or omitted date arguments become a null Date, matched by reference against the
		// ExcelEmpty and ExcelMissing singletons. Any other value must already be a boxed DateTime
		// or the cast throws.
		if((date == null)||(date==ExcelEmpty.Value)||(date==ExcelMissing.Value))
			{
				Date = null;
			}
			else
			{
				Date = (DateTime)date;
			}}
	}
}
