/*
 * Serializes the add-in version identifier and numeric version under the keys ver and netVer.
 */
using Newtonsoft.Json;

namespace RalvoNor.Addin.Excel.ApiClient;

internal class ApiRequestAddinVersion
{

    [JsonProperty("ver")]
    internal string CurrentVersionGuid { get; set; }

    [JsonProperty("netVer")]
    internal int CurrentNetVersion { get; set; }
}
