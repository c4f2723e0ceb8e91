/*
 * Logout reply holding only a status, using the same status enum as login.
 */
using System.ComponentModel;
using Newtonsoft.Json;

namespace RalvoNor.Addin.Excel.Authentication;

internal class LogoutResponse
{
    [JsonProperty("status", DefaultValueHandling = DefaultValueHandling.Ignore), DefaultValue(null)]
    public AuthenticationResponseStatusEnum Status { get; set; }
}
