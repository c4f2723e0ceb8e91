/*
 * Models the version-check reply: whether an update exists, and details of the latest release,
 * whose release date is read through a fixed-pattern converter.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

using Common.Logging;
using System;

namespace RalvoNor.Addin.Excel.ApiClient
{
	internal class ApiResponseAddinVersion
	{
		/// <summary>
		/// JsonProperty makes Json.NET read and write these internal members.
		/// </summary>
		[JsonProperty("latest_version")]
		internal AddinVersion LatestVersion { get; set; }

		[JsonProperty("update_available")]
		internal bool UpdateAvailable { get; set; }

	}

	public class CustomDateTimeFormat : IsoDateTimeConverter
	{
		public CustomDateTimeFormat()
		{
			// The date has no separators, then comes a literal T, the time, and an offset with a
			// colon.
			DateTimeFormat = "yyyyMMddTHH:mm:sszzz";
		}
	}

	internal class AddinVersion
	{
		[JsonProperty("id")]
		internal string Id { get; set; }

		[JsonProperty("version_number")]
		internal string VersionNumber { get; set; }

		[JsonProperty("install_32_uri")]
		internal Uri Install32Uri { get; set; }

		[JsonProperty("install_64_uri")]
		internal Uri Install64Uri { get; set; }

		[JsonProperty("release_date")]
		[JsonConverter(typeof(CustomDateTimeFormat))]
		internal DateTime ReleaseDate { get; set; }

		[JsonProperty("settings")]
		[System.ComponentModel.DefaultValue(null)]
		public BatchSettingsResponse BatchSettings { get; set; }
	}
}
