       /*
        * Request payload for the one-year buyback return fact, serialized by Newtonsoft.Json as
        * factId, requestId and ticker.
        */
       using Newtonsoft.Json;

       namespace RalvoNor.Addin.Excel.Facts.UDFDefinitions.Buyback
{
    public class FactBuyback1YrReturn : FactRequest
    {
        public FactBuyback1YrReturn(string requestId, string ticker)
        {
                      // GetFactId is keyed by the runtime type name, so renaming the class changes
                      // the id that is looked up.
                      FactId = FactIdentities.GetFactId(this.GetType().Name);
            RequestId = requestId;
            Ticker = ticker;
        }

        [JsonProperty("factId", Required = Required.Always)]
        public readonly long FactId;

        [JsonProperty("requestId", Required = Required.Always)]
        public string RequestId { get; private set; }

        [JsonProperty("ticker")]
        public string Ticker { get; set; }
    }
}
