/*
 * Drives the ribbon buttons and account calls the way a user would, through the fixture's host,
 * then checks their side effects. These include registry keys, the fact cache, the server session,
 * message boxes, files written and programs launched. Many effects finish on other threads, so
 * tests poll with WaitFor or Wait before asserting. Tests that sign out, change configuration or
 * PATH, or open workbooks put things back in finally, because the whole collection shares one
 * signed-in application.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;
using ExcelStandIn;
using Microsoft.Office.Interop.Excel;
using RalvoNor.Addin.Excel.ApiClient;
using RalvoNor.Addin.Excel.Authentication;
using RalvoNor.Addin.Excel.Properties;
using Xunit;

namespace RalvoNor.Addin.Excel.Tests
{
    /// <summary>The ribbon's and the account's jobs, pressed as a user does.</summary>
    [Collection("AddIn")]
    public class RibbonTests
    {
        /// <summary>
        /// The version id the update check is expected to store when offering the update, and later
        /// as the installed add-in guid.
        /// </summary>
        private const string LatestVersion = "5B1F2C3D-8E4A-4F6B-9C7D-0A1B2C3D4E5F";
        private readonly AddInFixture _fixture;

        public RibbonTests(AddInFixture fixture)
        {
            _fixture = fixture;
        }

        private static RalvoNorApplication App => AddInFixture.Application;

        /// <summary>
        /// Looks up the one button with this id in the host's current ribbon state. Single throws
        /// if it is missing or duplicated.
        /// </summary>
        private (string Id, string Label, bool Enabled, bool Visible, bool Image) Button(string id) =>
            _fixture.Host.RibbonButtons().Single(b => b.Id == id);

        [Fact]
        public void SignInStoresTheSessionTheServerIssues()
        {
            // A wrong password returns a Failed status with an error text rather than throwing.
            // The cast picks the constructor overload that takes a string name.
            var refused = App.CurrentApiRequestHandler.LogIn(AddInFixture.User, "wrong", App, new ApiProcess(App, (string)null)).Result;
            Assert.Equal(AuthenticationResponseStatusEnum.Failed, refused.WrappedData.Status);
            Assert.NotNull(refused.WrappedData.Error);

            AddInFixture.SignIn();
            var token = App.UserAuthentication.AuthenticationToken;
            // After sign-in, the same token sits in the registry and in the Token request header,
            // and a function then resolves against the server.
            Assert.Equal(token, App.GetRegistryKey(Resources.UserAuthTokenRegistryKey));
            Assert.Equal(token, App.UserAuthentication.CurrentRequestHeaders["Token"]);
            Assert.Equal("Information Technology", _fixture.Sheet("A1\t=IS_Sector(\"AAPL\")").GetRange("A1").Value);
        }

        [Fact]
        public void SignOutEndsTheSessionAndClearsItsState()
        {
            var book = _fixture.Open("signout.txt", "A1\t=IS_Sector(\"AAPL\")");
            var token = App.UserAuthentication.AuthenticationToken;
            // A cached item is added for the book, so the test can check that sign-out clears the
            // cache.
            App.FactCache.AddWorkbookToCache(book.Name);
            App.FactCache.AddItemForBook(book.Name, "key", 1.0);
            try
            {
                // While signed in, the LogIn button carries the log-out label, so pressing it
                // signs out and the label flips back.
                Assert.Equal(Resources.RibbonLogOutLabel, Button("LogIn").Label);
                Assert.True(_fixture.Host.Press("LogIn"));

                Assert.Equal(Resources.RibbonLogInLabel, Button("LogIn").Label);
                Assert.False(App.UserAuthentication.UserIsAuthenticated);
                Assert.Null(App.GetRegistryKey(Resources.UserAuthTokenRegistryKey));
                Assert.Null(App.FactCache.GetItemForBook(book.Name, "key"));
                using (var client = new HttpClient())
                {
                    // The old token is posted straight to the settings endpoint. Polling until it
                    // returns 403 shows the server ended that session, which may only happen after
                    // the press returns.
                    Assert.True(_fixture.WaitFor(() => client.PostAsync(_fixture.RootUrl + "/excel/settings.php",
                        new StringContent("{\"token\":\"" + token + "\"}", Encoding.UTF8, "application/json")).Result.StatusCode == HttpStatusCode.Forbidden));
                }
                ((Worksheet)book.Worksheets[1]).Calculate();
                // Recalculating after sign-out shows the not-authenticated text instead of data.
                Assert.Equal("User Not Authenticated", ((Worksheet)book.Worksheets[1]).GetRange("A1").Value);
            }
            finally
            {
                // Signing back in here restores the shared session for later tests, even when an
                // assertion failed.
                AddInFixture.SignIn();
                book.Close();
            }
        }

        [Fact]
        public void RecalculateFetchesTheWorkbooksFunctionsAgain()
        {
            // Turned off for this test and restored in finally.
            App.CurrentApplicationConfig.DisableAddInUpdateCheck = true;
            // The third field seeds A1 with the stored value "stale", so the test can tell whether
            // a refresh replaced it.
            var book = _fixture.Open("recalculate.txt", "A1\t=IS_Sector(\"AAPL\")\tvalue=s:stale");
            var cell = ((Worksheet)book.Worksheets[1]).GetRange("A1");
            try
            {
                // In manual calculation, Refresh shows a warning whose title starts with the
                // warning resource and leaves "stale" in place.
                _fixture.Host.Application.Calculation = XlCalculation.xlCalculationManual;
                Assert.True(_fixture.Host.Press("Refresh"));
                _fixture.Wait();
                Assert.Contains(MessageBoxes.Shown, m => m.StartsWith(Resources.RefreshingBookWarningTitle));
                Assert.Equal("stale", cell.Value);

                _fixture.Host.Application.Calculation = XlCalculation.xlCalculationAutomatic;
                Assert.True(_fixture.Host.Press("Refresh"));
                // The poll also waits for Refresh to be enabled again. After that, no workbook may
                // remain in the refreshing registry.
                Assert.True(_fixture.WaitFor(() => "Information Technology".Equals(cell.Value) && Button("Refresh").Enabled));
                Assert.False(App.RefreshingReports.ApplicationIsRefreshing());
            }
            finally
            {
                App.CurrentApplicationConfig.DisableAddInUpdateCheck = false;
                book.Close();
            }
        }

        [Fact]
        public void SaveReportWritesACopyWithValuesInPlaceOfFunctions()
        {
            var book = _fixture.Open("report.txt", "A1\t=IS_Sector(\"AAPL\")", "A2\t=IS_13FScreenName(\"7001\")", "A3\t=IS_Sec10QRiskFactors(\"AAPL\",\"ALL\")");
            ((Worksheet)book.Worksheets[1]).Calculate();
            _fixture.Wait();

            // SaveReport writes a copy named "Copy_" plus the book name into the same folder. The
            // copy holds values and no IS_ function names.
            Assert.True(_fixture.Host.Press("SaveReport"));
            _fixture.Wait();

            var copy = File.ReadAllText(Path.Combine(_fixture.Folder, "Copy_report.txt"));
            Assert.DoesNotContain("IS_", copy);
            Assert.Contains("Information Technology", copy);
            // The copy is also open in the host, so it is closed along with the book.
            _fixture.Host.Application.Workbooks["Copy_report.txt"].Close();
            book.Close();
        }

        [Fact]
        public void UpdateIsOfferedAndDownloadsTheLatestAddIn()
        {
            var book = _fixture.Open("update.txt");
            // Deleted so the check treats the latest version as not yet offered.
            App.DeleteRegistryKey(Resources.UpdateDialogRegistryKey);
            // Answering No makes the check return false. It still records the offered version and
            // shows the Update button.
            MessageBoxes.Answer(DialogResult.No);
            var check = Task.Run(() => App.CheckForAddinUpdate(book.Name));
            Assert.True(_fixture.WaitFor(() => check.IsCompleted));
            Assert.False(check.Result);
            Assert.Equal(LatestVersion, App.GetRegistryKey(Resources.UpdateDialogRegistryKey));
            Assert.True(Button("Update").Visible);

            // A sign-in window that another request queued as a macro: pressing Update leaves
            // the main thread free to show it (the timer only ends a press that blocks).
            var authentication = App.UserAuthentication;
            authentication.SetTrueIfFalseLogInDialogOpen();
            ExcelDna.Integration.ExcelAsyncUtil.QueueAsMacro(() => authentication.GetLogInDialogOpen = false);
            using (new System.Threading.Timer(_ => authentication.GetLogInDialogOpen = false, null, 20000, -1))
            {
                Assert.True(_fixture.Host.Press("Update"));
                Assert.True(authentication.GetLogInDialogOpen);
            }
            // Any trailing backslash is trimmed before joining with "/", so the path gets a single
            // separator.
            var folder = App.RalvoNorFolderPath.TrimEnd('\\') + "/" + Resources.UpdateFolderPath;
            // The download must land as at least one file. The installed guid then records the
            // latest version, and the offered-version key is cleared.
            Assert.True(_fixture.WaitFor(() => Directory.Exists(folder) && Directory.GetFiles(folder).Any()));
            Assert.Equal(LatestVersion, App.GetRegistryKey(Resources.RegistryAddinGuidKey));
            Assert.Null(App.GetRegistryKey(Resources.UpdateDialogRegistryKey));
            book.Close();
        }

        [Fact]
        public void HelpButtonsOpenTheirLinks()
        {
            // Each link is made a program on the PATH, so opening it records what was opened.
            var bin = Path.Combine(_fixture.Folder, "links");
            var log = Path.Combine(_fixture.Folder, "opened.txt");
            var links = new[] { ApiRequestSettings.HelpCenterLink, ApiRequestSettings.HelpFilesLink, "mailto:support@vendor.example?subject=" + Resources.ContactSupportEmailSubject };
            foreach (var link in links)
            {
                // Each link string becomes a path under bin, so any slashes in it create
                // subfolders. The script appends its own path ($0) to the log.
                var program = bin + "/" + link;
                Directory.CreateDirectory(Path.GetDirectoryName(program));
                File.WriteAllText(program, "#!/bin/sh\necho \"$0\" >> '" + log + "'\n");
                // Marks the script executable so the system can launch it.
                Process.Start("chmod", "+x '" + program + "'").WaitForExit();
            }
            var path = Environment.GetEnvironmentVariable("PATH");
            // bin goes first so these scripts are found before anything else on the PATH, and ":"
            // is the Unix separator.
            Environment.SetEnvironmentVariable("PATH", bin + ":" + path);
            var book = _fixture.Open("help.txt");
            try
            {
                Assert.True(_fixture.Host.Press("HelpCenter"));
                Assert.True(_fixture.Host.Press("HelpDocs"));
                Assert.True(_fixture.Host.Press("ContactSupport"));
                Assert.True(_fixture.WaitFor(() => File.Exists(log) && File.ReadAllLines(log).Length == 3));
                // Doubled slashes are collapsed and both lists sorted, so link text containing
                // "//" and the order of launches do not matter.
                Assert.Equal(links.Select(l => (bin + "/" + l).Replace("//", "/")).OrderBy(l => l), File.ReadAllLines(log).Select(l => l.Replace("//", "/")).OrderBy(l => l));
            }
            finally
            {
                Environment.SetEnvironmentVariable("PATH", path);
                book.Close();
            }
        }

        [Fact]
        public void AServerMessageIsShownOncePerId()
        {
            // Cleared so that message ids already shown earlier in the run count as new again.
            App.FactBatchMessageHandler.ClearAll();
            var before = MessageBoxes.Shown.Count;
            _fixture.Sheet("A1\t=IS_Industry(\"AAPL\")");
            _fixture.Sheet("A1\t=IS_Industry(\"MSFT\")");
            _fixture.WaitFor(() => MessageBoxes.Shown.Count > before);
            // Two calculations each bring back a server message, yet only one box with the
            // batch-message title may follow, because each id is shown once.
            Assert.Single(MessageBoxes.Shown.Skip(before), m => m.StartsWith(Resources.FactBatchMessageTitle));
        }
    }
}
