/*
 * Supplies the description text for the add-in's worksheet functions as compile-time string
 * constants, one per function. The constants are grouped into regions by data area: insider
 * trading, management changes, fund holdings, SuperFunds, 13F screens, buybacks, prices and
 * company details, filings, saved searches, earnings transcripts, short interest and ATM
 * offerings. The class holds no state and has no methods, so nothing needs to be called or set up
 * before a constant is read. Every member is an internal const, so each value is fixed at compile
 * time and can appear wherever C# requires a constant expression, such as an attribute argument.
 * Several texts promise defaults and marker values (zero, a negative marker, -9999, New, Vacant),
 * so their wording should stay in step with what the matching function returns.
 */
namespace RalvoNor.Addin.Excel.Facts.UDFDefinitions;

/// <summary>
/// The class is static, so it can never be instantiated, and internal, so the texts are visible
/// only inside this assembly. The #region blocks only group members for readers and have no effect
/// on compiled code, so a constant can move between regions without changing behaviour.
/// </summary>
internal static class UdfDescriptionConstants
{
    #region Insiders
    /// <summary>
    /// Value, shares and price in this group describe one filtered set of transactions over a date
    /// range. The three texts are worded in parallel so that only the measure differs, and a change
    /// to the filter wording in one should be carried to the other two.
    /// </summary>
    internal const string InsiderCustomValue =
        "The dollar value of insider transactions at the company for the selected transaction types, specific insider positions and more for a defined date range.";

    internal const string InsiderCustomShares =
        "The total shares of insider transactions at the company for the selected transaction types, specific insider positions and more for a defined date range.";

    /// <summary>
    /// The price is value-weighted, not a mean of trade prices: trades of 10,000 shares at $40 and
    /// 30,000 shares at $60 give (400,000 + 1,800,000) / 40,000 = $55, whereas a simple mean of the
    /// two prices would be $50.
    /// </summary>
    internal const string InsiderCustomPrice =
        "The average price of insider transactions at the company for the selected transaction types, specific insider positions and more for a defined date range. Calculated using the total value divided by the total shares of the eligible transactions.";

    internal const string InsiderBriefTitle =
        "The title of Quarrystone's most recent research coverage for the company. The title should give an indication of the more nuanced types of activity and the potential valuation levels insiders are staking out.";

    /// <summary>
    /// The five labels listed are the full set of results this text promises, and each is judged
    /// against the company's own history rather than against other companies. The text and the
    /// function's outputs need to list the same labels.
    /// </summary>
    internal const string Insider10b5Level =
        "The current level of 10b5-1 Selling activity based on comparing the company's most recent rolling 90-day 10b5-1 activity versus the company's past history. Will return a values of: Well Above, Above, Average, Below and Well Below.";

    /// <summary>
    /// Unlike the value-weighted prices above, this is an unweighted mean, so trigger prices of
    /// $20, $30 and $40 give $30 whatever the share count of each sale.
    /// </summary>
    internal const string Insider10b5AvgTriggerPrice =
        "The average trigger-price based on a minimum number of 10b5-1 Trigger Sales in the period. Returns the simple average of all Trigger prices for the period.";

    /// <summary>
    /// Zero is the documented result for an empty period, so $0.00 here means no qualifying buys or
    /// sells rather than a traded price.
    /// </summary>
    internal const string InsiderOverallPrice =
        "The overall average insider buy/sell price for a specific period. No activity for the selected period will return as $0.00.";

    /// <summary>
    /// The three Event texts that follow describe the same matches: events from the user's
    /// pre-selected list inside an X-day lookback, reported as a count, a latest date or a list of
    /// names. The date and names variants also choose between recency and priority.
    /// </summary>
    internal const string InsiderEventCount =
        "The total count of your selected Unsual Events (like Cluster Buy, 10b5-1 Trigger, etc.) within the past X days.";

    internal const string InsiderEventRecentDate =
        "The date of the most recent Unusual Event (from your pre-defined list) within the past X days based on either the most recent Event or the highest priority Event. You can use this to also screen for Buyback and Management Change Events.";

    internal const string InsiderEventText =
        "The name(s) of your selected Unusual Events that occurred within the past X days based on the most recent Event or the highest priority Event.";

    /// <summary>
    /// The quarterly texts repeat the Custom wording with a single quarter in place of a free date
    /// range. Their price follows the same total-value-over-total-shares rule as the Custom price.
    /// </summary>
    internal const string InsiderQuarterlyValue =
        "The dollar value of insider transactions at the company for the selected transaction types, specific insider positions and more for a specific quarter.";

