/*
 * Checks shared add-in state through the one application object the fixture exposes: the sign-in
 * session, the per-workbook registry of refreshing reports, and a tracker of worksheet functions
 * still in flight. The tests share one fixture and its signed-in session, so they leave the dialog
 * flag and the refreshing entry as they found them.
 */
using RalvoNor.Addin.Excel.ApiClient;
using RalvoNor.Addin.Excel.Facts;
using Xunit;

namespace RalvoNor.Addin.Excel.Tests
{
    /// <summary>The state the jobs rest on: the session, refreshing workbooks, functions in flight.</summary>
    [Collection("AddIn")]
    public class BookkeepingTests
    {
        /// <summary>
        /// Injected by xUnit for the "AddIn" collection and kept for its Host, which counts ribbon
        /// invalidations and runs queued work.
        /// </summary>
        private readonly AddInFixture _fixture;

        public BookkeepingTests(AddInFixture fixture)
        {
            _fixture = fixture;
        }

        /// <summary>
        /// Static because the fixture holds a single application instance that every test in the
        /// collection shares.
        /// </summary>
        private static RalvoNorApplication App => AddInFixture.Application;

        [Fact]
        public void AuthenticationKeepsItsSessionOnBlankInputAndOpensOneSignInAtATime()
        {
            var authentication = App.UserAuthentication;
            var token = authentication.AuthenticationToken;
            // A blank password and, on the next line, an empty user name are both ignored, so the
            // token from the fixture's sign-in must survive and the user stays authenticated.
            authentication.AuthenticateUser(AddInFixture.User, " ");
            authentication.AuthenticateUser("", "new-token");
            Assert.Equal(token, authentication.AuthenticationToken);
            Assert.True(authentication.UserIsAuthenticated);

            // Captured so the test can check that opening the dialog swaps in a fresh cancellation
            // source.
            var cancellation = authentication.ApplicationLevelLogInUserCancellationTokenSource;
            try
            {
                // The first call flips the flag from false to true and reports true. The second
                // call finds it already set and reports false, so only one sign-in window opens at
                // a time.
                Assert.True(authentication.SetTrueIfFalseLogInDialogOpen());
                Assert.NotSame(cancellation, authentication.ApplicationLevelLogInUserCancellationTokenSource);
                Assert.False(authentication.SetTrueIfFalseLogInDialogOpen());
            }
            finally
            {
                // Reset in finally so a failed assertion cannot leave the flag set and block
                // sign-in for later tests.
                authentication.GetLogInDialogOpen = false;
            }
        }

        [Fact]
        public void RefreshingReportsTrackEachWorkbookAndRefreshTheRibbon()
        {
            var reports = App.RefreshingReports;
            var process = new ApiProcess(App, "refreshing.txt");
            // Read before the add so the change can be measured afterwards.
            var invalidations = _fixture.Host.RibbonInvalidations;
            reports.AddRefreshingReport("refreshing.txt", process);
            Assert.True(reports.ApplicationIsRefreshing());
            Assert.Same(process, reports.GetRefreshingProcess("refreshing.txt"));
            reports.RemoveRefreshingReport("refreshing.txt");
            Assert.False(reports.WorkbookIsRefreshing("refreshing.txt"));
            Assert.Null(reports.GetRefreshingProcess("refreshing.txt"));
            // Ribbon invalidation is queued, so RunPending flushes it first. The count must then
            // rise by two, one for the add and one for the remove.
            _fixture.Host.RunPending();
            Assert.Equal(invalidations + 2, _fixture.Host.RibbonInvalidations);
        }

        [Fact]
        public void FunctionsProcessedIsRaisedWhenTheLastFunctionOfAWorkbookEnds()
        {
            // A fresh tracker rather than the application's, so the event sees only these two
            // functions.
            var tracker = new ProcessingFunctionsTracker();
            string processed = null;
            tracker.FunctionsProcessed += (sender, args) => processed = ((CustomEventArgs)args).WorkBookName;
            tracker.Add("1", "old.txt");
            tracker.Add("2", "old.txt");
            // After the rename, both functions and the sent flag live under the new name, so every
            // later call must use "new.txt".
            tracker.RenameOnSaveAs("old.txt", "new.txt");
            Assert.True(tracker.BookHasProcessingFunctions("new.txt"));
            Assert.True(tracker.SentAtLeastOneFunction["new.txt"]);

            tracker.Remove("1", "new.txt");
            // The event waits for the workbook's last function. After removing "1" nothing is
            // raised, and after removing "2" it carries "new.txt".
            Assert.Null(processed);
            tracker.Remove("2", "new.txt");
            Assert.Equal("new.txt", processed);
            Assert.True(tracker.IsEmpty("new.txt"));
        }
    }
}
