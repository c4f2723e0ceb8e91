/*
 * Exposes an Excel worksheet function that takes a ticker, finds the workbook of the calling cell,
 * and hands the ticker to the shared fact batch runner under the company-score fact identity. The
 * wizard and authentication gate runs before any other work. The caller reference fetched first is
 * reused for both the sheet-name lookup and the final return formatting.
 */
using System;
using ExcelDna.Documentation;
using ExcelDna.Integration;
using RalvoNor.Addin.Excel.Facts.UDFDefinitions;
using Newtonsoft.Json;
using PostSharp.Aspects;

namespace RalvoNor.Addin.Excel.Facts.UDFDefinitions.Insider
{
    public static class CompanyScoreClass
    {
        [ExcelFunctionDoc(
             Name = "IS_CompanyScore",
             Category = "Contoso Insider", 
             Description = "The ranking of insider sentiment for a company on a scale of 0.3 to 10 (most positive). The Company Score is not recommended as a stand-alone metric as it misses some of the more nuanced type of behaviors, particulary on the selling side.",
             Summary = "Full Summary Description",
             Returns = "Double",
             Remarks = "Usage Comments",
             HelpTopic = "https://www.equity-research.example/download.php?id=1195",
             IsVolatile = false,
             IsMacroType = true)]
        public static object CompanyScore(
            [ExcelArgument( Description = "Enter the Ticker of the Stock Symbol - if entering directly in the formula enter with quotes, i.e. \"MFST\"" )] string ticker
        )
        {
            // xlfCaller yields an ExcelReference only when a worksheet cell is calling; for any
            // other caller the as-cast gives null, and that null is what the later calls receive.
            ExcelReference callerReference = XlCall.Excel(XlCall.xlfCaller) as ExcelReference;

            var wizardResult = FactUdf.HandleFunctionWizardAndNoAuthentication( callerReference );
            if ( wizardResult != null )
            {   // the wizardResult has some error return it
                return wizardResult;
            }
            // xlSheetNm returns the sheet name in Excel's form with the workbook name in square
            // brackets before the sheet; the regex on the next line takes its first capture group
            // from that text.
            string sheetName = (string) XlCall.Excel(XlCall.xlSheetNm, callerReference);
            string workbookName = AddIn.GetRalvoNorApplication().WorkbookNameRegex.Match( sheetName ).Groups[1].Value;
            object[] parameters = { ticker};
            object result = FactUdf.BatchRunner.Run(workbookName, FactIdentities.FactUdfNameEnum.FactCompanyScore, parameters);

            if ( result is ExcelError && (ExcelError)result == ExcelError.ExcelErrorNA )
            {
                return FactUdf.ReturnHelper( result, null );
            }
            return FactUdf.ReturnHelper( result, callerReference );
        }
        
    }
}