    internal const string InsiderQuarterlyShares =
        "The total shares of insider transactions at the company for the selected transaction types, specific insider positions and more for a specific quarter.";

    internal const string InsiderQuarterlyPrice =
        "The average price of insider transactions at the company for the selected transaction types, specific insider positions and more for a specific quarter. Calculated using the total value divided by the total shares of the eligible transactions.";

    /// <summary>
    /// These RptCik variants replace the position filters with an explicit list of insiders given
    /// in the formula. Value, shares and price still describe one set of transactions, so the price
    /// equals this value divided by the matching shares.
    /// </summary>
    internal const string InsiderRptCikCustomValue =
        "The dollar value of insider transactions at the company for the selected transaction types more for a defined date range, based on the specific Insiders (RPTCIKs) included in the formula.";

    internal const string InsiderRptCikCustomShares =
        "The total shares of insider transactions at the company for the selected transaction types and more for a defined date range, based on the specific Insiders (RPTCIKs) included in the formula.";

    internal const string InsiderRptCikCustomPrice =
        "The average price of insider transactions at the company for the selected transaction types and more for a defined date range, based on the specific Insiders (RPTCIKs) included in the formula. Calculated using the total value divided by the total shares.";

    /// <summary>
    /// The result counts appearances, not distinct screens: a company listed in four rows of one
    /// screen gives 4.
    /// </summary>
    internal const string TopTransCount =
        "The count of times a Company appears in a Top Transactions Screen. Create a Top Transaction screen to isolate specific insider behaviors and use this Formula to identify companies in your models.";

    /// <summary>
    /// The documented range starts at 0.3 rather than 0, with 10 as the most positive end, so a
    /// value below 0.3 lies outside what the text promises.
    /// </summary>
    internal const string CompanyScore =
        "The ranking of insider sentiment for a company on a scale of 0.3 to 10 (most positive). The Company Score is not recommended as a stand-alone metric as it misses some of the more nuanced type of behaviors, particulary on the selling side.";

    #endregion

    #region Management

    /// <summary>
    /// The sign carries meaning: 400 would mean 400 days in the role, and -30 a handover due in 30
    /// days. The text also promises the string Vacant instead of a number, so a result cell may
    /// hold either text or a number; the escaped quotes put literal quote marks into the shown
    /// text.
    /// </summary>
    internal const string MgmtCeoCfoTenure =
        "The tenure  in days) of the either the current or prior CEO/CFO/Accountant at the company. An upcoming change will be expressed as negative, i.e. -11 means there will be a change to a new CEO in 11 days. The function will return \"Vacant\" if vacant.";

    /// <summary>
    /// Current is the stated default when the Current or Prior choice is left out.
    /// </summary>
    internal const string MgmtCeoCfoName =
        "The name of the Current or Prior CEO/CFO/Accountant at the company. The function will return Vacant if the position is vacant. The function will default to Current.";

    /// <summary>
    /// The Hire and Departure groups each give a type, an effective date and a disclosure date for
    /// the latest event disclosed inside X days. The window is measured on disclosure, so a hire
    /// disclosed 10 days ago but effective in 20 days still falls inside a 30-day lookback.
    /// </summary>
    internal const string MgmtCeoCfoHireType =
        "The type of Hire for the Current or Prior CEO/CFO/Accountant at the company disclosed within the prior X days. See Help Docs for the specific hire types. If multiple \"Hires\" were disclosed within X Days, it returns the most recent HIre type.";

    internal const string MgmtCeoCfoHireEffDate =
        "The effective date of the most recent CEO/CFO/Accountant Hire at the company disclosed within the prior X days.";

    internal const string MgmtCeoCfoHireDiscDate =
        "The disclosure date of the most recent CEO/CFO/Accountant Hire at the company disclosed within the prior X days.";

    internal const string MgmtCeoCfoDepartType =
        "The type of Departure of the most recent CEO/CFO/Accountant at the company disclosed within the prior X days. See Help Docs for the specific departure types. If multiple Depatures were disclosed within X Days, it returns the most recent Departure type.";

    internal const string MgmtCeoCfoDepartEffDate =
        "The effective date of the most recent CEO/CFO/Accountant Departure at the company disclosed within the prior X days.";

