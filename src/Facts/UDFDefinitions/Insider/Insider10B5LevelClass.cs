/*
 * Registers an Excel function that returns a text level of recent 10b5-1 selling for one ticker.
 * The caller reference drives both the workbook lookup and the return handling. The batch runner
 * is reached only after the wizard and authentication check lets the call through.
 */
using ExcelDna.Documentation;
using ExcelDna.Integration;
using RalvoNor.Addin.Excel.Facts.UDFDefinitions;
using Newtonsoft.Json;
using PostSharp.Aspects;

namespace RalvoNor.Addin.Excel.Facts.UDFDefinitions.Insider
{
    public static class Insider10B5LevelClass
    {
        [ExcelFunctionDoc(
             Name = "IS_Insider10b5Level",
             Category = "Contoso Insider", 
             Description = "The current level of 10b5-1 Selling activity based on comparing the company's most recent rolling 90-day 10b5-1 activity versus the company's past history. Will return a values of: Well Above, Above, Average, Below and Well Below.",
             Summary = "Full Summary Description",
             Returns = "Text",
             Remarks = "Usage Comments",
             HelpTopic = "https://www.equity-research.example/download.php?id=1195",
             IsVolatile = false,
             IsMacroType = true)]
        public static object Insider10B5Level(
            [ExcelArgument( Description = "Enter the Ticker of the Stock Symbol - if entering directly in the formula enter with quotes, i.e. \"MFST\"" )] string ticker
        )
        {
            ExcelReference callerReference = XlCall.Excel(XlCall.xlfCaller) as ExcelReference;

            var wizardResult = FactUdf.HandleFunctionWizardAndNoAuthentication( callerReference );
            if ( wizardResult != null )
            {   // the wizardResult has some error return it
                return wizardResult;
            }
            string sheetName = (string) XlCall.Excel(XlCall.xlSheetNm, callerReference);
            // The batch runner receives the workbook name, not the sheet name, so cells on
            // different sheets of one workbook pass the same name here.
            string workbookName = AddIn.GetRalvoNorApplication().WorkbookNameRegex.Match( sheetName ).Groups[1].Value;
            object[] parameters = { ticker};
            object result = FactUdf.BatchRunner.Run(workbookName, FactIdentities.FactUdfNameEnum.FactInsider10B5Level, parameters);

            // Only #N/A goes back without the caller reference; every other value, error or not,
            // reaches ReturnHelper together with the calling cell.
            if ( result is ExcelError && (ExcelError)result == ExcelError.ExcelErrorNA )
            {
                return FactUdf.ReturnHelper( result, null );
            }
            return FactUdf.ReturnHelper( result, callerReference );
        }
        
    }
}
