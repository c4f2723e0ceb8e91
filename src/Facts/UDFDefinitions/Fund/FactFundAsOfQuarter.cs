/*
 * JSON request payload for the fund-as-of-quarter fact: a fact id, a request id and rptcik.
 */
using Newtonsoft.Json;

namespace RalvoNor.Addin.Excel.Facts.UDFDefinitions.Fund;

public class FactFundAsOfQuarter : FactRequest
{
    [JsonProperty("factId", Required = Required.Always)]
    public readonly long FactId;

    [JsonProperty("requestId", Required = Required.Always)]
    public string RequestId { get; private set; }

    [JsonProperty("rptcik")]
    public string Rptcik { get; set; }

    public FactFundAsOfQuarter(string requestId, string rptcik)
    {
        // The id is looked up by the runtime type name, so a subclass would get its own id.
        FactId = FactIdentities.GetFactId(GetType().Name);
        RequestId = requestId;

        Rptcik = rptcik;
    }
}
