/*
 * Registers the worksheet function IS_FundPercentOwnedByType and defines the request type holding
 * its inputs. Unlike the per-fund functions, it takes no rptcik and instead takes a fundtype code
 * that the description says may combine letters, such as "HA". After the wizard and authentication
 * check, the workbook name is taken from the calling sheet. The four arguments are then run in a
 * batch under FactFundPercentOwnedByType, and the result is returned through FactUdf.ReturnHelper.
 */
using System.ComponentModel;
using ExcelDna.Documentation;
using ExcelDna.Integration;
using Newtonsoft.Json;
using static RalvoNor.Addin.Excel.Facts.UDFDefinitions.FactIdentities;

namespace RalvoNor.Addin.Excel.Facts.UDFDefinitions.Fund
{
    public static class FundPercentOwnedByTypeClass
    {
        [ExcelFunctionDoc(Name = "IS_FundPercentOwnedByType", Category = FundFactUDFCategory,
            Description = "The percentage of the company owned by the type of holder. Fund type is determined by our Research Team.",
            Summary = "Full Summary Description",
            Returns = "Double",
            Remarks = "Usage Comments",
            HelpTopic = FundFactUDFHelpTopic,
            IsVolatile = false,
            IsMacroType = true
        )]
        public static object FundPercentOwnedByType(
            [ExcelArgument(Description = "Enter the Ticker of the Stock Symbol - if entering directly in the formula enter with quotes, i.e. \"MFST\"")] string ticker, 
            [ExcelArgument(Description = "Enter Quarter of the desired period - must be input as \"QX'YY\"")] [QuarterFactParameter] string quarter,
            [ExcelArgument(Description = "Enter \"H\" for Hedge Fund, \"M\" for Mutual Fund, \"A\" for Advisor, \"ALL\" for All 13F Filers; Fund types can be combined, i.e. HA would be Hedge + Advisors")] string fundtype, 
            [ExcelArgument(Description = "The type of holding: enter \"e\" for Equity(default); \"p\" for Put; \"c\" for Call.")] [OptionalFactParameter(Default = "E")] string classtype)
        {
            // A null caller results when Excel does not return an ExcelReference, such as when the
            // function is not called from a cell; that value is still passed to the check below.
            var caller = XlCall.Excel(XlCall.xlfCaller) as ExcelReference;
            var wizardValue = FactUdf.HandleFunctionWizardAndNoAuthentication(caller);
            // A non-null wizard value is returned as the cell result without contacting the batch
            // runner.
            if (wizardValue != null)
            {
                return wizardValue;
            }

            // This call needs the macro-type registration set above, and it returns a
            // "[Book]Sheet" style name that includes the workbook.
            var sheetName = (string)XlCall.Excel(XlCall.xlSheetNm, caller);
            // Group 1 of the regex match becomes the workbook name that the batch runner is keyed
            // on.
            var workbookName =
                AddIn.GetRalvoNorApplication().WorkbookNameRegex.Match(sheetName).Groups[1].Value;

            // The array order is ticker, quarter, fundtype, classtype, the same as the constructor
            // parameters after requestId, and it differs from the rptcik-based functions.
            var paramValues = new object[] { ticker, quarter, fundtype, classtype};

            var returnValue =
                FactUdf.BatchRunner.Run(workbookName, FactUdfNameEnum.FactFundPercentOwnedByType, paramValues);

            // An #N/A result goes to ReturnHelper without the caller; anything else is passed
            // along with the caller reference.
            if (returnValue is ExcelError && ((ExcelError)returnValue).Equals(ExcelError.ExcelErrorNA)) 
            {
                return FactUdf.ReturnHelper(returnValue);
            }

            return FactUdf.ReturnHelper(returnValue, caller);
        }
    }
    
    #region Client
        
    public class FactFundPercentOwnedByType : FactRequest
    {
        /// <summary>
        /// Newtonsoft.Json requires this field to be present, and because it is a long it always
        /// has a value.
        /// </summary>
        [JsonProperty(propertyName: "factId", Required = Required.Always)]
        public readonly long FactId;

        /// <summary>
        /// Required.Always causes serialization or deserialization to fail if RequestId is null; it
        /// can only be set through the constructor.
        /// </summary>
        [JsonProperty(propertyName: "requestId", Required = Required.Always)]
        public string RequestId { get; private set; }

        [JsonProperty(propertyName: "ticker")] public string Ticker { get; set; }

        [JsonProperty(propertyName: "quarter")]
        public string Quarter { get; set; }

        /// <summary>
        /// Fundtype is sent exactly as entered; letter codes are not parsed or checked here.
        /// </summary>
        [JsonProperty(propertyName: "fundtype")] public string Fundtype { get; set; }
        
        [JsonProperty(propertyName: "classtype")]
        [DefaultValue("")] 
        public string Classtype { get; set; }

        public FactFundPercentOwnedByType(string requestId, 
                                        string ticker,
                                        string quarter,
                                        string fundtype,
                                        string classtype)
        {
            // GetType().Name yields "FactFundPercentOwnedByType" here, so the fact id depends on
            // the class name.
            FactId = GetFactId(GetType().Name);
            RequestId = requestId;
            Ticker = ticker;
            Quarter = quarter;
            Fundtype = fundtype;
            Classtype = classtype;
        }
    }
    
    #endregion
}
