/*
 * Builds one fact batch request from a batch of queued UDF calls, hands it to the application's
 * current API request handler, and maps UDF names to numeric fact ids. RunBatch walks the calls in
 * their stored order, picks a fact class by each call's FunctionName, builds it from the call's
 * RequestId and positional arguments, and awaits ProcessBatched on the finished batch.
 * FactUdfNameEnum is the shared key: RunBatch switches on it, FactIdLookup maps it to ids, and
 * GetFactId parses a name string into it before the lookup. A new fact therefore needs a member, a
 * switch case and a dictionary entry: without the case it is left out of batches, and without the
 * entry GetFactId throws.
 */
using System;
using System.Threading.Tasks;
using RalvoNor.Addin.Excel.Facts.UDFDefinitions.Insider;
using RalvoNor.Addin.Excel.Facts.UDFDefinitions.Buyback;
using RalvoNor.Addin.Excel.Facts.UDFDefinitions.SuperFund;
using RalvoNor.Addin.Excel.Facts.UDFDefinitions.Fund;
using RalvoNor.Addin.Excel.Facts.UDFDefinitions.General;
using RalvoNor.Addin.Excel.Facts.UDFDefinitions.MgmtChange;
using System.ComponentModel;
using RalvoNor.Addin.Excel.Facts.UDFDefinitions._13FScreen;
using RalvoNor.Addin.Excel.Facts.UDFDefinitions.Screens;
using RalvoNor.Addin.Excel.Properties;
using RalvoNor.Addin.Excel.Facts.UDFDefinitions.SecFilings;
using RalvoNor.Addin.Excel.Facts.UDFDefinitions.EarningsTranscript;
using RalvoNor.Addin.Excel.Facts.UDFDefinitions.ShortInterest;
using RalvoNor.Addin.Excel.Facts.UDFDefinitions.ATM;
using RalvoNor.Addin.Excel.ApiClient;
using System.Collections.Generic;

namespace RalvoNor.Addin.Excel.Facts.UDFDefinitions
{
    /// <summary>
    /// Holds no instance state: its members are constants, static methods, a static dictionary and
    /// nested enums. With no access modifier, the class is internal, so only code in this assembly
    /// can reach RunBatch and GetFactId.
    /// </summary>
    class FactIdentities
    {
        /// <summary>
        /// A compile-time constant, so code in this assembly that references it gets the literal
        /// copied in at build time; changing it means rebuilding those callers. Neither RunBatch
        /// nor GetFactId reads it.
        /// </summary>
        internal const string FundFactUDFCategory = "Verity Fund";
        /// <summary>
        /// Paired with the category constant above and inlined into callers the same way. It plays
        /// no part in building batches or resolving fact ids.
        /// </summary>
        internal const string FundFactUDFHelpTopic = "https://help.example/download.php?id=1195";

