/*
 * Defines the IS_InsiderOverallPrice worksheet function, which is documented as returning a
 * Double, and its request object. It reads the calling cell. If the wizard-and-authentication
 * check returns a non-null value, that value is returned. Otherwise the function takes the
 * workbook name from the caller's sheet name and hands it, with the fact's enum value and five raw
 * string arguments, to the batch runner. The reply goes through ReturnHelper, with the caller
 * unless the reply is #N/A, and no array resizing follows. FactInsiderOverallPrice carries the
 * same values, plus a fact id and a request id, for serialisation.
 */
using ExcelDna.Documentation;
using ExcelDna.Integration;
using RalvoNor.Addin.Excel.Facts;
using Newtonsoft.Json;
using System.ComponentModel;
using static RalvoNor.Addin.Excel.Facts.UDFDefinitions.FactIdentities;

namespace RalvoNor.Addin.Excel.Facts.UDFDefinitions.Insider
{
    public static class InsiderOverallPriceClass
    {
        /// <summary>
        /// Every argument after ticker is marked OptionalFactParameter and arrives as a string.
        /// Letter codes such as "PM" are passed on without being parsed here.
        /// </summary>
        [ExcelFunctionDoc(Name = "IS_InsiderOverallPrice", Category = "Fabrikam Trades",
            Description = "The overall average insider buy/sell price for a specific period. No activity for the selected period will return as $0.00.",
            Summary = "Full Summary Description",
            Returns = "Double",
            Remarks = "Usage Comments",
            HelpTopic = "https://www.ralvonor.example/download.php?id=1195",
            IsVolatile = false,
			IsMacroType = true)]
        public static object InsiderOverallPrice(
            [ExcelArgument(Description = "Enter the Ticker of the Stock Symbol - if entering directly in the formula enter with quotes, i.e. \"MFST\"")] string ticker, [ExcelArgument(Description = "Enter \"P\" for Buy, \"S\" for Sell, \"M\" for Ex-Sell - you can also combine letters, i.e. \"PM\", \"SM\""), OptionalFactParameter] string types, [ExcelArgument(Description = "Enter \"I\" to include 10b5-1 transactions, \"E\" to exclude 10b5-1 transactions, \"O\" for only 10b5-1 transactions"), OptionalFactParameter] string tenb5, [ExcelArgument(Description = "Enter \"6M\" for 6-month, \"1Y\" for 1-year, \"2Y\", \"3Y\", \"5Y\", \"10Y\", \"2004\" for Since 2004"), OptionalFactParameter] string timeframe, [ExcelArgument(Description = "Enter \"I\" to include these transactions, \"E\" to exclude them - Non-Discretionary transactions include expiring options, margin- and divorce-related transactions"), OptionalFactParameter] string nonDiscretionary)
        {
            // processedArgs keeps the order ticker, types, tenb5, timeframe, nonDiscretionary.
            // This matches the constructor's order after requestId, where types is named txntypes.
            FactUdfNameEnum functionUdf = FactUdfNameEnum.FactInsiderOverallPrice;
			object[] processedArgs = new object[] { ticker, types, tenb5, timeframe, nonDiscretionary };

			// The as cast gives null when Excel reports a caller that is not a cell reference.
			ExcelReference xlCaller = XlCall.Excel(XlCall.xlfCaller) as ExcelReference;
			dynamic returnValue = null;
            object batchRunReturn = null;

			//See if the function wizard is up and show proper error if so.  If not continue.
			dynamic checkRet = FactUdf.HandleFunctionWizardAndNoAuthentication(xlCaller);

			// When the check returns non-null, no batch request is made and that value becomes the
			// result.
			if (checkRet != null)
			{
				returnValue = checkRet;
			}
			else
			{
				//parse the caller for the workbook name to know where to update our results
				string workbookFullName = (string)XlCall.Excel(XlCall.xlSheetNm, xlCaller);
				var match = AddIn.GetRalvoNorApplication().WorkbookNameRegex.Match(workbookFullName);
                // An unmatched regex leaves Groups[1].Value as an empty string, which is then
                // passed on as the workbook name.
                string workbookName = match.Groups[1].Value;

                //send for background processing.
                batchRunReturn = FactUdf.BatchRunner.Run(workbookName, functionUdf, processedArgs);

                // early exit on non conforming function parameters to trigger wizard on validation failure
                if (batchRunReturn is ExcelError && (ExcelError)batchRunReturn == ExcelError.ExcelErrorNA)
                {
                    // For an #N/A reply, ReturnHelper receives null in place of xlCaller.
                    returnValue = FactUdf.ReturnHelper(batchRunReturn, null);
                }
                else
                {
					// Unlike IS_InsiderEventText, the processed reply is returned without an
					// ArrayResizer step, which fits the Double return documented above.
					returnValue = FactUdf.ReturnHelper(batchRunReturn, xlCaller);
				}
			}	

			return returnValue;
        }
    }

    /// <summary>
    /// Two JSON names differ from the worksheet argument names: types is sent as txntypes and
    /// nonDiscretionary as nondisc. Required.Always makes serialisation throw if RequestId is null.
    /// </summary>
    public class FactInsiderOverallPrice : FactRequest
    {
        //FACT ID:
        [JsonProperty("factId", Required = Required.Always)]
        public readonly long FactId;

		// The Request ID 
		[JsonProperty("requestId", Required = Required.Always)]
        public string RequestId { get; private set; }

		/// <summary>
		/// Ticker has no DefaultValue, so settings that omit default values still write it when it
		/// is an empty string.
		/// </summary>
		[JsonProperty("ticker")]
        public string Ticker { get; set; }

		/// <summary>
		/// The empty-string DefaultValue applies only under serializer settings that ignore or
		/// populate defaults. Otherwise the member is always written.
		/// </summary>
		[DefaultValue("")]
        [JsonProperty("txntypes")]
        public string TxnTypes { get; set; }

        [DefaultValue("")]
        [JsonProperty("tenb5")]
        public string Tenb5 { get; set; }

        [DefaultValue("")]
        [JsonProperty("timeframe")]
        public string Timeframe { get; set; }

        [DefaultValue("")]
        [JsonProperty("nondisc")]
        public string NonDiscretionary { get; set; }

        public FactInsiderOverallPrice(string requestId, string ticker, string txntypes, string tenb5, string timeframe, string nonDiscretionary)
        {
            // GetFactId is keyed by GetType().Name, so the id follows the runtime class name
            // rather than a literal.
            FactId = GetFactId(GetType().Name);
			RequestId = requestId;
            // Arguments are copied in without checks, so empty or null values from the sheet are
            // stored unchanged.
            Ticker = ticker;
            TxnTypes = txntypes;
            Tenb5 = tenb5;
            Timeframe = timeframe;
            NonDiscretionary = nonDiscretionary;
		}
	}
}
