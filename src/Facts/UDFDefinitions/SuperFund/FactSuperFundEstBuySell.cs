/*
 * Holds one request for the FactSuperFundEstBuySell fact: a fact id fixed at construction, the
 * caller's request id, and the ticker, SuperFund id, quarter and class type, each mapped to a
 * lowercase JSON key.
 */
using System.ComponentModel;
using Newtonsoft.Json;

namespace RalvoNor.Addin.Excel.Facts.UDFDefinitions.SuperFund
{
    public class FactSuperFundEstBuySell : FactRequest
    {
        [JsonProperty("factId", Required = Required.Always)]
        public readonly long FactId;
        /// <summary>
        /// Required.Always makes Newtonsoft throw when serializing this object with a null request
        /// id.
        /// </summary>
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
        public FactSuperFundEstBuySell(string requestId, string ticker, string sfid, string quarter, string classtype)
        {
            // The id is looked up by the runtime type name, so a subclass would receive its own
            // name's id.
            FactId = FactIdentities.GetFactId(GetType().Name);
            RequestId = requestId;
            Ticker = ticker;
            Sfid = sfid;
            Quarter = quarter;
            Classtype = classtype;
        }
    }
}
