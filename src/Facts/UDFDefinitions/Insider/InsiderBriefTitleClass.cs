/*
 * Registers an Excel function that returns the title of the most recent research brief for a
 * ticker, optionally filtered by brief types and look-back days. The arguments pass through as raw
 * strings, and this method does no parsing or validation of them.
 */
using ExcelDna.Documentation;
using ExcelDna.Integration;
using RalvoNor.Addin.Excel.Facts.UDFDefinitions;
using Newtonsoft.Json;
using PostSharp.Aspects;

namespace RalvoNor.Addin.Excel.Facts.UDFDefinitions.Insider
{
    public static class InsiderBriefTitleClass
    {
        [ExcelFunctionDoc(
             Name = "IS_InsiderBriefTitle",
             Category = "Contoso Insider", 
             Description = "The title of Contoso's most recent research coverage for the company. The title should give an indication of the more nuanced types of activity and the potential valuation levels insiders are staking out.",
             Summary = "Full Summary Description",
             Returns = "Text",
             Remarks = "Usage Comments",
             HelpTopic = "https://www.equity-research.example/download.php?id=1195",
             IsVolatile = false,
             IsMacroType = true)]
        public static object InsiderBriefTitle(
            [ExcelArgument( Description = "Enter the Ticker of the Stock Symbol - if entering directly in the formula enter with quotes, i.e. \"MFST\"" )] string ticker,  
            [ExcelArgument( Description = "Enter \"AS\" - Actionable Sell, \"IS\" - Info Sell, \"AB\" - Actionable Buy, \"IB\" - Info Buy. To enter multiple add as \"AS, IS\"" ), OptionalFactParameter] string briefTypes,  
            [ExcelArgument( Description = "Enter the number of Days to look back for activity" ), OptionalFactParameter, DayFactParameter] string days
        )
        {
            // Fetched before the wizard check because that check takes the caller reference as its
            // input.
            ExcelReference callerReference = XlCall.Excel(XlCall.xlfCaller) as ExcelReference;

            var wizardResult = FactUdf.HandleFunctionWizardAndNoAuthentication( callerReference );
            if ( wizardResult != null )
            {   // the wizardResult has some error return it
                return wizardResult;
            }
            // The same caller reference feeds xlSheetNm, so the workbook found is the one holding
            // the calling cell.
            string sheetName = (string) XlCall.Excel(XlCall.xlSheetNm, callerReference);
            string workbookName = AddIn.GetRalvoNorApplication().WorkbookNameRegex.Match( sheetName ).Groups[1].Value;
            // The arguments keep their declared order (ticker, brief types, days), which matches
            // the FactInsiderBriefTitle constructor after its request id.
            object[] parameters = { ticker, briefTypes, days};
            object result = FactUdf.BatchRunner.Run(workbookName, FactIdentities.FactUdfNameEnum.FactInsiderBriefTitle, parameters);

            if ( result is ExcelError && (ExcelError)result == ExcelError.ExcelErrorNA )
            {
                return FactUdf.ReturnHelper( result, null );
            }
            // Reached for any result other than #N/A, including other error values.
            return FactUdf.ReturnHelper( result, callerReference );
        }
        
    }
}