    internal const string MgmtCeoCfoDepartDiscDate =
        "The disclosure date of the most recent CEO/CFO/Accountant Departure at the company disclosed within the prior X days.";

    /// <summary>
    /// This is a plain count over the lookback: two CFO hires in the past 365 days give 2 with X =
    /// 365.
    /// </summary>
    internal const string MgmtCeoCfoHires =
        "The number of hires of the selected type (CEO, CFO, Accountant) within the past X days";

    internal const string MgmtCeoCfoDepartures =
        "The number of departures of the selected type (CEO, CFO, Accountant) within the past X days.";

    /// <summary>
    /// These three short texts cover the CEO and CFO roles, and the performance text covers the
    /// prior CEO role only.
    /// </summary>
    internal const string MgmtCeoCfoHireAge = "The Age of the Most Recent CEO / CFO Hire.";

    internal const string MgmtCeoCfoDepartAge = "The Age of the Recently Departed CEO / CFO.";

    internal const string MgmtCeoCfoHirePerform = "The Stock Change of the Insider's Prior CEO Role.";

    /// <summary>
    /// Director hires and departures are windowed on disclosure date, the same way as the CEO/CFO
    /// hire and departure texts.
    /// </summary>
    internal const string MgmtDirectorHires =
        "The number of new Director hires with Discloure Dates within the Days lookback.";

    internal const string MgmtDirectorDepartures =
        "The number of Director departures with Disclosure Dates within the Days lookback.";

    /// <summary>
    /// The counts and averages from here to the female count all cover the same population of
    /// currently active directors. For example, tenures of 100, 200 and 600 days give an average
    /// tenure of 300.
    /// </summary>
    internal const string MgmtActiveDirectors =
        "The number of active Directors on the company's Board of Directors.";

    /// <summary>
    /// This text and several later ones, such as the remaining-amount buyback texts, contain
    /// non-ASCII characters like a curly apostrophe or a dash, so the source file's encoding must
    /// keep them intact.
    /// </summary>
    internal const string MgmtAvgDirectorAge =
        "The average age of the active Directors on the company’s Board of Directors";

    internal const string MgmtAvgDirectorTenure =
        "The average tenure (in days) of the active directors on the company's board of directors.";

    internal const string MgmtActiveFemaleDirectors =
        "The total number of active directors on the company's Board of Directors who are female.";

    /// <summary>
    /// This works like the top-transaction count above, but for Management Change screens: each
    /// appearance of the company adds one.
    /// </summary>
    internal const string MgmtScreenCount =
        "The count of times a Company appears in a Management Change Screen. Create a Management Change screen to isolate specific Hires / Departures and use this Formula to identify companies in your models.";
    #endregion

    #region Management Insiders

    /// <summary>
    /// The RptCik texts in this region mirror the CEO/CFO ones, but for one insider named in the
    /// formula rather than for a role.
    /// </summary>
    internal const string MgmtRptCikPositionTitle = "Most Recent Position Title For Specific Insider.";
    internal const string MgmtRptCikName = "Insider's Name.";
    internal const string MgmtRptCikGender = "Insider's Gender.";
    internal const string MgmtRptCikHireType = "Most Recent Hire Type For Specific Insider.";

    internal const string MgmtRptCikHireEffDate = "Effective Date of the Most Recent Hire For Specific Insider Hire.";

    internal const string MgmtRptCikHireDiscDate = "Disclosure Date of the Most Recent For Specific Insider Hire.";

    internal const string MgmtRptCikDepartType = "Most Recent Departure Type For Specific Insider.";

    internal const string MgmtRptCikDepartEffDate =
        "Effective Date of the Most Recent Hire For Specific Insider Departure.";

    internal const string MgmtRptCikDepartDiscDate =
        "Disclosure Date of the Most Recent Hire For Specific Insider Departure.";

    internal const string MgmtRptCikDirector = "Is The Insider An Active Director At The Company.";

    /// <summary>
    /// Age is measured at the date argument, so an earlier date gives an equal or smaller age, and
    /// an omitted date falls back to today.
    /// </summary>
    internal const string MgmtRptCikAge =
        "The Age of the Insider based on the Date.  If no date is entered, then uses today as the date to calculate the age.";

    internal const string MgmtRptCikHirePerform = "The Stock Change of the Insider's Prior Role.";

    #endregion

    #region Institutional - 13F

    /// <summary>
    /// Value is shares times the quarter-end close: 200,000 shares at $25 give $5,000,000. It is
    /// not the fund's cost.
    /// </summary>
    internal const string FundValue =
        "The value of the company owned by the Fund calculated by taking the number of shares * the stock's close price on the quarter end.";

