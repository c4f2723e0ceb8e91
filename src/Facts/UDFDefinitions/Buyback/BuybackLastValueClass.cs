/*
 * Excel worksheet function that returns the dollar value of a company's latest quarterly buyback,
 * alongside the JSON request type for that fact. After resolving the calling cell, a shared helper
 * may supply the result outright. When it does not, the sheet name yields a workbook id, and the
 * batch runner is asked for the FactBuybackLastValue fact with the ticker as its only argument.
 * ReturnHelper shapes the runner's result, getting the caller reference unless the result is #N/A.
 */
namespace RalvoNor.Addin.Excel.Facts.UDFDefinitions.Buyback
{
    using ExcelDna.Documentation;
    using ExcelDna.Integration;
    using Newtonsoft.Json;
    using PostSharp.Patterns.Diagnostics;
    using System;

    public static class BuybackLastValueClass
    {
        [ExcelFunctionDoc(Name = "IS_BuybackLastValue"
                        , Category = "Verity Buybacks"
                        , Description = "The dollar value bought in the most recent quarterly buyback."
                        , Summary = "Full Summary Description"
                        , Returns = nameof(Double)
                        , Remarks = "Usage Comments"
                        , HelpTopic = "https://help.example/download.php?id=1195"
                        , IsVolatile = false
                        , IsMacroType = true)]
        [Log(AttributeExclude = true)]
        public static object BuybackLastValue([ExcelArgument(Description = ArgumentDescriptionConstants.TickerDescription)] String ticker)
        {
            object ret;
            var reference = XlCall.Excel(XlCall.xlfCaller) as ExcelReference;
            // A non-null value here ends the call: no sheet name is read and nothing is sent to
            // the batch runner.
            dynamic resultWizard = FactUdf.HandleFunctionWizardAndNoAuthentication(reference);

            if (resultWizard != null)
            {
                ret = resultWizard;
            }
            else
            {
                var sheetName = (String)XlCall.Excel(XlCall.xlSheetNm, reference);
                var workbookId = AddIn.GetRalvoNorApplication().WorkbookNameRegex.Match(sheetName).Groups[1].Value;
                // The argument array holds just the ticker, matching the single Ticker field of
                // the request class below.
                var arguments = new object[] { ticker };

                // The enum member used here has the same name as the request class in this file.
                var batchRunResult = FactUdf.BatchRunner.Run(workbookId, FactIdentities.FactUdfNameEnum.FactBuybackLastValue, arguments);
                // #N/A reaches ReturnHelper with a null reference, while all other results carry
                // the calling cell.
                if ((batchRunResult is ExcelError) && ((ExcelError)batchRunResult == ExcelError.ExcelErrorNA))
                    ret = FactUdf.ReturnHelper(batchRunResult, null);
                else
                    ret = FactUdf.ReturnHelper(batchRunResult, reference);
            }

            return ret;
        }
    }

    public class FactBuybackLastValue : FactRequest
    {
        [JsonProperty("factId", Required = Required.Always)]
        public readonly long FactId;

        [JsonProperty("requestId", Required = Required.Always)]
        public String RequestId { get; private set; }

        [JsonProperty("ticker")]
        public String Ticker { get; set; }

        public FactBuybackLastValue(String requestId, String ticker)
        {
            // FactId is set from the class name at construction, so every instance of this type
            // carries the same id.
            FactId = FactIdentities.GetFactId(this.GetType().Name);
            RequestId = requestId;
            Ticker = ticker;
        }
    }
}
