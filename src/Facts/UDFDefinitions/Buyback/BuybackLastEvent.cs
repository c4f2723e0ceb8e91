/*
 * Provides four Excel worksheet functions that look up buyback facts for a ticker, each paired
 * with a request type that carries the ticker as JSON. Every function takes the same path: it
 * finds its calling cell, returns early with whatever the shared wizard and authentication check
 * gives back, works out the workbook from the sheet name, and hands the ticker to the shared batch
 * runner under its own fact enum value. Each enum value is named the same as the request class
 * whose name is used to look up the fact id.
 */
using Common.Logging;
using ExcelDna.Documentation;
using ExcelDna.Integration;
using Newtonsoft.Json;
using PostSharp.Patterns.Diagnostics;

namespace RalvoNor.Addin.Excel.Facts.UDFDefinitions.Buyback
{
    /// <summary>
    /// AttributeExclude keeps the PostSharp logging aspect off this class and its function.
    /// </summary>
    [Log(AttributeExclude = true)]
    public static class BuybackLastEventClass
    {
        /// <summary>
        /// IsMacroType registers the function as macro-sheet equivalent, which the xlSheetNm call
        /// on the caller reference below relies on. The method returns object so it can hand back
        /// text, numbers or Excel error values alike.
        /// </summary>
        [ExcelFunctionDoc(Name = "IS_BuybackLastEvent", Description = "The type of Unusual Event associated with the most recent quarterly buyback.", Summary = "Full Summary Description", Returns = "Text", Remarks = "Usage Comments", HelpTopic = "https://www.help-portal.example/download.php?id=1195", Category = "Verity Buybacks", IsMacroType = true)]
        public static object BuybackLastEvent(
            [ExcelArgument(Description = "Enter the Ticker of the Stock Symbol - if entering directly in the formula enter with quotes, i.e. \"MFST\"")]
                    string ticker)
        {
            // The cast gives null when the call does not come from a cell reference, and that null
            // goes straight into the check below.
            ExcelReference caller = XlCall.Excel(XlCall.xlfCaller) as ExcelReference;
            // Any non-null value means the lookup must not run, so it is returned to the cell
            // unchanged.
            var functionWizardResult = FactUdf.HandleFunctionWizardAndNoAuthentication(caller);
            if (functionWizardResult != null)
                return functionWizardResult;

            // For a cell reference Excel returns the sheet name in the form [Book.xlsx]Sheet, so
            // the workbook name has to be taken out by pattern.
            string sheetName = (string)XlCall.Excel(XlCall.xlSheetNm, caller);
            // Takes the first capture group of the application's workbook-name pattern. If the
            // pattern does not match, the group value is an empty string, and that is what the
            // runner receives.
            string workbookName = AddIn.GetRalvoNorApplication().WorkbookNameRegex.Match(sheetName).Groups[1].Value;
            // The ticker is the only argument, passed with the workbook name and this function's
            // fact enum value.
            object result = FactUdf.BatchRunner.Run(workbookName, FactIdentities.FactUdfNameEnum.FactBuybackLastEvent, new object[] { ticker });
            // An #N/A result goes to the return helper without the caller reference. Every other
            // result, including other error values, goes with it.
            return result is ExcelError && (ExcelError)result == ExcelError.ExcelErrorNA
                ? FactUdf.ReturnHelper(result, null)
                : FactUdf.ReturnHelper(result, caller);
        }
    }

    /// <summary>
    /// Request body for the last-event fact, serialised through the Newtonsoft attributes on its
    /// members.
    /// </summary>
    public class FactBuybackLastEvent : FactRequest
    {
        /// <summary>
        /// Required in the JSON and assigned only in the constructor.
        /// </summary>
        [JsonProperty("factId", Required = Required.Always)] public readonly long FactId;

        /// <summary>
        /// Required.Always makes Newtonsoft reject a missing or null requestId.
        /// </summary>
        [JsonProperty("requestId", Required = Required.Always)]
        public string RequestId { get; private set; }

