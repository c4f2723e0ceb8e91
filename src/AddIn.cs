using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Serialization;
using Common.Logging;
using Common.Logging.Simple;
using ExcelDna.Integration;
using Microsoft.Office.Interop.Excel;
using RalvoNor.Addin.Excel.ApiClient;
using RalvoNor.Addin.Excel.Properties;

namespace RalvoNor.Addin.Excel
{
    /// <summary>
    /// The add-in's start: Excel-DNA calls AutoOpen once the add-in is loaded. It holds the
    /// application and the Excel object that the rest of the add-in reaches through it, and keeps
    /// the application's workbook lists in step with Excel's workbook events.
    /// </summary>
    internal class AddIn : IExcelAddIn
    {
        private static RalvoNorApplication _application;

        /// <summary>
        /// The name a workbook had when its save began, so a save-as can be told from a save.
        /// </summary>
        private static string _nameBeforeSave;

        internal static Application ExcelApplication { get; private set; }

        internal static RalvoNorApplication GetRalvoNorApplication() => _application;

        internal static Workbook GetActiveWorkbook() => ExcelApplication.ActiveWorkbook;

        public void AutoOpen()
        {
            ExcelApplication = (Application)ExcelDnaUtil.Application;

            // Every level goes to the trace listeners; the log file's filter keeps the configured
            // level and above.
            LogManager.Adapter = new TraceLoggerFactoryAdapter(LogLevel.All, true, true, true, "yyyy-MM-dd HH:mm:ss.fff", false);
            _application = new RalvoNorApplication
            {
                CurrentExcelWindowHwnd = new IntPtr(ExcelApplication.Hwnd),
                Is64BitAddin = Environment.Is64BitProcess
            };

            using (var settings = File.OpenRead(_application.RalvoNorFolderPath + Resources.RalvoNorConfigFileName))
            {
                _application.CurrentApplicationConfig = (ApplicationConfig)new XmlSerializer(typeof(ApplicationConfig)).Deserialize(settings);
            }
            _application.CurrentApplicationConfig.AssembleTrunkUrl();

            var logLevel = Enum.TryParse(_application.CurrentApplicationConfig.LogLevel, true, out SourceLevels configuredLevel)
                ? configuredLevel
                : _application.DefaultLogLevel;
            Trace.Listeners.Add(new LogFileListener(_application.RalvoNorLogFilePath) { Filter = new EventTypeFilter(logLevel) });
            Trace.AutoFlush = true;

            RestoreSession();

            ExcelApplication.WorkbookOpen += ActivateBook;
            ExcelApplication.WorkbookActivate += ActivateBook;
            ExcelApplication.WorkbookBeforeClose += CloseBook;
            ExcelApplication.WorkbookBeforeSave += BeforeSave;
            ExcelApplication.WorkbookAfterSave += AfterSave;
            ExcelApplication.AfterCalculate += AfterCalculate;
        }

        public void AutoClose()
        {
            Trace.Flush();
        }

        /// <summary>
        /// Signs the user back in with the session that Authentication.AuthenticateUser saved, then
        /// checks it with the server in the background.
        /// </summary>
        private static void RestoreSession()
        {
            _application.UserAuthentication.AuthenticateUser(
                _application.GetRegistryKey(Resources.UserAuthEmailRegistryKey),
                _application.GetRegistryKey(Resources.UserAuthTokenRegistryKey));
            if (!_application.UserAuthentication.UserIsAuthenticated)
            {
                return;
            }

            var process = new ApiProcess(_application, (string)null);
            Task.Run(async () =>
                (await _application.CurrentApiRequestHandler.GetSettings(_application, process)).WrappedData?.HandleResponse());
        }

        internal static void SetStatusBar(string message)
        {
            ExcelApplication.StatusBar = message;
        }

        internal static void ResetStatusBar()
        {
            ExcelApplication.StatusBar = false;
        }

        /// <summary>
        /// After a sign-in, the functions of the workbook are recalculated once, so cells that were
        /// refused while signed out fetch their facts.
        /// </summary>
        internal static void SuggestRefresh(string workbookName)
        {
            if (workbookName == null || _application.SuggestedRefresh.HaveSuggestedRefresh(workbookName))
            {
                return;
            }

            _application.SuggestedRefresh.AddBook(workbookName);
            _application.RefreshAllFunctions(new ApiProcess(_application, workbookName));
        }

        private static void ActivateBook(Workbook workbook)
        {
            _application.ActiveBooks.AddBook(workbook.Name);
            _application.BooksCalculatingOnOpening.RemoveBook(workbook.Name);
        }

        private static void CloseBook(Workbook workbook, ref bool cancel)
        {
            _application.FactCache.ClosingBookFactCacheClearUp(workbook.Name);
            _application.ActiveBooks.RemoveBook(workbook.Name);
            _application.BooksCalculatingOnOpening.RemoveBook(workbook.Name);
            _application.SuggestedRefresh.RemoveBook(workbook.Name);
            _application.RefreshingReports.RemoveRefreshingReport(workbook.Name);
        }

        private static void BeforeSave(Workbook workbook, bool saveAsUi, ref bool cancel)
        {
            _nameBeforeSave = workbook.Name;
        }

        private static void AfterSave(Workbook workbook, bool success)
        {
            if (!success || _nameBeforeSave == workbook.Name)
            {
                return;
            }

            _application.ActiveBooks.RenameAfterSaveAs(_nameBeforeSave, workbook.Name);
            _application.SuggestedRefresh.RenameAfterSaveAs(_nameBeforeSave, workbook.Name);
            _application.FactCache.AfterSaveAsNameUpdate(_nameBeforeSave, workbook.Name);
            _application.ProcessingFunctions.RenameOnSaveAs(_nameBeforeSave, workbook.Name);
            _application.CurrentApiRequestProcesses.RenameAfterSaveAs(_nameBeforeSave, workbook.Name);
        }

        /// <summary>
        /// A refresh whose last function finished while Excel was still calculating is told that
        /// its functions are processed once the calculation ends.
        /// </summary>
        private static void AfterCalculate()
        {
            foreach (var workbookName in _application.RefreshingReports.GetRefreshingReports().Keys.ToList())
            {
                if (_application.ProcessingFunctions.IsEmpty(workbookName))
                {
                    _application.ProcessingFunctions.OnFunctionsProcessed(new CustomEventArgs(workbookName));
                }
            }
        }

        /// <summary>
        /// Appends each message to the log file and closes it again, so Email Log can read the file
        /// while the add-in runs.
        /// </summary>
        private sealed class LogFileListener : TraceListener
        {
            private readonly string _path;

            internal LogFileListener(string path)
            {
                _path = path;
            }

            public override void Write(string message)
            {
                try
                {
                    File.AppendAllText(_path, message);
                }
                catch (IOException)
                {
                    // The file is being read without write sharing (Email Log zips it): as the
                    // writer it replaces did, a log line never fails the call that logs it.
                }
            }

            public override void WriteLine(string message) => Write(message + Environment.NewLine);
        }
    }
}
