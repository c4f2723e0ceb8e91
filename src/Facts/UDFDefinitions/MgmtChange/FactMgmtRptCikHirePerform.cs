/*
 * JSON request payload for the insider prior-role performance fact. It holds a fact id resolved
 * from the class's runtime name, a request id, an insider id and a day count kept as a string, all
 * assigned by the constructor.
 */
using System.ComponentModel;
using Newtonsoft.Json;

namespace RalvoNor.Addin.Excel.Facts.UDFDefinitions.MgmtChange
{
    public class FactMgmtRptCikHirePerform : FactRequest
    {
        /// <summary>
        /// Required.Always on this readonly field makes serialization fail if the constructor is
        /// bypassed and the field is missing from the input.
        /// </summary>
        [JsonProperty("factId", Required = Required.Always)]
        public readonly long FactId;

        [JsonProperty("requestId", Required = Required.Always)]
        public string RequestId { get; private set; }


        [DefaultValue("")]
        [JsonProperty("rptcik")]
        public string Rptcik { get; set; }


        /// <summary>
        /// Days stays a string, and its empty-string default lets a DefaultValueHandling.Ignore
        /// serializer omit it when no lookback is given.
        /// </summary>
        [DefaultValue("")]
        [JsonProperty("days")]
        public string Days { get; set; }


        public FactMgmtRptCikHirePerform(
            string requestId,
            string rptCik,
            string days
            )
        {
            FactId = FactIdentities.GetFactId(this.GetType().Name);
            RequestId = requestId;
            Rptcik = rptCik;
            Days = days;

        }
    }
}
