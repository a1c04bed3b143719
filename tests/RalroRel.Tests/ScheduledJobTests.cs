/*
 * Schedules two flow jobs and runs both through the REST "Run Now" endpoint. One job runs a stored
 * start-to-end flow; the other names a random flow id that was never stored. The first must end in
 * the success state with a next run time after its last run. The second must leave exactly one log
 * entry ended in error and the failed state, and an unknown job id must be refused. Both jobs and
 * the flow's registration are removed in finally.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Text.Json;
using TorveNor;
using TorveNor.Data.ORMapper;
using TorveNor.Design.Flow;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.Flow.StepImplementations;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.ScheduledJob;
using TorveNor.ServiceLayer.Services.ScheduledJob.Jobs;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using Xunit;

namespace RalroRel.Tests
{
	[Collection("Server")]
	public class ScheduledJobTests
	{
		private readonly ServerFixture server;

		public ScheduledJobTests(ServerFixture server)
		{
			this.server = server;
		}

		/// <summary>
		/// A job that runs a flow every few seconds, scheduled in the scheduled jobs folder, gets its
		/// first run time; run through /REST (ScheduledJobService.RunJobNow, the job's "Run Now"), its run
		/// is recorded as a success and its next run time computed from that run. A job that names no
		/// flow has its run logged as ended in error and its state failed, and an unknown job is refused.
		/// </summary>
		[Fact]
		public void AScheduledFlowJobRunsAndComputesItsNextRun()
		{
			Assert.Null(server.Failure);
			Flow flow = new Flow("Scheduled Job Test Flow " + Guid.NewGuid());
			flow.Id = SequentialGuid.NewGuid().ToString();
			// This is the smallest runnable flow: a start step wired by its "done" outcome to an
			// end step.
			FlowStep start = flow.AddStep(new FlowStep(new StartStep()));
			FlowStep end = flow.AddStep(new FlowStep(new EndStep("Done")));
			flow.AddStepConnection(start, "done", 0, end, 0);

			SystemUserContext system = new SystemUserContext();
			using (UserContextHolder.Register(system))
			{
				// The flow is created with its own id so the job can name it; its graph is then
				// written straight into the stored registration.
				string elementId = ConfigurationStorageService.Instance.CreateFlowWithId(system, flow.Id, "COMPONENTS FOLDER", flow.Name);
				ORM<ElementRegistration> registrations = new ORM<ElementRegistration>();
				ElementRegistration registration = registrations.Fetch(elementId);
				registration.SetData(ObjectGraphSerializer.Serialize(flow));
				registrations.Store(registration);

				JobSchedule job = Schedule(system, flow.Id);
				// A fresh GUID names no stored flow, so this job's run must fail.
				JobSchedule failing = Schedule(system, Guid.NewGuid().ToString());
				try
				{
					// Schedule does not set RunWhen, so any value here comes from adding the job.
					Assert.NotNull(job.RunWhen);
					string baseUrl = Settings.GetSettings().PortalBaseUrl;
					using (HttpClient client = new HttpClient())
					{
						string login = client.GetStringAsync(baseUrl + "/REST/AccountService/LoginUser?userid=admin@vendor.example&password=admin&outputtype=JSON").Result;
						string runNow = baseUrl + "/REST/ScheduledJobService/RunJobNow?SessionId=" + JsonDocument.Parse(login).RootElement.GetProperty("LoginUserResult").GetProperty("SessionValue").GetString() + "&outputtype=JSON&jobEntityId=";
						Assert.Equal(HttpStatusCode.OK, client.GetAsync(runNow + job.JobScheduleID).Result.StatusCode);
						// Run Now answers OK even for the failing job; its failure shows only in
						// the log and state checked below.
						Assert.Equal(HttpStatusCode.OK, client.GetAsync(runNow + failing.JobScheduleID).Result.StatusCode);
						HttpResponseMessage unknown = client.GetAsync(runNow + Guid.NewGuid()).Result;
						Assert.Equal(HttpStatusCode.InternalServerError, unknown.StatusCode);
						Assert.Contains("does not exist", unknown.Content.ReadAsStringAsync().Result);
					}
					ORM<JobSchedule> jobs = new ORM<JobSchedule>();
					// The job is read again so its state and last run date are the ones stored by
					// the run.
					job = jobs.Fetch(job.JobScheduleID);
					Assert.Equal(JobSchedule.STATE_SUCCESS, job.State);
					Assert.True(job.GetNextRunTime() > job.LastRunDate);
					// Logs are filtered on the job_schedule_id column, and Single checks that the
					// failing run wrote exactly one entry.
					JobScheduleLog[] failedRuns = new ORM<JobScheduleLog>().Fetch(new WhereCondition[] { new FieldWhereCondition("job_schedule_id", QueryMatchType.Equals, failing.JobScheduleID) });
					Assert.True(Assert.Single(failedRuns).EndedInError);
					Assert.Equal(JobSchedule.STATE_FAILED, jobs.Fetch(failing.JobScheduleID).State);
				}
				finally
				{
					ScheduledJobService.Instance.RemoveJob(system, job);
					ScheduledJobService.Instance.RemoveJob(system, failing);
					registrations.Delete(registration);
				}
			}
		}

		/// <summary>
		/// Builds an active job in the scheduled jobs folder that runs the given flow every 5
		/// seconds counted from now, then adds it.
		/// </summary>
		private static JobSchedule Schedule(SystemUserContext system, string flowId)
		{
			JobSchedule job = new JobSchedule
			{
				EntityName = "Scheduled Job Test " + flowId,
				EntityFolderID = ScheduledJobsFolder.FOLDER_ID,
				ScheduledItem = new RunFlowJob(flowId, true),
				Calendar = new TimeSpanSchedule { SpecifiedTimeSpan = TimeSpan.FromSeconds(5) },
				ScheduleBaseDate = DateUtilities.Now(),
				Active = true
			};
			ScheduledJobService.Instance.AddJobSchedule(system, job);
			return job;
		}
	}
}
