using System.ComponentModel;
using RalvoNor.Addin.Excel.Facts;
using Newtonsoft.Json;

namespace RalvoNor.Addin.Excel.Facts.UDFDefinitions.SecFilings
{
    /// <summary>
    /// The simple header for the Fact.  This class will define all the data for the fact request, and
    /// this class can be as simple or compexed as needed depending on the Fact.
    /// </summary>
    public class FactSecSearchRecentDate : FactRequest
    {
        #region Ctor/Dtor

        /// <summary>
        /// The fact identifier is resolved from this type's name, so the class name and the fact
        /// registration must stay in step.
        /// </summary>
        public FactSecSearchRecentDate(string requestId, string searchId, string days, string ticker)
        {
            this.FactId = FactIdentities.GetFactId(this.GetType().Name);
            RequestId = requestId;
            SearchId = searchId;
            Days = days;
            Ticker = ticker;
        }
        #endregion


        #region Properties

        [JsonProperty("factId", Required = Required.Always)]
        public readonly long FactId;

        [JsonProperty("requestId", Required = Required.Always)]
        public string RequestId { get; private set; }

        [JsonProperty("searchId")]
        public string SearchId { get; set; }

        [JsonProperty("days")]
        public string Days { get; set; }

        /// <summary>
        /// An empty string is declared as the default, so a missing ticker is treated the same as a
        /// blank one.
        /// </summary>
        [DefaultValue("")]
        [JsonProperty("ticker")]
        public string Ticker { get; set; }

        #endregion
    }
}
