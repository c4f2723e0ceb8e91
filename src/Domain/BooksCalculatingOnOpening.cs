/*
 * Holds the names of workbooks flagged as calculating while opening, guarded by a lock on each
 * call; names match exactly and case-sensitively, and repeated adds keep one entry.
 */
using System.Collections.Generic;

namespace RalvoNor.Addin.Excel.Domain
{
  internal class BooksCalculatingOnOpening
  {
    /// <summary>
    /// Shared by every instance, not one lock per set.
    /// </summary>
    private static readonly object LockObject = new object();

    private readonly HashSet<string> _calculatingBooks;

    internal BooksCalculatingOnOpening()
    {
      _calculatingBooks = new HashSet<string>();
    }

    internal void AddBook(string workbookName)
    {
      lock (LockObject)
      {
        _calculatingBooks.Add(workbookName);
      }
    }

    internal bool IsBookCalculating(string workbookName)
    {
      lock (LockObject)
      {
        return _calculatingBooks.Contains(workbookName);
      }
    }

    internal void RemoveBook(string workbookName)
    {
      lock (LockObject)
      {
        _calculatingBooks.Remove(workbookName);
      }
    }

    internal void RenameAfterSaveAs(string oldWorkbookName, string newWorkbookName)
    {
      lock (LockObject)
      {
        // Removing an absent old name does nothing; the new name is added regardless.
        _calculatingBooks.Remove(oldWorkbookName);
        _calculatingBooks.Add(newWorkbookName);
      }
    }
  }
}
