/*
 * Implements the worksheet function that returns a fund's type for a given identifier. The
 * function finds the calling cell, returns any wizard/authentication result at once, and otherwise
 * takes the workbook key from the sheet name. It then passes the single identifier to the shared
 * batch runner under FactFundType. FactFundType is the JSON request body holding that identifier
 * with a fact id and request id.
 */
using ExcelDna.Integration;
using System;
using Newtonsoft.Json;
using ExcelDna.Documentation;
using static RalvoNor.Addin.Excel.Facts.UDFDefinitions.FactIdentities;

namespace RalvoNor.Addin.Excel.Facts.UDFDefinitions.Fund
{
    public static class FundTypeClass
    {
        [ExcelFunctionDoc(
            Name = "IS_FundType",
            Category = "Verity Fund",
            Description = @"The type of fund as determined by our Research Team using the following key: H = Hedge, A = Advisor, M = Mutual",
            Summary = "Full Summary Description",
            Returns = "String",
            Remarks = "Usage Comments",
            HelpTopic = "https://help.example/download.php?id=1195",
            IsVolatile = false,
            IsMacroType = true
            )]
        public static object FundType(
            [ExcelArgument(Description = @"Enter the ID of the Insider or Fund - see Help Docs for more on where to find this value on Verity")] string rptcik)
        {
            // The caller reference is needed both to read the sheet name and for ReturnHelper, so
            // it is obtained before anything else.
            var reference = (XlCall.Excel(XlCall.xlfCaller) as ExcelReference);
            // When the helper returns something, that value becomes the cell result and the batch
            // runner is never called.
            var wizardResult = FactUdf.HandleFunctionWizardAndNoAuthentication(reference);
            if (wizardResult != null)
            {
                return wizardResult;
            }

            var sheetName = (string)XlCall.Excel(XlCall.xlSheetNm, reference);
            // Group 1 of the add-in's regex match on the sheet name gives the workbook key passed
            // to the runner.
            var workbookName = AddIn.GetRalvoNorApplication().WorkbookNameRegex.Match(sheetName).Groups[1].Value;

            var args = new object[]
    {rptcik};


            // The enum member shares its name with the request class below.
            var result = FactUdf.BatchRunner.Run(workbookName, FactUdfNameEnum.FactFundType, args);

            // An #N/A result is handed to ReturnHelper without the cell reference, unlike every
            // other result.
            if (result is ExcelError && (ExcelError)result == ExcelError.ExcelErrorNA)
            {
                return FactUdf.ReturnHelper(result, null);
            }

            return FactUdf.ReturnHelper(result, reference);
        }
    }


    /// <summary>
    /// Serialized request body: the fact id, request id and fund identifier.
    /// </summary>
    public class FactFundType : FactRequest
    {

        [JsonProperty("factId", Required = Required.Always)]
        public readonly long FactId;

        [JsonProperty("requestId", Required = Required.Always)]
        public string RequestId { get; private set; }


        [JsonProperty("rptcik")]
        public string Rptcik { get; set; }



        public FactFundType(string requestId, string rptcik)
        {
            // GetFactId is keyed by this class's runtime name, so the name must stay in step with
            // the fact table it reads.
            FactId = GetFactId(this.GetType().Name);
            RequestId = requestId;
            Rptcik = rptcik;

        }
    }
}
