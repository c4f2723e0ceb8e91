using ExcelDna.Documentation;
using ExcelDna.Integration;
using RalvoNor.Addin.Excel;
using RalvoNor.Addin.Excel.Facts;
using RalvoNor.Addin.Excel.Facts.UDFDefinitions;
using Newtonsoft.Json;
using System.ComponentModel;

namespace RalvoNor.Addin.Excel.Facts.UDFDefinitions.MgmtChange
{
    /// <summary>
    /// Worksheet function that hands a ticker and insider ID to the batched fact service and
    /// returns the departure type text, or an Excel error, to the calling cell.
    /// </summary>
    public static class MgmtRptCikDepartTypeClass
    {
        [ExcelFunctionDoc(
        Name = "IS_MgmtRptCikDepartType",
        Category = "Verity Mgmt Change",
        Description = "Most Recent Departure Type For Specific Insider.",
        Summary = "Full Summary Description",
        Returns = "Text",
        Remarks = "Usage Comments",
        HelpTopic = "https://docs.example/download.php?id=1195",
        IsVolatile = false,
        IsMacroType = true)]
        public static object MgmtRptCikDepartType([ExcelArgument(Description = "Enter the Ticker of the Stock Symbol - if entering directly in the formula enter with quotes, i.e. \"MFST\"")] string ticker, [ExcelArgument(Description = "Enter the ID of the Insider or Fund - see Help Docs for more on where to find this value on Verity")] string rptCik)
        {
            var callingCell = XlCall.Excel(XlCall.xlfCaller) as ExcelReference;
            //checks to see if the calling cell is the function wizard or not
            var returnValueFunctionWizardCheck = FactUdf.HandleFunctionWizardAndNoAuthentication(callingCell);
            if (returnValueFunctionWizardCheck != null)
                return returnValueFunctionWizardCheck;

            var sheetName = (string)XlCall.Excel(XlCall.xlSheetNm, callingCell);
            // Groups[1] of a failed match is an empty string, so a sheet name that does not fit
            // the pattern yields an empty workbook name rather than an exception.
            var workbookName = AddIn.GetRalvoNorApplication().WorkbookNameRegex.Match(sheetName).Groups[1].Value;
            // The order ticker then rptCik must match the constructor arguments of
            // FactMgmtRptCikDepartType, which BatchRunner is handed by enum value.
            object[] args = new object[2];
            args[0] = ticker;
            args[1] = rptCik;
            var factReturn = FactUdf.BatchRunner.Run(workbookName, FactIdentities.FactUdfNameEnum.FactMgmtRptCikDepartType, args);

            // reset the return if the function argument validations fail (so no RTD call is made)
            if (factReturn is ExcelError && (ExcelError)factReturn == ExcelError.ExcelErrorNA) //see @NullExcelArgSpecialCase
                callingCell = null;

            // With callingCell null, ReturnHelper gets no cell to subscribe, so the #N/A from
            // argument checks is returned as is.
            return FactUdf.ReturnHelper(factReturn, callingCell);
        }

    }

    /// <summary>
    /// Request body for one cell; RequestId is what ties the service's answer back to this request
    /// inside a batch.
    /// </summary>
    public class FactMgmtRptCikDepartType : FactRequest
    {
        [JsonProperty("factId", Required = Required.Always)]
        public readonly long FactId;

        [JsonProperty("requestId", Required = Required.Always)]
        public string RequestId { get; private set; }

        [JsonProperty("ticker")]
        public string Ticker { get; set; }

        [JsonProperty("rptcik")]
        [DefaultValue("")]
        public string Rptcik { get; set; }

        public FactMgmtRptCikDepartType(string requestId, string ticker, string rptCik)
        {
            // The fact ID is looked up by class name, so renaming this class changes which fact is
            // requested.
            FactId = FactIdentities.GetFactId(GetType().Name);
            RequestId = requestId;
            Ticker = ticker;
            Rptcik = rptCik;
        }
    }
}
