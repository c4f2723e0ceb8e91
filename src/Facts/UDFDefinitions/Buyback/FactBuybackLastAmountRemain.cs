/*
 * Request payload for the FactBuybackLastAmountRemain fact, carrying its fact id, a request id and
 * a ticker as JSON.
 */
using Newtonsoft.Json;

namespace RalvoNor.Addin.Excel.Facts.UDFDefinitions.Buyback {
    public class FactBuybackLastAmountRemain : FactRequest {
        [JsonProperty("factId", Required = Required.Always)]
        public readonly long FactId;

        [JsonProperty("requestId", Required = Required.Always)]
        public string RequestId { get; private set; }

        [JsonProperty("ticker")]
        public string Ticker { get; set; }

        public FactBuybackLastAmountRemain(string requestId, string ticker) {
            // The id is looked up by the runtime type name, so renaming the class changes the key.
            FactId = FactIdentities.GetFactId(GetType().Name);
            RequestId = requestId;
            Ticker = ticker;
        }
    }
}
