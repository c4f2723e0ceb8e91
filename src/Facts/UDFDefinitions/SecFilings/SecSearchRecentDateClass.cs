/*
 * Defines the Excel function IS_SecSearchRecentDate, which returns the date of a search's most
 * recent result, optionally limited to one ticker. Its flow matches the result-count function,
 * with the same three arguments and attributes, but it runs FactSecSearchRecentDate instead. The
 * validation aspect may end the call first. After that, the workbook taken from the caller's sheet
 * name keys a BatchRunner request, and FactUdf.ReturnHelper returns its result.
 */
using ExcelDna.Documentation;
using ExcelDna.Integration;
using System;
using System.Text.RegularExpressions;
using PostSharp.Aspects;
using PostSharp.Aspects.Internals;
using PostSharp.ImplementationDetails.UdfBindings;
namespace RalvoNor.Addin.Excel.Facts.UDFDefinitions.SecFilings {
	public static class SecSearchRecentDateClass {
		[ExcelFunctionDoc(Name = "IS_SecSearchRecentDate", Category = "Verity SEC Filings", Description = "The date of the most recent result appearing in a specific Search; optional to be limited to a specific Ticker.", Summary = "Full Summary Description", Returns = "Double", Remarks = "Usage Comments", HelpTopic = "https://help.example/download.php?id=1195", IsVolatile = false, IsMacroType = true)]
		public static object SecSearchRecentDate([ExcelArgument(Description = "Enter the ID of your inFilings Search - see Help Docs for more on where to find this value.")] string searchId, [ExcelArgument(Description = "Enter the number of Days to look back for activity")][DayFactParameter] string days, [ExcelArgument(Description = "Enter the Ticker of the Stock Symbol - if entering directly in the formula enter with quotes, i.e. \"MFST\"")][OptionalFactParameter] string ticker) {
			// Positions match searchId, days, ticker, so validation by position checks the right
			// value.
			Arguments<string, string, string> arguments = new Arguments<string, string, string>();
			arguments.Arg0 = searchId;
			arguments.Arg1 = days;
			arguments.Arg2 = ticker;
			MethodExecutionArgs e = new MethodExecutionArgs(null, arguments);
			e.Method = SecSearchRecentDateBinding.SecSearchRecentDateMethod;
			// If validation sets FlowBehavior.Return, e.ReturnValue is the result and nothing else
			// runs.
			SecSearchRecentDateBinding.SecSearchRecentDateValidation.OnEntry(e);
			switch (e.FlowBehavior) {
				case FlowBehavior.Return:
					return e.ReturnValue;
				default:
					ExcelReference caller = XlCall.Excel(XlCall.xlfCaller) as ExcelReference;
					// A non-null value here is returned at once and the fact request is skipped.
					dynamic wizardResult = FactUdf.HandleFunctionWizardAndNoAuthentication(caller);
					if (wizardResult != null)
					{
						return wizardResult;
					}
					object sheetName = XlCall.Excel(XlCall.xlSheetNm, caller);
					// Group 1 of WorkbookNameRegex on a sheet name such as "[Book1.xlsx]Sheet1"
					// gives the workbook key.
					Match match = AddIn.GetRalvoNorApplication().WorkbookNameRegex.Match((string)sheetName);
					string workbook = match.Groups[1].Value;
					object[] parameters = new object[]{ searchId, days, ticker };
					// Only the fact identity separates this call from the result-count function.
					object returnValue = FactUdf.BatchRunner.Run(workbook, FactIdentities.FactUdfNameEnum.FactSecSearchRecentDate, parameters);
					// #N/A bypasses the caller-bound return.
					if (returnValue is ExcelError && (ExcelError)returnValue == ExcelError.ExcelErrorNA)
					{
						return FactUdf.ReturnHelper(returnValue, null);
					}					
					// The date value is bound to the caller without resizing.
					return FactUdf.ReturnHelper(returnValue, caller);
			}
		}
	}
}
