/*
 * Defines the Excel function IS_McScreenerListTickers, which requests the companies in a screen
 * and returns them as an array. The five arguments first go to a validation aspect, whose OnEntry
 * can end the call with its own value. Otherwise the calling cell is found, and FactUdf gets a
 * chance to answer early. The request is then queued on FactUdf.BatchRunner under a workbook name
 * taken from the sheet name. A #N/A result is returned without the caller, while any other result
 * is bound to the caller and then resized.
 */
using ExcelDna.Documentation;
using ExcelDna.Integration;
using System;
using System.Text.RegularExpressions;
using PostSharp.Aspects;
using PostSharp.Aspects.Internals;
using PostSharp.ImplementationDetails.UdfBindings;
namespace RalvoNor.Addin.Excel.Facts.UDFDefinitions.Screens {
	public static class McScreenerListTickersClass {
		[ExcelFunctionDoc(Name = "IS_McScreenerListTickers", Category = "Verity Screens", Description = "EXPERIMENTAL - Will return a list of the companies within your Mgmt Screen - Returns an array and may overwrite your data.", Summary = "Full Summary Description", Returns = "Array", Remarks = "Usage Comments", HelpTopic = "https://help.example/download.php?id=1195", IsVolatile = false, IsMacroType = true)]
		public static object McScreenerListTickers([ExcelArgument(Description = "Enter the number of the AppPrefID - see help docs.")] string appPrefId, [ExcelArgument(Description = "Enter the number of Days to look back for activity")][OptionalFactParameter][DayFactParameter] string days, [ExcelArgument(Description = "Enter \"D\" to order by Date (most recent first), \"P\" to order by Priority - default is Date")] string sortType, [ExcelArgument(Description = "Enter \"I\" to include duplicate tickers in the results; \"E\" to exclude duplicates.")] string duplicates, [ExcelArgument(Description = "Enter \"A\" to sort companies alpha by ticker (default); \"C\" to sort by most recent disclosure date at the top.")] string outputColumns) {
			// Arg0 to Arg4 follow the function's parameter order, so validation rules that use
			// argument positions line up with appPrefId through outputColumns.
			Arguments<string, string, string, string, string> arguments = new Arguments<string, string, string, string, string>();
			arguments.Arg0 = appPrefId;
			arguments.Arg1 = days;
			arguments.Arg2 = sortType;
			arguments.Arg3 = duplicates;
			arguments.Arg4 = outputColumns;
			// The instance is null because the function is static.
			MethodExecutionArgs e = new MethodExecutionArgs(null, arguments);
			e.Method = McScreenerListTickersBinding.McScreenerListTickersMethod;
			// This must run before any Excel or batch call. It may set FlowBehavior.Return with a
			// ReturnValue, which is handed back unchanged.
			McScreenerListTickersBinding.McScreenerListTickersValidation.OnEntry(e);
			switch (e.FlowBehavior) {
				case FlowBehavior.Return:
					return e.ReturnValue;
				default:
					// The "as" cast leaves caller null when Excel reports a caller that is not a
					// cell reference.
					ExcelReference caller = XlCall.Excel(XlCall.xlfCaller) as ExcelReference;
					dynamic wizardResult = FactUdf.HandleFunctionWizardAndNoAuthentication(caller);
					if (wizardResult != null)
					{
						return wizardResult;
					}
					// xlSheetNm gives a name such as "[Book1.xlsx]Sheet1". Group 1 of the
					// application's WorkbookNameRegex becomes the workbook key for the batch run.
					object sheetName = XlCall.Excel(XlCall.xlSheetNm, caller);
					Match match = AddIn.GetRalvoNorApplication().WorkbookNameRegex.Match((string)sheetName);
					string workbook = match.Groups[1].Value;
					object[] parameters = new object[]{ appPrefId, days, sortType, duplicates, outputColumns };
					object returnValue = FactUdf.BatchRunner.Run(workbook, FactIdentities.FactUdfNameEnum.FactMcScreenerListTickers, parameters);
					// Only #N/A skips the caller-bound path and the resize below. Every other
					// error or value continues.
					if (returnValue is ExcelError && (ExcelError)returnValue == ExcelError.ExcelErrorNA)
					{
						return FactUdf.ReturnHelper(returnValue, null);
					}					
					dynamic callerResult = FactUdf.ReturnHelper(returnValue, caller);
					// This is the only function in this group whose result goes through
					// ArrayResizer, so its output can cover more than the calling cell.
					return ArrayResizer.ArrayResizer.Resize(callerResult);
			}
		}
	}
}
