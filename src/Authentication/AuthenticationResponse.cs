/*
 * Login reply holding either a token or error text, a required status and optional batch settings.
 */
using System.ComponentModel;
using RalvoNor.Addin.Excel.ApiClient;
using Newtonsoft.Json;

#pragma warning disable CS8618

namespace RalvoNor.Addin.Excel.Authentication;

internal class AuthenticationResponse
{
    /// <summary>
    /// With Ignore, a null token in the JSON leaves the property unset.
    /// </summary>
    [JsonProperty("token", DefaultValueHandling = DefaultValueHandling.Ignore), DefaultValue(null)]
    public string Token { get; set; }

    [JsonProperty("error", DefaultValueHandling = DefaultValueHandling.Ignore), DefaultValue(null)]
    public string Error { get; set; }

    /// <summary>
    /// Required.Always makes deserialization fail when status is absent, unlike the other fields.
    /// </summary>
    [JsonProperty("status", Required = Required.Always), DefaultValue(null)]
    public AuthenticationResponseStatusEnum Status { get; set; }

    [JsonProperty("settings"), DefaultValue(null)]
    public BatchSettingsResponse? BatchSettings { get; set; }
}
