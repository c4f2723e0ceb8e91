/*
 * Implements the worksheet function IS_FundPort and its request type. The flow is the same as the
 * other fund functions: a wizard and authentication check, then the workbook name from the calling
 * sheet, then a batch run under FactFundPort with ticker, rptcik, quarter and classtype. The
 * runner's result goes back through FactUdf.ReturnHelper, which gets the caller reference for
 * every result except #N/A.
 */
using System.ComponentModel;
using ExcelDna.Documentation;
using ExcelDna.Integration;
using Newtonsoft.Json;
using static RalvoNor.Addin.Excel.Facts.UDFDefinitions.FactIdentities;

namespace RalvoNor.Addin.Excel.Facts.UDFDefinitions.Fund
{
    public static class FundPortClass
    {
        [ExcelFunctionDoc(Name = "IS_FundPort", Category = FundFactUDFCategory,
            Description = "The percent portfolio the company is of the respective fund based on the total value of a Fund's 13F filing.",
            Summary = "Full Summary Description",
            Returns = "Double",
            Remarks = "Usage Comments",
            HelpTopic = FundFactUDFHelpTopic,
            IsVolatile = false,
            IsMacroType = true
        )]
        public static object FundPort(
            [ExcelArgument(Description = "Enter the Ticker of the Stock Symbol - if entering directly in the formula enter with quotes, i.e. \"MFST\"")] string ticker, 
            [ExcelArgument(
                Description = "Enter the ID of the Insider or Fund - see Help Docs for more on where to find this value on Verity")] string rptcik,
            [ExcelArgument(Description = "Enter Quarter of the desired period - must be input as \"QX'YY\"")] [QuarterFactParameter] string quarter, 
            [ExcelArgument(Description = "The type of holding: enter \"e\" for Equity(default); \"p\" for Put; \"c\" for Call.")] [OptionalFactParameter(Default = "E")] string classtype)
        {
            // The as-cast yields null instead of throwing when xlfCaller's result is not an
            // ExcelReference.
            var caller = XlCall.Excel(XlCall.xlfCaller) as ExcelReference;
            var wizardValue = FactUdf.HandleFunctionWizardAndNoAuthentication(caller);
            // When the check returns a value, that value becomes the cell result immediately.
            if (wizardValue != null)
            {
                return wizardValue;
            }

            // The sheet name comes back with the workbook in brackets, which is why the regex
            // match follows; the call relies on IsMacroType = true.
            var sheetName = (string)XlCall.Excel(XlCall.xlSheetNm, caller);
            // Only capture group 1 is used.
            var workbookName =
                AddIn.GetRalvoNorApplication().WorkbookNameRegex.Match(sheetName).Groups[1].Value;

            // Parameters are listed in the same order as the FactFundPort constructor after
            // requestId.
            var paramValues = new object[] { ticker, rptcik, quarter, classtype};

            var returnValue =
                FactUdf.BatchRunner.Run(workbookName, FactUdfNameEnum.FactFundPort, paramValues);

            // #N/A is returned through the caller-free overload; every other value or error goes
            // to the overload that takes the caller.
            if (returnValue is ExcelError && ((ExcelError)returnValue).Equals(ExcelError.ExcelErrorNA)) 
            {
                return FactUdf.ReturnHelper(returnValue);
            }

            return FactUdf.ReturnHelper(returnValue, caller);
        }

    }
    
    #region Client
        
    public class FactFundPort : FactRequest
    {
        /// <summary>
        /// The id is filled in by the constructor and is always serialized as "factId".
        /// </summary>
        [JsonProperty(propertyName: "factId", Required = Required.Always)]
        public readonly long FactId;

        /// <summary>
        /// Newtonsoft.Json treats a null RequestId as an error because of Required.Always.
        /// </summary>
        [JsonProperty(propertyName: "requestId", Required = Required.Always)]
        public string RequestId { get; private set; }

        [JsonProperty(propertyName: "ticker")] public string Ticker { get; set; }

        [JsonProperty(propertyName: "rptcik")] public string Rptcik { get; set; }
        
        [JsonProperty(propertyName: "quarter")]
        public string Quarter { get; set; }
        
        /// <summary>
        /// The empty-string default only affects JSON under a DefaultValueHandling setting that
        /// uses DefaultValue.
        /// </summary>
        [JsonProperty(propertyName: "classtype")]
        [DefaultValue("")] 
        public string Classtype { get; set; }

        public FactFundPort(string requestId, 
                                        string ticker,
                                        string rptcik,
                                        string quarter,
                                        string classtype)
        {
            // The fact id is resolved from the class name "FactFundPort", so the class name and
            // the id lookup must stay in step.
            FactId = GetFactId(GetType().Name);
            RequestId = requestId;
            Ticker = ticker;
            Rptcik = rptcik;
            Quarter = quarter;
            Classtype = classtype;
        }
    }
    #endregion
}
