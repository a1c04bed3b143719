/*
 * Stores periodic totals of client activity counters as rows of an uncached, unindexed ORM entity,
 * each row holding one counter name, its count and a creation time. RecordStatThreadJob keeps nine
 * public static counters that other code can add to. Initialize puts the job in the thread job
 * queue. Each Run writes one row for each counter that is not zero, resets that counter, and
 * queues itself again one SummaryTime interval later.
 */
using TorveNor.Data.ORMapper;
using TorveNor.Utilities;
using System;

namespace TorveNor.ServiceLayer.Services.Statistics
{
    [ORMEntity("client_statistic_summary", CachePolicy = ORMCachePolicy.DoNotCache, DoNotIndex = true)]
    public class ClientStatisticSummary: BaseORMEntity
    {
        [ORMPrimaryKeyField]
        string id;
        [ORMField] string statisticName;
        [ORMField] int statisticCount;
        /// <summary>
        /// Stamped when the object is built, which is just before Store in Run, so each row records
        /// the time of its flush.
        /// </summary>
        [ORMField] DateTime createDateTime = DateUtilities.Now();

        /// <summary>
        /// Leaves the name and count unset; createDateTime still gets the current time from its
        /// initializer.
        /// </summary>
        public ClientStatisticSummary() { }
        public ClientStatisticSummary(string statisticName, int statisticCount)
        {
            this.statisticName = statisticName;
            this.statisticCount = statisticCount;
        }

        public string Id
        {
            get => id;
            set => id = value;
        }
        public string StatisticName
        {
            get => statisticName;
            set => statisticName = value;
        }
        public int StatisticCount
        {
            get => statisticCount;
            set => statisticCount = value;
        }

        public DateTime CreateDateTime
        {
            get => createDateTime;
            set => createDateTime = value;
        }
    }

    internal class RecordStatThreadJob: IThreadJob, IInitializable
    {
        /// <summary>
        /// Each counter holds the count gathered since its last successful flush.
        /// </summary>
        public static int NavigationSummary;
        public static int FlowRunSummary;
        public static int FormRunSummary;
        public static int RuleRunSummary;
        public static int ReportRunSummary;
        public static int LoginSummary;
        public static int LogoutSummary;
        public static int ApiCallsSummary;
        public static int SessionStartedSummary;

        public string Id => "Record-Client-Statistics";

        public void Run()
        {
            try
            {
                // Zero counters are skipped, so no zero rows are written: if only FlowRunSummary
                // is 5, Run stores one "FlowRun" row of 5 and sets that counter back to 0.
                if (NavigationSummary != 0)
                {
                    // A counter is reset only after Store returns; if Store throws, that counter
                    // and the ones after it keep their values and are written on a later run.
                    new ClientStatisticSummary("Navigation", NavigationSummary).Store();
                    NavigationSummary = 0;
                }

                if (FlowRunSummary != 0)
                {
                    new ClientStatisticSummary("FlowRun", FlowRunSummary).Store();
                    FlowRunSummary = 0;
                }

                if (FormRunSummary != 0)
                {
                    new ClientStatisticSummary("FormRun", FormRunSummary).Store();
                    FormRunSummary = 0;
                }
                
                if (RuleRunSummary != 0)
                {
                    new ClientStatisticSummary("RuleRun", RuleRunSummary).Store();
                    RuleRunSummary = 0;
                }

                if (ReportRunSummary != 0)
                {
                    new ClientStatisticSummary("ReportRun", ReportRunSummary).Store();
                    ReportRunSummary = 0;
                }

                if (LoginSummary != 0)
                {
                    new ClientStatisticSummary("Login", LoginSummary).Store();
                    LoginSummary = 0;
                }

                if (LogoutSummary != 0)
                {
                    new ClientStatisticSummary("Logout", LogoutSummary).Store();
                    LogoutSummary = 0;
                }

                if (ApiCallsSummary != 0)
                {
                    new ClientStatisticSummary("ApiCalls", ApiCallsSummary).Store();
                    ApiCallsSummary = 0;
                }

                if (SessionStartedSummary != 0)
                {
                    new ClientStatisticSummary("SessionStarted", SessionStartedSummary).Store();
                    SessionStartedSummary = 0;
                }
            }
            finally
            {
                // Requeueing in finally keeps the cycle going even when a Store call throws.
                ThreadJobService.AddToQueue(DateUtilities.Now().Add(ClientStatisticsSettings.Instance.SummaryTime), this);
            }
        }

        /// <summary>
        /// The first flush comes one SummaryTime interval after initialization, not at once.
        /// </summary>
        public void Initialize()
        {
            ThreadJobService.AddToQueue(DateUtilities.Now().Add(ClientStatisticsSettings.Instance.SummaryTime), this);
        }
    }

}
