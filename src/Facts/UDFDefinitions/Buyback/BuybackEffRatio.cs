/*
 * Serves the buyback efficiency ratio as an Excel function and defines the request that represents
 * it. FactUdf's guard runs first, and any non-null result it gives is returned as it is. Otherwise
 * the caller's sheet name is matched against the application's regex to get a workbook name. That
 * name, the FactBuybackEffRatio enum value and the ticker go to FactUdf.BatchRunner. The result is
 * returned through FactUdf.ReturnHelper.
 */
using ExcelDna.Documentation;
using ExcelDna.Integration;
using Newtonsoft.Json;
using PostSharp.Patterns.Diagnostics;
using System.Text.RegularExpressions;

namespace RalvoNor.Addin.Excel.Facts.UDFDefinitions.Buyback
{
    public static class BuybackEffRatioClass
    {
        /// <summary>
        /// [Log(AttributeExclude = true)] keeps this method out of PostSharp's logging aspect.
        /// IsMacroType is needed for the xlSheetNm call made on the caller reference.
        /// </summary>
        [ExcelFunctionDoc(
        Name = "IS_BuybackEffRatio",
        Category = "Northwind Buybacks",
        Description = "This metric measures the percentage of shares bought back that actually reduced the shares outstanding. A ratio of 0.50 means that for every two shares bought back, the shares outstanding was reduced by one; (-9999) indicates under review.",
        Summary = "This metric measures the percentage of shares bought back that actually reduced the shares outstanding. A ratio of 0.50 means that for every two shares bought back, the shares outstanding was reduced by one; (-9999) indicates under review.", 
        Returns = "Double",
        Remarks = "Usage Comments",
        HelpTopic = "https://downloads.example/download.php?id=1195",
        IsVolatile = false,
        IsMacroType = true)]


        [Log(AttributeExclude = true)]
        public static object BuybackEffRatio([ExcelArgument(Description = "Enter the Ticker of the Stock Symbol - if entering directly in the formula enter with quotes, i.e. \"MFST\"")] string ticker)
        {
            var caller = XlCall.Excel(XlCall.xlfCaller) as ExcelReference;
            var testresult = FactUdf.HandleFunctionWizardAndNoAuthentication(caller);
            if (testresult != null) return testresult;

            Regex regexSheetName = AddIn.GetRalvoNorApplication().WorkbookNameRegex;
            var sheetName = (string)XlCall.Excel(XlCall.xlSheetNm, caller);
            var matches = regexSheetName.Match(sheetName);
            var workbookName = matches.Groups[1].Value;
            object[] functionArgs = { ticker };
            // BatchRunner.Run gets the workbook name, this fact's enum value and the argument
            // array. The two branches below check whatever it returns, whether a value or an
            // ExcelError.
            object returnValue = FactUdf.BatchRunner.Run(workbookName, FactIdentities.FactUdfNameEnum.FactBuybackEffRatio, functionArgs);
            if (returnValue is ExcelError && returnValue.Equals(ExcelError.ExcelErrorNA))
            {
                return FactUdf.ReturnHelper(returnValue, null);
            }
            // Conformal casting - let Excel figure it out
            return FactUdf.ReturnHelper(returnValue, caller);
        }
    }

    /// <summary>
    /// Request payload for the efficiency ratio. It derives from FactRequest and adds three
    /// JSON-mapped members that identify the fact, the request and the ticker.
    /// </summary>
    public class FactBuybackEffRatio : FactRequest
    {
        [JsonProperty("factId", Required = Required.Always)]
        public readonly long FactId;

        [JsonProperty("requestId", Required = Required.Always)]
        public string RequestId { get; private set; }

        [JsonProperty("ticker", Required = Required.Default)]
        public string Ticker { get; set; }

        public FactBuybackEffRatio(string requestId, string ticker)
        {
            // GetType() is evaluated at run time, so a subclass would look up its own name rather
            // than FactBuybackEffRatio.
            FactId = FactIdentities.GetFactId(GetType().Name);
            RequestId = requestId;
            Ticker = ticker;
        }
    }
}
