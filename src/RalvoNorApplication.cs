using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Forms;
using Common.Logging;
using ExcelDna.Integration;
using Microsoft.Office.Interop.Excel;
using Microsoft.Win32;
using RalvoNor.Addin.Excel.ApiClient;
using RalvoNor.Addin.Excel.Domain;
using RalvoNor.Addin.Excel.Facts;
using RalvoNor.Addin.Excel.Facts.UDFDefinitions;
using RalvoNor.Addin.Excel.Properties;
using RalvoNor.Addin.Excel.UI;
using RalvoNor.Addin.Excel.UI.GenericWindow;

namespace RalvoNor.Addin.Excel
{
    /// <summary>
    /// Holds add-in-wide state for one Excel session: folder and log paths, version data,
    /// authentication, API request handling, the fact cache and per-workbook refresh tracking.
    /// </summary>
    internal class RalvoNorApplication
    {
        internal readonly string SupportEmailAddress = Resources.SupportEmailAddress;

        internal readonly string RalvoNorFolderPath;

        internal readonly string RalvoNorLogFilePath;

        internal readonly string RalvoNorMasterLogFilePath;

        internal readonly string AddinVersionNumber;

        internal const string AddinVersionGuid = "7395468C-7D63-410C-8ADA-897310B63EBC"; // must be updated with every new build

        internal readonly bool IsExperimentalRelease;

        internal readonly Boolean ExcelVersionIsPost2007;

        internal bool AddinUpdateAvailable { get; set; }

        internal bool Is64BitAddin { get; set; }

        internal readonly SourceLevels DefaultLogLevel = SourceLevels.Error;

        internal ApiRequestProcesses CurrentApiRequestProcesses;

        internal readonly Authentication.Authentication UserAuthentication;

        internal readonly ApiRequestHandler CurrentApiRequestHandler;

        internal FactCache FactCache;

        internal ProcessingFunctionsTracker ProcessingFunctions { get; set; }

        /// <summary>
        /// You must be careful using facts in a way that might be weird - instead of relying on this it is more robust to add a parameter and parse it out of the Workbook in the fact itself.
        /// </summary>
        internal ApplicationConfig CurrentApplicationConfig { get; set; }

        /// <summary>
        /// You must be careful using facts in a way that might be weird - instead of relying on this it is more robust to add a parameter and parse it out of the Workbook in the fact itself.
        /// </summary>
        internal string CurrentWorkbookName { get; set; }

        /// <summary>
        /// Group 1 is the text between the opening bracket and the last closing bracket. For
        /// example, "'[Book1.xlsx]Sheet1'!A1" gives "Book1.xlsx".
        /// </summary>
        internal Regex WorkbookNameRegex = new Regex(@"^'?\[(.*)\].*", RegexOptions.Compiled);

        /// <summary>
        /// You must be careful using facts in a way that might be weird - instead of relying on this it is more robust to add a parameter and parse it out of the Workbook in the fact itself.
        /// </summary>
        internal BooksActivated ActiveBooks { get; set; }

        /// <summary>
        /// You must be careful using facts in a way that might be weird - instead of relying on this it is more robust to add a parameter and parse it out of the Workbook in the fact itself.
        /// </summary>
        internal BooksCalculatingOnOpening BooksCalculatingOnOpening { get; set; }

        /// <summary>
        /// You must be careful using facts in a way that might be weird - instead of relying on this it is more robust to add a parameter and parse it out of the Workbook in the fact itself.
        /// </summary>
        internal RefreshingReports RefreshingReports { get; set; }

        /// <summary>
        /// Accepts a quarter such as "Q3'24": q or Q, a digit 1 to 4, an apostrophe and exactly two
        /// digits. "Q5'24" and "Q3'2024" fail.
        /// </summary>
        internal Regex QuarterFactParameterRegex = new Regex(@"^[qQ][1-4]{1}'\d\d$", RegexOptions.Compiled);

