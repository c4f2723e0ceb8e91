/*
 * Exposes the IS_AvgQuarterPrice worksheet function and the request type it feeds. The function
 * reads the calling cell and returns FactUdf's early value if it gives one. Otherwise it runs a
 * batch keyed on the first capture group of the caller's sheet name, passing the ticker and
 * quarter strings. FactAvgQuarterPrice carries those two strings with a request id and a fact id
 * looked up from its own class name.
 */
using System;
using RalvoNor.Addin.Excel;
using ExcelDna.Integration;
using Newtonsoft.Json;
using ExcelDna.Documentation;
using System.ComponentModel;

namespace RalvoNor.Addin.Excel.Facts.UDFDefinitions.General
{
	public static class AvgQuarterPriceClass
	{
		[ExcelFunctionDoc(Name = "IS_AvgQuarterPrice", Category = "Verity General", Description = "The simple average of of the daily stock price closes for the quarter.", Summary = "Full Summary Description", Returns = "Double", Remarks = "Usage Comments", HelpTopic = "https://help.example/download.php?id=1195", IsVolatile = false, IsMacroType = true)]
		public static object AvgQuarterPrice([ExcelArgument(Description = "Enter the Ticker of the Stock Symbol - if entering directly in the formula enter with quotes, i.e. \"MFST\"")] string ticker,
			[ExcelArgument(Description = "Enter Quarter of the desired period - must be input as \"QX'YY\"")] [QuarterFactParameter] string quarter)
		{
			// The `as` cast yields null when the caller is not a cell reference, and that same
			// value is used for the early-exit check and the sheet-name lookup.
			var caller = XlCall.Excel(XlCall.xlfCaller) as ExcelReference;
			var wizardReturn = FactUdf.HandleFunctionWizardAndNoAuthentication(caller);
			if (wizardReturn != null)
			{
				return wizardReturn;
			}

			var wsName = (string)XlCall.Excel(XlCall.xlSheetNm, caller);

			var workbookNameMatch = AddIn.GetRalvoNorApplication().WorkbookNameRegex.Match(wsName);

			var parameterValues = new object[2];
			parameterValues[0] = ticker;
			parameterValues[1] = quarter;

			var result = FactUdf.BatchRunner.Run(workbookNameMatch.Groups[1].Value, FactIdentities.FactUdfNameEnum.FactAvgQuarterPrice, parameterValues);
			// Only #N/A goes to ReturnHelper without the caller; every other result, other errors
			// included, goes with the caller reference.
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

	public class FactAvgQuarterPrice : FactRequest
	{
		[JsonProperty("requestId", Required = Required.Always)]
		public string RequestId { get; private set; }

		[JsonProperty("factId", Required = Required.Always)]
		public readonly long FactId;

		[JsonProperty("ticker")]
		public string Ticker { get; set; }

		[JsonProperty("quarter")]
		public string Quarter { get; set; }

		public FactAvgQuarterPrice(string requestId, string ticker, string quarter)
		{
			// The id is looked up by the runtime type name, so renaming this class changes the key
			// passed to GetFactId.
			this.FactId = FactIdentities.GetFactId(this.GetType().Name);
			this.RequestId = requestId;
			this.Ticker = ticker;
			this.Quarter = quarter;
		}
	}
}
