/*
 * Exposes an Excel worksheet function that returns a ticker's short interest, optionally as of a
 * given date. The function finds its calling cell and workbook, then hands the ticker and date to
 * the shared batch runner under the FactShortInterest identity. It passes the runner's result back
 * through the common return helper. FactShortInterest is the request object for that fact, holding
 * the fact id, a request id, the ticker and a nullable date as JSON.
 */
using System;
using System.ComponentModel;
using ExcelDna.Integration;
using ExcelDna.Documentation;
using RalvoNor.Addin.Excel.Facts;
using Newtonsoft.Json;

namespace RalvoNor.Addin.Excel.Facts.UDFDefinitions.ShortInterest
{
	public static class ShortInterestClass
	{
		[ExcelFunctionDoc(Name = "IS_ShortInterest",
			Category = "Verity Short Interest", Description = "Short Interest. If Date is not specified it returns the most recent.", Summary = "Full Summary Description", Returns = "Shares", Remarks = "Usage Comments", HelpTopic = "https://docs.example/download.php?id=1195", IsVolatile = false, IsMacroType = true)]
		[ValidateParameters]
		[UpdateExcelDateParameters]
		public static object ShortInterest([ExcelArgument(Description = "Enter the Ticker of the Stock Symbol - if entering directly in the formula enter with quotes, i.e. \"MFST\"")]
		string ticker, [OptionalFactParameter]
		[ExcelArgument(Description = "Enter \"YYYY-MM-DD\" or reference a cell with a date - the formula will reference this date.")]
		[DateFactParameter]
		object date)
		{
			// xlfCaller yields an ExcelReference only when a cell calls the function; in any other
			// case the as-cast leaves caller null.
			var caller = XlCall.Excel(XlCall.xlfCaller) as ExcelReference;
			var handlerFunctionWizardAndNoAuthenticationResult = FactUdf.HandleFunctionWizardAndNoAuthentication(caller);
			// Any non-null result from the shared guard is returned unchanged, and the batch
			// runner is never reached.
			if (handlerFunctionWizardAndNoAuthenticationResult != null)
			{
				return handlerFunctionWizardAndNoAuthenticationResult;
			}
			// xlSheetNm is a C API call that needs macro-type registration, which IsMacroType =
			// true on the attribute provides.
			var sheetName = (string)XlCall.Excel(XlCall.xlSheetNm, caller); // "[Book1]Sheet1"
			var workbookName = AddIn.GetRalvoNorApplication().WorkbookNameRegex.Match(sheetName).Groups[1].Value;
			var parameters = new object[] {
                                                ticker, 
                                                date
			};

			var result = FactUdf.BatchRunner.Run(workbookName, FactIdentities.FactUdfNameEnum.FactShortInterest, parameters);
			if (result is ExcelError ee)
			{
				// Only #N/A is returned without the caller reference; every other result, other
				// errors included, goes back with the calling cell.
				if (ee == ExcelError.ExcelErrorNA)
				{
					return FactUdf.ReturnHelper(result, null);
				}
			}
			return FactUdf.ReturnHelper(result, caller);
		}
	}
    public class FactShortInterest : FactRequest
    {
		[JsonProperty("factId", Required = Required.Always)]
		public readonly long FactId;
		
		[JsonProperty("requestId", Required = Required.Always)]
		public string RequestId { get; private set; }
		
		[JsonProperty("ticker")]
		public string Ticker { get; set; }
		
		[JsonProperty("date")]
		[DefaultValue("")]
		public DateTime? Date { get; set; }
		
		public FactShortInterest(string requestId, string ticker, object date)
		{
			// The id is looked up by the runtime type name, here "FactShortInterest", so renaming
			// the class changes the lookup key.
			FactId = FactIdentities.GetFactId(GetType().Name);
			
			RequestId = requestId;
			
			Ticker = ticker;
			
			if (date == null || date.Equals(ExcelEmpty.Value) || date.Equals(ExcelMissing.Value))
			{
				Date = null;
			}
			else
			{
				Date = (DateTime)date;
			}
		}   
    }
}
