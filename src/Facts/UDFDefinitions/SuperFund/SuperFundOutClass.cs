/*
 * Exposes the worksheet function IS_SuperFundOut to Excel. The calling cell's reference drives the
 * whole call: it feeds FactUdf's early-exit check, the xlSheetNm lookup that yields the sheet
 * name, and finally ReturnHelper. The workbook name is cut from the sheet name by the
 * application's regex and passed with the four arguments to the batch runner, keyed by the
 * FactSuperFundOut fact.
 */
using ExcelDna.Documentation;
using ExcelDna.Integration;
using System;
using Microsoft.CSharp.RuntimeBinder;

namespace RalvoNor.Addin.Excel.Facts.UDFDefinitions.SuperFund
{
    public static class SuperFundOutClass
    {
        /// <summary>
        /// IsMacroType = true is required because the function calls xlSheetNm, which Excel allows
        /// only from macro-type functions.
        /// </summary>
        [ExcelFunctionDoc(
            Name = "IS_" + nameof(SuperFundOut),
            Category = "Verity SuperFund",
            Description = "The percent of shares outstanding of a company owned by a SuperFund for a respective quarter.",
            Summary = "Full Summary Description",
            Returns = "Double",
            Remarks = "Usage Comments",
            HelpTopic = "https://docs.example/download.php?id=1195",
            IsVolatile = false,
            IsMacroType = true
        )]
        [ValidateParameters]
        [DefaultParameters]
        public static object SuperFundOut(
            [ExcelArgument(Description = "Enter the Ticker of the Stock Symbol - if entering directly in the formula enter with quotes, i.e. \"MFST\"")] string ticker,
            [ExcelArgument(Description = "Enter the ID of your SuperFund - see Help Docs for more on where to find this value")] string sfid,
            [ExcelArgument(Description = "Enter Quarter of the desired period - must be input as \"QX'YY\"")]
            [QuarterFactParameter] string quarter,
            [ExcelArgument(Description = "The type of holding: enter \"e\" for Equity(default); \"p\" for Put; \"c\" for Call.")]
            [OptionalFactParameter(Default = "E")] string classtype
        )
        {
            // The reference is null when the caller is not a cell reference, because the as cast
            // does not throw.
            var excelRef = XlCall.Excel(XlCall.xlfCaller) as ExcelReference;
            var helper = FactUdf.HandleFunctionWizardAndNoAuthentication(excelRef);
            if (helper != null) return helper;

            // xlSheetNm returns the caller's sheet name, which the regex on the next lines reduces
            // to the group used as the workbook name.
            var sheetName = (string) XlCall.Excel(XlCall.xlSheetNm, excelRef);
            var isApplication = AddIn.GetRalvoNorApplication();
            var workbookName = isApplication.WorkbookNameRegex.Match(sheetName).Groups[1].Value;
            // The argument order matches the FactSuperFundOut constructor after its request id:
            // ticker, sfid, quarter, classtype.
            object[] args = {ticker, sfid, quarter, classtype};
            var returnValue = FactUdf.BatchRunner.Run(workbookName, FactIdentities.FactUdfNameEnum.FactSuperFundOut, args);

            // For example, an #N/A error goes to ReturnHelper with a null reference, while a
            // result of 0.45 goes with excelRef.
            return returnValue is ExcelError && (ExcelError)returnValue == ExcelError.ExcelErrorNA
                ? FactUdf.ReturnHelper(returnValue, null)
                : FactUdf.ReturnHelper(returnValue, excelRef);
            
        }
    }
}
