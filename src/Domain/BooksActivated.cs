/*
 * Keeps a set of workbook names, with every read and write under a lock so concurrent callers see
 * one consistent set; names match exactly and case-sensitively, and duplicates collapse to one
 * entry.
 */
using System.Collections.Generic;

namespace RalvoNor.Addin.Excel.Domain
{
  internal class BooksActivated
  {
    /// <summary>
    /// Static, so all instances share this one lock.
    /// </summary>
    private static readonly object LockObject = new object();

    private readonly HashSet<string> _activatedBooks;

    internal BooksActivated()
    {
      _activatedBooks = new HashSet<string>();
    }

    internal int Count
    {
      get
      {
        lock (LockObject)
        {
          return _activatedBooks.Count;
        }
      }
    }

    internal void AddBook(string workbookName)
    {
      lock (LockObject)
      {
        _activatedBooks.Add(workbookName);
      }
    }

    internal bool IsBookActivated(string workbookName)
    {
      lock (LockObject)
      {
        return _activatedBooks.Contains(workbookName);
      }
    }

    internal void RemoveBook(string workbookName)
    {
      lock (LockObject)
      {
        _activatedBooks.Remove(workbookName);
      }
    }

    internal void RenameAfterSaveAs(string oldWorkbookName, string newWorkbookName)
    {
      lock (LockObject)
      {
        // Both steps run under one lock, so no reader sees the book missing midway.
        _activatedBooks.Remove(oldWorkbookName);
        _activatedBooks.Add(newWorkbookName);
      }
    }
  }
}
