/*
 * Provides an Excel function for a SuperFund's estimated average buy price on one ticker over a
 * look-back period, plus its JSON request type. A call resolves its calling cell and returns early
 * if the shared wizard/authentication helper yields a value. It then takes the workbook name from
 * regex group 1 of the sheet name and submits the ticker, SuperFund ID and period to the batch
 * runner under the matching fact enum. All three arguments stay strings, and the period is not
 * parsed or checked here.
 */
using ExcelDna.Documentation;
using ExcelDna.Integration;
using RalvoNor.Addin.Excel.Facts.UDFDefinitions.SuperFund;
using System;
using System.Linq;

namespace RalvoNor.Addin.Excel.Facts.UDFDefinitions.SuperFund
{
    public static class SuperFundAvgBuyPriceClass
    {
        /// <summary>
        /// IsMacroType registers the function as macro-sheet equivalent, and IsVolatile = false
        /// means it recalculates only when its inputs change, not on every sheet change.
        /// </summary>
        [ExcelFunctionDoc(
            Name = @"IS_SuperFundAvgBuyPrice",
            Category = @"Verity SuperFund",
            Description = "The estimated buy price for the SuperFund for buy activity over the last X quarters. This is an estimate and in some cases may be very different than a fund's actual cost / sell basis.",
            Summary = @"Full Summary Description",
            Returns = "Double",
            Remarks = @"Usage Comments",
            HelpTopic = @"https://docs.vendor.example/download.php?id=1195",
            IsVolatile = false, IsMacroType = true)]
        [ValidateParameters]
        public static object SuperFundAvgBuyPrice([ExcelArgument(Description = @"Enter the Ticker of the Stock Symbol - if entering directly in the formula enter with quotes, i.e. ""MFST""")]
        String ticker,
        [ExcelArgument(Description = @"Enter the ID of your SuperFund - see Help Docs for more on where to find this value")]
        String sfid,
        [ExcelArgument(Description = @"Enter as either 4, 8, 20 - it only looks back from the current quarter")]
        String period)
        {
            ExcelReference caller = XlCall.Excel(XlCall.xlfCaller) as ExcelReference;

            // Must come before the sheet lookup and the batch call; a non-null result is returned
            // as is.
            var HandleFWResults = FactUdf.HandleFunctionWizardAndNoAuthentication(caller);
            if (HandleFWResults != null)
                return HandleFWResults;

            string fullXlSheetName = (string)XlCall.Excel(XlCall.xlSheetNm, caller);
            string workbookName = RalvoNor.Addin.Excel.AddIn.GetRalvoNorApplication().WorkbookNameRegex.Match(fullXlSheetName).Groups[1].Value;

            // The arguments are positional, and the order ticker, sfid, period matches the request
            // constructor's parameters after requestId.
            var argumentsCollection = new object[]
            {
                ticker, sfid, period
            };

            object retVal = FactUdf.BatchRunner.Run(workbookName, FactIdentities.FactUdfNameEnum.FactSuperFundAvgBuyPrice, argumentsCollection);

            // A #N/A result is handed to the return helper without the caller; any other result
            // keeps it.
            if (retVal is ExcelError && ((ExcelError)retVal) == ExcelError.ExcelErrorNA)
                return FactUdf.ReturnHelper(retVal, null);

            return FactUdf.ReturnHelper(retVal, caller);

        }

    }


    public class FactSuperFundAvgBuyPrice : FactRequest
    {
        [Newtonsoft.Json.JsonProperty("factId", Required = Newtonsoft.Json.Required.Always)]
        public readonly long FactId;

        [Newtonsoft.Json.JsonProperty("requestId", Required = Newtonsoft.Json.Required.Always)]
        public string RequestId
        {
            get;
            private set;
        }

        [Newtonsoft.Json.JsonProperty("ticker")]
        public string Ticker
        {
            get;
            set;
        }

        [Newtonsoft.Json.JsonProperty("sfid")]
        public string Sfid
        {
            get;
            set;
        }

        /// <summary>
        /// Holds the raw text typed in the cell, for example "8"; nothing in this code limits it to
        /// 4, 8 or 20.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("period")]
        public string Period
        {
            get;
            set;
        }

        public FactSuperFundAvgBuyPrice(string requestId, string ticker, string sfid, string period)
        {
            // Resolved from the runtime type name, which matches the enum member
            // FactSuperFundAvgBuyPrice used by the function.
            FactId = FactIdentities.GetFactId(GetType().Name);
            RequestId = requestId;
            Ticker = ticker;
            Sfid = sfid;
            Period = period;
        }

    }
}
