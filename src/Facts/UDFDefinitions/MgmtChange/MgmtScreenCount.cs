/*
 * Excel worksheet function that counts a company's appearances in a saved screen, sending a
 * ticker, a screen ID and a day count to the shared batch runner, with the JSON request type that
 * carries them. As in the other fact functions, authentication is checked first, and the workbook
 * name is taken from the calling sheet. The lookup is queued under its fact enum value, and the
 * result passes through the shared return helper.
 */
using ExcelDna.Documentation;
using ExcelDna.Integration;
using System;
using System.ComponentModel;
using Newtonsoft.Json;

namespace RalvoNor.Addin.Excel.Facts.UDFDefinitions.MgmtChange
{
    public static class MgmtScreenCountClass
    {
        /// <summary>
        /// The days argument carries OptionalFactParameter and DayFactParameter alongside its
        /// ExcelArgument description, and stays a string rather than a number.
        /// </summary>
        [ExcelFunctionDoc(Name = "IS_MgmtScreenCount", Category = "Verity Mgmt Change", Description = "The count of times a Company appears in a Management Change Screen. Create a Management Change screen to isolate specific Hires / Departures and use this Formula to identify companies in your models.", Summary = "Full Summary Description", Returns = "Double", Remarks = "Usage Comments", HelpTopic = "https://help.example/download.php?id=1195", IsMacroType = true)]
        public static object MgmtScreenCount([ExcelArgument(Description = "Enter the Ticker of the Stock Symbol - if entering directly in the formula enter with quotes, i.e. \"MFST\"")] string ticker, [ExcelArgument(Description = "Enter the ID of your Screen - see Help Docs for more on where to find this value on Verity")] string screenId, [ExcelArgument(Description = "Enter the number of Days to look back for activity")][OptionalFactParameter][DayFactParameter]string days)
        {
            // The reference is null if the caller is not a cell.
            var reference = XlCall.Excel(XlCall.xlfCaller) as ExcelReference;
            var authenticationError = FactUdf.HandleFunctionWizardAndNoAuthentication(reference);
            if (authenticationError != null)
            {
                // A non-null result is returned to the cell without any lookup being queued.
                return authenticationError;
            }

            var wsName = (string)XlCall.Excel(XlCall.xlSheetNm, reference);
            // An unmatched sheet name yields an empty workbook name rather than an exception.
            var workbookName = AddIn.GetRalvoNorApplication().WorkbookNameRegex.Match(wsName).Groups[1].Value;
            // The three values follow the constructor order after requestId: ticker, screenId,
            // days.
            object[] vals = { ticker, screenId, days };
            var retVal = FactUdf.BatchRunner.Run(workbookName, FactIdentities.FactUdfNameEnum.FactMgmtScreenCount, vals);
            // An #N/A result goes to the helper without the caller reference; every other result
            // keeps it.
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

    public class FactMgmtScreenCount:FactRequest
    {
        [JsonProperty(PropertyName = "factId", Required = Required.Always)]
        public readonly long FactId;

        [JsonProperty(PropertyName = "requestId", Required = Required.Always)]
        public string RequestId { get; private set; }
        [JsonProperty(PropertyName = "ticker")]
        public string Ticker { get; set; }

        [JsonProperty(PropertyName = "screenId")]
        public string ScreenId { get; set; }

        [JsonProperty(PropertyName = "days")]
        [DefaultValue("")]
        public string Days { get; set; }


        public FactMgmtScreenCount(string requestId, string ticker, string screenId, string days) : base()
        {
            // The fact ID is looked up by this class's runtime name, so the class name must stay
            // as it is.
            FactId = FactIdentities.GetFactId(this.GetType().Name);
            RequestId = requestId;
            Ticker = ticker;
            ScreenId = screenId;
            Days = days;

        }
    }
}