        /// <summary>
        /// Returns the handler's result unchanged and adds no handling of its own. T only flows
        /// into ProcessBatched&lt;T&gt; and the return type; nothing in the loop depends on it, so
        /// one method serves every IFactResponse type. An empty calls.Batch does not short-circuit:
        /// a request with no facts is still passed to the handler.
        /// </summary>
        internal static async Task<ApiRequestTypeWrapper<FactBatchResponse<T>>> RunBatch<T>
            (AsyncBatchUtil<T>.AsyncBatch calls, ApiProcess process) where T : IFactResponse
        {
            // BatchId is copied from the caller's ProcessId, so the request carries the same
            // identifier as the batch it was built from. Facts is only added to here, never
            // assigned, so FactBatchRequest must supply a non-null collection itself or the first
            // Add throws.
            var batch = new FactBatchRequest
            {
                BatchId = calls.ProcessId
            };
            // Each call adds at most one fact, so Facts keeps the relative order of calls.Batch,
            // less any call whose name has no case. An exception from an argument access or a
            // constructor ends the loop before ProcessBatched runs, so one malformed call stops
            // the whole batch; because the method is async, that exception is stored in the
            // returned task rather than thrown at the call.
            foreach (var arg in calls.Batch)
            {
                // There is no default branch: a FunctionName with no matching case adds nothing
                // and raises nothing, and that call has no fact in the request. Each case reads a
                // fixed count of positional arguments, so Arguments must hold at least that many
                // items. With fewer, the indexer throws, and a null item that is converted with
                // ToString throws NullReferenceException.
                switch (arg.FunctionName)
                {
                    // Every constructor takes the call's RequestId first, so each fact in the
                    // request carries the identifier of the call that produced it. The remaining
                    // parameters are the call's arguments in their original positions, and each
                    // class constructed has the same name as its case label.
                    case FactUdfNameEnum.FactCompanyScore:
                        batch.Facts.Add(new FactCompanyScore(arg.RequestId, arg.Arguments[0].ToString()));
                        break;
                    // This case and every buyback case down to FactBuyback4QtrAvgPrice read only
                    // Arguments[0], converted to text. Any extra arguments the call holds are
                    // ignored, so a call made with more values than its case reads still succeeds.
                    case FactUdfNameEnum.FactBuybackLastDate:
                        batch.Facts.Add(new FactBuybackLastDate(arg.RequestId, arg.Arguments[0].ToString()));
                        break;
                    case FactUdfNameEnum.FactBuybackLastQtr:
                        batch.Facts.Add(new FactBuybackLastQtr(arg.RequestId, arg.Arguments[0].ToString()));
                        break;
                    case FactUdfNameEnum.FactBuybackLastEvent:
                        batch.Facts.Add(new FactBuybackLastEvent(arg.RequestId, arg.Arguments[0].ToString()));
                        break;
                    case FactUdfNameEnum.FactBuybackLastValue:
                        batch.Facts.Add(new FactBuybackLastValue(arg.RequestId, arg.Arguments[0].ToString()));
                        break;
                    case FactUdfNameEnum.FactBuybackLastShares:
                        batch.Facts.Add(new FactBuybackLastShares(arg.RequestId, arg.Arguments[0].ToString()));
                        break;
                    case FactUdfNameEnum.FactBuybackLastOut:
                        batch.Facts.Add(new FactBuybackLastOut(arg.RequestId, arg.Arguments[0].ToString()));
                        break;
                    case FactUdfNameEnum.FactBuybackLastAvgPrice:
                        batch.Facts.Add(new FactBuybackLastAvgPrice(arg.RequestId, arg.Arguments[0].ToString()));
                        break;
                    case FactUdfNameEnum.FactBuybackLastAmountRemain:
                        batch.Facts.Add(new FactBuybackLastAmountRemain(arg.RequestId, arg.Arguments[0].ToString()));
                        break;
                    case FactUdfNameEnum.FactBuybackLastAmountRemainOut:
                        batch.Facts.Add(new FactBuybackLastAmountRemainOut(arg.RequestId, arg.Arguments[0].ToString()));
                        break;
                    case FactUdfNameEnum.FactBuybackCompRate:
                        batch.Facts.Add(new FactBuybackCompRate(arg.RequestId, arg.Arguments[0].ToString()));
                        break;
                    case FactUdfNameEnum.FactBuybackEffRatio:
                        batch.Facts.Add(new FactBuybackEffRatio(arg.RequestId, arg.Arguments[0].ToString()));
                        break;
                    case FactUdfNameEnum.FactBuyback1YrReturn:
                        batch.Facts.Add(new FactBuyback1YrReturn(arg.RequestId, arg.Arguments[0].ToString()));
                        break;
                    case FactUdfNameEnum.FactBuybackOverallReturn:
                        batch.Facts.Add(new FactBuybackOverallReturn(arg.RequestId, arg.Arguments[0].ToString()));
                        break;
                    case FactUdfNameEnum.FactBuybackOverallAvgPrice:
                        batch.Facts.Add(new FactBuybackOverallAvgPrice(arg.RequestId, arg.Arguments[0].ToString()));
                        break;
                    case FactUdfNameEnum.FactBuyback4QtrValue:
                        batch.Facts.Add(new FactBuyback4QtrValue(arg.RequestId, arg.Arguments[0].ToString()));
                        break;
                    case FactUdfNameEnum.FactBuyback4QtrShares:
                        batch.Facts.Add(new FactBuyback4QtrShares(arg.RequestId, arg.Arguments[0].ToString()));
                        break;
                    case FactUdfNameEnum.FactBuyback4QtrAvgPrice:
                        batch.Facts.Add(new FactBuyback4QtrAvgPrice(arg.RequestId, arg.Arguments[0].ToString()));
                        break;
                    // The three FactBuybackRecentAuth cases read two arguments, both converted to
                    // strings. They go to the constructor in call order; nothing here checks their
                    // content, so an empty or out-of-range value is passed on as text.
                    case FactUdfNameEnum.FactBuybackRecentAuth:
                        batch.Facts.Add(new FactBuybackRecentAuth(arg.RequestId, arg.Arguments[0].ToString(),
                            arg.Arguments[1].ToString()));
                        break;
                    case FactUdfNameEnum.FactBuybackRecentAuthType:
                        batch.Facts.Add(new FactBuybackRecentAuthType(arg.RequestId, arg.Arguments[0].ToString(),
                            arg.Arguments[1].ToString()));
                        break;
                    case FactUdfNameEnum.FactBuybackRecentAuthDetails:
                        batch.Facts.Add(new FactBuybackRecentAuthDetails(arg.RequestId, arg.Arguments[0].ToString(),
                            arg.Arguments[1].ToString()));
                        break;
                    // The quarter-based buyback cases also take two strings, Arguments[0] then
                    // Arguments[1]. The two are not distinguished by name or type at this point,
                    // so values swapped at the call site reach the constructor swapped.
                    case FactUdfNameEnum.FactBuybackQtrValue:
                        batch.Facts.Add(new FactBuybackQtrValue(arg.RequestId, arg.Arguments[0].ToString(), arg.Arguments[1].ToString()));
                        break;
                    case FactUdfNameEnum.FactBuybackQtrShares:
                        batch.Facts.Add(new FactBuybackQtrShares(arg.RequestId, arg.Arguments[0].ToString(), arg.Arguments[1].ToString()));
                        break;
                    case FactUdfNameEnum.FactBuybackQtrAvgPrice:
                        batch.Facts.Add(new FactBuybackQtrAvgPrice(arg.RequestId, arg.Arguments[0].ToString(), arg.Arguments[1].ToString()));
                        break;
                    case FactUdfNameEnum.FactBuybackQtrOverallAvgPrice:
                        batch.Facts.Add(new FactBuybackQtrOverallAvgPrice(arg.RequestId, arg.Arguments[0].ToString(), arg.Arguments[1].ToString()));
                        break;
                    // FactBuybackLastProcessed reads only the first argument, unlike the
                    // two-argument quarter cases just before it.
                    case FactUdfNameEnum.FactBuybackLastProcessed:
                        batch.Facts.Add(new FactBuybackLastProcessed(arg.RequestId, arg.Arguments[0].ToString()));
                        break;
                    // From here through FactSuperFundHolders, each case reads four arguments, all
                    // converted to strings, so the call must have collected at least four values.
                    // A call with three makes Arguments[3] throw, and the batch is not sent.
                    case FactUdfNameEnum.FactSuperFundValue:
                        batch.Facts.Add(new FactSuperFundValue(arg.RequestId, arg.Arguments[0].ToString(),
                            arg.Arguments[1].ToString(), arg.Arguments[2].ToString(), arg.Arguments[3].ToString()));
                        break;
                    case FactUdfNameEnum.FactSuperFundShares:
                        batch.Facts.Add(new FactSuperFundShares(arg.RequestId, arg.Arguments[0].ToString(),
                            arg.Arguments[1].ToString(), arg.Arguments[2].ToString(), arg.Arguments[3].ToString()));
                        break;
                    case FactUdfNameEnum.FactSuperFundPercentChg:
                        batch.Facts.Add(new FactSuperFundPercentChg(arg.RequestId, arg.Arguments[0].ToString(),
                            arg.Arguments[1].ToString(), arg.Arguments[2].ToString(), arg.Arguments[3].ToString()));
                        break;
                    case FactUdfNameEnum.FactSuperFundSharesChg:
                        batch.Facts.Add(new FactSuperFundSharesChg(arg.RequestId, arg.Arguments[0].ToString(),
                            arg.Arguments[1].ToString(), arg.Arguments[2].ToString(), arg.Arguments[3].ToString()));
                        break;
                    case FactUdfNameEnum.FactSuperFundEstBuySell:
                        batch.Facts.Add(new FactSuperFundEstBuySell(arg.RequestId, arg.Arguments[0].ToString(),
                            arg.Arguments[1].ToString(), arg.Arguments[2].ToString(), arg.Arguments[3].ToString()));
                        break;
                    case FactUdfNameEnum.FactSuperFundOut:
                        batch.Facts.Add(new FactSuperFundOut(arg.RequestId, arg.Arguments[0].ToString(),
                            arg.Arguments[1].ToString(), arg.Arguments[2].ToString(), arg.Arguments[3].ToString()));
                        break;
                    case FactUdfNameEnum.FactSuperFundPort:
                        batch.Facts.Add(new FactSuperFundPort(arg.RequestId, arg.Arguments[0].ToString(),
                            arg.Arguments[1].ToString(), arg.Arguments[2].ToString(), arg.Arguments[3].ToString()));
                        break;
                    case FactUdfNameEnum.FactSuperFundHolders:
                        batch.Facts.Add(new FactSuperFundHolders(arg.RequestId, arg.Arguments[0].ToString(),
                            arg.Arguments[1].ToString(), arg.Arguments[2].ToString(), arg.Arguments[3].ToString()));
                        break;
                    // The super fund average buy and sell price cases read three strings, one
                    // fewer than the value cases above, so Arguments[3] is never touched for them.
                    case FactUdfNameEnum.FactSuperFundAvgBuyPrice:
                        batch.Facts.Add(new FactSuperFundAvgBuyPrice(arg.RequestId, arg.Arguments[0].ToString(),
                            arg.Arguments[1].ToString(), arg.Arguments[2].ToString()));
                        break;
                    case FactUdfNameEnum.FactSuperFundAvgSellPrice:
                        batch.Facts.Add(new FactSuperFundAvgSellPrice(arg.RequestId, arg.Arguments[0].ToString(),
                            arg.Arguments[1].ToString(), arg.Arguments[2].ToString()));
                        break;
                    // The last three super fund cases, total funds, as-of quarter and name, need
                    // only Arguments[0].
                    case FactUdfNameEnum.FactSuperFundTotalFunds:
                        batch.Facts.Add(new FactSuperFundTotalFunds(arg.RequestId, arg.Arguments[0].ToString()));
                        break;
                    case FactUdfNameEnum.FactSuperFundAsOfQuarter:
                        batch.Facts.Add(new FactSuperFundAsOfQuarter(arg.RequestId, arg.Arguments[0].ToString()));
                        break;
                    case FactUdfNameEnum.FactSuperFundName:
                        batch.Facts.Add(new FactSuperFundName(arg.RequestId, arg.Arguments[0].ToString()));
                        break;
                    // The Fund cases follow the same shape as the SuperFund ones: four strings for
                    // FactFundValue through FactFundPort, three for the average price cases, and
                    // one for as-of quarter, name and type. A call built for one family can be
                    // routed to the other only if the argument counts match.
                    case FactUdfNameEnum.FactFundValue:
                        batch.Facts.Add(new FactFundValue(arg.RequestId, arg.Arguments[0].ToString(),
                            arg.Arguments[1].ToString(), arg.Arguments[2].ToString(), arg.Arguments[3].ToString()));
                        break;
                    case FactUdfNameEnum.FactFundShares:
                        batch.Facts.Add(new FactFundShares(arg.RequestId, arg.Arguments[0].ToString(),
                            arg.Arguments[1].ToString(), arg.Arguments[2].ToString(), arg.Arguments[3].ToString()));
                        break;
                    case FactUdfNameEnum.FactFundPercentChg:
                        batch.Facts.Add(new FactFundPercentChg(arg.RequestId, arg.Arguments[0].ToString(),
                            arg.Arguments[1].ToString(), arg.Arguments[2].ToString(), arg.Arguments[3].ToString()));
                        break;
                    case FactUdfNameEnum.FactFundSharesChg:
                        batch.Facts.Add(new FactFundSharesChg(arg.RequestId, arg.Arguments[0].ToString(),
                            arg.Arguments[1].ToString(), arg.Arguments[2].ToString(), arg.Arguments[3].ToString()));
                        break;
                    case FactUdfNameEnum.FactFundEstBuySell:
                        batch.Facts.Add(new FactFundEstBuySell(arg.RequestId, arg.Arguments[0].ToString(),
                            arg.Arguments[1].ToString(), arg.Arguments[2].ToString(), arg.Arguments[3].ToString()));
                        break;
                    case FactUdfNameEnum.FactFundOut:
                        batch.Facts.Add(new FactFundOut(arg.RequestId, arg.Arguments[0].ToString(),
                            arg.Arguments[1].ToString(), arg.Arguments[2].ToString(), arg.Arguments[3].ToString()));
                        break;
                    case FactUdfNameEnum.FactFundPort:
                        batch.Facts.Add(new FactFundPort(arg.RequestId, arg.Arguments[0].ToString(),
                            arg.Arguments[1].ToString(), arg.Arguments[2].ToString(), arg.Arguments[3].ToString()));
                        break;
                    // Three strings each; Arguments[3] is not read.
                    case FactUdfNameEnum.FactFundAvgBuyPrice:
                        batch.Facts.Add(new FactFundAvgBuyPrice(arg.RequestId, arg.Arguments[0].ToString(),
                            arg.Arguments[1].ToString(), arg.Arguments[2].ToString()));
                        break;
                    case FactUdfNameEnum.FactFundAvgSellPrice:
                        batch.Facts.Add(new FactFundAvgSellPrice(arg.RequestId, arg.Arguments[0].ToString(),
                            arg.Arguments[1].ToString(), arg.Arguments[2].ToString()));
                        break;
                    // One string; the quarter is looked up from the first argument alone.
                    case FactUdfNameEnum.FactFundAsOfQuarter:
                        batch.Facts.Add(new FactFundAsOfQuarter(arg.RequestId, arg.Arguments[0].ToString()));
                        break;
                    // FactFundScreenEvents reads three strings, the same count as the average
                    // price cases but for a different class.
                    case FactUdfNameEnum.FactFundScreenEvents:
                        batch.Facts.Add(new FactFundScreenEvents(arg.RequestId, arg.Arguments[0].ToString(),
                            arg.Arguments[1].ToString(), arg.Arguments[2].ToString()));
                        break;
                    // FactFundName and FactFundType below both read only the first argument.
                    case FactUdfNameEnum.FactFundName:
                        batch.Facts.Add(new FactFundName(arg.RequestId, arg.Arguments[0].ToString()));
                        break;
                    case FactUdfNameEnum.FactFundType:
                        batch.Facts.Add(new FactFundType(arg.RequestId, arg.Arguments[0].ToString()));
                        break;
                    // Four strings, the same count as the Fund value cases.
                    case FactUdfNameEnum.FactFundPercentOwnedByType:
                        batch.Facts.Add(new FactFundPercentOwnedByType(arg.RequestId, arg.Arguments[0].ToString(),
                            arg.Arguments[1].ToString(), arg.Arguments[2].ToString(), arg.Arguments[3].ToString()));
                        break;
                    // The insider event cases grow in argument count: three strings for the count,
                    // four for the recent date and five for the text.
                    case FactUdfNameEnum.FactInsiderEventCount:
                        batch.Facts.Add(new FactInsiderEventCount(arg.RequestId, arg.Arguments[0].ToString(),
                            arg.Arguments[1].ToString(), arg.Arguments[2].ToString()));
                        break;
                    case FactUdfNameEnum.FactInsiderEventRecentDate:
                        batch.Facts.Add(new FactInsiderEventRecentDate(arg.RequestId, arg.Arguments[0].ToString(),
                            arg.Arguments[1].ToString(), arg.Arguments[2].ToString(), arg.Arguments[3].ToString()));
                        break;
                    // FactInsiderEventText is also named in ArrayResizeFactsEnum, but this switch
                    // builds it like any other fact, from five string arguments.
                    case FactUdfNameEnum.FactInsiderEventText:
                        batch.Facts.Add(new FactInsiderEventText(arg.RequestId, arg.Arguments[0].ToString(),
                            arg.Arguments[1].ToString(), arg.Arguments[2].ToString(), arg.Arguments[3].ToString(),
                            arg.Arguments[4].ToString()));
                        break;
                    // The insider custom cases read seven arguments: the first five converted to
                    // strings, and Arguments[5] and Arguments[6] passed as the original objects.
                    // Those two are neither converted nor dereferenced here, so a null in either
                    // reaches the constructor instead of throwing in this method, and their type
                    // is whatever the call collected.
                    case FactUdfNameEnum.FactInsiderCustomValue:
                        batch.Facts.Add(new FactInsiderCustomValue(arg.RequestId, arg.Arguments[0].ToString(),
                            arg.Arguments[1].ToString(), arg.Arguments[2].ToString(), arg.Arguments[3].ToString(),
                            arg.Arguments[4].ToString(), arg.Arguments[5], arg.Arguments[6]));
                        break;
                    // Same seven-argument shape as the value case above; only the class differs.
                    case FactUdfNameEnum.FactInsiderCustomShares:
                        batch.Facts.Add(new FactInsiderCustomShares(arg.RequestId, arg.Arguments[0].ToString(),
                            arg.Arguments[1].ToString(), arg.Arguments[2].ToString(), arg.Arguments[3].ToString(),
                            arg.Arguments[4].ToString(), arg.Arguments[5], arg.Arguments[6]));
                        break;
                    case FactUdfNameEnum.FactInsiderCustomPrice:
                        batch.Facts.Add(new FactInsiderCustomPrice(arg.RequestId, arg.Arguments[0].ToString(),
                            arg.Arguments[1].ToString(), arg.Arguments[2].ToString(), arg.Arguments[3].ToString(),
                            arg.Arguments[4].ToString(), arg.Arguments[5], arg.Arguments[6]));
                        break;
                    // FactInsider10B5Level needs only Arguments[0], while the trigger price case
                    // below reads three strings.
                    case FactUdfNameEnum.FactInsider10B5Level:
                        batch.Facts.Add(new FactInsider10B5Level(arg.RequestId, arg.Arguments[0].ToString()));
                        break;
                    case FactUdfNameEnum.FactInsider10B5AvgTriggerPrice:
                        batch.Facts.Add(new FactInsider10B5AvgTriggerPrice(arg.RequestId, arg.Arguments[0].ToString(),
                            arg.Arguments[1].ToString(),
                            arg.Arguments[2].ToString()));
                        break;
                    // FactRecentClosePrice takes one string; FactCustomClosePrice below adds a
                    // second argument that is not converted.
                    case FactUdfNameEnum.FactRecentClosePrice:
                        batch.Facts.Add(new FactRecentClosePrice(arg.RequestId, arg.Arguments[0].ToString()));
                        break;
                    // Arguments[1] goes in as an object, so whatever type the call collected for
                    // it reaches the constructor, which decides how to read it. Only the first
                    // argument must be non-null here.
                    case FactUdfNameEnum.FactCustomClosePrice:
                        batch.Facts.Add(new FactCustomClosePrice(arg.RequestId, arg.Arguments[0].ToString(),
                            arg.Arguments[1]));
                        break;
                    // Most CEO/CFO cases read three strings; FactMgmtCeoCfoHireType,
                    // FactMgmtCeoCfoHires and FactMgmtCeoCfoDepartures read four.
                    case FactUdfNameEnum.FactMgmtCeoCfoTenure:
                        batch.Facts.Add(new FactMgmtCeoCfoTenure(arg.RequestId, arg.Arguments[0].ToString(),
                            arg.Arguments[1].ToString(), arg.Arguments[2].ToString()));
                        break;
                    case FactUdfNameEnum.FactMgmtCeoCfoName:
                        batch.Facts.Add(new FactMgmtCeoCfoName(arg.RequestId, arg.Arguments[0].ToString(),
                            arg.Arguments[1].ToString(), arg.Arguments[2].ToString()));
                        break;
                    // Four strings, one more than the tenure and name cases around it.
                    case FactUdfNameEnum.FactMgmtCeoCfoHireType:
                        batch.Facts.Add(new FactMgmtCeoCfoHireType(arg.RequestId, arg.Arguments[0].ToString(),
                            arg.Arguments[1].ToString(), arg.Arguments[2].ToString(), arg.Arguments[3].ToString()));
                        break;
                    // These five date and type cases share a three-argument shape, all converted
                    // to strings.
                    case FactUdfNameEnum.FactMgmtCeoCfoHireEffDate:
                        batch.Facts.Add(new FactMgmtCeoCfoHireEffDate(arg.RequestId, arg.Arguments[0].ToString(), arg.Arguments[1].ToString(), arg.Arguments[2].ToString()));
                        break;
                    case FactUdfNameEnum.FactMgmtCeoCfoHireDiscDate:
                        batch.Facts.Add(new FactMgmtCeoCfoHireDiscDate(arg.RequestId, arg.Arguments[0].ToString(), arg.Arguments[1].ToString(), arg.Arguments[2].ToString()));
                        break;
                    case FactUdfNameEnum.FactMgmtCeoCfoDepartType:
                        batch.Facts.Add(new FactMgmtCeoCfoDepartType(arg.RequestId, arg.Arguments[0].ToString(), arg.Arguments[1].ToString(), arg.Arguments[2].ToString()));
                        break;
                    case FactUdfNameEnum.FactMgmtCeoCfoDepartEffDate:
                        batch.Facts.Add(new FactMgmtCeoCfoDepartEffDate(arg.RequestId, arg.Arguments[0].ToString(), arg.Arguments[1].ToString(), arg.Arguments[2].ToString()));
                        break;
                    case FactUdfNameEnum.FactMgmtCeoCfoDepartDiscDate:
                        batch.Facts.Add(new FactMgmtCeoCfoDepartDiscDate(arg.RequestId, arg.Arguments[0].ToString(), arg.Arguments[1].ToString(), arg.Arguments[2].ToString()));
                        break;
                    // Hires and departures read a fourth string, one more than the date cases
                    // above.
                    case FactUdfNameEnum.FactMgmtCeoCfoHires:
                        batch.Facts.Add(new FactMgmtCeoCfoHires(arg.RequestId, arg.Arguments[0].ToString(), arg.Arguments[1].ToString(), arg.Arguments[2].ToString(), arg.Arguments[3].ToString()));
                        break;
                    case FactUdfNameEnum.FactMgmtCeoCfoDepartures:
                        batch.Facts.Add(new FactMgmtCeoCfoDepartures(arg.RequestId, arg.Arguments[0].ToString(), arg.Arguments[1].ToString(), arg.Arguments[2].ToString(), arg.Arguments[3].ToString()));
                        break;
                    // Age and performance cases return to the three-string shape.
                    case FactUdfNameEnum.FactMgmtCeoCfoHireAge:
                        batch.Facts.Add(new FactMgmtCeoCfoHireAge(arg.RequestId, arg.Arguments[0].ToString(), arg.Arguments[1].ToString(), arg.Arguments[2].ToString()));
                        break;
                    case FactUdfNameEnum.FactMgmtCeoCfoDepartAge:
                        batch.Facts.Add(new FactMgmtCeoCfoDepartAge(arg.RequestId, arg.Arguments[0].ToString(), arg.Arguments[1].ToString(), arg.Arguments[2].ToString()));
                        break;
                    case FactUdfNameEnum.FactMgmtCeoCfoHirePerform:
                        batch.Facts.Add(new FactMgmtCeoCfoHirePerform(arg.RequestId, arg.Arguments[0].ToString(), arg.Arguments[1].ToString(), arg.Arguments[2].ToString()));
                        break;
                    // Director hires and departures read two strings; the active-director and
                    // average-tenure cases that follow read one.
                    case FactUdfNameEnum.FactMgmtDirectorHires:
                        batch.Facts.Add(new FactMgmtDirectorHires(arg.RequestId, arg.Arguments[0].ToString(), arg.Arguments[1].ToString()));
                        break;
                    case FactUdfNameEnum.FactMgmtDirectorDepartures:
                        batch.Facts.Add(new FactMgmtDirectorDepartures(arg.RequestId, arg.Arguments[0].ToString(), arg.Arguments[1].ToString()));
                        break;
                    case FactUdfNameEnum.FactMgmtActiveDirectors:
                        batch.Facts.Add(new FactMgmtActiveDirectors(arg.RequestId, arg.Arguments[0].ToString()));
                        break;
                    case FactUdfNameEnum.FactMgmtAvgDirectorTenure:
                        batch.Facts.Add(new FactMgmtAvgDirectorTenure(arg.RequestId, arg.Arguments[0].ToString()));
                        break;
                    // Most RptCik cases read two strings; FactMgmtRptCikAge keeps its second
                    // argument unconverted, and the name and gender cases read one.
                    case FactUdfNameEnum.FactMgmtRptCikPositionTitle:
                        batch.Facts.Add(new FactMgmtRptCikPositionTitle(arg.RequestId, arg.Arguments[0].ToString(), arg.Arguments[1].ToString()));
                        break;
                    case FactUdfNameEnum.FactMgmtRptCikHireType:
                        batch.Facts.Add(new FactMgmtRptCikHireType(arg.RequestId, arg.Arguments[0].ToString(), arg.Arguments[1].ToString()));
                        break;
                    case FactUdfNameEnum.FactMgmtRptCikHireEffDate:
                        batch.Facts.Add(new FactMgmtRptCikHireEffDate(arg.RequestId, arg.Arguments[0].ToString(), arg.Arguments[1].ToString()));
                        break;
                    case FactUdfNameEnum.FactMgmtRptCikHireDiscDate:
                        batch.Facts.Add(new FactMgmtRptCikHireDiscDate(arg.RequestId, arg.Arguments[0].ToString(), arg.Arguments[1].ToString()));
                        break;
                    case FactUdfNameEnum.FactMgmtRptCikDepartType:
                        batch.Facts.Add(new FactMgmtRptCikDepartType(arg.RequestId, arg.Arguments[0].ToString(), arg.Arguments[1].ToString()));
                        break;
                    case FactUdfNameEnum.FactMgmtRptCikDepartEffDate:
                        batch.Facts.Add(new FactMgmtRptCikDepartEffDate(arg.RequestId, arg.Arguments[0].ToString(), arg.Arguments[1].ToString()));
                        break;
                    case FactUdfNameEnum.FactMgmtRptCikDepartDiscDate:
                        batch.Facts.Add(new FactMgmtRptCikDepartDiscDate(arg.RequestId, arg.Arguments[0].ToString(), arg.Arguments[1].ToString()));
                        break;
                    case FactUdfNameEnum.FactMgmtRptCikDirector:
                        batch.Facts.Add(new FactMgmtRptCikDirector(arg.RequestId, arg.Arguments[0].ToString(), arg.Arguments[1].ToString()));
                        break;
                    // The second argument is passed as the original object rather than as text,
                    // unlike the other two-argument RptCik cases.
                    case FactUdfNameEnum.FactMgmtRptCikAge:
                        batch.Facts.Add(new FactMgmtRptCikAge(arg.RequestId, arg.Arguments[0].ToString(), arg.Arguments[1]));
                        break;
                    case FactUdfNameEnum.FactMgmtRptCikHirePerform:
                        batch.Facts.Add(new FactMgmtRptCikHirePerform(arg.RequestId, arg.Arguments[0].ToString(), arg.Arguments[1].ToString()));
                        break;
                    // FactMgmtRptCikName and FactMgmtRptCikGender read only the first argument.
                    case FactUdfNameEnum.FactMgmtRptCikName:
                        batch.Facts.Add(new FactMgmtRptCikName(arg.RequestId, arg.Arguments[0].ToString()));
                        break;
                    case FactUdfNameEnum.FactMgmtRptCikGender:
                        batch.Facts.Add(new FactMgmtRptCikGender(arg.RequestId, arg.Arguments[0].ToString()));
                        break;
                    // The Fact_13FScreen cases from Out through FundNames read three strings;
                    // Fact_13FScreenName reads one, and Fact_13FScreenList further down reads two.
                    case FactUdfNameEnum.Fact_13FScreenOut:
                        batch.Facts.Add(new Fact_13FScreenOut(arg.RequestId, arg.Arguments[0].ToString(), arg.Arguments[1].ToString(), arg.Arguments[2].ToString()));
                        break;
                    case FactUdfNameEnum.Fact_13FScreenValue:
                        batch.Facts.Add(new Fact_13FScreenValue(arg.RequestId, arg.Arguments[0].ToString(), arg.Arguments[1].ToString(), arg.Arguments[2].ToString()));
                        break;
                    case FactUdfNameEnum.Fact_13FScreenShares:
                        batch.Facts.Add(new Fact_13FScreenShares(arg.RequestId, arg.Arguments[0].ToString(), arg.Arguments[1].ToString(), arg.Arguments[2].ToString()));
                        break;
                    case FactUdfNameEnum.Fact_13FScreenSharesChg:
                        batch.Facts.Add(new Fact_13FScreenSharesChg(arg.RequestId, arg.Arguments[0].ToString(), arg.Arguments[1].ToString(), arg.Arguments[2].ToString()));
                        break;
                    case FactUdfNameEnum.Fact_13FScreenEstBuySell:
                        batch.Facts.Add(new Fact_13FScreenEstBuySell(arg.RequestId, arg.Arguments[0].ToString(), arg.Arguments[1].ToString(), arg.Arguments[2].ToString()));
                        break;
                    case FactUdfNameEnum.Fact_13FScreenCount:
                        batch.Facts.Add(new Fact_13FScreenCount(arg.RequestId, arg.Arguments[0].ToString(), arg.Arguments[1].ToString(), arg.Arguments[2].ToString()));
                        break;
                    case FactUdfNameEnum.Fact_13FScreenFundNames:
                        batch.Facts.Add(new Fact_13FScreenFundNames(arg.RequestId, arg.Arguments[0].ToString(), arg.Arguments[1].ToString(), arg.Arguments[2].ToString()));
                        break;
                    // One string only.
                    case FactUdfNameEnum.Fact_13FScreenName:
                        batch.Facts.Add(new Fact_13FScreenName(arg.RequestId, arg.Arguments[0].ToString()));
                        break;
                    // FactMarketCap converts only the first argument; the second is handed over as
                    // the original object, so a null there is not dereferenced here.
                    case FactUdfNameEnum.FactMarketCap:
                        batch.Facts.Add(new FactMarketCap(arg.RequestId, arg.Arguments[0].ToString(), arg.Arguments[1]));
                        break;
                    // The low and average quarter price cases each read two strings.
                    case FactUdfNameEnum.FactLowQuarterPrice:
                        batch.Facts.Add(new FactLowQuarterPrice(arg.RequestId, arg.Arguments[0].ToString(), arg.Arguments[1].ToString()));
                        break;
                    case FactUdfNameEnum.FactAvgQuarterPrice:
                        batch.Facts.Add(new FactAvgQuarterPrice(arg.RequestId, arg.Arguments[0].ToString(), arg.Arguments[1].ToString()));
                        break;
                    // FactSector and FactIndustry read only the first argument.
                    case FactUdfNameEnum.FactSector:
                        batch.Facts.Add(new FactSector(arg.RequestId, arg.Arguments[0].ToString()));
                        break;
                    case FactUdfNameEnum.FactIndustry:
                        batch.Facts.Add(new FactIndustry(arg.RequestId, arg.Arguments[0].ToString()));
                        break;
                    // FactResearchBriefId converts the first two arguments and passes the third
                    // unconverted.
                    case FactUdfNameEnum.FactResearchBriefId:
                        batch.Facts.Add(new FactResearchBriefId(arg.RequestId, arg.Arguments[0].ToString(),
                            arg.Arguments[1].ToString(), arg.Arguments[2]));
                        break;
                    // Fact_13FScreenList and FactMcScreenerListTickers, also named in
                    // ArrayResizeFactsEnum, read two and five strings. Nothing in this switch
                    // treats them differently from other facts.
                    case FactUdfNameEnum.Fact_13FScreenList:
                        batch.Facts.Add(new Fact_13FScreenList(arg.RequestId, arg.Arguments[0].ToString(),
                            arg.Arguments[1].ToString()));
                        break;
                    case FactUdfNameEnum.FactMcScreenerListTickers:
                        batch.Facts.Add(new FactMcScreenerListTickers(arg.RequestId, arg.Arguments[0].ToString(),
                            arg.Arguments[1].ToString(), arg.Arguments[2].ToString(), arg.Arguments[3].ToString(),
                            arg.Arguments[4].ToString()));
                        break;
                    // The 10K risk factor and footnote cases read three strings, and their 10Q
                    // counterparts below read two; the status and date cases read two for 10K and
                    // one for 10Q.
                    case FactUdfNameEnum.FactSec10KRiskFactors:
                        batch.Facts.Add(new FactSec10KRiskFactors(arg.RequestId, arg.Arguments[0].ToString(),
                            arg.Arguments[1].ToString(), arg.Arguments[2].ToString()));
                        break;
                    case FactUdfNameEnum.FactSec10KFootnotes:
                        batch.Facts.Add(new FactSec10KFootnotes(arg.RequestId, arg.Arguments[0].ToString(),
                            arg.Arguments[1].ToString(), arg.Arguments[2].ToString()));
                        break;
                    // Two strings each for the 10K status and date.
                    case FactUdfNameEnum.FactSec10KStatus:
                        batch.Facts.Add(new FactSec10KStatus(arg.RequestId, arg.Arguments[0].ToString(),
                            arg.Arguments[1].ToString()));
                        break;
                    case FactUdfNameEnum.FactSec10KDate:
                        batch.Facts.Add(new FactSec10KDate(arg.RequestId, arg.Arguments[0].ToString(),
                            arg.Arguments[1].ToString()));
                        break;
                    // Two strings each for the 10Q risk factors and footnotes.
                    case FactUdfNameEnum.FactSec10QRiskFactors:
                        batch.Facts.Add(new FactSec10QRiskFactors(arg.RequestId, arg.Arguments[0].ToString(),
                            arg.Arguments[1].ToString()));
                        break;
                    case FactUdfNameEnum.FactSec10QFootnotes:
                        batch.Facts.Add(new FactSec10QFootnotes(arg.RequestId, arg.Arguments[0].ToString(),
                            arg.Arguments[1].ToString()));
                        break;
                    // The 10Q status and date cases read only the first argument.
                    case FactUdfNameEnum.FactSec10QStatus:
                        batch.Facts.Add(new FactSec10QStatus(arg.RequestId, arg.Arguments[0].ToString()));
                        break;
                    case FactUdfNameEnum.FactSec10QDate:
                        batch.Facts.Add(new FactSec10QDate(arg.RequestId, arg.Arguments[0].ToString()));
                        break;
                    // The SEC search cases read three strings for the recent date and the result
                    // count, and one for the name.
                    case FactUdfNameEnum.FactSecSearchRecentDate:
                        batch.Facts.Add(new FactSecSearchRecentDate(arg.RequestId, arg.Arguments[0].ToString(),
                            arg.Arguments[1].ToString(), arg.Arguments[2].ToString()));
                        break;
                    case FactUdfNameEnum.FactSecSearchNumberResults:
                        batch.Facts.Add(new FactSecSearchNumberResults(arg.RequestId, arg.Arguments[0].ToString(),
                            arg.Arguments[1].ToString(), arg.Arguments[2].ToString()));
                        break;
                    case FactUdfNameEnum.FactSecSearchName:
                        batch.Facts.Add(new FactSecSearchName(arg.RequestId, arg.Arguments[0].ToString()));
                        break;
                    // Three strings.
                    case FactUdfNameEnum.FactInsiderBriefTitle:
                        batch.Facts.Add(new FactInsiderBriefTitle(arg.RequestId, arg.Arguments[0].ToString(),
                            arg.Arguments[1].ToString(), arg.Arguments[2].ToString()));
                        break;
                    // The insider quarterly value and shares cases read six strings each, the most
                    // of any case that converts every argument it reads. FactInsiderOverallPrice
                    // reads five.
                    case FactUdfNameEnum.FactInsiderQuarterlyValue:
                        batch.Facts.Add(new FactInsiderQuarterlyValue(arg.RequestId, arg.Arguments[0].ToString(),
                            arg.Arguments[1].ToString(), arg.Arguments[2].ToString(), arg.Arguments[3].ToString(),
                            arg.Arguments[4].ToString(),
                            arg.Arguments[5].ToString()));
                        break;
                    case FactUdfNameEnum.FactInsiderQuarterlyShares:
                        batch.Facts.Add(new FactInsiderQuarterlyShares(arg.RequestId, arg.Arguments[0].ToString(),
                            arg.Arguments[1].ToString(), arg.Arguments[2].ToString(), arg.Arguments[3].ToString(),
                            arg.Arguments[4].ToString(),
                            arg.Arguments[5].ToString()));
                        break;
                    case FactUdfNameEnum.FactInsiderOverallPrice:
                        batch.Facts.Add(new FactInsiderOverallPrice(arg.RequestId, arg.Arguments[0].ToString(),
                            arg.Arguments[1].ToString(), arg.Arguments[2].ToString(), arg.Arguments[3].ToString(),
                            arg.Arguments[4].ToString()));
                        break;
                    // The 52-week cases and every case after them through FactMgmtAvgDirectorAge
                    // read only the first argument.
                    case FactUdfNameEnum.Fact_52WeekLow:
                        batch.Facts.Add(new Fact_52WeekLow(arg.RequestId, arg.Arguments[0].ToString()));
                        break;
                    case FactUdfNameEnum.Fact_52WeekHigh:
                        batch.Facts.Add(new Fact_52WeekHigh(arg.RequestId, arg.Arguments[0].ToString()));
                        break;
                    case FactUdfNameEnum.FactSecCommentThread:
                        batch.Facts.Add(new FactSecCommentThread(arg.RequestId, arg.Arguments[0].ToString()));
                        break;
                    case FactUdfNameEnum.FactMgmtActiveFemaleDirectors:
                        batch.Facts.Add(new FactMgmtActiveFemaleDirectors(arg.RequestId, arg.Arguments[0].ToString()));
                        break;
                    case FactUdfNameEnum.FactMgmtAvgDirectorAge:
                        batch.Facts.Add(new FactMgmtAvgDirectorAge(arg.RequestId, arg.Arguments[0].ToString()));
                        break;
                    // Five strings, one more than FactFundPercentOwnedByType.
                    case FactUdfNameEnum.FactFundCountOwnedByType:
                        batch.Facts.Add(new FactFundCountOwnedByType(arg.RequestId, arg.Arguments[0].ToString(), arg.Arguments[1].ToString(), arg.Arguments[2].ToString(), arg.Arguments[3].ToString(), arg.Arguments[4].ToString()));
                        break;
                    // One string only.
                    case FactUdfNameEnum.FactCompanyName:
                        batch.Facts.Add(new FactCompanyName(arg.RequestId, arg.Arguments[0].ToString()));
                        break;
                    // FactBuybackQtrOut sits apart from the other quarter buyback cases but reads
                    // the same two strings.
                    case FactUdfNameEnum.FactBuybackQtrOut:
                        batch.Facts.Add(new FactBuybackQtrOut(arg.RequestId, arg.Arguments[0].ToString(), arg.Arguments[1].ToString()));
                        break;   
                    // FactInsiderQuarterlyPrice has the same shape as the quarterly value and
                    // shares cases above: six strings.
                    case FactUdfNameEnum.FactInsiderQuarterlyPrice:
                        batch.Facts.Add(new FactInsiderQuarterlyPrice(arg.RequestId, arg.Arguments[0].ToString(),
                            arg.Arguments[1].ToString(), arg.Arguments[2].ToString(), arg.Arguments[3].ToString(),
                            arg.Arguments[4].ToString(),
                            arg.Arguments[5].ToString()));
                        break;
                    // The Rptcik custom cases repeat the insider custom shape: five strings, then
                    // Arguments[5] and Arguments[6] as the original objects.
                    case FactUdfNameEnum.FactInsiderRptcikCustomValue:
                        batch.Facts.Add(new FactInsiderRptcikCustomValue(arg.RequestId, arg.Arguments[0].ToString(),
                            arg.Arguments[1].ToString(), arg.Arguments[2].ToString(), arg.Arguments[3].ToString(), arg.Arguments[4].ToString(), arg.Arguments[5], arg.Arguments[6]));
                        break;
                    case FactUdfNameEnum.FactInsiderRptcikCustomShares:
                        batch.Facts.Add(new FactInsiderRptcikCustomShares(arg.RequestId, arg.Arguments[0].ToString(),
                            arg.Arguments[1].ToString(), arg.Arguments[2].ToString(), arg.Arguments[3].ToString(), arg.Arguments[4].ToString(), arg.Arguments[5], arg.Arguments[6]));
                        break;
                    case FactUdfNameEnum.FactInsiderRptcikCustomPrice:
                        batch.Facts.Add(new FactInsiderRptcikCustomPrice(arg.RequestId, arg.Arguments[0].ToString(),
                            arg.Arguments[1].ToString(), arg.Arguments[2].ToString(), arg.Arguments[3].ToString(), arg.Arguments[4].ToString(), arg.Arguments[5], arg.Arguments[6]));
                        break;
                    // FactMgmtScreenCount and FactTopTransCount read three strings;
                    // FactWatchlistCoverage reads one.
                    case FactUdfNameEnum.FactMgmtScreenCount:
                        batch.Facts.Add(new FactMgmtScreenCount(arg.RequestId, arg.Arguments[0].ToString(), arg.Arguments[1].ToString(), arg.Arguments[2].ToString()));
                        break;
                    case FactUdfNameEnum.FactTopTransCount:
                        batch.Facts.Add(new FactTopTransCount(arg.RequestId, arg.Arguments[0].ToString(), arg.Arguments[1].ToString(), arg.Arguments[2].ToString()));
                        break;
                    case FactUdfNameEnum.FactWatchlistCoverage:
                        batch.Facts.Add(new FactWatchlistCoverage(arg.RequestId, arg.Arguments[0].ToString()));
                        break;
                    // The three earnings transcript cases read two strings each.
                    case FactUdfNameEnum.FactEarningsTranscriptDate:
                        batch.Facts.Add(new FactEarningsTranscriptDate(arg.RequestId, arg.Arguments[0].ToString(), arg.Arguments[1].ToString()));
                        break;
                    case FactUdfNameEnum.FactEarningsTranscriptSentiment:
                        batch.Facts.Add(new FactEarningsTranscriptSentiment(arg.RequestId, arg.Arguments[0].ToString(), arg.Arguments[1].ToString()));
                        break;
                    case FactUdfNameEnum.FactEarningsTranscriptChallengingExchanges:
                        batch.Facts.Add(new FactEarningsTranscriptChallengingExchanges(arg.RequestId, arg.Arguments[0].ToString(), arg.Arguments[1].ToString()));
                        break;
                    // Each short interest case converts the first argument and passes the second
                    // as the original object, the same split as FactMarketCap.
                    case FactUdfNameEnum.FactShortInterestDate:
                        batch.Facts.Add(new FactShortInterestDate(arg.RequestId, arg.Arguments[0].ToString(), arg.Arguments[1]));
                        break;
                    case FactUdfNameEnum.FactShortInterest:
                        batch.Facts.Add(new FactShortInterest(arg.RequestId, arg.Arguments[0].ToString(), arg.Arguments[1]));
                        break;
                    case FactUdfNameEnum.FactShortInterestAvgDailyVolume:
                        batch.Facts.Add(new FactShortInterestAvgDailyVolume(arg.RequestId, arg.Arguments[0].ToString(), arg.Arguments[1]));
                        break;
                    case FactUdfNameEnum.FactShortInterestDaysToCover:
                        batch.Facts.Add(new FactShortInterestDaysToCover(arg.RequestId, arg.Arguments[0].ToString(), arg.Arguments[1]));
                        break;
                    case FactUdfNameEnum.FactShortInterestPercentSharesOutstanding:
                        batch.Facts.Add(new FactShortInterestPercentSharesOutstanding(arg.RequestId, arg.Arguments[0].ToString(), arg.Arguments[1]));
                        break;
                    // The two ATM last-amount cases read one string; the ATM quarter cases below
                    // read two.
                    case FactUdfNameEnum.FactAtmLastAmountRemainOut:
                        batch.Facts.Add(new FactAtmLastAmountRemainOut(arg.RequestId, arg.Arguments[0].ToString()));
                        break;
                    case FactUdfNameEnum.FactAtmLastAmountRemain:
                        batch.Facts.Add(new FactAtmLastAmountRemain(arg.RequestId, arg.Arguments[0].ToString()));
                        break;
                    // Two strings each, matching the quarter-based buyback cases.
                    case FactUdfNameEnum.FactAtmQtrShares:
                        batch.Facts.Add(new FactAtmQtrShares(arg.RequestId, arg.Arguments[0].ToString(), arg.Arguments[1].ToString()));
                        break;
                    case FactUdfNameEnum.FactAtmQtrValue:
                        batch.Facts.Add(new FactAtmQtrValue(arg.RequestId, arg.Arguments[0].ToString(), arg.Arguments[1].ToString()));
                        break;
                    case FactUdfNameEnum.FactAtmQtrAvgPrice:
                        batch.Facts.Add(new FactAtmQtrAvgPrice(arg.RequestId, arg.Arguments[0].ToString(), arg.Arguments[1].ToString()));
                        break;
                    case FactUdfNameEnum.FactAtmQtrOut:
                        batch.Facts.Add(new FactAtmQtrOut(arg.RequestId, arg.Arguments[0].ToString(), arg.Arguments[1].ToString()));
                        break;                    
                }
            }

            // The whole batch goes out in one awaited call. Any exception from ProcessBatched is
            // carried by the returned task. The application is fetched twice, once for its
            // CurrentApiRequestHandler and once as an argument to that handler.
            return await AddIn.GetRalvoNorApplication().CurrentApiRequestHandler.ProcessBatched<T>(batch, AddIn.GetRalvoNorApplication(), process);
        }

