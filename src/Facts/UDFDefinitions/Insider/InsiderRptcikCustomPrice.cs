/*
 * Provides an Excel worksheet function for an insider price query filtered by RPTCIK values and a
 * date range, plus the request type that serializes it. The function follows a fixed path: it may
 * return early on FactUdf's check, then reads the caller's sheet name and extracts the workbook
 * name. It then submits seven arguments to FactUdf.BatchRunner under the
 * FactInsiderRptcikCustomPrice enum member and shapes the result with ReturnHelper. Unlike the
 * string-only requests, FactInsiderRptcikCustomPrice turns Excel blank or missing date arguments
 * into null and casts other values to DateTime. Types and tenb5 have no OptionalFactParameter
 * attribute, unlike the later filters.
 */
using System;
using ExcelDna.Documentation;
using ExcelDna.Integration;
using Newtonsoft.Json;
using PostSharp.Patterns.Diagnostics;

namespace RalvoNor.Addin.Excel.Facts.UDFDefinitions.Insider
{
    /// <summary>
    /// UDF definition for IS_InsiderRptcikCustomPrice
    /// </summary>
    public static class InsiderRptcikCustomPriceClass
    {
        /// <summary>
        /// IS_InsiderRptcikCustomPrice
        /// </summary>
        [Log(AttributeExclude = true)]
        [ExcelFunctionDoc(
            Name = "IS_InsiderRptcikCustomPrice",
            Category = "Verity Insider",
            Description =
                "The average price of insider transactions at the company for the selected transaction types and more for a defined date range, based on the specific Insiders (RPTCIKs) included in the formula. Calculated using the total value divided by the total shares.",
            Summary = "Full Summary Description",
            Returns = "Double",
            Remarks = "Usage Comments",
            HelpTopic = "https://docs.example/download.php?id=1195",
            IsVolatile = false,
            IsMacroType = true
        )]
        [ValidateParameters]
        [UpdateExcelDateParameters]
        public static object InsiderRptcikCustomPrice(
            [ExcelArgument(Description =
                "Enter the Ticker of the Stock Symbol - if entering directly in the formula enter with quotes, i.e. \"MFST\"")]
            string ticker,
            [ExcelArgument(Description =
                "Enter \"P\" for Buy, \"S\" for Sell, \"M\" for Ex-Sell - you can also combine letters, i.e. \"PM\", \"SM\"")]
            string types,
            [ExcelArgument(Description =
                "Enter \"I\" to include 10b5-1 transactions, \"E\" to exclude 10b5-1 transactions, \"O\" for only 10b5-1 transactions")]
            string tenb5,
            [OptionalFactParameter]
            [ExcelArgument(Description =
                "Enter the ID of the Insider or Fund - see Help Docs for more on where to find this value on Verity")]
            string? rptcikTypes,
            [OptionalFactParameter]
            [ExcelArgument(Description =
                "Enter \"I\" to include these transactions, \"E\" to exclude them - Non-Discretionary transactions include expiring options, margin- and divorce-related transactions")]
            string? nonDiscretionary,
            [OptionalFactParameter]
            [DateFactParameter]
            [ExcelArgument(
                Description =
                    "Enter \"YYYY-MM-DD\" or reference a cell with a date - this is the start date of the range for your total")]
            object? startDate,
            [OptionalFactParameter]
            [DateFactParameter]
            [ExcelArgument(Description =
                "Enter \"YYYY-MM-DD\" or reference a cell with a date - this is the end date of your range - leave blank to use yesterday's date")]
            object? endDate
        )
        {
            // A non-reference caller gives null through the as-cast, and that null flows into the
            // helper calls below.
            var caller = XlCall.Excel(XlCall.xlfCaller) as ExcelReference;

            // If this yields a value, it is the formula's result and no batch request is made.
            var ret = FactUdf.HandleFunctionWizardAndNoAuthentication(caller);
            if (ret != null)
            {
                return ret;
            }

            // xlSheetNm needs the macro-type registration set by IsMacroType = true above.
            var sheetName = (string)XlCall.Excel(XlCall.xlSheetNm, caller);

            // Only capture group 1 is used. An unmatched regex gives an empty group value, not an
            // exception.
            var workbookName =
                AddIn.GetRalvoNorApplication()
                    .WorkbookNameRegex
                    .Match(sheetName)
                    .Groups[1].Value;
            // These seven entries follow the FactInsiderRptcikCustomPrice constructor order after
            // requestId. The two dates stay as object, so Excel blank or missing markers can reach
            // the constructor checks as-is.
            var args = new object[]
            {
                ticker,
                types,
                tenb5,
                rptcikTypes,
                nonDiscretionary,
                startDate,
                endDate
            };

            var result =
                FactUdf.BatchRunner.Run(workbookName, FactIdentities.FactUdfNameEnum.FactInsiderRptcikCustomPrice, args);

            // Only #N/A bypasses passing the caller. Every other value, including other ExcelError
            // codes, is returned with the calling cell supplied.
            if (result is ExcelError && (ExcelError)result == ExcelError.ExcelErrorNA)
            {
                return FactUdf.ReturnHelper(result);
            }

            return FactUdf.ReturnHelper(result, caller);
        }
    }

