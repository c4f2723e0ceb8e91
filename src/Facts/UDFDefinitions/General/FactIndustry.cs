/*
 * Request payload for the industry fact: carries a fact id looked up from the runtime class name,
 * a request id and a ticker, serialized by Newtonsoft.
 */
using ExcelDna.Integration;
using Newtonsoft.Json;

namespace RalvoNor.Addin.Excel.Facts.UDFDefinitions.General
{
    public class FactIndustry : FactRequest
    {
        [JsonProperty("factId", Required = Required.Always)]
        public readonly long FactId;
    
        [JsonProperty("requestId", Required = Required.Always)]
        public string RequestId { get; private set; }
        
        [JsonProperty("ticker")]
        public string Ticker { get; set; }
        public FactIndustry(string requestId, string ticker)
        {
            // Renaming this class changes the lookup key.
            FactId = FactIdentities.GetFactId(GetType().Name);
            RequestId = requestId;
            
            Ticker = ticker;
        }
    }
}
