/*
 * Request payload for the 10b5-1 selling-level fact; besides the fact id and request id it holds
 * only the ticker.
 */
using Newtonsoft.Json;
using RalvoNor.Addin.Excel.Facts.UDFDefinitions;

namespace RalvoNor.Addin.Excel.Facts.UDFDefinitions.Insider
{
    public class FactInsider10B5Level : FactRequest
    {
        [JsonProperty( "factId", Required = Required.Always )]
        public readonly long FactId;
        /// <summary>
        /// Required.Always makes Json.NET throw when this is null on serialization or missing on
        /// deserialization.
        /// </summary>
        [JsonProperty( "requestId", Required = Required.Always )]
        public string RequestId { get; private set; }
        [JsonProperty( "ticker" )]
        public string Ticker { get; set; }
        public FactInsider10B5Level( string requestId, string ticker )
            : base()
        {
            FactId = FactIdentities.GetFactId( GetType().Name );
            RequestId = requestId;
            Ticker = ticker;
        }
    }
}