    /// <summary>
    /// The holding-type argument picks one of three kinds (equity, put or call), and each kind is
    /// counted separately for the same fund and company.
    /// </summary>
    internal const string FundShares =
        "The total shares of the company owned by the Fund for a given type of holding either equity, put or call holding.";

    /// <summary>
    /// Change is in raw shares here and in percent in the next text: a move from 100,000 to 150,000
    /// shares gives 50,000 and 50%. A new position has no prior amount to divide by, which is why
    /// both texts return the word New instead of a number.
    /// </summary>
    internal const string FundSharesChg =
        "The change in shares (actual shares not percentage) of the company owned by the Fund for a given type of holding equity, put or call holding. New holdings denoted by \"New\".";

    internal const string FundPercentChg =
        "The percent change in shares of a company owned by a Fund for a respective quarter. New holdings denoted by \"New\".";

    /// <summary>
    /// Buying 10,000 shares in a quarter whose average close is $40 gives $400,000. The average
    /// covers the whole quarter, which is why the text warns the figure can differ from the fund's
    /// real basis.
    /// </summary>
    internal const string FundEstBuySell =
        "The estimate of the value the Fund invested (when buying) or realized (when selling) during the quarter. Calculated by taking the share change * the average stock price during the quarter. It may be very different than the Fund's actual cost/sell basis.";

    /// <summary>
    /// Out and Port measure against different bases. Owning 1,000,000 shares of a company with
    /// 100,000,000 outstanding is 1% Out, while a $5,000,000 holding in a $100,000,000 13F filing
    /// is 5% Port.
    /// </summary>
    internal const string FundOut =
        "The percent shares outstanding a the fund owns in a given quarter for a given type of holding either equity, put or call holding type.";

    internal const string FundPort =
        "The percent portfolio the company is of the respective fund based on the total value of a Fund's 13F filing.";

    /// <summary>
    /// Buy and sell prices are estimated separately over the last X quarters, so a fund that only
    /// bought in that span has a buy estimate but no sell activity to price.
    /// </summary>
    internal const string FundAvgBuyPrice =
        "The estimated buy price for the Fund for buy activity over the last X quarters. This is an estimate and in some cases may be very different than a fund's actual cost / sell basis.";

    internal const string FundAvgSellPrice =
        "The estimated sell price for the Fund for sell activity over the last X quarters. This is an estimate and in some cases may be very different than a fund's actual cost / sell basis.";

    internal const string FundScreenEvents =
        "13F Screen Events highlight fund specific acivity based on 13F Screens and other proprietary algorithms. See the help box in the 13F Unusual Events column on the Inst Holders pages for specific definitions.";

    /// <summary>
    /// Because 13Fs lag the quarter end by about 45 days, the latest processed quarter can be one
    /// behind the current calendar quarter.
    /// </summary>
    internal const string FundAsOfQuarter =
        "The most recent quarter we've processed the fund's 13F. Recall that 13Fs are typically filed around 45 days after the quarter end.";

    internal const string FundName =
        "The name of the Fund; can be used to confirm you have the correct RPTCIK - includes a link to the Fund page on Quarrystone.";

    /// <summary>
    /// The key lists exactly three one-letter codes, so a further fund type would need a new code
    /// here and in what the function returns.
    /// </summary>
    internal const string FundType =
        "The type of fund as determined by our Research Team using the following key: H = Hedge, A = Advisor, M = Mutual";

    internal const string FundPercentOwnedByType =
        "The percentage of the company owned by the type of holder. Fund type is determined by our Research Team.";

    /// <summary>
    /// The minimum percent is a threshold on the fund's portfolio weight, not on its stake in the
    /// company. At a 5% minimum, a fund with 6% of its portfolio in the stock counts and one with
    /// 4% does not.
    /// </summary>
    internal const string FundCountOwnedByType =
        "The count of the respective type of fund where the company is a minimum percent of the fund's portfolio. You can use to show me the count of hedge funds that have 5%+ of their portfolio in NFLX.";

    #endregion

    #region SuperFunds

    /// <summary>
    /// The SuperFund texts mirror the single-fund ones, with each figure taken over the funds that
    /// make up the SuperFund for the quarter.
    /// </summary>
    internal const string SuperFundValue =
        "The total value of a company owned by a SuperFund for a respective quarter. Caculated by taking the shares owned * the close price on the quarter-end date.";

