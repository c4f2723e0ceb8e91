/*
 * Pins down how API results become cell contents. It checks how ReturnHelper maps each kind of
 * result or error to a cell value, how WrapMe converts a JSON fact response according to its type
 * field, and how array answers are ordered. It also checks how bad arguments are reported without
 * sending a request, and how fact names map to ids. Some tests calculate real formulas through the
 * fixture's host and a local endpoint, while others call the static helpers directly with
 * hand-built inputs.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using ExcelDna.Integration;
using Newtonsoft.Json;
using RalvoNor.Addin.Excel.ApiClient;
using RalvoNor.Addin.Excel.Facts;
using RalvoNor.Addin.Excel.Facts.UDFDefinitions;
using RalvoNor.Addin.Excel.Properties;
using Xunit;

namespace RalvoNor.Addin.Excel.Tests
{
    /// <summary>The rules the worksheet functions rest on.</summary>
    [Collection("AddIn")]
    public class FunctionRuleTests
    {
        private readonly AddInFixture _fixture;

        public FunctionRuleTests(AddInFixture fixture)
        {
            _fixture = fixture;
        }

        /// <summary>
        /// Builds a FactStandardResponse from a JSON literal, so WrapMe can be exercised without a
        /// server.
        /// </summary>
        private static FactStandardResponse Response(string json) => JsonConvert.DeserializeObject<FactStandardResponse>(json);

        [Fact]
        public void ReturnHelperTurnsEachResultIntoTheCellValue()
        {
            // A dependent-function parameter error yields a loading text rather than an error
            // message.
            Assert.Equal("LoadingReferencedFact...", FactUdf.ReturnHelper(FactParameterErrorsEnum.DependentFunction));
            Assert.Equal("User Not Authenticated", FactUdf.ReturnHelper(ApiErrorTypeEnum.UserNotAuthenticated));
            // With UseLocalisedWebApiMessage, the server's message is shown as it came. When the
            // server gave none, the next line shows that the resource fallback text is used.
            Assert.Equal("from the server", FactUdf.ReturnHelper(new ApiProcessError(new ApiErrorResponse { Message = "from the server" }, ApiErrorTypeEnum.UseLocalisedWebApiMessage)));
            Assert.Equal(Resources.UdfFailedNoMessageProvided, FactUdf.ReturnHelper(new ApiProcessError(new ApiErrorResponse(), ApiErrorTypeEnum.UseLocalisedWebApiMessage)));
            // UnableToConnect gets its own fixed text, whatever the error response holds.
            Assert.Equal("Cannot Connect To Server - Please Wait and Try Again", FactUdf.ReturnHelper(new ApiProcessError(new ApiErrorResponse(), ApiErrorTypeEnum.UnableToConnect)));
            // Parameter errors share one prefix. A parameter's key is capitalised, so "ticker"
            // becomes "Ticker", and is followed by the "is" resource and the enum name. A bad
            // quarter gets its own sentence instead, and entries are joined by "; ".
            Assert.Equal(Resources.UdfErrors + "Ticker" + Resources.UdfErrorIs + "Mandatory; Quarter must be formatted QX'YY",
                FactUdf.ReturnHelper(new Dictionary<string, FactParameterErrorsEnum> { ["ticker"] = FactParameterErrorsEnum.Mandatory, ["quarter"] = FactParameterErrorsEnum.InvalidQuarter }));
            // Excel's #N/A is taken to mean the fact is still loading.
            Assert.Equal(Resources.FactLoadingMessage, FactUdf.ReturnHelper(ExcelError.ExcelErrorNA));
            // A wrapper with error text shows that text. A null value with no error, or an empty
            // string, falls to the unexpected-result text.
            Assert.Equal("no data", FactUdf.ReturnHelper(new ApiRequestTypeWrapper<object>(null, "no data")));
            Assert.Equal(Resources.UdfUnexpectedResult, FactUdf.ReturnHelper(new ApiRequestTypeWrapper<object>(null)));
            Assert.Equal(Resources.UdfUnexpectedResult, FactUdf.ReturnHelper(new ApiRequestTypeWrapper<string>("")));
            // Numbers and dates pass through as typed values, so Excel can format them.
            Assert.Equal(2.5, FactUdf.ReturnHelper(new ApiRequestTypeWrapper<double>(2.5, FactResponseTypeEnum.Price)));
            Assert.Equal(new DateTime(2024, 3, 5), FactUdf.ReturnHelper(new ApiRequestTypeWrapper<DateTime>(new DateTime(2024, 3, 5), FactResponseTypeEnum.Date)));
            Assert.Equal("text", FactUdf.ReturnHelper(new ApiRequestTypeWrapper<TextFactResponse>(new TextFactResponse { TextValue = "text" })));
            // An image response gives an empty string as the cell value.
            Assert.Equal("", FactUdf.ReturnHelper(new ApiRequestTypeWrapper<HyperlinkedImageFactResponse>(new HyperlinkedImageFactResponse())));
            // A wrapped type with no handling gives the unexpected-type text followed by the
            // type's short name, here "Int32".
            Assert.Equal(Resources.UdfUnexpectedReturnType + "Int32", FactUdf.ReturnHelper(new ApiRequestTypeWrapper<int>(1)));
            // Any other exception shows only "Failed", never its message ("lost").
            Assert.Equal("Failed", FactUdf.ReturnHelper(new InvalidOperationException("lost")));
        }

        [Fact]
        public void WrapMeConvertsEachResponseType()
        {
            // When the response carries an error field, WrapMe puts it in ErrorData.
            Assert.Equal("no data", Response(@"{""requestId"":""r"",""error"":""no data""}").WrapMe().ErrorData);
            Assert.Equal("AAPL", Response(@"{""value"":""AAPL"",""type"":""String""}").WrapMe().WrappedData.TextValue);
            var price = Response(@"{""value"":12.5,""type"":""Price""}").WrapMe();
            Assert.Equal(12.5, price.WrappedData);
            Assert.Equal(FactResponseTypeEnum.Price, price.FormatType);
            // A year-month-day date parses to a DateTime. "05/03/2024" gives a BadDateFormat error
            // object instead of a value.
            Assert.Equal(new DateTime(2024, 3, 5), Response(@"{""value"":""2024-03-05"",""type"":""Date""}").WrapMe().WrappedData);
            Assert.Equal(ApiErrorTypeEnum.BadDateFormat, ((ApiProcessError)Response(@"{""value"":""05/03/2024"",""type"":""Date""}").WrapMe()).PluginErrorType);
            // A non-numeric value for the numeric Shares type is reported as BadResponse.
            Assert.Equal(ApiErrorTypeEnum.BadResponse, ((ApiProcessError)Response(@"{""value"":""many"",""type"":""Shares""}").WrapMe()).PluginErrorType);
            Assert.Equal("https://img", Response(@"{""value"":{""base64"":""AA=="",""href"":""https://img""},""type"":""HyperlinkImage""}").WrapMe().WrappedData.ImageHyperlink);
            // The hyperlink's inner type is Double, so its name 3 becomes the number 3.0 as the
            // display name.
            var link = Response(@"{""value"":{""location"":""https://doc"",""type"":""Double"",""name"":3},""type"":""Hyperlink""}").WrapMe().WrappedData;
            Assert.Equal("https://doc", link.LinkUri);
            Assert.Equal(3.0, link.DisplayName);
            // Rows are keyed by each column's col_name, and RowsObject is a two-dimensional array
            // indexed [row, column].
            var array = Response(@"{""value"":{""columns"":[{""col_name"":""t"",""col_type"":""String"",""col_seq"":0}],""rows"":[{""t"":""X"",""sequence"":1}]},""type"":""Array""}").WrapMe().WrappedData;
            Assert.Equal("X", array.RowsObject[0, 0]);
        }

        [Fact]
        public void ArrayRowsFollowTheirSequenceAndColumnsTheirColSeq()
        {
            // Columns are listed out of col_seq order and rows out of sequence order, so the
            // asserts below prove both get sorted.
            var array = new ArrayFactResponse(@"{""columns"":[
                {""col_name"":""date"",""col_type"":""Date"",""col_seq"":2},
                {""col_name"":""ticker"",""col_type"":""String"",""col_seq"":0},
                {""col_name"":""price"",""col_type"":""Price"",""col_seq"":1}],
                ""rows"":[
                {""ticker"":""B"",""price"":""n/a"",""date"":""2024-1-5"",""sequence"":2},
                {""ticker"":""A"",""price"":""1.5"",""date"":""2024-01-05"",""sequence"":1}]}").Deserialize();
            var rows = array.RowsObject;
            // The row with sequence 1 comes first, and columns follow col_seq: ticker is 0, price
            // is 1 and date is 2. "1.5" becomes the double 1.5 because the column type is Price.
            Assert.Equal("A", rows[0, 0]);
            Assert.Equal(1.5, rows[0, 1]);
            Assert.Equal(new DateTime(2024, 1, 5), rows[0, 2]);
            Assert.Equal("B", rows[1, 0]);
            // A value that fails conversion becomes a message in its cell instead of throwing.
            // "n/a" as a Price gives the conversion message, and "2024-1-5", lacking zero padding,
            // gives the bad-date text with the value appended.
            Assert.Equal(Resources.HyperlinkFactResponseUnableToConvertMessage, rows[1, 1]);
            Assert.Equal("Empty or badly formatted date: 2024-1-5", rows[1, 2]);
            // An answer with no columns makes Deserialize throw a plain Exception.
            Assert.Throws<Exception>(() => new ArrayFactResponse(@"{""columns"":[],""rows"":[]}").Deserialize());
        }

        [Fact]
        public void BadArgumentsShowTheirErrorWithoutARequest()
        {
            // Each formula breaks one argument rule. B5 holds 0 so that A5 passes a zero date by
            // reference.
            var book = _fixture.Open("arguments.txt",
                "A1\t=IS_MarketCap(\"\")",
                "A2\t=IS_BuybackQtrValue(\"AAPL\",\"Q5'19\")",
                "A3\t=IS_MarketCap(\"AAPL\",\"not a date\")",
                "A4\t=IS_BuybackRecentAuth(\"AAPL\",\"1.5\")",
                "B5\t0",
                "A5\t=IS_MarketCap(\"AAPL\",B5)");
            var sheet = (Microsoft.Office.Interop.Excel.Worksheet)book.Worksheets[1];
            sheet.Calculate();
            string Error(string parameter, string error) => Resources.UdfErrors + parameter + Resources.UdfErrorIs + error;
            Assert.Equal(Error("Ticker", "Mandatory"), sheet.GetRange("A1").Value);
            // A quarter of Q5 is rejected with its own sentence, without the "is" form.
            Assert.Equal(Resources.UdfErrors + "Quarter must be formatted QX'YY", sheet.GetRange("A2").Value);
            Assert.Equal(Error("Date", "InvalidDate"), sheet.GetRange("A3").Value);
            // "1.5" is refused because days must be a whole number.
            Assert.Equal(Resources.UdfErrors + "Days must be an Integer", sheet.GetRange("A4").Value);
            // A zero date from a cell is reported as DefaultDate, not InvalidDate.
            Assert.Equal(Error("Date", "DefaultDate"), sheet.GetRange("A5").Value);
            // No pending topics proves none of these cells started a request.
            Assert.False(_fixture.Host.HasPendingTopics);
            book.Close();

            // Only an error text counts as a referenced fact's errors, not any text with " is ".
            Assert.Matches(FactUdf.FactErrorMessageRegex, "Ticker is Mandatory");
            Assert.DoesNotMatch(FactUdf.FactErrorMessageRegex, "What is new");
        }

        [Fact]
        public void ABatchAnswerThatDoesNotFitItsRequestsFailsTheirCells()
        {
            using (var endpoint = new TestEndpoint())
            using (endpoint.AsRootUrl())
            {
                // An empty results list, and then a result whose requestId matches no request,
                // both leave the cell showing "Failed".
                endpoint.Body = @"{""results"":[]}";
                Assert.Equal("Failed", _fixture.Sheet("A1\t=IS_Sector(\"AAPL\")").GetRange("A1").Value);
                endpoint.Body = @"{""results"":[{""requestId"":""another"",""value"":""X"",""type"":""String""}]}";
                Assert.Equal("Failed", _fixture.Sheet("A1\t=IS_Sector(\"MSFT\")").GetRange("A1").Value);
            }
        }

        [Fact]
        public void GetFactIdRefusesUnknownNamesAndNamesWithoutAnId()
        {
            // A known fact name maps to its numeric id.
            Assert.Equal(18, FactIdentities.GetFactId("FactBuybackLastDate"));
            // An unknown name throws InvalidEnumArgumentException, and its message is the
            // BadFactUdfName resource followed by the name.
            Assert.Equal(Resources.BadFactUdfName + "FactNothing", Assert.Throws<InvalidEnumArgumentException>(() => FactIdentities.GetFactId("FactNothing")).Message);
            // "9999" throws too, with the NoIdForFactUdfName resource followed by the value.
            Assert.Equal(Resources.NoIdForFactUdfName + "9999", Assert.Throws<InvalidEnumArgumentException>(() => FactIdentities.GetFactId("9999")).Message);
        }
    }
}
