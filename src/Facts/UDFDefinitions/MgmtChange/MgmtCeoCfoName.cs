/*
 * Registers an Excel worksheet function that returns the name of the current or prior CEO, CFO or
 * accountant for a ticker, and defines its JSON request object. It takes no day window. The three
 * arguments are queued with the batch runner after the same caller, helper and workbook-name steps
 * as the other functions.
 */
using ExcelDna.Documentation;
using ExcelDna.Integration;
using RalvoNor.Addin.Excel;
using Newtonsoft.Json;
using System;
using System.ComponentModel;

namespace RalvoNor.Addin.Excel.Facts.UDFDefinitions.MgmtChange
{

    public static class MgmtCeoCfoNameClass
    {
        [ExcelFunctionDoc(
            Name = "IS_MgmtCeoCfoName",
            Category = "Contoso Mgmt Change",
            Description = "The name of the Current or Prior CEO/CFO/Accountant at the company. The function will return Vacant if the position is vacant. The function will default to Current.",
            Summary = "Full Summary Description",
            Returns = "Text",
            Remarks = "Usage Comments",
            HelpTopic = "https://www.vendor.example/download.php?id=1195",
            IsVolatile = false,
            IsMacroType = true)]
        public static object MgmtCeoCfoName(
            [ExcelArgument(Description = "Enter the Ticker of the Stock Symbol - if entering directly in the formula enter with quotes, i.e. \"MFST\"")] string ticker,
            [OptionalFactParameter]
            [ExcelArgument(Description = "Enter \"CEO\", \"CFO\", \"ACC\" for accountant")] string ceoOrCfo,
            [OptionalFactParameter]
            [ExcelArgument(Description = "Enter \"C\" for Current, \"P\" for Prior - defaults to Current")] string currentOrPrior)
        {
            // The calling cell is needed both for the sheet name and for ReturnHelper on results
            // other than #N/A.
            var caller = XlCall.Excel(XlCall.xlfCaller) as ExcelReference;
            var dealWithWizard = FactUdf.HandleFunctionWizardAndNoAuthentication(caller);
            if (dealWithWizard != null)
                return dealWithWizard;
            string sheetName = (String)XlCall.Excel(XlCall.xlSheetNm, caller);
            // An unmatched pattern gives an empty workbook name, which is still passed to the
            // batch runner.
            string workbookName = AddIn.GetRalvoNorApplication().WorkbookNameRegex.Match(sheetName).Groups[1].Value;

            // There are three slots: ticker, ceoOrCfo, currentOrPrior, in the constructor's order
            // after requestId.
            object[] args = new object[3];
            args[0] = ticker;
            args[1] = ceoOrCfo;
            args[2] = currentOrPrior;
            object result = FactUdf.BatchRunner.Run(workbookName, FactIdentities.FactUdfNameEnum.FactMgmtCeoCfoName, args);
            if (result is ExcelError && (ExcelError)result == ExcelError.ExcelErrorNA)
                return FactUdf.ReturnHelper(result, null);
            else
                return FactUdf.ReturnHelper(result, caller);
        }
    }


    public class FactMgmtCeoCfoName : FactRequest
    {
        [JsonProperty("factId", Required = Required.Always)]
        public readonly long FactId;

        /// <summary>
        /// Required.Always means Json.NET throws when reading JSON without requestId; the setter is
        /// private, so outside code cannot reassign it.
        /// </summary>
        [JsonProperty("requestId", Required = Required.Always)]
        public string RequestId { get; private set; }

        [JsonProperty("ticker")]
        public string Ticker { get; set; }

        [DefaultValue("")]
        [JsonProperty("positions")]
        public string CeoOrCfo { get; set; }

        /// <summary>
        /// This uses the same mcmode key as the hire-type request, with an empty-string default.
        /// </summary>
        [DefaultValue("")]
        [JsonProperty("mcmode")]
        public string CurrentOrPrior { get; set; }

        public FactMgmtCeoCfoName(
            string requestId,
            string ticker,
            string ceoOrCfo,
            string currentOrPrior
            )
        {
            // Each instance resolves its id from its own runtime type name, so a subclass would
            // look up its own name instead.
            FactId = FactIdentities.GetFactId(GetType().Name);
            RequestId = requestId;
            Ticker = ticker;
            CeoOrCfo = ceoOrCfo;
            CurrentOrPrior = currentOrPrior;
        }
    }


}
