/*
 * Excel worksheet function that returns the number of shares a company bought in its latest
 * buyback quarter, paired with the JSON request type that carries the same lookup. The function
 * first finds its calling cell and lets a shared helper answer; any non-null answer is returned as
 * is. Otherwise it takes a workbook id from the caller's sheet name and hands the ticker to the
 * shared batch runner. The runner's result goes through ReturnHelper, which receives the caller
 * reference for every result except #N/A.
 */
namespace RalvoNor.Addin.Excel.Facts.UDFDefinitions.Buyback
{
    using ExcelDna.Documentation;
    using ExcelDna.Integration;
    using Newtonsoft.Json;
    using PostSharp.Patterns.Diagnostics;
    using System;

    public static class BuybackLastSharesClass
    {
        /// <summary>
        /// IsMacroType registers the function as macro-sheet equivalent, which Excel requires
        /// before xlSheetNm may be called on the caller reference below.
        /// </summary>
        [ExcelFunctionDoc(Name = "IS_BuybackLastShares"
                        , Category = "Verity Buybacks"
                        , Description = "The number of shares bought in most recent quarterly buyback. The quarter referenced is specific to each company. For example, MSFT repurchased shares in Q3'16 while Company XYZ has not repurchased shares since Q1'14."
                        , Summary = "Full Summary Description"
                        , Returns = nameof(Double)
                        , Remarks = "Usage Comments"
                        , HelpTopic = "https://help.example/download.php?id=1195"
                        , IsVolatile = false
                        , IsMacroType = true)]
        [Log(AttributeExclude = true)]
        public static object BuybackLastShares([ExcelArgument(Description = ArgumentDescriptionConstants.TickerDescription)] String ticker)
        {
            object ret;
            // xlfCaller yields the cell running the formula; the as-cast gives null when the
            // caller is not a range reference.
            var reference = XlCall.Excel(XlCall.xlfCaller) as ExcelReference;
            dynamic resultWizard = FactUdf.HandleFunctionWizardAndNoAuthentication(reference);

            if (resultWizard != null)
            {
                ret = resultWizard;
            }
            else
            {
                var sheetName = (String)XlCall.Excel(XlCall.xlSheetNm, reference);
                // Capture group 1 of the application's workbook-name pattern, applied to the sheet
                // name, becomes the workbook id handed to the batch runner.
                var workbookId = AddIn.GetRalvoNorApplication().WorkbookNameRegex.Match(sheetName).Groups[1].Value;
                var arguments = new object[] { ticker };

                var batchRunResult = FactUdf.BatchRunner.Run(workbookId, FactIdentities.FactUdfNameEnum.FactBuybackLastShares, arguments);
                // Only #N/A is passed on without the caller reference; other errors and normal
                // values keep it.
                if ((batchRunResult is ExcelError) && ((ExcelError)batchRunResult == ExcelError.ExcelErrorNA))
                    ret = FactUdf.ReturnHelper(batchRunResult, null);
                else
                    ret = FactUdf.ReturnHelper(batchRunResult, reference);
            }

            return ret;
        }
    }

    public class FactBuybackLastShares : FactRequest
    {
        [JsonProperty("factId", Required = Required.Always)]
        public readonly long FactId;

        /// <summary>
        /// Required.Always makes Json.NET reject a missing or null requestId.
        /// </summary>
        [JsonProperty("requestId", Required = Required.Always)]
        public String RequestId { get; private set; }

        [JsonProperty("ticker")]
        public String Ticker { get; set; }

        public FactBuybackLastShares(String requestId, String ticker)
        {
            // The id is looked up by the runtime class name, so renaming this class changes which
            // fact id the request carries.
            FactId = FactIdentities.GetFactId(this.GetType().Name);
            RequestId = requestId;
            Ticker = ticker;
        }
    }
}
