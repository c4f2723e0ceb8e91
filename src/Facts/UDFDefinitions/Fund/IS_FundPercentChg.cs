/*
 * Defines the Excel worksheet function IS_FundPercentChg and a JSON-serializable request type with
 * the same inputs. A cell call first goes through the shared wizard and authentication check. It
 * then takes the workbook name from the calling sheet and passes ticker, rptcik, quarter and
 * classtype to the shared batch runner under the FactFundPercentChg identifier. The runner's
 * result is returned through FactUdf.ReturnHelper, which is given the caller reference unless the
 * result is #N/A.
 */
using System.ComponentModel;
using ExcelDna.Documentation;
using ExcelDna.Integration;
using Newtonsoft.Json;
using static RalvoNor.Addin.Excel.Facts.UDFDefinitions.FactIdentities;

namespace RalvoNor.Addin.Excel.Facts.UDFDefinitions.Fund
{
    public static class FundPercentChgClass
    {
        
        [ExcelFunctionDoc(Name = "IS_FundPercentChg", Category = FundFactUDFCategory,
            Description = "The percent change in shares of a company owned by a Fund for a respective quarter. New holdings denoted by \"New\".",
            Summary = "Full Summary Description",
            Returns = "Double",
            Remarks = "Usage Comments",
            HelpTopic = FundFactUDFHelpTopic,
            IsVolatile = false,
            IsMacroType = true
        )]
        public static object FundPercentChg(
            [ExcelArgument(Description = "Enter the Ticker of the Stock Symbol - if entering directly in the formula enter with quotes, i.e. \"MFST\"")] string ticker, 
            [ExcelArgument(
                Description = "Enter the ID of the Insider or Fund - see Help Docs for more on where to find this value on Verity")] string rptcik,
            [ExcelArgument(Description = "Enter Quarter of the desired period - must be input as \"QX'YY\"")] [QuarterFactParameter] string quarter, 
            [ExcelArgument(Description = "The type of holding: enter \"e\" for Equity(default); \"p\" for Put; \"c\" for Call.")] [OptionalFactParameter(Default = "E")] string classtype)
        {
            // xlfCaller returns the calling cell's reference; the as-cast leaves caller null when
            // Excel returns something else, as when the function is not called from a cell.
            var caller = XlCall.Excel(XlCall.xlfCaller) as ExcelReference;
            var wizardValue = FactUdf.HandleFunctionWizardAndNoAuthentication(caller);
            // Any non-null value ends the call here, so neither the sheet lookup nor the batch
            // request happens.
            if (wizardValue != null)
            {
                return wizardValue;
            }

            // xlSheetNm on a reference returns a name in the form "[Book1.xlsx]Sheet1", and
            // IsMacroType = true above lets the function make this call.
            var sheetName = (string)XlCall.Excel(XlCall.xlSheetNm, caller);
            // The first capture group of the application's regex supplies the workbook name used
            // to route the batch request.
            var workbookName =
                AddIn.GetRalvoNorApplication().WorkbookNameRegex.Match(sheetName).Groups[1].Value;

            // The order matches the constructor parameters that follow requestId: ticker, rptcik,
            // quarter, classtype.
            var paramValues = new object[] { ticker, rptcik, quarter, classtype};

            var returnValue =
                FactUdf.BatchRunner.Run(workbookName, FactUdfNameEnum.FactFundPercentChg, paramValues);

            // Only #N/A takes the caller-free ReturnHelper overload; every other value or error
            // also passes the caller.
            if (returnValue is ExcelError && ((ExcelError)returnValue).Equals(ExcelError.ExcelErrorNA)) 
            {
                return FactUdf.ReturnHelper(returnValue);
            }

            return FactUdf.ReturnHelper(returnValue, caller);
        }

    }
    
    #region Client
        
    public class FactFundPercentChg : FactRequest
    {
        /// <summary>
        /// Required.Always makes Newtonsoft.Json reject a missing or null value; FactId is a long,
        /// so it can never be null.
        /// </summary>
        [JsonProperty(propertyName: "factId", Required = Required.Always)]
        public readonly long FactId;

        [JsonProperty(propertyName: "requestId", Required = Required.Always)]
        public string RequestId { get; private set; }

        [JsonProperty(propertyName: "ticker")] public string Ticker { get; set; }

        [JsonProperty(propertyName: "rptcik")] public string Rptcik { get; set; }
        
        [JsonProperty(propertyName: "quarter")]
        public string Quarter { get; set; }

        /// <summary>
        /// DefaultValue only changes output under a DefaultValueHandling setting that uses it, such
        /// as Ignore, which would drop an empty classtype.
        /// </summary>
        [JsonProperty(propertyName: "classtype")]
        [DefaultValue("")]
        public string Classtype { get; set; }

        public FactFundPercentChg(string requestId, 
                                        string ticker,
                                        string rptcik,
                                        string quarter,
                                        string classtype)
        {
            // The id is looked up by the runtime class name, so renaming this class changes the
            // key passed to GetFactId.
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
