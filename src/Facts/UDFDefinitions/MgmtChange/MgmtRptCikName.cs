/*
 * Excel worksheet function that takes a single insider ID, submits it to the shared batch runner
 * and returns the result, with the JSON request type that carries that ID. Authentication is
 * checked before any lookup, and the workbook name comes from the calling sheet. The result goes
 * through the shared return helper, without the caller reference when it is #N/A.
 */
using ExcelDna.Documentation;
using ExcelDna.Integration;
using System.ComponentModel;
using Newtonsoft.Json;

namespace RalvoNor.Addin.Excel.Facts.UDFDefinitions.MgmtChange
{
    public static class MgmtRptCikNameClass
    {
        [ExcelFunctionDoc(Name = "IS_MgmtRptCikName", Category = "Verity Mgmt Change", Description = "Insider's Name.", Summary = "Full Summary Description", Returns = "Text", Remarks = "Usage Comments", HelpTopic = "https://help.example/download.php?id=1195", IsMacroType = true)]
        public static object MgmtRptCikName([ExcelArgument(Description = "Enter the ID of the Insider or Fund - see Help Docs for more on where to find this value on Verity")] string rptCik)
        {
            // The calling cell's reference feeds both the sheet-name lookup and the return helper.
            var reference = XlCall.Excel(XlCall.xlfCaller) as ExcelReference;
            var authenticationError = FactUdf.HandleFunctionWizardAndNoAuthentication(reference);
            if (authenticationError != null)
            {
                return authenticationError;
            }

            var wsName = (string)XlCall.Excel(XlCall.xlSheetNm, reference);
            // If the sheet name fails the workbook pattern, the workbook name becomes an empty
            // string.
            var workbookName = AddIn.GetRalvoNorApplication().WorkbookNameRegex.Match(wsName).Groups[1].Value;
            // Only the insider ID is sent, so this request type has no ticker field.
            object[] vals = { rptCik };
            var retVal = FactUdf.BatchRunner.Run(workbookName, FactIdentities.FactUdfNameEnum.FactMgmtRptCikName, vals);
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

    public class FactMgmtRptCikName:FactRequest
    {
        [JsonProperty(PropertyName = "factId", Required = Required.Always)]
        public readonly long FactId;

        /// <summary>
        /// With Required.Always, Json.NET throws when writing a null RequestId and when reading
        /// JSON that lacks requestId.
        /// </summary>
        [JsonProperty(PropertyName = "requestId", Required = Required.Always)]
        public string RequestId { get; private set; }

        /// <summary>
        /// DefaultValue("") only affects output when the serializer uses a DefaultValueHandling
        /// setting other than Include.
        /// </summary>
        [JsonProperty(PropertyName = "rptcik")]
        [DefaultValue("")]
        public string Rptcik { get; set; }


        public FactMgmtRptCikName(string requestId, string rptCik) : base()
        {
            // GetFactId receives the runtime type name, so the class name acts as the lookup key.
            FactId = FactIdentities.GetFactId(this.GetType().Name);
            RequestId = requestId;
            Rptcik = rptCik;

        }
    }
}
