/*
 * Excel worksheet function that sends a ticker and an insider ID to the shared batch runner and
 * returns its result, with the JSON request type that carries them. The function checks
 * authentication, takes the workbook name from the calling sheet and queues the lookup under its
 * own fact enum value. It then routes the outcome through the shared return helper.
 */
using ExcelDna.Documentation;
using ExcelDna.Integration;
using System.ComponentModel;
using Newtonsoft.Json;

namespace RalvoNor.Addin.Excel.Facts.UDFDefinitions.MgmtChange
{
    public static class MgmtRptCikPositionTitleClass
    {
        [ExcelFunctionDoc(Name = "IS_MgmtRptCikPositionTitle", Category = "Verity Mgmt Change", Description = "Most Recent Position Title For Specific Insider.", Summary = "Full Summary Description", Returns = "Text", Remarks = "Usage Comments", HelpTopic = "https://help.example/download.php?id=1195", IsMacroType = true)]
        public static object MgmtRptCikPositionTitle([ExcelArgument(Description = "Enter the Ticker of the Stock Symbol - if entering directly in the formula enter with quotes, i.e. \"MFST\"")] string ticker, [ExcelArgument(Description = "Enter the ID of the Insider or Fund - see Help Docs for more on where to find this value on Verity")] string rptCik)
        {
            // With as, a caller that is not a cell reference yields null.
            var reference = XlCall.Excel(XlCall.xlfCaller) as ExcelReference;
            var authenticationError = FactUdf.HandleFunctionWizardAndNoAuthentication(reference);
            if (authenticationError != null)
            {
                // An authentication or function-wizard result ends the call before any work is
                // queued.
                return authenticationError;
            }

            var wsName = (string)XlCall.Excel(XlCall.xlSheetNm, reference);
            // Regex group 1 yields the workbook name, and an unmatched name gives an empty
            // string.
            var workbookName = AddIn.GetRalvoNorApplication().WorkbookNameRegex.Match(wsName).Groups[1].Value;
            // The order here matches the constructor after requestId: ticker first, rptCik second.
            object[] vals = { ticker, rptCik };
            var retVal = FactUdf.BatchRunner.Run(workbookName, FactIdentities.FactUdfNameEnum.FactMgmtRptCikPositionTitle, vals);
            // The caller reference is withheld from the helper only for #N/A.
            if (retVal is ExcelError && (ExcelError)retVal == ExcelError.ExcelErrorNA)
            {
                return FactUdf.ReturnHelper(retVal, null);
            }
            else
            {
                return FactUdf.ReturnHelper(retVal, reference);
            }
        }
    }

    public class FactMgmtRptCikPositionTitle:FactRequest
    {
        /// <summary>
        /// Required.Always makes Json.NET reject JSON that lacks factId when reading.
        /// </summary>
        [JsonProperty(PropertyName = "factId", Required = Required.Always)]
        public readonly long FactId;

        [JsonProperty(PropertyName = "requestId", Required = Required.Always)]
        public string RequestId { get; private set; }
        [JsonProperty(PropertyName = "ticker")]
        public string Ticker { get; set; }

        [JsonProperty(PropertyName = "rptcik")]
        [DefaultValue("")]
        public string Rptcik { get; set; }


        public FactMgmtRptCikPositionTitle(string requestId, string ticker, string rptCik) : base()
        {
            // Renaming this class changes the name passed to GetFactId and so the ID it resolves.
            FactId = FactIdentities.GetFactId(this.GetType().Name);
            RequestId = requestId;
            Ticker = ticker;
            Rptcik = rptCik;

        }
    }
}
