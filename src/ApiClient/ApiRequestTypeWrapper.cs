/*
 * Wraps a typed API result together with a plain error string, a response format, or a structured
 * ApiProcessError built from an error response. The structured form is logged when it is created
 * and read back through GetErrorMessage.
 */
using RalvoNor.Addin.Excel.Facts;
using RalvoNor.Addin.Excel.Properties;
using System;
using Common.Logging;

namespace RalvoNor.Addin.Excel.ApiClient
{

	internal class ApiRequestTypeWrapper<T>

	{
		internal T WrappedData { get; set; }

		internal string ErrorData { get; set; }

		internal ApiProcessError ApiProcessError { get; set; }

		/// <summary>
		/// Reports the declared type argument, not the runtime type of WrappedData.
		/// </summary>
		internal Type Type => typeof(T);

		/// <summary>
		/// Only the format-taking constructor sets this; the other constructors leave the enum
		/// default.
		/// </summary>
		internal FactResponseTypeEnum FormatType { get; private set; }

		private readonly ILog _commonlogger = LogManager.GetLogger<ApiRequestTypeWrapper<T>>();

		internal ApiRequestTypeWrapper(T data, string error = null)
		{
			WrappedData = data;
			ErrorData = error;
		}

		internal ApiRequestTypeWrapper(T data, FactResponseTypeEnum formatType, string error = null)
		{
			WrappedData = data;
			FormatType = formatType;
			ErrorData = error;
		}

		internal ApiRequestTypeWrapper(T data, ApiErrorResponse errorResponse, ApiErrorTypeEnum pluginErrorType, bool alreadyLoggedException = false)
		{
			WrappedData = data;
			ApiProcessError = new ApiProcessError(errorResponse, pluginErrorType);

			// Invalid-token, expired-account and cancelled-task errors are not logged here, and
			// neither are errors the caller already logged.
			if (!alreadyLoggedException && (errorResponse.ErrorCode != ApiErrorCodesEnum.InvalidToken &&
			    errorResponse.ErrorCode != ApiErrorCodesEnum.AccountExpired && pluginErrorType != ApiErrorTypeEnum.TaskCancelled))
			{
				_commonlogger.Error($@"{Resources.ApiProcessErrorMessage}: {pluginErrorType}; {Resources.errorCodeMessage}: {errorResponse.ErrorCode}; {Resources.statusCodeMessage}: {errorResponse.StatusCode}; {Resources.messageMessage}: {errorResponse.Message}; {Resources.exceptionMessage}: {errorResponse.Exception}");
			}
		}

		internal string GetErrorMessage()
		{
			// ErrorData is not consulted, so a wrapper built with only a string error returns the
			// generic resource message.
			if (ApiProcessError == null || ApiProcessError.ErrorResponse == null)
				return Resources.UnknownFailureMessage;
			return ApiProcessError.ErrorResponse.Message;
		}

	}
}
