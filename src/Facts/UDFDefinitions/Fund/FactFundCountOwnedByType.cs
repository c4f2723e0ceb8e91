/*
 * Holds the parameters of a fund-count-by-type fact request as an object for Json.NET. The
 * constructor sets every member, and FactId comes from a lookup keyed by the runtime class name,
 * so renaming this class or deriving from it changes the id it gets.
 */
using System.ComponentModel;
using Newtonsoft.Json;

namespace RalvoNor.Addin.Excel.Facts.UDFDefinitions.Fund
{
    public class FactFundCountOwnedByType : FactRequest
    {
        [JsonProperty("factId", Required = Required.Always)]
        public readonly long FactId;

        [JsonProperty("requestId", Required = Required.Always)]
        public string RequestId { get; private set; }

        [JsonProperty("ticker")]
        public string Ticker { get; set; }

        [JsonProperty("quarter")]
        public string Quarter { get; set; }

        [JsonProperty("fundtype")]
        public string FundType { get; set; }

        /// <summary>
        /// DefaultValue affects Json.NET output only when the serializer's DefaultValueHandling
        /// setting uses it.
        /// </summary>
        [DefaultValue("")]
        [JsonProperty("classtype")]
        public string Classtype { get; set; }

        [DefaultValue("")]
        [JsonProperty("minpct")]
        public string MinPctPort { get; set; }

        public FactFundCountOwnedByType(string requestId, string ticker, string quarter, string fundType, string classType, string minPctPort)
        {
            FactId = FactIdentities.GetFactId(this.GetType().Name);
            RequestId = requestId;
            Ticker = ticker;
            Quarter = quarter;
            FundType = fundType;
            Classtype = classType;
            MinPctPort = minPctPort;
        }
    }
}