    internal const string SuperFundShares =
        "The total number of shares of a company owned by a SuperFund for a respective quarter.";

    internal const string SuperFundSharesChg =
        "The change in shares of a company owned by a SuperFund for a respective quarter. New holdings denoted by \"New\".";

    internal const string SuperFundPercentChg =
        "The percent change in shares of a company owned by a SuperFund for a respective quarter. New holdings denoted by \"New\".";

    internal const string SuperFundEstBuySell =
        "The estimate of the value the SuperFund invested (when buying) or realized (when selling) during the quarter. Calculated by taking the share change * the average stock price during the quarter. It may be very different than the SuperFund's actual basis.";

    internal const string SuperFundOut =
        "The percent of shares outstanding of a company owned by a SuperFund for a respective quarter.";

    internal const string SuperFundPort =
        "The percentage portfolio of a company owned by a SuperFund for a respective quarter.";

    internal const string SuperFundAvgBuyPrice =
        "The estimated buy price for the SuperFund for buy activity over the last X quarters. This is an estimate and in some cases may be very different than a fund's actual cost / sell basis.";

    internal const string SuperFundAvgSellPrice =
        "The estimated sell price for the SuperFund for sell activity over the last X quarters. This is an estimate and in some cases may be very different than a fund's actual cost / sell basis.";

    /// <summary>
    /// A SuperFund of 10 funds in which 2 sold out during the quarter reports 8 holders, while the
    /// total-funds text below still counts 10.
    /// </summary>
    internal const string SuperFundHolders =
        "The count of Funds within the SuperFund who owned shares for the respective quarter. Funds who liquidated their holdings during the quarter are NOT included in this total.";

    /// <summary>
    /// The roll-forward rule is half or more of the filers: a SuperFund of 20 funds moves to the
    /// next quarter once 10 of them have filed.
    /// </summary>
    internal const string SuperFundAsOfQuarter =
        "The quarter-end date the SuperFund information is based on. Funds file 13Fs quarterly and disclosures lag ~45 days after the quarter end. A SuperFund will update to the next quarter when 50%+ of the SuperFund's funds have filed.";

    internal const string SuperFundTotalFunds = "The total number of funds that make up the SuperFund.";

    internal const string SuperFundName =
        "The name of the SuperFund; can be used to confirm you have the correct ID - includes a link to the SuperFund page on Quarrystone.";

    #endregion

    #region 13F Screens

    /// <summary>
    /// Each 13F Screen text totals over every fund in the screen that holds the company.
    /// </summary>
    internal const string _13FScreenValue =
        "The total value of a company owned by all Funds appearing in a specific 13F Screen.";

    internal const string _13FScreenShares =
        "The total shares of a company owned by all Funds appearing in a specific 13F Screen.";

    internal const string _13FScreenSharesChg =
        "The total change in shares of a company bought/sold by all Funds appearing in a specific 13F Screen.";

    internal const string _13FScreenEstBuySell =
        "The total estimated value of a company bought / sold by all Funds appearing in a specific 13F Screen.";

    internal const string _13FScreenOut =
        "The total percent of shares outstanding of a company owned by all Funds appearing in a specific 13F Screen.";

    internal const string _13FScreenCount =
        "The total count of Funds associated with a company in a specific 13F Screen.";

    /// <summary>
    /// Names are capped at fifteen while the count above is not. A screen with 20 matching funds
    /// returns a count of 20 but lists only the first 15, comma-separated, in screen order.
    /// </summary>
    internal const string _13FScreenFundNames =
        "The names of the funds associated with a company in a specific 13F Screen. Funds are limited to the first fifteen in the screen and appear in the order of they 13F screen; funds are separated by commas.";

    /// <summary>
    /// This returns an array rather than a single value, so the result can overwrite neighbouring
    /// cells, as the text warns. The same warning appears in the Mgmt Screen list text.
    /// </summary>
    internal const string _13FScreenList =
        "EXPERIMENTAL - Will return a list of the companies within your 13F Screen - Returns an array and may overwrite your data.";

    internal const string _13FScreenName =
        "The name of the 13F Screen; can be use to confirms you have the correct ID - includes a link to the 13F Screen on Quarrystone.";

    #endregion

    #region Buybacks

