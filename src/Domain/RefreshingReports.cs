/*
 * Tracks which workbooks are refreshing by mapping each workbook name to its ApiProcess under one
 * static lock. Adding or removing an entry queues a ribbon invalidation so the controls reflect
 * the new state. The read methods answer whether anything is refreshing or whether a given book
 * is, or fetch that book's process.
 */
using System.Collections.Generic;
using ExcelDna.Integration;
using RalvoNor.Addin.Excel.ApiClient;
using static RalvoNor.Addin.Excel.UI.MyRibbon;

namespace RalvoNor.Addin.Excel.Domain
{
    internal class RefreshingReports
    {
        private readonly Dictionary<string, ApiProcess> _refreshingReportNames;
        private static readonly object LockObject = new object();

        internal RefreshingReports()
        {
            _refreshingReportNames = new Dictionary<string, ApiProcess>();
        }

        #region Get


        internal Dictionary<string, ApiProcess> GetRefreshingReports()
        {
            lock (LockObject)
            {
                return _refreshingReportNames;
            }
        }

        internal bool ApplicationIsRefreshing()
        {
            lock (LockObject)
            {
                return _refreshingReportNames.Count > 0;
            }
        }

        internal bool WorkbookIsRefreshing(string bookName)
        {
            lock (LockObject)
            {
                return _refreshingReportNames.ContainsKey(bookName);
            }
        }

        #endregion

        #region Add

        public void AddRefreshingReport(string workBookName, ApiProcess process)
        {
            lock (LockObject)
            {
                // Indexer assignment replaces any existing process for the same name instead of
                // throwing.
                _refreshingReportNames[workBookName] = process;

                // QueueAsMacro defers the ribbon refresh to Excel's macro context, so it runs
                // later on Excel's thread rather than inside this lock.
                ExcelAsyncUtil.QueueAsMacro(() =>
                {
                    RalvoNorRibbonUi.Invalidate();
                });
            }
        }
        #endregion

        #region Delete
        public void RemoveRefreshingReport(string workBookName)
        {
            lock (LockObject)
            {
                // Removing an absent name does nothing, but the ribbon is still invalidated.
                _refreshingReportNames.Remove(workBookName); 
                ExcelAsyncUtil.QueueAsMacro(() =>
                {
                    RalvoNorRibbonUi.Invalidate();
                });
            }
        }
        #endregion

        #region Get

        public ApiProcess GetRefreshingProcess(string bookName)
        {
            lock (LockObject)
            {
                // Returns null when the book has no entry.
                return _refreshingReportNames.ContainsKey(bookName) ? _refreshingReportNames[bookName] : null;
            }
        }
        #endregion
    }
}
