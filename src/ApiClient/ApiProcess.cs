/*
 * Represents one cancellable API request run tied to a workbook name, and registers itself with
 * the application's process registry when constructed. A caller later removes it through
 * RemoveProcess and can signal cancellation through the token source it holds.
 */
using System;
using System.Threading;
using Microsoft.Office.Interop.Excel;

namespace RalvoNor.Addin.Excel.ApiClient;

internal class ApiProcess
{
    private readonly string _processId;
    internal string WorkbookName;
    internal int RetryCount { get; set; }

    internal CancellationTokenSource BatchCancellationTokenSource { get; set; }

    internal bool IsCancellationRequested => BatchCancellationTokenSource.IsCancellationRequested;

    internal ApiProcess(RalvoNorApplication application, Workbook workbook, string processId = null)
    {
        // Without a supplied id, a fresh GUID is used with its hyphens removed, which leaves 32
        // hex characters.
        _processId = processId ?? Guid.NewGuid().ToString().Replace("-", "");
        WorkbookName = workbook.Name;
        BatchCancellationTokenSource = new CancellationTokenSource();
        application.CurrentApiRequestProcesses.AddProcess(_processId, this);
    }

    /// <summary>
    /// Works the same as the Workbook overload but takes the name directly, so no Excel object is
    /// needed.
    /// </summary>
    internal ApiProcess(RalvoNorApplication application, string workbookName, string processId = null)
    {
        _processId = processId ?? Guid.NewGuid().ToString().Replace("-", "");
        WorkbookName = workbookName;
        BatchCancellationTokenSource = new CancellationTokenSource();
        application.CurrentApiRequestProcesses.AddProcess(_processId, this);
    }

    internal string GetProcessId()
    {
        return _processId;
    }

    internal bool RemoveProcess(RalvoNorApplication application)
    {
        return application.CurrentApiRequestProcesses.RemoveProcess(_processId);
    }

    internal void Cancel()
    {
        BatchCancellationTokenSource.Cancel();
    }
}
