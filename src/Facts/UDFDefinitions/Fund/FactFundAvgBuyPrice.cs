/*
 * JSON request payload for the fund average buy price fact. It carries the ticker, rptcik and
 * period exactly as strings, as the constructor receives them.
 */
using Newtonsoft.Json;

namespace RalvoNor.Addin.Excel.Facts.UDFDefinitions.Fund;

public class FactFundAvgBuyPrice : FactRequest
{
    [JsonProperty("factId", Required = Required.Always)]
    public readonly long FactId;

    /// <summary>
    /// With Required.Always, Newtonsoft throws on a null request id when serializing, and when it
    /// is absent or null on deserializing.
    /// </summary>
    [JsonProperty("requestId", Required = Required.Always)]
    public string RequestId { get; private set; }

    [JsonProperty("ticker")]
    public string Ticker { get; set; }

    [JsonProperty("rptcik")]
    public string Rptcik { get; set; }

    [JsonProperty("period")]
    public string Period { get; set; }

    public FactFundAvgBuyPrice(string requestId, string ticker, string rptcik, string period)
    {
        FactId = FactIdentities.GetFactId(GetType().Name);
        RequestId = requestId;

        Ticker = ticker;
        Rptcik = rptcik;
        Period = period;
    }
}
