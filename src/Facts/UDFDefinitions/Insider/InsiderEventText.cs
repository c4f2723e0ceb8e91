/*
 * Defines the IS_InsiderEventText worksheet function and the request object that goes with it. The
 * function reads the calling cell. If the wizard-and-authentication check returns a non-null
 * value, that value is returned straight away. Otherwise the function takes the workbook name from
 * the caller's sheet name and passes it, together with the fact's enum value and the five raw
 * arguments, to the batch runner. An #N/A reply goes to ReturnHelper without the caller; any other
 * reply goes to ReturnHelper with the caller and is then resized by ArrayResizer.
 * FactInsiderEventText carries the same five values, plus a fact id and a request id, for JSON
 * serialisation.
 */
using ExcelDna.Documentation;
using ExcelDna.Integration;
using RalvoNor.Addin.Excel.Facts;
using RalvoNor.Addin.Excel.Facts.ArrayResizer;
using Newtonsoft.Json;
using System.ComponentModel;
using static RalvoNor.Addin.Excel.Facts.UDFDefinitions.FactIdentities;

namespace RalvoNor.Addin.Excel.Facts.UDFDefinitions.Insider
{
    public static class InsiderEventTextClass
    {
        /// <summary>
        /// All five arguments arrive as strings. Days, limit and order are marked
        /// OptionalFactParameter, and days is also marked DayFactParameter.
        /// </summary>
        [ExcelFunctionDoc(Name = "IS_InsiderEventText", Category = "Fabrikam Trades",
            Description = "The name(s) of your selected Unusual Events that occurred within the past X days based on the most recent Event or the highest priority Event.",
            Summary = "Full Summary Description",
            Returns = "Array",
            Remarks = "Usage Comments",
            HelpTopic = "https://www.ralvonor.example/download.php?id=1195",
            IsVolatile = false,
			IsMacroType = true)]
        public static object InsiderEventText(
            [ExcelArgument(Description = "Enter the Ticker of the Stock Symbol - if entering directly in the formula enter with quotes, i.e. \"MFST\"")] string ticker, [ExcelArgument(Description = "Enter the number of the EVcode, enter multiple within quotes, i.e. \"104, 204\" - see help docs.")] string evcodes, [ExcelArgument(Description = "Enter the number of Days to look back for activity"), OptionalFactParameter, DayFactParameter] string days, [ExcelArgument(Description = "Enter the maximum number of events to be returned, will return the most recent event first"), OptionalFactParameter] string limit, [ExcelArgument(Description = "Enter \"D\" to order by Date (most recent first), \"P\" to order by Priority - default is Date"), OptionalFactParameter] string order)
        {
            // The enum value tells the batch runner which fact this call is for. processedArgs
            // lists the arguments in the same order that the FactInsiderEventText constructor
            // takes them after requestId.
            FactUdfNameEnum functionUdf = FactUdfNameEnum.FactInsiderEventText;
			object[] processedArgs = new object[] { ticker, evcodes, days, limit, order };

			// The as cast yields null when Excel reports a caller that is not a cell reference,
			// and that null is passed on unchanged.
			ExcelReference xlCaller = XlCall.Excel(XlCall.xlfCaller) as ExcelReference;
			dynamic returnValue = null;
            object batchRunReturn = null;

			//See if the function wizard is up and show proper error if so.  If not continue.
			dynamic checkRet = FactUdf.HandleFunctionWizardAndNoAuthentication(xlCaller);

			// A non-null check result ends the call here and becomes the returned value, so no
			// batch request is sent.
			if (checkRet != null)
			{
				returnValue = checkRet;
			}
			else
			{
				//parse the caller for the workbook name to know where to update our results
				string workbookFullName = (string)XlCall.Excel(XlCall.xlSheetNm, xlCaller);
				// If the regex does not match, Groups[1].Value is an empty string, so workbookName
				// becomes empty rather than null.
				var match = AddIn.GetRalvoNorApplication().WorkbookNameRegex.Match(workbookFullName);
                string workbookName = match.Groups[1].Value;

                //send for background processing.
                batchRunReturn = FactUdf.BatchRunner.Run(workbookName, functionUdf, processedArgs);

                // early exit on non conforming function parameters to trigger wizard on validation failure
                if (batchRunReturn is ExcelError && (ExcelError)batchRunReturn == ExcelError.ExcelErrorNA)
                {
                    // Passing null instead of xlCaller is the only difference from the other
                    // branch before resizing.
                    returnValue = FactUdf.ReturnHelper(batchRunReturn, null);
                }
                else
                {
					// This is the only path that resizes. ArrayResizer gets the value already
					// processed by ReturnHelper, never the raw runner reply, and the #N/A path is
					// never resized.
					returnValue = FactUdf.ReturnHelper(batchRunReturn, xlCaller);

					//Resize our arrays to show all data
					returnValue = ArrayResizer.ArrayResizer.Resize(returnValue);
				}
			}	

			return returnValue;
        }
    }

    /// <summary>
    /// Newtonsoft writes each member under the lower-case name in its JsonProperty. Required.Always
    /// makes serialisation throw if RequestId is null.
    /// </summary>
    public class FactInsiderEventText : FactRequest
    {
        //FACT ID:
        [JsonProperty("factId", Required = Required.Always)]
        public readonly long FactId;

		// The Request ID 
		[JsonProperty("requestId", Required = Required.Always)]
        public string RequestId { get; private set; }

		/// <summary>
		/// Ticker and EvCodes carry no DefaultValue. Under settings that omit default values, they
		/// are still written when they are empty strings.
		/// </summary>
		[JsonProperty("ticker")]
        public string Ticker { get; set; }

		[JsonProperty("evcodes")]
        public string EvCodes { get; set; }

		/// <summary>
		/// DefaultValue("") matters only when the serializer settings ignore or populate defaults.
		/// In that case an empty Days value counts as the default.
		/// </summary>
		[DefaultValue("")]
        [JsonProperty("days")]
        public string Days { get; set; }

        [DefaultValue("")]
        [JsonProperty("limit")]
        public string Limit { get; set; }

        [DefaultValue("")]
        [JsonProperty("order")]
        public string Order { get; set; }

        public FactInsiderEventText(string requestId, string ticker, string evcodes, string days, string limit, string order)
        {
            // The id is looked up by the runtime class name, so renaming this class or deriving
            // from it changes the key that GetFactId receives.
            FactId = GetFactId(GetType().Name);
			RequestId = requestId;
            // Values are stored exactly as given, with no trimming or validation. A null optional
            // argument stays null and does not become the empty default.
            Ticker = ticker;
            EvCodes = evcodes;
            Days = days;
            Limit = limit;
            Order = order;
		}
	}
}
