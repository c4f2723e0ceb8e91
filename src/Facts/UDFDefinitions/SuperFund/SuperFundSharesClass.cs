/*
 * Registers a macro-type Excel worksheet function for the total shares of a ticker held by a
 * SuperFund in a quarter, and defines the request object for that fact. A call first gets the
 * calling cell and passes it to the wizard/authentication check, which can return early. Otherwise
 * the workbook name is cut from the sheet name with the application's regex. The four arguments
 * then go to the batch runner under the FactSuperFundShares identity, and the return helper shapes
 * the result, leaving out the caller on #N/A.
 */
using ExcelDna.Documentation;
using ExcelDna.Integration;
using PostSharp.Aspects;
using System;
using System.ComponentModel;
using Newtonsoft.Json;
namespace RalvoNor.Addin.Excel.Facts.UDFDefinitions.SuperFund
{
    public static class SuperFundSharesClass
    {
        [ExcelFunctionDoc(
            Name = "IS_SuperFundShares",
            Category = "Verity SuperFund",
            Description = "The total number of shares of a company owned by a SuperFund for a respective quarter.",
            Summary = "Full Summary Description",
            Returns = "Double",
            Remarks = "Usage Comments",
            HelpTopic = "https://help.example/download.php?id=1195", IsVolatile = false, IsMacroType = true)]
        [DefaultParameters]
        public static Object SuperFundShares(
              [ExcelArgument(Description = "Enter the Ticker of the Stock Symbol - if entering directly in the formula enter with quotes, i.e. \"MFST\"")]
              string ticker
              , [ExcelArgument(Description = "Enter the ID of your SuperFund - see Help Docs for more on where to find this value")]
              string sfid
              , [ExcelArgument(Description = "Enter Quarter of the desired period - must be input as \"QX'YY\"")]
              [QuarterFactParameter()]
              string quarter
              , [ExcelArgument(Description = "The type of holding: enter \"e\" for Equity(default); \"p\" for Put; \"c\" for Call.")]
              [OptionalFactParameter(Default = "E")]
              string classtype)
        {
            //  Always check whether we're being called directly from the function wizard before doing anything else.
            var caller = XlCall.Excel(XlCall.xlfCaller) as ExcelReference;
            // Any non-null value from this check becomes the cell's result at once.
            var result = FactUdf.HandleFunctionWizardAndNoAuthentication(caller);
            if (result != null)
            {
                return result;
            }
            //When entered in the workbook directly it will return the calling book and sheet as a variable, 
            //but not strings from its direct entry in a function
            string bookSheetName = (string) XlCall.Excel(XlCall.xlSheetNm, caller);

            //Book name is the character after the [ and before the ]
            string bookName = AddIn.GetRalvoNorApplication().WorkbookNameRegex.Match(bookSheetName).Groups[1].Value;

            // These arguments keep the parameter order of the FactSuperFundShares constructor
            // after requestId.
            var arguments = new object[] { ticker, sfid, quarter, classtype };

            // The enum member is named like the FactSuperFundShares class; a regex miss leaves
            // bookName empty here.
            var calculation = FactUdf.BatchRunner.Run(bookName, FactIdentities.FactUdfNameEnum.FactSuperFundShares, arguments);

            // The type test guards the cast; non-error values and other error codes take the else
            // branch.
            if (calculation is ExcelError && (ExcelError)calculation == ExcelError.ExcelErrorNA)
            {
                // On #N/A the return helper gets null instead of the calling cell.
                return FactUdf.ReturnHelper(calculation, null);
            }
            else
            {
                // All other results are returned together with the calling cell reference.
                return FactUdf.ReturnHelper(calculation, caller);
            }
        }        
    }

    public class FactSuperFundShares : FactRequest
    {
        /// <summary>
        /// Required.Always makes Json.NET reject deserialized input that is missing factId; this
        /// readonly field is set only in the constructor.
        /// </summary>
        [JsonProperty("factId", Required = Required.Always)]
        public readonly long FactId;

        /// <summary>
        /// The private setter leaves the constructor as the only writer; a null value fails
        /// serialization.
        /// </summary>
        [JsonProperty("requestId", Required = Required.Always)]
        public string RequestId { get; private set; }

        [JsonProperty("ticker")]
        public string Ticker { get; set; }

        [JsonProperty("sfid")]
        public string Sfid { get; set; }    

        [JsonProperty("quarter")]
        public string Quarter { get; set; }

        /// <summary>
        /// The empty-string default matters only under a DefaultValueHandling serializer setting.
        /// </summary>
        [DefaultValue("")]
        [JsonProperty("classtype")]
        public string Classtype { get; set; }

        public FactSuperFundShares(
            string requestId
            , string ticker
            , string sfid
            , string quarter
            , string classtype)
        {
            // Looks up the id by the runtime type name, so renaming this class changes which id is
            // fetched.
            FactId = FactIdentities.GetFactId(GetType().Name);
            RequestId = requestId;
            Ticker = ticker;
            Sfid = sfid;
            Quarter = quarter;
            Classtype = classtype;
        }
    }
}
