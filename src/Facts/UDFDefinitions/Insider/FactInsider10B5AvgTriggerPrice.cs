/*
 * Request payload for the average 10b5-1 trigger-price fact, carrying a ticker, look-back days and
 * a minimum trigger count alongside the fact and request ids.
 */
using System.ComponentModel;
using Newtonsoft.Json;
using RalvoNor.Addin.Excel.Facts.UDFDefinitions;

namespace RalvoNor.Addin.Excel.Facts.UDFDefinitions.Insider
{
    public class FactInsider10B5AvgTriggerPrice : FactRequest
    {
        [JsonProperty( "factId", Required = Required.Always )]
        public readonly long FactId;
        [JsonProperty( "requestId", Required = Required.Always )]
        public string RequestId { get; private set; }
        [JsonProperty( "ticker" )]
        public string Ticker { get; set; }
        [DefaultValue("" ) ][JsonProperty( "days" )]
        public string Days { get; set; }
        /// <summary>
        /// Serialized under the key count rather than under its property name; the empty-string
        /// default only has an effect under a DefaultValueHandling setting that reads it.
        /// </summary>
        [DefaultValue("" ) ][JsonProperty( "count" )]
        public string MinimumTriggers { get; set; }
        public FactInsider10B5AvgTriggerPrice( string requestId, string ticker, string days, string minimumTriggers )
            : base()
        {
            FactId = FactIdentities.GetFactId( GetType().Name );
            RequestId = requestId;
            Ticker = ticker;
            Days = days;
            MinimumTriggers = minimumTriggers;
        }
    }
}
