/*
 * Exposes the worksheet function IS_SuperFundHolders to Excel. Each call finds the calling cell
 * and lets FactUdf return early for the cases it handles. It then reads the sheet name, extracts a
 * workbook name with the application's regex, and passes the four arguments to the shared batch
 * runner under the FactSuperFundHolders fact. The runner's result goes back through
 * FactUdf.ReturnHelper, and the caller reference is withheld only for #N/A.
 */
using ExcelDna.Documentation;
using ExcelDna.Integration;
using System;
using Microsoft.CSharp.RuntimeBinder;

namespace RalvoNor.Addin.Excel.Facts.UDFDefinitions.SuperFund
{
    public static class SuperFundHoldersClass
    {
        /// <summary>
        /// IsMacroType = true registers the function as macro-type, which Excel requires for the
        /// xlSheetNm call made further down.
        /// </summary>
        [ExcelFunctionDoc(
            Name = "IS_" + nameof(SuperFundHolders),
            Category = "Verity SuperFund",
            Description = "The count of Funds within the SuperFund who owned shares for the respective quarter. Funds who liquidated their holdings during the quarter are NOT included in this total.",
            Summary = "Full Summary Description",
            Returns = "Double",
            Remarks = "Usage Comments",
            HelpTopic = "https://docs.example/download.php?id=1195",
            IsVolatile = false,
            IsMacroType = true
        )]
        [ValidateParameters]
        [DefaultParameters]
        public static object SuperFundHolders(
            [ExcelArgument(Description = "Enter the Ticker of the Stock Symbol - if entering directly in the formula enter with quotes, i.e. \"MFST\"")] string ticker,
            [ExcelArgument(Description = "Enter the ID of your SuperFund - see Help Docs for more on where to find this value")] string sfid,
            [ExcelArgument(Description = "Enter Quarter of the desired period - must be input as \"QX'YY\"")]
            [QuarterFactParameter] string quarter,
            [ExcelArgument(Description = "The type of holding: enter \"e\" for Equity(default); \"p\" for Put; \"c\" for Call.")]
            [OptionalFactParameter(Default = "E")] string classtype
        )
        {
            // The as cast yields null instead of throwing when the caller is not a cell reference.
            var excelRef = XlCall.Excel(XlCall.xlfCaller) as ExcelReference;
            var helper = FactUdf.HandleFunctionWizardAndNoAuthentication(excelRef);
            // A non-null helper value ends the call before any sheet lookup or batch run.
            if (helper != null) return helper;

            var sheetName = (string) XlCall.Excel(XlCall.xlSheetNm, excelRef);
            var isApplication = AddIn.GetRalvoNorApplication();
            var workbookName = isApplication.WorkbookNameRegex.Match(sheetName).Groups[1].Value;
            object[] args = {ticker, sfid, quarter, classtype};
            // The argument order (ticker, sfid, quarter, classtype) matches the
            // FactSuperFundHolders constructor's parameters after its request id.
            var returnValue = FactUdf.BatchRunner.Run(workbookName, FactIdentities.FactUdfNameEnum.FactSuperFundHolders, args);

            // The ExcelError type test guards the cast. For example, an #N/A result reaches
            // ReturnHelper with null, while a numeric result such as 12.0 is passed with excelRef.
            return returnValue is ExcelError && (ExcelError)returnValue == ExcelError.ExcelErrorNA
                ? FactUdf.ReturnHelper(returnValue, null)
                : FactUdf.ReturnHelper(returnValue, excelRef);
            
        }
    }
}
