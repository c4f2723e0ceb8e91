/*
 * Registers an Excel worksheet function that takes a screen ID, finds the calling cell and its
 * workbook name, and passes the ID to the batch runner as the Fact_13FScreenName fact. The outcome
 * is returned through ReturnHelper. Fact_13FScreenName is the matching JSON request: a fact ID
 * looked up from its own class name, a request ID and the screen ID.
 */
using ExcelDna.Documentation;
using ExcelDna.Integration;

using Newtonsoft.Json;
using PostSharp.Patterns.Diagnostics;

using static RalvoNor.Addin.Excel.Facts.UDFDefinitions.FactIdentities;

namespace RalvoNor.Addin.Excel.Facts.UDFDefinitions._13FScreen
{
    using static FactUdf;

    [Log]
    public static class _13FScreenNameClass
    {

        /// <summary>
        /// IsMacroType lets the body call xlSheetNm on the caller, which Excel permits only from
        /// macro-type functions; IsVolatile false keeps Excel from recalculating it on every sheet
        /// change.
        /// </summary>
        [ExcelFunctionDoc(
                Name = "IS_13FScreenName",
                Category = "Verity 13F Screen",
                Description = "The name of the 13F Screen; can be use to confirms you have the correct ID - includes a link to the 13F Screen on Verity.",
                Summary = "Full Summary Description",
                Returns = "Text",
                Remarks = "Usage Comments",
                HelpTopic = "https://help.example/download.php?id=1195",
                IsVolatile = false,
                IsMacroType = true)]
        public static object _13FScreenName(
            [ExcelArgument(Description = "Enter the ID of your Screen - see Help Docs for more on where to find this value on Verity")] string screenId)
        {

            ExcelReference callerReference = XlCall.Excel(XlCall.xlfCaller) as ExcelReference;

            object tempRes = HandleFunctionWizardAndNoAuthentication(callerReference);

            // When the wizard and authentication guard returns a non-null result, that result goes
            // straight back to the cell, so no sheet lookup or batch run happens.
            if (tempRes != null) return tempRes;

            string strSheet = (string)XlCall.Excel(XlCall.xlSheetNm, callerReference);

            // The workbook name is taken from the first capture group of the workbook-name regex
            // over the caller's sheet name; a non-match yields an empty string, not an error.
            var workbookName = AddIn.GetRalvoNorApplication().WorkbookNameRegex.Match(strSheet).Groups[1].Value;
            object[] udfInputs = { screenId };
            var res = BatchRunner.Run(workbookName, FactIdentities.FactUdfNameEnum.Fact_13FScreenName, udfInputs);
            // An #N/A result goes to ReturnHelper without the caller reference; any other result,
            // including other Excel errors, is passed along with it.
            if (res is ExcelError && (ExcelError)res == ExcelError.ExcelErrorNA)
                return ReturnHelper(res);
            return ReturnHelper(res, callerReference);

        }

    }

    public class Fact_13FScreenName : FactRequest
    {

        [JsonProperty("factId", Required = Required.Always)]
        public readonly long FactId;
        [JsonProperty("requestId", Required = Required.Always)]
        public string RequestId { get; private set; }

        [JsonProperty("screenId")]
        public string ScreenId { get; set; }

        public Fact_13FScreenName(string requestId, string screenId)
        {
            // The fact ID is looked up by the runtime class name, which is the same text as the
            // FactUdfNameEnum member used by the function above.
            FactId = GetFactId(GetType().Name);
            this.RequestId = requestId;
            this.ScreenId = screenId;
        }
    }
}
