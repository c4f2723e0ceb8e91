using ExcelDna.Documentation;
using ExcelDna.Integration;

namespace RalvoNor.Addin.Excel.Facts.UDFDefinitions.General
{
    /// <summary>
    /// Excel entry point for IS_Industry; the result comes from the batched fact request keyed by
    /// FactIndustry rather than being computed here.
    /// </summary>
    public static class IndustryClass
    {
        [ExcelFunctionDoc(Name = "IS_Industry", Category = "Verity General", Description = "The specific industry for the company. We manually add sectors / industries to companies and generally follow the GICS structure.",
            Summary = "Full Summary Description",
            Returns = "Text",
            Remarks = "Usage Comments",
            HelpTopic = "https://docs.example/download.php?id=1195",
            IsVolatile = false,
            IsMacroType = true 
            )]
        public static object Industry([ExcelArgument(Description = "Enter the Ticker of the Stock Symbol - if entering directly in the formula enter with quotes, i.e. \"MFST\"")] string ticker)
        {
            var caller = XlCall.Excel(XlCall.xlfCaller) as ExcelReference; //get a reference to the caller cell we need this to write the fact result back down
            var handleFunctionWizardAndNoAuthentication = FactUdf.HandleFunctionWizardAndNoAuthentication(caller); //function wizard has to do with looking at the formula elements in the wizard and populating description of the formula - important for transparency
            if (handleFunctionWizardAndNoAuthentication != null) return handleFunctionWizardAndNoAuthentication; //if not null then the handle function wizard call is leaving us with a cell display value

            //at this point we have passed the formula wizard handling and now we proceed to the actual function wizard
            var name = (string) XlCall.Excel(XlCall.xlSheetNm, caller);
            // The workbook context is the first capture group of the workbook name pattern; when
            // the pattern does not match, Groups[1].Value is an empty string, not null.
            var matched = AddIn.GetRalvoNorApplication().WorkbookNameRegex.Match(name);
            string context = matched.Groups[1].Value;

            var args = new object[]{ticker}; //for no quote handling, have to array-ify the parameters otherwise they get interpreted separately from the deferring islulities
            var result = FactUdf.BatchRunner.Run(context, FactIdentities.FactUdfNameEnum.FactIndustry, args);
            // An #N/A result goes through the overload without the caller, so it is returned
            // without being tied to the calling cell.
            if (result is ExcelError && (ExcelError) result == ExcelError.ExcelErrorNA)
            {
                return FactUdf.ReturnHelper(result);
            }
            // Any other result, including a value, is returned with the caller so it can be
            // written back into that cell.
            return FactUdf.ReturnHelper(result, caller);
        }
    }
}
