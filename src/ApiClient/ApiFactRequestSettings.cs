/*
 * Holds mutable static tuning values for batched fact requests, shared process-wide; the two
 * timeouts are 500 ms and 3000 ms.
 */
using System;

namespace RalvoNor.Addin.Excel.ApiClient;

internal class ApiFactRequestSettings
{
    internal static int FactCacheLifespan = 300;
    internal static int MaxBatchSize = 1000;
    internal static TimeSpan SmallBatchTimeout = TimeSpan.FromMilliseconds(500);
    internal static TimeSpan BigBatchTimeout = TimeSpan.FromMilliseconds(3000);
    internal static int MaxBatchConcurrency = 0;
}
