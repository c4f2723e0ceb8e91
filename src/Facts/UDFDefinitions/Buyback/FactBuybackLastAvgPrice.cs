/*
 * Request body for the FactBuybackLastAvgPrice fact, serialized to JSON with a fact id, a request
 * id and a ticker.
 */
using Newtonsoft.Json;

namespace RalvoNor.Addin.Excel.Facts.UDFDefinitions.Buyback {
    public class FactBuybackLastAvgPrice : FactRequest {
        [JsonProperty("factId", Required = Required.Always)]
        public readonly long FactId;

        [JsonProperty("requestId", Required = Required.Always)]
        public string RequestId { get; private set; }

        [JsonProperty("ticker")]
        public string Ticker { get; set; }

        public FactBuybackLastAvgPrice(string requestId, string ticker) {
            // GetType().Name is the key for the fact id, so a subclass would look up its own name.
            FactId = FactIdentities.GetFactId(GetType().Name);
            RequestId = requestId;
            Ticker = ticker;
        }
    }
}