        /// <summary>
        /// Holds three names that also exist in FactUdfNameEnum, but as a separate enum its values
        /// are 0, 1 and 2, while the same names in FactUdfNameEnum have the values 106, 55 and 107.
        /// Going between the two must use the names: casting the number turns Fact_13FScreenList
        /// (0) into FactCompanyScore.
        /// </summary>
        internal enum ArrayResizeFactsEnum
        {
            Fact_13FScreenList,
            FactInsiderEventText,
            FactMcScreenerListTickers
        }


        /// <summary>
        /// Members take implicit values from 0 in declaration order, so FactCompanyScore is 0 and
        /// FactBuybackLastDate is 1. These values are not the fact ids: FactIdLookup gives
        /// FactBuybackLastDate id 18. Inserting a member mid-list shifts every later value, which
        /// affects anything that stores the number or passes a numeric string to GetFactId, but not
        /// the dictionary, which is keyed by member.
        /// </summary>
        internal enum FactUdfNameEnum
        {
            FactCompanyScore,
            FactBuybackLastDate,
            FactBuybackLastQtr,
            FactBuybackLastEvent,
            FactBuybackLastValue,
            FactBuybackLastShares,
            FactBuybackLastOut,
            FactBuybackLastAvgPrice,
            FactBuybackLastAmountRemain,
            FactBuybackLastAmountRemainOut,
            FactBuybackCompRate,
            FactBuybackEffRatio,
            FactBuyback1YrReturn,
            FactBuybackOverallReturn,
            FactBuybackOverallAvgPrice,
            FactBuyback4QtrValue,
            FactBuyback4QtrShares,
            FactBuyback4QtrAvgPrice,
            FactBuybackRecentAuth,
            FactBuybackRecentAuthType,
            FactBuybackRecentAuthDetails,
            FactBuybackQtrValue,
            FactBuybackQtrShares,
            FactBuybackQtrAvgPrice,
            FactBuybackQtrOverallAvgPrice,
            FactBuybackLastProcessed,
            FactSuperFundValue,
            FactSuperFundShares,
            FactSuperFundPercentChg,
            FactSuperFundSharesChg,
            FactSuperFundEstBuySell,
            FactSuperFundOut,
            FactSuperFundPort,
            FactSuperFundHolders,
            FactSuperFundAvgBuyPrice,
            FactSuperFundAvgSellPrice,
            FactSuperFundTotalFunds,
            FactSuperFundAsOfQuarter,
            FactSuperFundName,
            FactFundValue,
            FactFundShares,
            FactFundPercentChg,
            FactFundSharesChg,
            FactFundEstBuySell,
            FactFundOut,
            FactFundPort,
            FactFundAvgBuyPrice,
            FactFundAvgSellPrice,
            FactFundAsOfQuarter,
            FactFundScreenEvents,
            FactFundName,
            FactFundType,
            FactFundPercentOwnedByType,
            FactInsiderEventCount,
            FactInsiderEventRecentDate,
            FactInsiderEventText,
            FactInsiderCustomValue,
            FactInsiderCustomShares,
            FactInsiderCustomPrice,
            FactInsider10B5Level,
            FactInsider10B5AvgTriggerPrice,
            FactRecentClosePrice,
            FactCustomClosePrice,
            FactMgmtCeoCfoTenure,
            FactMgmtCeoCfoName,
            FactMgmtCeoCfoHireType,
            FactMgmtCeoCfoHireEffDate,
            FactMgmtCeoCfoHireDiscDate,
            FactMgmtCeoCfoDepartType,
            FactMgmtCeoCfoDepartEffDate,
            FactMgmtCeoCfoDepartDiscDate,
            FactMgmtCeoCfoHires,
            FactMgmtCeoCfoDepartures,
            FactMgmtCeoCfoHireAge,
            FactMgmtCeoCfoDepartAge,
            FactMgmtCeoCfoHirePerform,
            FactMgmtDirectorHires,
            FactMgmtDirectorDepartures,
            FactMgmtActiveDirectors,
            FactMgmtAvgDirectorTenure,
            FactMgmtRptCikPositionTitle,
            FactMgmtRptCikName,
            FactMgmtRptCikGender,
            FactMgmtRptCikHireType,
            FactMgmtRptCikHireEffDate,
            FactMgmtRptCikHireDiscDate,
            FactMgmtRptCikDepartType,
            FactMgmtRptCikDepartEffDate,
            FactMgmtRptCikDepartDiscDate,
            FactMgmtRptCikDirector,
            FactMgmtRptCikAge,
            FactMgmtRptCikHirePerform,
            Fact_13FScreenOut,
            Fact_13FScreenValue,
            Fact_13FScreenShares,
            Fact_13FScreenSharesChg,
            Fact_13FScreenEstBuySell,
            Fact_13FScreenCount,
            Fact_13FScreenFundNames,
            Fact_13FScreenName,
            FactMarketCap,
            FactLowQuarterPrice,
            FactAvgQuarterPrice,
            FactSector,
            FactIndustry,
            FactResearchBriefId,
            Fact_13FScreenList,
            FactMcScreenerListTickers,
            FactSec10KRiskFactors,
            FactSec10KFootnotes,
            FactSec10KStatus,
            FactSec10KDate,
            FactSec10QRiskFactors,
            FactSec10QFootnotes,
            FactSec10QStatus,
            FactSec10QDate,
            FactSecSearchRecentDate,
            FactSecSearchNumberResults,
            FactSecSearchName,
            FactInsiderBriefTitle,
            FactInsiderQuarterlyValue,
            FactInsiderQuarterlyShares,
            FactInsiderOverallPrice,
            Fact_52WeekLow,
            Fact_52WeekHigh,
            FactSecCommentThread,
            FactMgmtActiveFemaleDirectors,
            FactMgmtAvgDirectorAge,
            FactFundCountOwnedByType,
            FactCompanyName,
            FactBuybackQtrOut,
            FactInsiderQuarterlyPrice,
            FactInsiderRptcikCustomValue,
            FactInsiderRptcikCustomShares,
            FactInsiderRptcikCustomPrice,
            FactMgmtScreenCount,
            FactTopTransCount,
            FactWatchlistCoverage,
            FactEarningsTranscriptDate,
            FactEarningsTranscriptSentiment,
            FactEarningsTranscriptChallengingExchanges,
            FactShortInterestDate,
            FactShortInterest,
            FactShortInterestAvgDailyVolume,
            FactShortInterestDaysToCover,
            FactShortInterestPercentSharesOutstanding,
            FactAtmLastAmountRemainOut,
            FactAtmLastAmountRemain,
            FactAtmQtrShares,
            FactAtmQtrValue,
            FactAtmQtrAvgPrice,
            /// <summary>
            /// The last of 152 members, so its implicit value is 151.
            /// </summary>
            FactAtmQtrOut
        }

