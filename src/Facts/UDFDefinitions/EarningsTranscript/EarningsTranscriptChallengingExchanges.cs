/*
 * Implements the worksheet function that reports how many challenging exchanges a ticker's
 * earnings transcript has, optionally for one quarter. The function finds the calling cell and
 * returns early from the wizard/authentication helper. Otherwise it takes the workbook key from
 * the sheet name and hands the ticker and quarter to the shared batch runner under the
 * FactEarningsTranscriptChallengingExchanges enum member.
 * FactEarningsTranscriptChallengingExchanges is the JSON request carrying those same values with a
 * fact id and request id.
 */
using ExcelDna.Integration;
using System;
using Newtonsoft.Json;
using System.ComponentModel;
using ExcelDna.Documentation;
using System.Runtime.CompilerServices;
using static RalvoNor.Addin.Excel.Facts.UDFDefinitions.FactIdentities;
using RalvoNor.Addin.Excel.Facts.ArrayResizer;

namespace RalvoNor.Addin.Excel.Facts.UDFDefinitions.EarningsTranscript
{
    public static class EarningsTranscriptChallengingExchangesClass
    {
        [ExcelFunctionDoc(
            Name = "IS_EarningsTranscriptChallengingExchanges",
            Category = "Verity Earnings Transcript",
            Description = @"Number of challenging exchanges in the Transcript. If FiscalQuarter is not specified it returns the most recent.",
            Summary = "Full Summary Description",
            Returns = "String",
            Remarks = "Usage Comments",
            HelpTopic = "https://help.example/download.php?id=1195",
            IsVolatile = false,
            IsMacroType = true
            )]
        public static object EarningsTranscriptChallengingExchanges(
            [ExcelArgument(Description = @"Enter the Ticker of the Stock Symbol - if entering directly in the formula enter with quotes, i.e. ""MFST""")] string ticker,
            [ExcelArgument(Description = @"Enter Quarter of the desired period - must be input as ""QX'YY""")][OptionalFactParameter][QuarterFactParameter] string quarter
            )
        {

            // xlfCaller gives the calling cell. The `as` cast yields null when the caller is not a
            // range, and this reference is reused for the sheet name and the final return.
            var reference = (XlCall.Excel(XlCall.xlfCaller) as ExcelReference);
            // A non-null helper result is returned unchanged, so no request is queued in that
            // state.
            var wizardResult = FactUdf.HandleFunctionWizardAndNoAuthentication(reference);
            if (wizardResult != null)
            {
                return wizardResult;
            }

            var sheetName = (string)XlCall.Excel(XlCall.xlSheetNm, reference);
            // Group 1 of the add-in's regex, applied to the sheet name, is the workbook key. With
            // no match, Value is an empty string.
            var workbookName = AddIn.GetRalvoNorApplication().WorkbookNameRegex.Match(sheetName).Groups[1].Value;

            // Argument order matches the request constructor's parameters after requestId.
            var args = new object[]
    {ticker, quarter};


            var result = FactUdf.BatchRunner.Run(workbookName, FactUdfNameEnum.FactEarningsTranscriptChallengingExchanges, args);

            // #N/A goes through ReturnHelper with a null reference instead of the caller's cell.
            if (result is ExcelError && (ExcelError)result == ExcelError.ExcelErrorNA)
            {
                return FactUdf.ReturnHelper(result, null);
            }

            // Unlike the #N/A path, the helper's output is passed through ArrayResizer.Resize
            // before returning.
            return ArrayResizer.ArrayResizer.Resize(FactUdf.ReturnHelper(result, reference));

        }
    }


    public class FactEarningsTranscriptChallengingExchanges : FactRequest
    {

        /// <summary>
        /// Required.Always makes Json.NET demand this property when reading or writing the JSON.
        /// </summary>
        [JsonProperty("factId", Required = Required.Always)]
        public readonly long FactId;

        [JsonProperty("requestId", Required = Required.Always)]
        public string RequestId { get; private set; }


        [JsonProperty("ticker")]
        public string Ticker { get; set; }


        /// <summary>
        /// The quarter is optional on the worksheet, and empty string is declared as its default
        /// value.
        /// </summary>
        [DefaultValue("")]
        [JsonProperty("quarter")]
        public string Quarter { get; set; }



        public FactEarningsTranscriptChallengingExchanges(string requestId, string ticker, string quarter)
        {
            // The id is looked up by the runtime type name, so renaming this class changes which
            // fact id is found.
            FactId = GetFactId(this.GetType().Name);
            RequestId = requestId;
            Ticker = ticker;
            Quarter = quarter;

        }
    }
}
