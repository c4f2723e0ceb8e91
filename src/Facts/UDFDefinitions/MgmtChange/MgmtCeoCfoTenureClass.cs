/*
 * Exposes a worksheet function that sends a ticker, a position selector and a current-or-prior
 * selector to the batch runner for the calling workbook, then returns the batch result to the
 * cell. The function finds the calling cell and returns early with help text when the shared
 * helper supplies some. It then takes the workbook name from the sheet name through the
 * application's regex and passes the raw arguments under the FactMgmtCeoCfoTenure identifier. The
 * request class holds the same three arguments as JSON fields, along with a fact id looked up from
 * its class name and a request id.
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
    public static class MgmtCeoCfoTenureClass
    {
		[ExcelFunctionDoc(Name = "IS_MgmtCeoCfoTenure", Category = "Verity Mgmt Change", Description = "The tenure  in days) of the either the current or prior CEO/CFO/Accountant at the company. An upcoming change will be expressed as negative, i.e. -11 means there will be a change to a new CEO in 11 days. The function will return \"Vacant\" if vacant.", Summary = "Full Summary Description", Returns = "Double", Remarks = "Usage Comments", HelpTopic = "https://help.example/download.php?id=1195", IsVolatile = false, IsMacroType = true)]
		public static object MgmtCeoCfoTenure([ExcelArgument(Description = "Enter the Ticker of the Stock Symbol - if entering directly in the formula enter with quotes, i.e. \"MFST\"")] string ticker, [ExcelArgument(Description = "Enter \"CEO\", \"CFO\", \"ACC\" for accountant")][OptionalFactParameter] string ceoOrCfo, [ExcelArgument(Description = "Enter \"C\" for Current, \"P\" for Prior - defaults to Current")][OptionalFactParameter] string currentOrPrior)
		{

			// The as-cast yields null when xlfCaller returns something other than a cell
			// reference. The same reference is reused for the sheet-name lookup and for
			// ReturnHelper.
			var caller = XlCall.Excel(XlCall.xlfCaller) as ExcelReference;



			// This function was called as a wizard function. If that's the case we return directly our helper text.
			var helpString = FactUdf.HandleFunctionWizardAndNoAuthentication(caller);
			if (helpString != null)
			{
				return helpString;
			}





			var sheetName = (string)XlCall.Excel(XlCall.xlSheetNm, caller);
			// Group 1 of the regex match is used as the workbook name. If the pattern does not
			// match, Groups[1].Value is an empty string, not an exception.
			var workbookName = AddIn.GetRalvoNorApplication().WorkbookNameRegex.Match(sheetName).Groups[1].Value;

			var parameterObjects = new object[] { ticker, ceoOrCfo, currentOrPrior };
			var result = FactUdf.BatchRunner.Run(workbookName, FactIdentities.FactUdfNameEnum.FactMgmtCeoCfoTenure, parameterObjects);
			// Only a #N/A result goes through ReturnHelper without the caller reference. Every
			// other result, other errors included, is passed along with it.
			if (result is ExcelError && ((ExcelError)result) == ExcelError.ExcelErrorNA)
			{
				return FactUdf.ReturnHelper(result, null);
			}
			return FactUdf.ReturnHelper(result, caller);
		}
    }
	public class FactMgmtCeoCfoTenure : FactRequest
	{
		[JsonProperty("factId", Required = Required.Always)]
		public readonly long FactId;

		[JsonProperty("requestId", Required = Required.Always)]
		public string RequestId { get; private set; }

		[JsonProperty("ticker")]
		public string Ticker { get; set; }

		/// <summary>
		/// DefaultValue("") names the empty string as this field's default. Json.NET consults it
		/// only when a DefaultValueHandling setting is in force.
		/// </summary>
		[JsonProperty("positions"), DefaultValue("")]
		public string CeoOrCfo { get; set; }

		[JsonProperty("mcmode"), DefaultValue("")]
		public string CurrentOrPrior { get; set; }

		public FactMgmtCeoCfoTenure(string requestId, string ticker, string ceoOrCfo, string currentOrPrior)
		{
			FactId = FactIdentities.GetFactId(this.GetType().Name);
			RequestId = requestId;
			Ticker = ticker;
			CeoOrCfo = ceoOrCfo;
			CurrentOrPrior = currentOrPrior;
		}
	}
}
