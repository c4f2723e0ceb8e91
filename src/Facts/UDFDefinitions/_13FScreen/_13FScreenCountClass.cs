/*
 * Excel function for the count of funds in a 13F screen: it resolves the calling cell, returns
 * early when a shared helper says so, derives a workbook name from the sheet name and runs ticker,
 * screen id and quarter through the batch runner under the screen-count fact. Unlike the ATM
 * functions, its quarter parameter has no optional-parameter attribute.
 */
using ExcelDna.Documentation;
using ExcelDna.Integration;
using PostSharp.Patterns.Diagnostics;

namespace RalvoNor.Addin.Excel.Facts.UDFDefinitions._13FScreen
{
	public static class _13FScreenCountClass
	{
		[Log(AttributeExclude = true)]
		[ExcelFunctionDoc(
		Name = "IS_13FScreenCount",
		Category = "Verity 13F Screen",
		Description = "The total count of Funds associated with a company in a specific 13F Screen.",
		Summary = "Full Summary Description",
		Returns = "Double",
		Remarks = "Usage Comments",
		HelpTopic = "https://docs.example/download.php?id=1195",
		IsVolatile = false,
		IsMacroType = true
		)]
		public static object _13FScreenCount(
		[ExcelArgument(
		Description = "Enter the Ticker of the Stock Symbol - if entering directly in the formula enter with quotes, i.e. \"MFST\"")]
		string ticker,
		[ExcelArgument(
		Description = "Enter the ID of your Screen - see Help Docs for more on where to find this value on Verity")]
		string screenId,
		[ExcelArgument(
		Description = "Enter Quarter of the desired period - must be input as \"QX'YY\"")]
		[QuarterFactParameter]
		string quarter)

		{

			var callerReference = XlCall.Excel(XlCall.xlfCaller) as ExcelReference;
			var wizard = FactUdf.HandleFunctionWizardAndNoAuthentication(callerReference);
			// A non-null value ends the call before any batch request.
			if (wizard != null)
				return wizard;

			var sheetName = (string)XlCall.Excel(XlCall.xlSheetNm, callerReference);
			var workbookName = AddIn.GetRalvoNorApplication().WorkbookNameRegex.Match(sheetName).Groups[1].Value;
			// Arguments follow the request constructor's order after the request id: ticker,
			// screen id, quarter.
			var result = FactUdf.BatchRunner.Run(
					workbookName,
					FactIdentities.FactUdfNameEnum.Fact_13FScreenCount,
					ticker,
					screenId,
					quarter
			);
			// Only #N/A drops the caller reference.
			if (result is ExcelError && (ExcelError)result == ExcelError.ExcelErrorNA)
				return FactUdf.ReturnHelper(result, null);
			return FactUdf.ReturnHelper(result, callerReference);
		}
	}
}