        /// <summary>
        /// Matches when the format has a lowercase y that is not preceded by a lowercase c and not
        /// followed by "ellow" or "an", so the colour names yellow and cyan don't count as a year.
        /// "dd/mm/yyyy" matches and "[yellow]0.00" does not. The match is case-sensitive, so "YYYY"
        /// does not match either.
        /// </summary>
        public Regex ExcelDateFormatRegex = new Regex(@".*(?<!c)y(?!ellow|an).*", RegexOptions.Compiled);

        internal List<string> DefaultLocaleExcelNumberFormats { get; set; }

        internal string GetLocale()
        {
            return UserAuthentication.UserLocale.Id;
        }
        private static ILog _commonLogger;

        #region UserCulture Helper Method

        private System.Globalization.CultureInfo _currentCulture;

        internal void ClearCurrentCulture()
        {
            _currentCulture = null;
        }

        internal System.Globalization.CultureInfo GetCurrentUserCultureInfo()
        {
            // Built once from the user's locale id and then cached; ClearCurrentCulture drops it
            // so the next call picks up a changed locale. An unknown id makes the CultureInfo
            // constructor throw CultureNotFoundException.
            return _currentCulture ?? (_currentCulture = new System.Globalization.CultureInfo(GetLocale()));
        }
        #endregion

        internal SuggestedRefreshOnOpening SuggestedRefresh { get; set; }

        internal IntPtr CurrentExcelWindowHwnd { get; set; }

        internal CellFormatStrings CurrentCellFormatStrings { get; set; }

        internal FactBatchMessageHandler FactBatchMessageHandler { get; }

