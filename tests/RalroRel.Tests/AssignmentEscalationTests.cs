/*
 * Checks that an assignment whose start date lies ahead waits in a pending state and that a manual
 * run of the escalation job later makes it current. The test runs on the shared server fixture
 * under a registered system user context.
 */
using System;
using System.Threading;
using TorveNor.ServiceLayer.Services.Assignments;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using Xunit;

namespace RalroRel.Tests
{
	/// <summary>
	/// Classes in the "Server" collection share one ServerFixture, and xUnit runs the tests of a
	/// collection one after another.
	/// </summary>
	[Collection("Server")]
	public class AssignmentEscalationTests
	{
		private readonly ServerFixture server;

		public AssignmentEscalationTests(ServerFixture server)
		{
			this.server = server;
		}

		/// <summary>
		/// An assignment saved with a start date to come waits for it, with that date as its next
		/// check time; once the date has passed the escalation job makes it current.
		/// </summary>
		[Fact]
		public void AnAssignmentBecomesCurrentAtItsStartDate()
		{
			// Checked first so that a server that failed to start shows up as that failure and not
			// as a later, unrelated one.
			Assert.Null(server.Failure);
			SystemUserContext system = new SystemUserContext();
			using (UserContextHolder.Register(system))
			{
				// Two seconds ahead is enough for the save and the first read to finish before the
				// start date, and short enough for the wait below.
				DateTime start = DateUtilities.Now().AddSeconds(2);
				Assignment assignment = new Assignment { AssignmentId = Guid.NewGuid().ToString(), EntityName = "Escalation test", EntityFolderID = "INBOX_FOLDER_ID", StartDate = start, Handler = new ToDoAssignmentHandler() };
				AssignmentService.Instance.Save(system, assignment);
				try
				{
					Assignment stored = AssignmentService.Instance.GetByID(system, assignment.AssignmentId);
					Assert.Equal("Pending Date", stored.State);
					Assert.False(stored.IsCurrent);
					Assert.NotNull(stored.NextCheckTime);
					// Allows up to one second of difference. For example, a start of 10:00:02.0
					// and a stored 10:00:02.4 pass; the message shows both values when the check
					// fails.
					Assert.True(Math.Abs((stored.NextCheckTime.Value - start).TotalSeconds) < 1, stored.NextCheckTime + " " + start);

					// Sleeping 2.5 s puts the clock past the start date, which was set 2 s ahead,
					// with some margin. The job is then run by hand instead of waiting for its
					// schedule.
					Thread.Sleep(2500);
					new AssignmentEscalationJob().Run();

					stored = AssignmentService.Instance.GetByID(system, assignment.AssignmentId);
					Assert.Equal("Current", stored.State);
					Assert.True(stored.IsCurrent);
					Assert.Null(stored.NextCheckTime);
				}
				finally
				{
					// Deleted in finally so that a failed assertion does not leave the assignment
					// behind.
					AssignmentService.Instance.Delete(system, assignment.AssignmentId);
				}
			}
		}
	}
}
