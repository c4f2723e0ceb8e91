/*
 * Implements the worksheet function that returns the value of a company's stake held by a fund in
 * a quarter, for a given holding class. The function finds the calling cell and returns early with
 * any wizard/authentication result. Otherwise it takes the workbook key from the sheet name and
 * sends ticker, fund identifier, quarter and class type, in that order, to the batch runner under
 * FactFundValue. FactFundValue is the matching JSON request, with the same four values plus a fact
 * id and request id. The quarter is required here, while the class type is optional with a
 * worksheet default of "E".
 */
using ExcelDna.Integration;
using RalvoNor.Addin.Excel.Facts;
using System;
using Newtonsoft.Json;
using System.ComponentModel;
using ExcelDna.Documentation;
using static RalvoNor.Addin.Excel.Facts.UDFDefinitions.FactIdentities;

namespace RalvoNor.Addin.Excel.Facts.UDFDefinitions.Fund
{
    public static class FundValueClass
    {
        [ExcelFunctionDoc(
            Name = "IS_FundValue",
            Category = "Verity Fund",
            Description = @"The value of the company owned by the Fund calculated by taking the number of shares * the stock's close price on the quarter end.",
            Summary = "Full Summary Description",
            Returns = "Double",
            Remarks = "Usage Comments",
            HelpTopic = "https://help.example/download.php?id=1195",
            IsVolatile = false,
            IsMacroType = true
            )]
        public static object FundValue(
            [ExcelArgument(Description = @"Enter the Ticker of the Stock Symbol - if entering directly in the formula enter with quotes, i.e. ""MFST""")] string ticker,
            [ExcelArgument(Description = @"Enter the ID of the Insider or Fund - see Help Docs for more on where to find this value on Verity")] string rptcik,
            [ExcelArgument(Description = @"Enter Quarter of the desired period - must be input as ""QX'YY""")][QuarterFactParameter] string quarter,
            [ExcelArgument(Description = @"The type of holding: enter ""e"" for Equity(default); ""p"" for Put; ""c"" for Call.")][OptionalFactParameter(Default = "E")] string classtype
            )
        {

            // The calling cell serves two later steps: finding the sheet name and shaping the
            // returned value.
            var reference = (XlCall.Excel(XlCall.xlfCaller) as ExcelReference);
            // A non-null result here short-circuits the call, so nothing is sent to the batch
            // runner.
            var wizardResult = FactUdf.HandleFunctionWizardAndNoAuthentication(reference);
            if (wizardResult != null)
            {
                return wizardResult;
            }

            var sheetName = (string)XlCall.Excel(XlCall.xlSheetNm, reference);
            // The workbook key is group 1 of the regex match on the sheet name, or an empty string
            // when there is no match.
            var workbookName = AddIn.GetRalvoNorApplication().WorkbookNameRegex.Match(sheetName).Groups[1].Value;

            // Order must line up with the request constructor after requestId: ticker, rptcik,
            // quarter, classtype.
            var args = new object[]
    {ticker, rptcik, quarter, classtype};


            var result = FactUdf.BatchRunner.Run(workbookName, FactUdfNameEnum.FactFundValue, args);

            // For #N/A, ReturnHelper receives a null reference instead of the caller's cell.
            if (result is ExcelError && (ExcelError)result == ExcelError.ExcelErrorNA)
            {
                return FactUdf.ReturnHelper(result, null);
            }

            return FactUdf.ReturnHelper(result, reference);

        }
    }


    public class FactFundValue : FactRequest
    {

        /// <summary>
        /// Required.Always makes Json.NET insist on this member being present in the JSON.
        /// </summary>
        [JsonProperty("factId", Required = Required.Always)]
        public readonly long FactId;

        [JsonProperty("requestId", Required = Required.Always)]
        public string RequestId { get; private set; }


        [JsonProperty("ticker")]
        public string Ticker { get; set; }


        [JsonProperty("rptcik")]
        public string Rptcik { get; set; }


        [JsonProperty("quarter")]
        public string Quarter { get; set; }


        /// <summary>
        /// Empty string is declared as this property's default value for Json.NET.
        /// </summary>
        [DefaultValue("")]
        [JsonProperty("classtype")]
        public string Classtype { get; set; }



        public FactFundValue(string requestId, string ticker, string rptcik, string quarter, string classtype)
        {
            // The fact id comes from the runtime type name, so renaming the class changes the
            // lookup.
            FactId = GetFactId(this.GetType().Name);
            RequestId = requestId;
            Ticker = ticker;
            Rptcik = rptcik;
            Quarter = quarter;
            Classtype = classtype;

        }
    }
}
