/*
 * Excel formula for the average director age fact of a ticker, paired with its request type. The
 * caller reference is fetched first because both the guard helper and the sheet-name lookup need
 * it. The derived file name, the fact enum and a one-item argument array then go to the batch
 * runner, and its result is returned through ReturnHelper.
 */
using ExcelDna.Integration;
using System;
using System.Text.RegularExpressions;
using ExcelDna.Documentation;
using Newtonsoft.Json;
using PostSharp.Patterns.Diagnostics;

namespace RalvoNor.Addin.Excel.Facts.UDFDefinitions.MgmtChange
{
    public static class MgmtAvgDirectorAgeClass
    {
        [ExcelFunctionDoc(Name = "IS_MgmtAvgDirectorAge",
            Category = "Kestrel Mgmt Change",
            Description = "The average age of the active Directors on the company’s Board of Directors",
            Summary = "Full Summary Description",
            Returns = "Double",
            Remarks = "Usage Comments",
            HelpTopic = "https://help.example/download.php?id=1195",
            IsVolatile = false,
            IsMacroType = true)]
        [Log]
        public static object MgmtAvgDirectorAge([ExcelArgument(Description = "Enter the Ticker of the Stock Symbol - if entering directly in the formula enter with quotes, i.e. \"MFST\"")] string ticker)
        {
            var caller = XlCall.Excel(XlCall.xlfCaller) as ExcelReference;
            dynamic res = FactUdf.HandleFunctionWizardAndNoAuthentication(caller);
            if (res != null)
                return res;

            var worksheetName = (string)XlCall.Excel(XlCall.xlSheetNm, caller);
            var fileName = AddIn.GetRalvoNorApplication().WorkbookNameRegex.Match(worksheetName).Groups[1].Value;

            // The ticker is the only argument, wrapped in the object array that the runner call
            // takes.
            object[] args = { ticker };

            var result = FactUdf.BatchRunner.Run(fileName, FactIdentities.FactUdfNameEnum.FactMgmtAvgDirectorAge, args);
            // ReturnHelper gets a null caller only for ExcelErrorNA; a number, a string or any
            // other error goes back with the caller reference attached.
            return (result is ExcelError && (ExcelError)result == ExcelError.ExcelErrorNA)
                    ? FactUdf.ReturnHelper(result, null)
                    : FactUdf.ReturnHelper(result, caller);
        }
    }


    public class FactMgmtAvgDirectorAge : FactRequest
    {
        /// <summary>
        /// FactId is readonly and set only in the constructor, by looking up this class's type name
        /// in FactIdentities.
        /// </summary>
        [JsonProperty("factId", Required = Required.Always)]
        public readonly long FactId;

        [JsonProperty("requestId", Required = Required.Always)]
        public string RequestId { get; private set; }

        [JsonProperty("ticker")]
        public string Ticker { get; set; }


        public FactMgmtAvgDirectorAge(string requestId, string ticker)
        {
            FactId = FactIdentities.GetFactId(GetType().Name);

            RequestId = requestId;
            Ticker = ticker;
        }
    }
}
