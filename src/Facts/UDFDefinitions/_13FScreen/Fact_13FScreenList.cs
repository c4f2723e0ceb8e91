/*
 * Screen-list fact request for Json.NET; unlike the per-company facts it carries no ticker, only
 * the screen id and quarter beside the request and fact ids.
 */
using Newtonsoft.Json;

namespace RalvoNor.Addin.Excel.Facts.UDFDefinitions._13FScreen
{
    public class Fact_13FScreenList : FactRequest
    {
        [JsonProperty("factId", Required = Required.Always)]
        public readonly long FactId;

        public Fact_13FScreenList(string requestId, string screenId, string quarter)
        {
            // GetType() is the runtime type, so a subclass would look up its own name here.
            FactId = FactIdentities.GetFactId(GetType().Name);
            RequestId = requestId;
            ScreenId = screenId;
            Quarter = quarter;
        }

        [JsonProperty("requestId", Required = Required.Always)]
        public string RequestId { get; private set; }

        [JsonProperty("screenId")] public string ScreenId { get; set; }

        [JsonProperty("quarter")] public string Quarter { get; set; }
    }
}
