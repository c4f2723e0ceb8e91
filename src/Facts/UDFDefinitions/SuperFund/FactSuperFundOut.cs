/*
 * Holds one request for the FactSuperFundOut fact: a fact id derived from the type name, the
 * caller's request id, and the ticker, SuperFund id, quarter and class type, all serialized under
 * lowercase JSON keys.
 */
using System.ComponentModel;
using Newtonsoft.Json;

namespace RalvoNor.Addin.Excel.Facts.UDFDefinitions.SuperFund
{
    public class FactSuperFundOut : FactRequest
    {
        [JsonProperty("factId", Required = Required.Always)]
        public readonly long FactId;
        /// <summary>
        /// A null request id makes serialization throw, because the property is marked
        /// Required.Always.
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
        public FactSuperFundOut(string requestId, string ticker, string sfid, string quarter, string classtype)
        {
            // A subclass would get the id for its own type name, not this one.
            FactId = FactIdentities.GetFactId(GetType().Name);
            RequestId = requestId;
            Ticker = ticker;
            Sfid = sfid;
            Quarter = quarter;
            Classtype = classtype;
        }
    }
}
