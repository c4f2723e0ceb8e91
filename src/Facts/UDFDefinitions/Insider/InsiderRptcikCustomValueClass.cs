using ExcelDna.Documentation;
using ExcelDna.Integration;
using Newtonsoft.Json;
using System;
using System.ComponentModel;

namespace RalvoNor.Addin.Excel.Facts.UDFDefinitions.Insider
{
    /// <summary>
    /// This Excel function (UDF) will return
    /// the Total Value ($) in Insider Transactions by specified date range and specified Insiders.
    /// This UDF will return a value for a single Ticker symbol.
    /// </summary>
    public static class InsiderRptcikCustomValueClass
    {
        [ExcelFunctionDoc(
            Name = "IS_InsiderRptcikCustomValue",
            Category = "Verity Insider",
            Description = "The dollar value of insider transactions at the company for the selected transaction types more " +
                          "for a defined date range, based on the specific Insiders (RPTCIKs) included in the formula.",
            Summary = "Full Summary Description",
            Returns = "Double",
            Remarks = "Usage Comments",
            HelpTopic = "https://www.help-portal.example/download.php?id=1195",
            IsVolatile = false,
            IsMacroType = true)]

        [ValidateParameters]
        [UpdateExcelDateParameters]
        public static object InsiderRptcikCustomValue(
            [ExcelArgument(Description = "Enter the Ticker of the Stock Symbol - if entering directly in the formula enter with quotes, i.e. \"MFST\"")] string ticker,
            [ExcelArgument(Description = "Enter \"P\" for Buy, \"S\" for Sell, \"M\" for Ex-Sell - you can also combine letters, i.e. \"PM\", \"SM\"")] string types,
            [ExcelArgument(Description = "Enter \"I\" to include 10b5-1 transactions, \"E\" to exclude 10b5-1 transactions, \"O\" for only 10b5-1 transactions")] string tenb5,
            [OptionalFactParameter]
            [ExcelArgument(Description = "Enter the ID of the Insider or Fund - see Help Docs for more on where to find this value on Verity")] string rptcikTypes,
           [OptionalFactParameter]
            [ExcelArgument(Description = "Enter \"I\" to include these transactions, \"E\" to exclude them - Non-Discretionary transactions include expiring options, margin- and divorce-related transactions")] string nonDiscretionary,
           [OptionalFactParameter]
            [DateFactParameter]
            [ExcelArgument(Description = "Enter \"YYYY-MM-DD\" or reference a cell with a date - this is the start date of the range for your total")] object startDate,
           [OptionalFactParameter]
            [DateFactParameter]
            [ExcelArgument(Description = "Enter \"YYYY-MM-DD\" or reference a cell with a date - this is the end date of your range - leave blank to use yesterday's date")] object endDate)
        {
            // FunctionWizard check
            // Check: If we are only using the function to return data to the function wizard,
            // we will return early to improve performance.
            var functionCaller = XlCall.Excel(XlCall.xlfCaller) as ExcelReference;
            // A non-null value means the function wizard is open or there is no signed-in session;
            // it is returned at once and nothing is added to the batch.
            var returnValue = FactUdf.HandleFunctionWizardAndNoAuthentication(functionCaller);
            if (returnValue != null)
            {
                return returnValue;
            }

            // Insight: Current application instance
            var application = AddIn.GetRalvoNorApplication();
            // xlSheetNm gives a name that carries the workbook inside it; the first regex group is
            // taken as the workbook name the batch is keyed on.
            var worksheetName = (string)XlCall.Excel(XlCall.xlSheetNm, functionCaller);
            // When the regex fails to match, this yields an empty string, and the request is still
            // batched under that name.
            var workbookName = application.WorkbookNameRegex.Match(worksheetName).Groups[1].Value;

            // Kept in the same order as the FactInsiderRptcikCustomValue constructor arguments,
            // which receive these values by position.
            object[] parameters = new Object[]
                    {ticker, types, tenb5, rptcikTypes, nonDiscretionary, startDate, endDate};

            // Ask the BatchRunner to return this request from the Batch
            object result = FactUdf.BatchRunner.Run(workbookName,
              FactIdentities.FactUdfNameEnum.FactInsiderRptcikCustomValue,
              parameters);

            // Process: an #N/A result is returned without the caller reference
            if (result is ExcelError error && error == ExcelError.ExcelErrorNA)
            {
                // An #N/A result is passed on without the caller reference, unlike every other
                // result.
                return FactUdf.ReturnHelper(result, null);
            }

            // Return value to spreadsheet
            return FactUdf.ReturnHelper(result, functionCaller);
        }

    }

