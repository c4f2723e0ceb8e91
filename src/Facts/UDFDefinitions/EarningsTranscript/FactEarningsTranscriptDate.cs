       /*
        * Request payload for the earnings transcript date fact, serialized by Newtonsoft.Json with
        * factId, requestId, ticker and quarter.
        */
       using Newtonsoft.Json;

       namespace RalvoNor.Addin.Excel.Facts.UDFDefinitions.EarningsTranscript
{
    public class FactEarningsTranscriptDate : FactRequest
    {
        public FactEarningsTranscriptDate(string requestId, string ticker, string quarter)
        {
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

        /// <summary>
        /// DefaultValue("") only matters if the serializer's DefaultValueHandling consults it; in
        /// that case an empty quarter is left out of the JSON.
        /// </summary>
        [System.ComponentModel.DefaultValue("")]
        [JsonProperty("quarter")]
        public string Quarter { get; set; }
    }
}
