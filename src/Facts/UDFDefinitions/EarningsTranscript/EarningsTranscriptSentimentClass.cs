       /*
        * Defines the worksheet function for the overall sentiment of an earnings transcript,
        * taking a ticker and an optional quarter in QX'YY form. The flow matches the transcript
        * date function: caller lookup, early-return check, workbook name, then a batch request
        * under FactEarningsTranscriptSentiment. The one difference is that results other than #N/A
        * are also passed through ArrayResizer.Resize.
        */
       using ExcelDna.Integration;
       using ExcelDna.Documentation;

       namespace RalvoNor.Addin.Excel.Facts.UDFDefinitions.EarningsTranscript
{
    public static class EarningsTranscriptSentimentClass
    {
        [
        // Macro type function that needs to block waiting for server response.
        // xlfCaller, xlfNow and anything that has side-effects.
        // Not volatile per se, just while waiting for the server result.
        ExcelFunctionDoc(
            Name = "IS_EarningsTranscriptSentiment",
            Description = "Overall sentiment of the Transcript. If FiscalQuarter is not specified it returns the most recent.",
            Summary = "Full Summary Description",
            Returns = "String",
            Remarks = "Usage Comments",
            Category = "Contoso Earnings Transcript",
            HelpTopic = "https://docs.example/download.php?id=1195",
            IsVolatile = false,
            IsMacroType = true
        )]
            public static object EarningsTranscriptSentiment(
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
            var caller = XlCall.Excel(XlCall.xlfCaller) as ExcelReference;
            // A non-null result from this check ends the call before any sheet lookup or request.
            var authenticate = FactUdf.HandleFunctionWizardAndNoAuthentication(caller);
            if (authenticate != null)
            {
                return authenticate;
            }

            var sheetName = (string)XlCall.Excel(XlCall.xlSheetNm, caller);
            // An unmatched WorkbookNameRegex leaves Groups[1].Value empty, so the request is still
            // submitted, with an empty workbook name.
            var workbookName = AddIn.GetRalvoNorApplication().WorkbookNameRegex.Match(sheetName).Groups[1].Value;

            object[] parameters =
            {
                ticker,
                quarter
            };

            var result = FactUdf.BatchRunner.Run(workbookName, FactIdentities.FactUdfNameEnum.FactEarningsTranscriptSentiment,
                parameters);

            if (result is ExcelError excelError)
            {
                // With only one case, this switch behaves like an equality test against #N/A.
                switch (excelError)
                {
                    case ExcelError.ExcelErrorNA:
                        return FactUdf.ReturnHelper(result);
                }
            }

            // #N/A, returned above, bypasses ArrayResizer.Resize; every other result, errors
            // included, is wrapped by ReturnHelper with the caller and then resized.
            return Facts.ArrayResizer.ArrayResizer.Resize(FactUdf.ReturnHelper(result, caller));
            }
        }
}
