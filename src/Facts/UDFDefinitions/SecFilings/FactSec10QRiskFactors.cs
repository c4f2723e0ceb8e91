/*
 * Request payload for the 10-Q risk factors fact. It holds a request id, ticker and risk type,
 * serialized by Newtonsoft.Json under the keys given in the attributes.
 */
using Newtonsoft.Json;

namespace RalvoNor.Addin.Excel.Facts.UDFDefinitions.SecFilings
{
    public class FactSec10QRiskFactors : FactRequest
    {
        [JsonProperty("factId", Required = Required.Always)] public readonly long FactId;
        /// <summary>
        /// With Required.Always, Newtonsoft.Json throws if this is null when writing or missing
        /// when reading.
        /// </summary>
        [JsonProperty("requestId", Required = Required.Always)] public string RequestId { get; private set; }
        [JsonProperty("ticker")] public string Ticker { get; set; }
        [JsonProperty("risktype")] public string RiskType { get; set; }

        public FactSec10QRiskFactors(string requestId, string ticker, string riskType)
        {
            this.FactId = FactIdentities.GetFactId(this.GetType().Name);
            this.RequestId = requestId;
            this.Ticker = ticker;
            this.RiskType = riskType;
        }
    }
}
