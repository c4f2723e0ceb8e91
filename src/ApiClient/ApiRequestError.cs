/*
 * Wraps a request failure as a message and logs each creation at Info level, whether it is built
 * from an exception or from text.
 */
using System;
using Common.Logging;

namespace RalvoNor.Addin.Excel.ApiClient;

internal class ApiRequestError
{
    internal string Message { get; set; }
    private static readonly ILog Commonlogger = LogManager.GetLogger<ApiRequestError>();

    internal ApiRequestError(Exception exception)
    {
        Commonlogger.Info($"ApiRequestError Created: {exception.ExceptionInfo()}");
        // Only exception.Message is stored; the fuller description goes only to the log.
        Message = exception.Message;
    }

    internal ApiRequestError(string message)
    {
        Commonlogger.Info($"ApiRequestError Created: {message}");
        Message = message;
    }
}
