       /*
        * Request payload for the four-quarter average buyback price fact, carrying the fact id,
        * request id and ticker as JSON properties.
        */
       using Newtonsoft.Json;

       namespace RalvoNor.Addin.Excel.Facts.UDFDefinitions.Buyback
{
    public class FactBuyback4QtrAvgPrice : FactRequest
    {
        public FactBuyback4QtrAvgPrice(string requestId, string ticker)
        {
                      FactId = FactIdentities.GetFactId(this.GetType().Name);
            RequestId = requestId;
            Ticker = ticker;
        }

        [JsonProperty("factId", Required = Required.Always)]
        public readonly long FactId;

        /// <summary>
        /// Required.Always makes Newtonsoft throw when serializing with a null RequestId; Ticker
        /// has no such rule.
        /// </summary>
        [JsonProperty("requestId", Required = Required.Always)]
        public string RequestId { get; private set; }

        [JsonProperty("ticker")]
        public string Ticker { get; set; }
    }
}
