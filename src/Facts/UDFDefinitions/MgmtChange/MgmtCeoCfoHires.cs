/*
 * Registers an Excel worksheet function that counts hires of a chosen position within a day
 * window, optionally including interim hires, and defines its JSON request object. The function
 * resolves the calling cell and workbook name like its siblings. It then queues ticker, position,
 * interim flag and days with the batch runner under the fact's enum value; the request class
 * stores the same values in that order.
 */
using ExcelDna.Documentation;
using ExcelDna.Integration;
using RalvoNor.Addin.Excel;
using Newtonsoft.Json;
using System;
using System.ComponentModel;

namespace RalvoNor.Addin.Excel.Facts.UDFDefinitions.MgmtChange
{

    public static class MgmtCeoCfoHiresClass
    {
        [ExcelFunctionDoc(
            Name = "IS_MgmtCeoCfoHires",
            Category = "Contoso Mgmt Change",
            Description = "The number of hires of the selected type (CEO, CFO, Accountant) within the past X days",
            Summary = "Full Summary Description",
            Returns = "Double",
            Remarks = "Usage Comments",
            HelpTopic = "https://www.vendor.example/download.php?id=1195",
            IsVolatile = false,
            IsMacroType = true)]
        public static object MgmtCeoCfoHires(
            [ExcelArgument(Description = "Enter the Ticker of the Stock Symbol - if entering directly in the formula enter with quotes, i.e. \"MFST\"")] string ticker,
            [OptionalFactParameter]
            [ExcelArgument(Description = "Enter \"CEO\", \"CFO\", \"ACC\" for accountant")] string ceoOrCfo,
            [OptionalFactParameter]
            [ExcelArgument(Description = "Enter \"I\" to include Interim Hire Types, \"E\" to exclude Interim Hire Types")] string interim,
            [DayFactParameter]
            [OptionalFactParameter]
            [ExcelArgument(Description = "Enter the number of Days to look back for activity")] string days)
        {
            // The as-cast yields null rather than throwing when Excel reports a caller that is not
            // a cell reference.
            var caller = XlCall.Excel(XlCall.xlfCaller) as ExcelReference;
            var dealWithWizard = FactUdf.HandleFunctionWizardAndNoAuthentication(caller);
            if (dealWithWizard != null)
                return dealWithWizard;
            string sheetName = (String)XlCall.Excel(XlCall.xlSheetNm, caller);
            // The workbook name is group 1 of the add-in's regex, applied to the sheet name text
            // returned by xlSheetNm.
            string workbookName = AddIn.GetRalvoNorApplication().WorkbookNameRegex.Match(sheetName).Groups[1].Value;

            // interim sits between ceoOrCfo and days here, matching the constructor's parameter
            // order.
            object[] args = new object[4];
            args[0] = ticker;
            args[1] = ceoOrCfo;
            args[2] = interim;
            args[3] = days;
            object result = FactUdf.BatchRunner.Run(workbookName, FactIdentities.FactUdfNameEnum.FactMgmtCeoCfoHires, args);
            // Both branches go through ReturnHelper; they differ only in whether the calling cell
            // is supplied.
            if (result is ExcelError && (ExcelError)result == ExcelError.ExcelErrorNA)
                return FactUdf.ReturnHelper(result, null);
            else
                return FactUdf.ReturnHelper(result, caller);
        }
    }


    public class FactMgmtCeoCfoHires : FactRequest
    {
        [JsonProperty("factId", Required = Required.Always)]
        public readonly long FactId;

        [JsonProperty("requestId", Required = Required.Always)]
        public string RequestId { get; private set; }

        [JsonProperty("ticker")]
        public string Ticker { get; set; }

        [DefaultValue("")]
        [JsonProperty("positions")]
        public string CeoOrCfo { get; set; }

        [DefaultValue("")]
        [JsonProperty("interim")]
        public string Interim { get; set; }

        [DefaultValue("")]
        [JsonProperty("days")]
        public string Days { get; set; }

        public FactMgmtCeoCfoHires(
            string requestId,
            string ticker,
            string ceoOrCfo,
            string interim,
            string days)
        {
            // GetType().Name here is FactMgmtCeoCfoHires, the same name as the enum member passed
            // to the batch runner.
            FactId = FactIdentities.GetFactId(GetType().Name);
            RequestId = requestId;
            Ticker = ticker;
            CeoOrCfo = ceoOrCfo;
            Interim = interim;
            Days = days;
        }
    }


}
