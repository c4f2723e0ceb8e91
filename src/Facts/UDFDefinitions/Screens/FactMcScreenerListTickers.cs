using System.ComponentModel;
using RalvoNor.Addin.Excel.Facts;
using Newtonsoft.Json;

namespace RalvoNor.Addin.Excel.Facts.UDFDefinitions.Screens
{
    /// <summary>
    /// The simple header for the Fact.  This class will define all the data for the fact request, and
    /// this class can be as simple or compexed as needed depending on the Fact.
    /// </summary>
    public class FactMcScreenerListTickers : FactRequest
    {
        #region Ctor/Dtor

        /// <summary>
        /// FactId is derived from this class's name. The Day, sort, duplicates and column values
        /// are sent as given.
        /// </summary>
        public FactMcScreenerListTickers(string requestId, string appPrefId, string days, string sortType, string duplicates, string outputColumns)
        {
            this.FactId = FactIdentities.GetFactId(this.GetType().Name);
            RequestId = requestId;
            AppPrefId = appPrefId;
            Days = days;
            SortType = sortType;
            Duplicates = duplicates;
            OutputColumns = outputColumns;
        }
        #endregion


        #region Properties

        [JsonProperty("factId", Required = Required.Always)]
        public readonly long FactId;

        [JsonProperty("requestId", Required = Required.Always)]
        public string RequestId { get; private set; }

        /// <summary>
        /// AppPrefId is serialized under the JSON name screenId, so the property name and the wire
        /// name differ.
        /// </summary>
        [JsonProperty("screenId")]
        public string AppPrefId { get; set; }

        /// <summary>
        /// An empty string is the default for days because this argument is optional for the screen
        /// function.
        /// </summary>
        [DefaultValue("")]
        [JsonProperty("days")]
        public string Days { get; set; }

        /// <summary>
        /// SortType is sent as "order" and OutputColumns as "columns", so the C# names differ from
        /// the service field names.
        /// </summary>
        [JsonProperty("order")]
        public string SortType { get; set; }

        [JsonProperty("duplicates")]
        public string Duplicates { get; set; }

        [JsonProperty("columns")]
        public string OutputColumns { get; set; }

        #endregion
    }
}