    /// <summary>
    /// The last-buyback texts look at each company's own latest buyback quarter, so two companies'
    /// results can refer to different quarters.
    /// </summary>
    internal const string BuybackLastShares =
        "The number of shares bought in most recent quarterly buyback. The quarter referenced is specific to each company. For example, MSFT repurchased shares in Q3'16 while Company XYZ has not repurchased shares since Q1'14.";

    internal const string BuybackLastValue = "The dollar value bought in the most recent quarterly buyback.";

    internal const string BuybackLastAvgPrice =
        "The average price the company paid for shares in the most recent quarterly buyback.";

    internal const string BuybackLastOut =
        "The percentage of outstanding shares bought in the most recent quarterly buyback.";

    internal const string BuybackLastEvent =
        "The type of Unusual Event associated with the most recent quarterly buyback.";

    /// <summary>
    /// The result is text, not a date: a quarter number, an apostrophe and a two-digit year.
    /// </summary>
    internal const string BuybackLastQtr =
        "The estimated calendar quarter of the most recent quarterly buyback; returns in the format of QX'YY.";

    /// <summary>
    /// The processed quarter and the last buyback quarter can differ. A company processed for a
    /// quarter in which it bought nothing reports that quarter here but an earlier one in the
    /// previous text.
    /// </summary>
    internal const string BuybackLastProcessed =
        "The latest estimated calendar quarter (10K/10Q) that has been processed. This can include quarters where the company DOES NOT buy back shares.";

    /// <summary>
    /// Both remaining-amount texts use a negative marker for variable plans, so a negative result
    /// is a flag rather than an amount.
    /// </summary>
    internal const string BuybackLastAmountRemainOut =
        "The percentage of outstanding shares remaining on all open buyback plans for the company. Variable plans denoted using (–1).";

    internal const string BuybackLastAmountRemain =
        "The dollar value remaining on all open buyback plans for the company. Variable plans denoted using (–1).";

    /// <summary>
    /// The four-quarter average price is value over shares: $50,000,000 spent on 1,000,000 shares
    /// gives $50.
    /// </summary>
    internal const string Buyback4QtrShares = "The total shares repurchased within the latest four calendar quarters.";

    internal const string Buyback4QtrValue =
        "The total dollar value repurchased within the latest four calendar quarters.";

    internal const string Buyback4QtrAvgPrice =
        "The average price paid for all buyback purchases within the latest four calendar quarters.";

    internal const string BuybackRecentAuth =
        "The date of the most recent buyback plan authorization (either Initiation or Plan Increase) where the Days is the number of calendar days to look back. If no date is returned, there was no authorization within time period.";

    internal const string BuybackRecentAuthType =
        "The type of the most recent buyback authorization where X is the number of calendar days to look back. Can be either Buyback Plan Increase or Initiation.";

    internal const string BuybackRecentAuthDetails =
        "The details of the most recent buyback authorization where X is the number of calendar days to look back; used to provide context regarding the company’s buyback history and tendencies.";

    /// <summary>
    /// Zero is the documented result for a quarter without activity, so the average-price text
    /// reports 0 rather than a price when nothing was bought.
    /// </summary>
    internal const string BuybackQtrShares =
        "The number of shares bought back during the quarter referenced. Will return a 0 value if no buyback activity for the quarter.";

    internal const string BuybackQtrValue =
        "The dollar value bought back during the quarter referenced. Will return a 0 value if no buyback activity for the quarter.";

    internal const string BuybackQtrAvgPrice =
        "The average price the company paid for shares during the quarter referenced. Will return a 0 value if no buyback activity for the quarter.";

    internal const string BuybackQtrOut =
        "The percentage of outstanding shares bought in the quarter referenced. Will return a 0 value if no buyback activity for the quarter.";

    /// <summary>
    /// As a worked example, a $100M quarter returning 10% and a $25M quarter returning -20% give
    /// (100 × 10% + 25 × -20%) / 125 = 4%, where a simple mean would give -5%. Quarters less than
    /// 252 trading days old are left out.
    /// </summary>
    internal const string Buyback1YrReturn =
        "We take the average price of buyback for the quarter versus the close price 252 trading days (1-year) from the calendar quarter end that we estimate the buyback occurred. This allows us to calculate a return for each quarter. We then take the weighted average of all of the 1-year returns. So a quarter that has a $100M repurchase will have more weight than a quarter with a $25M repurchase. Only quarters that have the return length are eligible, so recent buyback activity would not be included in the total.";

