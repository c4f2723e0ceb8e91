/*
 * Defines the IS_InsiderQuarterlyPrice worksheet function, which is documented as returning a
 * Double for one quarter, and its request object. The function reads the calling cell. If the
 * wizard-and-authentication check returns a non-null value, that value is returned at once.
 * Otherwise the workbook name taken from the caller's sheet name, the fact's enum value and six
 * raw string arguments go to the batch runner. The reply goes through ReturnHelper, without the
 * caller when it is #N/A, and is not resized. FactInsiderQuarterlyPrice holds the same six values,
 * plus a fact id and a request id, for JSON serialisation.
 */
using ExcelDna.Documentation;
using ExcelDna.Integration;
using RalvoNor.Addin.Excel.Facts;
using Newtonsoft.Json;
using System.ComponentModel;
using static RalvoNor.Addin.Excel.Facts.UDFDefinitions.FactIdentities;

namespace RalvoNor.Addin.Excel.Facts.UDFDefinitions.Insider
{
    public static class InsiderQuarterlyPriceClass
    {
        /// <summary>
        /// Five optional arguments follow ticker. Quarter also carries QuarterFactParameter, and
        /// its QX'YY text is not parsed or checked anywhere in this method.
        /// </summary>
        [ExcelFunctionDoc(Name = "IS_InsiderQuarterlyPrice", Category = "Fabrikam Trades",
            Description = "The average price of insider transactions at the company for the selected transaction types, specific insider positions and more for a specific quarter. Calculated using the total value divided by the total shares of the eligible transactions.",
            Summary = "Full Summary Description",
            Returns = "Double",
            Remarks = "Usage Comments",
            HelpTopic = "https://www.ralvonor.example/download.php?id=1195",
            IsVolatile = false,
			IsMacroType = true)]
        public static object InsiderQuarterlyPrice(
            [ExcelArgument(Description = "Enter the Ticker of the Stock Symbol - if entering directly in the formula enter with quotes, i.e. \"MFST\"")] string ticker, [ExcelArgument(Description = "Enter \"P\" for Buy, \"S\" for Sell, \"M\" for Ex-Sell - you can also combine letters, i.e. \"PM\", \"SM\""), OptionalFactParameter] string types, [ExcelArgument(Description = "Enter \"I\" to include 10b5-1 transactions, \"E\" to exclude 10b5-1 transactions, \"O\" for only 10b5-1 transactions"), OptionalFactParameter] string tenb5, [ExcelArgument(Description = "Enter \"ALL\" for all insiders, \"CEO\", \"CFO\", \"OFF\" for Officers, \"DIR\" for Directors, \"OWN\" for 10% Owners, \"OTH\" for Other - this is based on the position types selected in the source Form 4 filing. To enter multiple add as \"CEO,CFO\""), OptionalFactParameter] string insiderTypes, [ExcelArgument(Description = "Enter \"I\" to include these transactions, \"E\" to exclude them - Non-Discretionary transactions include expiring options, margin- and divorce-related transactions"), OptionalFactParameter] string nonDiscretionary, [ExcelArgument(Description = "Enter Quarter of the desired period - must be input as \"QX'YY\""), OptionalFactParameter, QuarterFactParameter] string quarter)
        {
            // processedArgs keeps the order ticker, types, tenb5, insiderTypes, nonDiscretionary,
            // quarter. This is the order the constructor takes after requestId, where types
            // becomes txntypes and insiderTypes becomes positions.
            FactUdfNameEnum functionUdf = FactUdfNameEnum.FactInsiderQuarterlyPrice;
			object[] processedArgs = new object[] { ticker, types, tenb5, insiderTypes, nonDiscretionary, quarter };

			// The as cast yields null when the caller is not a cell reference, and that null is
			// passed on unchanged.
			ExcelReference xlCaller = XlCall.Excel(XlCall.xlfCaller) as ExcelReference;
			dynamic returnValue = null;
            object batchRunReturn = null;

			//See if the function wizard is up and show proper error if so.  If not continue.
			dynamic checkRet = FactUdf.HandleFunctionWizardAndNoAuthentication(xlCaller);

			// A non-null check result is returned as it stands, and no batch request is sent.
			if (checkRet != null)
			{
				returnValue = checkRet;
			}
			else
			{
				//parse the caller for the workbook name to know where to update our results
				string workbookFullName = (string)XlCall.Excel(XlCall.xlSheetNm, xlCaller);
				// If the regex does not match, Groups[1].Value is an empty string, so an empty
				// workbook name goes to the batch runner.
				var match = AddIn.GetRalvoNorApplication().WorkbookNameRegex.Match(workbookFullName);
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
					// No ArrayResizer step follows, which fits the single Double value documented
					// above.
					returnValue = FactUdf.ReturnHelper(batchRunReturn, xlCaller);
				}
			}	

			return returnValue;
        }


    }

    /// <summary>
    /// insiderTypes is sent under the JSON name positions, types under txntypes and
    /// nonDiscretionary under nondisc. Required.Always makes serialisation throw if RequestId is
    /// null.
    /// </summary>
    public class FactInsiderQuarterlyPrice : FactRequest
    {
        //FACT ID:
        [JsonProperty("factId", Required = Required.Always)]
        public readonly long FactId;

		// The Request ID 
		[JsonProperty("requestId", Required = Required.Always)]
        public string RequestId { get; private set; }

		/// <summary>
		/// Ticker is the only argument member without a DefaultValue. Under settings that omit
		/// defaults, it is still written when it is an empty string.
		/// </summary>
		[JsonProperty("ticker")]
        public string Ticker { get; set; }

		[DefaultValue("")]
        [JsonProperty("txntypes")]
        public string TxnTypes { get; set; }

        [DefaultValue("")]
        [JsonProperty("tenb5")]
        public string Tenb5 { get; set; }

        /// <summary>
        /// DefaultValue("") affects output only when the serializer settings ignore or populate
        /// defaults; then an empty Positions value is treated as the default.
        /// </summary>
        [DefaultValue("")]
        [JsonProperty("positions")]
        public string Positions { get; set; }

        [DefaultValue("")]
        [JsonProperty("nondisc")]
        public string NonDiscretionary { get; set; }

        /// <summary>
        /// Quarter holds the raw text passed from the sheet, and nothing in this class checks its
        /// format.
        /// </summary>
        [DefaultValue("")]
        [JsonProperty("quarter")]
        public string Quarter { get; set; }

        public FactInsiderQuarterlyPrice(string requestId, string ticker, string txntypes, string tenb5, string positions, string nonDiscretionary, string quarter)
        {
            // The id is looked up by GetType().Name, so renaming this class or deriving from it
            // changes the key passed to GetFactId.
            FactId = GetFactId(GetType().Name);
			RequestId = requestId;
            // Arguments are stored without trimming or validation, so a null optional value stays
            // null instead of taking the empty default.
            Ticker = ticker;
            TxnTypes = txntypes;
            Tenb5 = tenb5;
            Positions = positions;
            NonDiscretionary = nonDiscretionary;
            Quarter = quarter;
		}
	}
}
