/*
 * Carries one fund-names fact request for Json.NET, with a fact id looked up by the runtime class
 * name plus the request id, ticker, screen and quarter.
 */
using Newtonsoft.Json;

namespace RalvoNor.Addin.Excel.Facts.UDFDefinitions._13FScreen
{
    public class Fact_13FScreenFundNames : FactRequest
    {
        [JsonProperty("factId", Required = Required.Always)]
        public readonly long FactId;

        public Fact_13FScreenFundNames(string requestId, string ticker, string screenId, string quarter)
        {
            FactId = FactIdentities.GetFactId(GetType().Name);
            RequestId = requestId;
            Ticker = ticker;
            ScreenId = screenId;
            Quarter = quarter;
        }

        /// <summary>
        /// Required.Always makes Json.NET reject a payload without requestId; only the constructor
        /// in this class sets it.
        /// </summary>
        [JsonProperty("requestId", Required = Required.Always)]
        public string RequestId { get; private set; }

        [JsonProperty("ticker")] public string Ticker { get; set; }

        [JsonProperty("screenId")] public string ScreenId { get; set; }

        [JsonProperty("quarter")] public string Quarter { get; set; }
    }
}
