/*
 * JSON request payload for the insider hire disclosure date fact. It carries the fact id found
 * from the class's own runtime name, a request id, a ticker and an insider id, all set in the
 * constructor.
 */
using System.ComponentModel;
using Newtonsoft.Json;

namespace RalvoNor.Addin.Excel.Facts.UDFDefinitions.MgmtChange
{
    public class FactMgmtRptCikHireDiscDate : FactRequest
    {
        [JsonProperty("factId", Required = Required.Always)]
        public readonly long FactId;

        /// <summary>
        /// Required.Always makes Newtonsoft throw when RequestId is null while serializing or
        /// missing while deserializing.
        /// </summary>
        [JsonProperty("requestId", Required = Required.Always)]
        public string RequestId { get; private set; }

        /// <summary>
        /// Ticker has no DefaultValue attribute, unlike Rptcik, so under
        /// DefaultValueHandling.Ignore it is dropped only when null, while Rptcik is dropped when
        /// empty.
        /// </summary>
        [JsonProperty("ticker")]
        public string Ticker { get; set; }


        [DefaultValue("")]
        [JsonProperty("rptcik")]
        public string Rptcik { get; set; }


        public FactMgmtRptCikHireDiscDate(
            string requestId,
            string ticker,
            string rptCik
            )
        {
            FactId = FactIdentities.GetFactId(this.GetType().Name);
            RequestId = requestId;
            Ticker = ticker;
            Rptcik = rptCik;

        }
    }
}