        /// <summary>
        /// Maps each name to the numeric id used for that fact. Leading zeros in these literals are
        /// padding only, since C# has no octal literals: 0018 is eighteen. The ids follow neither
        /// enum order nor one unbroken range, so they must be read from here, not computed from a
        /// member's position. A repeated key in this initializer would make Add throw during type
        /// initialization, and GetFactId would then throw TypeInitializationException.
        /// </summary>
        private static readonly Dictionary<FactUdfNameEnum, long> FactIdLookup =
            new Dictionary<FactUdfNameEnum, long>
            {
                {FactUdfNameEnum.FactCompanyScore, 0001},
                {FactUdfNameEnum.FactBuybackLastDate, 0018},
                {FactUdfNameEnum.FactBuybackLastQtr, 0002},
                {FactUdfNameEnum.FactBuybackLastEvent, 0019},
                {FactUdfNameEnum.FactBuybackLastValue, 0003},
                {FactUdfNameEnum.FactBuybackLastShares, 0004},
                {FactUdfNameEnum.FactBuybackLastOut, 0025},
                {FactUdfNameEnum.FactBuybackLastAvgPrice, 0005},
                {FactUdfNameEnum.FactBuybackLastAmountRemain, 0006},
                {FactUdfNameEnum.FactBuybackLastAmountRemainOut, 0007},
                {FactUdfNameEnum.FactBuybackCompRate, 0015},
                {FactUdfNameEnum.FactBuybackEffRatio, 0014},
                {FactUdfNameEnum.FactBuyback1YrReturn, 0020},
                {FactUdfNameEnum.FactBuybackOverallReturn, 0021},
                {FactUdfNameEnum.FactBuybackOverallAvgPrice, 0016},
                {FactUdfNameEnum.FactBuyback4QtrValue, 0011},
                {FactUdfNameEnum.FactBuyback4QtrShares, 0012},
                {FactUdfNameEnum.FactBuyback4QtrAvgPrice, 0013},
                {FactUdfNameEnum.FactBuybackRecentAuth, 0022},
                {FactUdfNameEnum.FactBuybackRecentAuthType, 0023},
                {FactUdfNameEnum.FactBuybackRecentAuthDetails, 0024},
                {FactUdfNameEnum.FactBuybackQtrValue, 0010},
                {FactUdfNameEnum.FactBuybackQtrShares, 0009},
                {FactUdfNameEnum.FactBuybackQtrAvgPrice, 0008},
                {FactUdfNameEnum.FactBuybackQtrOverallAvgPrice, 0017},
                {FactUdfNameEnum.FactBuybackLastProcessed, 0028},
                {FactUdfNameEnum.FactSuperFundValue, 0038},
                {FactUdfNameEnum.FactSuperFundShares, 0037},
                {FactUdfNameEnum.FactSuperFundPercentChg, 0039},
                {FactUdfNameEnum.FactSuperFundSharesChg, 0035},
                {FactUdfNameEnum.FactSuperFundEstBuySell, 0036},
                {FactUdfNameEnum.FactSuperFundOut, 0031},
                {FactUdfNameEnum.FactSuperFundPort, 0032},
                {FactUdfNameEnum.FactSuperFundHolders, 0030},
                {FactUdfNameEnum.FactSuperFundAvgBuyPrice, 0033},
                {FactUdfNameEnum.FactSuperFundAvgSellPrice, 0034},
                {FactUdfNameEnum.FactSuperFundTotalFunds, 0041},
                {FactUdfNameEnum.FactSuperFundAsOfQuarter, 0029},
                {FactUdfNameEnum.FactSuperFundName, 0040},
                {FactUdfNameEnum.FactFundValue, 0045},
                {FactUdfNameEnum.FactFundShares, 0046},
                {FactUdfNameEnum.FactFundPercentChg, 0047},
                {FactUdfNameEnum.FactFundSharesChg, 0048},
                {FactUdfNameEnum.FactFundEstBuySell, 0049},
                {FactUdfNameEnum.FactFundOut, 0050},
                {FactUdfNameEnum.FactFundPort, 0051},
                {FactUdfNameEnum.FactFundAvgBuyPrice, 0052},
                {FactUdfNameEnum.FactFundAvgSellPrice, 0053},
                {FactUdfNameEnum.FactFundAsOfQuarter, 0042},
                {FactUdfNameEnum.FactFundScreenEvents, 0054},
                {FactUdfNameEnum.FactFundName, 0043},
                {FactUdfNameEnum.FactFundType, 0044},
                {FactUdfNameEnum.FactFundPercentOwnedByType, 0055},
                {FactUdfNameEnum.FactInsiderEventCount, 0056},
                {FactUdfNameEnum.FactInsiderEventRecentDate, 0057},
                {FactUdfNameEnum.FactInsiderEventText, 0058},
                {FactUdfNameEnum.FactInsiderCustomValue, 0059},
                {FactUdfNameEnum.FactInsiderCustomShares, 0060},
                {FactUdfNameEnum.FactInsiderCustomPrice, 0061},
                {FactUdfNameEnum.FactInsider10B5Level, 0062},
                {FactUdfNameEnum.FactInsider10B5AvgTriggerPrice, 0063},
                {FactUdfNameEnum.FactRecentClosePrice, 0064},
                {FactUdfNameEnum.FactCustomClosePrice, 0065},
                {FactUdfNameEnum.FactMgmtCeoCfoTenure, 0067},
                {FactUdfNameEnum.FactMgmtCeoCfoName, 0068},
                {FactUdfNameEnum.FactMgmtCeoCfoHireType, 0069},
                {FactUdfNameEnum.FactMgmtCeoCfoHireEffDate, 0070},
                {FactUdfNameEnum.FactMgmtCeoCfoHireDiscDate, 0071},
                {FactUdfNameEnum.FactMgmtCeoCfoDepartType, 0072},
                {FactUdfNameEnum.FactMgmtCeoCfoDepartEffDate, 0073},
                {FactUdfNameEnum.FactMgmtCeoCfoDepartDiscDate, 0074},
                {FactUdfNameEnum.FactMgmtCeoCfoHires, 0075},
                {FactUdfNameEnum.FactMgmtCeoCfoDepartures, 0076},
                {FactUdfNameEnum.FactMgmtCeoCfoHireAge, 0135},
                {FactUdfNameEnum.FactMgmtCeoCfoDepartAge, 0136},
                {FactUdfNameEnum.FactMgmtCeoCfoHirePerform, 0138},
                {FactUdfNameEnum.FactMgmtDirectorHires, 0077},
                {FactUdfNameEnum.FactMgmtDirectorDepartures, 0078},
                {FactUdfNameEnum.FactMgmtActiveDirectors, 0079},
                {FactUdfNameEnum.FactMgmtAvgDirectorTenure, 0080},
                {FactUdfNameEnum.FactMgmtRptCikPositionTitle, 0127},
                {FactUdfNameEnum.FactMgmtRptCikHireType, 0128},
                {FactUdfNameEnum.FactMgmtRptCikHireEffDate, 0129},
                {FactUdfNameEnum.FactMgmtRptCikHireDiscDate, 0130},
                {FactUdfNameEnum.FactMgmtRptCikDepartType, 0131},
                {FactUdfNameEnum.FactMgmtRptCikDepartEffDate, 0132},
                {FactUdfNameEnum.FactMgmtRptCikDepartDiscDate, 0133},
                {FactUdfNameEnum.FactMgmtRptCikDirector, 0134},
                {FactUdfNameEnum.FactMgmtRptCikAge, 0137},
                {FactUdfNameEnum.FactMgmtRptCikHirePerform, 0139},
                {FactUdfNameEnum.FactMgmtRptCikName, 0140},
                {FactUdfNameEnum.FactMgmtRptCikGender, 0141},
                {FactUdfNameEnum.Fact_13FScreenOut, 0081},
                {FactUdfNameEnum.Fact_13FScreenValue, 0082},
                {FactUdfNameEnum.Fact_13FScreenShares, 0083},
                {FactUdfNameEnum.Fact_13FScreenSharesChg, 0084},
                {FactUdfNameEnum.Fact_13FScreenEstBuySell, 0086},
                {FactUdfNameEnum.Fact_13FScreenCount, 0087},
                {FactUdfNameEnum.Fact_13FScreenFundNames, 0088},
                {FactUdfNameEnum.Fact_13FScreenName, 0089},
                {FactUdfNameEnum.FactMarketCap, 0094},
                {FactUdfNameEnum.FactLowQuarterPrice, 0092},
                {FactUdfNameEnum.FactAvgQuarterPrice, 0093},
                {FactUdfNameEnum.FactSector, 0095},
                {FactUdfNameEnum.FactIndustry, 0096},
                {FactUdfNameEnum.FactResearchBriefId, 0097},
                {FactUdfNameEnum.Fact_13FScreenList, 0090},
                {FactUdfNameEnum.FactMcScreenerListTickers, 0091},
                {FactUdfNameEnum.FactSec10KRiskFactors, 0098},
                {FactUdfNameEnum.FactSec10KFootnotes, 0099},
                {FactUdfNameEnum.FactSec10KStatus, 0100},
                {FactUdfNameEnum.FactSec10KDate, 0101},
                {FactUdfNameEnum.FactSec10QRiskFactors, 0120},
                {FactUdfNameEnum.FactSec10QFootnotes, 0121},
                {FactUdfNameEnum.FactSec10QStatus, 0122},
                {FactUdfNameEnum.FactSec10QDate, 0123},
                {FactUdfNameEnum.FactSecSearchRecentDate, 0124},
                {FactUdfNameEnum.FactSecSearchNumberResults, 0125},
                {FactUdfNameEnum.FactSecSearchName, 0126},
                {FactUdfNameEnum.FactInsiderBriefTitle, 0102},
                {FactUdfNameEnum.FactInsiderQuarterlyValue, 0103},
                {FactUdfNameEnum.FactInsiderQuarterlyShares, 0104},
                {FactUdfNameEnum.FactInsiderOverallPrice, 0105},
                {FactUdfNameEnum.Fact_52WeekLow, 0106},
                {FactUdfNameEnum.Fact_52WeekHigh, 0107},
                {FactUdfNameEnum.FactSecCommentThread, 0108},
                {FactUdfNameEnum.FactMgmtActiveFemaleDirectors, 0109},
                {FactUdfNameEnum.FactMgmtAvgDirectorAge, 0110},
                {FactUdfNameEnum.FactFundCountOwnedByType, 0066},
                {FactUdfNameEnum.FactCompanyName, 0111},
                {FactUdfNameEnum.FactBuybackQtrOut, 0112},
                {FactUdfNameEnum.FactInsiderQuarterlyPrice, 0118},
                {FactUdfNameEnum.FactInsiderRptcikCustomValue, 0113},
                {FactUdfNameEnum.FactInsiderRptcikCustomShares, 0114},
                {FactUdfNameEnum.FactInsiderRptcikCustomPrice, 0115},
                {FactUdfNameEnum.FactMgmtScreenCount, 0116},
                {FactUdfNameEnum.FactTopTransCount, 0117},
                {FactUdfNameEnum.FactWatchlistCoverage, 0119},
                {FactUdfNameEnum.FactEarningsTranscriptDate, 0159},
                {FactUdfNameEnum.FactEarningsTranscriptSentiment, 0160},
                {FactUdfNameEnum.FactEarningsTranscriptChallengingExchanges, 0161},
                {FactUdfNameEnum.FactShortInterestDate, 0162},
                {FactUdfNameEnum.FactShortInterest, 0163},
                {FactUdfNameEnum.FactShortInterestAvgDailyVolume, 0164},
                {FactUdfNameEnum.FactShortInterestDaysToCover, 0165},
                {FactUdfNameEnum.FactShortInterestPercentSharesOutstanding, 0166},
                {FactUdfNameEnum.FactAtmLastAmountRemainOut, 0142},
                {FactUdfNameEnum.FactAtmLastAmountRemain, 0168},
                {FactUdfNameEnum.FactAtmQtrShares, 0143},
                {FactUdfNameEnum.FactAtmQtrValue, 0144},
                {FactUdfNameEnum.FactAtmQtrAvgPrice, 0145},
                {FactUdfNameEnum.FactAtmQtrOut, 0146}
            };

