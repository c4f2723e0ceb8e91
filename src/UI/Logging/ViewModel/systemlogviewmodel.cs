/*
 * Loads the master and add-in log files for display and bundles them, with up to five numbered
 * rolled copies of each, into a zip to send by email. LoadLogFile reads each file on a worker
 * thread with shared read-write access. It concatenates them under headings into WholeLogFile and
 * keeps a running line count in Count. EmailLog is guarded by the base class's command flag,
 * writes the zip under the application's folder path, opens a mailto link and closes the owner
 * window.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Input;
using RalvoNor.Addin.Excel.UI.GenericWindow;
using RalvoNor.Addin.Excel.UI.Shared;

namespace RalvoNor.Addin.Excel.UI.Logging.ViewModel
{
    internal class SystemLogViewModel : ViewModelBase
    // ReSharper restore MemberCanBePrivate.Global
    {
        private readonly GenericWindow.GenericWindow _ownerWindow;

        private string _logFile;
        public string WholeLogFile
        {
            // Null until loading finishes, during which the view shows Loading...; the text is
            // also used by the email command's can-execute check.
            get => _logFile ?? @"Loading...";
            set
            {
                _logFile = value;
                OnPropertyChanged(nameof(WholeLogFile));
            }
        }
        public int Count { get; private set; }

        internal SystemLogViewModel(GenericWindow.GenericWindow ownerWindow)
        {
            _ownerWindow = ownerWindow;
        }

        internal async Task LoadLogFile()
        {
            // Master log first; the add-in log is appended after it, and a missing file is
            // skipped.
            if (File.Exists(AddIn.GetRalvoNorApplication().RalvoNorMasterLogFilePath))
            {
                var masterLogFileLines = await WriteSafeReadAllLines(AddIn.GetRalvoNorApplication().RalvoNorMasterLogFilePath);
                WholeLogFile = @"Master Log File:" + Environment.NewLine + Environment.NewLine + string.Join(Environment.NewLine, masterLogFileLines) + Environment.NewLine + Environment.NewLine;
                Count += masterLogFileLines.Length;
            }
            
            if (File.Exists(AddIn.GetRalvoNorApplication().RalvoNorLogFilePath))
            {
                var logFileLines = await WriteSafeReadAllLines(AddIn.GetRalvoNorApplication().RalvoNorLogFilePath);
                // _logFile is still null when no master log exists, and concatenating null adds
                // nothing, so the result starts with the add-in heading.
                WholeLogFile = _logFile + @"Addin Log File:" + Environment.NewLine + Environment.NewLine + string.Join(Environment.NewLine, logFileLines);
                Count += logFileLines.Length;
            }

            // Count sums lines from both files, so existing but empty files also end here and show
            // the not-found text.
            if (Count == 0)
            {
                WholeLogFile = @"Log File Not Found.";
            }
            
        }

        //  https://stackoverflow.com/questions/22460332/open-filemode-append-with-multiple-readers-and-one-single-writer-csharp
        private Task<string[]> WriteSafeReadAllLines(String path)
        {
            return Task.Run(() =>
            {
                using (var fileStream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    using (var sr = new StreamReader(fileStream, Encoding.UTF8))
                    {
                        var file = new List<string>();
                        // Reads line by line until the end of the stream; a file with no content
                        // yields an empty array.
                        while (!sr.EndOfStream)
                        {
                            file.Add(sr.ReadLine());
                        }

                        return file.ToArray();
                    }
                }
            });
        }

        /// <summary>
        /// Zips a log the logger may still have open for writing, which CreateEntryFromFile's
        /// read-only sharing would refuse.
        /// </summary>
        private static void WriteSafeCreateEntryFromFile(System.IO.Compression.ZipArchive archive, string path, string entryName)
        {
            var zipEntry = archive.CreateEntry(entryName);
            // The entry keeps the log's own modification time instead of the time of zipping.
            zipEntry.LastWriteTime = File.GetLastWriteTime(path);
            using (var log = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            using (var entry = zipEntry.Open())
            {
                log.CopyTo(entry);
            }
        }

        private ICommand _emailLog;
        public ICommand EmailLogCommand
        {
            get
            {
                if (_emailLog == null)
                {
                    _emailLog = new RelayCommand(param => EmailLog(),
                        param => !string.IsNullOrEmpty(WholeLogFile));
                }

                return _emailLog;
            }
        }

        private void EmailLog()
        {
            if (!SetDisableCommandTrueIfFalse())
            {
                return;
            }

            try
            {
                // The invariant-culture timestamp contains slashes and colons, which file names
                // cannot hold, so both become underscores.
                var nowString = DateTime.UtcNow.ToString(System.Globalization.CultureInfo.InvariantCulture).Replace('/','_').Replace(':','_');
                var logFileName = @"VerityLogFileFor_" + RalvoNorApplication.AddinVersionGuid + @"_At_" + nowString;
                var masterLogFileName = @"VerityMasterLogFileFor_" + RalvoNorApplication.AddinVersionGuid + @"_At_" + nowString;

                // The folder path is used as a plain prefix, so it must end in a separator for the
                // zip to land inside that folder.
                var zipFilename = AddIn.GetRalvoNorApplication().RalvoNorFolderPath + logFileName + @".zip";

                using (var archive = System.IO.Compression.ZipFile.Open(zipFilename, System.IO.Compression.ZipArchiveMode.Create))
                {
                    var logFile = AddIn.GetRalvoNorApplication().RalvoNorLogFilePath;

                    if (File.Exists(logFile))
                    {
                        WriteSafeCreateEntryFromFile(archive, logFile, logFileName + @".log");
                    }

                    // Rolled copies are looked for as .1 to .5 after the log path; each one found
                    // keeps its suffix in the entry name.
                    for (var i = 1; i <= 5; ++i)
                    {
                        if (File.Exists(logFile + @"." + i))
                        {
                            WriteSafeCreateEntryFromFile(archive, logFile + @"." + i, logFileName + @".log." + i);
                        }
                    }

                    var masterLogFile = AddIn.GetRalvoNorApplication().RalvoNorMasterLogFilePath;

                    if (File.Exists(masterLogFile))
                    {
                        WriteSafeCreateEntryFromFile(archive, masterLogFile, masterLogFileName + @".log");
                    }

                    for (var i = 1; i <= 5; ++i)
                    {
                        if (File.Exists(masterLogFile + @"." + i))
                        {
                            WriteSafeCreateEntryFromFile(archive, masterLogFile + @"." + i, masterLogFileName + @".log." + i);
                        }
                    }
                }
                
                // The mail handler gets a subject and a body naming the zip path; the zip itself
                // is not attached here.
                System.Diagnostics.Process.Start(@"mailto:" + AddIn.GetRalvoNorApplication().SupportEmailAddress + @"?subject=Verity Log File&body=Please attach the zipped log file: " + zipFilename);
                _ownerWindow.Close();
            }
            finally
            {
                // If zipping throws, the flag is still cleared, the window stays open and the
                // exception leaves Execute.
                DisableCommand = false;
            }
        }

        /// <summary>
        /// Nothing to cancel when this window closes.
        /// </summary>
        internal override void OnClosing()
        {
        }
    }
}
