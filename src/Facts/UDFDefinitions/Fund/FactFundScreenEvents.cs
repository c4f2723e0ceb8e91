/*
 * Carries the parameters of one fund screen events request as a JSON payload, tagging it with a
 * fact id looked up from its own runtime type name and marking the id and request id as always
 * required.
 */
using ExcelDna.Integration;
using Newtonsoft.Json;

namespace RalvoNor.Addin.Excel.Facts.UDFDefinitions.Fund
{
	public class FactFundScreenEvents : FactRequest
	{
		public FactFundScreenEvents(string requestId, string ticker, string rptcik, string quarter) {
			FactId = FactIdentities.GetFactId(GetType().Name);
			RequestId = requestId;
			Ticker = ticker;
			Rptcik = rptcik;
			Quarter = quarter;
		}
		[JsonProperty("factId", Required = Required.Always)]
		public readonly long FactId;
		[JsonProperty("requestId", Required = Required.Always)]
		public string RequestId { get; private set; }
		[JsonProperty("ticker")]
		public string Ticker { get; set; }
		[JsonProperty("rptcik")]
		public string Rptcik { get; set; }
		[JsonProperty("quarter")]
		public string Quarter { get; set; }
	}
}
