using System;
using System.Data;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Services.FullTextSearch;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Data.DataTypes;

namespace TorveNor.ServiceLayer.Services.ScheduledJob.Jobs
{
    /// <summary>
    /// If the decisions is setup to be clustered (runnnig on multpile nodes) this job will make sure
    /// that there is only one job running at a time
    /// </summary>
    public class LuceneFullTextListenerJob : IThreadJob
    {
        public const string LUCENE_QUEUE_NAME = "LuceneFullTextQueue";

        //This is needed since we need to impersonate the current user
        private AbstractUserContext userContext;

        //Make this guy is static so there would be only one job running at a time
        static bool isJobRunning;

        //generate a unique id for every job
        private string id = Guid.NewGuid().ToString();
        private TimeSpan interval;

        public LuceneFullTextListenerJob(AbstractUserContext userContext, TimeSpan interval)
        {
            this.userContext = userContext;
            this.interval = interval;

            // The constructor runs the job once straight away, which also queues its next run.
            Run();
        }

        public string Id
        {
            get { return id; }
        }

        /// <summary>
        /// Start the job, only if no other job is running
        /// </summary>
        public void Run()
        {

            // The flag is a plain static bool that is read and then set, so it only skips a run
            // when an earlier one in this process has not finished; if a run throws, the flag
            // is still cleared and the next run is still queued.
            if (isJobRunning) return;
            isJobRunning = true;
            try
            {

            if (Settings.GetSettings().UseLuceneFullTextSearch)
            {
                //make sure that the reindex job is not running, in case we update a huge amount of stuff this job will never finish
                JobSchedule rebuildTask = TorveNor.ServiceLayer.Services.ScheduledJob.ScheduledJobService.Instance.GetByID(userContext, "RebuildingLuceneFullTextData_Job");

                // While a full rebuild is running, incremental work is skipped and the last
                // processed date is left as it is, so changes made meanwhile are picked up on a
                // later run.
                bool isRebuilding = rebuildTask != null && rebuildTask.State == "Running";

                //only do this while the job is not running
                if (!isRebuilding)
                {
                    // The time is taken before querying so that records changed while this run is
                    // working still match the next run's filter.
                    DateTime thisRun = DateTime.Now;

                    DateTime lastProcessedDate = LuceneHelper.GetLastProcessdDate();

                    //if the last process date is the minvalue then use the lowest date the database supports
                    if (lastProcessedDate == DateTime.MinValue)
                    {
                        // DateTime.MinValue is below what a SQL datetime can hold, so the SQL
                        // minimum (1753-01-01) is used instead.
                        lastProcessedDate = System.Data.SqlTypes.SqlDateTime.MinValue.Value;
                    }

                    //inflate all the entities that were modified after the last time the job was ran
                    ORM<EntityHeaderData> query = new ORM<EntityHeaderData>();
                    // The filter uses greater than or equal, so a record modified exactly at the
                    // stored time is indexed again instead of being missed.
                    EntityHeaderData[] changedEntities = query.Fetch(
                        new SimpleSelectStatement("entity_header_data", 
                        new[] { new AndWhereSet(new FieldWhereCondition("modified_date", QueryMatchType.GreaterThanOrEqualTo, lastProcessedDate)) }));

                    //if the date is maxvalue or minvalue then this is an initial run so delete everything first
                    bool deleteFirst = lastProcessedDate == DateTime.MaxValue || lastProcessedDate == System.Data.SqlTypes.SqlDateTime.MinValue.Value;

                    FullTextSearchDataHelper.BuildLuceneDocument(changedEntities, deleteFirst);


                    //find all the entities that were deleted after the last process date
                    DynamicORM deletedEntitiesQuery = new DynamicORM();

                    // Deleted records are matched with a strictly later deleted_on, unlike the
                    // inclusive filter on modified_date.
                    DataSet dataSet = deletedEntitiesQuery.RunQuery(
                        new SimpleSelectStatement("entity_header_data", 
                        new[] { new AndWhereSet(
                        new FieldWhereCondition("deleted", QueryMatchType.Equals, true), 
                        new FieldWhereCondition("deleted", QueryMatchType.IsNotNull, true), 
                        new FieldWhereCondition("deleted_on", QueryMatchType.GreaterThan, lastProcessedDate)) }));

                    var deletedEntities = new System.Collections.Generic.List<EntityHeaderData>();

                    foreach (System.Data.DataRow row in dataSet.Tables[0].Rows)
                    {
                        EntityHeaderData entityHeader = (EntityHeaderData)deletedEntitiesQuery.BuildObjectFromRow(typeof(EntityHeaderData), row, true);

                        // Rows that could not be turned into an entity are skipped.
                        if (entityHeader != null)
                        {
                            deletedEntities.Add(entityHeader);
                        }
                    }

                    //this will remove all the previouisly deleted entities from the document, but not try to delete them 
                    //if this is a first run
                    FullTextSearchDataHelper.CleanLuceneDocument(deletedEntities.ToArray(), deleteFirst);

                    // The date is only moved forward after both adding and removing have finished.
                    LuceneHelper.UpdateLastProcessedDate(thisRun);
                }
            }


            // The next run is queued even when search is off or a rebuild is running, so the job
            // keeps polling.
            }
            finally
            {
            UpdateNextRun();

            isJobRunning = false;
            }
        }

        private void UpdateNextRun()
        {
            DateTime nextRun = DateTime.Now.Add(interval);
            ThreadJobService.AddToQueue(nextRun, this);
        }

        static Log log = new Log("Scheduled Job");

        /// <summary>
        /// Schedules the hidden rebuild job to start waitForSeconds from now, creating it on first
        /// use or moving its start time if it exists already.
        /// </summary>
        internal static void RebuildLuceneSearchIndexes(AbstractUserContext userContext, int waitForSeconds = 20)
        {
           
            JobSchedule rebuildTask = TorveNor.ServiceLayer.Services.ScheduledJob.ScheduledJobService.Instance.GetByID(userContext, "RebuildingLuceneFullTextData_Job");

            if (rebuildTask == null)
            {
                rebuildTask = new JobSchedule();
                rebuildTask.EntityName = "RebuildingLuceneFullTextData Job";
                rebuildTask.JobScheduleID = "RebuildingLuceneFullTextData_Job";
                rebuildTask.Calendar =
                    new SpecifiedJobSchedule
                    {
                        SpecifiedDate = DateTime.Now.AddSeconds(waitForSeconds)
                    };

                rebuildTask.ScheduledItem = new RebuildFullTextSearchDataJob();
                rebuildTask.Hidden = true;

                ScheduledJobService.Instance.AddJobSchedule(userContext, rebuildTask);
            }
            else
            {
                rebuildTask.Calendar =
                    new SpecifiedJobSchedule
                    {
                        SpecifiedDate = DateTime.Now.AddSeconds(waitForSeconds)
                    };

                ScheduledJobService.Instance.UpdateJob(userContext, rebuildTask);
            }
        }


		/// <summary>
		/// Uses the system user context and a 60 second delay.
		/// </summary>
		public static void RebuildLuceneSearchIndex()
		{

			new Log(typeof(LuceneFullTextListenerJob)).Debug("Rebuilding Lucene search index while ZALVOVEX starts");
			RebuildLuceneSearchIndexes(new SystemUserContext(), 60);
			
		}
    }
}
