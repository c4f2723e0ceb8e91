/*
 * Provides the Excel worksheet function IS_BuybackQtrShares and its JSON request object,
 * FactBuybackQtrShares. The function takes its calling cell and returns any non-null value from
 * the shared guard before any other work. Otherwise it reads the caller's sheet name, extracts a
 * workbook key with the add-in's pattern and runs the batch request under FactBuybackQtrShares
 * with ticker and quarter. The result comes back through ReturnHelper, with the caller reference
 * withheld only for #N/A.
 */
using System;
using ExcelDna.Documentation;
using ExcelDna.Integration;
using Newtonsoft.Json;
using ExcelReference = ExcelDna.Integration.ExcelReference;
using ExcelError = ExcelDna.Integration.ExcelError;
using ExcelMissing = ExcelDna.Integration.ExcelMissing;

namespace RalvoNor.Addin.Excel.Facts.UDFDefinitions.Buyback
{
    public static class BuybackQtrSharesClass
    {
    	    [ExcelFunctionDoc
		    (
  		    	Name = "IS_BuybackQtrShares",
			    Category = "Verity Buybacks",
			    Description = "The number of shares bought back during the quarter referenced. Will return a 0 value if no buyback activity for the quarter.",
			    Summary = "Full Summary Description",
			    Returns = "Double", Remarks = "Usage Comments",
                HelpTopic = "https://www.ralvonor.example/download.php?id=1195",
                IsVolatile = false,
                IsMacroType = true	
		    )]
		    public static object BuybackQtrShares
		    (
			    [ExcelArgument(Description = "Enter the Ticker of the Stock Symbol - if entering directly in the formula enter with quotes, i.e. \"MFST\"")]
			    string ticker,
			    [ExcelArgument(Description = "Enter Quarter of the desired period - must be input as \"QX'YY\"")][QuarterFactParameter]
			    string quarter
			
		    )
		    {
			    // The caller is kept as an ExcelReference, or null if Excel reports another kind
			    // of caller. It is reused for the guard, the sheet lookup and the return.
			    var caller = XlCall.Excel(XlCall.xlfCaller) as ExcelReference;
			
    			    // Returning here skips both the workbook-key lookup and the batch run.
    			    var hwReturn = FactUdf.HandleFunctionWizardAndNoAuthentication(caller);
			    if (hwReturn != null)
				    return hwReturn;
			
    			// xlSheetNm yields the sheet name with the workbook in brackets. Group 1 of the
    			// workbook-name pattern provides the key.
    			var sheetName = (string)XlCall.Excel(XlCall.xlSheetNm, caller);
			    var workbookNameMatch = AddIn.GetRalvoNorApplication().WorkbookNameRegex.Match(sheetName);
    			    var workbookKey = workbookNameMatch.Groups[1].Value;

			    var identifiers = new object[]{ticker,quarter};
			
    			    // The enum member FactBuybackQtrShares has the same name as the request class
    			    // below, whose constructor looks up its fact id by that type name.
    			    var exResult = FactUdf.BatchRunner.Run(workbookKey,
				    FactIdentities.FactUdfNameEnum.FactBuybackQtrShares,
				    identifiers);
            
			    // Only #N/A reaches ReturnHelper with a null caller. Any other value, whether data
			    // or another error, keeps the caller reference.
			    return exResult is ExcelError &&
				    (ExcelError)exResult == ExcelError.ExcelErrorNA
					    ? FactUdf.ReturnHelper(exResult, null)
					    : FactUdf.ReturnHelper(exResult, caller);
		    }
    }
    
    public class FactBuybackQtrShares : FactRequest
	    {
		    [JsonProperty("factId", Required = Required.Always)]
		    public readonly long FactId;

		    /// <summary>
		    /// With Required.Always, Json.NET errors when requestId is missing on read or RequestId
		    /// is null on write. Ticker and Quarter accept nulls.
		    /// </summary>
		    [JsonProperty("requestId", Required = Required.Always)]
		    public string RequestId { get; private set; }
    		    [JsonProperty("ticker")]
		    public string Ticker {get; set;}
		    [JsonProperty("quarter")]
		    public string Quarter {get; set;}			

		    public FactBuybackQtrShares
		    (
    			    string requestId,
			    string ticker, string quarter
		    )
		    {	
			    // GetType().Name is the runtime type name, here FactBuybackQtrShares, so renaming
			    // the class changes the id lookup.
			    FactId = FactIdentities.GetFactId(GetType().Name);
    			    RequestId = requestId;
			    Ticker = ticker;
			    Quarter = quarter;
		    }

				    
	    }
}
