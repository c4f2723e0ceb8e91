/*
 * Registers an Excel worksheet function that takes a ticker, a screen ID and a quarter and returns
 * a value from the batch runner for the Fact_13FScreenShares fact. It checks the function-wizard
 * and authentication guard first, and then reads the caller's sheet name to work out which
 * workbook to run under. Fact_13FScreenShares is the JSON request for that fact: a fact ID looked
 * up from its class name, a request ID and the three inputs.
 */
using ExcelDna.Documentation;
using ExcelDna.Integration;

using Newtonsoft.Json;
using PostSharp.Patterns.Diagnostics;

using static RalvoNor.Addin.Excel.Facts.UDFDefinitions.FactIdentities;

namespace RalvoNor.Addin.Excel.Facts.UDFDefinitions._13FScreen
{
    using static FactUdf;

    [Log]
    public static class _13FScreenSharesClass
    {

        /// <summary>
        /// IsMacroType allows the xlSheetNm call on the calling cell below, since Excel permits it
        /// only from macro-type functions.
        /// </summary>
        [ExcelFunctionDoc(
                Name = "IS_13FScreenShares",
                Category = "Verity 13F Screen",
                Description = "The total shares of a company owned by all Funds appearing in a specific 13F Screen.",
                Summary = "Full Summary Description",
                Returns = "Double",
                Remarks = "Usage Comments",
                HelpTopic = "https://help.example/download.php?id=1195",
                IsVolatile = false,
                IsMacroType = true)]
        public static object _13FScreenShares(
            [ExcelArgument(Description = "Enter the Ticker of the Stock Symbol - if entering directly in the formula enter with quotes, i.e. \"MFST\"")] string ticker,
            [ExcelArgument(Description = "Enter the ID of your Screen - see Help Docs for more on where to find this value on Verity")] string screenId,
            [ExcelArgument(Description = "Enter Quarter of the desired period - must be input as \"QX'YY\"")][QuarterFactParameter] string quarter)
        {

            ExcelReference callerReference = XlCall.Excel(XlCall.xlfCaller) as ExcelReference;

            object tempRes = HandleFunctionWizardAndNoAuthentication(callerReference);

            // A non-null guard result is returned as it is, so the sheet lookup and the batch run
            // happen only when the guard returns null.
            if (tempRes != null) return tempRes;

            string strSheet = (string)XlCall.Excel(XlCall.xlSheetNm, callerReference);

            // Group 1 of the workbook-name regex over the sheet name picks the workbook name; with
            // no match this is an empty string.
            var workbookName = AddIn.GetRalvoNorApplication().WorkbookNameRegex.Match(strSheet).Groups[1].Value;
            // The order is ticker, screen ID, quarter, which matches the constructor parameters
            // that follow the request ID.
            object[] udfInputs = { ticker, screenId, quarter };
            var res = BatchRunner.Run(workbookName, FactIdentities.FactUdfNameEnum.Fact_13FScreenShares, udfInputs);
            // #N/A is passed to ReturnHelper alone; every other result is passed together with the
            // caller reference.
            if (res is ExcelError && (ExcelError)res == ExcelError.ExcelErrorNA)
                return ReturnHelper(res);
            return ReturnHelper(res, callerReference);

        }

    }

    public class Fact_13FScreenShares : FactRequest
    {

        [JsonProperty("factId", Required = Required.Always)]
        public readonly long FactId;
        /// <summary>
        /// RequestId has a private setter and is assigned only by the constructor; Required.Always
        /// makes Json.NET reject it when it is missing or null.
        /// </summary>
        [JsonProperty("requestId", Required = Required.Always)]
        public string RequestId { get; private set; }

        [JsonProperty("ticker")]
        public string Ticker { get; set; }

        [JsonProperty("screenId")]
        public string ScreenId { get; set; }

        [JsonProperty("quarter")]
        public string Quarter { get; set; }

        public Fact_13FScreenShares(string requestId, string ticker, string screenId, string quarter)
        {
            // The fact ID is resolved from the runtime class name, so this class name has to stay
            // the one GetFactId knows.
            FactId = GetFactId(GetType().Name);
            this.RequestId = requestId;
            this.Ticker = ticker;
            this.ScreenId = screenId;
            this.Quarter = quarter;
        }
    }
}
