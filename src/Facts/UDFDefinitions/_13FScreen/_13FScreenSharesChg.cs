/*
 * Defines the IS_13FScreenSharesChg worksheet function and its request object. The core method
 * lets FactUdf handle the function wizard and missing authentication first; only on a null result
 * does it take a workbook id from the calling sheet's name and pass the three arguments to the
 * batch runner under this fact's enum member.
 */
using ExcelDna.Integration;
using ExcelDna.Documentation;
using RalvoNor.Addin.Excel.Facts;
using RalvoNor.Addin.Excel;
using Newtonsoft.Json;

namespace RalvoNor.Addin.Excel.Facts.UDFDefinitions._13FScreen
{
    public static class _13FScreenSharesChgClass
    {
        [ExcelFunctionDoc(
           Name = "IS_13FScreenSharesChg",
           Category = "Verity 13F Screen",
           Description = "The total change in shares of a company bought/sold by all Funds appearing in a specific 13F Screen.",
           Summary = "Full Summary Description",
           Returns = "Double",
           Remarks = "Usage Comments",
           HelpTopic = "https://docs.example/download.php?id=1195",
           IsVolatile = false,
           IsMacroType = true
        )]
        public static object _13FScreenSharesChg(
          [ExcelArgument(Description = "Enter the Ticker of the Stock Symbol - if entering directly in the formula enter with quotes, i.e. \"MFST\"")] string ticker,
          [ExcelArgument(Description = "Enter the ID of your Screen - see Help Docs for more on where to find this value on Verity")] string screenId,
          [ExcelArgument(Description = "Enter Quarter of the desired period - must be input as \"QX'YY\"")][QuarterFactParameterAttribute] string quarter
        )
        {
            return _13FScreenSharesChgCore(ticker, screenId, quarter);
        }

        private static object _13FScreenSharesChgCore(string ticker, string screenId, string quarter)
        {
            var caller = XlCall.Excel(XlCall.xlfCaller) as ExcelReference;
            var wizardResult = FactUdf.HandleFunctionWizardAndNoAuthentication(caller);
            if(wizardResult == null)
            {
                // The workbook id is capture group 1 of the application's workbook-name regex run
                // on this sheet name.
                var sheetName = (string)XlCall.Excel(XlCall.xlSheetNm, caller);
                var workbookId = RalvoNor.Addin.Excel.AddIn.GetRalvoNorApplication().WorkbookNameRegex.Match(sheetName).Groups[1].Value;
                // The order ticker, screen id, quarter matches the request constructor's
                // parameters after the request id.
                var argsArray = new object[] { ticker, screenId, quarter };
                var queryResult = FactUdf.BatchRunner.Run(workbookId, FactIdentities.FactUdfNameEnum.Fact_13FScreenSharesChg, argsArray);
                // A #N/A result is passed to ReturnHelper with a null caller, while any other
                // result, errors included, is passed with the calling cell.
                if (queryResult is ExcelError && (ExcelError) queryResult == ExcelError.ExcelErrorNA)
                {
                    return FactUdf.ReturnHelper(queryResult, null);
                }
                return FactUdf.ReturnHelper(queryResult, caller);
            }
            return wizardResult;
        }
    }

    public class Fact_13FScreenSharesChg : FactRequest
    {
        /// <summary>
        /// Both factId and requestId are Required.Always, so Json.NET rejects a null request id and
        /// a payload missing either field.
        /// </summary>
        [JsonProperty("factId", Required = Required.Always)]
        public readonly long FactId;
        [JsonProperty("requestId", Required = Required.Always)]
        public string RequestId { get; private set; }
        [JsonProperty("ticker")]
        public string Ticker { get; set; }
        [JsonProperty("screenId")]
        public string ScreenId { get; set; }
        [JsonProperty("quarter")]
        public string Quarter { get; set; }

        public Fact_13FScreenSharesChg(
          string requestId,
          string ticker,
          string screenId,
          string quarter
        ) : base()
        {
          // Keyed by the runtime class name, so renaming this class changes which fact id is
          // found; the name mirrors the enum member passed to the batch runner.
          this.FactId = FactIdentities.GetFactId(this.GetType().Name);
          this.RequestId = requestId;
          this.Ticker = ticker;
          this.ScreenId = screenId;
          this.Quarter = quarter;
        }
    }
}
