/*
 * Defines the shared vocabulary the add-in uses to classify API failures, authentication outcomes,
 * fact parameter problems and fact value kinds. It also declares a read-only contract for fact
 * results and a class of argument help strings. Some enum members carry a DescriptionAttribute,
 * which can be read through reflection as a display label separate from the member name. Nothing
 * here holds state or runs logic; other code only references these types and constants.
 */
namespace RalvoNor.Addin.Excel.ApiClient
{
    /// <summary>
    /// Every value is set explicitly, starting at 0. Exception is therefore the default value, so
    /// an uninitialised field of this type reads as Exception.
    /// </summary>
    internal enum ApiErrorCodesEnum
    {
        Exception = 0,

        AccountExpired = 1,

        InvalidToken = 2,
    }
}

namespace RalvoNor.Addin.Excel.ApiClient
{
    /// <summary>
    /// Failed has value 0, so a default or unset value of this type is Failed. Values run
    /// consecutively from 0 to 9, and the attributes give the text for each member that has one.
    /// </summary>
    internal enum ApiErrorTypeEnum
    {
        [global::System.ComponentModel.DescriptionAttribute("Failed")]
        Failed = 0,

        [global::System.ComponentModel.DescriptionAttribute("Cannot Connect To Server - Please Wait and Try Again")]
        UnableToConnect = 1,

        [global::System.ComponentModel.DescriptionAttribute("Bad Response From Web Server")]
        BadResponse = 2,

        [global::System.ComponentModel.DescriptionAttribute("Awaiting User Input...")]
        WaitingForUser = 3,

        [global::System.ComponentModel.DescriptionAttribute("User Not Authenticated")]
        UserNotAuthenticated = 4,

        [global::System.ComponentModel.DescriptionAttribute("Badly Formatted Date")]
        BadDateFormat = 5,

        [global::System.ComponentModel.DescriptionAttribute("Task Cancelled")]
        TaskCancelled = 6,

        /// <summary>
        /// The member name and its label differ, so code that shows the description displays
        /// "Refresh Required" rather than anything derived from OnOpeningRecalc.
        /// </summary>
        [global::System.ComponentModel.DescriptionAttribute("Refresh Required")]
        OnOpeningRecalc = 7,

        [global::System.ComponentModel.DescriptionAttribute("Null ExcelReference")]
        NullExcelReference = 8,

        /// <summary>
        /// This member has no DescriptionAttribute, so a reflection lookup for its description
        /// finds no attribute to read.
        /// </summary>
        UseLocalisedWebApiMessage = 9,
    }
}

namespace RalvoNor.Addin.Excel.Authentication
{
    /// <summary>
    /// Ok is 0 and is therefore the default value of this type.
    /// </summary>
    internal enum AuthenticationResponseStatusEnum
    {
        Ok = 0,

        Failed = 1,

        NewToken = 2,
    }
}

namespace RalvoNor.Addin.Excel.Facts
{
    /// <summary>
    /// Values are fixed explicitly and run consecutively from 42 to 50, with no member at 0. A
    /// default value of this type is therefore 0, which Enum.IsDefined reports as not defined. Only
    /// DependentFunction, InvalidQuarter and InvalidDay carry a description label.
    /// </summary>
    internal enum FactParameterErrorsEnum
    {
        ExcelErrorNA = 42,

        WhiteSpace = 43,

        Mandatory = 44,

        DefaultDate = 45,

        InvalidDate = 46,

        /// <summary>
        /// The label differs from the member name, so displayed text comes from the attribute and
        /// not from DependentFunction.
        /// </summary>
        [global::System.ComponentModel.DescriptionAttribute("LoadingReferencedFact...")]
        DependentFunction = 47,

        ReferencedFactWithErrors = 48,

        /// <summary>
        /// The escaped \' is a plain apostrophe in the resulting text, so the label reads QX'YY.
        /// </summary>
        [global::System.ComponentModel.DescriptionAttribute("Quarter must be formatted QX\'YY")]
        InvalidQuarter = 49,

