/*
 * Registers an Excel worksheet function that sends a ticker, a position selector and a look-back
 * day count to the batch runner, and defines the JSON request object that carries those values.
 * The function finds its calling cell, may return early through a shared helper, and derives the
 * workbook name from the sheet name. It then queues the arguments under the fact's enum value.
 */
using ExcelDna.Documentation;
using ExcelDna.Integration;
using RalvoNor.Addin.Excel;
using Newtonsoft.Json;
using System;
using System.ComponentModel;

namespace RalvoNor.Addin.Excel.Facts.UDFDefinitions.MgmtChange
{

    public static class MgmtCeoCfoHirePerformClass
    {
        [ExcelFunctionDoc(
            Name = "IS_MgmtCeoCfoHirePerform",
            Category = "Contoso Mgmt Change",
            Description = "The Stock Change of the Insider's Prior CEO Role.",
            Summary = "Full Summary Description",
            Returns = "Double",
            Remarks = "Usage Comments",
            HelpTopic = "https://www.vendor.example/download.php?id=1195",
            IsVolatile = false,
            IsMacroType = true)]
        public static object MgmtCeoCfoHirePerform(
            [ExcelArgument(Description = "Enter the Ticker of the Stock Symbol - if entering directly in the formula enter with quotes, i.e. \"MFST\"")] string ticker,
            [OptionalFactParameter]
            [ExcelArgument(Description = "Enter \"CEO\", \"CFO\", \"ACC\" for accountant")] string ceoOrCfo,
            [DayFactParameter]
            [OptionalFactParameter]
            [ExcelArgument(Description = "Enter the number of Days to look back for activity")] string days)
        {
            var caller = XlCall.Excel(XlCall.xlfCaller) as ExcelReference;
            // Any non-null value from this helper becomes the cell result, and nothing is queued.
            var dealWithWizard = FactUdf.HandleFunctionWizardAndNoAuthentication(caller);
            if (dealWithWizard != null)
                return dealWithWizard;
            string sheetName = (String)XlCall.Excel(XlCall.xlSheetNm, caller);
            // Only group 1 of the add-in's pattern is kept; with no match, its Value is an empty
            // string.
            string workbookName = AddIn.GetRalvoNorApplication().WorkbookNameRegex.Match(sheetName).Groups[1].Value;

            // The slot order matches the request constructor after requestId: ticker, ceoOrCfo,
            // days.
            object[] args = new object[3];
            args[0] = ticker;
            args[1] = ceoOrCfo;
            args[2] = days;
            object result = FactUdf.BatchRunner.Run(workbookName, FactIdentities.FactUdfNameEnum.FactMgmtCeoCfoHirePerform, args);
            // #N/A is passed to ReturnHelper without the caller; every other result, other errors
            // included, keeps the calling cell.
            if (result is ExcelError && (ExcelError)result == ExcelError.ExcelErrorNA)
                return FactUdf.ReturnHelper(result, null);
            else
                return FactUdf.ReturnHelper(result, caller);
        }
    }


    public class FactMgmtCeoCfoHirePerform : FactRequest
    {
        /// <summary>
        /// Required.Always makes Json.NET reject input that lacks this key; as a readonly field,
        /// code sets it only in the constructor.
        /// </summary>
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
        [JsonProperty("days")]
        public string Days { get; set; }

        public FactMgmtCeoCfoHirePerform(
            string requestId,
            string ticker,
            string ceoOrCfo,
            string days)
        {
            // The lookup is keyed on the runtime type name, so renaming the class changes which id
            // is looked up.
            FactId = FactIdentities.GetFactId(GetType().Name);
            RequestId = requestId;
            Ticker = ticker;
            CeoOrCfo = ceoOrCfo;
            Days = days;
        }
    }


}
