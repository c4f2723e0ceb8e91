using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace RalvoNor.Addin.Excel
{
    /// <summary>
    /// Bound by XmlSerializer from the add-in's XML settings file; element names must match the
    /// attributes, and missing elements leave bools false and strings null.
    /// </summary>
    public class ApplicationConfig
    {
        // Connection Configuration
        [XmlElement("rootUrl")] public string RootUrl { get; set; }

        // Addin Debug Configurations
        [XmlElement("logLevel")] public string LogLevel { get; set; }

        [XmlElement("showSystemInfo")] public bool ShowSystemInfo { get; set; }
        [XmlElement("logExtraDetails")] public bool LogExtraDetails { get; set; }
        [XmlElement("injectTestResponse")] public bool InjectTestResponse { get; set; }
        [XmlElement("typeOfTestResponse")] public string TypeOfTestResponse { get; set; }
        [XmlElement("disableExcelCaching")] public bool DisableExcelCaching { get; set; }
        [XmlElement("disableCellFormatting")] public bool DisableCellFormatting { get; set; }
        [XmlElement("runISUdfTest")] public bool RunIsUdfTest { get; set; }

        [XmlElement("disableAddInUpdateCheck")]
        public bool DisableAddInUpdateCheck { get; set; }

        // System proxy settings
        [XmlElement("useProxy")] public bool UseProxy { get; set; }
        [XmlElement("proxyType")] public string ProxyType { get; set; }
        [XmlElement("proxyDomain")] public string ProxyDomain { get; set; }
        /// <summary>
        /// Held as text as read from XML; any numeric check happens where the proxy is built.
        /// </summary>
        [XmlElement("proxyPort")] public string ProxyPort { get; set; }
        [XmlElement("proxyUserName")] public string ProxyUserName { get; set; }
        [XmlElement("proxyPassword")] public string ProxyPassword { get; set; }

        // Assembled Values from the above parameters
        [XmlIgnore] public string FullTrunkUrl { get; set; }

        // Build the full trunk Url address
        public void AssembleTrunkUrl()
        {
            var urlBits = new List<string> { RootUrl };

            // Ensure we always end with a forward slash
            FullTrunkUrl = $@"{string.Join("/", urlBits.Where(u => !string.IsNullOrEmpty(u)))}/";
        }

        /// <summary>
        /// User has made a change to the root URL, so assemble a new one to work with
        /// </summary>
        public void UseNewRootUrl(string newRootUrl)
        {
            RootUrl = newRootUrl;

            // FullTrunkUrl is not serialized, so it must be rebuilt whenever RootUrl changes or it
            // keeps the old address.
            AssembleTrunkUrl();
        }
    }
}
