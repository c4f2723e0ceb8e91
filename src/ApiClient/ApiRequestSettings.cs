using RalvoNor.Addin.Excel.Authentication;
using System.Net.Http;
using Common.Logging;
using System;

namespace RalvoNor.Addin.Excel.ApiClient
{
	internal class ApiRequestSettings
	{
		/// <summary>
		/// Timeout for the http client on a single request to the API server
		/// </summary>
		internal static TimeSpan HttpClientTimeout = TimeSpan.FromSeconds(360);

		/// <summary>
		/// The number of times to retry a fact request before retrying
		/// </summary>
		internal const int FactRetryLimit = 0;

		/// <summary>
		/// Default Root URL for http requests.
		/// </summary>
		internal const string DefaultRootUrl = "https://www.research-provider.example";

		/// <summary>
		/// Url extension for user authentication to the API server.
		/// </summary>
		internal const string AuthenticationRequestUrl = "excel/login.php";

		/// <summary>
		/// Url extension for user logout from the API server.
		/// </summary>
		internal const string LogoutRequestUrl = "excel/logout.php";

		/// <summary>
		/// Url extension for requesting facts from the API server.
		/// </summary>
		internal const string FactRequestUrl = "excel/fact.php";

		/// <summary>
		/// Url extension for forgotten password
		/// </summary>
		internal const string ForgottenPasswordLink = "password.php";

		/// <summary>
		/// Url for legal information
		/// </summary>
		internal const string EulaLink = "https://www.research-provider.example/eula.php";

		/// <summary>
		/// Url extension for change log
		/// </summary>
		internal const string ChangeLogLink = "/excel/changelog.php?ver=";

		/// <summary>
		/// Url for help file download
		/// </summary>
		internal const string HelpFilesLink = "https://www.research-provider.example/download.php?id=1195";

		/// <summary>
		/// Url for help center
		/// </summary>
		internal const string HelpCenterLink = "https://www.research-provider.example/help.php?topic=exceladdin";

		/// <summary>
		/// Url extension for addin version check to the API server.
		/// </summary>
		internal const string VersionCheckUrl = "excel/versioncheck.php";

		/// <summary>
		/// Url extension for request of settings from the API server.
		/// </summary>
		internal const string SettingsUrl = "excel/settings.php";

		/// <summary>
		/// Format string for facts request date
		/// </summary>
		internal const string ProcessBatchDateFormat = "yyyy-MM-dd";


	}
}