    // This represents the JSON request inside that is sent to the server
    public class FactInsiderRptcikCustomValue : FactRequest
    {
        /// <summary>
        /// With Required.Always, serialization throws instead of sending a request that lacks a
        /// fact id.
        /// </summary>
        [JsonProperty("factId", Required = Required.Always)]
        public readonly long FactId;

        public FactInsiderRptcikCustomValue(string requestId,
            string ticker,
            string txntypes,
            string tenb5,
            string rptcikTypes,
            string nonDiscretionary,
            object startDate,
            object endDate
            )
        {
            // The fact id is found from the runtime class name, so this class must keep the name
            // that FactIdentities knows.
            FactId = FactIdentities.GetFactId(GetType().Name);
            RequestId = requestId;
            Ticker = ticker;
            TxnTypes = txntypes;
            Tenb5 = tenb5;
            RptcikTypes = rptcikTypes;
            NonDiscretionary = nonDiscretionary;
            // A blank cell (ExcelEmpty), an omitted argument (ExcelMissing) or null all leave
            // StartDate null, so no start date is set.
            if (startDate == null || startDate == ExcelEmpty.Value || startDate == ExcelMissing.Value)
            {
                StartDate = null;
            }
            else
            {
                // Every other value is unboxed as DateTime, which throws if it is text or a plain
                // number.
                StartDate = (DateTime)startDate;
            }
            // An empty, missing or null end date gives a null EndDate, following the same rule as
            // the start date.
            if (endDate == null || endDate == ExcelEmpty.Value || endDate == ExcelMissing.Value)
            {
                EndDate = null;
            }
            else
            {
                // This unboxing cast throws unless the argument is already a DateTime.
                EndDate = (DateTime)endDate;
            }
        }

        /// <summary>
        /// The request id is sent with the request, and returned as is with the response. Used for tracking.
        /// </summary>
        [JsonProperty("requestId", Required = Required.Always)]
        public string RequestId { get; private set; }

        /// <summary>
        /// A stock ticker symbol.
        /// </summary>
        [JsonProperty("ticker")]
        public string Ticker { get; set; }

        /// <summary>
        /// The transaction type codes to include, i.e. "P", "S", "M" or combinations of them
        /// </summary>
        [DefaultValue("")]
        [JsonProperty("txntypes")]
        public string TxnTypes { get; set; }

        /// <summary>
        /// Whether or not to include 10b5-1 transactions
        /// </summary>
        [DefaultValue("")]
        [JsonProperty("tenb5")]
        public string Tenb5 { get; set; }

        /// <summary>
        /// RPTCIK is the lookup number of the owner filing the transaction at the company.
        /// Use this field to total the transactions of the insiders you're interested in.
        /// </summary>
        [DefaultValue("")]
        [JsonProperty("rptcik")]
        public string RptcikTypes { get; set; }

        /// <summary>
        /// whether or not to include non-discretionary transactions, which include
        /// expiring options, margin-, and divorce-related transactions
        /// </summary>
        [DefaultValue("")]
        [JsonProperty("nondisc")]
        public string NonDiscretionary { get; set; }

        /// <summary>
        /// Start date of timeframe to include these transaction
        /// </summary>
        [DefaultValue(null)]
        [JsonProperty("begdate")]
        public DateTime? StartDate { get; set; }

        /// <summary>
        /// End date of timeframe to include these transaction
        /// </summary>
        [DefaultValue(null)]
        [JsonProperty("enddate")]
        public DateTime? EndDate { get; set; }
    }


}
