/*
 * Registers a macro-type Excel worksheet function for a SuperFund's percent change in shares of a
 * ticker in a quarter, and defines the matching request object. The function reads its calling
 * cell and runs the wizard/authentication check, which can end the call early. It then takes the
 * workbook name from the sheet name and hands the four arguments to the batch runner under
 * FactSuperFundPercentChg, an identity that shares its name with the request class below. The
 * result goes back through the return helper, without the calling cell when it is #N/A.
 */
using ExcelDna.Documentation;
using ExcelDna.Integration;
using PostSharp.Aspects;
using System;
using System.ComponentModel;
using Newtonsoft.Json;
namespace RalvoNor.Addin.Excel.Facts.UDFDefinitions.SuperFund
{
    public static class SuperFundPercentChgClass
    {
        [ExcelFunctionDoc(
            Name = "IS_SuperFundPercentChg",
            Category = "Verity SuperFund",
            Description = "The percent change in shares of a company owned by a SuperFund for a respective quarter. New holdings denoted by \"New\".", 
            Summary = "Full Summary Description",
            Returns = "Double",
            Remarks = "Usage Comments",
            HelpTopic = "https://help.example/download.php?id=1195", IsVolatile = false, IsMacroType = true)]
        [DefaultParameters]
        public static Object SuperFundPercentChg(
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
            // Takes the calling cell found above, which may be null when the function is not
            // called from a cell, because the `as` cast then fails.
            var result = FactUdf.HandleFunctionWizardAndNoAuthentication(caller);
            // A non-null result ends the call here, before any sheet lookup or batch run.
            if (result != null)
            {
                return result;
            }
            //When entered in the workbook directly it will return the calling book and sheet as a variable, 
            //but not strings from its direct entry in a function
            string bookSheetName = (string) XlCall.Excel(XlCall.xlSheetNm, caller);

            //Book name is the character after the [ and before the ]
            string bookName = AddIn.GetRalvoNorApplication().WorkbookNameRegex.Match(bookSheetName).Groups[1].Value;

            // The order ticker, sfid, quarter, classtype is the same as the request class
            // constructor's parameters after requestId.
            var arguments = new object[] { ticker, sfid, quarter, classtype };

            // If the workbook regex found no match, Groups[1].Value is an empty string, and that
            // empty bookName is what the runner receives.
            var calculation = FactUdf.BatchRunner.Run(bookName, FactIdentities.FactUdfNameEnum.FactSuperFundPercentChg, arguments);

            // The `is` test runs before the cast, so only an ExcelError is cast; every other
            // value, including other error codes, goes to the else branch.
            if (calculation is ExcelError && (ExcelError)calculation == ExcelError.ExcelErrorNA)
            {
                // #N/A goes back with no caller reference.
                return FactUdf.ReturnHelper(calculation, null);
            }
            else
            {
                // Values and every error other than #N/A go back with the calling cell.
                return FactUdf.ReturnHelper(calculation, caller);
            }
        }        
    }

    public class FactSuperFundPercentChg : FactRequest
    {
        /// <summary>
        /// With Required.Always, Json.NET throws when deserialized input lacks this key; being a
        /// long, the field is never null when written.
        /// </summary>
        [JsonProperty("factId", Required = Required.Always)]
        public readonly long FactId;

        /// <summary>
        /// Only the constructor sets this; a null requestId makes serialization throw under
        /// Required.Always.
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
        /// DefaultValue changes output only when the serializer uses a DefaultValueHandling
        /// setting.
        /// </summary>
        [DefaultValue("")]
        [JsonProperty("classtype")]
        public string Classtype { get; set; }

        public FactSuperFundPercentChg(
            string requestId
            , string ticker
            , string sfid
            , string quarter
            , string classtype)
        {
            // GetType().Name gives the runtime type name, so a subclass would look up its own name
            // instead of FactSuperFundPercentChg.
            FactId = FactIdentities.GetFactId(GetType().Name);
            RequestId = requestId;
            Ticker = ticker;
            Sfid = sfid;
            Quarter = quarter;
            Classtype = classtype;
        }
    }


}
