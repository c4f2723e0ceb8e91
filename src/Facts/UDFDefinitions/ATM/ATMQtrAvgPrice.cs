/*
 * Defines an Excel function that returns a fact for a ticker and an optional quarter, along with
 * the request type that carries both values. The calling cell is resolved, and the function
 * returns early if the wizard and authentication helper returns a value. Otherwise the workbook
 * name is taken from the sheet name. The ticker and quarter are then passed to the batch runner in
 * the same order as the request constructor's parameters after requestId.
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
    public static class ATMQtrAvgPriceClass
    {

        [ExcelFunctionDoc(
                 Name = "IS_ATMQtrAvgPrice",
                 Category = "Verity ATMs",
                 Description = "The average price the company sold shares at via ATM during the quarter referenced.",
                 Summary = "Full Summary Description",
                 Returns = "Double",
                 Remarks = "Usage Comments",
                 HelpTopic = "https://www.help-portal.example/download.php?id=1195",
                 IsVolatile = false,
                 IsMacroType = true
             )]
        public static object ATMQtrAvgPrice(
                [ExcelArgument(Description = "Enter the Ticker of the Stock Symbol - if entering directly in the formula enter with quotes, i.e. \"MFST\"")]
                string ticker,
                [ExcelArgument(Description = "Enter Quarter of the desired period - must be input as \"QX'YY\"")]
                [OptionalFactParameter]
                [QuarterFactParameter]
                string quarter)
        {
            // A caller that is not a cell reference becomes null through the as cast.
            var caller = XlCall.Excel(XlCall.xlfCaller) as ExcelReference;
            var wizardDialog = FactUdf.HandleFunctionWizardAndNoAuthentication(caller);
            // Any non-null helper result is returned directly, so no request is made.
            if (wizardDialog != null) return wizardDialog;

            var activeSheetName = (string)XlCall.Excel(XlCall.xlSheetNm, caller);
            // Capture group 1 of the add-in's pattern, applied to the xlSheetNm result, becomes
            // the workbook name. If nothing matches, this is an empty string.
            string workbookName = AddIn.GetRalvoNorApplication().WorkbookNameRegex.Match(activeSheetName).Groups[1].Value;

            // The quarter is passed through as given; the argument description asks for the QX'YY
            // form.
            var args = new object[] { ticker, quarter };

            var result = FactUdf.BatchRunner.Run(workbookName, FactIdentities.FactUdfNameEnum.FactAtmQtrAvgPrice, args);
            // On #N/A, ReturnHelper gets a null caller; otherwise it gets the calling cell.
            if (result is ExcelError error && error == ExcelError.ExcelErrorNA)
            {
                return FactUdf.ReturnHelper(result, null);
            }

            return FactUdf.ReturnHelper(result, caller);
        }
    }

    public class FactAtmQtrAvgPrice : FactRequest
    {
        [JsonProperty("factId", Required = Required.Always)]
        public readonly long FactId;

        [JsonProperty("requestId", Required = Required.Always)]
        public String RequestId { get; private set; }

        [JsonProperty("ticker")]
        public String Ticker { get; set; }

        /// <summary>
        /// DefaultValue affects Json.NET output only when the serializer's DefaultValueHandling
        /// consults it.
        /// </summary>
        [DefaultValue("")]
        [JsonProperty("quarter")]
        public String Quarter { get; set; }

        public FactAtmQtrAvgPrice(String requestId, String ticker, String quarter)
        {
            // The fact id is looked up by this class's runtime name, so renaming the class changes
            // the id.
            FactId = FactIdentities.GetFactId(GetType().Name);
            RequestId = requestId;
            Ticker = ticker;
            Quarter = quarter;
        }
    }
}