        /// <summary>
        /// Resolves a name string to its fact id in two steps: parse it into FactUdfNameEnum, then
        /// look the member up in FactIdLookup. For example, "FactBuybackLastQtr" parses to that
        /// member and returns 2. Because every class RunBatch constructs carries the same name as
        /// its case label, any of those class names resolves here.
        /// </summary>
        internal static long GetFactId(string className)
        {
            // Enum.TryParse without an ignoreCase flag matches names case-sensitively, so
            // "factcompanyscore" fails. It also accepts numeric strings: "1" parses to
            // FactBuybackLastDate and goes on to return 18, while a number outside the members,
            // such as "500", still parses and is caught by the key check below. A null string
            // makes TryParse return false and lands here.
            if (!Enum.TryParse(className, out FactUdfNameEnum factUdfNameEnum))
            {
                // The message is the BadFactUdfName resource with the rejected text appended; for
                // a null name, only the resource text remains.
                throw new InvalidEnumArgumentException(Resources.BadFactUdfName + className);
            }

            // Reached by input that parses but has no entry, such as a numeric string outside the
            // declared members, or a member added to the enum without an entry in FactIdLookup.
            if (!FactIdLookup.ContainsKey(factUdfNameEnum))
            {
                // The appended part is the parsed member, so a name shows as itself and an
                // undefined numeric value shows as its number, for example 500.
                throw new InvalidEnumArgumentException(Resources.NoIdForFactUdfName + factUdfNameEnum);
            }

            // This indexer cannot throw, because the key was just confirmed and nothing in this
            // class changes the dictionary after it is initialized.
            return FactIdLookup[factUdfNameEnum];
        }
    }
}
