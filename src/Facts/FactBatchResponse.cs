/*
 * A batch reply holding the batch id, a list of results of type T, and an attached
 * FactBatchMessage.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace RalvoNor.Addin.Excel.Facts
{
    internal class FactBatchResponse<T>
    {
        public string BatchId { get; set; }
        public List<T> Results { get; set; }
        public FactBatchMessage Message { get; set; }
    }
}
