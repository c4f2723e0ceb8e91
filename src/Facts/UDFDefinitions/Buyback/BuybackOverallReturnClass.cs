/*
 * Excel worksheet function returning the percentage change of a company's average buyback price
 * against the previous close, plus the JSON request type for that fact. It resolves its calling
 * cell, returns any non-null answer from a shared helper unchanged, and otherwise reads the sheet
 * name to get a workbook id. The batch runner receives that id, the FactBuybackOverallReturn enum
 * member and the ticker. ReturnHelper then formats the result, receiving the caller reference for
 * everything except #N/A.
 */
namespace RalvoNor.Addin.Excel.Facts.UDFDefinitions.Buyback
{
    using ExcelDna.Documentation;
    using ExcelDna.Integration;
    using Newtonsoft.Json;
    using PostSharp.Patterns.Diagnostics;
    using System;

    public static class BuybackOverallReturnClass
    {
        [ExcelFunctionDoc(Name = "IS_BuybackOverallReturn"
                        , Category = "Verity Buybacks"
                        , Description = "The percentage change of the company’s average buyback price versus yesterday’s close."
                        , Summary = "Full Summary Description"
                        , Returns = nameof(Double)
                        , Remarks = "Usage Comments"
                        , HelpTopic = "https://help.example/download.php?id=1195"
                        , IsVolatile = false
                        , IsMacroType = true)]
        [Log(AttributeExclude = true)]
        public static object BuybackOverallReturn([ExcelArgument(Description = ArgumentDescriptionConstants.TickerDescription)] String ticker)
        {
            object ret;
            var reference = XlCall.Excel(XlCall.xlfCaller) as ExcelReference;
            // Declared dynamic, so the null test below accepts whatever type the helper returns.
            dynamic resultWizard = FactUdf.HandleFunctionWizardAndNoAuthentication(reference);

            if (resultWizard != null)
            {
                ret = resultWizard;
            }
            else
            {
                // xlSheetNm needs the caller reference, which is why the function is registered as
                // macro type.
                var sheetName = (String)XlCall.Excel(XlCall.xlSheetNm, reference);
                var workbookId = AddIn.GetRalvoNorApplication().WorkbookNameRegex.Match(sheetName).Groups[1].Value;
                var arguments = new object[] { ticker };

                var batchRunResult = FactUdf.BatchRunner.Run(workbookId, FactIdentities.FactUdfNameEnum.FactBuybackOverallReturn, arguments);
                // #N/A is the one result that goes to ReturnHelper without the calling cell.
                if ((batchRunResult is ExcelError) && ((ExcelError)batchRunResult == ExcelError.ExcelErrorNA))
                    ret = FactUdf.ReturnHelper(batchRunResult, null);
                else
                    ret = FactUdf.ReturnHelper(batchRunResult, reference);
            }

            return ret;
        }
    }

    public class FactBuybackOverallReturn : FactRequest
    {
        [JsonProperty("factId", Required = Required.Always)]
        public readonly long FactId;

        [JsonProperty("requestId", Required = Required.Always)]
        public String RequestId { get; private set; }

        /// <summary>
        /// Ticker has no Required setting, so Json.NET accepts a request without it, unlike factId
        /// and requestId.
        /// </summary>
        [JsonProperty("ticker")]
        public String Ticker { get; set; }

        public FactBuybackOverallReturn(String requestId, String ticker)
        {
            // The class name doubles as the id lookup key, so this class name must match an entry
            // known to FactIdentities.
            FactId = FactIdentities.GetFactId(this.GetType().Name);
            RequestId = requestId;
            Ticker = ticker;
        }
    }
}
