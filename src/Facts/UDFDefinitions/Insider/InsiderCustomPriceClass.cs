/*
 * An Excel worksheet function packs its seven filter arguments and forwards them to a shared batch
 * runner, keyed by the workbook name and a fact enum value. A request class carries the same
 * filters as JSON. The function first resolves its calling cell and lets FactUdf return early. It
 * then extracts a workbook name from the sheet name and hands the argument array to
 * FactUdf.BatchRunner. The request class is built separately from a request id and the same
 * arguments, with blank Excel dates turned into null.
 */
using System;
using Common.Logging;
using ExcelDna.Documentation;
using ExcelDna.Integration;
using Newtonsoft.Json;

namespace RalvoNor.Addin.Excel.Facts.UDFDefinitions.Insider
{
  public static class InsiderCustomPriceClass
  {
    [ExcelDna.Documentation.ExcelFunctionDoc(Category = "Verity Insider", Description = "The average price of insider transactions at the company for the selected transaction types, specific insider positions and more for a defined date range. Calculated using the total value divided by the total shares of the eligible transactions.", HelpTopic = "https://www.docs-portal.example/download.php?id=1195", IsMacroType = true, IsVolatile = false, Name = "IS_InsiderCustomPrice", Remarks = "Usage Comments", Returns = "Double", Summary = "Full Summary Description")]
    [ValidateParameters]
    [UpdateExcelDateParameters]
    public static object InsiderCustomPrice([ExcelArgument(Description = "Enter the Ticker of the Stock Symbol - if entering directly in the formula enter with quotes, i.e. \"MFST\"")] string ticker, [ExcelArgument(Description = "Enter \"P\" for Buy, \"S\" for Sell, \"M\" for Ex-Sell - you can also combine letters, i.e. \"PM\", \"SM\"")] string types, [ExcelArgument(Description = "Enter \"I\" to include 10b5-1 transactions, \"E\" to exclude 10b5-1 transactions, \"O\" for only 10b5-1 transactions")] string tenb5, [OptionalFactParameter][ExcelArgument(Description = "Enter \"ALL\" for all insiders, \"CEO\", \"CFO\", \"OFF\" for Officers, \"DIR\" for Directors, \"OWN\" for 10% Owners, \"OTH\" for Other - this is based on the position types selected in the source Form 4 filing. To enter multiple add as \"CEO,CFO\"")] string insiderTypes, [OptionalFactParameter][ExcelArgument(Description = "Enter \"I\" to include these transactions, \"E\" to exclude them - Non-Discretionary transactions include expiring options, margin- and divorce-related transactions")] string nonDiscretionary, [OptionalFactParameter][DateFactParameter][ExcelArgument(Description = "Enter \"YYYY-MM-DD\" or reference a cell with a date - this is the start date of the range for your total")] object startDate, [OptionalFactParameter][DateFactParameter][ExcelArgument(Description = "Enter \"YYYY-MM-DD\" or reference a cell with a date - this is the end date of your range - leave blank to use yesterday's date")] object endDate)
    {
      // xlfCaller yields the calling range, and the `as` cast leaves reference null when the
      // caller is not a cell reference.
      var reference = XlCall.Excel(XlCall.xlfCaller) as ExcelReference;
      // A non-null result from this check goes straight back to Excel, so nothing is queued on the
      // batch runner.
      var result = FactUdf.HandleFunctionWizardAndNoAuthentication(reference);
      if (result != null)
      {
        return result;
      }

      var workbook = (string)XlCall.Excel(XlCall.xlSheetNm, reference);
      // Capture group 1 of the application's regex becomes the workbook key, and a failed match
      // yields an empty string rather than throwing.
      var workbookName = AddIn.GetRalvoNorApplication().WorkbookNameRegex.Match(workbook).Groups[1].Value;

      // The element order matches the parameters of the FactInsiderCustomPrice constructor after
      // requestId, so reordering one without the other shifts values into the wrong fields.
      var parameters = new object[] { ticker, types, tenb5, insiderTypes, nonDiscretionary, startDate, endDate };
      var retVal = FactUdf.BatchRunner.Run(workbookName, FactIdentities.FactUdfNameEnum.FactInsiderCustomPrice, parameters);

      // Only an #N/A result is passed to ReturnHelper without the caller reference; values and
      // every other error keep the reference.
      if (retVal is ExcelError && (ExcelError)retVal == ExcelError.ExcelErrorNA)
      {
        return FactUdf.ReturnHelper(retVal, null);
      }

      return FactUdf.ReturnHelper(retVal, reference);
    }
  }

  /// <summary>
  /// Request for this fact that is serialized with Json.NET, whose JSON keys (factId, txntypes,
  /// begdate and so on) come from the JsonProperty attributes, not from the member names.
  /// </summary>
  public class FactInsiderCustomPrice : FactRequest
  {
    /// <summary>
    /// With Required.Always, Json.NET fails deserialization when factId is absent.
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

    public FactInsiderCustomPrice(string requestId, string ticker, string txntypes, string tenb5, string positions, string nonDiscretionary, object startDate, object endDate) : base()
    {
      // The id is looked up by the runtime type name, so renaming this class or deriving from it
      // changes the lookup key.
      this.FactId = FactIdentities.GetFactId(GetType().Name);
      RequestId = requestId;
      this.Ticker = ticker;
      this.TxnTypes = txntypes;
      this.Tenb5 = tenb5;
      this.Positions = positions;
      this.NonDiscretionary = nonDiscretionary;
      // Null, an empty cell and an omitted argument all become null, and anything else must
      // already be a boxed DateTime, or the cast throws InvalidCastException.
      this.StartDate = (startDate == null || startDate == ExcelEmpty.Value || startDate == ExcelMissing.Value) ? (DateTime?)null : (DateTime)startDate;
      this.EndDate = (endDate == null || endDate == ExcelEmpty.Value || endDate == ExcelMissing.Value) ? (DateTime?)null : (DateTime)endDate;
    }
  }
}
