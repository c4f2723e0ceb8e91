using System;
using System.IO;
using ExcelStandIn;
using Microsoft.Office.Interop.Excel;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace RalvoNor.Addin.Excel.Tests
{
    /// <summary>
    /// The add-in as a user runs it: installed, signed in at the web API stand-in, then started in
    /// the Excel stand-in, once for all tests.
    /// </summary>
    public sealed class AddInFixture : IDisposable
    {
        private int _books;
        public const string User = "analyst@example.com";
        public const string Password = "s3cret";

        public AddInFixture()
        {
            var bin = AppDomain.CurrentDomain.BaseDirectory;
            var port = TestEndpoint.FreePort();
            RootUrl = $"http://127.0.0.1:{port}";
            Server = new FactServer.Server(port, Path.Combine(bin, "data.json"));
            Server.Start();

            Folder = Path.Combine(Path.GetTempPath(), "ralvonor-tests-" + Guid.NewGuid().ToString("N"));
            var addIn = Path.Combine(bin, "RalvoNor.Addin.Excel.dll");
            Program.Install(Folder, addIn, RootUrl);
            Program.SignIn(User, Password);
            MessageBoxes.Watch();
            Host = new ExcelHost();
            Host.LoadAddIn(addIn);
            Restored = (Application.UserAuthentication.UserIsAuthenticated, Application.UserAuthentication.UserEmail);
        }

        /// <summary>What the start restored of the stored session: signed in or not, and the e-mail.</summary>
        public (bool SignedIn, string Email) Restored { get; }

        public string RootUrl { get; }
        public FactServer.Server Server { get; }
        public string Folder { get; }
        public ExcelHost Host { get; }
        internal static RalvoNorApplication Application => AddIn.GetRalvoNorApplication();

        /// <summary>Opens a workbook file written from the given lines (tab between address and content).</summary>
        public Workbook Open(string name, params string[] cells)
        {
            var path = Path.Combine(Folder, name);
            File.WriteAllLines(path, cells);
            return Host.Application.Workbooks.Open(path);
        }

        /// <summary>A new workbook with the given cells, calculated, its results in.</summary>
        public Worksheet Sheet(params string[] cells)
        {
            var sheet = (Worksheet)Open("book" + ++_books + ".txt", cells).Worksheets[1];
            sheet.Calculate();
            Wait();
            return sheet;
        }

        /// <summary>Signs in at the web API as the sign-in window does, and stores the session.</summary>
        internal static void SignIn(string user = User, string password = Password)
        {
            var response = Application.CurrentApiRequestHandler.LogIn(user, password, Application, new ApiClient.ApiProcess(Application, (string)null)).Result;
            Application.UserAuthentication.AuthenticateUser(user, response.WrappedData.Token);
        }

        public void Wait() => Host.WaitUntilIdle(TimeSpan.FromSeconds(60), TimeSpan.FromMilliseconds(700));

        /// <summary>Works the main thread until the condition holds (or 20 seconds pass).</summary>
        public bool WaitFor(Func<bool> condition)
        {
            var end = DateTime.UtcNow.AddSeconds(20);
            while (!condition() && DateTime.UtcNow < end)
            {
                Host.WaitUntilIdle(TimeSpan.FromMilliseconds(50), TimeSpan.FromMilliseconds(50));
            }
            return condition();
        }

        public void Dispose()
        {
            Host.UnloadAddIns();
            Server.Stop();
        }
    }

    [CollectionDefinition("AddIn")]
    public class AddInCollection : ICollectionFixture<AddInFixture>
    {
    }
}
