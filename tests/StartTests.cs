using Xunit;

namespace RalvoNor.Addin.Excel.Tests
{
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
            Assert.True(application.UserAuthentication.UserIsAuthenticated);
            Assert.Equal(AddInFixture.User, application.UserAuthentication.UserEmail);
            Assert.Equal(_fixture.RootUrl + "/", application.CurrentApplicationConfig.FullTrunkUrl);

            var book = _fixture.Open("start.txt", "A1\t=IS_Sector(\"AAPL\")");
            Assert.True(application.ActiveBooks.IsBookActivated("start.txt"));
            application.FactCache.AddWorkbookToCache("start.txt");
            application.FactCache.AddItemForBook("start.txt", "key", 1.0);
            Assert.Equal(1.0, application.FactCache.GetItemForBook("start.txt", "key"));

            book.Close();
            Assert.False(application.ActiveBooks.IsBookActivated("start.txt"));
            Assert.Null(application.FactCache.GetItemForBook("start.txt", "key"));
        }
    }
}
