/*
 * Registers an array-returning worksheet function that lists a screen's companies for a quarter.
 * Like the per-company functions, it checks the caller and finds the workbook from the sheet name.
 * It then submits screen id and quarter to the batch runner as Fact_13FScreenList, and the final
 * value also passes through ArrayResizer.Resize.
 */
using ExcelDna.Documentation;
using ExcelDna.Integration;

namespace RalvoNor.Addin.Excel.Facts.UDFDefinitions._13FScreen
{
    public static class _13FScreenListClass
    {
        [ExcelFunctionDoc(Name = "IS_13FScreenList",
            Category = "Verity 13F Screen",
            Description =
                "EXPERIMENTAL - Will return a list of the companies within your 13F Screen - Returns an array and may overwrite your data.",
            Summary = "Full Summary Description",
            Returns = "Array",
            Remarks = "Usage Comments",
            HelpTopic = "https://help.example/download.php?id=1195",
            IsVolatile = false,
            IsMacroType = true)]
        public static object _13FScreenList(
            [ExcelArgument(Description =
                "Enter the ID of your Screen - see Help Docs for more on where to find this value on Verity")]
            string screenId,
            [ExcelArgument(Description =
                "Enter Quarter of the desired period - must be input as \"QX'YY\"")] [QuarterFactParameter]
            string quarter)
        {
            // xlfCaller identifies the cell holding the formula; myCaller is reused for the sheet
            // name and for ReturnHelper.
            var myCaller = XlCall.Excel(XlCall.xlfCaller) as ExcelReference;
            var ret = FactUdf.HandleFunctionWizardAndNoAuthentication(myCaller);
            if (ret != null) return ret;

            var sheetName = (string?) XlCall.Excel(XlCall.xlSheetNm, myCaller);
            var workbookName = AddIn.GetRalvoNorApplication().WorkbookNameRegex.Match(sheetName!).Groups[1]
                .Value;

            // Two parameters and no ticker, in the order the Fact_13FScreenList constructor takes
            // them after requestId.
            var parameters = new object[] {screenId, quarter};
            var result =
                FactUdf.BatchRunner.Run(workbookName, FactIdentities.FactUdfNameEnum.Fact_13FScreenList, parameters);

            // An #N/A result returns without the caller and without resizing.
            if (result is ExcelError)
                if ((ExcelError) result == ExcelError.ExcelErrorNA)
                    return FactUdf.ReturnHelper(result);

            var temp = FactUdf.ReturnHelper(result, myCaller);

            // The value from ReturnHelper, not the raw batch result, is what gets resized.
            return RalvoNor.Addin.Excel.Facts.ArrayResizer.ArrayResizer.Resize(temp);
        }
    }
}
