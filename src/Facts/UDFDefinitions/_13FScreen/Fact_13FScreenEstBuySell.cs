/*
 * Holds one estimated buy/sell fact request as a Json.NET payload; the constructor sets every
 * field, including a fact id looked up from the class's own runtime name.
 */
using Newtonsoft.Json;

namespace RalvoNor.Addin.Excel.Facts.UDFDefinitions._13FScreen
{
    public class Fact_13FScreenEstBuySell : FactRequest
    {
        /// <summary>
        /// Required.Always makes Json.NET reject JSON in which factId is missing.
        /// </summary>
        [JsonProperty("factId", Required = Required.Always)]
        public readonly long FactId;

        public Fact_13FScreenEstBuySell(string requestId, string ticker, string screenId, string quarter)
        {
            FactId = FactIdentities.GetFactId(GetType().Name);
            RequestId = requestId;
            Ticker = ticker;
            ScreenId = screenId;
            Quarter = quarter;
        }

        [JsonProperty("requestId", Required = Required.Always)]
        public string RequestId { get; private set; }

        [JsonProperty("ticker")] public string Ticker { get; set; }

        [JsonProperty("screenId")] public string ScreenId { get; set; }

        [JsonProperty("quarter")] public string Quarter { get; set; }
    }
}
