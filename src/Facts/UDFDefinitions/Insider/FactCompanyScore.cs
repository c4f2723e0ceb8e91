/*
 * Request payload for the company-score fact: a fact id, a request id and a ticker, which Json.NET
 * serializes under fixed lowercase keys.
 */
using Newtonsoft.Json;
using RalvoNor.Addin.Excel.Facts.UDFDefinitions;

namespace RalvoNor.Addin.Excel.Facts.UDFDefinitions.Insider
{
    public class FactCompanyScore : FactRequest
    {
        [JsonProperty( "factId", Required = Required.Always )]
        public readonly long FactId;
        [JsonProperty( "requestId", Required = Required.Always )]
        public string RequestId { get; private set; }
        [JsonProperty( "ticker" )]
        public string Ticker { get; set; }
        public FactCompanyScore( string requestId, string ticker )
            : base()
        {
            // The id is looked up by the runtime class name, so renaming the class changes which
            // id it gets.
            FactId = FactIdentities.GetFactId( GetType().Name );
            RequestId = requestId;
            Ticker = ticker;
        }
    }
}
