/*
 * Calculates one formula per data area through the fixture's host. It checks the value written to
 * the cell and, where the function sets one, the number format or the hyperlink. Array functions
 * are checked across their whole range, including how an entered array shrinks when the cell it
 * reads changes.
 */
using System.Linq;
using Microsoft.Office.Interop.Excel;
using Xunit;

namespace RalvoNor.Addin.Excel.Tests
{
    /// <summary>One worksheet function of each data area, answered with the web API stand-in's data.</summary>
    [Collection("AddIn")]
    public class FunctionTests
    {
        private readonly AddInFixture _fixture;

        public FunctionTests(AddInFixture fixture)
        {
            _fixture = fixture;
        }

        /// <summary>
        /// Each call builds a fresh sheet from tab-separated "address, content" lines, with the
        /// formula in A1, and returns that cell.
        /// </summary>
        private Range Cell(string formula) => _fixture.Sheet("A1\t" + formula).GetRange("A1");

        /// <summary>
        /// SingleOrDefault gives null when the cell has no link and throws when it has more than
        /// one.
        /// </summary>
        private static string Link(Range cell) => cell.Hyperlinks.Cast<string>().SingleOrDefault();

        [Fact]
        public void General()
        {
            var cell = Cell("=IS_MarketCap(\"AAPL\",\"2024-07-15\")");
            Assert.Equal(3229400000000d, cell.Value);
            // A whole-number currency format with an explicit locale code.
            Assert.Equal("[$$-409]#,##0", cell.NumberFormat);
        }

        [Fact]
        public void Insider()
        {
            var cell = Cell("=IS_CompanyScore(\"AAPL\")");
            Assert.Equal(7.4, cell.Value);
            Assert.Equal("#,##0.0", cell.NumberFormat);
        }

        [Fact]
        public void Buyback()
        {
            var cell = Cell("=IS_BuybackLastDate(\"AAPL\")");
            // Excel stores dates as OLE Automation serial numbers, so the expected date is
            // compared through ToOADate.
            Assert.Equal(new System.DateTime(2024, 8, 2).ToOADate(), cell.Value);
            Assert.Equal("mm/dd/yyyy;@", cell.NumberFormat);
        }

        [Fact]
        public void Atm()
        {
            Assert.Equal(742000000d, Cell("=IS_ATMQtrValue(\"AAPL\",\"Q3'24\")").Value);
        }

        [Fact]
        public void Fund()
        {
            var cell = Cell("=IS_FundName(\"1336528\")");
            Assert.Equal("Harbor Ridge Partners", cell.Value);
            Assert.Equal("https://research.example/fund/1336528", Link(cell));
        }

        [Fact]
        public void SuperFundWithTheDefaultClassType()
        {
            // Only three arguments are passed, so the class type falls back to its default.
            Assert.Equal(62400000d, Cell("=IS_SuperFundShares(\"AAPL\",\"501\",\"Q3'24\")").Value);
        }

        [Fact]
        public void ThirteenFScreenListFillsItsArray()
        {
            // The answer fills three columns (ticker, name, value) over three rows.
            var sheet = _fixture.Sheet("A1\t=IS_13FScreenList(\"7001\",\"Q3'24\")");
            Assert.Equal("NVDA", sheet.GetRange("A1").Value);
            Assert.Equal("NVIDIA Corporation", sheet.GetRange("B1").Value);
            Assert.Equal(61230000000d, sheet.GetRange("C1").Value);
            Assert.Equal("[$$-409]#,##0", sheet.GetRange("C1").NumberFormat);
            Assert.Equal("MSFT", sheet.GetRange("A3").Value);
            Assert.True(sheet.GetRange("A1").HasArray);
            // A used range ending at C3 shows nothing was written past the array.
            Assert.Equal("$A$1:$C$3", sheet.UsedRange.Address[true, true]);
        }

        [Fact]
        public void AnEnteredArrayIsResizedAgainWhenItsAnswerChangesSize()
        {
            // The apostrophe stores 7001 in E1 as text rather than a number.
            var sheet = _fixture.Sheet("E1\t'7001", "A1\t=IS_13FScreenList(E1,\"Q3'24\")");
            Assert.Equal("MSFT", sheet.GetRange("A3").Value);

            // A new id whose answer has two rows instead of three.
            sheet.GetRange("E1").Formula = "'7002";
            sheet.Calculate();
            // The answer arrives after Calculate returns, so the test waits before reading.
            _fixture.Wait();
            Assert.Equal("BRK.B", sheet.GetRange("A1").Value);
            Assert.Equal("JPM", sheet.GetRange("A2").Value);
            // The array is resized to two rows. A2 stays part of it, while A3 is emptied and no
            // longer belongs to the array.
            Assert.True(sheet.GetRange("A2").HasArray);
            Assert.Null(sheet.GetRange("A3").Value);
            Assert.False(sheet.GetRange("A3").HasArray);
        }

        [Fact]
        public void ManagementChange()
        {
            Assert.Equal("Jordan Avery", Cell("=IS_MgmtCeoCfoName(\"AAPL\",\"CEO\",\"C\")").Value);
        }

        [Fact]
        public void SecFilings()
        {
            var cell = Cell("=IS_Sec10KRiskFactors(\"AAPL\",\"ALL\",\"2023\")");
            Assert.Equal(54d, cell.Value);
            Assert.Equal("https://research.example/filings/AAPL/10-K/2023#risk-factors", Link(cell));
        }

        [Fact]
        public void ShortInterestAsOfADateInACell()
        {
            // B1 holds a date, so the function takes its date argument by reference.
            var sheet = _fixture.Sheet("B1\t2024-07-01", "A1\t=IS_ShortInterest(\"AAPL\",B1)");
            Assert.Equal(104220000d, sheet.GetRange("A1").Value);
        }

        [Fact]
        public void EarningsTranscript()
        {
            Assert.Equal("Positive", Cell("=IS_EarningsTranscriptSentiment(\"AAPL\",\"Q3'24\")").Value);
        }

        [Fact]
        public void ScreensTickerList()
        {
            var sheet = _fixture.Sheet("A1\t=IS_McScreenerListTickers(\"6301\",\"90\",\"D\",\"E\",\"A\")");
            Assert.Equal("ADBE", sheet.GetRange("A1").Value);
            Assert.Equal("ORCL", sheet.GetRange("A4").Value);
            // Date columns in a list are given the same date format as single date cells.
            Assert.Equal("mm/dd/yyyy;@", sheet.GetRange("B4").NumberFormat);
        }
    }
}
