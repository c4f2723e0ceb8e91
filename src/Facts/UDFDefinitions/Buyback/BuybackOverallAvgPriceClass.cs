/*
 * Excel worksheet function returning the overall average price a company has paid for its
 * repurchased shares, together with the JSON request type for that fact. The calling cell is found
 * first, and a shared helper may return a value that is passed straight back. Otherwise a workbook
 * id is taken from the sheet name and the batch runner is called with the
 * FactBuybackOverallAvgPrice enum member and the ticker. The runner's result is run through
 * ReturnHelper, with the caller reference withheld only for #N/A.
 */
namespace RalvoNor.Addin.Excel.Facts.UDFDefinitions.Buyback
{
    using ExcelDna.Documentation;
    using ExcelDna.Integration;
    using Newtonsoft.Json;
    using PostSharp.Patterns.Diagnostics;
    using System;

    public static class BuybackOverallAvgPriceClass
    {
        /// <summary>
        /// Category groups this function with the other buyback functions in Excel's function list.
        /// </summary>
        [ExcelFunctionDoc(Name = "IS_BuybackOverallAvgPrice"
                        , Category = "Verity Buybacks"
                        , Description = "The overall average price the company the company has paid for shares since 2004."
                        , Summary = "Full Summary Description"
                        , Returns = nameof(Double)
                        , Remarks = "Usage Comments"
                        , HelpTopic = "https://help.example/download.php?id=1195"
                        , IsVolatile = false
                        , IsMacroType = true)]
        [Log(AttributeExclude = true)]
        public static object BuybackOverallAvgPrice([ExcelArgument(Description = ArgumentDescriptionConstants.TickerDescription)] String ticker)
        {
            object ret;
            var reference = XlCall.Excel(XlCall.xlfCaller) as ExcelReference;
            // A missing caller reference, null after the cast, is still handed to this helper.
            dynamic resultWizard = FactUdf.HandleFunctionWizardAndNoAuthentication(reference);

            if (resultWizard != null)
            {
                ret = resultWizard;
            }
            else
            {
                var sheetName = (String)XlCall.Excel(XlCall.xlSheetNm, reference);
                // Match is applied to the sheet name, and capture group 1 of the application's
                // pattern supplies the workbook id.
                var workbookId = AddIn.GetRalvoNorApplication().WorkbookNameRegex.Match(sheetName).Groups[1].Value;
                var arguments = new object[] { ticker };

                var batchRunResult = FactUdf.BatchRunner.Run(workbookId, FactIdentities.FactUdfNameEnum.FactBuybackOverallAvgPrice, arguments);
                // The type test comes first, so the cast to ExcelError runs only on error results.
                if ((batchRunResult is ExcelError) && ((ExcelError)batchRunResult == ExcelError.ExcelErrorNA))
                    ret = FactUdf.ReturnHelper(batchRunResult, null);
                else
                    ret = FactUdf.ReturnHelper(batchRunResult, reference);
            }

            return ret;
        }
    }

    public class FactBuybackOverallAvgPrice : FactRequest
    {
        /// <summary>
        /// FactId is readonly and is assigned once, in the constructor.
        /// </summary>
        [JsonProperty("factId", Required = Required.Always)]
        public readonly long FactId;

        [JsonProperty("requestId", Required = Required.Always)]
        public String RequestId { get; private set; }

        [JsonProperty("ticker")]
        public String Ticker { get; set; }

        public FactBuybackOverallAvgPrice(String requestId, String ticker)
        {
            // GetType().Name yields the runtime type name, which is the key FactIdentities uses to
            // find the id.
            FactId = FactIdentities.GetFactId(this.GetType().Name);
            RequestId = requestId;
            Ticker = ticker;
        }
    }
}
