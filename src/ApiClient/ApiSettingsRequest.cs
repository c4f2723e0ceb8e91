/*
 * Request body holding only the session token, sent under the key token.
 */
using Newtonsoft.Json;

namespace RalvoNor.Addin.Excel.ApiClient
{
	internal class ApiSettingsRequest
	{
		[JsonProperty("token")]
		internal string Token { get; set; }
	}
}
