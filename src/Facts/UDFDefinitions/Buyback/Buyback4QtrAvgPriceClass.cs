       /*
        * Defines the worksheet function registered for the average buyback price over a ticker's
        * latest four calendar quarters. It looks up the caller and runs the early-return check. It
        * then takes the workbook name from the sheet name and sends a FactUdf.BatchRunner request
        * under FactBuyback4QtrAvgPrice.
        */
       using ExcelDna.Integration;
       using ExcelDna.Documentation;

       namespace RalvoNor.Addin.Excel.Facts.UDFDefinitions.Buyback
{
    public static class Buyback4QtrAvgPriceClass
    {
        [
        // Macro type function that needs to block waiting for server response.
        // xlfCaller, xlfNow and anything that has side-effects.
        // Not volatile per se, just while waiting for the server result.
        ExcelFunctionDoc(
            Name = "IS_Buyback4QtrAvgPrice",
            Description = "The average price paid for all buyback purchases within the latest four calendar quarters.",
            Summary = "Full Summary Description",
            Returns = "Double",
            Remarks = "Usage Comments",
            Category = "Contoso Buybacks",
            HelpTopic = "https://docs.example/download.php?id=1195",
            IsVolatile = false,
            IsMacroType = true
        )]
        public static object Buyback4QtrAvgPrice(
                [
                ExcelArgument(
                    Description = "Enter the Ticker of the Stock Symbol - if entering directly in the formula enter with quotes, i.e. \"MFST\"")]
                string ticker
                )
        {
            var caller = XlCall.Excel(XlCall.xlfCaller) as ExcelReference;
            // If this returns non-null, that value becomes the cell's result and no request is
            // made.
            var authenticate = FactUdf.HandleFunctionWizardAndNoAuthentication(caller);
            if (authenticate != null)
            {
                return authenticate;
            }

            var sheetName = (string)XlCall.Excel(XlCall.xlSheetNm, caller);
            // The workbook name comes from capture group 1 of WorkbookNameRegex, applied to the
            // caller's sheet name.
            var workbookName = AddIn.GetRalvoNorApplication().WorkbookNameRegex.Match(sheetName).Groups[1].Value;

            object[] parameters =
            {
                ticker,
            };

            var result = FactUdf.BatchRunner.Run(workbookName, FactIdentities.FactUdfNameEnum.FactBuyback4QtrAvgPrice,
                parameters);

            // Only #N/A takes the ReturnHelper overload without the caller; other errors and
            // normal values use the one that receives it.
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
