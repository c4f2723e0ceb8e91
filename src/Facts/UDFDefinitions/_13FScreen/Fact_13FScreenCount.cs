/*
 * Json.NET payload for a 13F screen count, adding a screen id between ticker and quarter.
 */
using Newtonsoft.Json;

namespace RalvoNor.Addin.Excel.Facts.UDFDefinitions._13FScreen
{
	public class Fact_13FScreenCount : FactRequest
	{
		[JsonProperty("factId", Required = Required.Always)]
		public readonly long FactId;

		/// <summary>
		/// Required.Always makes Json.NET reject a null request id.
		/// </summary>
		[JsonProperty("requestId", Required = Required.Always)]
		public string RequestId { get; private set; }

		[JsonProperty("ticker")]
		public string Ticker { get; set; }

		[JsonProperty("screenId")]
		public string ScreenId { get; set; }

		[JsonProperty("quarter")]
		public string Quarter { get; set; }

		public Fact_13FScreenCount(string requestId, string ticker, string screenId, string quarter)
		{
			// The fact id comes from the runtime type name, so renaming the class changes it.
			FactId = FactIdentities.GetFactId(GetType().Name);
			RequestId = requestId;
			Ticker = ticker;
			ScreenId = screenId;
			Quarter = quarter;
		}
	}
}
