/*
 * Excel worksheet function that sends a ticker and an insider ID to the shared batch runner and
 * returns its result, with the JSON request type that carries those values. The function checks
 * authentication first, works out the workbook from the calling sheet, queues the lookup under its
 * fact enum value, and passes the outcome through the shared return helper.
 */
using ExcelDna.Documentation;
using ExcelDna.Integration;
using System;
using System.ComponentModel;
using Newtonsoft.Json;

namespace RalvoNor.Addin.Excel.Facts.UDFDefinitions.MgmtChange
{
    public static class MgmtRptCikHireTypeClass
    {
        [ExcelFunctionDoc(Name = "IS_MgmtRptCikHireType", Category = "Verity Mgmt Change", Description = "Most Recent Hire Type For Specific Insider.", Summary = "Full Summary Description", Returns = "Text", Remarks = "Usage Comments", HelpTopic = "https://help.example/download.php?id=1195", IsMacroType = true)]
        public static object MgmtRptCikHireType([ExcelArgument(Description = "Enter the Ticker of the Stock Symbol - if entering directly in the formula enter with quotes, i.e. \"MFST\"")] string ticker, [ExcelArgument(Description = "Enter the ID of the Insider or Fund - see Help Docs for more on where to find this value on Verity")] string rptCik)
        {
            // The cast with as gives null when the caller is not a cell reference.
            var reference = XlCall.Excel(XlCall.xlfCaller) as ExcelReference;
            var authenticationError = FactUdf.HandleFunctionWizardAndNoAuthentication(reference);
            // A non-null result goes straight back to the cell, and no lookup is queued.
            if (authenticationError != null)
            {
                return authenticationError;
            }

            // xlSheetNm returns the sheet name with its workbook in brackets, such as
            // [Book1.xlsx]Sheet1.
            var wsName = (string)XlCall.Excel(XlCall.xlSheetNm, reference);
            // Group 1 of the workbook-name pattern supplies the workbook name. If the name does
            // not match, Value is an empty string rather than null.
            var workbookName = AddIn.GetRalvoNorApplication().WorkbookNameRegex.Match(wsName).Groups[1].Value;
            // The values follow the order of the request constructor's parameters after requestId:
            // ticker, then rptCik.
            object[] vals = { ticker, rptCik };
            var retVal = FactUdf.BatchRunner.Run(workbookName, FactIdentities.FactUdfNameEnum.FactMgmtRptCikHireType, vals);
            // An #N/A result is handed to the helper without the caller reference; any other
            // result keeps it.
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

    public class FactMgmtRptCikHireType:FactRequest
    {
        [JsonProperty(PropertyName = "factId", Required = Required.Always)]
        public readonly long FactId;

        [JsonProperty(PropertyName = "requestId", Required = Required.Always)]
        public string RequestId { get; private set; }
        [JsonProperty(PropertyName = "ticker")]
        public string Ticker { get; set; }

        [JsonProperty(PropertyName = "rptcik")]
        [DefaultValue("")]
        public string Rptcik { get; set; }


        public FactMgmtRptCikHireType(string requestId, string ticker, string rptCik) : base()
        {
            // The key is the runtime class name, so renaming this class changes the fact ID it
            // looks up.
            FactId = FactIdentities.GetFactId(this.GetType().Name);
            RequestId = requestId;
            Ticker = ticker;
            Rptcik = rptCik;

        }
    }
}
