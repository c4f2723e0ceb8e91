/*
 * JSON body for one batch of fact requests, serialised as batchId and facts. The constructor
 * starts Facts as an empty list so callers can add to it directly.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using RalvoNor.Addin.Excel.ApiClient;
using Newtonsoft.Json;

namespace RalvoNor.Addin.Excel.Facts
{
    internal class FactBatchRequest
    {
        [JsonProperty("batchId")]
        public string BatchId { get; set; }
        [JsonProperty("facts")]
        public List<FactRequest> Facts { get; set; }

        public FactBatchRequest()
        {
            Facts = new List<FactRequest>();
        }
    }
}
