/*
 * Defines the Excel function IS_SecSearchName, which returns the name of a search given its ID.
 * The one argument is validated by an aspect's OnEntry, which may return early. The calling cell
 * and a workbook key from its sheet name then drive a batch request through FactUdf.BatchRunner.
 * #N/A is returned without the caller, and other results are bound to it.
 */
using ExcelDna.Documentation;
using ExcelDna.Integration;
using System.Text.RegularExpressions;
using PostSharp.Aspects;
using PostSharp.Aspects.Internals;
using PostSharp.ImplementationDetails.UdfBindings;
namespace RalvoNor.Addin.Excel.Facts.UDFDefinitions.SecFilings {
	public static class SecSearchNameClass {
		[ExcelFunctionDoc(Name = "IS_SecSearchName", Category = "Verity SEC Filings", Description = "The name of a specific Search.", Summary = "Full Summary Description", Returns = "Text", Remarks = "Usage Comments", HelpTopic = "https://help.example/download.php?id=1195", IsVolatile = false, IsMacroType = true)]
		public static object SecSearchName([ExcelArgument(Description = "Enter the ID of your inFilings Search - see Help Docs for more on where to find this value.")] string searchId) {
			// Arg0 holds searchId, the only argument the validation sees.
			Arguments<string> arguments = new Arguments<string>();
			arguments.Arg0 = searchId;
			MethodExecutionArgs e = new MethodExecutionArgs(null, arguments);
			e.Method = SecSearchNameBinding.SecSearchNameMethod;
			// A FlowBehavior.Return set here ends the call with e.ReturnValue before Excel or the
			// batch runner is touched.
			SecSearchNameBinding.SecSearchNameValidation.OnEntry(e);
			switch (e.FlowBehavior) {
				case FlowBehavior.Return:
					return e.ReturnValue;
				default:
					ExcelReference caller = XlCall.Excel(XlCall.xlfCaller) as ExcelReference;
					// A non-null result from this helper is returned in place of running the fact.
					dynamic wizardResult = FactUdf.HandleFunctionWizardAndNoAuthentication(caller);
					if (wizardResult != null)
					{
						return wizardResult;
					}
					object sheetName = XlCall.Excel(XlCall.xlSheetNm, caller);
					// Group 1 of the regex match on the caller's sheet name, such as
					// "[Book1.xlsx]Sheet1", keys the batch run by workbook.
					Match match = AddIn.GetRalvoNorApplication().WorkbookNameRegex.Match((string)sheetName);
					string workbook = match.Groups[1].Value;
					object[] parameters = new object[]{ searchId };
					object returnValue = FactUdf.BatchRunner.Run(workbook, FactIdentities.FactUdfNameEnum.FactSecSearchName, parameters);
					// #N/A goes back with no caller reference.
					if (returnValue is ExcelError && (ExcelError)returnValue == ExcelError.ExcelErrorNA)
					{
						return FactUdf.ReturnHelper(returnValue, null);
					}
					// Text results are not resized, unlike the screener list function.
					return FactUdf.ReturnHelper(returnValue, caller);
			}
		}
	}
}
