/*
 * Registers an Excel worksheet function that asks for the hire type of the current or prior CEO,
 * CFO or accountant within a day window, and defines the JSON request object for it. The call path
 * is the same as in the other management-change functions: find the calling cell, allow an early
 * return from the shared helper, derive the workbook name from the sheet name, then queue four
 * arguments with the batch runner under the fact's enum value.
 */
using ExcelDna.Documentation;
using ExcelDna.Integration;
using RalvoNor.Addin.Excel;
using Newtonsoft.Json;
using System;
using System.ComponentModel;

namespace RalvoNor.Addin.Excel.Facts.UDFDefinitions.MgmtChange
{

    public static class MgmtCeoCfoHireTypeClass
    {
        [ExcelFunctionDoc(
            Name = "IS_MgmtCeoCfoHireType",
            Category = "Contoso Mgmt Change",
            Description = "The type of Hire for the Current or Prior CEO/CFO/Accountant at the company disclosed within the prior X days. See Help Docs for the specific hire types. If multiple \"Hires\" were disclosed within X Days, it returns the most recent HIre type.",
            Summary = "Full Summary Description",
            Returns = "Text",
            Remarks = "Usage Comments",
            HelpTopic = "https://www.vendor.example/download.php?id=1195",
            IsVolatile = false,
            IsMacroType = true)]
        public static object MgmtCeoCfoHireType(
            [ExcelArgument(Description = "Enter the Ticker of the Stock Symbol - if entering directly in the formula enter with quotes, i.e. \"MFST\"")] string ticker,
            [OptionalFactParameter]
            [ExcelArgument(Description = "Enter \"CEO\", \"CFO\", \"ACC\" for accountant")] string ceoOrCfo,
            [DayFactParameter]
            [OptionalFactParameter]
            [ExcelArgument(Description = "Enter the number of Days to look back for activity")] string days,
            [OptionalFactParameter]
            [ExcelArgument(Description = "Enter \"C\" for Current, \"P\" for Prior - defaults to Current")] string currentOrPrior)
        {
            var caller = XlCall.Excel(XlCall.xlfCaller) as ExcelReference;
            var dealWithWizard = FactUdf.HandleFunctionWizardAndNoAuthentication(caller);
            // A non-null helper result is returned as it is, skipping the workbook lookup and the
            // batch run.
            if (dealWithWizard != null)
                return dealWithWizard;
            string sheetName = (String)XlCall.Excel(XlCall.xlSheetNm, caller);
            string workbookName = AddIn.GetRalvoNorApplication().WorkbookNameRegex.Match(sheetName).Groups[1].Value;

            // The four slots follow the constructor's order after requestId; currentOrPrior comes
            // last, after days, unlike the Name function, where it follows ceoOrCfo directly.
            object[] args = new object[4];
            args[0] = ticker;
            args[1] = ceoOrCfo;
            args[2] = days;
            args[3] = currentOrPrior;
            object result = FactUdf.BatchRunner.Run(workbookName, FactIdentities.FactUdfNameEnum.FactMgmtCeoCfoHireType, args);
            // Only #N/A drops the caller reference when handed to ReturnHelper.
            if (result is ExcelError && (ExcelError)result == ExcelError.ExcelErrorNA)
                return FactUdf.ReturnHelper(result, null);
            else
                return FactUdf.ReturnHelper(result, caller);
        }
    }


    public class FactMgmtCeoCfoHireType : FactRequest
    {
        [JsonProperty("factId", Required = Required.Always)]
        public readonly long FactId;

        [JsonProperty("requestId", Required = Required.Always)]
        public string RequestId { get; private set; }

        [JsonProperty("ticker")]
        public string Ticker { get; set; }

        /// <summary>
        /// This is sent under the key positions, not a name taken from the property.
        /// </summary>
        [DefaultValue("")]
        [JsonProperty("positions")]
        public string CeoOrCfo { get; set; }

        [DefaultValue("")]
        [JsonProperty("days")]
        public string Days { get; set; }

        /// <summary>
        /// The key mcmode carries the C or P selector; the empty default only affects output when
        /// Json.NET is set to ignore default values.
        /// </summary>
        [DefaultValue("")]
        [JsonProperty("mcmode")]
        public string CurrentOrPrior { get; set; }

        public FactMgmtCeoCfoHireType(
            string requestId,
            string ticker,
            string ceoOrCfo,
            string days,
            string currentOrPrior
            )
        {
            // GetType().Name here is FactMgmtCeoCfoHireType, the same name as the enum member
            // passed to the batch runner.
            FactId = FactIdentities.GetFactId(GetType().Name);
            RequestId = requestId;
            Ticker = ticker;
            CeoOrCfo = ceoOrCfo;
            CurrentOrPrior = currentOrPrior;
            Days = days;
        }
    }


}