        /// <summary>
        /// No Required setting, so a null ticker is allowed and written as null by default.
        /// </summary>
        [JsonProperty("ticker")]
        public string Ticker { get; set; }

        public FactBuybackLastEvent(string requestId, string ticker)
        {
            // The id is looked up by the runtime class name, here "FactBuybackLastEvent". Renaming
            // the class changes the key passed to GetFactId.
            FactId = FactIdentities.GetFactId(GetType().Name);
            RequestId = requestId;
            Ticker = ticker;
        }
    }
    
    /// <summary>
    /// Same call path as the last-event function. Only the Excel name and the submitted enum value
    /// differ.
    /// </summary>
    [Log(AttributeExclude = true)]
    public static class BuybackLastOutClass
    {
        /// <summary>
        /// The documentation says Double, but the method still returns object because the runner's
        /// result may be an Excel error instead.
        /// </summary>
        [ExcelFunctionDoc(Name = "IS_BuybackLastOut", Description = "The percentage of outstanding shares bought in the most recent quarterly buyback.", Summary = "Full Summary Description", Returns = "Double", Remarks = "Usage Comments", HelpTopic = "https://www.help-portal.example/download.php?id=1195", Category = "Verity Buybacks", IsMacroType = true)]
        public static object BuybackLastOut(
            [ExcelArgument(Description = "Enter the Ticker of the Stock Symbol - if entering directly in the formula enter with quotes, i.e. \"MFST\"")]
                    string ticker)
        {
            ExcelReference caller = XlCall.Excel(XlCall.xlfCaller) as ExcelReference;
            var functionWizardResult = FactUdf.HandleFunctionWizardAndNoAuthentication(caller);
            if (functionWizardResult != null)
                return functionWizardResult;

            string sheetName = (string)XlCall.Excel(XlCall.xlSheetNm, caller);
            string workbookName = AddIn.GetRalvoNorApplication().WorkbookNameRegex.Match(sheetName).Groups[1].Value;
            object result = FactUdf.BatchRunner.Run(workbookName, FactIdentities.FactUdfNameEnum.FactBuybackLastOut, new object[] { ticker });
            return result is ExcelError && (ExcelError)result == ExcelError.ExcelErrorNA
                ? FactUdf.ReturnHelper(result, null)
                : FactUdf.ReturnHelper(result, caller);
        }
    }

    /// <summary>
    /// Same shape as the last-event request. Its fact id is keyed by the name "FactBuybackLastOut".
    /// </summary>
    public class FactBuybackLastOut : FactRequest
    {
        [JsonProperty("factId", Required = Required.Always)] public readonly long FactId;

        [JsonProperty("requestId", Required = Required.Always)]
        public string RequestId { get; private set; }

        [JsonProperty("ticker")]
        public string Ticker { get; set; }

        public FactBuybackLastOut(string requestId, string ticker)
        {
            FactId = FactIdentities.GetFactId(GetType().Name);
            RequestId = requestId;
            Ticker = ticker;
        }
    }
    
    /// <summary>
    /// The body matches the other three functions, so a change to the shared path has to be made in
    /// all four.
    /// </summary>
    [Log(AttributeExclude = true)]
    public static class BuybackLastProcessedClass
    {
        [ExcelFunctionDoc(Name = "IS_BuybackLastProcessed", Description = "The latest estimated calendar quarter (10K/10Q) that has been processed. This can include quarters where the company DOES NOT buy back shares.", Summary = "Full Summary Description", Returns = "Text", Remarks = "Usage Comments", HelpTopic = "https://www.help-portal.example/download.php?id=1195", Category = "Verity Buybacks", IsMacroType = true)]
        public static object BuybackLastProcessed(
            [ExcelArgument(Description = "Enter the Ticker of the Stock Symbol - if entering directly in the formula enter with quotes, i.e. \"MFST\"")]
                    string ticker)
        {
            ExcelReference caller = XlCall.Excel(XlCall.xlfCaller) as ExcelReference;
            var functionWizardResult = FactUdf.HandleFunctionWizardAndNoAuthentication(caller);
            if (functionWizardResult != null)
                return functionWizardResult;

            string sheetName = (string)XlCall.Excel(XlCall.xlSheetNm, caller);
            string workbookName = AddIn.GetRalvoNorApplication().WorkbookNameRegex.Match(sheetName).Groups[1].Value;
            // Only this enum value sets this function apart. It must stay in step with the
            // FactBuybackLastProcessed class below.
            object result = FactUdf.BatchRunner.Run(workbookName, FactIdentities.FactUdfNameEnum.FactBuybackLastProcessed, new object[] { ticker });
            return result is ExcelError && (ExcelError)result == ExcelError.ExcelErrorNA
                ? FactUdf.ReturnHelper(result, null)
                : FactUdf.ReturnHelper(result, caller);
        }
    }

