/*
 * Holds one request for the FactSuperFundName fact, which carries only a request id and a
 * SuperFund id next to its fact id.
 */
using Newtonsoft.Json;

namespace RalvoNor.Addin.Excel.Facts.UDFDefinitions.SuperFund
{
    public class FactSuperFundName : FactRequest
    {
        [JsonProperty("factId", Required = Required.Always)]
        public readonly long FactId;
        [JsonProperty("requestId", Required = Required.Always)]
        public string RequestId { get; private set; }
        [JsonProperty("sfid")]
        public string Sfid { get; set; }
        public FactSuperFundName(string requestId, string sfid)
        {
            // The fact id is resolved from the runtime type name.
            FactId = FactIdentities.GetFactId(GetType().Name);
            RequestId = requestId;
            Sfid = sfid;
        }
    }
}