    /// <summary>
    /// This compares the overall average buyback price with the latest close: an average of $40 and
    /// a close of $50 give a 25% change.
    /// </summary>
    internal const string BuybackOverallReturn =
        "The percentage change of the company’s average buyback price versus yesterday’s close.";

    /// <summary>
    /// This is the quarter-bounded version of the overall average below: it includes every buyback
    /// up to and including the referenced quarter and none after it.
    /// </summary>
    internal const string BuybackQtrOverallAvgPrice =
        "The overall average price the company paid for shares up until (and including) the quarter referenced.";

    internal const string BuybackOverallAvgPrice =
        "The overall average price the company the company has paid for shares since 2004.";

    /// <summary>
    /// A company buying 1,000,000 shares while its count outstanding falls by 250,000 has a ratio
    /// of 0.25. The value -9999 is a marker, not a ratio.
    /// </summary>
    internal const string BuybackEffRatio =
        "This metric measures the percentage of shares bought back that actually reduced the shares outstanding. A ratio of 0.50 means that for every two shares bought back, the shares outstanding was reduced by one; (-9999) indicates under review.";

    /// <summary>
    /// Completion is amount bought back over amount authorized: $900M used of $1,000M authorized
    /// gives 90%.
    /// </summary>
    internal const string BuybackCompRate =
        "This metric shows the percentage of the total buyback authorization that has been utilized. A value of 90% means that the company has bought back 90% of its buyback authorization since 2004. A lower completion rate is not necessarily a negative view.";

    internal const string BuybackLastDate =
        "Most Recent Buyback Disclosure: The disclosure date of the most recent quarterly buyback.";

    #endregion

    #region Company Prices

    /// <summary>
    /// Recent close is a single prior-day close, while the 52-week texts below use intraday highs
    /// and lows and the quarter texts use daily closes.
    /// </summary>
    internal const string RecentClosePrice = "The stock price close based on yesterday's close price.";

    internal const string CustomClosePrice =
        "The stock price close on any respective date. Our quote history goes back to January 1, 2004 for most companies (where applicable).";

    internal const string _52WeekHigh = "The 52-week high price for the company using intra-day activity.";

    internal const string _52WeekLow = "The 52-week low price for the company using intra-day activity.";

    /// <summary>
    /// The quarterly low uses closing prices, so it can be higher than an intraday low over the
    /// same days.
    /// </summary>
    internal const string LowQuarterPrice = "The low stock price close during the respective quarter.";

    /// <summary>
    /// A simple average gives each trading day equal weight: closes of $10, $11 and $12 give $11.
    /// </summary>
    internal const string AvgQuarterPrice = "The simple average of of the daily stock price closes for the quarter.";

    /// <summary>
    /// Price and shares are both taken as of the same date: a $20 close and 50,000,000 shares give
    /// $1,000,000,000.
    /// </summary>
    internal const string MarketCap =
        "The market cap calculated taking the stock price close on the respective date * shares outstanding as of the stock price date.";

    internal const string CompanyName = "The name of the company.";

    internal const string ResearchBriefId = "The Quarrystone ID of the Research Brief.";

    internal const string McScreenerListTickers =
        "EXPERIMENTAL - Will return a list of the companies within your Mgmt Screen - Returns an array and may overwrite your data.";

    internal const string Sector =
        "The sector for the company. We manually add sectors / industries to companies and generally follow the GICS structure.";

    internal const string Industry =
        "The specific industry for the company. We manually add sectors / industries to companies and generally follow the GICS structure.";

    /// <summary>
    /// The function returns short text codes rather than a true or false value, one for the
    /// watchlist and one for the coverage universe.
    /// </summary>
    internal const string WatchlistCoverage =
        "Returns \"WL\" if the company is on your Watchlist; \"Cov\" if the company is within your coverage universe.";

    #endregion

    #region SEC Filings

    internal const string SecCommentThread =
        "The filing date of the most recent SEC Comment thread; returns a link to the actual disclosure in chronological order.";

    /// <summary>
    /// The 10-K counts refer to a specific filing, while the matching 10-Q counts refer to the most
    /// recent one. Both count the selected change type.
    /// </summary>
    internal const string Sec10KRiskFactors =
        "The count of the selected change type of Risk Factors from a specific 10-K. The result is linked to the Risk Factor Section of the Filing Navigator on Quarrystone.";

    internal const string Sec10KFootnotes =
        "The count of the selected change type of Footnote from a specific 10-K. The result is linked to the Footnote Section of the Filing Navigator on Quarrystone.";

