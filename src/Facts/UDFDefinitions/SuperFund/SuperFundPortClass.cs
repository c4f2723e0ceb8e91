using ExcelDna.Documentation;
using ExcelDna.Integration;
using PostSharp.Aspects;
using System;
using System.ComponentModel;
using Newtonsoft.Json;
namespace RalvoNor.Addin.Excel.Facts.UDFDefinitions.SuperFund
{
    //Since this class was created as an Excel FUNCTION we add the attributes from Excel DNA
    //But if this class was created as a Excel MACRO we'd just need to provide the Attribute 
    //[ExcelMacroArgument("Stuff")]
    public static class SuperFundPortClass
    {
        /// <summary>
        /// IsMacroType = true is needed because the body calls xlfCaller and xlSheetNm.
        /// </summary>
        [ExcelFunctionDoc(
            Name = "IS_SuperFundPort",
            Category = "Verity SuperFund",
            Description = "The percentage portfolio of a company owned by a SuperFund for a respective quarter.", 
            Summary = "Full Summary Description",
            Returns = "Double",
            Remarks = "Usage Comments",
            HelpTopic = "https://help.example/download.php?id=1195", IsVolatile = false, IsMacroType = true)]
        [DefaultParameters]
        public static Object SuperFundPort(
              [ExcelArgument(Description = "Enter the Ticker of the Stock Symbol - if entering directly in the formula enter with quotes, i.e. \"MFST\"")]
              string ticker
              , [ExcelArgument(Description = "Enter the ID of your SuperFund - see Help Docs for more on where to find this value")]
              string sfid
              , [ExcelArgument(Description = "Enter Quarter of the desired period - must be input as \"QX'YY\"")]
              [QuarterFactParameter()]
              string quarter
              , [ExcelArgument(Description = "The type of holding: enter \"e\" for Equity(default); \"p\" for Put; \"c\" for Call.")]
              [OptionalFactParameter(Default = "E")]
              string classtype
              )
        {
            //  Always check whether we're being called directly from the function wizard before doing anything else.
            var caller = XlCall.Excel(XlCall.xlfCaller) as ExcelReference;
            // Returning early here keeps the wizard from firing a request on every keystroke and
            // keeps unauthenticated sessions from reaching the runner.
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

            // Positional arguments; keep them in the same order as the FactSuperFundPort
            // constructor after requestId.
            var arguments = new object[] { ticker, sfid, quarter, classtype };

            // The book name scopes the request to the calling workbook. If the regex does not
            // match, Groups[1].Value is an empty string and no exception is raised.
            var calculation = FactUdf.BatchRunner.Run(bookName, FactIdentities.FactUdfNameEnum.FactSuperFundPort, arguments);

            // Only #N/A is returned without a caller reference; every other value or error keeps
            // the cell binding.
            if (calculation is ExcelError && (ExcelError)calculation == ExcelError.ExcelErrorNA)
            {
                return FactUdf.ReturnHelper(calculation, null);
            }
            else
            {
                return FactUdf.ReturnHelper(calculation, caller);
            }
        }        
    }

    /// <summary>
    /// Serialized request for a portfolio weight fact, sharing its shape with the other SuperFund
    /// requests.
    /// </summary>
    public class FactSuperFundPort : FactRequest
    {
        [JsonProperty("factId", Required = Required.Always)]
        public readonly long FactId;

        [JsonProperty("requestId", Required = Required.Always)]
        public string RequestId { get; private set; }

        [JsonProperty("ticker")]
        public string Ticker { get; set; }

        [JsonProperty("sfid")]
        public string Sfid { get; set; }

        [JsonProperty("quarter")]
        public string Quarter { get; set; }

        /// <summary>
        /// DefaultValue("") marks an empty classtype as Json.NET's default, so it may be left out
        /// when DefaultValueHandling ignores defaults.
        /// </summary>
        [DefaultValue("")]
        [JsonProperty("classtype")]
        public string Classtype { get; set; }

        public FactSuperFundPort(
            string requestId
            , string ticker
            , string sfid
            , string quarter
            , string classtype)
        {
            // GetType().Name keys the fact id table; a subclass would resolve its own name, not
            // this one.
            FactId = FactIdentities.GetFactId(GetType().Name);
            RequestId = requestId;
            Ticker = ticker;
            Sfid = sfid;
            Quarter = quarter;
            Classtype = classtype;
        }
    }


}
