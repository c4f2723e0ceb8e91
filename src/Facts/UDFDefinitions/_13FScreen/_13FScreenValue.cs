/*
 * Declares the IS_13FScreenValue worksheet function and the request type built for it. Its core
 * method first asks FactUdf to handle the function wizard and missing authentication; only when
 * that gives null does it read a workbook id from the caller's sheet name and send ticker, screen
 * id and quarter to the batch runner as this fact.
 */
using ExcelDna.Integration;
using ExcelDna.Documentation;
using RalvoNor.Addin.Excel.Facts;
using RalvoNor.Addin.Excel;
using Newtonsoft.Json;

namespace RalvoNor.Addin.Excel.Facts.UDFDefinitions._13FScreen
{
    public static class _13FScreenValueClass
    {
        [ExcelFunctionDoc(
           Name = "IS_13FScreenValue",
           Category = "Verity 13F Screen",
           Description = "The total value of a company owned by all Funds appearing in a specific 13F Screen.",
           Summary = "Full Summary Description",
           Returns = "Double",
           Remarks = "Usage Comments",
           HelpTopic = "https://docs.example/download.php?id=1195",
           IsVolatile = false,
           IsMacroType = true
        )]
        public static object _13FScreenValue(
          [ExcelArgument(Description = "Enter the Ticker of the Stock Symbol - if entering directly in the formula enter with quotes, i.e. \"MFST\"")] string ticker,
          [ExcelArgument(Description = "Enter the ID of your Screen - see Help Docs for more on where to find this value on Verity")] string screenId,
          [ExcelArgument(Description = "Enter Quarter of the desired period - must be input as \"QX'YY\"")][QuarterFactParameterAttribute] string quarter
        )
        {
            return _13FScreenValueCore(ticker, screenId, quarter);
        }

        private static object _13FScreenValueCore(string ticker, string screenId, string quarter)
        {
            var caller = XlCall.Excel(XlCall.xlfCaller) as ExcelReference;
            var wizardResult = FactUdf.HandleFunctionWizardAndNoAuthentication(caller);
            if(wizardResult == null)
            {
                // Group 1 of the application's workbook-name regex, matched against this sheet
                // name, becomes the workbook id.
                var sheetName = (string)XlCall.Excel(XlCall.xlSheetNm, caller);
                var workbookId = RalvoNor.Addin.Excel.AddIn.GetRalvoNorApplication().WorkbookNameRegex.Match(sheetName).Groups[1].Value;
                // Same order as the request constructor's parameters following the request id.
                var argsArray = new object[] { ticker, screenId, quarter };
                var queryResult = FactUdf.BatchRunner.Run(workbookId, FactIdentities.FactUdfNameEnum.Fact_13FScreenValue, argsArray);
                // Only #N/A goes to ReturnHelper without the calling cell; every other result,
                // other errors too, keeps the caller reference.
                if (queryResult is ExcelError && (ExcelError) queryResult == ExcelError.ExcelErrorNA)
                {
                    return FactUdf.ReturnHelper(queryResult, null);
                }
                return FactUdf.ReturnHelper(queryResult, caller);
            }
            return wizardResult;
        }
    }

    public class Fact_13FScreenValue : FactRequest
    {
        /// <summary>
        /// factId and requestId are Required.Always, so Json.NET will not write a null request id
        /// or read a payload lacking either.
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

        public Fact_13FScreenValue(
          string requestId,
          string ticker,
          string screenId,
          string quarter
        ) : base()
        {
          // Looked up by the runtime class name, which matches the enum member used at the batch
          // runner; renaming the class changes the id found.
          this.FactId = FactIdentities.GetFactId(this.GetType().Name);
          this.RequestId = requestId;
          this.Ticker = ticker;
          this.ScreenId = screenId;
          this.Quarter = quarter;
        }
    }
}
