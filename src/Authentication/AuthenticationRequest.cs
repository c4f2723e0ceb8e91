/*
 * Login body with user and password; both are required, so Json.NET throws when either is missing.
 */
using Newtonsoft.Json;

namespace RalvoNor.Addin.Excel.Authentication;

internal class AuthenticationRequest
{
    [JsonProperty("user", Required = Required.Always)]
    public string User { get; set; }


    [JsonProperty("password", Required = Required.Always)]
    public string Password { get; set; }
}
