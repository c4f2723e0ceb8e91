/*
 * Exposes an Excel worksheet function that forwards a ticker and an optional date to the shared
 * batch runner as a request for short interest as a percent of shares outstanding, and defines the
 * JSON request type for it. The function first resolves the calling cell and lets the shared
 * wizard and authentication check end the call early. After that it takes the workbook name from
 * the caller's sheet name and runs the batch request. The request constructor maps a null, blank
 * or omitted date to a null Date.
 */
namespace RalvoNor.Addin.Excel.Facts.UDFDefinitions.ShortInterest
{
    using System;
    using System.ComponentModel;
    using ExcelDna.Documentation;
    using ExcelDna.Integration;
    using Newtonsoft.Json;
    public static class ShortInterestPercentSharesOutstandingClass
    {
        [ExcelFunctionDoc(
            Name = "IS_ShortInterestPercentSharesOutstanding",
            Category = "Verity Short Interest",
            Description = "Short interest as a percent of shares outstanding. If Date is not specified it returns the most recent.",
            Summary = "Full Summary Description",
            Returns = "Percent",
            Remarks = "Usage Comments",
            HelpTopic = "https://www.vendor.example/download.php?id=1195",
            IsVolatile = false,
            IsMacroType = true)]
        [ValidateParameters]
        [UpdateExcelDateParameters]
        public static object ShortInterestPercentSharesOutstanding(
            [ExcelArgument(Description = "Enter the Ticker of the Stock Symbol - if entering directly in the formula enter with quotes, i.e. \"MFST\"")] string ticker,
            [ExcelArgument(Description = "Enter \"YYYY-MM-DD\" or reference a cell with a date - the formula will reference this date.")]
            [OptionalFactParameter]
            [DateFactParameter] object date)
        {
            // The as-cast yields null if Excel's caller is not a cell reference.
            var caller = XlCall.Excel(XlCall.xlfCaller) as ExcelReference;

            var wizardResult = FactUdf.HandleFunctionWizardAndNoAuthentication(caller);

            // When the check returns something, that value is the cell's result and no batch
            // request is made.
            if (wizardResult != null)
            {
                return wizardResult;
            }

            var sheetName = ((string) XlCall.Excel(XlCall.xlSheetNm, caller));

            // The workbook name is the first capture group of the application's regex applied to
            // the sheet name; without a match it is an empty string.
            var workbookName = AddIn.GetRalvoNorApplication().WorkbookNameRegex.Match(sheetName).Groups[1].Value;

            // The date goes through unchanged, Excel markers included, in the same order as the
            // request constructor's ticker and date parameters.
            var arguments = new object[] { ticker, date };

            var result = FactUdf.BatchRunner.Run(workbookName, FactIdentities.FactUdfNameEnum.FactShortInterestPercentSharesOutstanding, arguments);

            // #N/A is the one result passed to ReturnHelper with a null caller.
            if (result is ExcelError value && value == ExcelError.ExcelErrorNA)
            {
                return FactUdf.ReturnHelper(result, null);
            }

            return FactUdf.ReturnHelper(result, caller);
        }
    }

    public class FactShortInterestPercentSharesOutstanding : FactRequest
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

        public FactShortInterestPercentSharesOutstanding(string requestId, string ticker, object date)
        {
            // The id comes from the runtime class name, so renaming this type changes the fact id
            // lookup.
            this.FactId = FactIdentities.GetFactId(GetType().Name);
            this.RequestId = requestId;
            this.Ticker = ticker;

            // The comparisons with ExcelEmpty.Value and ExcelMissing.Value are by reference
            // against their single instances, catching a blank referenced cell or a skipped
            // argument.
            if (date is null || date == ExcelEmpty.Value || date == ExcelMissing.Value)
            {
                Date = null;
            }
            else
            {
                // This cast requires a boxed DateTime; any other type, such as a raw number or
                // text, throws InvalidCastException.
                this.Date = (DateTime)date;
            }
        }
    }
}
