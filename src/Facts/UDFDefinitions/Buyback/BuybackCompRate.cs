/*
 * Provides the buyback completion rate as an Excel function and the request type sent for it. When
 * the function is called, FactUdf first gets a chance to answer for the Function Wizard or an
 * unauthenticated session. Otherwise the workbook name comes from the calling sheet's name, and
 * the ticker is batched through FactUdf.BatchRunner under FactBuybackCompRate. #N/A is returned
 * without a caller reference, and other results are returned with it.
 */
using ExcelDna.Documentation;
using ExcelDna.Integration;
using Newtonsoft.Json;
using PostSharp.Patterns.Diagnostics;
using System.Text.RegularExpressions;

namespace RalvoNor.Addin.Excel.Facts.UDFDefinitions.Buyback
{
    public static class BuybackCompRateClass
    {
        /// <summary>
        /// IsMacroType is set because the body calls xlSheetNm on the caller's reference, and
        /// Excel-DNA allows that only in macro-type functions. With IsVolatile false, the cell
        /// recalculates only when its inputs change.
        /// </summary>
        [ExcelFunctionDoc(
        Name = "IS_BuybackCompRate",
        Category = "Northwind Buybacks",
        Description = "This metric shows the percentage of the total buyback authorization that has been utilized. A value of 90% means that the company has bought back 90% of its buyback authorization since 2004. A lower completion rate is not necessarily a negative view.",
        Summary = "This metric shows the percentage of the total buyback authorization that has been utilized. A value of 90% means that the company has bought back 90% of its buyback authorization since 2004. A lower completion rate is not necessarily a negative view.",
        Returns = "Double",
        Remarks = "Usage Comments",
        HelpTopic = "https://downloads.example/download.php?id=1195",
        IsVolatile = false,
        IsMacroType = true)]


        [Log(AttributeExclude = true)]
        public static object BuybackCompRate([ExcelArgument(Description = "Enter the Ticker of the Stock Symbol - if entering directly in the formula enter with quotes, i.e. \"MFST\"")] string ticker)
        {
            var caller = XlCall.Excel(XlCall.xlfCaller) as ExcelReference;
            var testresult = FactUdf.HandleFunctionWizardAndNoAuthentication(caller);
            if (testresult != null) return testresult;

            Regex regexSheetName = AddIn.GetRalvoNorApplication().WorkbookNameRegex;
            var sheetName = (string)XlCall.Excel(XlCall.xlSheetNm, caller);
            var matches = regexSheetName.Match(sheetName);
            var workbookName = matches.Groups[1].Value;
            // The array holds only the ticker, which matches the one argument besides requestId
            // that FactBuybackCompRate's constructor takes.
            object[] functionArgs = { ticker };
            object returnValue = FactUdf.BatchRunner.Run(workbookName, FactIdentities.FactUdfNameEnum.FactBuybackCompRate, functionArgs);
            if (returnValue is ExcelError && returnValue.Equals(ExcelError.ExcelErrorNA))
            {
                return FactUdf.ReturnHelper(returnValue, null);
            }
            // Conformal casting - let Excel figure it out
            return FactUdf.ReturnHelper(returnValue, caller);
        }
    }

    public class FactBuybackCompRate : FactRequest
    {
        [JsonProperty("factId", Required = Required.Always)]
        public readonly long FactId;

        [JsonProperty("requestId", Required = Required.Always)]
        public string RequestId { get; private set; }

        [JsonProperty("ticker", Required = Required.Default)]
        public string Ticker { get; set; }

        /// <summary>
        /// requestId is supplied by whoever constructs the request and can be set only here because
        /// its setter is private. FactId is readonly and is also fixed at construction.
        /// </summary>
        public FactBuybackCompRate(string requestId, string ticker)
        {
            FactId = FactIdentities.GetFactId(GetType().Name);
            RequestId = requestId;
            Ticker = ticker;
        }
    }
}
