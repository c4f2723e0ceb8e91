/*
 * Event arguments carrying a workbook name, set once in the constructor and read-only afterwards.
 */
using System;

namespace RalvoNor.Addin.Excel
{
  internal class CustomEventArgs : EventArgs
  {
    private readonly string _workbookName;

    public string WorkBookName => _workbookName;

    public CustomEventArgs(string workbookName)
    {
      _workbookName = workbookName;
    }
  }
}
