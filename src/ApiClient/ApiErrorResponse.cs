/*
 * Maps the JSON fields of an API error body onto typed properties and can render them as one
 * readable line.
 */
using Newtonsoft.Json;

// ReSharper disable InconsistentNaming

namespace RalvoNor.Addin.Excel.ApiClient;

internal class ApiErrorResponse
{
    [JsonProperty("errorCode")]
    public ApiErrorCodesEnum ErrorCode { get; set; }

    [JsonProperty("statusCode")]
    public int StatusCode { get; set; }

    [JsonProperty("message")]
    public string Message { get; set; }

    [JsonProperty("exception")]
    public string Exception { get; set; }

    /// <summary>
    /// Joins the four fields as resource-labelled pairs separated by semicolons; a null Message or
    /// Exception shows as empty text.
    /// </summary>
    public string DisplayErrorResponse()
    {
        return $"{Properties.Resources.errorCodeMessage}: {ErrorCode}; {Properties.Resources.statusCodeMessage}: {StatusCode}; {Properties.Resources.messageMessage}: {Message}; {Properties.Resources.exceptionMessage}: {Exception}";
    }

}
