       /*
        * Request payload for the earnings transcript sentiment fact, with the same four JSON
        * properties as the transcript date request.
        */
       using Newtonsoft.Json;

namespace RalvoNor.Addin.Excel.Facts.UDFDefinitions.EarningsTranscript
{
    public class FactEarningsTranscriptSentiment : FactRequest
    {
        public FactEarningsTranscriptSentiment(string requestId, string ticker, string quarter)
        {
                      // The id comes from GetFactId keyed by the runtime type name, so a subclass
                      // would look up its own name instead.
                      FactId = FactIdentities.GetFactId(this.GetType().Name);
            RequestId = requestId;
            Ticker = ticker;
            Quarter = quarter;
        }

        [JsonProperty("factId", Required = Required.Always)]
        public readonly long FactId;

        [JsonProperty("requestId", Required = Required.Always)]
        public string RequestId { get; private set; }

        [JsonProperty("ticker")]
        public string Ticker { get; set; }

        [System.ComponentModel.DefaultValue("")]
        [JsonProperty("quarter")]
        public string Quarter { get; set; }
    }
}
