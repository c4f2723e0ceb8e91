/*
 * Request payload for the recent close price fact: a fact id looked up from the runtime class
 * name, plus the request id and ticker, serialized by Newtonsoft.
 */
using ExcelDna.Integration;
using Newtonsoft.Json;

namespace RalvoNor.Addin.Excel.Facts.UDFDefinitions.General
{
    public class FactRecentClosePrice : FactRequest
    {
        /// <summary>
        /// Readonly, so only the constructor sets it.
        /// </summary>
        [JsonProperty("factId", Required = Required.Always)]
        public readonly long FactId;
    
        [JsonProperty("requestId", Required = Required.Always)]
        public string RequestId { get; private set; }
        
        [JsonProperty("ticker")]
        public string Ticker { get; set; }
        public FactRecentClosePrice(string requestId, string ticker)
        {
            FactId = FactIdentities.GetFactId(GetType().Name);
            RequestId = requestId;
            
            Ticker = ticker;
        }
    }
}
