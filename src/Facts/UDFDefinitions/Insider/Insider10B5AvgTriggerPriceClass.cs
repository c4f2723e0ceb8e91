/*
 * Registers an Excel function that returns the average 10b5-1 trigger price for a ticker,
 * optionally limited by look-back days and a minimum trigger count. It resolves the calling cell
 * and lets the wizard and authentication check short-circuit the call. It then derives the
 * workbook name from the sheet name, runs the fact through the shared batch runner and shapes the
 * reply with ReturnHelper.
 */
using System;
using ExcelDna.Documentation;
using ExcelDna.Integration;
using RalvoNor.Addin.Excel.Facts.UDFDefinitions;
using Newtonsoft.Json;
using PostSharp.Aspects;

namespace RalvoNor.Addin.Excel.Facts.UDFDefinitions.Insider
{
    public static class Insider10B5AvgTriggerPriceClass
    {
        [ExcelFunctionDoc(
             Name = "IS_Insider10b5AvgTriggerPrice",
             Category = "Contoso Insider", 
             Description = "The average trigger-price based on a minimum number of 10b5-1 Trigger Sales in the period. Returns the simple average of all Trigger prices for the period.",
             Summary = "Full Summary Description",
             Returns = "Double",
             Remarks = "Usage Comments",
             HelpTopic = "https://www.equity-research.example/download.php?id=1195",
             IsVolatile = false,
             IsMacroType = true)]
        public static object Insider10B5AvgTriggerPrice(
            [ExcelArgument( Description = "Enter the Ticker of the Stock Symbol - if entering directly in the formula enter with quotes, i.e. \"MFST\"" )] string ticker,  
            [ExcelArgument( Description = "Enter the number of Days to look back for activity" ), OptionalFactParameter, DayFactParameter] string days,
            [ExcelArgument( Description = "Enter the Minimum Triggers - this can be left blank which will default to 1 Trigger" ), OptionalFactParameter, DayFactParameter] string minimumTriggers
        )
        {
            ExcelReference callerReference = XlCall.Excel(XlCall.xlfCaller) as ExcelReference;

            var wizardResult = FactUdf.HandleFunctionWizardAndNoAuthentication( callerReference );
            if ( wizardResult != null )
            {   // the wizardResult has some error return it
                return wizardResult;
            }
            string sheetName = (string) XlCall.Excel(XlCall.xlSheetNm, callerReference);
            string workbookName = AddIn.GetRalvoNorApplication().WorkbookNameRegex.Match( sheetName ).Groups[1].Value;
            // The three arguments go in the order the function declares them, which is also the
            // order the matching request class constructor takes them after its request id.
            object[] parameters = { ticker, days, minimumTriggers};
            object result = FactUdf.BatchRunner.Run(workbookName, FactIdentities.FactUdfNameEnum.FactInsider10B5AvgTriggerPrice, parameters);

            // The is-test must come first: unboxing a result that is not an ExcelError with this
            // cast would throw InvalidCastException, and && stops before the cast runs.
            if ( result is ExcelError && (ExcelError)result == ExcelError.ExcelErrorNA )
            {
                return FactUdf.ReturnHelper( result, null );
            }
            return FactUdf.ReturnHelper( result, callerReference );
        }
        
    }
}
