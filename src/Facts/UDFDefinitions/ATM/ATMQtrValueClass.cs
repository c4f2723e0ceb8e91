/*
 * Excel function returning the dollar value sold by ATM in a quarter, built like the shares
 * function: it looks up the caller, returns early from a shared helper, takes the workbook name
 * from the sheet name, then makes a batch run under the ATM-value fact.
 */
using ExcelDna.Documentation;
using ExcelDna.Integration;
using PostSharp.Patterns.Diagnostics;

namespace RalvoNor.Addin.Excel.Facts.UDFDefinitions.ATM
{
	public static class ATMQtrValueClass
	{
		/// <summary>
		/// Kept out of the PostSharp logging aspect.
		/// </summary>
		[Log(AttributeExclude = true)]
		[ExcelFunctionDoc(
		Name = "IS_ATMQtrValue",
		Category = "Verity ATMs",
		Description = "The dollar value sold during the quarter referenced. Will return a 0 value if no ATM activity for the quarter.",
		Summary = "Full Summary Description",
		Returns = "Double",
		Remarks = "Usage Comments",
		HelpTopic = "https://docs.example/download.php?id=1195",
		IsVolatile = false,
		IsMacroType = true
		)]
		public static object ATMQtrValue(
		[ExcelArgument(
		Description = "Enter the Ticker of the Stock Symbol - if entering directly in the formula enter with quotes, i.e. \"MFST\"")]
	string ticker,
		[ExcelArgument(
		Description = "Enter Quarter of the desired period - must be input as \"QX'YY\"")]
		[OptionalFactParameter]
		[QuarterFactParameter]
		string quarter)

		{

			var callerReference = XlCall.Excel(XlCall.xlfCaller) as ExcelReference;
			var wizard = FactUdf.HandleFunctionWizardAndNoAuthentication(callerReference);
			// Any non-null helper result is returned as is, skipping the batch request.
			if (wizard != null)
				return wizard;

			var sheetName = (string)XlCall.Excel(XlCall.xlSheetNm, callerReference);
			// An unmatched sheet name leaves the workbook name empty.
			var workbookName = AddIn.GetRalvoNorApplication().WorkbookNameRegex.Match(sheetName).Groups[1].Value;
			var result = FactUdf.BatchRunner.Run(
					workbookName,
					FactIdentities.FactUdfNameEnum.FactAtmQtrValue,
					ticker,
					quarter
			);
			// #N/A results reach the return helper with a null reference instead of the calling
			// cell's.
			if (result is ExcelError && (ExcelError)result == ExcelError.ExcelErrorNA)
				return FactUdf.ReturnHelper(result, null);
			return FactUdf.ReturnHelper(result, callerReference);
		}
	}
}