        internal RalvoNorApplication()
        {
            // this is to pick up the Excel user specific folder
            var excelUserFolderPath = GetRegistryKey(Resources.RegistryAddinFolderKey);

            if (string.IsNullOrWhiteSpace(excelUserFolderPath))
            {
                var appData = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                excelUserFolderPath = appData + @"\Microsoft\AddIns\";
                // Both branches leave RalvoNorFolderPath ending in a backslash. The log file path
                // and the update folder path rely on this because they append with + instead of
                // Path.Combine.
                RalvoNorFolderPath = Path.Combine(excelUserFolderPath, @"RalvoNor\");
            }
            else
            {
                RalvoNorFolderPath = Path.Combine(excelUserFolderPath, Resources.SlaveAddinFolder + @"\");
            }

            
            _commonLogger = LogManager.GetLogger<RalvoNorApplication>();
            
            AddinVersionNumber = Assembly.GetExecutingAssembly().GetName().Version.ToString();

            RalvoNorLogFilePath = RalvoNorFolderPath + Resources.SlaveLogFileName;

            // The master log sits in the add-in folder itself, not in the RalvoNor subfolder.
            RalvoNorMasterLogFilePath = Path.Combine(excelUserFolderPath, Resources.MasterLogFileName);

            // Excel reports its version as text such as "16.0". Invariant culture keeps "." as the
            // decimal point, so a locale that uses "." for grouping can't read it as 160. 14 is
            // the first version after 2007 because 13 was never issued.
            var excelVersion = double.Parse(AddIn.ExcelApplication.Version, System.Globalization.NumberStyles.Any,
                System.Globalization.CultureInfo.InvariantCulture);

            // version 2007 was 12

            ExcelVersionIsPost2007 = (excelVersion >= 14);

            CurrentApiRequestProcesses = new ApiRequestProcesses();
            UserAuthentication = new Authentication.Authentication();
            CurrentApiRequestHandler = new ApiRequestHandler(new HttpTestMethods());
            ProcessingFunctions = new ProcessingFunctionsTracker();
            FactCache = new FactCache();
            ActiveBooks = new BooksActivated();
            BooksCalculatingOnOpening = new BooksCalculatingOnOpening();
            RefreshingReports = new RefreshingReports();
            SuggestedRefresh = new SuggestedRefreshOnOpening();
            CurrentCellFormatStrings = new CellFormatStrings();
            FactBatchMessageHandler = new FactBatchMessageHandler();
        }

        internal void LogOut(bool callWebApi = true, bool clearAllFactSets = true)
        {
            if (callWebApi)
            {
                if (UserAuthentication.UserIsAuthenticated)
                {
                    // A short-lived process that only carries the logout call; it is removed as
                    // soon as the call returns.
                    var logoutProcess = new ApiProcess(this, AddIn.GetActiveWorkbook(), null);

                    CurrentApiRequestHandler.LogOut(UserAuthentication.AuthenticationToken, this, logoutProcess);

                    logoutProcess.RemoveProcess(this);
                }
            }

            FactCache.ClearAllCaches();
            AddIn.GetRalvoNorApplication().FactBatchMessageHandler.ClearAll();
            SuggestedRefresh = new SuggestedRefreshOnOpening();

            // do this after clearing the fact cache because on-close calls go straight to statsd
            UserAuthentication.DeAuthenticateUser();
            AddinUpdateAvailable = false;
            UserAuthentication.SetDefaultUserLocale();
            MyRibbon.RefreshRibbon();
            UserAuthentication.TriggerLoginFromFactCall = true;
            CurrentCellFormatStrings.ResetFormatStrings();
        }

        /// <summary>
        /// Function that is thread blocking while we wait for login form to close
        /// </summary>
        internal void LogInOutProcess(ApiProcess apiProcess)
        {
            var currentApplication = AddIn.GetRalvoNorApplication();
            try
            {
                // Renews the sign-in token unless a caller already opened the dialog (and renewed it).
                currentApplication.UserAuthentication.SetTrueIfFalseLogInDialogOpen();

                if (currentApplication.UserAuthentication.UserIsAuthenticated)
                {
                    currentApplication.LogOut();
                }
                else
                {
                    var loginWindow = new GenericWindow();
                    loginWindow.StartGenericWindowForAuthentication(AddIn.GetRalvoNorApplication(), apiProcess);
                    if (UserAuthentication.UserIsAuthenticated)
                    {
                        currentApplication.UserAuthentication.GetLogInDialogOpen = false;
                        AddIn.SuggestRefresh(apiProcess.WorkbookName);
                    }
                }
            }
            finally
            {
                // Runs even when the login window throws, so the dialog flag can't stay set and
                // the ribbon reflects the final sign-in state.
                currentApplication.UserAuthentication.GetLogInDialogOpen = false;
                MyRibbon.RefreshRibbon();
            }
        }

        internal async Task<bool> CheckForAddinUpdate(string workbookName)
        {

            // CurrentApplicationConfig must be set before this runs.
            if (AddIn.GetRalvoNorApplication().CurrentApplicationConfig.DisableAddInUpdateCheck)
            {
                //we can modify the application config parameters during runtime to test different behaviors
                return false;
            }
            var process = new ApiProcess(this, workbookName, null);

            var updateResponse = await CurrentApiRequestHandler.CheckForUpdates(this, process);
            if ((updateResponse.WrappedData != null) && (updateResponse.ErrorData == null))
                if (updateResponse.WrappedData.UpdateAvailable == true)
                {
                    // The registry holds the version id the user last declined, so each new
                    // version is offered once. A version already declined only marks the ribbon.
                    if (GetRegistryKey(Resources.UpdateDialogRegistryKey) != updateResponse.WrappedData.LatestVersion.Id)
                    {
                        var dialogResult = MessageBox.Show(
                                new WindowWrapper(CurrentExcelWindowHwnd), Resources.UpdateDialogMessage, Resources.UpdateDialogTitle, MessageBoxButtons.YesNo);

                        if (dialogResult == DialogResult.Yes)
                        {
                            await UpdateAddIn(workbookName);
                            // This is the only path that returns true: the user accepted and the
                            // update was started.
                            return true;
                        }
                        if (dialogResult == DialogResult.No)
                        {
                            // Storing the declined id stops the dialog returning for this version.
                            // The ribbon is invalidated through QueueAsMacro because after the
                            // await this code may not be on Excel's main thread.
                            UpdateRegistryKey(Resources.UpdateDialogRegistryKey, updateResponse.WrappedData.LatestVersion.Id);
                            AddinUpdateAvailable = true;
                            // ExcelAsyncUtil is fine without application level reference (GetRalvoNorApplication())
                            ExcelAsyncUtil.QueueAsMacro(delegate { MyRibbon.RalvoNorRibbonUi.Invalidate(); });
                            return false;
                        }
                    }
                    else
                    {
                        AddinUpdateAvailable = true;
                        // ExcelAsyncUtil is fine without application level reference (GetRalvoNorApplication())
                        ExcelAsyncUtil.QueueAsMacro(delegate { MyRibbon.RalvoNorRibbonUi.Invalidate(); });
                        return false;
                    }
                }
            return false;
        }

        internal async Task UpdateAddIn(string workbookName)
        {
            try
            {
                AddIn.SetStatusBar(Resources.StatusBarMessageUpdatingAddin);

                var process = new ApiProcess(this, workbookName, null);

                var updateResponse = await CurrentApiRequestHandler.CheckForUpdates(this, process);
                if ((updateResponse.WrappedData != null) && (updateResponse.ErrorData == null))
                {
                    if (updateResponse.WrappedData.UpdateAvailable)
                    {
                        // CreateDirectory returns the folder whether or not it already existed.
                        var di = Directory.CreateDirectory(RalvoNorFolderPath + Resources.UpdateFolderPath);

                        // Picks the package that matches the running add-in's bitness. Take a
                        // packed name ending in "-packed.xll" and version id "5.1": the file name
                        // below then ends in "-5.1_packed.zip". If the name holds no "packed.xll",
                        // Replace changes nothing and no version is added.
                        var downloadUri = AddIn.GetRalvoNorApplication().Is64BitAddin ? updateResponse.WrappedData.LatestVersion.Install64Uri : updateResponse.WrappedData.LatestVersion.Install32Uri;
                        //append version to file name
                        var fileName = (AddIn.GetRalvoNorApplication().Is64BitAddin ? Resources.AddinName64BitPacked : Resources.AddinName32BitPacked).Replace("packed.xll", updateResponse.WrappedData.LatestVersion.Id + "_packed.zip");

                        // the version id becomes part of the file name, so it must not carry any path parts
                        if (fileName.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
                        {
                            _commonLogger.Error($"Failure in UpdateAddIn: invalid add-in version id '{updateResponse.WrappedData.LatestVersion.Id}'");
                            return;
                        }

                        if (di.Exists)
                        {
                            //update registry so that user can't do this twice - removed when the addin is integrity checked
                            UpdateRegistryKey(Resources.RegistryOldAddinGuidKey, GetRegistryKey(Resources.RegistryAddinGuidKey) ?? string.Empty);
                            // The previous id must already be stored in RegistryOldAddinGuidKey
                            // before this line overwrites it, because the download failure handler
                            // restores it from there.
                            UpdateRegistryKey(Resources.RegistryAddinGuidKey, updateResponse.WrappedData.LatestVersion.Id);
                            // With the declined-version entry gone, a later check offers a newer
                            // version again.
                            DeleteRegistryKey(Resources.UpdateDialogRegistryKey);

                            // This delegate runs later on Excel's main thread, after the
                            // surrounding try, catch and finally have all finished. A download
                            // failure is therefore handled only by the inner catch. DownloadFile
                            // is synchronous and holds that thread until it returns.
                            ExcelAsyncUtil.QueueAsMacro(delegate
                            {
                                try
                                {
                                    using (var client = new WebClient())
                                    {
                                        client.DownloadFile(downloadUri, Path.Combine(di.FullName, fileName));
                                    }
                                }
                                catch (Exception e)
                                {
                                    _commonLogger.Error($"Failure downloading latest add-in: {e.ExceptionInfo()}");
                                    // Puts back the id saved before the download started, so the
                                    // registry again names the installed version.
                                    // AddinUpdateAvailable is then set so the user can retry.
                                    UpdateRegistryKey(Resources.RegistryAddinGuidKey, GetRegistryKey(Resources.RegistryOldAddinGuidKey) ?? string.Empty);
                                    DeleteRegistryKey(Resources.RegistryOldAddinGuidKey);
                                    AddinUpdateAvailable = true;
                                    ExcelAsyncUtil.QueueAsMacro(delegate { MyRibbon.RalvoNorRibbonUi.Invalidate(); });
                                    MessageBox.Show(
                                               new WindowWrapper(CurrentExcelWindowHwnd),
                                               Resources.UpdateDialogDowloadFailure,
                                               Resources.UpdateDialogTitle,
                                               MessageBoxButtons.OK);
                                }
                            });
                        }
                    }
                }

            }
            catch (Exception e) //we don't want update failures to stop processing of functions, they can try again
            {
                _commonLogger.Error($"Failure in UpdateAddIn: {e.ExceptionInfo()}");
            }
            finally
            {
                // Queued so the status bar is reset on Excel's main thread. It can run before the
                // queued download has finished.
                ExcelAsyncUtil.QueueAsMacro(AddIn.ResetStatusBar);
            }
        }

        internal void UpdateRegistryKey(string keyName, string keyValue)
        {
            // The view follows the operating system, not the Excel process, so 32-bit and 64-bit
            // Excel read and write the same registry view.
            var wow = Environment.Is64BitOperatingSystem ? RegistryView.Registry64 : RegistryView.Registry32;
            using var currentUserKey = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, wow);

            using var rootKey =
            currentUserKey.OpenSubKey(Resources.RegistryKeysRoot, true);

            // The root key is opened, never created. If it is missing, the value is silently not
            // written.
            rootKey?.SetValue(keyName, keyValue, RegistryValueKind.String);
        }

        internal string GetRegistryKey(string keyName)
        {
            var wow = Environment.Is64BitOperatingSystem ? RegistryView.Registry64 : RegistryView.Registry32;
            using var currentUserKey = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, wow);

            using var rootKey =
                currentUserKey.OpenSubKey(Resources.RegistryKeysRoot, true);

            if (rootKey != null)
            {
                var val = rootKey.GetValue(keyName);

                if (val != null)
                {
                    return val.ToString();
                }
            }

            // Null when the root key or the value is missing; callers add ?? string.Empty where
            // they need text.
            return null;
        }

        internal void DeleteRegistryKey(string keyName)
        {
            var wow = Environment.Is64BitOperatingSystem ? RegistryView.Registry64 : RegistryView.Registry32;
            using var currentUserKey = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, wow);

            using var rootKey =
                currentUserKey.OpenSubKey(Resources.RegistryKeysRoot, true);

            // DeleteValue throws when the value is absent, hence the check first.
            if (rootKey != null)
                if (rootKey.GetValue(keyName) != null)
                {
                    rootKey.DeleteValue(keyName);
                }
        }

