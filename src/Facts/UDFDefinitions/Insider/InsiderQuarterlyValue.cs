/*
 * Defines an Excel worksheet function for insider quarterly dollar value and the request type that
 * serializes its parameters. The function returns early when FactUdf's check yields a value.
 * Otherwise it derives a workbook name from the caller's sheet name and submits that name, the
 * FactInsiderQuarterlyValue enum member and six arguments to the shared batch runner. The runner's
 * result is routed through FactUdf.ReturnHelper. FactInsiderQuarterlyValue holds the same six
 * filters plus a request id and a fact id taken from its class name.
 */
using ExcelDna.Documentation;
using ExcelDna.Integration;
using Newtonsoft.Json;
using PostSharp.Patterns.Diagnostics;

namespace RalvoNor.Addin.Excel.Facts.UDFDefinitions.Insider
{
    /// <summary>
    /// UDF definition for IS_InsiderQuarterlyValue
    /// </summary>
    public static class InsiderQuarterlyValueClass
    {
        /// <summary>
        /// IS_InsiderQuarterlyValue
        /// </summary>
        [Log(AttributeExclude = true)]
        [ExcelFunctionDoc(
            Name = "IS_InsiderQuarterlyValue",
            Category = "Verity Insider",
            Description =
                "The dollar value of insider transactions at the company for the selected transaction types, specific insider positions and more for a specific quarter.",
            Summary = "Full Summary Description",
            Returns = "Double",
            Remarks = "Usage Comments",
            HelpTopic = "https://docs.example/download.php?id=1195",
            IsVolatile = false,
            IsMacroType = true
        )]
        public static object InsiderQuarterlyValue(
            [ExcelArgument(Description = "Enter the Ticker of the Stock Symbol - if entering directly in the formula enter with quotes, i.e. \"MFST\"")]
            string ticker,
            [OptionalFactParameter]
            [ExcelArgument(Description = "Enter \"P\" for Buy, \"S\" for Sell, \"M\" for Ex-Sell - you can also combine letters, i.e. \"PM\", \"SM\"")]
            string? types,
            [OptionalFactParameter]
            [ExcelArgument(Description = "Enter \"I\" to include 10b5-1 transactions, \"E\" to exclude 10b5-1 transactions, \"O\" for only 10b5-1 transactions")]
            string? tenb5,
            [OptionalFactParameter]
            [ExcelArgument(Description = "Enter \"ALL\" for all insiders, \"CEO\", \"CFO\", \"OFF\" for Officers, \"DIR\" for Directors, \"OWN\" for 10% Owners, \"OTH\" for Other - this is based on the position types selected in the source Form 4 filing. To enter multiple add as \"CEO,CFO\"")]
            string? insiderTypes,
            [OptionalFactParameter]
            [ExcelArgument(Description = "Enter \"I\" to include these transactions, \"E\" to exclude them - Non-Discretionary transactions include expiring options, margin- and divorce-related transactions")]
            string? nonDiscretionary,
            [OptionalFactParameter]
            [QuarterFactParameter]
            [ExcelArgument(Description = "Enter Quarter of the desired period - must be input as \"QX'YY\"")]
            string? quarter
        )
        {
            // The reference to the invoking cell is kept for the sheet lookup and the final
            // ReturnHelper call. If Excel reports a non-reference caller, the as-cast leaves it
            // null.
            var caller = XlCall.Excel(XlCall.xlfCaller) as ExcelReference;

            // Whatever non-null value this returns is handed straight back to Excel, and the
            // remaining steps are skipped.
            var ret = FactUdf.HandleFunctionWizardAndNoAuthentication(caller);
            if (ret != null)
            {
                return ret;
            }

            // This sheet-name query relies on the IsMacroType = true registration in the attribute
            // above.
            var sheetName = (string)XlCall.Excel(XlCall.xlSheetNm, caller);

            // If the sheet name does not match WorkbookNameRegex, group 1 still exists but holds
            // an empty string, so no exception arises here.
            var workbookName =
                AddIn.GetRalvoNorApplication()
                    .WorkbookNameRegex
                    .Match(sheetName)
                    .Groups[1].Value;
            // Positional arguments in constructor order, after requestId. A null entry still
            // occupies its slot, so quarter stays sixth even when earlier filters are omitted.
            var args = new object[]
            {
                ticker,
                types,
                tenb5,
                insiderTypes,
                nonDiscretionary,
                quarter
            };

            var result =
                FactUdf.BatchRunner.Run(workbookName, FactIdentities.FactUdfNameEnum.FactInsiderQuarterlyValue, args);

            // The is-check comes first, so the cast runs only on an ExcelError. For example,
            // ExcelErrorNA returns through the caller-free overload, while ExcelErrorDiv0 or a
            // number goes to the overload given the caller.
            if (result is ExcelError && (ExcelError)result == ExcelError.ExcelErrorNA)
            {
                return FactUdf.ReturnHelper(result);
            }

            return FactUdf.ReturnHelper(result, caller);
        }
    }

    /// <summary>
    /// FactRequest type for IS_InsiderQuarterlyValue
    /// </summary>
    public class FactInsiderQuarterlyValue : FactRequest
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
        /// Insider Positions
        /// </summary>
        [JsonProperty("positions")]
        [System.ComponentModel.DefaultValue("")]
        public string Positions { get; set; }

        /// <summary>
        /// Inclusion of Non-Discretionary Transactions
        /// </summary>
        [JsonProperty("nondisc")]
        [System.ComponentModel.DefaultValue("")]
        public string NonDiscretionary { get; set; }

        /// <summary>
        /// Quarter
        /// </summary>
        [JsonProperty("quarter")]
        [System.ComponentModel.DefaultValue("")]
        public string Quarter { get; set; }

        /// <summary>
        /// Basic Constructor
        /// </summary>
        /// <param name="requestId">Request ID - first chars indicate worksheet</param>
        /// <param name="ticker">Stock Ticker</param>
        /// <param name="txntypes">Transaction Types</param>
        /// <param name="tenb5">Inclusion of Rule 10b5-1 Transactions</param>
        /// <param name="positions">Insider Positions</param>
        /// <param name="nonDiscretionary">Inclusion of Non-Discretionary Transactions</param>
        /// <param name="quarter">Quarter</param>
        public FactInsiderQuarterlyValue(string requestId, string ticker, string txntypes, string tenb5, string positions, string nonDiscretionary, string quarter)
        {
            // GetType().Name yields "FactInsiderQuarterlyValue", which is the key for the fact id,
            // so a class rename changes the id lookup. The readonly FactId can be assigned only in
            // this constructor.
            FactId = FactIdentities.GetFactId(GetType().Name);
            // RequestId is Required.Always, so a null here makes Newtonsoft serialization fail.
            // The other strings are copied without normalization.
            RequestId = requestId;
            Ticker = ticker;
            TxnTypes = txntypes;
            Tenb5 = tenb5;
            Positions = positions;
            NonDiscretionary = nonDiscretionary;
            Quarter = quarter;
        }
    }
}
