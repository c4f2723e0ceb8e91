/*
 * Integration tests against the single add-in application held by AddInFixture. They check that
 * start restores the session, that workbook activation and fact-cache entries follow open, close
 * and save-as, and that the log filters by level.
 */
using System.Diagnostics;
using System.IO;
using RalvoNor.Addin.Excel.ApiClient;
using Xunit;

namespace RalvoNor.Addin.Excel.Tests
{
    /// <summary>
    /// Tests in one xUnit collection share the fixture and never run in parallel, which the static
    /// AddInFixture.Application needs.
    /// </summary>
    [Collection("AddIn")]
    public class StartTests
    {
        private readonly AddInFixture _fixture;

        public StartTests(AddInFixture fixture)
        {
            _fixture = fixture;
        }

        [Fact]
        public void StartRestoresTheSessionAndTracksWorkbooks()
        {
            var application = AddInFixture.Application;
            // Restored pairs a success flag with the user the session came back as.
            Assert.Equal((true, AddInFixture.User), _fixture.Restored);
            Assert.Equal(_fixture.RootUrl + "/", application.CurrentApplicationConfig.FullTrunkUrl);

            var book = _fixture.Open("start.txt", "A1\t=IS_Sector(\"AAPL\")");
            Assert.True(application.ActiveBooks.IsBookActivated("start.txt"));
            application.FactCache.AddWorkbookToCache("start.txt");
            application.FactCache.AddItemForBook("start.txt", "key", 1.0);
            Assert.Equal(1.0, application.FactCache.GetItemForBook("start.txt", "key"));

            book.Close();
            Assert.False(application.ActiveBooks.IsBookActivated("start.txt"));
            // A null result shows that closing dropped the book's cache entries rather than
            // leaving them stale.
            Assert.Null(application.FactCache.GetItemForBook("start.txt", "key"));
        }

        [Fact]
        public void SaveAsMovesTheWorkbooksStateToItsNewName()
        {
            var application = AddInFixture.Application;
            var book = _fixture.Open("before.txt", "A1	1");
            application.FactCache.AddWorkbookToCache("before.txt");
            application.FactCache.AddItemForBook("before.txt", "key", 1.0);
            // Created before SaveAs so the test checks that an existing process follows the
            // rename.
            var process = new ApiProcess(application, "before.txt");

            book.SaveAs(Path.Combine(_fixture.Folder, "after.txt"));

            Assert.False(application.ActiveBooks.IsBookActivated("before.txt"));
            Assert.True(application.ActiveBooks.IsBookActivated("after.txt"));
            Assert.Equal(1.0, application.FactCache.GetItemForBook("after.txt", "key"));
            Assert.Equal("after.txt", process.WorkbookName);
            process.RemoveProcess(application);
            book.Close();
        }

        [Fact]
        public void TheLogKeepsTheConfiguredLevelAndAbove()
        {
            // Neither object is kept; the test relies on constructing them writing their messages
            // to the log, with the first below the configured level.
            new ApiRequestError("information only");
            new ApiRequestTypeWrapper<object>(null, new ApiErrorResponse { Message = "an error to log" }, ApiErrorTypeEnum.Failed);
            var path = AddInFixture.Application.RalvoNorLogFilePath;
            var log = File.ReadAllText(path);
            Assert.Contains("an error to log", log);
            Assert.DoesNotContain("information only", log);

            // Between writes the file is not held open, so Email Log can read it.
            var openFiles = Process.Start(new ProcessStartInfo("ls", "-l /proc/" + Process.GetCurrentProcess().Id + "/fd")
                { RedirectStandardOutput = true, UseShellExecute = false }).StandardOutput.ReadToEnd();
            // On Linux each /proc/<pid>/fd entry lists as a link to its open file, so the full
            // path appears only while the log is held open.
            Assert.DoesNotContain(Path.GetFullPath(path), openFiles);
        }
    }
}
