/*
 * Exposes IS_SuperFundName to Excel, taking only a SuperFund id. It follows the same sequence as
 * the four-argument SuperFund functions. It resolves the calling cell, returns any value produced
 * by FactUdf's early check, derives the workbook name from the sheet name, runs the
 * FactSuperFundName fact through the batch runner and wraps the result with ReturnHelper.
 */
using ExcelDna.Documentation;
using ExcelDna.Integration;
using System;
using Microsoft.CSharp.RuntimeBinder;

namespace RalvoNor.Addin.Excel.Facts.UDFDefinitions.SuperFund
{
    public static class SuperFundNameClass
    {
        /// <summary>
        /// Macro-type registration is needed for xlSheetNm. Unlike the four-argument functions,
        /// this one has no [DefaultParameters] attribute.
        /// </summary>
        [ExcelFunctionDoc(
            Name = "IS_" + nameof(SuperFundName),
            Category = "Verity SuperFund",
            Description = "The name of the SuperFund; can be used to confirm you have the correct ID - includes a link to the SuperFund page on Verity.",
            Summary = "Full Summary Description",
            Returns = "String",
            Remarks = "Usage Comments",
            HelpTopic = "https://docs.example/download.php?id=1195",
            IsVolatile = false,
            IsMacroType = true
        )]
        [ValidateParameters]
        public static object SuperFundName(
            [ExcelArgument(Description = "Enter the ID of your SuperFund - see Help Docs for more on where to find this value")] string sfid
        )
        {
            var excelRef = XlCall.Excel(XlCall.xlfCaller) as ExcelReference;
            var helper = FactUdf.HandleFunctionWizardAndNoAuthentication(excelRef);
            // Any non-null helper value is returned as is, and the batch runner is skipped.
            if (helper != null) return helper;

            var sheetName = (string) XlCall.Excel(XlCall.xlSheetNm, excelRef);
            var isApplication = AddIn.GetRalvoNorApplication();
            // If the regex does not match, Groups[1].Value is an empty string rather than null.
            var workbookName = isApplication.WorkbookNameRegex.Match(sheetName).Groups[1].Value;
            object[] args = {sfid};
            var returnValue = FactUdf.BatchRunner.Run(workbookName, FactIdentities.FactUdfNameEnum.FactSuperFundName, args);

            // Only #N/A is handed to ReturnHelper without the calling cell's reference; every
            // other result keeps excelRef.
            return returnValue is ExcelError && (ExcelError)returnValue == ExcelError.ExcelErrorNA
                ? FactUdf.ReturnHelper(returnValue, null)
                : FactUdf.ReturnHelper(returnValue, excelRef);
            
        }
    }
}
