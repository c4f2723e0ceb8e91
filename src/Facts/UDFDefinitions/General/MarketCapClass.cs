using ExcelDna.Documentation;
using ExcelDna.Integration;

namespace RalvoNor.Addin.Excel.Facts.UDFDefinitions.General
{
    /// <summary>
    /// Excel entry point for IS_MarketCap; the date argument is optional, so it arrives as object
    /// and may be missing, empty, or a date.
    /// </summary>
    public static class MarketCapClass
    {
        [ExcelFunctionDoc(Name = "IS_MarketCap", Category = "Verity General", Description = "The market cap calculated taking the stock price close on the respective date * shares outstanding as of the stock price date.", 
            Summary = "Full Summary Description",
            Returns = "Double",
            Remarks = "Usage Comments",
            HelpTopic = "https://docs.example/download.php?id=1195",
            IsVolatile = false,
            IsMacroType = true
            )]
        [ValidateParameters]
        [UpdateExcelDateParameters]
        public static object MarketCap([ExcelArgument(Description = "Enter the Ticker of the Stock Symbol - if entering directly in the formula enter with quotes, i.e. \"MFST\"")] string ticker, 
                                        [ExcelArgument(Description = "Enter \"YYYY-MM-DD\" or reference a cell with a date - the formula will reference this date.")] [OptionalFactParameter] [DateFactParameter] object date)
        {
            var caller = XlCall.Excel(XlCall.xlfCaller) as ExcelReference; //get a reference to the caller cell we need this to write the fact result back down
            var handleFunctionWizardAndNoAuthentication = FactUdf.HandleFunctionWizardAndNoAuthentication(caller); //function wizard has to do with looking at the formula elements in the wizard and populating description of the formula - important for transparency
            if (handleFunctionWizardAndNoAuthentication != null) return handleFunctionWizardAndNoAuthentication; //if not null then the handle function wizard call is leaving us with a cell display value

            //at this point we have passed the formula wizard handling and now we proceed to the actual function wizard
            var name = (string) XlCall.Excel(XlCall.xlSheetNm, caller);
            // With no regex match the context is an empty string and the call still goes to the
            // batch runner.
            var matched = AddIn.GetRalvoNorApplication().WorkbookNameRegex.Match(name);
            string context = matched.Groups[1].Value;

            // The date is passed as the raw object; turning it into DateTime or null happens in
            // the FactMarketCap constructor.
            var args = new object[]{ticker, date}; //for no quote handling, have to array-ify the parameters otherwise they get interpreted separately from the deferring islulities
            var result = FactUdf.BatchRunner.Run(context, FactIdentities.FactUdfNameEnum.FactMarketCap, args);
            // #N/A skips the caller-bound return path; values and other errors go back to the
            // calling cell.
            if (result is ExcelError && (ExcelError) result == ExcelError.ExcelErrorNA)
            {
                return FactUdf.ReturnHelper(result);
            }
            return FactUdf.ReturnHelper(result, caller);
        }
    }
}
