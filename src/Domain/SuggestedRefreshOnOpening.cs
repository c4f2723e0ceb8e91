/*
 * Keeps a locked set of workbook names that have had a refresh suggested, with methods to look up,
 * remove and rename entries.
 */
using System.Collections.Generic;

namespace RalvoNor.Addin.Excel.Domain;

internal class SuggestedRefreshOnOpening
{

    private readonly HashSet<string> _books;
    private static readonly object LockObject = new object();

    internal SuggestedRefreshOnOpening()
    {
        // Names compare case-sensitively under the default string comparer.
        _books = new HashSet<string>();
    }

    internal void AddBook(string workbookName)
    {
        lock (LockObject)
        {
            // Adding a name that is already present leaves the set unchanged.
            _books.Add(workbookName);
        }
    }

    internal bool HaveSuggestedRefresh(string workbookName)
    {
        lock (LockObject)
        {
            return _books.Contains(workbookName);
        }
    }

    internal void RemoveBook(string workbookName)
    {
        lock (LockObject)
        {
            _books.Remove(workbookName);
        }
    }

    internal void RenameAfterSaveAs(string oldWorkbookName, string newWorkbookName)
    {
        lock (LockObject)
        {
            // The new name is added even if the old one was never present.
            _books.Remove(oldWorkbookName);
            _books.Add(newWorkbookName);
        }
    }
}
