using ExcelDna.Documentation;
using ExcelDna.Integration;

namespace RalvoNor.Addin.Excel.Facts.UDFDefinitions.General
{
    /// <summary>
    /// Excel entry point for IS_RecentClosePrice; it takes only a ticker, so the service decides
    /// which close counts as the most recent.
    /// </summary>
    public static class RecentClosePriceClass
    {
        [ExcelFunctionDoc(Name = "IS_RecentClosePrice", Category = "Verity General", Description = "The stock price close based on yesterday's close price.",
            Summary = "Full Summary Description",
            Returns = "Double",
            Remarks = "Usage Comments",
            HelpTopic = "https://docs.example/download.php?id=1195",
            IsVolatile = false,
            IsMacroType = true
        )]
        [ValidateParameters]
        public static object RecentClosePrice([ExcelArgument(Description = "Enter the Ticker of the Stock Symbol - if entering directly in the formula enter with quotes, i.e. \"MFST\"")] string ticker)
        {
            var caller = XlCall.Excel(XlCall.xlfCaller) as ExcelReference; //get a reference to the caller cell we need this to write the fact result back down
            var handleFunctionWizardAndNoAuthentication = FactUdf.HandleFunctionWizardAndNoAuthentication(caller); //function wizard has to do with looking at the formula elements in the wizard and populating description of the formula - important for transparency
            if (handleFunctionWizardAndNoAuthentication != null) return handleFunctionWizardAndNoAuthentication; //if not null then the handle function wizard call is leaving us with a cell display value

            //at this point we have passed the formula wizard handling and now we proceed to the actual function wizard
            var name = (string)XlCall.Excel(XlCall.xlSheetNm, caller);
            // If the sheet name does not match, the context passed to the batch runner is an empty
            // string.
            var matched = AddIn.GetRalvoNorApplication().WorkbookNameRegex.Match(name);
            string context = matched.Groups[1].Value;

            var args = new object[] { ticker }; //for no quote handling, have to array-ify the parameters otherwise they get interpreted separately from the deferring islulities
            var result = FactUdf.BatchRunner.Run(context, FactIdentities.FactUdfNameEnum.FactRecentClosePrice, args);
            // #N/A is returned through the overload without the caller; other results are written
            // back to the calling cell.
            if (result is ExcelError && (ExcelError)result == ExcelError.ExcelErrorNA)
            {
                return FactUdf.ReturnHelper(result);
            }
            return FactUdf.ReturnHelper(result, caller);
        }
    }
}
