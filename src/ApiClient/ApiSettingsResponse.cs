/*
 * Reads the server's settings reply and acts on its status. Ok applies any batch settings,
 * NewToken re-authenticates with the returned token and then applies them, and Failed is only
 * logged. Applying the settings checks them, stores them in the static ApiFactRequestSettings,
 * queues the batch runner to pick them up on Excel's thread, and may switch the root URL.
 */
using RalvoNor.Addin.Excel.Authentication;
using Newtonsoft.Json;

using Common.Logging;
using RalvoNor.Addin.Excel.Facts;
using System;
using System.ComponentModel;


namespace RalvoNor.Addin.Excel.ApiClient
{
	internal class ApiSettingsResponse
	{
		private static readonly ILog Commonlogger = LogManager.GetLogger<BatchSettingsResponse>();

		[DefaultValue(null)]
		[JsonProperty("token",
			DefaultValueHandling = DefaultValueHandling.Ignore)]
		public string Token { get; set; }
		/// <summary>
		/// Required.Always makes deserialization fail when status is missing.
		/// </summary>
		[DefaultValue(null)]

		[JsonProperty("status",
			Required = Required.Always)]
		public AuthenticationResponseStatusEnum Status { get; set; }

		[JsonProperty("settings")]
		[DefaultValue(null)]
		public BatchSettingsResponse BatchSettings { get; set; }

		internal void HandleResponse()
		{
			if (Status == AuthenticationResponseStatusEnum.Ok)
			{
				BatchSettings?.UpdateFactBatchParameters();
			}

			if (Status == AuthenticationResponseStatusEnum.NewToken)
			{
				RalvoNorApplication ralvoNorApp = AddIn.GetRalvoNorApplication();
				// Re-authentication runs only when this call returns true; the dialog flag is
				// cleared again once AuthenticateUser returns.
				if (ralvoNorApp.UserAuthentication.SetTrueIfFalseLogInDialogOpen())
				{
					ralvoNorApp.UserAuthentication.AuthenticateUser(ralvoNorApp.UserAuthentication.UserEmail, Token);
					ralvoNorApp.UserAuthentication.GetLogInDialogOpen = false;
					// If the new token did not authenticate the user, the application-level login
					// token source is cancelled.
					if (ralvoNorApp.UserAuthentication.UserIsAuthenticated == false)
						ralvoNorApp.UserAuthentication.ApplicationLevelLogInUserCancellationTokenSource.Cancel();
				}
				BatchSettings?.UpdateFactBatchParameters();
			}
			if (Status == AuthenticationResponseStatusEnum.Failed)
			{
				Commonlogger.Error("Unexpected authentication failure in ApiSettingsResponse");
			}

		}
	}

	public class BatchSettingsResponse
	{

		private static readonly ILog Commonlogger = LogManager.GetLogger<BatchSettingsResponse>();

		[JsonProperty("size")]
		public int BatchSize { get; set; }

		[JsonProperty("delay")]
		public int SmallTimeout { get; set; }

		[JsonProperty("timeout")]
		public int BigTimeout { get; set; }

		[JsonProperty("limit")]
		public int ConcurrencyLimit { get; set; }

		[JsonProperty("rootUrl")]
		[DefaultValue("")]
		public string RootUrl { get; set; }

		internal void UpdateFactBatchParameters()
		{
			// A zero size, delay or timeout, as when the key is absent, stops the method before
			// anything changes; ConcurrencyLimit is copied as received, zero included.
			if (BatchSize == 0)
			{
				Commonlogger.Error("Received empty BatchSize in UpdateFactBatchParameters");
				return;
			}
			if (SmallTimeout == 0)
			{
				Commonlogger.Error("Received empty SmallTimeout in UpdateFactBatchParameters");
				return;
			}
			if (BigTimeout == 0)
			{
				Commonlogger.Error("Received empty BigTimeout in UpdateFactBatchParameters");
				return;
			}

			ApiFactRequestSettings.MaxBatchConcurrency = ConcurrencyLimit;
			ApiFactRequestSettings.MaxBatchSize = BatchSize;
			// The delay and timeout arrive in milliseconds, so 250 gives a quarter-second timer.
			ApiFactRequestSettings.SmallBatchTimeout = TimeSpan.FromMilliseconds(SmallTimeout);
			ApiFactRequestSettings.BigBatchTimeout = TimeSpan.FromMilliseconds(BigTimeout);

			// QueueAsMacro runs this block later on Excel's main thread, so the batch runner takes
			// the new values after this method returns; a null runner is skipped.
			ExcelDna.Integration.ExcelAsyncUtil.QueueAsMacro(() => {
				FactUdf.BatchRunner?.SetFactBatchConcurrency();
				FactUdf.BatchRunner?.SetFactBatchSize();
				FactUdf.BatchRunner?.SetSmallBatchTimer();
				FactUdf.BatchRunner?.SetBigBatchTimer();
			});

			// The root URL is replaced only while the configuration still uses the default, so a
			// root that was already changed is kept.
			if (!string.IsNullOrEmpty(RootUrl) && AddIn.GetRalvoNorApplication().CurrentApplicationConfig.RootUrl == ApiRequestSettings.DefaultRootUrl)
			{
				AddIn.GetRalvoNorApplication().CurrentApplicationConfig.UseNewRootUrl(RootUrl);
			}
		}
	}

	internal class TextHtmlResponse
	{
		internal string Content { get; set; }
	}
}
