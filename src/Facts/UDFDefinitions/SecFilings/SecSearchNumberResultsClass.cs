/*
 * Defines the Excel function IS_SecSearchNumberResults, which counts a search's results over a
 * number of days, optionally for one ticker. The aspect's OnEntry checks the three arguments
 * first. Among them, days carries DayFactParameter and ticker carries OptionalFactParameter. After
 * the caller and workbook key are found, the request runs through FactUdf.BatchRunner, and the
 * result is returned by FactUdf.ReturnHelper.
 */
using ExcelDna.Documentation;
using ExcelDna.Integration;
using System;
using System.Text.RegularExpressions;
using PostSharp.Aspects;
using PostSharp.Aspects.Internals;
using PostSharp.ImplementationDetails.UdfBindings;
namespace RalvoNor.Addin.Excel.Facts.UDFDefinitions.SecFilings {
	public static class SecSearchNumberResultsClass {
		[ExcelFunctionDoc(Name = "IS_SecSearchNumberResults", Category = "Verity SEC Filings", Description = "The number of results for a specific Search over an optional number of days; optional to be limited to a specific Ticker.", Summary = "Full Summary Description", Returns = "Double", Remarks = "Usage Comments", HelpTopic = "https://help.example/download.php?id=1195", IsVolatile = false, IsMacroType = true)]
		public static object SecSearchNumberResults([ExcelArgument(Description = "Enter the ID of your inFilings Search - see Help Docs for more on where to find this value.")] string searchId, [ExcelArgument(Description = "Enter the number of Days to look back for activity")][DayFactParameter] string days, [ExcelArgument(Description = "Enter the Ticker of the Stock Symbol - if entering directly in the formula enter with quotes, i.e. \"MFST\"")][OptionalFactParameter] string ticker) {
			// Arg0 to Arg2 keep the parameter order searchId, days, ticker, which the validation
			// reads by position.
			Arguments<string, string, string> arguments = new Arguments<string, string, string>();
			arguments.Arg0 = searchId;
			arguments.Arg1 = days;
			arguments.Arg2 = ticker;
			MethodExecutionArgs e = new MethodExecutionArgs(null, arguments);
			e.Method = SecSearchNumberResultsBinding.SecSearchNumberResultsMethod;
			// Any FlowBehavior.Return set here wins, and e.ReturnValue is returned as is.
			SecSearchNumberResultsBinding.SecSearchNumberResultsValidation.OnEntry(e);
			switch (e.FlowBehavior) {
				case FlowBehavior.Return:
					return e.ReturnValue;
				default:					
					// A caller that is not a cell reference leaves this null through the "as"
					// cast.
					ExcelReference caller = XlCall.Excel(XlCall.xlfCaller) as ExcelReference;
					dynamic wizardResult = FactUdf.HandleFunctionWizardAndNoAuthentication(caller);
					if (wizardResult != null)
					{
						return wizardResult;
					}
					object sheetName = XlCall.Excel(XlCall.xlSheetNm, caller);
					// For a sheet name like "[Book1.xlsx]Sheet1", regex group 1 becomes the
					// workbook passed to BatchRunner.Run.
					Match match = AddIn.GetRalvoNorApplication().WorkbookNameRegex.Match((string)sheetName);
					string workbook = match.Groups[1].Value;
					// The same three values are sent in argument order, ticker included even when
					// it was left out.
					object[] parameters = new object[]{ searchId, days, ticker };
					object returnValue = FactUdf.BatchRunner.Run(workbook, FactIdentities.FactUdfNameEnum.FactSecSearchNumberResults, parameters);
					// #N/A is returned without tying it to the caller.
					if (returnValue is ExcelError && (ExcelError)returnValue == ExcelError.ExcelErrorNA)
					{
						return FactUdf.ReturnHelper(returnValue, null);
					}					
					// The single value is bound to the caller and is not resized.
					return FactUdf.ReturnHelper(returnValue, caller);
			}
		}
	}
}
