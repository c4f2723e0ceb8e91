/*
 * Exposes the four-quarter buyback share count as an Excel worksheet function and defines the
 * request object that describes it. The function finds its calling cell and lets FactUdf return
 * early while the Function Wizard is open or the user is not authenticated. It then takes a
 * workbook name from the caller's sheet name and passes the ticker to FactUdf.BatchRunner under
 * this fact's enum value. FactBuyback4QtrShares is the JSON payload type, and its id is looked up
 * from its own class name.
 */
using ExcelDna.Documentation;
using ExcelDna.Integration;
using Newtonsoft.Json;
using PostSharp.Patterns.Diagnostics;
using System.Text.RegularExpressions;

namespace RalvoNor.Addin.Excel.Facts.UDFDefinitions.Buyback
{
    public static class Buyback4QtrSharesClass
    {
        [ExcelFunctionDoc(
        Name = "IS_Buyback4QtrShares",
        Category = "Northwind Buybacks",
        Description = "The total shares repurchased within the latest four calendar quarters.",
        Summary = "Full Summary Description",
        Returns = "Double",
        Remarks = "Usage Comments",
        HelpTopic = "https://downloads.example/download.php?id=1195",
        IsVolatile = false,
        IsMacroType = true)]


        [Log(AttributeExclude = true)]
        public static object Buyback4QtrShares([ExcelArgument(Description = "Enter the Ticker of the Stock Symbol - if entering directly in the formula enter with quotes, i.e. \"MFST\"")] string ticker)
        {
            // xlfCaller gives an ExcelReference only when the function is called from a cell; for
            // any other kind of caller the as cast leaves caller null.
            var caller = XlCall.Excel(XlCall.xlfCaller) as ExcelReference;
            var testresult = FactUdf.HandleFunctionWizardAndNoAuthentication(caller);
            if (testresult != null) return testresult;

            Regex regexSheetName = AddIn.GetRalvoNorApplication().WorkbookNameRegex;
            var sheetName = (string)XlCall.Excel(XlCall.xlSheetNm, caller);
            // xlSheetNm returns Excel's bracketed form, such as "[Book1.xlsx]Sheet1". Group 1 of
            // the configured regex is used as the workbook name, and a failed match leaves it as
            // an empty string.
            var matches = regexSheetName.Match(sheetName);
            var workbookName = matches.Groups[1].Value;
            object[] functionArgs = { ticker };
            object returnValue = FactUdf.BatchRunner.Run(workbookName, FactIdentities.FactUdfNameEnum.FactBuyback4QtrShares, functionArgs);
            if (returnValue is ExcelError && returnValue.Equals(ExcelError.ExcelErrorNA))
            {
                return FactUdf.ReturnHelper(returnValue, null);
            }
            // Conformal casting - let Excel figure it out
            return FactUdf.ReturnHelper(returnValue, caller);
        }
    }

    public class FactBuyback4QtrShares : FactRequest
    {
        [JsonProperty("factId", Required = Required.Always)]
        public readonly long FactId;

        [JsonProperty("requestId", Required = Required.Always)]
        public string RequestId { get; private set; }

        [JsonProperty("ticker", Required = Required.Default)]
        public string Ticker { get; set; }

        public FactBuyback4QtrShares(string requestId, string ticker)
        {
            // The id is looked up by the runtime type name, so renaming this class changes which
            // fact id it gets.
            FactId = FactIdentities.GetFactId(GetType().Name);
            RequestId = requestId;
            Ticker = ticker;
        }
    }
}
