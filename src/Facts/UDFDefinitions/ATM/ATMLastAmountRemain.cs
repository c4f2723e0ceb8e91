/*
 * Exposes an Excel worksheet function that takes a ticker and returns one fact value, plus the
 * request type that carries that ticker. The function finds its calling cell and returns early if
 * the shared helper reports the function wizard or no login. Otherwise it takes the workbook name
 * from the sheet name and passes the ticker to the batch runner under this fact's enum entry.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using ExcelDna.Integration;
using RalvoNor.Addin.Excel;
using Newtonsoft.Json;
using ExcelDna.Documentation;

namespace RalvoNor.Addin.Excel.Facts.UDFDefinitions.ATM
{
    public static class ATMLastAmountRemainClass
    {

        [ExcelFunctionDoc(
                 Name = "IS_ATMLastAmountRemain",
                 Category = "Verity ATMs",
                 Description = "The dollar value remaining on the most recent open ATM plan for the company. ",
                 Summary = "Full Summary Description",
                 Returns = "Double",
                 Remarks = "Usage Comments",
                 HelpTopic = "https://www.help-portal.example/download.php?id=1195",
                 IsVolatile = false,
                 IsMacroType = true
             )]
        public static object ATMLastAmountRemain(
                [ExcelArgument(Description = "Enter the Ticker of the Stock Symbol - if entering directly in the formula enter with quotes, i.e. \"MFST\"")]
                string ticker)
        {
            // The caller is cast with as, so any caller other than a cell reference becomes null
            // here.
            var caller = XlCall.Excel(XlCall.xlfCaller) as ExcelReference;
            var wizardDialog = FactUdf.HandleFunctionWizardAndNoAuthentication(caller);
            // A non-null helper result is returned unchanged, which skips the batch run entirely.
            if (wizardDialog != null) return wizardDialog;

            var activeSheetName = (string)XlCall.Excel(XlCall.xlSheetNm, caller);
            // xlSheetNm gives the caller's sheet name and the add-in's pattern pulls the workbook
            // name from capture group 1; with no match, Value is an empty string rather than null.
            string workbookName = AddIn.GetRalvoNorApplication().WorkbookNameRegex.Match(activeSheetName).Groups[1].Value;

            var args = new object[] { ticker };

            var result = FactUdf.BatchRunner.Run(workbookName, FactIdentities.FactUdfNameEnum.FactAtmLastAmountRemain, args);
            // An #N/A result goes to ReturnHelper without the caller reference, and every other
            // result goes with it.
            if (result is ExcelError error && error == ExcelError.ExcelErrorNA)
            {
                return FactUdf.ReturnHelper(result, null);
            }

            return FactUdf.ReturnHelper(result, caller);
        }
    }

    public class FactAtmLastAmountRemain : FactRequest
    {
        [JsonProperty("factId", Required = Required.Always)]
        public readonly long FactId;

        [JsonProperty("requestId", Required = Required.Always)]
        public String RequestId { get; private set; }

        [JsonProperty("ticker")]
        public String Ticker { get; set; }

        public FactAtmLastAmountRemain(String requestId, String ticker)
        {
            // The id is looked up by the runtime class name, so renaming this class changes which
            // fact id is sent.
            FactId = FactIdentities.GetFactId(GetType().Name);
            RequestId = requestId;
            Ticker = ticker;

        }

    }
}
