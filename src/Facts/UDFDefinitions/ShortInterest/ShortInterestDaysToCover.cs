/*
 * Exposes an Excel worksheet function that forwards a ticker and an optional date to the shared
 * batch runner as a days-to-cover fact request, and defines the JSON request type built from those
 * values. The function finds the calling cell and returns early when the shared wizard and
 * authentication check produces a value. It then derives the workbook name from the caller's sheet
 * name and runs the request. The request type turns an absent date into null, which the function's
 * description treats as asking for the most recent figure.
 */
namespace RalvoNor.Addin.Excel.Facts.UDFDefinitions.ShortInterest
{
    using System;
    using System.ComponentModel;
    using ExcelDna.Documentation;
    using ExcelDna.Integration;
    using Newtonsoft.Json;
    public static class ShortInterestDaysToCoverClass
    {
        [ExcelFunctionDoc(
            Name = "IS_ShortInterestDaysToCover",
            Category = "Verity Short Interest",
            Description = "Days to cover the short interest. If Date is not specified it returns the most recent.",
            Summary = "Full Summary Description",
            Returns = "Double",
            Remarks = "Usage Comments",
            HelpTopic = "https://www.vendor.example/download.php?id=1195",
            IsVolatile = false,
            IsMacroType = true)]
        [ValidateParameters]
        [UpdateExcelDateParameters]
        public static object ShortInterestDaysToCover(
            [ExcelArgument(Description = "Enter the Ticker of the Stock Symbol - if entering directly in the formula enter with quotes, i.e. \"MFST\"")] string ticker,
            [ExcelArgument(Description = "Enter \"YYYY-MM-DD\" or reference a cell with a date - the formula will reference this date.")]
            [OptionalFactParameter]
            [DateFactParameter] object date)
        {
            // Excel's caller reference, or null after the as-cast if the caller is not a cell
            // reference.
            var caller = XlCall.Excel(XlCall.xlfCaller) as ExcelReference;

            var wizardResult = FactUdf.HandleFunctionWizardAndNoAuthentication(caller);

            if (wizardResult != null)
            {
                return wizardResult;
            }

            // xlSheetNm is asked for the caller's sheet name; the workbook name is then taken from
            // the regex's first group, an empty string when nothing matches.
            var sheetName = ((string) XlCall.Excel(XlCall.xlSheetNm, caller));

            var workbookName = AddIn.GetRalvoNorApplication().WorkbookNameRegex.Match(sheetName).Groups[1].Value;

            // date is passed on as received, which may still be an Excel empty or missing marker;
            // the request constructor resolves that case.
            var arguments = new object[] { ticker, date };

            var result = FactUdf.BatchRunner.Run(workbookName, FactIdentities.FactUdfNameEnum.FactShortInterestDaysToCover, arguments);

            // An #N/A result goes to ReturnHelper without the caller; any other result goes with
            // it.
            if (result is ExcelError value && value == ExcelError.ExcelErrorNA)
            {
                return FactUdf.ReturnHelper(result, null);
            }

            return FactUdf.ReturnHelper(result, caller);
        }
    }

    public class FactShortInterestDaysToCover : FactRequest
    {
        [JsonProperty("factId", Required = Required.Always)]
        public readonly long FactId;

        [JsonProperty("requestId", Required = Required.Always)]
        public string RequestId { get; private set; }

        [JsonProperty("ticker")]
        public string Ticker { get; set; }

        [DefaultValue("")]
        [JsonProperty("date")]
        public DateTime? Date { get; set; }

        public FactShortInterestDaysToCover(string requestId, string ticker, object date)
        {
            // The fact id is keyed on the runtime type name, so this class name has to stay in
            // step with that lookup.
            this.FactId = FactIdentities.GetFactId(GetType().Name);
            this.RequestId = requestId;
            this.Ticker = ticker;

            // ExcelEmpty.Value and ExcelMissing.Value are singletons, so reference comparison
            // detects a blank cell or an omitted argument; null, blank and omitted all end as a
            // null Date.
            if (date is null || date == ExcelEmpty.Value || date == ExcelMissing.Value)
            {
                Date = null;
            }
            else
            {
                // Any other value must already be a boxed DateTime; a number or string reaching
                // this cast throws InvalidCastException.
                this.Date = (DateTime)date;
            }
        }
    }
}
