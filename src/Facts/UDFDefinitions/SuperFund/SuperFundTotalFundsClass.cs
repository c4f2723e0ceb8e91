/*
 * Exposes a one-argument worksheet function that returns the number of funds behind a fund id, and
 * defines the request object carrying that id. The function runs the same steps as the other fund
 * functions: find the caller, let the shared helper short-circuit, derive a workbook id from the
 * sheet name, then run the fact through the batch runner.
 */
#pragma warning disable CS1591

using System;
using ExcelDna.Integration;
using ExcelDna.Documentation;
using Newtonsoft.Json;
using System.ComponentModel;

namespace RalvoNor.Addin.Excel.Facts.UDFDefinitions.SuperFund
{
	public static class SuperFundTotalFundsClass
	{
		[ExcelFunctionDoc(
			Name = @"IS_SuperFundTotalFunds",
			Category = "Verity SuperFund",
			Description = @"The total number of funds that make up the SuperFund.",
			Summary = @"Full Summary Description",
			Returns = "Double",
			Remarks = @"Usage Comments",
			HelpTopic = "https://docs.example/download.php?id=1195",
			IsVolatile = false,
			IsMacroType = true)]
		public static object SuperFundTotalFunds(
			[ExcelArgument(Description = "Enter the ID of your SuperFund - see Help Docs for more on where to find this value")]
				string sfid)
		{
			ExcelReference callerReference = XlCall.Excel(XlCall.xlfCaller) as ExcelReference;
			// When this helper returns anything non-null, that value becomes the cell result and
			// no request is made.
			dynamic functionWizardAndNoAuthResult = FactUdf.HandleFunctionWizardAndNoAuthentication(callerReference);

			if (functionWizardAndNoAuthResult != null)
				return functionWizardAndNoAuthResult;

			string sheetName = (string)XlCall.Excel(XlCall.xlSheetNm, callerReference);
			// An unmatched sheet name leaves group 1 empty, so the workbook id is then an empty
			// string.
			var match = Excel.AddIn.GetRalvoNorApplication().WorkbookNameRegex.Match(sheetName);
			var workbookId = match.Groups[1].Value;

			var factParams = new object[] { sfid
            };

			var result = FactUdf.BatchRunner.Run(workbookId, FactIdentities.FactUdfNameEnum.FactSuperFundTotalFunds, factParams);
			// A #N/A result is returned with a null reference instead of the calling cell.
			if (result is ExcelError && (ExcelError)result == ExcelError.ExcelErrorNA)
				return FactUdf.ReturnHelper(result, null);
			return FactUdf.ReturnHelper(result, callerReference);
		}
	}

	public class FactSuperFundTotalFunds: FactRequest
	{
		[JsonProperty("factId", Required=Required.Always)]
		public readonly long FactId;

		[JsonProperty("requestId", Required=Required.Always)]
		public string RequestId { get; private set; }

		[JsonProperty("sfid")]
		public string Sfid { get; set; }

		public FactSuperFundTotalFunds(string requestId,
		string sfid)
		{
			// GetType().Name keys the id lookup, so the class name must match what FactIdentities
			// expects.
			FactId = FactIdentities.GetFactId(GetType().Name);
			RequestId = requestId;
			Sfid = sfid;
		}
	}
}
