/*
 * Request payload for the SEC comment thread fact. It holds a request id and ticker, plus a fact
 * id that the constructor resolves from the runtime type name.
 */
using Newtonsoft.Json;

namespace RalvoNor.Addin.Excel.Facts.UDFDefinitions.SecFilings
{
    public class FactSecCommentThread : FactRequest
    {
        [JsonProperty("factId", Required = Required.Always)] public readonly long FactId;
        [JsonProperty("requestId", Required = Required.Always)] public string RequestId { get; private set; }
        [JsonProperty("ticker")] public string Ticker { get; set; }

        public FactSecCommentThread(string requestId, string ticker)
        {
            this.FactId = FactIdentities.GetFactId(this.GetType().Name);
            this.RequestId = requestId;
            this.Ticker = ticker;
        }
    }
}
