/*
 * Carries one error message as a settable internal text property.
 */
using Newtonsoft.Json;

namespace RalvoNor.Addin.Excel.ApiClient;

internal class ApiError
{
    internal string Message { get; set; }
}
