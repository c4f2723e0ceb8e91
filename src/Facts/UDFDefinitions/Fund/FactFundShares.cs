/*
 * Carries the parameters of one fund shares request as a JSON payload. The constructor looks up
 * the fact id from the runtime type name, so a subclass would resolve its own id instead.
 */
using System.ComponentModel;
using ExcelDna.Integration;
using Newtonsoft.Json;

namespace RalvoNor.Addin.Excel.Facts.UDFDefinitions.Fund
{
	public class FactFundShares : FactRequest
	{
		public FactFundShares(string requestId, string ticker, string rptcik, string quarter, string classtype) {
			FactId = FactIdentities.GetFactId(GetType().Name);
			RequestId = requestId;
			Ticker = ticker;
			Rptcik = rptcik;
			Quarter = quarter;
			Classtype = classtype;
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
		/// <summary>
		/// Newtonsoft applies this empty-string default only when the serializer's
		/// DefaultValueHandling setting asks for it.
		/// </summary>
		[DefaultValue("")]
		[JsonProperty("classtype")]
		public string Classtype { get; set; }
	}
}
