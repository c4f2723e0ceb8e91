/*
 * Defines the Excel function that returns a fund's name for a given rptcik, together with the JSON
 * request object for that fact. It uses the same caller check, workbook lookup and batch run as
 * the other fund functions, but with a one-element argument array.
 */
using ExcelDna.Documentation;
using ExcelDna.Integration;
using Newtonsoft.Json;
using PostSharp.Extensibility;
using Microsoft.VisualBasic;


namespace RalvoNor.Addin.Excel.Facts.UDFDefinitions.Fund
{
    public static class FundNameClass
    {
        [ExcelFunctionDoc(Name = "IS_FundName",
        Category = "Verity Fund",
        Description = "The name of the Fund; can be used to confirm you have the correct RPTCIK - includes a link to the Fund page on Verity.",
        Summary = "Full Summary Description",
        Returns = "String",
        Remarks = "Usage Comments",
        HelpTopic = "https://help.fundfacts.example/download.php?id=1195",
        IsVolatile = false,
        IsMacroType = true)]
        public static object FundName(
            [ExcelArgument(Description = "Enter the ID of the Insider or Fund - see Help Docs for more on where to find this value on Verity")] string rptcik)
        {

            ExcelReference caller = XlCall.Excel(XlCall.xlfCaller) as ExcelReference;
            // A non-null response from the shared handler ends the call before any sheet lookup or
            // batch run.
            object response = FactUdf.HandleFunctionWizardAndNoAuthentication(caller);
            if (response != null) return response;


            string sheetName = (string)XlCall.Excel(XlCall.xlSheetNm, caller);
            string workbookName = AddIn.GetRalvoNorApplication().WorkbookNameRegex.Match(sheetName).Groups[1].Value;

            // A single argument, matching the constructor's only parameter after requestId.
            object[] args = new object[] { rptcik};
            object result = FactUdf.BatchRunner.Run(workbookName, FactIdentities.FactUdfNameEnum.FactFundName, args);

            if (result is ExcelError error && error == ExcelError.ExcelErrorNA)
            {
                return FactUdf.ReturnHelper(result, null);
            }
            return FactUdf.ReturnHelper(result, caller);

        }
    }

    public class FactFundName : FactRequest
    {
        /// <summary>
        /// Set once in the constructor from the runtime class name. Required.Always makes Json.NET
        /// reject JSON that lacks factId.
        /// </summary>
        [JsonProperty("factId", Required = Required.Always)]
        public readonly long FactId;

        /// <summary>
        /// The private setter means only the constructor assigns this in code. Json.NET rejects a
        /// null or missing requestId.
        /// </summary>
        [JsonProperty("requestId", Required = Required.Always)]
        public string RequestId { get; private set; }

        [JsonProperty("rptcik")]
        public string Rptcik { get; set; }


        public FactFundName(string requestId, string rptcik)
        {
            FactId = FactIdentities.GetFactId(this.GetType().Name);
            RequestId = requestId;
            Rptcik = rptcik;
        }
    }
}
