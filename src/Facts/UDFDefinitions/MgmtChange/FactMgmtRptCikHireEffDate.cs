/*
 * JSON request payload for the insider hire effective date fact. Its members are the same as those
 * of the disclosure date request: a fact id resolved from the runtime type name, a request id, a
 * ticker and an insider id, each filled by the constructor.
 */
using System.ComponentModel;
using Newtonsoft.Json;

namespace RalvoNor.Addin.Excel.Facts.UDFDefinitions.MgmtChange
{
    public class FactMgmtRptCikHireEffDate : FactRequest
    {
        [JsonProperty("factId", Required = Required.Always)]
        public readonly long FactId;

        /// <summary>
        /// Newtonsoft throws on serialization if RequestId is null, because Required.Always forbids
        /// both a missing and a null value.
        /// </summary>
        [JsonProperty("requestId", Required = Required.Always)]
        public string RequestId { get; private set; }

        [JsonProperty("ticker")]
        public string Ticker { get; set; }


        [DefaultValue("")]
        [JsonProperty("rptcik")]
        public string Rptcik { get; set; }


        public FactMgmtRptCikHireEffDate(
            string requestId,
            string ticker,
            string rptCik
            )
        {
            // GetType().Name is evaluated on the actual instance, so the fact id follows the
            // concrete class name.
            FactId = FactIdentities.GetFactId(this.GetType().Name);
            RequestId = requestId;
            Ticker = ticker;
            Rptcik = rptCik;

        }
    }
}
