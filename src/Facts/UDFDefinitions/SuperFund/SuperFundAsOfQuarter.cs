/*
 * Provides an Excel worksheet function that returns a SuperFund's as-of quarter, and the request
 * type that carries its one argument. A call finds its calling cell and lets a shared helper end
 * it early. Otherwise it takes the workbook name from the sheet name and hands the ID to the batch
 * runner under a fact enum. The result goes back through a shared return helper, and the request
 * class is JSON-serialized with a fact ID taken from its own type name.
 */
using ExcelDna.Documentation;
using ExcelDna.Integration;
using RalvoNor.Addin.Excel.Facts.UDFDefinitions.SuperFund;
using System;

namespace RalvoNor.Addin.Excel.Facts.UDFDefinitions.SuperFund
{
    public static class SuperFundAsOfQuarterClass
    {
        [ExcelFunctionDoc(
            Name = @"IS_SuperFundAsOfQuarter",
            Category = @"Verity SuperFund",
            Description = "The quarter-end date the SuperFund information is based on. Funds file 13Fs quarterly and disclosures lag ~45 days after the quarter end. A SuperFund will update to the next quarter when 50%+ of the SuperFund's funds have filed.",
            Summary = @"Full Summary Description",
            Returns = "String",
            Remarks = @"Usage Comments",
            HelpTopic = @"https://docs.vendor.example/download.php?id=1195",
            IsVolatile = false, IsMacroType = true)]
        [ValidateParameters]
        public static object SuperFundAsOfQuarter([ExcelArgument(Description = @"Enter the ID of your SuperFund - see Help Docs for more on where to find this value")]
        String sfid)
        {
            // The cast gives null when the call does not come from a cell reference; this value
            // feeds the helper check, the sheet lookup and the final return.
            ExcelReference caller = XlCall.Excel(XlCall.xlfCaller) as ExcelReference;

            // Runs before the sheet-name call and the batch request, so a non-null result ends the
            // call with no request made.
            var HandleFWResults = FactUdf.HandleFunctionWizardAndNoAuthentication(caller);
            if (HandleFWResults != null)
                return HandleFWResults;

            string fullXlSheetName = (string)XlCall.Excel(XlCall.xlSheetNm, caller);
            string workbookName = RalvoNor.Addin.Excel.AddIn.GetRalvoNorApplication().WorkbookNameRegex.Match(fullXlSheetName).Groups[1].Value;

            var argumentsCollection = new object[]
            {
                sfid
            };

            object retVal = FactUdf.BatchRunner.Run(workbookName, FactIdentities.FactUdfNameEnum.FactSuperFundAsOfQuarter, argumentsCollection);

            // Only #N/A goes back without the caller reference; every other value, other Excel
            // errors included, keeps it.
            if (retVal is ExcelError && ((ExcelError)retVal) == ExcelError.ExcelErrorNA)
                return FactUdf.ReturnHelper(retVal, null);

            return FactUdf.ReturnHelper(retVal, caller);

        }

    }


    public class FactSuperFundAsOfQuarter : FactRequest
    {
        [Newtonsoft.Json.JsonProperty("factId", Required = Newtonsoft.Json.Required.Always)]
        public readonly long FactId;

        /// <summary>
        /// Required.Always makes Json.NET reject a null request ID when serializing.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("requestId", Required = Newtonsoft.Json.Required.Always)]
        public string RequestId
        {
            get;
            private set;
        }

        [Newtonsoft.Json.JsonProperty("sfid")]
        public string Sfid
        {
            get;
            set;
        }

        public FactSuperFundAsOfQuarter(string requestId, string sfid)
        {
            // The runtime type name equals the enum member the function passes to Run, so renaming
            // the class changes what GetFactId receives.
            FactId = FactIdentities.GetFactId(GetType().Name);
            RequestId = requestId;
            Sfid = sfid;
        }

    }
}