        private void ClearupArrayUdfs(string workbookName)
        {
            // Maps enum names to worksheet function names. "FactArray13" becomes "IS_Array13",
            // while "Fact_Array13" first becomes "IS__Array13" and then "IS_Array13".
            var arrayUdfIdentities = Enum.GetNames(typeof(FactIdentities.ArrayResizeFactsEnum)).Select(n => n.Replace("Fact", "IS_").Replace("__", "_")).ToList();
            try
            {
                // Any exception, from Find or from rewriting a cell, ends the pass for all
                // remaining sheets and names; it is only logged.
                var worksheets = AddIn.ExcelApplication.Workbooks[workbookName].Worksheets;
                foreach (Worksheet sheet in worksheets)
                {
                    foreach (string arrayUdfIdentity in arrayUdfIdentities)
                    {
                        //Need "open paren" in the find because a search for IS_Array13 would return a first result of IS_Array13_99 as a partial match
                        var foundCell = sheet.UsedRange.Find($"{arrayUdfIdentity}(", sheet.UsedRange.SpecialCells(XlCellType.xlCellTypeLastCell),
                            Microsoft.Office.Interop.Excel.XlFindLookIn.xlFormulas);
                        if (foundCell != null)
                        {
                            // Find starts after the last used cell, so it wraps round to the top
                            // of the sheet. The absolute address of the first hit, such as "$B$4",
                            // marks where FindNext has gone full circle.
                            var workAddress = foundCell.Address[1, 1, Microsoft.Office.Interop.Excel.XlReferenceStyle.xlA1];

                            do
                            {
                                // check to see if its a function in an array formula (not sure how to determine if its a function that caused the array), can't
                                // do this on an individual cell
                                if (foundCell.HasArray)
                                {
                                    // Clearing FormulaArray and writing the same text back as
                                    // Formula leaves the cell with an ordinary formula instead of
                                    // an array formula.
                                    var original = foundCell.Formula;
                                    foundCell.FormulaArray = null;
                                    foundCell.Formula = original;
                                }

                                foundCell = sheet.UsedRange.FindNext(foundCell);
                            } while (foundCell != null && workAddress != foundCell.Address[1, 1, Microsoft.Office.Interop.Excel.XlReferenceStyle.xlA1]);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                _commonLogger.Error($"Failed in CheckForRalvoNorUdfCalls: {e.ExceptionInfo()}");
            }
        }

        private void RefreshFunctionsAndBook(string workbookName)
        {
            var application = AddIn.GetRalvoNorApplication();
            ExcelAsyncUtil.QueueAsMacro(() => AddIn.ExcelApplication.ScreenUpdating = false);
            // Declared before it is assigned so the handler can unsubscribe itself once the
            // refresh for this book is over.
            EventHandler eventListener = null;
            eventListener = async delegate (object sender, EventArgs args)
            {
                // FunctionsProcessed fires for every book, so only events for this workbook are
                // handled. Each one queues another RefreshAll.
                if (workbookName == ((CustomEventArgs)args).WorkBookName)
                {
                    try
                    {
                        try
                        {
                            //if we don't offload to the UI thread it gets stuck in a waiting loop 
                            ExcelAsyncUtil.QueueAsMacro(AddIn.ExcelApplication.Workbooks[((CustomEventArgs)args).WorkBookName].RefreshAll);
                        }
                        catch (COMException ce)
                        {
                            // Excel interop wrappers are general, and need COM, so exceptions are
                            // possible at arbitrary times. We'll have to handle exceptions wherever
                            // we call Excel APIs.
                            _commonLogger.Info($"Exception thrown in FunctionsProcessed handler - unable to Refresh workbook: {ce.ExceptionInfo()}");
                        }

                        //if all the functions have been processed in this batch we can safely enable calculate
                        if (application.ProcessingFunctions.FinishedCallingCalculate[((CustomEventArgs)args).WorkBookName])
                        {
                            // The handler stays subscribed until the queued calculation macro has
                            // set FinishedCallingCalculate for this book to true.
                            application.ProcessingFunctions.FunctionsProcessed -= eventListener;
                            application.ProcessingFunctions.SentAtLeastOneFunction[((CustomEventArgs)args).WorkBookName] = false;
                            application.RefreshingReports.RemoveRefreshingReport(((CustomEventArgs)args).WorkBookName);
                            await CheckForAddinUpdate(workbookName);
                        }
                    }
                    catch (COMException com)
                    {
                        // Excel interop wrappers are general, and need COM, so exceptions are
                        // possible at arbitrary times. We'll have to handle exceptions wherever
                        // we call Excel APIs.
                        _commonLogger.Info($"Exception thrown in FunctionsProcessed handler: {com.ExceptionInfo()}");
                    }
                }
            };
            application.ProcessingFunctions.FunctionsProcessed += eventListener;

            ExcelAsyncUtil.QueueAsMacro(delegate
            {
                ClearupArrayUdfs(workbookName);

                var workbook = AddIn.ExcelApplication.Workbooks[workbookName];
                
                //I discovered that forcing an array calc by doing a range calc inside an array function cause problems related to dependencies.
                //It wasn't actually affecting Excel calc performance, it was something to do with the addin?  
                workbook.RefreshAll();
                foreach (Worksheet worksheet in workbook.Worksheets)
                {
                    worksheet.Columns.Calculate(); // doesn't force array formulas to recalculate
                }

                // Set only after RefreshAll and the column calculation have been issued; this is
                // what lets the FunctionsProcessed handler end the refresh.
                application.ProcessingFunctions.FinishedCallingCalculate[workbookName] = true;
                // Restores the manual mode set by RefreshAllFunctions and the screen updating
                // turned off at the start of this method.
                AddIn.ExcelApplication.Calculation = XlCalculation.xlCalculationAutomatic;
                AddIn.ExcelApplication.ScreenUpdating = true;

                if (!application.ProcessingFunctions.SentAtLeastOneFunction[workbook.Name])
                {
                    //Clearup Delegate; with no function sent, the refresh is already over
                    application.ProcessingFunctions.FunctionsProcessed -= eventListener;
                    application.RefreshingReports.RemoveRefreshingReport(workbookName);
                }
            });
        }

        internal async void RefreshAllFunctions(ApiProcess process)
        {
            var workbookName = process.WorkbookName;
            // Registered before waiting, so the book counts as refreshing during the wait. Both
            // the timeout path and RefreshFunctionsAndBook remove it again.
            RefreshingReports.AddRefreshingReport(workbookName, process);
            await Task.Run(async () =>
            {
                var count = 0;
                // Waits for calls already in flight for this book. At 250 ms per pass, the message
                // appears after the 241st pass, about 60.25 seconds.
                while (ProcessingFunctions.BookHasProcessingFunctions(workbookName))
                {
                    await Task.Delay(TimeSpan.FromMilliseconds(250));
                    count++;
                    if (count > 240) // wait for one minute, then allow button to be pressed when stuff is missing
                    {
                        // The message box holds this thread-pool thread until it is dismissed.
                        // Only then is the report dropped and the process cancelled.
                        MessageBox.Show(
                            new WindowWrapper(CurrentExcelWindowHwnd),
                            Resources.LoadingFunctionsMessage,
                            Resources.LoadingFunctionsTitle,
                            MessageBoxButtons.OK);

                        RefreshingReports.RemoveRefreshingReport(workbookName);
                        process.Cancel();
                        return;
                    }
                }

                FactCache.ClearCacheForBook(workbookName);
                CurrentCellFormatStrings.ResetFormatStrings();
                // Both flags are reset before RefreshFunctionsAndBook subscribes its handler.
                // Otherwise a true left over from an earlier refresh could make the handler
                // unsubscribe before this refresh has calculated.
                ProcessingFunctions.FinishedCallingCalculate[workbookName] = false;
                ProcessingFunctions.SentAtLeastOneFunction[workbookName] = false;
                // Calculation stays manual while the cache is empty. The macro queued by
                // RefreshFunctionsAndBook sets it back to automatic.
                ExcelAsyncUtil.QueueAsMacro(() => AddIn.ExcelApplication.Calculation = XlCalculation.xlCalculationManual);
                RefreshFunctionsAndBook(workbookName);
            }, process.BatchCancellationTokenSource.Token);

        }

        public void SaveReport()
        {
            try
            {
                var app = AddIn.ExcelApplication;
                var model = AddIn.GetActiveWorkbook();
                // For a workbook in "C:\Reports" named "Q1.xlsx", the copy is
                // "C:\Reports\Copy_Q1.xlsx" in the same folder.
                var copyPath = model.Path + @"\Copy_" + model.Name;

                foreach (Workbook openWorkbook in app.Workbooks)
                {
                    // The copy is about to be written and opened at this path, so an already-open
                    // workbook with the same full path stops the save with a warning.
                    if (openWorkbook.Path + @"\" + openWorkbook.Name == copyPath)
                    {
                        MessageBox.Show(new WindowWrapper(CurrentExcelWindowHwnd), Resources.SaveReportFileOpenMessage + copyPath,
                            Resources.SaveReportPopupTitle, MessageBoxButtons.OK,
                            MessageBoxIcon.Exclamation);
                        return;
                    }
                }

                // A workbook with unsaved changes, or one never saved, must be saved first. Cancel
                // leaves everything unchanged.
                if (!model.Saved || string.IsNullOrEmpty(model.Path))
                {
                    if (MessageBox.Show(new WindowWrapper(CurrentExcelWindowHwnd), Resources.SaveReportPopupMessagePart1 + model.Name + Resources.SaveReportPopupMessagePart2,
                        Resources.SaveReportPopupTitle, MessageBoxButtons.OKCancel,
                        MessageBoxIcon.Exclamation) == DialogResult.OK)
                    {
                        model.Save();
                        // A workbook saved for the first time only now has its folder and name.
                        copyPath = model.Path + @"\Copy_" + model.Name;
                    }
                    else
                    {
                        return;
                    }
                }

                model.SaveCopyAs(copyPath);

                // Changing the calculation mode can mark the workbook as changed. Saved is
                // captured and put back so the model does not appear unsaved.
                var wasSaved = model.Saved;
                app.Calculation = XlCalculation.xlCalculationManual;
                model.Saved = wasSaved;
                // The copy opens with calculation manual, so its functions are not recalculated
                // before their current results are fixed as values below.
                var workbook = app.Workbooks.Open(copyPath);
                foreach (Worksheet worksheet in workbook.Worksheets)
                {
                    // Maps enum names to worksheet function names with an optional underscore:
                    // "Fact_Price" and "FactPrice" both become "IS_Price".
                    var udfIdentities = Enum.GetNames(typeof(FactIdentities.FactUdfNameEnum)).Select(n => Regex.Replace(n, "^Fact_?", "IS_")).ToList();
                    foreach (var udf in udfIdentities)
                    {
                        // Without a trailing "(" this also matches longer names that start with
                        // the same text. The whole cell, not only the call, is turned into its
                        // value.
                        var foundCell = worksheet.UsedRange.Find(udf, Type.Missing, Microsoft.Office.Interop.Excel.XlFindLookIn.xlFormulas);
                        if (foundCell != null)
                        {
                            var workAddress = foundCell.Address[Type.Missing, Type.Missing, Microsoft.Office.Interop.Excel.XlReferenceStyle.xlA1];
                            do
                            {
                                var val = foundCell.Value;
                                foundCell.Formula = string.Empty;
                                foundCell.Value = val;
                                // continue to find next occurance until we've reached the last time it is found
                                foundCell = worksheet.UsedRange.FindNext(foundCell);
                            } while (foundCell != null && workAddress != foundCell.Address[Type.Missing, Type.Missing, Microsoft.Office.Interop.Excel.XlReferenceStyle.xlA1]);
                        }

                    }
                }

                // Automatic calculation is restored before the copy is saved, and the copy stays
                // open.
                app.Calculation = XlCalculation.xlCalculationAutomatic;
                workbook.Save();
            }

            catch (Exception e)
            {
                _commonLogger.Error($"Failed in SaveReport: {e.ExceptionInfo()}");
            }

        }

        internal int GetCurrentNetVersion()
        {
            // Returns the Release value of the .NET Framework 4 setup key, or -1 when the key or
            // the value is missing.
            using var rkLm = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32);

            // A 32-bit Windows has no Wow6432Node: its own key is the one to read.
            using (var ndpKey = rkLm.OpenSubKey(Is64BitAddin || !Environment.Is64BitOperatingSystem ?
                       @"SOFTWARE\Microsoft\NET Framework Setup\NDP\v4\Full\"
                       : @"SOFTWARE\Wow6432Node\Microsoft\NET Framework Setup\NDP\v4\Full\"))

                if (ndpKey?.GetValue("Release") != null)
                {
                    // The cast relies on Release being stored as a DWORD, which the registry API
                    // returns as a boxed int.
                    return (int)ndpKey.GetValue("Release");
                }
                else
                {
                    return -1;
                }
        }
    }
}
