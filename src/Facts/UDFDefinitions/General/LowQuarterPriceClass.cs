using ExcelDna.Documentation;
using ExcelDna.Integration;

namespace RalvoNor.Addin.Excel.Facts.UDFDefinitions.General
{
    /// <summary>
    /// Excel entry point for IS_LowQuarterPrice; ValidateParameters and QuarterFactParameter are
    /// attributes on the method and argument, and the quarter text goes on as typed.
    /// </summary>
    public static class LowQuarterPriceClass
    {
        [ExcelFunctionDoc(Name = "IS_LowQuarterPrice", Category = "Verity General", Description = "The low stock price close during the respective quarter.",
            Summary = "Full Summary Description",
            Returns = "Double",
            Remarks = "Usage Comments",
            HelpTopic = "https://docs.example/download.php?id=1195",
            IsVolatile = false,
            IsMacroType = true
            )]
        [ValidateParameters]
        public static object LowQuarterPrice([ExcelArgument(Description = "Enter the Ticker of the Stock Symbol - if entering directly in the formula enter with quotes, i.e. \"MFST\"")] string ticker,
                                                [ExcelArgument(Description = "Enter Quarter of the desired period - must be input as \"QX'YY\"")] [QuarterFactParameter] string quarter)
        {
            var caller = XlCall.Excel(XlCall.xlfCaller) as ExcelReference; //get a reference to the caller cell we need this to write the fact result back down
            var handleFunctionWizardAndNoAuthentication = FactUdf.HandleFunctionWizardAndNoAuthentication(caller); //function wizard has to do with looking at the formula elements in the wizard and populating description of the formula - important for transparency
            if (handleFunctionWizardAndNoAuthentication != null) return handleFunctionWizardAndNoAuthentication; //if not null then the handle function wizard call is leaving us with a cell display value

            //at this point we have passed the formula wizard handling and now we proceed to the actual function wizard
            var name = (string)XlCall.Excel(XlCall.xlSheetNm, caller);
            // An unmatched sheet name leaves the context as an empty string rather than stopping
            // the call.
            var matched = AddIn.GetRalvoNorApplication().WorkbookNameRegex.Match(name);
            string context = matched.Groups[1].Value;

            // The order of the args array must match the FactLowQuarterPrice constructor, ticker
            // then quarter.
            var args = new object[] { ticker, quarter }; //for no quote handling, have to array-ify the parameters otherwise they get interpreted separately from the deferring islulities
            var result = FactUdf.BatchRunner.Run(context, FactIdentities.FactUdfNameEnum.FactLowQuarterPrice, args);
            // #N/A is returned without the caller reference; every other result is bound to the
            // calling cell.
            if (result is ExcelError && (ExcelError)result == ExcelError.ExcelErrorNA)
            {
                return FactUdf.ReturnHelper(result);
            }
            return FactUdf.ReturnHelper(result, caller);
        }
    }
}
