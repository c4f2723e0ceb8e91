/*
 * Exposes a worksheet function that asks the batch runner for an age value keyed by an insider or
 * fund identifier and an optional date, for the calling workbook. Besides the flow shared with the
 * other management-change functions, the method carries ValidateParameters and
 * UpdateExcelDateParameters attributes. Its date argument is typed object, so Excel's empty and
 * missing markers can arrive alongside dates. The request class turns that object into a nullable
 * DateTime, leaving it null when no date was given.
 */
using ExcelDna.Documentation;
using ExcelDna.Integration;
using Newtonsoft.Json;
using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace RalvoNor.Addin.Excel.Facts.UDFDefinitions.MgmtChange
{
    public static class MgmtRptCikAgeClass
    {
		[ExcelFunctionDoc(Name = "IS_MgmtRptCikAge", Category = "Verity Mgmt Change", Description = "The Age of the Insider based on the Date.  If no date is entered, then uses today as the date to calculate the age.", Summary = "Full Summary Description", Returns = "Double", Remarks = "Usage Comments", HelpTopic = "https://help.example/download.php?id=1195", IsVolatile = false, IsMacroType = true)]
		[ValidateParameters]
		[UpdateExcelDateParameters]
		public static object MgmtRptCikAge([ExcelArgument(Description = "Enter the ID of the Insider or Fund - see Help Docs for more on where to find this value on Verity")] string rptCik, [ExcelArgument(Description = "Enter \"YYYY-MM-DD\" or reference a cell with a date - the formula will reference this date.")][OptionalFactParameter][DateFactParameter] object date)
		{

			var caller = XlCall.Excel(XlCall.xlfCaller) as ExcelReference;



			// This function was called as a wizard function. If that's the case we return directly our helper text.
			var helpString = FactUdf.HandleFunctionWizardAndNoAuthentication(caller);
			if (helpString != null)
			{
				return helpString;
			}





			var sheetName = (string)XlCall.Excel(XlCall.xlSheetNm, caller);
			var workbookName = AddIn.GetRalvoNorApplication().WorkbookNameRegex.Match(sheetName).Groups[1].Value;

			// The date is passed on as the raw object, not yet converted to DateTime.
			var parameterObjects = new object[] { rptCik, date };
			var result = FactUdf.BatchRunner.Run(workbookName, FactIdentities.FactUdfNameEnum.FactMgmtRptCikAge, parameterObjects);
			if (result is ExcelError && ((ExcelError)result) == ExcelError.ExcelErrorNA)
			{
				return FactUdf.ReturnHelper(result, null);
			}
			return FactUdf.ReturnHelper(result, caller);
		}
    }
	public class FactMgmtRptCikAge : FactRequest
	{
		[JsonProperty("factId", Required = Required.Always)]
		public readonly long FactId;

		[JsonProperty("requestId", Required = Required.Always)]
		public string RequestId { get; private set; }

		[JsonProperty("rptcik"), DefaultValue("")]
		public string Rptcik { get; set; }

		/// <summary>
		/// Null stands for "no date supplied", which matches the DefaultValue(null) declaration.
		/// </summary>
		[JsonProperty("date"), DefaultValue(null)]
		public DateTime? Date { get; set; }

		public FactMgmtRptCikAge(string requestId, string rptCik, object date)
		{
			FactId = FactIdentities.GetFactId(this.GetType().Name);
			RequestId = requestId;
			Rptcik = rptCik;
			// ExcelEmpty (a blank cell) and ExcelMissing (an omitted argument) are handled like
			// null and leave Date null. Any other value must be a boxed DateTime, because the
			// unboxing cast throws InvalidCastException for anything else, such as a boxed double.
			if (date == null || date == ExcelEmpty.Value || date == ExcelMissing.Value)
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
