/*
 * Exposes IS_CompanyName, which works like the other fact functions: the caller's sheet name
 * selects the batch, and the ticker is the only argument passed on. FactCompanyName is the request
 * that carries the ticker, a request id and a fact id found from its class name.
 */
using RalvoNor.Addin.Excel;
using ExcelDna.Integration;
using Newtonsoft.Json;
using ExcelDna.Documentation;
using System.ComponentModel;

namespace RalvoNor.Addin.Excel.Facts.UDFDefinitions.General
{
	public static class CompanyNameClass
	{
		[ExcelFunctionDoc(Name = "IS_CompanyName", Category = "Verity Insider", Description = "The name of the company.", Summary = "Full Summary Description", Returns = "Text", Remarks = "Usage Comments", HelpTopic = "https://help.example/download.php?id=1195", IsVolatile = false, IsMacroType = true)]
		public static object CompanyName([ExcelArgument(Description = "Enter the Ticker of the Stock Symbol - if entering directly in the formula enter with quotes, i.e. \"MFST\"")] string ticker)
		{
			var caller = XlCall.Excel(XlCall.xlfCaller) as ExcelReference;
			var wizardReturn = FactUdf.HandleFunctionWizardAndNoAuthentication(caller);
			if (wizardReturn != null)
			{
				return wizardReturn;
			}

			var wsName = (string)XlCall.Excel(XlCall.xlSheetNm, caller);

			var workbookNameMatch = AddIn.GetRalvoNorApplication().WorkbookNameRegex.Match(wsName);

			// The array has one slot because ticker is the function's only argument, matching the
			// FactCompanyName constructor after requestId.
			var parameterValues = new object[1];
			parameterValues[0] = ticker;

			var result = FactUdf.BatchRunner.Run(workbookNameMatch.Groups[1].Value, FactIdentities.FactUdfNameEnum.FactCompanyName, parameterValues);
			// Only #N/A drops the caller reference when the result goes to ReturnHelper.
			if (result is ExcelError && (ExcelError)result == ExcelError.ExcelErrorNA)
			{
				return FactUdf.ReturnHelper(result, null);
			}
			else
			{
				return FactUdf.ReturnHelper(result, caller);
			}
		}
	}

	public class FactCompanyName : FactRequest
	{
		/// <summary>
		/// Required.Always makes Newtonsoft.Json throw when this property is null on writing or
		/// absent on reading.
		/// </summary>
		[JsonProperty("requestId", Required = Required.Always)]
		public string RequestId { get; private set; }

		[JsonProperty("factId", Required = Required.Always)]
		public readonly long FactId;

		[JsonProperty("ticker")]
		public string Ticker { get; set; }

		public FactCompanyName(string requestId, string ticker)
		{
			this.FactId = FactIdentities.GetFactId(this.GetType().Name);
			this.RequestId = requestId;
			this.Ticker = ticker;
		}
	}
}
