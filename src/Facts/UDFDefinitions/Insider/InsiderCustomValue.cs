/*
 * Exposes an Excel worksheet function, documented as the dollar value of insider transactions for
 * a ticker, along with the JSON request object that carries its arguments. The function finds its
 * calling cell and lets the wizard and authentication check end the call early. It then derives a
 * group key from the sheet name and passes all seven raw arguments to the batch runner under the
 * custom-value fact identity. The request class turns those arguments into serializable properties
 * and maps blank or omitted Excel dates to null. The function's argument array follows the same
 * order as the request constructor's parameters after the request id.
 */
using System;
using System.ComponentModel;
using ExcelDna.Documentation;
using ExcelDna.Integration;
using Newtonsoft.Json;
using PostSharp.Patterns.Diagnostics;

namespace RalvoNor.Addin.Excel.Facts.UDFDefinitions.Insider
{
    /// <summary>
    /// AttributeExclude removes this class from any multicast PostSharp Log aspect, so calls to the
    /// worksheet function are not traced by it.
    /// </summary>
    [Log(AttributeExclude = true)]
    public static class InsiderCustomValueClass
    {
        [ExcelFunctionDoc(
            Name = "IS_InsiderCustomValue",
            Category = "Verity Insider",
            Description =
                "The dollar value of insider transactions at the company for the selected transaction types, specific insider positions and more for a defined date range.",
            Summary = "Full Summary Description",
            Returns = "Double",
            Remarks = "Usage Comments",
            HelpTopic = "https://help.example/download.php?id=1195",
            IsVolatile = false,
            IsMacroType = true)]
        [ValidateParameters]
        [UpdateExcelDateParameters]
        public static object InsiderCustomValue(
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
                "Enter \"ALL\" for all insiders, \"CEO\", \"CFO\", \"OFF\" for Officers, \"DIR\" for Directors, \"OWN\" for 10% Owners, \"OTH\" for Other - this is based on the position types selected in the source Form 4 filing. To enter multiple add as \"CEO,CFO\"")]
            string insiderTypes,
            [OptionalFactParameter]
            [ExcelArgument(Description =
                "Enter \"I\" to include these transactions, \"E\" to exclude them - Non-Discretionary transactions include expiring options, margin- and divorce-related transactions")]
            string nonDiscretionary,
            [OptionalFactParameter] [DateFactParameter]
            [ExcelArgument(Description =
                "Enter \"YYYY-MM-DD\" or reference a cell with a date - this is the start date of the range for your total")]
            object startDate,
            [OptionalFactParameter] [DateFactParameter]
            [ExcelArgument(Description =
                "Enter \"YYYY-MM-DD\" or reference a cell with a date - this is the end date of your range - leave blank to use yesterday's date")]
            object endDate)
        {
            // The as-cast leaves callerInfo null whenever xlfCaller does not yield an
            // ExcelReference, for example when the caller is not a worksheet cell.
            var callerInfo = XlCall.Excel(XlCall.xlfCaller, Array.Empty<object>()) as ExcelReference;
            dynamic wizardResult = FactUdf.HandleFunctionWizardAndNoAuthentication(callerInfo);

            // Any non-null result from the wizard or authentication check becomes the cell value,
            // and no request is run.
            if (wizardResult != null)
                return wizardResult;
            // xlSheetNm gives the sheet's full name, which the add-in's workbook regex matches;
            // only capture group 1 is used, and a failed match yields an empty group value.
            var sheetName = (string)XlCall.Excel(XlCall.xlSheetNm, callerInfo);
            var group = AddIn.GetRalvoNorApplication().WorkbookNameRegex.Match(sheetName).Groups[1];
            // Dates are passed as the raw objects Excel supplied; the request constructor converts
            // them.
            var args = new object[] { ticker, types, tenb5, insiderTypes, nonDiscretionary, startDate, endDate };
            var result = FactUdf.BatchRunner.Run(group.Value, FactIdentities.FactUdfNameEnum.FactInsiderCustomValue,
                args);
            // An #N/A result is handed to ReturnHelper without the caller reference, while every
            // other result keeps it.
            if (result is ExcelError && (ExcelError)result == ExcelError.ExcelErrorNA)
                return FactUdf.ReturnHelper(result, null);
            return FactUdf.ReturnHelper(result, callerInfo);
        }
    }

    /// <summary>
    /// Serializable request for one custom-value query; the JsonProperty names set the field names
    /// in the request body, for instance StartDate is written as begdate.
    /// </summary>
    public class FactInsiderCustomValue : FactRequest
    {
        [JsonProperty("factId", Required = Required.Always)]
        public readonly long FactId;

        public FactInsiderCustomValue(string requestId, string ticker, string txntypes, string tenb5, string positions,
            string nonDiscretionary, object startDate, object endDate)
        {
            // The id is looked up by runtime type name, so renaming this class or deriving from it
            // changes the key given to GetFactId.
            FactId = FactIdentities.GetFactId(GetType().Name);
            RequestId = requestId;
            Ticker = ticker;
            TxnTypes = txntypes;
            Tenb5 = tenb5;
            Positions = positions;
            NonDiscretionary = nonDiscretionary;

            // Null, a blank cell and an omitted argument all become a null date. The == tests
            // compare references against the ExcelEmpty and ExcelMissing singletons. Any other
            // value must already be a boxed DateTime, because this cast unboxes and throws for
            // other types such as a double.
            if (startDate is null || startDate == ExcelEmpty.Value || startDate == ExcelMissing.Value)
                StartDate = null;
            else
                StartDate = (DateTime)startDate;

            if (endDate is null || endDate == ExcelEmpty.Value || endDate == ExcelMissing.Value)
                EndDate = null;
            else
                EndDate = (DateTime)endDate;
        }

        /// <summary>
        /// With Required.Always, Json.NET throws while serializing if RequestId is null; the
        /// private setter leaves the constructor as the only place it is set.
        /// </summary>
        [JsonProperty("requestId", Required = Required.Always)]
        public string RequestId { get; private set; }

        [JsonProperty("ticker")] public string Ticker { get; set; }

        [JsonProperty("txntypes")] public string TxnTypes { get; set; }

        [JsonProperty("tenb5")] public string Tenb5 { get; set; }

        /// <summary>
        /// DefaultValue only changes the output when the serializer's DefaultValueHandling ignores
        /// or populates defaults.
        /// </summary>
        [JsonProperty("positions")]
        [DefaultValue("")]
        public string Positions { get; set; }

        [JsonProperty("nondisc")]
        [DefaultValue("")]
        public string NonDiscretionary { get; set; }

        [JsonProperty("begdate")]
        [DefaultValue(null)]
        public DateTime? StartDate { get; set; }

        [JsonProperty("enddate")]
        [DefaultValue(null)]
        public DateTime? EndDate { get; set; }
    }
}
