/*
 * Lets the configuration swap HTTP responses for canned ones. HttpTestMethods builds a message
 * handler from a test case or group named in the configuration. The handler answers requests whose
 * URL ends with a test's target until that test's run count is used up, and otherwise sends them
 * to the real network. Call counts live on the HttpTestMethods instance, keyed by target URL, so
 * they carry across every handler it creates. The handler also applies basic proxy settings from
 * the configuration.
 */
using Common.Logging;
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;

namespace RalvoNor.Addin.Excel.ApiClient
{
	/// <summary>
	/// Canned response for the version check request; the target URL is the version check path,
	/// and it is served up to 100 times.
	/// </summary>
	public class InjectUpdateCheckResponse : TestCase
	{
		public InjectUpdateCheckResponse()
		{
			FakeTargetUrl = ApiRequestSettings.VersionCheckUrl;
			FakeResponseStatusCode = HttpStatusCode.OK;
			FakeResponseContent = "{\"latest_version\":{\"id\":\"fad95f43-4c39-42a7-8c7a-3c9ddb3c6912\",\"version_number\":\"0.0.1\",\"install_32_uri\":\"https://server/update/v0.0.1/Addin_fad95f43-4c39-42a7-8c7a-3c9ddb3c6912_packed.xll\",\"install_64_uri\":\"https://server/update/v0.0.1/Addin64_fad95f43-4c39-42a7-8c7a-3c9ddb3c6912_packed.xll\",\"release_date\":\"2015-12-31T01:01:01.111+00:00\",\"pre_release\":false,\"changelog_uri\":\"https://server/changelog/fad95f43-4c39-42a7-8c7a-3c9ddb3c6912\"},\"requesting_version\":{\"id\":\"fea58f8c-76bb-497d-9a29-b58a61f5e1d4\",\"version_number\":\"0.0.2\",\"install_32_uri\":\"https://server/update/v0.0.2/Addin_fea58f8c-76bb-497d-9a29-b58a61f5e1d4_packed.xll\",\"install_64_uri\":\"https://server/update/v0.0.2/Addin64_fea58f8c-76bb-497d-9a29-b58a61f5e1d4_packed.xll\",\"release_date\":\"2015-11-26T00:00:00+00:00\",\"pre_release\":false,\"changelog_uri\":\"https://server/changelog/fea58f8c-76bb-497d-9a29-b58a61f5e1d4\"},\"update_available\":true}";
			NumberOfTimesToRun = 100;
		}
	}

	public abstract class TestCase
	{
		/// <summary>
		/// Matched as a suffix of the request URI, not as a full URL.
		/// </summary>
		public string FakeTargetUrl { get; set; }
		public HttpStatusCode FakeResponseStatusCode { get; set; }
		public string FakeResponseContent { get; set; }
		/// <summary>
		/// How many requests, counted across all handlers from one HttpTestMethods, get this
		/// response before the test stops answering.
		/// </summary>
		public int NumberOfTimesToRun { get; set; }
	}

	public class HttpTestMethods
	{
		private static readonly ILog CommonLogger = LogManager.GetLogger<HttpTestMethods>();
		/// <summary>
		/// Created on first injected use; each target URL maps to the number of times its canned
		/// response has been served.
		/// </summary>
		public Dictionary<string, int> NumberOfCalls { get; set; }
		public HttpMessageHandler GetMessageHandler()
		{
			// dynamic lets the constructor overload, TestCase or TestCaseGroup, be chosen at run
			// time from whatever instance ends up here; with injection off, NoTestCase is passed
			// and every request reaches the real handler.
			dynamic testToUse = new NoTestCase();
			if (AddIn.GetRalvoNorApplication().CurrentApplicationConfig.InjectTestResponse)
			{
				if (NumberOfCalls == null)
				{
					NumberOfCalls = new Dictionary<string, int>();
				}
				try
				{
					// CreateInstance returns null for an unknown name; that throws here as well, so
					// an unknown name and a type of the wrong kind both reach the fallbacks.
					testToUse = (TestCase)Assembly.GetExecutingAssembly().CreateInstance(this.GetType().Namespace + "." + AddIn.GetRalvoNorApplication().CurrentApplicationConfig.TypeOfTestResponse, ignoreCase: true) ?? throw new TypeLoadException();
				}
				catch (Exception)
				{
					try
					{
						// Second attempt: the same configured name is read as a group of test
						// cases, looked up case-insensitively in this class's namespace.
						testToUse = (TestCaseGroup)Assembly.GetExecutingAssembly().CreateInstance(this.GetType().Namespace + "." + AddIn.GetRalvoNorApplication().CurrentApplicationConfig.TypeOfTestResponse, ignoreCase: true) ?? throw new TypeLoadException();
					}
					catch (Exception)
					{
						CommonLogger.Fatal("Failed to generate instance of TestCase/TestCaseGroup " + AddIn.GetRalvoNorApplication().CurrentApplicationConfig.TypeOfTestResponse + "Disabling Test Injection");
						// Turning injection off keeps testToUse as NoTestCase and makes later
						// handlers send every request to the network.
						AddIn.GetRalvoNorApplication().CurrentApplicationConfig.InjectTestResponse = false;
					}
				}
			}

			return new FakeHttpClientHandler(testToUse, this);
		}
	}

	public class FakeHttpClientHandler : HttpClientHandler
	{
		private readonly List<TestParameters> _testsToRun;
		private readonly HttpTestMethods _parent;

