/*
 * JSON request for the FactBuybackLastDate fact, holding a fact id, a request id and a ticker.
 */
using Newtonsoft.Json;

namespace RalvoNor.Addin.Excel.Facts.UDFDefinitions.Buyback {
    public class FactBuybackLastDate : FactRequest {
        /// <summary>
        /// Set only in the constructor from FactIdentities; Required.Always makes Json.NET demand
        /// factId.
        /// </summary>
        [JsonProperty("factId", Required = Required.Always)]
        public readonly long FactId;

        [JsonProperty("requestId", Required = Required.Always)]
        public string RequestId { get; private set; }

        [JsonProperty("ticker")]
        public string Ticker { get; set; }

        public FactBuybackLastDate(string requestId, string ticker) {
            FactId = FactIdentities.GetFactId(GetType().Name);
            RequestId = requestId;
            Ticker = ticker;
        }
    }
}
