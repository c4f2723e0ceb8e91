/*
 * Json.NET payload for the ATM quarterly value fact; it carries the same four fields as the shares
 * request.
 */
using System.ComponentModel;
using Newtonsoft.Json;

namespace RalvoNor.Addin.Excel.Facts.UDFDefinitions.ATM
{
	public class FactAtmQtrValue : FactRequest
	{
		[JsonProperty("factId", Required = Required.Always)]
		public readonly long FactId;

		[JsonProperty("requestId", Required = Required.Always)]
		public string RequestId { get; private set; }

		[JsonProperty("ticker")]
		public string Ticker { get; set; }

		/// <summary>
		/// This default matters only when the serializer's DefaultValueHandling omits or fills
		/// default values.
		/// </summary>
		[DefaultValue("")]
		[JsonProperty("quarter")]
		public string Quarter { get; set; }

		public FactAtmQtrValue(string requestId, string ticker, string quarter)
		{
			FactId = FactIdentities.GetFactId(GetType().Name);
			RequestId = requestId;
			Ticker = ticker;
			Quarter = quarter;
		}
	}
}