        [global::System.ComponentModel.DescriptionAttribute("Days must be an Integer")]
        InvalidDay = 50,
    }
}

namespace RalvoNor.Addin.Excel.Facts
{
    /// <summary>
    /// Double has value 0, so a default or unset value of this type is Double. Values are explicit
    /// and consecutive from 0 to 10, so adding a member in the middle would shift nothing, but
    /// reusing a number would.
    /// </summary>
    internal enum FactResponseTypeEnum
    {
        Double = 0,

        Date = 1,

        String = 2,

        Dollarvalue = 3,

        Price = 4,

        Percent = 5,

        HyperlinkImage = 6,

        Score = 7,

        Shares = 8,

        Array = 9,

        Hyperlink = 10,
    }
}

namespace RalvoNor.Addin.Excel.Facts
{
    /// <summary>
    /// Every member is a getter or a method, so through this interface a response can be read but
    /// not changed. Value is typed as object, so its runtime type is not fixed here; Type is the
    /// member that names which kind of fact value it is.
    /// </summary>
    internal interface IFactResponse
    {
        global::System.String RequestId
        {
            get;
        }

        object Value
        {
            get;
        }

        global::System.String Error
        {
            get;
        }

        global::RalvoNor.Addin.Excel.Facts.FactResponseTypeEnum Type
        {
            get;
        }

        /// <summary>
        /// Declared with an object return and no parameters, so the interface places no constraint
        /// on what an implementation returns.
        /// </summary>
        object WrapMe();
    }
}

namespace RalvoNor.Addin.Excel.Facts.UDFDefinitions
{
    /// <summary>
    /// The constants are internal, so they are visible only inside this assembly. Because they are
    /// const, their text is copied into each place that uses them when that code is compiled.
    /// </summary>
    internal static class ArgumentDescriptionConstants
    {
        /// <summary>
        /// Concatenating two literals with + is still a constant expression, so the joined string
        /// is built at compile time. Each \" places a double-quote character in the text, so the
        /// example appears as "MFST" in quotes.
        /// </summary>
        internal const global::System.String TickerDescription = "Enter the Ticker of the Stock Symbol - if entering directly in the formula ente" +
            "r with quotes, i.e. \"MFST\"";

        internal const global::System.String TxnTypesDescription = "Enter \"P\" for Buy, \"S\" for Sell, \"M\" for Ex-Sell - you can also combine letters" +
            ", i.e. \"PM\", \"SM\"";

        internal const global::System.String TenB5Description = "Enter \"I\" to include 10b5-1 transactions, \"E\" to exclude 10b5-1 transactions, " +
            "\"O\" for only 10b5-1 transactions";

        internal const global::System.String InsiderTypesDescription = "Enter \"ALL\" for all insiders, \"CEO\", \"CFO\", \"OFF\" for Officers, \"DIR\" for" +
            " Directors, \"OWN\" for 10% Owners, \"OTH\" for Other - this is based on the posit" +
            "ion types selected in the source Form 4 filing. To enter multiple add as \"CEO," +
            "CFO\"";

        internal const global::System.String NonDiscretionary = "Enter \"I\" to include these transactions, \"E\" to exclude them - Non-Discretionar" +
            "y transactions include expiring options, margin- and divorce-related transaction" +
            "s";

        internal const global::System.String StartDate = "Enter \"YYYY-MM-DD\" or reference a cell with a date - this is the start date of the ran" +
            "ge for your total";

        internal const global::System.String EndDate = "Enter \"YYYY-MM-DD\" or reference a cell with a date - this is the end date of your rang" +
            "e - leave blank to use yesterday\'s date";

        internal const global::System.String BriefType = "Enter \"AS\" - Actionable Sell, \"IS\" - Info Sell, \"AB\" - Actionable Buy, \"IB\" - Info Bu" +
            "y. To enter multiple add as \"AS, IS\"";

        internal const global::System.String Days = "Enter the number of Days to look back for activity";

