/*
 * Pairs an API error response with the add-in's own error category, and optionally logs both when
 * built.
 */
using Common.Logging;

namespace RalvoNor.Addin.Excel.ApiClient;

public class ApiProcessError
{

    internal ApiErrorResponse ErrorResponse { get; set; }

    internal ApiErrorTypeEnum PluginErrorType { get; set; }

    /// <summary>
    /// Each instance creates its own logger rather than sharing a static one.
    /// </summary>
    private readonly ILog _commonlogger = LogManager.GetLogger<ApiProcessError>();

    internal ApiProcessError(ApiErrorResponse errorResponse, ApiErrorTypeEnum pluginErrorType, bool logError = false)
    {
        ErrorResponse = errorResponse;
        PluginErrorType = pluginErrorType;

        // errorResponse is dereferenced only when logging, so a null response is tolerated only
        // when logError is false.
        if (logError)
        {
            _commonlogger.Error($"{Properties.Resources.ApiProcessErrorMessage}: {pluginErrorType}; {Properties.Resources.errorCodeMessage}: {errorResponse.ErrorCode}; {Properties.Resources.statusCodeMessage}: {errorResponse.StatusCode}; {Properties.Resources.messageMessage}: {errorResponse.Message}; {Properties.Resources.exceptionMessage}: {errorResponse.Exception}");
        }
    }
}