    /// <summary>
    /// Request for the processed-quarter fact. Its members and constructor match the other request
    /// types.
    /// </summary>
    public class FactBuybackLastProcessed : FactRequest
    {
        [JsonProperty("factId", Required = Required.Always)] public readonly long FactId;

        [JsonProperty("requestId", Required = Required.Always)]
        public string RequestId { get; private set; }

        [JsonProperty("ticker")]
        public string Ticker { get; set; }

        public FactBuybackLastProcessed(string requestId, string ticker)
        {
            FactId = FactIdentities.GetFactId(GetType().Name);
            RequestId = requestId;
            Ticker = ticker;
        }
    }
    
    [Log(AttributeExclude = true)]
    public static class BuybackLastQtrClass
    {
        /// <summary>
        /// Returns text, so the quarter string comes back in whatever form the runner produces.
        /// </summary>
        [ExcelFunctionDoc(Name = "IS_BuybackLastQtr", Description = "The estimated calendar quarter of the most recent quarterly buyback; returns in the format of QX'YY.", Summary = "Full Summary Description", Returns = "Text", Remarks = "Usage Comments", HelpTopic = "https://www.help-portal.example/download.php?id=1195", Category = "Verity Buybacks", IsMacroType = true)]
        public static object BuybackLastQtr(
            [ExcelArgument(Description = "Enter the Ticker of the Stock Symbol - if entering directly in the formula enter with quotes, i.e. \"MFST\"")]
                    string ticker)
        {
            ExcelReference caller = XlCall.Excel(XlCall.xlfCaller) as ExcelReference;
            var functionWizardResult = FactUdf.HandleFunctionWizardAndNoAuthentication(caller);
            if (functionWizardResult != null)
                return functionWizardResult;

            string sheetName = (string)XlCall.Excel(XlCall.xlSheetNm, caller);
            string workbookName = AddIn.GetRalvoNorApplication().WorkbookNameRegex.Match(sheetName).Groups[1].Value;
            // Submits FactBuybackLastQtr, which must keep the same name as the request class that
            // follows.
            object result = FactUdf.BatchRunner.Run(workbookName, FactIdentities.FactUdfNameEnum.FactBuybackLastQtr, new object[] { ticker });
            return result is ExcelError && (ExcelError)result == ExcelError.ExcelErrorNA
                ? FactUdf.ReturnHelper(result, null)
                : FactUdf.ReturnHelper(result, caller);
        }
    }

    /// <summary>
    /// Last of the four request types. FactId is again resolved from the class name, so this name
    /// and the enum value above must agree.
    /// </summary>
    public class FactBuybackLastQtr : FactRequest
    {
        [JsonProperty("factId", Required = Required.Always)] public readonly long FactId;

        [JsonProperty("requestId", Required = Required.Always)]
        public string RequestId { get; private set; }

        [JsonProperty("ticker")]
        public string Ticker { get; set; }

        public FactBuybackLastQtr(string requestId, string ticker)
        {
            FactId = FactIdentities.GetFactId(GetType().Name);
            RequestId = requestId;
            Ticker = ticker;
        }
    }
}
