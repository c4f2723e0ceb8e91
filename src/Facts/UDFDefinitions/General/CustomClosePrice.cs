/*
 * Exposes IS_CustomClosePrice, whose optional date argument passes through the two aspects on the
 * method before the body runs. The body takes the same route as the other fact functions. It
 * returns FactUdf's early value if there is one, and otherwise runs the batch keyed by the
 * caller's sheet name with the ticker and date. FactCustomClosePrice maps an empty or missing date
 * to a null Date and keeps any other date as a DateTime.
 */
using System;
using RalvoNor.Addin.Excel;
using ExcelDna.Integration;
using Newtonsoft.Json;
using ExcelDna.Documentation;
using System.ComponentModel;
using PostSharp.Aspects;

namespace RalvoNor.Addin.Excel.Facts.UDFDefinitions.General
{
	/// <summary>
	/// Exposes IS_CustomClosePrice; the date stays an object so both text and cell dates reach the
	/// date aspect, which turns either into a DateTime.
	/// </summary>
	public static class CustomClosePriceClass
	{
		[ExcelFunctionDoc(Name = "IS_CustomClosePrice", Category = "Verity General", Description = "The stock price close on any respective date. Our quote history goes back to January 1, 2004 for most companies (where applicable).", Summary = "Full Summary Description", Returns = "Double", Remarks = "Usage Comments", HelpTopic = "https://help.example/download.php?id=1195", IsVolatile = false, IsMacroType = true)]
		[ValidateParameters]
		[UpdateExcelDateParameters]
		public static object CustomClosePrice([ExcelArgument(Description = "Enter the Ticker of the Stock Symbol - if entering directly in the formula enter with quotes, i.e. \"MFST\"")] string ticker,
			[ExcelArgument(Description = "Enter \"YYYY-MM-DD\" or reference a cell with a date - the formula will reference this date.")] [OptionalFactParameter] [DateFactParameter] object date)
		{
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
			// An omitted date can still arrive here as null, ExcelEmpty or ExcelMissing, and the
			// request constructor treats all three as no date.
			parameterValues[1] = date;

			var result = FactUdf.BatchRunner.Run(workbookNameMatch.Groups[1].Value, FactIdentities.FactUdfNameEnum.FactCustomClosePrice, parameterValues);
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

	public class FactCustomClosePrice : FactRequest
	{
		[JsonProperty("requestId", Required = Required.Always)]
		public string RequestId { get; private set; }

		[JsonProperty("factId", Required = Required.Always)]
		public readonly long FactId;

		[JsonProperty("ticker")]
		public string Ticker { get; set; }

		/// <summary>
		/// Date is nullable so a request can carry no date; DefaultValue(null) matters only under
		/// serializer settings that compare against defaults.
		/// </summary>
		[JsonProperty("date")]
		[DefaultValue(null)]
		public DateTime? Date { get; set; }

		public FactCustomClosePrice(string requestId, string ticker, object date)
		{
			this.FactId = FactIdentities.GetFactId(this.GetType().Name);
			this.RequestId = requestId;
			this.Ticker = ticker;
			if (date == null || date is ExcelEmpty || date is ExcelMissing)
			{
				this.Date = null;
			}
			else
			{
				// Any value other than the three no-date markers must already be a boxed DateTime,
				// because this unboxing cast throws InvalidCastException for a string or a double
				// date serial.
				this.Date = (DateTime)date;
			}
		}
	}
}
