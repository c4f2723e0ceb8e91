/*
 * Request payload for the quarterly low price fact, holding the fact id found from the runtime
 * class name, a request id, a ticker and a quarter string, all serialized by Newtonsoft.
 */
using ExcelDna.Integration;
using Newtonsoft.Json;

namespace RalvoNor.Addin.Excel.Facts.UDFDefinitions.General
{
    public class FactLowQuarterPrice : FactRequest
    {
        [JsonProperty("factId", Required = Required.Always)]
        public readonly long FactId;
    
        [JsonProperty("requestId", Required = Required.Always)]
        public string RequestId { get; private set; }
        
        [JsonProperty("ticker")]
        public string Ticker { get; set; }
        [JsonProperty("quarter")]
        public string Quarter { get; set; }
        public FactLowQuarterPrice(string requestId, string ticker, string quarter)
        {
            FactId = FactIdentities.GetFactId(GetType().Name);
            RequestId = requestId;
            
            Ticker = ticker;
            // Stored as typed; no quarter format check happens here.
            Quarter = quarter;
        }
    }
}
