/*
 * Publishes the four-quarter buyback dollar value as an Excel function and declares the matching
 * request payload. A call starts at the calling cell and passes FactUdf's wizard and
 * authentication check. It then gets the workbook name from the sheet name and runs through
 * FactUdf.BatchRunner, keyed by FactBuyback4QtrValue, with the ticker as its only argument. The
 * result goes back to the cell through FactUdf.ReturnHelper.
 */
using ExcelDna.Documentation;
using ExcelDna.Integration;
using Newtonsoft.Json;
using PostSharp.Patterns.Diagnostics;
using System.Text.RegularExpressions;

namespace RalvoNor.Addin.Excel.Facts.UDFDefinitions.Buyback
{
    public static class Buyback4QtrValueClass
    {
        [ExcelFunctionDoc(
        Name = "IS_Buyback4QtrValue",
        Category = "Northwind Buybacks",
        Description = "The total dollar value repurchased within the latest four calendar quarters.",
        Summary = "Full Summary Description",
        Returns = "Double",
        Remarks = "Usage Comments",
        HelpTopic = "https://downloads.example/download.php?id=1195",
        IsVolatile = false,
        IsMacroType = true)]


        [Log(AttributeExclude = true)]
        public static object Buyback4QtrValue([ExcelArgument(Description = "Enter the Ticker of the Stock Symbol - if entering directly in the formula enter with quotes, i.e. \"MFST\"")] string ticker)
        {
            var caller = XlCall.Excel(XlCall.xlfCaller) as ExcelReference;
            var testresult = FactUdf.HandleFunctionWizardAndNoAuthentication(caller);
            // When the check returns a non-null value, that value becomes the cell result and no
            // batch request is made.
            if (testresult != null) return testresult;

            Regex regexSheetName = AddIn.GetRalvoNorApplication().WorkbookNameRegex;
            var sheetName = (string)XlCall.Excel(XlCall.xlSheetNm, caller);
            var matches = regexSheetName.Match(sheetName);
            var workbookName = matches.Groups[1].Value;
            object[] functionArgs = { ticker };
            object returnValue = FactUdf.BatchRunner.Run(workbookName, FactIdentities.FactUdfNameEnum.FactBuyback4QtrValue, functionArgs);
            // #N/A is passed to ReturnHelper with a null caller. Every other result, including
            // other Excel errors, is passed with the caller reference.
            if (returnValue is ExcelError && returnValue.Equals(ExcelError.ExcelErrorNA))
            {
                return FactUdf.ReturnHelper(returnValue, null);
            }
            // Conformal casting - let Excel figure it out
            return FactUdf.ReturnHelper(returnValue, caller);
        }
    }

    public class FactBuyback4QtrValue : FactRequest
    {
        /// <summary>
        /// factId and requestId are both Required.Always, so Newtonsoft rejects a payload that
        /// lacks either one. ticker uses Required.Default and may be missing or null.
        /// </summary>
        [JsonProperty("factId", Required = Required.Always)]
        public readonly long FactId;

        [JsonProperty("requestId", Required = Required.Always)]
        public string RequestId { get; private set; }

        [JsonProperty("ticker", Required = Required.Default)]
        public string Ticker { get; set; }

        public FactBuyback4QtrValue(string requestId, string ticker)
        {
            FactId = FactIdentities.GetFactId(GetType().Name);
            RequestId = requestId;
            Ticker = ticker;
        }
    }
}
