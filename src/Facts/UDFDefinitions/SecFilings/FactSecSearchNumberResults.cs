using System.ComponentModel;
using RalvoNor.Addin.Excel.Facts;
using Newtonsoft.Json;

namespace RalvoNor.Addin.Excel.Facts.UDFDefinitions.SecFilings
{
    /// <summary>
    /// The simple header for the Fact.  This class will define all the data for the fact request, and
    /// this class can be as simple or compexed as needed depending on the Fact.
    /// </summary>
    public class FactSecSearchNumberResults : FactRequest
    {
        #region Ctor/Dtor

        /// <summary>
        /// FactId comes from the class name, so renaming the class changes the fact that is
        /// requested.
        /// </summary>
        public FactSecSearchNumberResults(string requestId, string searchId, string days, string ticker)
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
        /// The serializer treats an empty string as this property's default, which matters for
        /// default-value handling when ticker is omitted.
        /// </summary>
        [DefaultValue("")]
        [JsonProperty("ticker")]
        public string Ticker { get; set; }

        #endregion
    }
}
