/*
 * Tests the add-in's web API request handler against the fixture's server and a controllable
 * TestEndpoint: new tokens taken mid-request, signing in again after a session expires, how
 * request errors are classed, routing through a proxy, and test responses injected in place of the
 * server. Every test runs on the one application, signed-in user and config shared through the
 * AddIn collection. So each test that changes the user, root URL, proxy or injection settings puts
 * them back in a finally block, even when an assertion fails. Most checks go through Settings(),
 * which sends a settings request and waits for its wrapped result or error.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using RalvoNor.Addin.Excel.ApiClient;
using RalvoNor.Addin.Excel.Properties;
using Xunit;

namespace RalvoNor.Addin.Excel.Tests
{
    /// <summary>Expired sessions, the settings-driven HTTP handler, and the request error paths.</summary>
    [Collection("AddIn")]
    public class ApiRequestHandlerTests
    {
        private readonly AddInFixture _fixture;

        /// <summary>
        /// xUnit hands in the single AddInFixture of the AddIn collection, so the started add-in,
        /// its server and its session carry over from test to test.
        /// </summary>
        public ApiRequestHandlerTests(AddInFixture fixture)
        {
            _fixture = fixture;
        }

        private static RalvoNorApplication App => AddInFixture.Application;

        /// <summary>
        /// Blocks on Result, so a request that throws surfaces as an AggregateException, which the
        /// proxy test checks for; errors the handler catches come back in ApiProcessError instead.
        /// </summary>
        private static ApiRequestTypeWrapper<ApiSettingsResponse> Settings() =>
            App.CurrentApiRequestHandler.GetSettings(App, new ApiProcess(App, (string)null)).Result;

        [Fact]
        public void ANewTokenFromTheServerIsTakenAndTheRequestSentAgain()
        {
            // By this test's assertions, this account's requests are answered with a new token;
            // the finally block signs the default user back in so later tests keep a session.
            AddInFixture.SignIn("rotating@example.com", "r0tate!");
            try
            {
                var token = App.UserAuthentication.AuthenticationToken;
                // Both facts must still resolve, so the request answered with a new token has to
                // be sent again and succeed rather than fail.
                Assert.Equal("Information Technology", _fixture.Sheet("A1\t=IS_Sector(\"AAPL\")").GetRange("A1").Value);
                Assert.Equal("Microsoft Corporation", _fixture.Sheet("A1\t=IS_CompanyName(\"MSFT\")").GetRange("A1").Value);
                Assert.NotEqual(token, App.UserAuthentication.AuthenticationToken);
                // The taken token is also stored under the registry key, where a restart would
                // restore the session from.
                Assert.Equal(App.UserAuthentication.AuthenticationToken, App.GetRegistryKey(Resources.UserAuthTokenRegistryKey));
            }
            finally
            {
                AddInFixture.SignIn();
            }
        }

        [Fact]
        public void AnExpiredSessionAsksForASignInAndSendsTheRequestAgainAfterIt()
        {
            using (var client = new HttpClient())
            {
                // Logging the token out at the server ends the session without the add-in knowing,
                // so its next fact request meets an expired session.
                client.PostAsync(_fixture.RootUrl + "/excel/logout.php", new StringContent(
                    "{\"token\":\"" + App.UserAuthentication.AuthenticationToken + "\"}", Encoding.UTF8, "application/json")).Wait();
            }
            var sheet = (Microsoft.Office.Interop.Excel.Worksheet)_fixture.Open("expired.txt", "A1\t=IS_Sector(\"MSFT\")").Worksheets[1];
            sheet.Calculate();
            // Instead of failing, the request opens the sign-in window and holds back; meanwhile
            // the cell shows the loading message.
            Assert.True(_fixture.WaitFor(() => App.UserAuthentication.GetLogInDialogOpen));
            Assert.Equal(Resources.FactLoadingMessage, sheet.GetRange("A1").Value);

            // What the sign-in window does when the user signs in again.
            AddInFixture.SignIn();
            // Clearing the flag, as the window does on closing, lets the held request go out again
            // with the new token, after which A1 gets its answer.
            App.UserAuthentication.GetLogInDialogOpen = false;
            Assert.True(_fixture.WaitFor(() => "Technology Services".Equals(sheet.GetRange("A1").Value)));
            sheet.Parent.Close();
        }

        [Fact]
        public void RequestErrorsComeBackAsTheirErrorTypes()
        {
            var config = App.CurrentApplicationConfig;
            var root = config.RootUrl;
            try
            {
                // A free port has no listener, so the connection itself fails and the error is
                // UnableToConnect, not a response error.
                config.UseNewRootUrl("http://127.0.0.1:" + TestEndpoint.FreePort());
                Assert.Equal(ApiErrorTypeEnum.UnableToConnect, Settings().ApiProcessError.PluginErrorType);
            }
            finally
            {
                config.UseNewRootUrl(root);
            }

            // The endpoint answers with whatever Status and Body are set; AsRootUrl points the
            // config at it until the inner using ends.
            using (var endpoint = new TestEndpoint())
            using (endpoint.AsRootUrl())
            {
                // With no body set, the empty answer is a BadResponse carrying the no-response
                // message.
                var empty = Settings().ApiProcessError;
                Assert.Equal(ApiErrorTypeEnum.BadResponse, empty.PluginErrorType);
                Assert.Equal(Resources.NoResponseWebServerMessage, empty.ErrorResponse.Message);

                // A body that is not valid JSON is classed Failed, not BadResponse.
                endpoint.Body = "{not json";
                Assert.Equal(ApiErrorTypeEnum.Failed, Settings().ApiProcessError.PluginErrorType);

                // An empty body again, but with 403 the message is the invalid-token one, so the
                // status is looked at before the empty body.
                endpoint.Status = 403;
                endpoint.Body = "";
                var forbidden = Settings().ApiProcessError;
                Assert.Equal(ApiErrorTypeEnum.BadResponse, forbidden.PluginErrorType);
                Assert.Equal(Resources.InvalidAuthTokenStatusWebServerMessage, forbidden.ErrorResponse.Message);

                // A 401 whose body parses as an error passes the server's own message on as
                // UseLocalisedWebApiMessage.
                endpoint.Status = 401;
                endpoint.Body = "{\"errorCode\":\"InvalidToken\",\"message\":\"Session ended\"}";
                var expired = Settings().ApiProcessError;
                Assert.Equal(ApiErrorTypeEnum.UseLocalisedWebApiMessage, expired.PluginErrorType);
                Assert.Equal("Session ended", expired.ErrorResponse.Message);
                // Even with the InvalidToken code, this settings request does not open the sign-in
                // window.
                Assert.False(App.UserAuthentication.GetLogInDialogOpen);
            }
        }

        [Fact]
        public void RequestsGoThroughTheConfiguredBasicProxy()
        {
            var config = App.CurrentApplicationConfig;
            var root = config.RootUrl;
            // Port 0 lets the system pick a free port; the one chosen is read back for ProxyPort.
            var proxy = new TcpListener(IPAddress.Loopback, 0);
            proxy.Start();
            // The server's batch limit, applied as the start applies it (with a workbook open).
            Settings().WrappedData.HandleResponse();
            _fixture.Sheet();
            try
            {
                // A server that only the proxy can reach (loopback addresses are never proxied).
                config.UseNewRootUrl("http://facts.example");
                config.UseProxy = true;
                config.ProxyType = "Basic";
                config.ProxyDomain = "127.0.0.1";
                config.ProxyPort = ((IPEndPoint)proxy.LocalEndpoint).Port.ToString();
                // Accepting starts before the request is sent so the proxy's connection is not
                // missed.
                var accepted = proxy.AcceptTcpClientAsync();
                var request = App.CurrentApiRequestHandler.GetSettings(App, new ApiProcess(App, (string)null));
                Assert.True(accepted.Wait(TimeSpan.FromSeconds(20)));
                using (var connection = accepted.Result)
                {
                    // A request sent to a proxy names the absolute URL in its first line, which
                    // shows it went to the proxy and not to facts.example; the listener never
                    // answers.
                    Assert.Equal("POST http://facts.example/excel/settings.php HTTP/1.1", new StreamReader(connection.GetStream()).ReadLine());
                }
                // Disposing the connection closed it unanswered, letting the request end before
                // the proxy type is changed.
                request.Wait();

                // An unsupported proxy type makes the request throw an ArgumentException, which
                // Result wraps.
                config.ProxyType = "ntlm";
                Assert.IsType<ArgumentException>(Assert.Throws<AggregateException>(() => Settings()).InnerException);
                // Runs as many fact sheets as there are concurrent batch slots, each batch failing
                // on the proxy type; if failed batches kept their slots, the final fact after the
                // finally block would have none.
                for (var i = 0; i < ApiFactRequestSettings.MaxBatchConcurrency; i++)
                {
                    _fixture.Sheet("A1\t=IS_Sector(\"X" + i + "\")");
                }
            }
            finally
            {
                config.UseProxy = false;
                config.UseNewRootUrl(root);
                proxy.Stop();
            }
            // The fact batches that failed on the proxy type gave their slots back.
            Assert.Equal("Apple Inc.", _fixture.Sheet("A1\t=IS_CompanyName(\"AAPL\")").GetRange("A1").Value);
        }

        [Fact]
        public void AnInjectedTestResponseAnswersInsteadOfTheServer()
        {
            var config = App.CurrentApplicationConfig;
            // With injection on, the handler answers from the test response named by
            // TypeOfTestResponse instead of sending the request.
            config.InjectTestResponse = true;
            config.TypeOfTestResponse = nameof(InjectUpdateCheckResponse);
            try
            {
                var check = App.CurrentApiRequestHandler.CheckForUpdates(App, new ApiProcess(App, (string)null)).Result;
                Assert.True(check.WrappedData.UpdateAvailable);
                Assert.Equal("fad95f43-4c39-42a7-8c7a-3c9ddb3c6912", check.WrappedData.LatestVersion.Id);

                // A name that matches no test response turns injection off: the server answers.
                config.TypeOfTestResponse = "NoSuchResponse";
                check = App.CurrentApiRequestHandler.CheckForUpdates(App, new ApiProcess(App, (string)null)).Result;
                Assert.Equal("5B1F2C3D-8E4A-4F6B-9C7D-0A1B2C3D4E5F", check.WrappedData.LatestVersion.Id);
                // The handler turned injection off itself on meeting the unknown name; the finally
                // block still clears it in case an assertion failed first.
                Assert.False(config.InjectTestResponse);
            }
            finally
            {
                config.InjectTestResponse = false;
            }
        }
    }
}
