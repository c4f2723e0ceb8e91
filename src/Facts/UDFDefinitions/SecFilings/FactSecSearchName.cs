using RalvoNor.Addin.Excel.Facts;
using Newtonsoft.Json;

namespace RalvoNor.Addin.Excel.Facts.UDFDefinitions.SecFilings
{
    /// <summary>
    /// The simple header for the Fact.  This class will define all the data for the fact request, and
    /// this class can be as simple or compexed as needed depending on the Fact.
    /// </summary>
    public class FactSecSearchName : FactRequest
    {
        #region Ctor/Dtor

        /// <summary>
        /// FactId is looked up from the runtime type name, so renaming this class changes the
        /// identifier sent to the service.
        /// </summary>
        public FactSecSearchName(string requestId, string searchId)
        {
            this.FactId = FactIdentities.GetFactId(this.GetType().Name);
            RequestId = requestId;
            SearchId = searchId;
        }
        #endregion


        #region Properties

        /// <summary>
        /// Required.Always makes serialization fail if the request is missing this value.
        /// </summary>
        [JsonProperty("factId", Required = Required.Always)]
        public readonly long FactId;

        [JsonProperty("requestId", Required = Required.Always)]
        public string RequestId { get; private set; }

        [JsonProperty("searchId")]
        public string SearchId { get; set; }

        #endregion
    }
}
