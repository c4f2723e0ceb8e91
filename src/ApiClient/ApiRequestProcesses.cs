/*
 * Keeps a thread-safe map from process id to ApiProcess, so a request can be found to cancel it,
 * dropped when done, and retagged when its workbook is renamed by Save As.
 */
using Common.Logging;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace RalvoNor.Addin.Excel.ApiClient
{
	internal class ApiRequestProcesses
	{
		internal ConcurrentDictionary<string, ApiProcess> CurrentApiRequestProcesses = new ConcurrentDictionary<string, ApiProcess>();

		internal void CancelProcess(string processId)
		{
			if (CurrentApiRequestProcesses.TryGetValue(processId, out var apiProcess))
				apiProcess.Cancel();
		}

		internal void AddProcess(string processId, ApiProcess apiProcess)
		{
			// Assigning through the indexer replaces any process already stored under the same id.
			CurrentApiRequestProcesses[processId] = apiProcess;
		}

		internal bool RemoveProcess(string processId)
		{
			return CurrentApiRequestProcesses.TryRemove(processId, out _);
		}

		internal void RenameAfterSaveAs(string oldWorkbookName, string newWorkbookName)
		{
			foreach (KeyValuePair<string, ApiProcess> kvp in CurrentApiRequestProcesses.Where(p => p.Value.WorkbookName == oldWorkbookName).Select(p => p).ToList())
			{

				// Re-adds only entries this call removed, so one that was removed elsewhere
				// meanwhile is not brought back.
				if (CurrentApiRequestProcesses.TryRemove(kvp.Key, out _))
				{
					kvp.Value.WorkbookName = newWorkbookName;
					AddProcess(kvp.Key, kvp.Value);
				}
			}
		}
	}
}
