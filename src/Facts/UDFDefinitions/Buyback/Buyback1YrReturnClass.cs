       /*
        * Defines the worksheet function that fetches a buyback one-year return for a ticker. Each
        * call resolves the calling cell and lets FactUdf.HandleFunctionWizardAndNoAuthentication
        * end the call early with any non-null value. It then derives the workbook name from the
        * caller's sheet name and submits the ticker to FactUdf.BatchRunner under the
        * FactBuyback1YrReturn identity. Whatever the runner returns goes back to Excel through
        * FactUdf.ReturnHelper.
        */
       using ExcelDna.Integration;
       using ExcelDna.Documentation;

       namespace RalvoNor.Addin.Excel.Facts.UDFDefinitions.Buyback
{
    public static class Buyback1YrReturnClass
    {
        [
        // Macro type function that needs to block waiting for server response.
        // xlfCaller, xlfNow and anything that has side-effects.
        // Not volatile per se, just while waiting for the server result.
        ExcelFunctionDoc(
            Name = "IS_Buyback1YrReturn",
            Description = "We take the average price of buyback for the quarter versus the close price 252 trading days (1-year) from the calendar quarter end that we estimate the buyback occurred. This allows us to calculate a return for each quarter. We then take the weighted average of all of the 1-year returns. So a quarter that has a $100M repurchase will have more weight than a quarter with a $25M repurchase. Only quarters that have the return length are eligible, so recent buyback activity would not be included in the total.",
            Summary = "We take the average price of buyback for the quarter versus the close price 252 trading days (1-year) from the calendar quarter end that we estimate the buyback occurred. This allows us to calculate a return for each quarter. We then take the weighted average of all of the 1-year returns. So a quarter that has a $100M repurchase will have more weight than a quarter with a $25M repurchase. Only quarters that have the return length are eligible, so recent buyback activity would not be included in the total.",
            Returns = "Double",
            Remarks = "Usage Comments",
            Category = "Contoso Buybacks",
            HelpTopic = "https://docs.example/download.php?id=1195",
            IsVolatile = false,
            IsMacroType = true
        )]
        public static object Buyback1YrReturn(
                [
                ExcelArgument(
                    Description = "Enter the Ticker of the Stock Symbol - if entering directly in the formula enter with quotes, i.e. \"MFST\"")]
                string ticker
                )
        {
            // The caller is used both for the sheet-name lookup and for the final ReturnHelper
            // call; the as-cast gives null if xlfCaller returns anything other than an
            // ExcelReference.
            var caller = XlCall.Excel(XlCall.xlfCaller) as ExcelReference;
            var authenticate = FactUdf.HandleFunctionWizardAndNoAuthentication(caller);
            // A non-null value is returned to the cell unchanged, and nothing is submitted to the
            // runner.
            if (authenticate != null)
            {
                return authenticate;
            }

            var sheetName = (string)XlCall.Excel(XlCall.xlSheetNm, caller);
            // Capture group 1 of WorkbookNameRegex becomes the workbook name; a failed match
            // yields an empty Value rather than an exception.
            var workbookName = AddIn.GetRalvoNorApplication().WorkbookNameRegex.Match(sheetName).Groups[1].Value;

            object[] parameters =
            {
                ticker,
            };

            var result = FactUdf.BatchRunner.Run(workbookName, FactIdentities.FactUdfNameEnum.FactBuyback1YrReturn,
                parameters);

            // #N/A goes to ReturnHelper without the caller, while every other value, including
            // other Excel errors, reaches the call that passes the caller.
            if (result is ExcelError excelError)
            {
                if (excelError == ExcelError.ExcelErrorNA)
                {
                    return FactUdf.ReturnHelper(result);
                }
            }

            return FactUdf.ReturnHelper(result, caller);
        }
    }
}
