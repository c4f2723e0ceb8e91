/*
 * Sends JSON posts, form posts, GETs and DELETEs to the add-in's Web API and wraps each result in
 * an ApiRequestTypeWrapper that holds either a deserialized value or an error. LogIn, LogOut,
 * CheckForUpdates, ProcessBatched and GetSettings serialize a request and call SendRequest. Unless
 * told to skip checks, SendRequest waits for a signed-in user and checks its inputs before
 * SendRequestHelper builds an HttpClient and makes the call. A 403 carrying a new token, or an
 * invalid or expired token error, starts a re-login. Concurrent requests share that re-login
 * through the UserAuthentication login-dialog flag and the application-level cancellation token,
 * then resend through HandleReRunningTasks. Error results go through a PostRequestCleanup
 * overload, which cancels the request's ApiProcess and removes it.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Common.Logging;
using ExcelDna.Integration;
using RalvoNor.Addin.Excel.Authentication;
using RalvoNor.Addin.Excel.Domain;
using RalvoNor.Addin.Excel.Facts;
using RalvoNor.Addin.Excel.Properties;
using RalvoNor.Addin.Excel.UI.GenericWindow;
using Newtonsoft.Json;
using MessageBox = System.Windows.Forms.MessageBox;
using MessageBoxButtons = System.Windows.Forms.MessageBoxButtons;

namespace RalvoNor.Addin.Excel.ApiClient
{
    #region Source based on sample https://support.microsoft.com/en-gb/kb/308050 and http://msdn.microsoft.com/en-gb/library/6c3yckfw(v=vs.110).aspx
    
    /// <summary>   Handles requests to the Web API. </summary>
    public class ApiRequestHandler
    {
        private static readonly ILog Commonlogger = LogManager.GetLogger<ApiRequestHandler>();
        private readonly HttpTestMethods _httpTestMethods;
        /// <summary>
        /// Thread id recorded when the handler is built; IsMainThread compares against it, so the
        /// handler must be constructed on Excel's main thread for the main-thread check before a
        /// login window to hold.
        /// </summary>
        private readonly int _mainThreadId;

        /// <summary>   Initializes a new instance of the
        ///             RalvoNor.Addin.Excel.ApiClient.ApiRequestHandler class. </summary>
        public ApiRequestHandler(HttpTestMethods httpTestMethods)
        {
            _httpTestMethods = httpTestMethods;
            _mainThreadId = Thread.CurrentThread.ManagedThreadId;
        }

        /// <summary>
        /// True only on the thread that ran the constructor; ExpiredTokenLogIn is called directly
        /// there and queued as an Excel macro from any other thread.
        /// </summary>
        private bool IsMainThread() => Thread.CurrentThread.ManagedThreadId == _mainThreadId;

        /// <summary>
        /// Picks which HttpClient call SendRequestHelper makes and which request argument it reads:
        /// jsonRequest for PostJson and Get, formRequest for PostForm, neither for Delete.
        /// </summary>
        private enum RequestType
        {
            PostJson = 0, PostForm = 1, Get = 2, Delete = 3
        }
        
        /// <summary>
        ///     Sends the request provided to the URL provided with the serializer and
        ///     deserializer provided.
        /// </summary>
        private async Task<ApiRequestTypeWrapper<T>> SendRequest<T>(
            RequestType requestType,
            IEnumerable<KeyValuePair<string, string>> formRequest,
            string jsonRequest, string url, Func<string, T> deSerializer,
            RalvoNorApplication application, ApiProcess apiProcess,
            bool runWithoutChecks = false)
        {
            // LogIn, LogOut and GetSettings pass true and skip this wait, since the loop below
            // needs UserIsAuthenticated and a login call made before sign-in would otherwise wait
            // on itself forever.
            if (!runWithoutChecks)
            {
                // Polls every 250 ms while another request has the login dialog open or no user is
                // signed in. The loop ends only when a user is authenticated with no dialog open,
                // or when the application-level login token is cancelled. It awaits rather than
                // sleeps, so a request started on Excel's main thread leaves that thread free to run
                // a login window queued as a macro.
                while (application.UserAuthentication.GetLogInDialogOpen || !application.UserAuthentication.UserIsAuthenticated)
                {
                    if (application.UserAuthentication.ApplicationLevelLogInUserCancellationTokenSource.IsCancellationRequested)
                    {
                        // if they want to cancel then return authentication failed.
                        return PostRequestCleanup<T>(application, apiProcess, 
                            new ApiErrorResponse
                            {
                                ErrorCode = ApiErrorCodesEnum.InvalidToken,
                                Message = Resources.ReAuthenticationCancelledMessage,
                            }, ApiErrorTypeEnum.UserNotAuthenticated);
                    }

                    await Task.Delay(TimeSpan.FromMilliseconds(250)).ConfigureAwait(false);
                }

                // Needed because the loop body never runs when a user is already signed in with no
                // dialog open, so a token cancelled earlier would not be seen. The token stays
                // cancelled, so every checked request stops here until it is replaced.
                if (application.UserAuthentication.ApplicationLevelLogInUserCancellationTokenSource.IsCancellationRequested)
                {
                    // if they want to cancel then return authentication failed.
                    return PostRequestCleanup<T>(application, apiProcess, 
                        new ApiErrorResponse
                        {
                            ErrorCode = ApiErrorCodesEnum.InvalidToken,
                            Message = Resources.ReAuthenticationCancelledMessage,
                        }, ApiErrorTypeEnum.UserNotAuthenticated);
                }
            }

            // Rejected before any HTTP traffic. Like every PostRequestCleanup return, it cancels
            // and removes the ApiProcess.
            if (deSerializer == null)
            {
                return PostRequestCleanup<T>(application, apiProcess, 
                    new ApiErrorResponse
                    {
                        ErrorCode = ApiErrorCodesEnum.InvalidToken,
                        Message = Resources.NullDeserializerMessage,
                    }, ApiErrorTypeEnum.Failed);
            }
            
            // Null, empty and whitespace-only URLs, such as "  ", all end here.
            if (string.IsNullOrWhiteSpace(url))
            {
                return PostRequestCleanup<T>(application, apiProcess, 
                    new ApiErrorResponse
                    {
                        ErrorCode = ApiErrorCodesEnum.InvalidToken,
                        Message = Resources.EmptyUrlMessage,
                    }, ApiErrorTypeEnum.Failed);
            }

            // Forwards runWithoutChecks unchanged, so an InvalidToken reply to a LogIn, LogOut or
            // GetSettings call returns its error and starts no second login.
            return await SendRequestHelper(requestType, formRequest,
                    jsonRequest, url, deSerializer, application, apiProcess, runWithoutChecks)
                .ConfigureAwait(false);
        }

        /// <summary>
        /// Makes one HTTP call and sorts the reply three ways: a success is deserialized, a 403 is
        /// tried as an authentication reply, and anything else is parsed as an ApiErrorResponse.
        /// Invalid or expired token errors lead to a re-login and a resend, which calls this method
        /// again through HandleReRunningTasks.
        /// </summary>
        private async Task<ApiRequestTypeWrapper<T>> SendRequestHelper<T>(
            RequestType requestType, IEnumerable<KeyValuePair<string, string>> formRequest,
            string jsonRequest, string url, Func<string, T> deSerializer,
            RalvoNorApplication application, ApiProcess apiProcess,
            bool runWithoutChecks = false)
        {
            var authentication = application.UserAuthentication;
            // Unlike the checks in SendRequest, these two conditions throw instead of returning a
            // wrapper, so the ApiProcess is neither cancelled nor removed and the exception
            // reaches the caller.
            if (authentication == null || !authentication.IsReadyToCallApi)
            {
                throw new InvalidOperationException(Resources.ApiRequestHandlerNotAuthMessaged);
            }

            // A new HttpClient is made for each call and disposed when the using block ends. The
            // message handler comes from HttpTestMethods, so that object decides the transport.
            using (var client = new HttpClient(_httpTestMethods.GetMessageHandler()))
            {
                // Relative request URLs, such as the ApiRequestSettings paths passed by the
                // callers below, resolve against this base address.
                client.BaseAddress = new Uri(application.CurrentApplicationConfig.FullTrunkUrl);
                
                client.DefaultRequestHeaders.Accept.Clear();
                client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                // When this timeout elapses, HttpClient raises a TaskCanceledException, which is
                // handled by the catch block below.
                client.Timeout = ApiRequestSettings.HttpClientTimeout;

                if (authentication.CurrentRequestHeaders == null)
                {
                    throw new InvalidOperationException(Resources.ApiRequestHandlerNoHeadersMessage);
                }
                
                // The authentication headers are copied onto the client defaults, so they are sent
                // with whichever request the switch makes.
                foreach (var keyValuePair in authentication.CurrentRequestHeaders)
                {
                    client.DefaultRequestHeaders.Add(keyValuePair.Key, keyValuePair.Value);
                }

                HttpResponseMessage response;
                try
                {
                    switch (requestType)
                    {
                        case RequestType.PostJson:
                            var httpContentPost = new StringContent(jsonRequest, Encoding.UTF8,"application/json");
                            response = await client.PostAsync(url, httpContentPost, apiProcess.BatchCancellationTokenSource.Token).ConfigureAwait(false);
                            break;
                        
                        case RequestType.Get:
                            // jsonRequest here is treated as a ready-made query string. For
                            // example, url "facts" with jsonRequest "a=1" requests "facts?a=1",
                            // while a null jsonRequest interpolates as empty and requests "facts".
                            response = await client
                                .GetAsync($"{url}{(jsonRequest == null ? null : $"?{jsonRequest}")}",
                                    apiProcess.BatchCancellationTokenSource.Token).ConfigureAwait(false);
                            break;
                        
                        case RequestType.Delete:
                            response = await client.DeleteAsync(url, apiProcess.BatchCancellationTokenSource.Token).ConfigureAwait(false);
                            break;
                        
                        case RequestType.PostForm:
                            var httpContentForm = new FormUrlEncodedContent(formRequest);
                            response = await client.PostAsync(url, httpContentForm, apiProcess.BatchCancellationTokenSource.Token).ConfigureAwait(false);
                            break;
                        
                        // Reached only for a RequestType value outside the four named members. It
                        // is logged and returned as a generic failure.
                        default:
                            return PostRequestCleanup<T>(application, apiProcess,
                                new InvalidOperationException($"{Resources.InvalidRequestTypeMessage}{requestType.ToString()}"));
                    }
                }
                catch (HttpRequestException ex)
                {
                    // Connection-level failures get their own error type, UnableToConnect, so the
                    // caller can tell them apart from server replies.
                    return PostRequestCleanup<T>(application, apiProcess,
                        new ApiErrorResponse
                        {
                            ErrorCode = ApiErrorCodesEnum.Exception,
                            Message = Resources.UnableToConnectToServerMessage,
                            Exception = ex.ExceptionInfo(),
                        }, ApiErrorTypeEnum.UnableToConnect);
                }
                catch (TaskCanceledException ex)
                {
                    // A cancelled task that carries no inner exception counts as a cancellation
                    // and returns TaskCancelled. Otherwise the detail is logged and the call is
                    // returned as a generic failure.
                    if (ex.Task.Exception == null)
                    {
                        return PostRequestCleanup<T>(application, apiProcess,
                            new ApiErrorResponse
                            {
                                ErrorCode = ApiErrorCodesEnum.Exception,
                                Message = Resources.TaskCancellationMessage,
                                Exception = ex.ExceptionInfo(),
                            }, ApiErrorTypeEnum.TaskCancelled);
                    }

                    var strEx = requestType.ToString() + Resources.failureMessage + ex.ExceptionInfo();
                    return PostRequestCleanup<T>(application, apiProcess, new TaskCanceledException(strEx));

                }
                catch (Exception ex)
                {
                    // Any other exception is logged with the request type prefixed and ends as a
                    // generic Failed result.
                    var strEx = requestType.ToString() + Resources.failureMessage + ex.ExceptionInfo();
                    return PostRequestCleanup<T>(application, apiProcess, new InvalidOperationException(strEx));
                }

                // The body is read for every status, because the 403 and error branches below
                // parse it as well.
                var content = await response.Content.ReadAsStringAsync().ConfigureAwait(false);

                if (response.IsSuccessStatusCode)
                {
                    // Returns a default value with no error and no cleanup.
                    if (deSerializer == null)
                    {
                        return new ApiRequestTypeWrapper<T>(default, null);
                    }
                    
                    try
                    {
                        // A success status with an empty body is a BadResponse, not a default
                        // value.
                        if (string.IsNullOrEmpty(content))
                        {
                            return PostRequestCleanup<T>(application, apiProcess,
                                new ApiErrorResponse
                                {
                                    ErrorCode = ApiErrorCodesEnum.Exception,
                                    Message = Resources.NoResponseWebServerMessage,
                                }, ApiErrorTypeEnum.BadResponse);
                        } 
                        
                        // A successful result skips PostRequestCleanup, so the ApiProcess is left
                        // running for the caller.
                        return new ApiRequestTypeWrapper<T>(deSerializer(content), null);
                    }
                    catch (JsonException ex)
                    {
                        // Both catch blocks pass the raw body, which is written to the log only
                        // when LogExtraDetails is on in the current config.
                        return PostRequestCleanup<T>(application, apiProcess, ex, content);
                    }
                    catch (Exception ex)
                    {
                        return PostRequestCleanup<T>(application, apiProcess, ex, content);
                    }
                }

                // A 403 can carry an authentication reply instead of an error object. If the body
                // does not parse as one, the JsonException is swallowed and the body is parsed
                // again below as an ApiErrorResponse. An empty or "null" body gives no reply, which
                // counts as an unknown status.
                if (response.StatusCode == HttpStatusCode.Forbidden)
                {
                    // Need to re authenticate
                    try
                    {
                        // A body that is not JSON throws JsonException, which the empty catch
                        // below swallows. The same content is then parsed again as an
                        // ApiErrorResponse.
                        var responseObject = JsonConvert.DeserializeObject<AuthenticationResponse>(content);
                        if (responseObject?.Status == AuthenticationResponseStatusEnum.NewToken)
                        {
                            // Only the caller for which SetTrueIfFalseLogInDialogOpen returns true
                            // applies the new token. Concurrent requests skip this block and wait
                            // in HandleReRunningTasks until the flag is cleared.
                            if (application.UserAuthentication.SetTrueIfFalseLogInDialogOpen())
                            {
                                application.UserAuthentication.AuthenticateUser(application.UserAuthentication.UserEmail,
                                    responseObject.Token);
                                application.UserAuthentication.GetLogInDialogOpen = false;
                                
                                // cancel if still bad
                                if (!application.UserAuthentication.UserIsAuthenticated)
                                {
                                    // Cancelling the shared token makes every request waiting in
                                    // the polling loops return its stored error instead of
                                    // resending.
                                    application.UserAuthentication.ApplicationLevelLogInUserCancellationTokenSource.Cancel();
                                }
                            }

                            // Fact batch parameters are updated from the reply whether or not this
                            // caller applied the token.
                            if (responseObject.BatchSettings != null)
                            {
                                responseObject.BatchSettings.UpdateFactBatchParameters();
                            }
                            
                            // The request is resent once the user is authenticated again. The
                            // error passed here is returned only if the application-level login is
                            // cancelled while waiting.
                            return await HandleReRunningTasks(requestType, formRequest,
                                    jsonRequest, url, deSerializer, application, apiProcess, 
                                    new ApiErrorResponse
                                    {
                                        ErrorCode = ApiErrorCodesEnum.Exception,
                                        Message = Resources.CancelledAuthenticationFailureMessage,
                                    }, ApiErrorTypeEnum.BadResponse)
                                .ConfigureAwait(false);
                        }
                        else if (responseObject?.Status == AuthenticationResponseStatusEnum.Failed)
                        {
                            // The 403 body is handed to the caller's deserializer and returned as
                            // a value with no error, so the caller's type must read an
                            // authentication failure.
                            return new ApiRequestTypeWrapper<T>(deSerializer(content), null);
                        }
                        else
                        {
                            // A parsed reply with any other status, or a body such as "null" that
                            // parses to nothing, ends here.
                            return PostRequestCleanup<T>(application, apiProcess,
                                new ApiErrorResponse
                                {
                                    ErrorCode = ApiErrorCodesEnum.Exception,
                                    Message = Resources.InvalidAuthTokenStatusWebServerMessage,
                                }, ApiErrorTypeEnum.BadResponse);
                        }
                    }
                    catch (JsonException)
                    {
                        // try and see if it's the other part success part answer
                    }
                }
                
                // check for expired auth token
                ApiErrorResponse badResult;
                try
                {
                    // A body such as an HTML error page throws JsonException and is logged as a
                    // generic failure.
                    badResult = JsonConvert.DeserializeObject<ApiErrorResponse>(content);
                }
                catch (JsonException ex)
                {
                    return PostRequestCleanup<T>(application, apiProcess, ex, content);
                }

                // Null for an empty or "null" body, which falls through to the no-response error
                // at the end.
                if (badResult != null)
                {
                    if (badResult.ErrorCode == ApiErrorCodesEnum.InvalidToken ||
                        badResult.ErrorCode == ApiErrorCodesEnum.AccountExpired)
                    {
                        // The checkless calls, LogIn, LogOut and GetSettings, return the server's
                        // token error directly and never open a login window.
                        if (runWithoutChecks)
                        {
                            return PostRequestCleanup<T>(application, apiProcess, badResult,
                                ApiErrorTypeEnum.UseLocalisedWebApiMessage);
                        }
                        
                        // Only the request for which SetTrueIfFalseLogInDialogOpen returns true
                        // shows the login window. The rest go straight to HandleReRunningTasks and
                        // wait there.
                        if (application.UserAuthentication.SetTrueIfFalseLogInDialogOpen())
                        {
                            if (IsMainThread())
                            {
                                ExpiredTokenLogIn(application, apiProcess,
                                    badResult.Message);
                            }
                            else
                            {
                                // From a worker thread, the login window is queued to run on
                                // Excel's main thread through Excel-DNA instead of being opened
                                // here.
                                ExcelAsyncUtil.QueueAsMacro(() =>
                                {
                                    ExpiredTokenLogIn(application, apiProcess,
                                        badResult.Message);
                                });
                            }
                        }
                        
                        // Runs for every request with an invalid or expired token, whether or not
                        // it opened the window, so all of them wait for the re-login and resend.
                        return await HandleReRunningTasks(requestType, formRequest,
                                jsonRequest, url, deSerializer, application, apiProcess,
                                badResult, ApiErrorTypeEnum.UseLocalisedWebApiMessage)
                            .ConfigureAwait(false);
                    }
                    // Other server error codes are passed back as they are, with their own message
                    // used as the localised text.
                    return PostRequestCleanup<T>(application, apiProcess, badResult,
                        ApiErrorTypeEnum.UseLocalisedWebApiMessage);
                }

                // Reached when the error body parsed to null.
                return PostRequestCleanup<T>(application, apiProcess,
                    new ApiErrorResponse
                    {
                        ErrorCode = ApiErrorCodesEnum.Exception,
                        Message = Resources.NoResponseWebServerMessage,
                    }, ApiErrorTypeEnum.BadResponse);
            }
        }

        /// <summary>
        /// Polls every 250 ms until a user is authenticated with no login dialog open, then resends
        /// through SendRequestHelper. If the application-level login token is cancelled first, it
        /// returns the given badResult and responseType and clears TriggerLoginFromFactCall.
        /// </summary>
        private async Task<ApiRequestTypeWrapper<T>> HandleReRunningTasks<T>(
            RequestType requestType, IEnumerable<KeyValuePair<string, string>> formRequest,
            string jsonRequest, string url, Func<string, T> deSerializer,
            RalvoNorApplication application, ApiProcess apiProcess,
           ApiErrorResponse badResult, ApiErrorTypeEnum responseType)
        {
            while (application.UserAuthentication.GetLogInDialogOpen || !application.UserAuthentication.UserIsAuthenticated)
            {
                if (application.UserAuthentication.ApplicationLevelLogInUserCancellationTokenSource.IsCancellationRequested)
                {
                    // if they want to cancel then return authentication failed.
                    application.UserAuthentication.TriggerLoginFromFactCall = false;
                    return PostRequestCleanup<T>(application, apiProcess, 
                            badResult, responseType);
                }

                await Task.Delay(TimeSpan.FromMilliseconds(250)).ConfigureAwait(false);
            }

            // Catches a cancellation that happened while the loop was exiting, or before it
            // started when the user was already signed in.
            if (application.UserAuthentication.ApplicationLevelLogInUserCancellationTokenSource.IsCancellationRequested)
            {
                // if they want to cancel then return authentication failed.
                application.UserAuthentication.TriggerLoginFromFactCall = false;
                return PostRequestCleanup<T>(application, apiProcess,
                        badResult, responseType);
            }
            
            // The resend always runs with checks on. A second token error on it starts another
            // re-login round.
            return await SendRequestHelper(requestType, formRequest, jsonRequest,
                    url, deSerializer, application, apiProcess, false)
                .ConfigureAwait(false);
        }

        /// <summary>
        /// Logs the user out, shows the authentication window, then clears the login-dialog flag so
        /// waiting requests can continue. If the user's locale differs before and after, it also
        /// cancels the application-level login token, once, and tells the user.
        /// </summary>
        private void ExpiredTokenLogIn(RalvoNorApplication application, ApiProcess apiProcess, 
            string errorMessage, bool runDefaultChangeCheck = true)
        {
            // The locale is read before logout so it can be compared with the one set by the new
            // login.
            var startingLocale = application.UserAuthentication.UserLocale;
            application.LogOut(false, false);
            var popupWindow = new GenericWindow();
            // The window gets a fresh ApiProcess for the same workbook, so the login call does not
            // use the process of the request that failed.
            popupWindow.StartGenericWindowForAuthentication(AddIn.GetRalvoNorApplication(), new ApiProcess(application, apiProcess.WorkbookName, null),
                null);
            
            // Clearing the flag releases the polling loops in SendRequest and
            // HandleReRunningTasks, which then resend only if UserIsAuthenticated is true.
            application.UserAuthentication.GetLogInDialogOpen = false;

            var finishingLocale = application.UserAuthentication.UserLocale;
            // if they were logged in out and back in again but in a different language
            if (runDefaultChangeCheck && startingLocale != finishingLocale)
            {
                // cancel the system - results will now show authentication failed
                if (!application.UserAuthentication.ApplicationLevelLogInUserCancellationTokenSource.IsCancellationRequested)
                {
                    // The IsCancellationRequested check above stops the message box from showing
                    // twice when the token is already cancelled.
                    application.UserAuthentication.ApplicationLevelLogInUserCancellationTokenSource.Cancel();
                    // The message box is parented to the current Excel window handle through
                    // WindowWrapper.
                    var handle = AddIn.GetRalvoNorApplication().CurrentExcelWindowHwnd;
                    MessageBox.Show(new WindowWrapper(handle), Resources.TimeoutLoginCancellationMessage, 
                        Resources.TimeoutLoginCancellationCaption, MessageBoxButtons.OK);
                }
            }
        }
        
        /// <summary>
        /// Used for errors the server or the handler can describe. The ApiErrorResponse and error
        /// type are returned as given, with a default value and false as the last argument.
        /// </summary>
        private static ApiRequestTypeWrapper<T> PostRequestCleanup<T>(RalvoNorApplication application, ApiProcess apiProcess, ApiErrorResponse errorResponse,
            ApiErrorTypeEnum pluginErrorType)
        {
            apiProcess.Cancel();
            apiProcess.RemoveProcess(application);
            return new ApiRequestTypeWrapper<T>(default, errorResponse, pluginErrorType,
                false);
        }

        /// <summary>
        /// Used for unexpected exceptions. It logs them and returns an empty ApiErrorResponse with
        /// type Failed and true as the last argument, so the caller does not get the exception's
        /// detail.
        /// </summary>
        private static ApiRequestTypeWrapper<T> PostRequestCleanup<T>(RalvoNorApplication application, ApiProcess apiProcess, 
            Exception exception, string webServerResponse = null)
        {
            if (exception != null)
            {
                Commonlogger.Fatal(Resources.WebApiErrorMessage1 + exception.ExceptionInfo());
            }
            // The server body can be long, so it is logged only when LogExtraDetails is on.
            if (webServerResponse != null && application.CurrentApplicationConfig.LogExtraDetails)
            {
                Commonlogger.Fatal(Resources.WebApiErrorMessage2 + webServerResponse);
            }
            
            apiProcess.Cancel();
            apiProcess.RemoveProcess(application);
            return new ApiRequestTypeWrapper<T>(default, new ApiErrorResponse(), ApiErrorTypeEnum.Failed,
                true);
        }
        #endregion

        /// <summary>
        /// Runs with checks skipped, because no user is signed in yet. SendRequestHelper still
        /// throws unless IsReadyToCallApi is true and request headers are set.
        /// </summary>
        internal async Task<ApiRequestTypeWrapper<AuthenticationResponse>> LogIn(string email, string password, RalvoNorApplication application, ApiProcess apiProcess)
        {
            var request = new AuthenticationRequest() { User = email, Password = password };
            var json = JsonConvert.SerializeObject(request);
            var url = ApiRequestSettings.AuthenticationRequestUrl;
            return await SendRequest(RequestType.PostJson, null, json, url, JsonConvert.DeserializeObject<AuthenticationResponse>, application, apiProcess, true);
        }

        /// <summary>
        /// Skips the authentication wait, so logging out does not block behind a pending login
        /// dialog.
        /// </summary>
        internal async Task<ApiRequestTypeWrapper<LogoutResponse>> LogOut(string token, RalvoNorApplication application, ApiProcess apiProcess)
        {
            var request = new LogoutRequest() { AuthToken = token };
            var json = JsonConvert.SerializeObject(request);
            var url = ApiRequestSettings.LogoutRequestUrl;
            return await SendRequest(RequestType.PostJson, null, json, url, JsonConvert.DeserializeObject<LogoutResponse>, application, apiProcess, true);
        }

        /// <summary>
        /// Waits for an authenticated user before sending the add-in version GUID and .NET version.
        /// </summary>
        internal async Task<ApiRequestTypeWrapper<ApiResponseAddinVersion>> CheckForUpdates(RalvoNorApplication application, ApiProcess apiProcess)
        {
            var request = new ApiRequestAddinVersion()
            {
                CurrentVersionGuid = RalvoNorApplication.AddinVersionGuid, CurrentNetVersion = AddIn.GetRalvoNorApplication().GetCurrentNetVersion()
            };
            var json = JsonConvert.SerializeObject(request);
            var url = ApiRequestSettings.VersionCheckUrl;
            return await SendRequest(RequestType.PostJson, null, json, url, JsonConvert.DeserializeObject<ApiResponseAddinVersion>, application, apiProcess);
        }

        /// <summary>
        /// Wraps the raw body text as it is, with no JSON parsing, so any string, including an
        /// empty one, gives a response.
        /// </summary>
        private static TextHtmlResponse TextHtmlDeserializer(string result)
        {
            return new TextHtmlResponse { Content = result };
        }

        /// <summary>
        /// Sends a batch of fact requests after the authentication wait and deserializes the reply
        /// as FactBatchResponse of the caller's type.
        /// </summary>
        internal async Task<ApiRequestTypeWrapper<FactBatchResponse<T>>> ProcessBatched<T>(FactBatchRequest batch,
            RalvoNorApplication application, ApiProcess apiProcess)
        {
            // DefaultValueHandling.Ignore leaves out properties that hold their default, such as
            // 0, false or null, so the server receives only the fields that are set. Dates use the
            // ProcessBatchDateFormat string.
            var json = JsonConvert.SerializeObject(batch, new JsonSerializerSettings
            {
                DateFormatString = ApiRequestSettings.ProcessBatchDateFormat,
                DefaultValueHandling = DefaultValueHandling.Ignore
            });
            var url = ApiRequestSettings.FactRequestUrl;
            return await SendRequest(RequestType.PostJson, null, json, url,
                    response => JsonConvert.DeserializeObject<FactBatchResponse<T>>(response), application,
                    apiProcess);
        }

        /// <summary>
        /// Sends the current authentication token with checks skipped, so it does not wait on the
        /// login-dialog flag.
        /// </summary>
        internal async Task<ApiRequestTypeWrapper<ApiSettingsResponse>> GetSettings(RalvoNorApplication application, ApiProcess apiProcess)
        {
            var json = JsonConvert.SerializeObject(new ApiSettingsRequest { Token = application.UserAuthentication.AuthenticationToken });
            var url = ApiRequestSettings.SettingsUrl;
            return await SendRequest(RequestType.PostJson, null, json, url, JsonConvert.DeserializeObject<ApiSettingsResponse>, application, apiProcess, true).ConfigureAwait(false);
        }
    }
}