    /// <summary>
    /// Status is one of three labels, and the same three appear in the 10-Q status text.
    /// </summary>
    internal const string Sec10KStatus =
        "The filing processing status of a 10-K - will be one of the following Spot Approved (fully reviewed by our Analysts); Parse Approved or Unapproved. We generally review filings within minutes to hours of when they are filed with the SEC.";

    internal const string Sec10KDate =
        "The date of the most recent 10-K filing for the company. The result is linked to the filing on Quarrystone.";

    internal const string Sec10QRiskFactors =
        "The count of the selected change type of Risk Factors from the most recent 10-Q. The result is linked to the Risk Factor Section of the Filing Navigator on Quarrystone.";

    internal const string Sec10QFootnotes =
        "The count of the selected change type of Footnote from the most recent 10-Q. The result is linked to the Footnote Section of the Filing Navigator on Quarrystone.";

    internal const string Sec10QStatus =
        "The filing processing status of a 10-Q - will be one of the following Spot Approved (fully reviewed by our Analysts); Parse Approved or Unapproved. We generally review filings within minutes to hours of when they are filed with the SEC.";

    internal const string Sec10QDate =
        "The date of the most recent 10-Q filing for the company. The result is linked to the filing on Quarrystone.";

    #endregion

    #region SEC Search

    /// <summary>
    /// The ticker limit is optional in both search texts, and the result-count text also takes an
    /// optional day window.
    /// </summary>
    internal const string SecSearchRecentDate =
        "The date of the most recent result appearing in a specific Search; optional to be limited to a specific Ticker.";

    internal const string SecSearchNumberResults =
        "The number of results for a specific Search over an optional number of days; optional to be limited to a specific Ticker.";

    internal const string SecSearchName = "The name of a specific Search.";

    #endregion

    #region Earnings Transcripts

    internal const string EarningsTranscriptDate = "The date of the most recent Earnings Transcript.";

    /// <summary>
    /// Sentiment and challenging exchanges both fall back to the most recent transcript when the
    /// fiscal quarter is left out.
    /// </summary>
    internal const string EarningsTranscriptSentiment =
        "Overall sentiment of the Transcript. If FiscalQuarter is not specified it returns the most recent.";

    internal const string EarningsTranscriptChallengingExchanges =
        "Number of challenging exchanges in the Transcript. If FiscalQuarter is not specified it returns the most recent.";

    #endregion

    #region FINRA Short Interest

    internal const string ShortInterestDate =
        "The settlement date of the most recent Short Interest number.";

    /// <summary>
    /// Short-interest figures fall back to the most recent settlement when no date is given. Days
    /// to cover is conventionally short interest over average daily volume: 2,000,000 / 500,000 = 4
    /// days.
    /// </summary>
    internal const string ShortInterest =
        "Short Interest. If Date is not specified it returns the most recent.";

    internal const string ShortInterestAvgDailyVolume =
        "Average daily trading volume. If Date is not specified it returns the most recent.";

    internal const string ShortInterestDaysToCover =
        "Days to cover the short interest. If Date is not specified it returns the most recent.";

    internal const string ShortInterestPercentSharesOutstanding =
        "Short interest as a percent of shares outstanding. If Date is not specified it returns the most recent.";
    #endregion

    #region ATM Offerings
    /// <summary>
    /// The remaining-amount ATM texts look at the latest plan only, whereas the buyback ones total
    /// all open plans.
    /// </summary>
    internal const string AtmLastAmountRemainOut =
        "The percentage of outstanding shares remaining on the most recent ATM plan for the company. ";

    internal const string AtmLastAmountRemain =
        "The dollar value remaining on the most recent open ATM plan for the company. ";

    /// <summary>
    /// The quarterly ATM texts mirror the quarterly buyback ones but count shares sold: 500,000
    /// shares sold for $10,000,000 give an average price of $20.
    /// </summary>
    internal const string AtmQtrShares =
        "The number of shares sold during the quarter referenced. Will return a 0 value if no ATM activity for the quarter.";

    internal const string AtmQtrValue =
        "The dollar value sold during the quarter referenced. Will return a 0 value if no ATM activity for the quarter.";

    internal const string AtmQtrAvgPrice =
        "The average price the company sold shares at via ATM during the quarter referenced.";

    internal const string AtmQtrOut =
        "The percentage of outstanding shares Sold in the quarter referenced. Will return a 0 value if no ATM activity for the quarter.";
    #endregion
}
