/*
 * An Excel worksheet function forwards its seven filter arguments to the shared batch runner under
 * the FactInsiderCustomShares enum value, and a request class carries the same filters as JSON.
 * Control flows from the calling cell: FactUdf may return early, the workbook name is cut out of
 * the sheet name, and the argument array is handed to the batch runner. Apart from the enum value
 * and class names, the flow matches the price function exactly, so changes to one usually need
 * mirroring in the other.
 */
using System;
using Common.Logging;
using ExcelDna.Documentation;
using ExcelDna.Integration;
using Newtonsoft.Json;

namespace RalvoNor.Addin.Excel.Facts.UDFDefinitions.Insider
{
  public static class InsiderCustomSharesClass
  {
    [ExcelFunctionDoc(Category = "Verity Insider", Description = "The total shares of insider transactions at the company for the selected transaction types, specific insider positions and more for a defined date range.", HelpTopic = "https://www.docs-portal.example/download.php?id=1195", IsMacroType = true, IsVolatile = false, Name = "IS_InsiderCustomShares", Remarks = "Usage Comments", Returns = "Double", Summary = "Full Summary Description")]
    [ValidateParameters]
    [UpdateExcelDateParameters]
    public static object InsiderCustomShares([ExcelArgument(Description = "Enter the Ticker of the Stock Symbol - if entering directly in the formula enter with quotes, i.e. \"MFST\"")] string ticker, [ExcelArgument(Description = "Enter \"P\" for Buy, \"S\" for Sell, \"M\" for Ex-Sell - you can also combine letters, i.e. \"PM\", \"SM\"")] string types, [ExcelArgument(Description = "Enter \"I\" to include 10b5-1 transactions, \"E\" to exclude 10b5-1 transactions, \"O\" for only 10b5-1 transactions")] string tenb5, [OptionalFactParameter][ExcelArgument(Description = "Enter \"ALL\" for all insiders, \"CEO\", \"CFO\", \"OFF\" for Officers, \"DIR\" for Directors, \"OWN\" for 10% Owners, \"OTH\" for Other - this is based on the position types selected in the source Form 4 filing. To enter multiple add as \"CEO,CFO\"")] string insiderTypes, [OptionalFactParameter][ExcelArgument(Description = "Enter \"I\" to include these transactions, \"E\" to exclude them - Non-Discretionary transactions include expiring options, margin- and divorce-related transactions")] string nonDiscretionary, [OptionalFactParameter][DateFactParameter][ExcelArgument(Description = "Enter \"YYYY-MM-DD\" or reference a cell with a date - this is the start date of the range for your total")] object startDate, [OptionalFactParameter][DateFactParameter][ExcelArgument(Description = "Enter \"YYYY-MM-DD\" or reference a cell with a date - this is the end date of your range - leave blank to use yesterday's date")] object endDate)
    {
      // The `as` cast makes reference null if Excel reports a caller that is not a cell range.
      var reference = XlCall.Excel(XlCall.xlfCaller) as ExcelReference;
      // Any non-null value here ends the call before the batch runner sees it.
      var result = FactUdf.HandleFunctionWizardAndNoAuthentication(reference);
      if (result != null)
      {
        return result;
      }

      var workbook = (string)XlCall.Excel(XlCall.xlSheetNm, reference);
      // Group 1 of the regex match supplies the workbook key, and it is an empty string when the
      // sheet name does not match.
      var workbookName = AddIn.GetRalvoNorApplication().WorkbookNameRegex.Match(workbook).Groups[1].Value;

      // Positional array in the same order as the FactInsiderCustomShares constructor arguments
      // following requestId.
      var parameters = new object[] { ticker, types, tenb5, insiderTypes, nonDiscretionary, startDate, endDate };
      var retVal = FactUdf.BatchRunner.Run(workbookName, FactIdentities.FactUdfNameEnum.FactInsiderCustomShares, parameters);

      // #N/A goes to ReturnHelper with a null reference, while all other results, errors included,
      // carry the calling cell.
      if (retVal is ExcelError && (ExcelError)retVal == ExcelError.ExcelErrorNA)
      {
        return FactUdf.ReturnHelper(retVal, null);
      }

      return FactUdf.ReturnHelper(retVal, reference);
    }
  }

  /// <summary>
  /// Json.NET request object for this fact, whose wire names come from the JsonProperty attributes.
  /// </summary>
  public class FactInsiderCustomShares : FactRequest
  {
    /// <summary>
    /// Deserialization through Json.NET throws when the factId key is missing, because of
    /// Required.Always.
    /// </summary>
    [JsonProperty("factId", Required = Required.Always)]
    public readonly long FactId;
    [JsonProperty("requestId", Required = Required.Always)]
    public string RequestId { get; private set; }
    [JsonProperty("ticker")]
    public string Ticker { get; set; }
    [JsonProperty("txntypes")]
    public string TxnTypes { get; set; }
    [JsonProperty("tenb5")]
    public string Tenb5 { get; set; }
    [System.ComponentModel.DefaultValue("")]
    [JsonProperty("positions")]
    public string Positions { get; set; }
    [System.ComponentModel.DefaultValue("")]
    [JsonProperty("nondisc")]
    public string NonDiscretionary { get; set; }
    [System.ComponentModel.DefaultValue(null)]
    [JsonProperty("begdate")]
    public DateTime? StartDate { get; set; }
    [System.ComponentModel.DefaultValue(null)]
    [JsonProperty("enddate")]
    public DateTime? EndDate { get; set; }

    public FactInsiderCustomShares(string requestId, string ticker, string txntypes, string tenb5, string positions, string nonDiscretionary, object startDate, object endDate) : base()
    {
      // GetType().Name makes the lookup key the runtime class name, so the id follows whatever
      // this class is called.
      this.FactId = FactIdentities.GetFactId(GetType().Name);
      RequestId = requestId;
      this.Ticker = ticker;
      this.TxnTypes = txntypes;
      this.Tenb5 = tenb5;
      this.Positions = positions;
      this.NonDiscretionary = nonDiscretionary;
      // Blank, missing or null dates map to null, and any other value that is not a boxed DateTime
      // makes this cast throw InvalidCastException.
      this.StartDate = (startDate == null || startDate == ExcelEmpty.Value || startDate == ExcelMissing.Value) ? (DateTime?)null : (DateTime)startDate;
      this.EndDate = (endDate == null || endDate == ExcelEmpty.Value || endDate == ExcelMissing.Value) ? (DateTime?)null : (DateTime)endDate;
    }
  }
}
