/*
 * Holds one request for the FactSuperFundHolders fact, and has the same shape as the other
 * four-filter SuperFund requests: a fact id set at construction, a request id, and the ticker,
 * SuperFund id, quarter and class type as JSON properties.
 */
using System.ComponentModel;
using Newtonsoft.Json;

namespace RalvoNor.Addin.Excel.Facts.UDFDefinitions.SuperFund
{
    public class FactSuperFundHolders : FactRequest
    {
        [JsonProperty("factId", Required = Required.Always)]
        public readonly long FactId;
        [JsonProperty("requestId", Required = Required.Always)]
        public string RequestId { get; private set; }
        [JsonProperty("ticker")]
        public string Ticker { get; set; }
        [JsonProperty("sfid")]
        public string Sfid { get; set; }
        [JsonProperty("quarter")]
        public string Quarter { get; set; }
        [JsonProperty("classtype")]
        [DefaultValue("")]
        public string Classtype { get; set; }
        public FactSuperFundHolders(string requestId, string ticker, string sfid, string quarter, string classtype)
        {
            // Because GetType() is used, the id comes from the runtime type name.
            FactId = FactIdentities.GetFactId(GetType().Name);
            RequestId = requestId;
            Ticker = ticker;
            Sfid = sfid;
            Quarter = quarter;
            Classtype = classtype;
        }
    }
}