        internal const global::System.String MinimumTriggers = "Enter the Minimum Triggers - this can be left blank which will default to 1 Trig" +
            "ger";

        internal const global::System.String Order = "Enter \"D\" to order by Date (most recent first), \"P\" to order by Priority - default i" +
            "s Date";

        /// <summary>
        /// Unlike most entries, this text is a single literal with no concatenation, but the \"
        /// escapes work the same way.
        /// </summary>
        internal const global::System.String Timeframe = "Enter \"6M\" for 6-month, \"1Y\" for 1-year, \"2Y\", \"3Y\", \"5Y\", \"10Y\", \"2004\" for Since 2004";

        internal const global::System.String RptCik = "Enter the ID of the Insider or Fund - see Help Docs for more on where to find this value o" +
            "n Quillon";

        internal const global::System.String Quarter = "Enter Quarter of the desired period - must be input as \"QX\'YY\"";

        internal const global::System.String CeoCfoAcc = "Enter \"CEO\", \"CFO\", \"ACC\" for accountant";

        internal const global::System.String CurrentPrior = "Enter \"C\" for Current, \"P\" for Prior - defaults to Current";

        internal const global::System.String Interim = "Enter \"I\" to include Interim Hire Types, \"E\" to exclude Interim Hire Types";

        internal const global::System.String ScreenId = "Enter the ID of your Screen - see Help Docs for more on where to find this value on Quil" +
            "lon";

        /// <summary>
        /// The text names the values 4, 8 and 20, but it is only a description and does not check
        /// the input.
        /// </summary>
        internal const global::System.String QuarterlyPeriods = "Enter as either 4, 8, 20 - it only looks back from the current quarter";

        internal const global::System.String FundType = "Enter \"H\" for Hedge Fund, \"M\" for Mutual Fund, \"A\" for Advisor, \"ALL\" for All 13F Fi" +
            "lers; Fund types can be combined, i.e. HA would be Hedge + Advisors";

        internal const global::System.String Sfid = "Enter the ID of your SuperFund - see Help Docs for more on where to find this value";

        internal const global::System.String ChangeType = "Enter \"U\" for Unusual Risk Factors, \"J\" for Jaccard Similarity Risk Factors, \"N\" " +
            "for New Risk Factors, \"C\" for Significant Change Risk Factors, \"NC\" for New + " +
            "Changed Risk Factors, \"ALL\" for count of All Risk Factors in the Filing (this i" +
            "s default)";

        internal const global::System.String MaxNumberEvents = "Enter the maximum number of events to be returned, will return the most recent ev" +
            "ent first";

        internal const global::System.String ClassType = "The type of holding: enter \"e\" for Equity(default); \"p\" for Put; \"c\" for Call.";

        internal const global::System.String MinPctPort = "The minimum amount of the fund must own to be included in the count - express as an i" +
            "nteger.";

        internal const global::System.String Date = "Enter \"YYYY-MM-DD\" or reference a cell with a date - the formula will reference thi" +
            "s date.";

        internal const global::System.String EvCodes = "Enter the number of the EVcode, enter multiple within quotes, i.e. \"104, 204\" - s" +
            "ee help docs.";

        internal const global::System.String AppPrefId = "Enter the number of the AppPrefID - see help docs.";

        internal const global::System.String Duplicates = "Enter \"I\" to include duplicate tickers in the results; \"E\" to exclude duplicates.";

        internal const global::System.String OutputColumns = "Enter \"A\" to sort companies alpha by ticker (default); \"C\" to sort by most recent di" +
            "sclosure date at the top.";

        internal const global::System.String Year = "Enter as 2017 or reference a cell with a year - the formula will reference this yea" +
            "r.";

        /// <summary>
        /// This is the last constant in the class. Renaming any of these constants breaks every
        /// reference to it; editing the text changes only the wording.
        /// </summary>
        internal const global::System.String SearchId = "Enter the ID of your inFilings Search - see Help Docs for more on where to find this" +
            " value.";
    }
}