		private void ProxyConfiguration()
		{
			ApplicationConfig config = AddIn.GetRalvoNorApplication().CurrentApplicationConfig;

			string GetProxyUri()
			{
				// Joined as domain:port, so host and 8080 give host:8080.
				return config.ProxyDomain + ":" + config.ProxyPort;
			}

			if (config.UseProxy == false) return;

			// Only basic, compared in lower case, is handled; any other type throws
			// ArgumentException out of the constructor.
			if (config.ProxyType.ToLower() == "basic")
			{
				Proxy = new WebProxy(GetProxyUri())
				{
					UseDefaultCredentials = false,
					Credentials = new NetworkCredential(config.ProxyUserName, config.ProxyPassword)
				};

				PreAuthenticate = true;
				UseProxy = true;
				UseDefaultCredentials = false;
			}
			else throw new ArgumentException("Unhandled proxy type " + config.ProxyType);
		}

		public FakeHttpClientHandler(TestCase test, HttpTestMethods parent)
		{
			// Proxy settings are applied before test injection is set up, and whether or not it is
			// on.
			ProxyConfiguration();
			if (AddIn.GetRalvoNorApplication().CurrentApplicationConfig.InjectTestResponse)
			{
				_testsToRun = new List<TestParameters>();
				_parent = parent;

				var testParams = new TestParameters(test);
				// Counters are created here but never reset, so a target that was already served
				// keeps its count when a new handler is built.
				if (_parent.NumberOfCalls.ContainsKey(testParams.TargetUri) == false)
				{
					_parent.NumberOfCalls.Add(testParams.TargetUri, 0);
				}
				_testsToRun.Add(testParams);
			}
		}

		public FakeHttpClientHandler(TestCaseGroup testCases, HttpTestMethods parent)
		{
			if (AddIn.GetRalvoNorApplication().CurrentApplicationConfig.InjectTestResponse)
			{
				_testsToRun = new List<TestParameters>();
				_parent = parent;
				foreach (TestCase test in testCases.TestGroup)
				{
					var testParams = new TestParameters(test);
					if (_parent.NumberOfCalls.ContainsKey(testParams.TargetUri) == false)
					{
						_parent.NumberOfCalls.Add(testParams.TargetUri, 0);
					}
					_testsToRun.Add(testParams);
				}
			}
		}

		protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request,
			System.Threading.CancellationToken cancellationToken)
		{
			if (AddIn.GetRalvoNorApplication().CurrentApplicationConfig.InjectTestResponse)
			{
				// Tests are checked in list order, and a test that does not match but still has
				// runs left ends the search. For example, with a group A (2 runs) then B (1 run),
				// a request for B's URL goes to the network while A has served 0; once A has
				// served twice, it is skipped and B answers.
				foreach (TestParameters parameter in _testsToRun)
				{
					if (parameter.TargetUri != null
					    && request.RequestUri.ToString().EndsWith(parameter.TargetUri)
					    && _parent.NumberOfCalls[parameter.TargetUri] < parameter.NumberOfTimesToRun)
					{
						// Completes at once with the message built for this test; the same
						// HttpResponseMessage object is returned on every hit.
						var task = new TaskCompletionSource<HttpResponseMessage>();
						task.SetResult(parameter.Response);
						_parent.NumberOfCalls[parameter.TargetUri]++;
						return task.Task;
					}

					if (parameter.TargetUri != null
					    && _parent.NumberOfCalls[parameter.TargetUri] < parameter.NumberOfTimesToRun)
					{
						break;
					}
				}
			}

			// Falls back to the real HttpClientHandler when injection is off, when no test
			// matches, or when the matching test is used up.
			return base.SendAsync(request, cancellationToken);
		}

		internal class TestParameters
		{
			public readonly HttpResponseMessage Response;
			public readonly string TargetUri;
			public readonly int NumberOfTimesToRun;

			public TestParameters(TestCase test)
			{
				Response = new HttpResponseMessage
				{
					Content = new FakeHttpContent(test.FakeResponseContent),
					StatusCode = test.FakeResponseStatusCode,
				};
				TargetUri = test.FakeTargetUrl;
				NumberOfTimesToRun = test.NumberOfTimesToRun;
			}
		}
	}

	public class FakeHttpContent : HttpContent
	{
		public string Content { get; set; }

		public FakeHttpContent(string content)
		{
			Content = content;
		}

		protected override async Task SerializeToStreamAsync(System.IO.Stream stream, System.Net.TransportContext context)
		{
			// The body is written as the ASCII bytes of the stored string.
			byte[] buffer = Encoding.ASCII.GetBytes(Content);
			await stream.WriteAsync(buffer, 0, Content.Length);
		}

		protected override bool TryComputeLength(out long length)
		{
			// Reporting a known length lets HttpContent set Content-Length from the string length.
			length = Content.Length;
			return true;
		}
	}

	public abstract class TestCaseGroup
	{
		/// <summary>
		/// The handler serves these tests one after another in list order.
		/// </summary>
		public List<TestCase> TestGroup { get; set; }
	}

	public class NoTestCase : TestCase
	{
		public NoTestCase()
		{
			// A run count of zero means this test never answers, so requests pass through to the
			// network.
			FakeTargetUrl = "none";
			FakeResponseStatusCode = HttpStatusCode.OK;
			FakeResponseContent = null;
			NumberOfTimesToRun = 0;
		}
	}
}
