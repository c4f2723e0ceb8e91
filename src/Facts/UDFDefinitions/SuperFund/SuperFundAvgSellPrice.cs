/*
 * Provides an Excel function for a SuperFund's estimated average sell price on one ticker over a
 * look-back period, and the request type sent for it. The function gets the calling cell, stops if
 * the shared helper returns a value, and reads the workbook name from the caller's sheet name. It
 * then queues ticker, SuperFund ID and period with the batch runner under the sell-price fact
 * enum. The request class turns those same values into JSON next to a fact ID and a request ID.
 */
using ExcelDna.Documentation;
using ExcelDna.Integration;

using RalvoNor.Addin.Excel.Facts.UDFDefinitions.SuperFund;

using System;
using System.Linq;

namespace RalvoNor.Addin.Excel.Facts.UDFDefinitions.SuperFund
{
    public static class SuperFundAvgSellPriceClass
    {
        [ExcelFunctionDoc(
            Name = @"IS_SuperFundAvgSellPrice",
            Category = @"Verity SuperFund",
            Description = "The estimated sell price for the SuperFund for sell activity over the last X quarters. This is an estimate and in some cases may be very different than a fund's actual cost / sell basis.",
            Summary = @"Full Summary Description",
            Returns = "Double",
            Remarks = @"Usage Comments",
            HelpTopic = @"https://docs.vendor.example/download.php?id=1195",
            IsVolatile = false, IsMacroType = true)]
        [ValidateParameters]
        public static object SuperFundAvgSellPrice([ExcelArgument(Description = @"Enter the Ticker of the Stock Symbol - if entering directly in the formula enter with quotes, i.e. ""MFST""")]
        String ticker,
        [ExcelArgument(Description = @"Enter the ID of your SuperFund - see Help Docs for more on where to find this value")]
        String sfid,
        [ExcelArgument(Description = @"Enter as either 4, 8, 20 - it only looks back from the current quarter")]
        String period)
        {
            // Null if the function is not called from a cell; the same reference is later used to
            // decide how the result is returned.
            ExcelReference caller = XlCall.Excel(XlCall.xlfCaller) as ExcelReference;

            var HandleFWResults = FactUdf.HandleFunctionWizardAndNoAuthentication(caller);
            if (HandleFWResults != null)
                return HandleFWResults;

            string fullXlSheetName = (string)XlCall.Excel(XlCall.xlSheetNm, caller);
            // Group 1 of the application's regex match on the full sheet name is taken as the
            // workbook name that the batch runner is keyed by.
            string workbookName = RalvoNor.Addin.Excel.AddIn.GetRalvoNorApplication().WorkbookNameRegex.Match(fullXlSheetName).Groups[1].Value;

            var argumentsCollection = new object[]
            {
                ticker, sfid, period
            };

            // The enum member chosen here is the only thing that tells this call apart from the
            // buy-price one, whose arguments are identical.
            object retVal = FactUdf.BatchRunner.Run(workbookName, FactIdentities.FactUdfNameEnum.FactSuperFundAvgSellPrice, argumentsCollection);

            // On #N/A the caller reference is dropped before returning; all other results are
            // returned with it.
            if (retVal is ExcelError && ((ExcelError)retVal) == ExcelError.ExcelErrorNA)
                return FactUdf.ReturnHelper(retVal, null);

            return FactUdf.ReturnHelper(retVal, caller);

        }

    }


    public class FactSuperFundAvgSellPrice : FactRequest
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
        /// The period is a string, not a number, so "4" and "04" reach the request as different
        /// values.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("period")]
        public string Period
        {
            get;
            set;
        }

        public FactSuperFundAvgSellPrice(string requestId, string ticker, string sfid, string period)
        {
            // The readonly field can only be set here, and its value follows GetType().Name, so a
            // subclass would look up a different ID.
            FactId = FactIdentities.GetFactId(GetType().Name);
            RequestId = requestId;
            Ticker = ticker;
            Sfid = sfid;
            Period = period;
        }

    }
}
