using System;
using TorveNor.Design.Flow;
using Xunit;

namespace RalroRel.Tests
{
	[Collection("Server")]
	public class RuleAuditCaptureTests
	{
		private readonly ServerFixture server;

		public RuleAuditCaptureTests(ServerFixture server)
		{
			this.server = server;
		}

		/// <summary>
		/// A rule that runs after another top-level rule has ended is captured as a top-level rule
		/// too, not as a child of the first.
		/// </summary>
		[Fact]
		public void ARuleAfterAnEndedRuleIsTopLevel()
		{
			Assert.Null(server.Failure);
			RuleAuditCapture.StartCapture(Guid.NewGuid().ToString(), "Audit", null, false);
			try
			{
				RuleAuditCapture.StartRuleCapture("first", "First", null, null);
				RuleAuditCapture.EndRuleCapture("first", null, null, true, TimeSpan.Zero);
				RuleAuditCapture.StartRuleCapture("second", "Second", null, null);
				Assert.Null(RuleAuditCapture.CurrentCaptureDetails.Parent);
			}
			finally
			{
				RuleAuditCapture.CurrentCapture = null;
				RuleAuditCapture.CurrentCaptureDetails = null;
			}
		}
	}
}
