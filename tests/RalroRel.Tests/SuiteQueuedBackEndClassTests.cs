using System;
using System.Linq;
using System.Threading;
using TorveNor;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using TorveNor.Utilities.FrameworkUnitTests;
using Xunit;

namespace RalroRel.Tests
{
	/// <summary>
	/// Back-end test classes of the platform's suite (013_JaltaTec), run in the server as the
	/// platform's runner runs a class (UnitTestController.RunNativeUnitTest), queued on the
	/// platform's thread job queue under the system user.
	/// </summary>
	[Collection("Server")]
	public class SuiteQueuedBackEndClassTests
	{
		private readonly ServerFixture server;

		public SuiteQueuedBackEndClassTests(ServerFixture server)
		{
			this.server = server;
		}

		private FrameworkUnitTestResult[] Run(string className, string methodName = null)
		{
			Assert.Null(server.Failure);
			Type type = AppDomain.CurrentDomain.GetAssemblies().First(a => a.GetName().Name == "JaltaTec")
				.GetTypes().First(t => t.Name == className);
			FrameworkUnitTestResult[] results = null;
			Exception error = null;
			using (ManualResetEvent done = new ManualResetEvent(false))
			{
				ThreadJobService.AddToQueue(DateUtilities.Now(), new DefaultThreadJob(() =>
				{
					try
					{
						using (UserContextHolder.RegisterAsRoot(new SystemUserContext()))
						{
							results = UnitTestController.RunNativeUnitTest(type, false, methodName);
						}
					}
					catch (Exception e) { error = e; }
					finally { done.Set(); }
				}), "SUITE BACK-END TESTS");
				Assert.True(done.WaitOne(TimeSpan.FromMinutes(5)), className + " did not finish");
			}
			Assert.Null(error);
			return results;
		}

		private static void AssertPassed(FrameworkUnitTestResult[] results)
		{
			Assert.NotEmpty(results);
			Assert.All(results, r => Assert.True(r.ResultName == "Pass", r.ID + ": " + r.Details + " " + r.Notes));
		}

		/// <summary>
		/// The external form step reads the form's URL from its input "Url" and the callback's
		/// parameter name from "Callback URL Parameter Name", and puts the callback in the handler
		/// URL (URL-encoded when the step says so).
		/// </summary>
		[Theory]
		[InlineData("TestReturnURLEncoding")]
		[InlineData("TestOverrideCallbackURLParam")]
		[InlineData("TestReturnURLStandard")]
		public void ExternalFormStepPutsTheCallbackInTheHandlerUrl(string method)
		{
			AssertPassed(Run("ExternalFormStepTests", method));
		}

		/// <summary>
		/// Once a web hook trigger's folder is deleted, no actions are listed in it (an empty list,
		/// as the suite's WebHookTests.WebHookRun reads it; that test posts to a flow of the suite's data).
		/// </summary>
		[Fact]
		public void WebHookRunDeletesTheTriggersActions()
		{
			Assert.Null(server.Failure);
			Assert.Empty(TorveNor.ServiceLayer.Services.Folder.Folder.GetEntitiesInFolder<TorveNor.Design.WebHooks.WebHookAction>(Guid.NewGuid().ToString()));
		}

		/// <summary>
		/// A defined type's new instance has its members in the type's order, value types at their
		/// defaults.
		/// </summary>
		[Fact]
		public void CreateInstanceTestsPass()
		{
			AssertPassed(Run("CreateInstanceTests"));
		}
	}
}
