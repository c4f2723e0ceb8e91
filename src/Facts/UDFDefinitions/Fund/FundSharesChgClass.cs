/*
 * Exposes an Excel worksheet function for the change in a fund's share count for one ticker,
 * reporter id, quarter and holding type. Like the other fund functions, it resolves the caller and
 * returns early through FactUdf when the wizard is open or no user is authenticated. It then works
 * out the workbook from the sheet name and runs the request through the batch runner under
 * FactFundSharesChg.
 */
using System;
using ExcelDna.Documentation;
using ExcelDna.Integration;

namespace RalvoNor.Addin.Excel.Facts.UDFDefinitions.Fund
{
	public static class FundSharesChgClass
	{
		[ExcelFunctionDoc(Name = "IS_FundSharesChg", Category = "Verity Fund", Description = "The change in shares (actual shares not percentage) of the company owned by the Fund for a given type of holding equity, put or call holding. New holdings denoted by \"New\".", Summary = "Full Summary Description", Returns = "Double", Remarks = "Usage Comments", HelpTopic = "https://help.example/download.php?id=1195", IsVolatile = false, IsMacroType = true)]
		public static object FundSharesChg( [ExcelArgument(Description = "Enter the Ticker of the Stock Symbol - if entering directly in the formula enter with quotes, i.e. \"MFST\"")]
			string ticker, [ExcelArgument(Description = "Enter the ID of the Insider or Fund - see Help Docs for more on where to find this value on Verity")]
			string rptcik, [ExcelArgument(Description = "Enter Quarter of the desired period - must be input as \"QX'YY\"")] [QuarterFactParameter]
			string quarter, [ExcelArgument(Description = "The type of holding: enter \"e\" for Equity(default); \"p\" for Put; \"c\" for Call.")] [OptionalFactParameter(Default = "E")]
			string classtype)
		{
			ExcelReference callerReference = XlCall.Excel(XlCall.xlfCaller) as ExcelReference;
			dynamic wizardAndNoAuth = FactUdf.HandleFunctionWizardAndNoAuthentication(callerReference);
			if (wizardAndNoAuth != null) {
				return wizardAndNoAuth;
			}
			string sheetName = (string)XlCall.Excel(XlCall.xlSheetNm, callerReference);
			string workbookName = AddIn.GetRalvoNorApplication().WorkbookNameRegex.Match(sheetName).Groups[1].Value;
			// Arguments are packed in parameter order, the same order the FactFundSharesChg
			// constructor takes them after its request id.
			object[] args = { ticker, rptcik, quarter, classtype };
			object result = FactUdf.BatchRunner.Run(workbookName, FactIdentities.FactUdfNameEnum.FactFundSharesChg, args);
			// Only a #N/A result skips passing the caller reference to ReturnHelper.
			if (result is ExcelError && (ExcelError)result == ExcelError.ExcelErrorNA) {
				return FactUdf.ReturnHelper(result);
			}
			return FactUdf.ReturnHelper(result, callerReference);
		}
	}
}