    /// <summary>
    /// FactRequest type for IS_InsiderRptcikCustomPrice
    /// </summary>
    public class FactInsiderRptcikCustomPrice : FactRequest
    {
        /// <summary>
        /// IS Fact ID
        /// </summary>
        [JsonProperty("factId", Required = Required.Always)]
        public readonly long FactId;

        /// <summary>
        /// Request ID - first chars indicate worksheet
        /// </summary>
        [JsonProperty("requestId", Required = Required.Always)]
        public string RequestId { get; private set; }

        /// <summary>
        /// Stock Ticker
        /// </summary>
        [JsonProperty("ticker")]
        public string Ticker { get; set; }

        /// <summary>
        /// Transaction Types
        /// </summary>
        [JsonProperty("txntypes")]
        [System.ComponentModel.DefaultValue("")]
        public string TxnTypes { get; set; }

        /// <summary>
        /// Inclusion of Rule 10b5-1 Transactions
        /// </summary>
        [JsonProperty("tenb5")]
        [System.ComponentModel.DefaultValue("")]
        public string Tenb5 { get; set; }

        /// <summary>
        /// RPTCIK Type
        /// </summary>
        [JsonProperty("rptcik")]
        [System.ComponentModel.DefaultValue("")]
        public string RptcikTypes { get; set; }

        /// <summary>
        /// Inclusion of Non-Discretionary Transactions
        /// </summary>
        [JsonProperty("nondisc")]
        [System.ComponentModel.DefaultValue("")]
        public string NonDiscretionary { get; set; }

        /// <summary>
        /// Start Date
        /// </summary>
        [JsonProperty("begdate")]
        [System.ComponentModel.DefaultValue(null)]
        public DateTime? StartDate { get; set; }

        /// <summary>
        /// End Date
        /// </summary>
        [JsonProperty("enddate")]
        [System.ComponentModel.DefaultValue(null)]
        public DateTime? EndDate { get; set; }

        /// <summary>
        /// Basic Constructor
        /// </summary>
        /// <param name="requestId">
        /// Request ID - first chars indicate worksheet
        /// </param>
        /// <param name="ticker">Stock Ticker</param>
        /// <param name="txntypes">Transaction Types</param>
        /// <param name="tenb5">Inclusion of Rule 10b5-1 Transactions</param>
        /// <param name="rptcikTypes">RPTCIK Type</param>
        /// <param name="nonDiscretionary">
        /// Inclusion of Non-Discretionary
        /// Transactions
        /// </param>
        /// <param name="startDate">Start Date</param>
        /// <param name="endDate">End Date</param>
        public FactInsiderRptcikCustomPrice(string requestId, string ticker, string txntypes, string tenb5,
            string rptcikTypes, string nonDiscretionary, object startDate, object endDate)
        {
            // The fact id key is the runtime class name, "FactInsiderRptcikCustomPrice", so a
            // rename changes the lookup. FactId is readonly and set only here. It and RequestId
            // are Required.Always, so serializing with a null RequestId makes Newtonsoft raise an
            // error.
            FactId = FactIdentities.GetFactId(GetType().Name);
            RequestId = requestId;
            // String filters are stored exactly as given. DefaultValue("") or DefaultValue(null)
            // affects output only when the serializer uses a DefaultValueHandling mode that reads
            // it.
            Ticker = ticker;
            TxnTypes = txntypes;
            Tenb5 = tenb5;
            RptcikTypes = rptcikTypes;
            NonDiscretionary = nonDiscretionary;
            // The comparisons with ExcelEmpty.Value and ExcelMissing.Value are reference checks
            // against the shared ExcelDna marker instances. A blank cell or an omitted argument
            // therefore gives a null StartDate rather than a failed cast.
            if (startDate == null ||
                startDate == ExcelEmpty.Value || startDate == ExcelMissing.Value)
            {
                StartDate = null;
            }
            else
            {
                // The unboxing cast requires a boxed DateTime. A boxed double, such as an Excel
                // date serial like 45000.0, or a string would throw InvalidCastException here.
                StartDate = (DateTime)startDate;
            }

            // The same blank/missing/null handling as for the start date applies independently.
            // For example, a given start date with an omitted end date yields a set StartDate and
            // a null EndDate.
            if (endDate == null ||
                endDate == ExcelEmpty.Value || endDate == ExcelMissing.Value)
            {
                EndDate = null;
            }
            else
            {
                // As with StartDate, any value besides the three checked markers must already be a
                // DateTime, or this cast throws.
                EndDate = (DateTime)endDate;
            }
        }
    }
}
