/*
 * Logout body carrying the auth token, which Json.NET requires to be present.
 */
using Newtonsoft.Json;

namespace RalvoNor.Addin.Excel.Authentication;

internal class LogoutRequest
{
    [JsonProperty("token", Required = Required.Always)]
    public string AuthToken { get; set; }
}
