/*
 * Request payload for the market cap fact; the constructor maps the worksheet date argument onto a
 * nullable date, leaving it null when none is given.
 */
using System;
using System.ComponentModel;
using ExcelDna.Integration;
using Newtonsoft.Json;

namespace RalvoNor.Addin.Excel.Facts.UDFDefinitions.General
{
    public class FactMarketCap : FactRequest
    {
        [JsonProperty("factId", Required = Required.Always)]
        public readonly long FactId;
    
        [JsonProperty("requestId", Required = Required.Always)]
        public string RequestId { get; private set; }
        
        [JsonProperty("ticker")]
        public string Ticker { get; set; }
        [JsonProperty("date")]
        [DefaultValue(null)]
        public DateTime? Date { get; set; }
        public FactMarketCap(string requestId, string ticker, object date)
        {
            FactId = FactIdentities.GetFactId(GetType().Name);
            RequestId = requestId;
            
            Ticker = ticker;
            // Null, blank and omitted arguments all mean no date; == here compares object
            // references.
            if (date == null || date == ExcelEmpty.Value || date == ExcelMissing.Value)
            {
                Date = null;
            }
            else
            {
                // Unboxing cast: anything but a boxed DateTime, such as a number or text, throws
                // InvalidCastException.
                Date = (DateTime) date;
            }
        }
    }
}
