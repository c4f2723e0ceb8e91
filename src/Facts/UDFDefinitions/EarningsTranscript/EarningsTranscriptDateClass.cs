       /*
        * Defines the worksheet function that returns an earnings transcript date for a ticker and
        * an optional quarter. After the caller lookup and the FactUdf early-return check, it
        * derives the workbook name from the caller's sheet name. It then submits ticker and
        * quarter to FactUdf.BatchRunner under FactEarningsTranscriptDate and returns the result
        * through FactUdf.ReturnHelper.
        */
       using ExcelDna.Integration;
       using ExcelDna.Documentation;

       namespace RalvoNor.Addin.Excel.Facts.UDFDefinitions.EarningsTranscript
{
    public static class EarningsTranscriptDateClass
    {
        [
        // Macro type function that needs to block waiting for server response.
        // xlfCaller, xlfNow and anything that has side-effects.
        // Not volatile per se, just while waiting for the server result.
        ExcelFunctionDoc(
            Name = "IS_EarningsTranscriptDate",
            Description = "The date of the most recent Earnings Transcript.",
            Summary = "Full Summary Description",
            Returns = "Date",
            Remarks = "Usage Comments",
            Category = "Contoso Earnings Transcript",
            HelpTopic = "https://docs.example/download.php?id=1195",
            IsVolatile = false,
            IsMacroType = true
        )]
            public static object EarningsTranscriptDate(
                [
                ExcelArgument(
                    Description = "Enter the Ticker of the Stock Symbol - if entering directly in the formula enter with quotes, i.e. \"MFST\"")] string ticker,
                 [
                    OptionalFactParameter,
                    QuarterFactParameter,
                 ExcelArgumentAttribute(
                        Description = "Enter Quarter of the desired period - must be input as \"QX\'YY\"")] string quarter
                )
            {
            // The caller reference feeds both xlSheetNm and the final ReturnHelper call; it is
            // null if xlfCaller does not return an ExcelReference.
            var caller = XlCall.Excel(XlCall.xlfCaller) as ExcelReference;
            var authenticate = FactUdf.HandleFunctionWizardAndNoAuthentication(caller);
            if (authenticate != null)
            {
                return authenticate;
            }

            var sheetName = (string)XlCall.Excel(XlCall.xlSheetNm, caller);
            var workbookName = AddIn.GetRalvoNorApplication().WorkbookNameRegex.Match(sheetName).Groups[1].Value;

            // The order is ticker then quarter, the same order as the FactEarningsTranscriptDate
            // constructor arguments that follow the request id.
            object[] parameters =
            {
                ticker,
                quarter
            };

            var result = FactUdf.BatchRunner.Run(workbookName, FactIdentities.FactUdfNameEnum.FactEarningsTranscriptDate,
                parameters);

            if (result is ExcelError excelError)
            {
                // The switch has a single case, so only #N/A skips passing the caller; other
                // errors fall through along with normal values.
                switch (excelError)
                {
                    case ExcelError.ExcelErrorNA:
                        return FactUdf.ReturnHelper(result);
                }
            }

            return FactUdf.ReturnHelper(result, caller);
            }
        }
}
