/*
 * Defines an Excel worksheet function that passes a ticker, position code and lookback days to the
 * shared batch runner under the FactMgmtCeoCfoHireDiscDate identity, plus the request type
 * serialized to JSON for it. The function resolves its calling cell, returns any value from the
 * wizard and authentication check before doing more, and takes the workbook name from the sheet
 * name. It then runs the batch and chooses how to hand the result to ReturnHelper. The request
 * class holds the arguments with a request id and a class-name-based fact id.
 */
using ExcelDna.Documentation;
using ExcelDna.Integration;
using RalvoNor.Addin.Excel.Facts;
using Newtonsoft.Json;
using System;

namespace RalvoNor.Addin.Excel.Facts.UDFDefinitions.MgmtChange
{
	public static class MgmtCeoCfoHireDiscDateClass
	{
        [ExcelFunctionDoc(Name = "IS_MgmtCeoCfoHireDiscDate",
                       Category = "Kestrel Mgmt Change",
                       Description = "The disclosure date of the most recent CEO/CFO/Accountant Hire at the company disclosed within the prior X days.",
                       Summary = "Full Summary Description",
                       Returns = "Double",
                       Remarks = "Usage Comments",
                       HelpTopic = "https://docs.example/download.php?id=1195",
                       IsVolatile = false,
                       IsMacroType = true)]
        
        public static object MgmtCeoCfoHireDiscDate(
            [ExcelArgument(Description =
              "Enter the Ticker of the Stock Symbol - if entering directly in the formula enter with quotes, i.e. \"MFST\""
            )]
            string ticker,

            [OptionalFactParameter]
            [ExcelArgument(Description = "Enter \"CEO\", \"CFO\", \"ACC\" for accountant")]
            string ceoOrCfo,
            
            [OptionalFactParameter][DayFactParameter]
            [ExcelArgument(Description = "Enter the number of Days to look back for activity")]
            string days
        )
        {
            // With the as cast, caller becomes null instead of throwing when xlfCaller gives a
            // non-reference value.
            var caller = XlCall.Excel(XlCall.xlfCaller) as ExcelReference;
            var wizardResult = FactUdf.HandleFunctionWizardAndNoAuthentication(caller);
            if (wizardResult != null) return wizardResult;

            var workbookNameExcel = (string)XlCall.Excel(XlCall.xlSheetNm, caller);//Creates "WorkbookName.XLSX]SheetName"
            // The workbook name is regex capture group 1 of the sheet name text; it is empty when
            // the match fails.
            var workbookName = AddIn.GetRalvoNorApplication().WorkbookNameRegex.Match(workbookNameExcel).Groups[1].Value;

            // Array order matches the constructor's ticker, ceoOrCfo, days parameters.
            var values = new object[] { ticker, ceoOrCfo, days };
            var result = FactUdf.BatchRunner.Run(workbookName, FactIdentities.FactUdfNameEnum.FactMgmtCeoCfoHireDiscDate, values);

            // A #N/A result is passed to ReturnHelper with null in place of the caller; all other
            // results carry the calling cell.
            if (result is ExcelError && (ExcelError)result == ExcelError.ExcelErrorNA) return FactUdf.ReturnHelper(result, null);
            return FactUdf.ReturnHelper(result, caller);
        }
    }


    public class FactMgmtCeoCfoHireDiscDate : FactRequest
    {
        [JsonProperty("factId", Required = Required.Always)]
        public readonly long FactId;

        /// <summary>
        /// As Required.Always, requestId must be non-null when the object is serialized, or
        /// Newtonsoft.Json throws.
        /// </summary>
        [JsonProperty("requestId", Required = Required.Always)]
        public string RequestId { get; private set; }

        /// <summary>
        /// Ticker has no DefaultValue attribute, unlike the other string properties.
        /// </summary>
        [JsonProperty("ticker")]
        public string Ticker { get; set; }

        [JsonProperty("positions"), System.ComponentModel.DefaultValue("")]
        public string CeoOrCfo { get; set; }

        [JsonProperty("days"), System.ComponentModel.DefaultValue("")]
        public string Days { get; set; }

        public FactMgmtCeoCfoHireDiscDate(string requestId, string ticker, string ceoOrCfo, string days)
        {
            // The id lookup uses this class's runtime name, so a rename changes the key given to
            // GetFactId.
            FactId = FactIdentities.GetFactId(this.GetType().Name);

            RequestId = requestId;

            Ticker = ticker;
            CeoOrCfo = ceoOrCfo;
            Days = days;
        }
    }
}
