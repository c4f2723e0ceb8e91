/*
 * JSON request payload for the FactBuybackLastAmountRemainOut fact, holding a fact id, a request
 * id and a ticker.
 */
using Newtonsoft.Json;

namespace RalvoNor.Addin.Excel.Facts.UDFDefinitions.Buyback {
    public class FactBuybackLastAmountRemainOut : FactRequest {
        [JsonProperty("factId", Required = Required.Always)]
        public readonly long FactId;

        /// <summary>
        /// Required.Always makes Json.NET reject a missing or null requestId, while ticker may be
        /// absent.
        /// </summary>
        [JsonProperty("requestId", Required = Required.Always)]
        public string RequestId { get; private set; }

        [JsonProperty("ticker")]
        public string Ticker { get; set; }

        public FactBuybackLastAmountRemainOut(string requestId, string ticker) {
            FactId = FactIdentities.GetFactId(GetType().Name);
            RequestId = requestId;
            Ticker = ticker;
        }
    }
}
