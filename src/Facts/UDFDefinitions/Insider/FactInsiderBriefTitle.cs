/*
 * Request payload for the research-brief title fact, carrying a ticker, a brief-type filter and
 * look-back days along with the fact and request ids.
 */
using System.ComponentModel;
using Newtonsoft.Json;
using RalvoNor.Addin.Excel.Facts.UDFDefinitions;

namespace RalvoNor.Addin.Excel.Facts.UDFDefinitions.Insider
{
    public class FactInsiderBriefTitle : FactRequest
    {
        [JsonProperty( "factId", Required = Required.Always )]
        public readonly long FactId;
        [JsonProperty( "requestId", Required = Required.Always )]
        public string RequestId { get; private set; }
        [JsonProperty( "ticker" )]
        public string Ticker { get; set; }
        /// <summary>
        /// Holds the brief-type text exactly as passed to the constructor, for example "AS, IS" as
        /// one string, and is sent under the key btypes.
        /// </summary>
        [DefaultValue("" ) ][JsonProperty( "btypes" )]
        public string BriefTypes { get; set; }
        [DefaultValue("" ) ][JsonProperty( "days" )]
        public string Days { get; set; }
        public FactInsiderBriefTitle( string requestId, string ticker, string briefTypes, string days )
            : base()
        {
            FactId = FactIdentities.GetFactId( GetType().Name );
            RequestId = requestId;
            Ticker = ticker;
            BriefTypes = briefTypes;
            Days = days;
        }
    }
}
