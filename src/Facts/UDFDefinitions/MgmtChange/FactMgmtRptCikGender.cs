/*
 * JSON request payload for the insider gender fact. The constructor sets the fact id, the
 * caller-supplied request id and the insider id, and Newtonsoft serializes them under the names
 * given in the attributes.
 */
using System.ComponentModel;
using Newtonsoft.Json;

namespace RalvoNor.Addin.Excel.Facts.UDFDefinitions.MgmtChange
{
    public class FactMgmtRptCikGender : FactRequest
    {
        [JsonProperty("factId", Required = Required.Always)]
        public readonly long FactId;

        [JsonProperty("requestId", Required = Required.Always)]
        public string RequestId { get; private set; }


        /// <summary>
        /// DefaultValue only changes output when the serializer's DefaultValueHandling setting
        /// consults it; with Ignore, an empty Rptcik is left out.
        /// </summary>
        [DefaultValue("")]
        [JsonProperty("rptcik")]
        public string Rptcik { get; set; }


        public FactMgmtRptCikGender(
            string requestId,
            string rptCik
            )
        {
            // The id is looked up by the runtime type name, so a subclass would look up its own
            // name rather than this one.
            FactId = FactIdentities.GetFactId(this.GetType().Name);
            RequestId = requestId;
            Rptcik = rptCik;

        }
    }
}
